/*
 * Runs a stopwatch while started and shows minutes, seconds and hundredths in three two-digit text
 * fields. Every frame it also copies the formatted time into ScoringSystem.scoreData.time.
 * startTimer and stopTimer only toggle counting: stopping freezes the display, and GetTime still
 * returns the raw elapsed seconds.
 */
using UnityEngine;
using TMPro;

public class UITImer : MonoBehaviour
{
    public TextMeshProUGUI minutes;
    public TextMeshProUGUI seconds;
    public TextMeshProUGUI hundredths;

    private float elapsedTimeInSeconds;
    private string minutesText;
    private string secondsText;
    private string hundredthsText;
    private int minutesVal;
    private int secondsVal;
    private int hundredthsVal;
    /// <summary>
    /// False by default, so nothing counts until startTimer is called.
    /// </summary>
    private bool timerActive;

    //Initialization
    void Start()
    {
        elapsedTimeInSeconds = 0;
        minutesText = "00";
        secondsText = "00";
        hundredthsText = "00";
        minutesVal = 0;
        secondsVal = 0;
        hundredthsVal = 0;
    }

    //Every frame
    void Update()
    {
        if (timerActive)
        { 
            //Increases time
            elapsedTimeInSeconds += Time.deltaTime;
            
            //Formulas for mins secs hundreds
            minutesVal = (int)elapsedTimeInSeconds / 60;
            secondsVal = (int)elapsedTimeInSeconds % 60;
            // Example: 125.437 s gives minutes 2, seconds 5 and hundredths (int)(100 × 0.437) =
            // 43, shown as 02:05.43.
            hundredthsVal = (int)(100 * ((elapsedTimeInSeconds % 60) - secondsVal));
            
            //Format to +0X for mins secs hundreds
            if (minutesVal < 10)
            {
                // Pads single digits to two; minutes of 100 or more show three digits.
                minutesText = "0" + minutesVal;
            }
            else
            {
                minutesText = minutesVal.ToString();
            }
            if (secondsVal < 10)
            {
                secondsText = "0" + secondsVal;
            }
            else
            {
                secondsText = secondsVal.ToString();
            }
            if (hundredthsVal < 10)
            {
                hundredthsText = "0" + hundredthsVal;
            }
            else
            {
                hundredthsText = hundredthsVal.ToString();
            }
            
            //Stores the values into their respective text places
            minutes.text = minutesText;
            seconds.text = secondsText;
            hundredths.text = hundredthsText;

            //Record time
            ScoringSystem.scoreData.time = minutesText + ":" + secondsText + "." + hundredthsText;
        }
    }

    public void startTimer()
    {
        // Does not reset the elapsed time, so stopping and starting again resumes from the same
        // value.
        timerActive = true;
    }

    public void stopTimer()
    {
        timerActive = false;
    }

    public float GetTime()
    {
        return elapsedTimeInSeconds;
    }
}
