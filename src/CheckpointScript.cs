using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Runs a countdown on the shared canvas before play resumes; the static fields are shared by every
/// instance and survive scene loads.
/// </summary>
public class CheckpointScript : MonoBehaviour
{
    public GameObject canvas;
    public static int currentCheckpoint = 0;
    public static bool restartAtCheckpoint = false;
    public int countdownLength = 3; // Number of seconds for the countdown
    public TextMeshProUGUI countdownText; // Reference to the TextMeshPro object for the countdown display
    public Randy randy;

    private void Start() {
        currentCheckpoint = 0; // to reset checkpoint between levels
        restartAtCheckpoint = true;
        canvas.SetActive(true);
    }

    /// <summary>
    /// FixedUpdate keeps firing while the flag is set, so another coroutine can start on each
    /// physics step until the first one clears it.
    /// </summary>
    private void FixedUpdate() {
        if (restartAtCheckpoint) {
            StartCoroutine(RespawnAtCheckpoint(countdownLength));
        }
    }

    /// <summary>
    /// Time.timeScale is 0 for the count, so only realtime waits advance here; scaled
    /// WaitForSeconds would never finish.
    /// </summary>
    public IEnumerator RespawnAtCheckpoint(int countdownLength) {
        canvas.SetActive(true);

        Time.timeScale = 0; // pause for countdown (must use WaitForSecondsRealtime)

        for (int i = countdownLength; i > 0; i--)
        {
            countdownText.text = i.ToString(); // Update the countdown text
            yield return new WaitForSecondsRealtime(1f);
        }

        // Cleared before unpausing so the next FixedUpdate, which runs again once timeScale is 1,
        // does not start another countdown.
        restartAtCheckpoint = false;

        Time.timeScale = 1; // unpause after countdown is finished
        randy.InitialGrab();

        countdownText.text = "Go!";
        yield return new WaitForSecondsRealtime(1f);

        canvas.SetActive(false);
    }
}
