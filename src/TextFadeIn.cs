/*
 * Runs the game-over sequence. After 0.5 s it plays the sound and fades the text in and out, then
 * loads the main menu 5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class TextFadeIn : MonoBehaviour
{
    public TextMeshProUGUI text;
    public AudioSource gameOverSound;
    float opacity = 0;

    void Start()
    {
        StartCoroutine(redirect());
    }

    IEnumerator redirect()
    {
        yield return new WaitForSeconds(0.5f);
        gameOverSound.Play();
        StartCoroutine(fadeInFadeOut());
        yield return new WaitForSeconds(5);
        SceneManager.LoadScene("MainMenu");
    }

    IEnumerator fadeInFadeOut()
    {
        while (opacity < 1)
        {
            opacity += Time.deltaTime;
            text.color = Color.Lerp(Color.clear, Color.white, opacity);
            yield return new WaitForEndOfFrame();
        }

        // The fade in (about 1 s), 2 s hold and fade out (about 1 s) end around 4.5 s, before the
        // scene loads at 5.5 s.
        yield return new WaitForSeconds(2);

        while (opacity > 0)
        {
            opacity -= Time.deltaTime;
            text.color = Color.Lerp(Color.clear, Color.white, opacity);
            yield return new WaitForEndOfFrame();
        }
    }
}
