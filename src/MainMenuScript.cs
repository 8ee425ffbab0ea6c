/*
 * Drives the title screen from axes and buttons: a list of level buttons, an options panel with
 * two On/Off toggles, and a credits panel. Update checks credits, then options, then the main
 * list, so only one layer handles input each frame. While options is open, the On/Off labels hold
 * the toggle state: Options fills them from PlayerPrefs and OptionsBack saves them under xInverted
 * and yInverted. A flag set on each move and cleared 0.2 seconds later by a coroutine limits how
 * fast a held axis repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenuScript: MonoBehaviour
{
    public Button[] levelButtons;
    public Button[] selectorButtons;
    public TextMeshProUGUI[] optionsText;
    public GameObject options;
    public GameObject credits;

    private bool upDownPressed;
    private int numButtons;
    private bool optionsActive;
    private bool creditsActive;
    /// <summary>
    /// -1 means nothing is highlighted yet; the first down press lands on 0 and the first up press
    /// on the last button.
    /// </summary>
    private int optionSelected = -1;
    private int selectedButton = -1;
    private bool leftRightPressed;


    void Start() {
        selectedButton = -1;
        optionSelected = -1;
        upDownPressed = false;
        numButtons = levelButtons.Length;
        options.SetActive(false);
        optionsActive = false;
        credits.SetActive(false);
        creditsActive = false;
        // Axis defaults are written only when no xInverted key exists, so saved choices survive
        // restarts.
        if(!PlayerPrefs.HasKey("xInverted")) {
            setDefaultAxes();
        }
    }

    public void setDefaultAxes() {
        PlayerPrefs.SetInt("xInverted", 0);
        PlayerPrefs.SetInt("yInverted", 1);
    }

    void Update() {
        //Credits menu
        if(creditsActive) {
            //Exit of menu
            if(Input.GetButtonDown("Cancel")) {
                CreditsBack();
            }
        }
        //Options menu
        else if(optionsActive) {
            //selections
            if(Input.GetAxisRaw("Vertical") != 0 && !upDownPressed) {
                upDownPressed = true;
                // Any vertical direction advances the option highlight; with two options it goes
                // -1, 0, 1, 0, 1 and so on.
                optionSelected = (optionSelected+1) % 2;
                selectorButtons[optionSelected].Select();
                StartCoroutine(pauseForSecs(.2f));
            }
            // Toggling needs an option highlighted first, so optionSelected > -1 guards the array
            // index.
            if(Input.GetAxisRaw("Horizontal") != 0 && optionSelected > -1 && !leftRightPressed) {
                leftRightPressed = true;
                if(optionsText[optionSelected].text == "Off") {
                    optionsText[optionSelected].text = "On";
                }
                else {
                    optionsText[optionSelected].text = "Off";
                }
                StartCoroutine(pauseForSecs2(.2f));
            }
            //Exit of menu
            if(Input.GetButtonDown("Cancel")) {
                OptionsBack();
            }

        }
        //Main menu
        else {
            // Down wraps past the last button to 0; with five buttons, 4 becomes 0, and up from 0
            // or -1 becomes 4.
            if(Input.GetAxisRaw("Vertical") < 0 && !upDownPressed) {
                upDownPressed = true;
                selectedButton++;
                if(selectedButton >= numButtons) {
                    selectedButton = 0;
                }
                levelButtons[selectedButton].Select();
                StartCoroutine(pauseForSecs(.2f));
            }
            if(Input.GetAxisRaw("Vertical") > 0 && !upDownPressed) {
                upDownPressed = true;
                selectedButton--;
                if(selectedButton < 0) {
                    selectedButton = numButtons - 1;
                }
                levelButtons[selectedButton].Select();
                StartCoroutine(pauseForSecs(.2f));
            }

            // With nothing highlighted, PressButton gets -1, which matches no case and does
            // nothing.
            if(Input.GetButtonDown("Submit")) {
                PressButton(selectedButton);
            }
        }
    }

    /// <summary>
    /// Maps the highlighted index to a handler by method name: 0 to 2 load levels, 3 opens options,
    /// 4 opens credits.
    /// </summary>
    void PressButton(int index) {
        switch(index) {
            case 0:
                Invoke("Level1", 0f);
                break;
            case 1:
                Invoke("Level2", 0f);
                break;
            case 2:
                Invoke("Level3", 0f);
                break;
            case 3:
                Invoke("Options", 0f);
                break;
            case 4:
                Invoke("Credits", 0f);
                break;
        }
    }

    public IEnumerator pauseForSecs(float time) {
        yield return new WaitForSeconds(time);
        upDownPressed = false;
    }

    public IEnumerator pauseForSecs2(float time) {
        yield return new WaitForSeconds(time);
        leftRightPressed = false;
    }

    public void Level1() {
        SceneManager.LoadScene(1);
    }

    public void Level2() {
        SceneManager.LoadScene(2);
    }

    public void Level3() {
        SceneManager.LoadScene(3);
    }

    /// <summary>
    /// DeleteAll wipes every PlayerPrefs key, including the axis settings, so the toggle labels are
    /// read first and written back afterwards.
    /// </summary>
    public void resetScoreBoard() {
        int x = optionsText[0].text == "On"?1:0;
        int y = optionsText[1].text == "On"?1:0;
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("xInverted", x);
        PlayerPrefs.SetInt("yInverted", y);
        print("Scoreboard Reset");
    }

    /// <summary>
    /// Resets the option highlight and shows each saved flag as On for 1 and Off for any other
    /// value.
    /// </summary>
    public void Options() {
        optionsActive = true;
        options.SetActive(true);
        optionSelected = -1;
        optionsText[0].text = PlayerPrefs.GetInt("xInverted") == 1 ? "On":"Off";
        optionsText[1].text = PlayerPrefs.GetInt("yInverted") == 1?"On":"Off";
    }

    public void Credits() {
        creditsActive = true;
        credits.SetActive(true);
    }

    public void CreditsBack() {
        creditsActive = false;
        credits.SetActive(false);
        selectedButton = -1;
    }

    /// <summary>
    /// Saves each label as 1 for On and 0 otherwise, and clears the horizontal lock so it does not
    /// linger into the next visit.
    /// </summary>
    public void OptionsBack() {
        optionsActive = false;
        options.SetActive(false);
        selectedButton = -1;
        leftRightPressed = false;
        int x = optionsText[0].text == "On"?1:0;
        PlayerPrefs.SetInt("xInverted", x);
        int y = optionsText[1].text == "On"?1:0;
        PlayerPrefs.SetInt("yInverted", y);
    }

    /// <summary>
    /// Click handler for the first toggle; it sets the same lock as the keyboard path, so a click
    /// also blocks horizontal toggling for 0.2 seconds.
    /// </summary>
    public void optionClick0() {
        leftRightPressed = true;
        if(optionsText[0].text == "Off") {
            optionsText[0].text = "On";
        }
        else {
            optionsText[0].text = "Off";
        }
        StartCoroutine(pauseForSecs2(.2f));
    }

    public void optionClick1() {
        leftRightPressed = true;
        if(optionsText[1].text == "Off") {
            optionsText[1].text = "On";
        }
        else {
            optionsText[1].text = "Off";
        }
        StartCoroutine(pauseForSecs2(.2f));
    }
}
