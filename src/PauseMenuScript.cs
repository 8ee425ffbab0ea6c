/*
 * Toggles an in-game pause menu with the Cancel button, freezing game time and stopping audio
 * through audioManager while it is shown. While paused, vertical input cycles through
 * pausedButtons with wrap-around, and Submit runs Resume, Restart or MainMenu for indexes 0, 1 and
 * 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenuScript: MonoBehaviour
{
    public GameObject menu;
    private bool paused;
    public AudioManager audioManager;
    public Button[] pausedButtons;
    private bool upDownPressed;
    private int numButtons;
    private int selectedButton = -1;

    /// <summary>
    /// Runs each time the object is enabled, starting hidden and unpaused.
    /// </summary>
    void OnEnable() {
        menu.SetActive(false);
        paused = false;
        numButtons = pausedButtons.Length;
    }
    void Update()
    {
        //User paused
        if(Input.GetButtonDown("Cancel")) {
            //unpause
            if(paused) {
                Resume();
            }
            //pause
            else {
                audioManager.StopSounds();
                Time.timeScale = 0;
                menu.SetActive(true);
                // Each pause starts with nothing highlighted, so Submit does nothing until a
                // button is chosen.
                selectedButton = -1;
                paused = true;
            }
        }

        else if(paused) {
            //move down on menu
            if(Input.GetAxisRaw("Vertical") < 0 && !upDownPressed) {
                // Past the last button wraps to 0, and up from 0 or -1 goes to the last.
                upDownPressed = true;
                selectedButton++;
                if(selectedButton >= numButtons) {
                    selectedButton = 0;
                }
                pausedButtons[selectedButton].Select();
                StartCoroutine(pauseForSecs(.2f));
            }
            //move up on menu
            if(Input.GetAxisRaw("Vertical") > 0 && !upDownPressed) {
                upDownPressed = true;
                selectedButton--;
                if(selectedButton < 0) {
                    selectedButton = numButtons - 1;
                }
                pausedButtons[selectedButton].Select();
                StartCoroutine(pauseForSecs(.2f));
            }

            if(Input.GetButtonDown("Submit")) {
                PressButton(selectedButton);
            }
        }
    }

    void PressButton(int index) {
        switch(index) {
            case 0:
                Invoke("Resume", 0f);
                break;
            case 1:
                Invoke("Restart", 0f);
                break;
            case 2:
                Invoke("MainMenu", 0f);
                break;
        }
    }

    public IEnumerator pauseForSecs(float time) {
        // Uses real time because Time.timeScale is 0 while paused, and a scaled WaitForSeconds
        // would never finish, leaving navigation locked.
        yield return new WaitForSecondsRealtime(time);
        upDownPressed = false;
    }
    public void Resume() {
        Time.timeScale = 1;
            audioManager.ResumeSounds();
            menu.SetActive(false);
            paused = false;
    }

    /// <summary>
    /// Time.timeScale is global and survives scene loads, so Restart and MainMenu both reset it to
    /// 1 before loading.
    /// </summary>
    public void Restart() {
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void MainMenu() {
        Time.timeScale =1;
        SceneManager.LoadScene(0);
    }
}
