/*
 * Lets the player enter a name letter by letter and inserts it with the round's score into a
 * five-slot leaderboard kept in PlayerPrefs. Keys are prefixed with the active scene's name, so
 * each level keeps its own NameN and ScoreN pairs for N from 1 to 5. Update moves a highlighted
 * cursor across the letter labels and steps the current letter through A to Z; Submit joins the
 * letters, calls recalculateLeaders, then swaps this panel for the leaderboard object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class NewHighScore : MonoBehaviour
{
    public TextMeshProUGUI[] letters;
    public GameObject leaderboard;
    private int currentPos;
    private Color defaultColor;
    private Color selectedColor;
    private bool upDownPressed;
    private bool leftRightPressed;
    private string playerName = string.Empty;
    private string levelName = string.Empty;

    void Start()
    {
        levelName = SceneManager.GetActiveScene().name;
        defaultColor = letters[0].color;
        selectedColor = new Color32(239, 233, 93, 255);
        // Seeds a default table only when this level has no Score1 key yet.
        if(!PlayerPrefs.HasKey(levelName + "Score1")) {
            setDefaultLeaders();
        }
    }

    public void setDefaultLeaders() {
        PlayerPrefs.SetString(levelName + "Name1", "AAA");
        PlayerPrefs.SetString(levelName + "Name2", "BBB");
        PlayerPrefs.SetString(levelName + "Name3", "CCC");
        PlayerPrefs.SetString(levelName + "Name4", "DDD");
        PlayerPrefs.SetString(levelName + "Name5", "EEE");
        PlayerPrefs.SetInt(levelName + "Score1", 50000);
        PlayerPrefs.SetInt(levelName + "Score2", 40000);
        PlayerPrefs.SetInt(levelName + "Score3", 30000);
        PlayerPrefs.SetInt(levelName + "Score4", 20000);
        PlayerPrefs.SetInt(levelName + "Score5", 10000);
    }

    void Update() {
        //change current letter
        letters[currentPos].color = selectedColor;
        // Works on the first character's code; stepping up from 'Z' (90) gives 91, which wraps to
        // 'A'.
        int curLetter = letters[currentPos].text[0];
        if(Input.GetAxisRaw("Vertical") > 0 && !upDownPressed)
        {
            curLetter += 1;
            curLetter = curLetter > 'Z' ? 'A' : curLetter;
            letters[currentPos].text = ((char)curLetter).ToString();
            upDownPressed = true;
            StartCoroutine(delayKeyChange(0));
        }
        if(Input.GetAxisRaw("Vertical") < 0 && !upDownPressed)
        {
            curLetter -= 1;
            curLetter = curLetter < 'A' ? 'Z' : curLetter;
            letters[currentPos].text = ((char)curLetter).ToString();
            upDownPressed = true;
            StartCoroutine(delayKeyChange(0));
        }
        // Moving restores the old letter's color first, since Update recolors only the current
        // position; left from 0 wraps to the last label.
        if(Input.GetAxisRaw("Horizontal") < 0 && !leftRightPressed)
        {
            letters[currentPos].color = defaultColor;
            currentPos = currentPos - 1 < 0 ? letters.Length - 1 : currentPos - 1;
            leftRightPressed = true;
            StartCoroutine(delayKeyChange(1));
        }
        if(Input.GetAxisRaw("Horizontal") > 0 && !leftRightPressed)
        {
            letters[currentPos].color = defaultColor;
            currentPos = currentPos + 1 >= letters.Length  ? 0 : currentPos + 1;
            leftRightPressed = true;
            StartCoroutine(delayKeyChange(1));
        }
        if(Input.GetButtonDown("Submit")) {
            Submit();
        }
    }

    /// <summary>
    /// 0 clears the vertical lock and 1 the horizontal lock; other values change nothing.
    /// </summary>
    public IEnumerator delayKeyChange(int toChange) {
        yield return new WaitForSeconds(.2f);
        if(toChange == 0) {
            upDownPressed = false;
        }
        else if(toChange == 1) {
            leftRightPressed = false;
        }
    }

    public void recalculateLeaders() {
        int newScore = Umpire.tally.totalScore;
        int pos = 1;
        // Finds the first slot whose stored score is strictly below the new one, so ties keep the
        // older entry ahead; a missing score reads as -1. With 50000 down to 10000 stored, 35000
        // stops at pos 3.
        while(pos < 6 && newScore <= PlayerPrefs.GetInt(levelName + "Score" + pos, -1)) {
            pos++;
        }
        // A score that beats no slot leaves the table unchanged.
        if(pos > 5) {
            print("Error! Pos not found.");
        }
        else {
            string toPlace = playerName;
            int scoreToPlace = newScore;
            // Shifts entries down: each slot is read before being overwritten and the displaced
            // pair moves to the next slot, so slot 5's old entry falls off.
            for(int i = pos; i < 6; i++) {
                string nextName = PlayerPrefs.GetString(levelName + "Name" + i, "AAA");
                int nextScore = PlayerPrefs.GetInt(levelName + "Score" + i, 0);
                addLeader(i, toPlace, scoreToPlace);
                toPlace = nextName;
                scoreToPlace = nextScore;
            }
        }
    }

    public void addLeader(int position, string name, int score) {
        print("Adding " + name + " with score " + score + " at pos: " + position);

        PlayerPrefs.SetString(levelName + "Name" + position, name);
        PlayerPrefs.SetInt(levelName + "Score" + position, score);
    }

    public void Submit() {
        //store name letters
        playerName = string.Empty;
        for(int i = 0; i < letters.Length; i++) {
            playerName += letters[i].text;
        }
        //compute new leaderboard
        recalculateLeaders();

        //show leaderboard
        leaderboard.SetActive(true);
        gameObject.SetActive(false);
    }
}
