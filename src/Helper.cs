/*
 * Runs a tutorial prompt. DisplayDialogue asks TimeScaleManager for slow motion, scales the avatar
 * up, and types the text with a sound per non-space character. It also drains a bar over delay
 * real seconds, then shows the axis name. Once that axis reads non-zero, the avatar shrinks, slow
 * motion ends and the bubble hides. Typing, bar and avatar use real time so slow motion does not
 * stretch them.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Helper : MonoBehaviour
{
    public TimeScaleManager timeScaleManager;
    public TextMeshProUGUI display;
    public TextMeshProUGUI promptDisplay;
    public float scrollDelay = 0.02f;
    public Image delayBar;
    public GameObject avatar;
    public GameObject speechBubble;
    public AudioSource speechSound;

    /// <summary>
    /// This object's own scale at Start, used as the avatar's full size.
    /// </summary>
    private Vector3 savedScale;

    public float slowMotionTime = 0.4f;

    private void Start()
    {
        savedScale = transform.localScale;
    }

    public void DisplayDialogue(string text, float delay, string axis)
    {
        // A new dialogue cancels the typing, prompt and avatar transitions of any earlier one.
        StopAllCoroutines();
        timeScaleManager.EnterSlowMo(slowMotionTime, 3f);
        StartCoroutine(ScrollText(text));
        StartCoroutine(ConfirmAxis(delay, axis));
    }

    IEnumerator ScrollText(string text)
    {
        display.text = string.Empty;
        StartCoroutine(TransitionAvatar(3f, Vector3.zero, savedScale));
        // Scaled time, so this wait lasts longer in real time while slowed.
        yield return new WaitForSeconds(0.5f);
        speechBubble.SetActive(true);

        foreach (char letter in text)
        {
            display.text += letter;
            if (letter != ' ') speechSound.Play();
            yield return new WaitForSecondsRealtime(scrollDelay);
        }
    }

    IEnumerator TransitionAvatar(float rate, Vector3 initialScale, Vector3 targetScale)
    {
        avatar.SetActive(true);
        avatar.transform.localScale = initialScale;
        float progress = 0f;
        // Lerp clamps once progress passes 1, so the loop ends exactly at the target. At rate 3
        // this takes about a third of a real second.
        while (avatar.transform.localScale != targetScale)
        {
            progress += Time.unscaledDeltaTime * rate;
            avatar.transform.localScale = Vector3.Lerp(initialScale, targetScale, progress);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ConfirmAxis(float delay, string axis)
    {
        StartCoroutine(ShowPrompt(delay, axis));
        yield return new WaitForSecondsRealtime(delay);

        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Either direction on the axis counts.
            if (Input.GetAxis(axis) != 0) break;
        }

        StartCoroutine(TransitionAvatar(3f, savedScale, Vector3.zero));
        timeScaleManager.ExitSlowMo(3f);
        speechBubble.SetActive(false);
    }

    IEnumerator ShowPrompt(float delay, string axis)
    {
        promptDisplay.text = string.Empty;

        float totalTime = delay;
        while (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            // The fill runs from 1 down to 0. A delay of 0 skips the loop and leaves the bar as it
            // was.
            delayBar.fillAmount = delay / totalTime;
            yield return new WaitForEndOfFrame();
        }

        promptDisplay.text = "<" + axis + ">";
    }
}
