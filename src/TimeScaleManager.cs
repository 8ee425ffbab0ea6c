/*
 * Eases Time.timeScale toward a target over real time, scaling the physics step, a post-processing
 * volume's weight and audio pitch along with it. Each entry or exit stops this component's
 * coroutines first, so only one transition runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeScaleManager : MonoBehaviour
{
    [Header("References")]
    public UnityEngine.Rendering.PostProcessing.PostProcessVolume timeFXVolume;

    private AudioManager audioManager;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
    }

    public void EnterSlowMo(float targetScale, float transitionRate)
    {
        timeFXVolume.weight = 0; // anti-reset failsafe
        audioManager.SetPitch(1f);

        // Starting from normal speed makes each slow-motion ease begin at a scale of 1.
        Time.timeScale = 1f;
        StopAllCoroutines();
        StartCoroutine(TransitionSlowMo(targetScale, transitionRate));
    }

    public void ExitSlowMo(float transitionRate)
    {
        StopAllCoroutines();
        StartCoroutine(TransitionSlowMo(1f, transitionRate));
        timeFXVolume.weight = 0;
        audioManager.SetPitch(1f);
    }

    private IEnumerator TransitionSlowMo(float targetScale, float rate)
    {
        float initialScale = Time.timeScale;
        float progress = 0;
        // Ends once progress reaches 1, when Lerp returns the target exactly.
        while (Time.timeScale != targetScale)
        {
            // Unscaled time keeps the ease from being slowed by the slow motion itself; progress
            // reaches 1 after 1/rate seconds, e.g. 0.5 s at rate 2.
            progress += Time.unscaledDeltaTime * rate;

            Time.timeScale = Mathf.Lerp(initialScale, targetScale, progress);
            // Keeps physics steps per real second constant: at a scale of 0.5 the step becomes
            // 0.01.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            timeFXVolume.weight = (Time.timeScale * -1f) + 1; // reverts weight from 1 to 0 as timeScale approaches 1 (normal)
            audioManager.SetPitch(Time.timeScale);
            yield return new WaitForEndOfFrame();
        }
    }
}
