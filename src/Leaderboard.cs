/*
 * Shows the active scene's top five names and scores from PlayerPrefs, along with this run's total
 * score. The keys are the scene name plus Name or Score plus rank 1 to 5, defaulting to "ER!" and
 * -1. Left and right toggle between two buttons, and Submit triggers replay or the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour
{
    public List<TextMeshProUGUI> leaderboardNames = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> leaderboardScores = new List<TextMeshProUGUI>();
    public TextMeshProUGUI currentScore;
    private bool leftRightPressed = false;
    public Button[] buttons;
    /// <summary>
    /// -1 means nothing is selected, so Submit does nothing until a horizontal press.
    /// </summary>
    int selected = -1;

    // Start is called before the first frame update
    void Start()
    {
        selected = -1;
        string key = SceneManager.GetActiveScene().name;

        for (int i = 1; i < 6; i++)
        {
            leaderboardNames[i - 1].text = PlayerPrefs.GetString(key + "Name" + i, "ER!");
            leaderboardScores[i - 1].text = PlayerPrefs.GetInt(key + "Score" + i, -1).ToString();
        }

        currentScore.text = Umpire.tally.totalScore.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxisRaw("Horizontal") != 0 && !leftRightPressed)
        {
            leftRightPressed = true;
            // Any horizontal direction advances the selection: -1 goes to 0, then 1, then 0 again.
            selected = (selected + 1) % 2;
            buttons[selected].Select();
            // A 0.2 s real-time lock stops a held stick from flipping the selection every frame.
            StartCoroutine(pauseForSecs(0.2f));
        }

        if (Input.GetButtonDown("Submit"))
        {
            PressButton(selected);
        }
    }

    public IEnumerator pauseForSecs(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        leftRightPressed = false;
    }

    private void PressButton(int index)
    {
        switch (index)
        {
            case 0:
                // A zero-delay Invoke calls the method by name on the next update.
                Invoke("Replay", 0);
                break;
            case 1:
                Invoke("MainMenu", 0);
                break;
        }
    }

    public void Replay()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void MainMenu()
    {
        // Build index 0.
        SceneManager.LoadScene(0);
    }
}
