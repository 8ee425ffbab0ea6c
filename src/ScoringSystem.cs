/*
 * Tracks the player's score, turns game events into floating "feat" labels and records
 * per-category totals in the static scoreData, which UITImer also writes the run time into. The
 * public event methods (Greed, NearMiss, SoulCollector and StopArial) route their points through
 * AddScore, which updates the on-screen total and pulses its font size. The streak feats (acrobat
 * and soul collector) keep one live label that is replaced as the streak grows. When the streak
 * pays out, KillFeat floats that label up, fades it and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ScoringSystem : MonoBehaviour
{
    [Header("Parameters")]
    public float featFloatSpeed;
    public Vector3 featOffset;
    public Color soulCollectorColor;
    public Color greedColor;
    public Color acrobatColor;
    public Color nearMissColor;
    public Color spiritSurgeColor;

    [Header("References")]
    public TextMeshProUGUI display;
    public GameObject textMeshProTextPrefab;
    public CollectibleManager collectibleManager;

    // records
    public static ScoreData scoreData;

    // runtime variables
    private int score = 0;
    private int soulCollectionStreak = 0;
    private Coroutine finishCollection = null;
    private GameObject soulCollectorFeat;
    private Coroutine arial = null;
    private GameObject arialFeat = null;
    private int arialStreak = 0;
    private Coroutine scoreAnimation = null;
    private AudioManager audioManager;
    /// <summary>
    /// Gates NearMiss. NearMiss and Greed both clear it, and NearMissCooldown sets it again 0.1 s
    /// later.
    /// </summary>
    private bool nearMissActive = true;

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        resetScoreData();
    }

    public struct ScoreData
    {
        public int nearMiss;
        public int soulCollector;
        public int greed;
        public int acrobat;
        public int spiritSurge;
        public int totalScore;
        public string time;
    }

    public void resetScoreData()
    {
        scoreData.nearMiss = 0;
        scoreData.soulCollector = 0;
        scoreData.greed = 0;
        scoreData.acrobat = 0;
        scoreData.spiritSurge = 0;
        scoreData.totalScore = 0;
        scoreData.time = string.Empty;
    }

    public void Greed()
    {
        // 1000 reaches AddScore's threshold, so a Greed pickup also spawns a Spirit Surge feat.
        AddScore(1000);
        StartCoroutine(KillFeat(ShowFeat(1000, "Greed", greedColor), 3.0f, featFloatSpeed / 2));
        scoreData.greed += 1000;
        nearMissActive = false;
        StartCoroutine(NearMissCooldown());
    }

    public void StartArial()
    {
        arial = StartCoroutine(Arial());
    }

    private IEnumerator Arial()
    {
        yield return new WaitForSeconds(2.5f);
        while (true)
        {
            // Each 0.1 s tick adds 2 × clamp(streak/10, 1, 20). The streak goes 0→2→…→10→12, and
            // from 20 the step becomes 4 (20→24).
            arialStreak += (Mathf.Clamp(arialStreak / 10, 1, 20) * 2);
            if (arialFeat != null) Destroy(arialFeat);
            arialFeat = ShowFeat(arialStreak, "Acrobat", acrobatColor);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void StopArial()
    {
        if (arial != null) StopCoroutine(arial);
        // Pays out only if Arial ticked at least once, which takes 2.5 s after StartArial.
        if (arialStreak > 0)
        {
            AddScore(arialStreak);
            scoreData.acrobat += arialStreak;
            StartCoroutine(KillFeat(arialFeat, 3.0f, featFloatSpeed));
            arialFeat = null;
            arialStreak = 0;
        }
    }

    public void NearMiss()
    {
        if (!nearMissActive) return;
        audioManager.PlayMiss();
        AddScore(10);
        scoreData.nearMiss += 10;
        StartCoroutine(KillFeat(ShowFeat(10, "Near Miss", nearMissColor), 0.6f, featFloatSpeed * 2));
        nearMissActive = false;
        StartCoroutine(NearMissCooldown());
    }

    private IEnumerator NearMissCooldown()
    {
        yield return new WaitForSeconds(0.1f);
        nearMissActive = true;
    }

    public void SoulCollector()
    {
        // Each call adds 10 × clamp(streak/10, 1, 5), giving 0→10→20→40→80→130. The gain stays at
        // +50 per collect once the streak reaches 50.
        soulCollectionStreak += (Mathf.Clamp(soulCollectionStreak / 10, 1, 5) * 10);
        if (soulCollectorFeat != null) Destroy(soulCollectorFeat);
        soulCollectorFeat = ShowFeat(soulCollectionStreak, "Soul Harvester", soulCollectorColor);
        if (finishCollection != null) StopCoroutine(finishCollection);
        // Restarting the timer means the streak is paid out only after 1 s passes with no further
        // collection.
        finishCollection = StartCoroutine(FinishCollection());
    }

    private IEnumerator FinishCollection()
    {
        yield return new WaitForSeconds(1.0f);
        AddScore(soulCollectionStreak);
        audioManager.PlayHarvest();
        scoreData.soulCollector += soulCollectionStreak;
        soulCollectionStreak = 0;
        StartCoroutine(KillFeat(soulCollectorFeat, 3.0f, featFloatSpeed));
        soulCollectorFeat = null;
    }

    private GameObject ShowFeat(int points, string label, Color color)
    {
        GameObject newObj = Instantiate(textMeshProTextPrefab);
        // The prefab needs a RectTransform and a TextMeshProUGUI on its root, plus a
        // TextMeshProUGUI on child 0. Only the child gets the feat colour.
        newObj.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>());
        newObj.GetComponent<RectTransform>().localPosition = featOffset;
        TextMeshProUGUI txt = newObj.GetComponent<TextMeshProUGUI>();
        txt.text = "+" + points + " " + label;
        newObj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = color;
        newObj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = txt.text;

        return newObj;
    }

    private IEnumerator KillFeat(GameObject feat, float delay, float speed)
    {
        float currentDelay = delay;
        // Captured before fading starts so the child's colour can be lerped from its starting
        // value.
        Color featColor = feat.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color;
        
        while (currentDelay > 0)
        {
            yield return new WaitForEndOfFrame();
            currentDelay -= Time.deltaTime;
            feat.GetComponent<RectTransform>().Translate(Vector3.up * Time.deltaTime * speed);
            // t = currentDelay/delay runs from 1 down to 0. Over that time the root text fades
            // from black and the child from its colour to transparent, while both drift up at
            // speed units per second.
            feat.GetComponent<TextMeshProUGUI>().color = Color.Lerp(Color.clear, Color.black, currentDelay / delay);
            feat.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.Lerp(Color.clear, featColor, currentDelay / delay);
        }

        Destroy(feat);
    }

    private void AddScore(int amount)
    {
        score += amount;
        scoreData.totalScore += amount;
        if (amount >= 1000)
        {
            // The 100 Spirit Surge points are added only to scoreData.spiritSurge; score and
            // totalScore do not include them.
            StartCoroutine(KillFeat(ShowFeat(100, "Spirit Surge", spiritSurgeColor), 6.0f, featFloatSpeed / 4));
            scoreData.spiritSurge += 100;
        }
        display.text = string.Empty + score;
        if (scoreAnimation != null) StopCoroutine(scoreAnimation);
        // amount/1000 is integer division. Amounts under 1000 pulse the font to size 55, and 1000
        // or more pulse it to 95.
        scoreAnimation = StartCoroutine(PlayScoreAnimation(0.5f, Mathf.Lerp(55, 95, amount/1000)));
    }

    private IEnumerator PlayScoreAnimation(float duration, float size)
    {
        float currentDuration = duration;
        while (currentDuration > 0)
        {
            // The font starts at the pulse size and shrinks to 45 as currentDuration falls to
            // zero.
            display.fontSize = Mathf.Lerp(45, size, currentDuration / duration);
            currentDuration -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        scoreAnimation = null;
    }
}
