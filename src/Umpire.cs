/*
 * Scores feats during a run and shows each as a floating FeatText. Pickups build a collectible
 * streak that is banked once streakDecay seconds pass with none, Release starts an air-time streak
 * that grows on a timer and is banked by the next Grab, and dodges award a fixed amount. Banked
 * amounts go through AddScore, which updates the total display; an award of at least
 * bonusFeatTarget triggers a bonus that adds more score and makes Randy rocket. Category totals
 * accumulate in the static Tally, which Start replaces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Umpire : MonoBehaviour
{
    /// <summary>
    /// Seconds without a pickup before the collectible streak is banked.
    /// </summary>
    public float streakDecay;

    [Header("Feat Names")]
    public string collectibleFeatName = "Soul Harvester";
    public string perfectCollectibleFeatName = "Gluttony";
    public string dodgeFeatName = "Close Shave";
    public string perfectDodgeFeatName = "Survivalist";
    public string airTimeFeatName = "Hangman";
    public string powerFeatName = "Greed";
    public string killBossFeatName = "Grim Reaper";
    /// <summary>
    /// The number of names sets the highest bonus level; level n uses name n-1.
    /// </summary>
    public string[] bonusNames = new string[] { "Spectre Surge", "Phantom Force", "Banshee Boost", "Demon Dash", "Soul Lightning Phantasm" };

    [Header("Collectible Feat Parameters")]
    public Color collectibleFeatColor = Color.blue;
    /// <summary>
    /// The per-pickup increment runs from the minimum to the maximum value as the streak nears
    /// maximumCollectibleStreakTarget.
    /// </summary>
    public int minimumCollectibleValue = 1;
    public int maximumCollectibleValue = 10;
    public int maximumCollectibleStreakTarget = 100;
    public int maximumCollectibleWaveTarget = 1000;

    [Header("Air Time Feat Parameters")]
    public Color airTimeFeatColor = Color.yellow;
    public int minimumAirTimeValue = 1;
    public int maximumAirTimeValue = 10;
    public int maximumAirTimeTarget = 400;
    public int maximumAirTimeWaveTarget = 1000;
    /// <summary>
    /// Seconds after a release before the air-time text appears and the streak starts counting.
    /// </summary>
    public float initialDelay = 5f;
    /// <summary>
    /// Seconds between air-time increments.
    /// </summary>
    public float incrementWindow = 0.25f;

    [Header("Bonus Feat Parameters")]
    public Color bonusFeatMinimumColor = Color.blue;
    public Color bonusFeatMaximumColor = Color.magenta;
    /// <summary>
    /// Smallest single award that triggers a bonus feat, and the divisor for its level.
    /// </summary>
    public int bonusFeatTarget = 1000;
    public int bonusFeatValue = 100;

    [Header("Dodge Feat Parameters")]
    public Color dodgeFeatColor = Color.red;
    public int dodgeFeatValue = 10;

    [Header("Prefabs")]
    public GameObject featTextPrefab;

    [Header("References")]
    public Randy randy;
    public UITImer timer;
    public TextMeshProUGUI totalScoreDisplay;

    private int score;
    private Coroutine totalScoreAnimation;

    /// <summary>
    /// True from the first pickup of a streak until it is banked.
    /// </summary>
    private bool collectibleFeatActive;
    private int collectibleStreak;
    private FeatText collectibleFeatText;
    private Coroutine collectibleFeatDecay;

    private int airTimeStreak;
    private FeatText airTimeFeatText;
    /// <summary>
    /// Non-null while an air-time streak is running or waiting out initialDelay.
    /// </summary>
    private Coroutine airTime;

    /// <summary>
    /// Carried over between bonuses only while Randy's rocket is still running.
    /// </summary>
    private int currentBonusLevel = 0;

    public static Tally tally;

    // Start is called before the first frame update
    void Start()
    {
        tally = new Tally();
        timer.startTimer();
    }

    public void DoCollectibleFeat()
    {
        if (!collectibleFeatActive)
        {
            StartCollectibleFeat();
        }

        // Truncated Lerp: at streak 0 a pickup adds 1, at streak 50 with target 100 it adds
        // (int)5.5 = 5, and from 100 on it adds 10.
        collectibleStreak += (int)Mathf.Lerp(minimumCollectibleValue, maximumCollectibleValue, Mathf.Clamp(collectibleStreak / (float)maximumCollectibleStreakTarget, 0, 1));
        collectibleFeatText.SetFeatScore("+" + collectibleStreak);
        collectibleFeatText.SetAnimationIntensity(Mathf.Clamp(collectibleStreak / (float)maximumCollectibleWaveTarget, 0, 1));
        // Each pickup restarts the countdown, so the streak is banked only after a full quiet
        // period.
        if (collectibleFeatDecay != null)
        {
            StopCoroutine(collectibleFeatDecay);
        }
        collectibleFeatDecay = StartCoroutine(CollectibleFeatDecay(streakDecay));
    }

    private void StartCollectibleFeat()
    {
        collectibleFeatActive = true;
        collectibleStreak = 0;

        collectibleFeatText = Instantiate(featTextPrefab, transform).GetComponent<FeatText>();
        collectibleFeatText.SetFeatName(collectibleFeatName);
        collectibleFeatText.SetFeatColor(collectibleFeatColor);
        collectibleFeatText.PlayFeatWave();
    }

    private IEnumerator CollectibleFeatDecay(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // If the flag is already cleared this only logs; the streak is banked anyway.
        if (!collectibleFeatActive) print("Error: Decay coroutine reached null collectible streak.");
        StopCollectibleFeat();
    }

    private void StopCollectibleFeat()
    {
        collectibleFeatActive = false;

        AddScore(collectibleStreak, collectibleFeatColor);
        tally.collectibleFeatScore += collectibleStreak;

        collectibleStreak = 0;
        collectibleFeatText.Kill(3f, 60f);
    }

    public void DoAirTimeFeat()
    {
        // Only one air-time streak runs at a time; a second Release before a Grab is ignored.
        if (airTime != null) 
        {
            print("Error: air time already active.");
            return;
        }
        airTime = StartCoroutine(AirTimeFeat());
    }

    private IEnumerator AirTimeFeat()
    {
        airTimeStreak = 0;
        // If a Grab comes during this wait, StopAirTimeFeat stops the coroutine before any text is
        // made.
        yield return new WaitForSeconds(initialDelay);
        airTimeFeatText = Instantiate(featTextPrefab, transform).GetComponent<FeatText>();
        airTimeFeatText.SetFeatName(airTimeFeatName);
        airTimeFeatText.SetFeatColor(airTimeFeatColor);
        airTimeFeatText.PlayFeatWave();
        while (true)
        {
            // Same truncated curve as the collectibles, once per incrementWindow: at streak 200 of
            // target 400 it adds 5.
            airTimeStreak += (int)Mathf.Lerp(minimumAirTimeValue, maximumAirTimeValue, Mathf.Clamp(airTimeStreak / (float)maximumAirTimeTarget, 0, 1));
            airTimeFeatText.SetFeatScore("+" + airTimeStreak);
            airTimeFeatText.SetAnimationIntensity(Mathf.Clamp(airTimeStreak / (float)maximumAirTimeWaveTarget, 0, 1));
            yield return new WaitForSeconds(incrementWindow);
        }
    }

    public void StopAirTimeFeat()
    {
        if (airTime == null)
        {
            print("Error: can't stop null air streak.");
            return;
        }
        StopCoroutine(airTime);
        if (airTimeFeatText != null) // can stop either while feat is active or when not
        {
            AddScore(airTimeStreak, airTimeFeatColor);
            tally.airTimeFeatScore += airTimeStreak;
            airTimeStreak = 0;
            airTimeFeatText.Kill(3f, 60f);
        }
        airTime = null;
    }

    public void DoDodgeFeat()
    {
        FeatText featDisplay = Instantiate(featTextPrefab, transform).GetComponent<FeatText>();
        featDisplay.SetFeatName(dodgeFeatName);
        featDisplay.SetFeatScore("+" + dodgeFeatValue);
        featDisplay.SetFeatColor(dodgeFeatColor);
        featDisplay.Kill(2f, 60f);
        // With the defaults, a dodge award of 10 is below the bonus target and triggers no bonus.
        AddScore(dodgeFeatValue, dodgeFeatColor);
        tally.dodgeFeatScore += dodgeFeatValue;
    }

    public void DoBonusFeat(int score)
    {
        // Smaller awards leave bonus state untouched.
        if (score < bonusFeatTarget) return;
        // With no rocket running, levels start fresh; during a rocket they stack.
        if (!randy.IsDoingRocket())
        {
            currentBonusLevel = 0;
        }

        // Counts whole multiples of the target, clamped to 1 through the number of names: 2500
        // over 1000 gives 2.
        int streak = (int)Mathf.Clamp(score / (float)bonusFeatTarget, 1, bonusNames.Length);
        // Adding 2 to a carried level of 1 gives level 3: 300 points, name index 2, and a colour
        // 60% of the way to the maximum.
        currentBonusLevel = Mathf.Clamp(currentBonusLevel + streak, 1, bonusNames.Length);
        int bonusScore = bonusFeatValue * currentBonusLevel;
        Color bonusColor = Color.Lerp(bonusFeatMinimumColor, bonusFeatMaximumColor, currentBonusLevel / (float)bonusNames.Length);

        FeatText bonusFeatText = Instantiate(featTextPrefab, transform).GetComponent<FeatText>();
        bonusFeatText.SetFeatName(bonusNames[currentBonusLevel - 1]);
        bonusFeatText.SetFeatScore("+" + bonusScore);
        bonusFeatText.SetFeatColor(bonusColor);
        bonusFeatText.BulgeKill(0.22f, 4f, 30f);
        // Added directly rather than through AddScore, so a bonus never triggers another bonus.
        this.score += bonusScore;
        tally.totalScore = this.score;
        tally.bonusFeatScore += bonusScore;

        if (totalScoreAnimation != null)
        {
            StopCoroutine(totalScoreAnimation);
        }
        totalScoreAnimation = StartCoroutine(PlayScoreAnimation(0.5f, Mathf.Lerp(55, 95, currentBonusLevel / (float)bonusNames.Length), bonusColor));

        // Replaces any running rocket with one at the new level.
        randy.DoRocket(currentBonusLevel, bonusColor);
    }

    private void AddScore(int score, Color color)
    {
        // Zero and negative awards are rejected.
        if (score < 1)
        {
            print("Error: cannot add score < 1.");
            return;
        }
        this.score += score;
        tally.totalScore = this.score;
        // Runs before the display update, so the shown total includes any bonus.
        DoBonusFeat(score);

        // updates display
        totalScoreDisplay.text = this.score + string.Empty;
        // a bonus feat keeps the animation it started
        if (score >= bonusFeatTarget) return;
        // size increases with score gained
        if (totalScoreAnimation != null)
        {
            StopCoroutine(totalScoreAnimation);
        }
        // Bigger awards start the pop larger: 250 points give font size 65.
        totalScoreAnimation = StartCoroutine(PlayScoreAnimation(0.5f, Mathf.Lerp(55, 95, score / 1000f), color));
    }

    public void FinalizeScore()
    {
        // Copies the timer's value and its displayed digits into the tally.
        tally.time = timer.GetTime();
        tally.timeString = timer.minutes.text + ":" + timer.seconds.text + ":" + timer.hundredths.text;
    }

    private IEnumerator PlayScoreAnimation(float duration, float size, Color color)
    {
        float currentDuration = duration;
        while (currentDuration > 0)
        {
            // The factor falls from 1 to 0, so the text shrinks from size to 45 and fades from the
            // colour to white.
            totalScoreDisplay.fontSize = Mathf.Lerp(45, size, currentDuration / duration);
            totalScoreDisplay.color = Color.Lerp(Color.white, color , currentDuration / duration);
            currentDuration -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Cleared so later calls know no animation is running.
        totalScoreAnimation = null;
    }

    /// <summary>
    /// Per-run totals, filled in as feats are banked.
    /// </summary>
    public class Tally
    {
        public int collectibleFeatScore;
        public int perfectCollectibleFeatScore;
        public int dodgeFeatScore;
        public int perfectDodgeFeatScore;
        public int airTimeFeatScore;
        public int powerFeatScore;
        public int killBossFeatScore;
        public int bonusFeatScore;
        public float time;
        public int totalScore;
        public string timeString = "00:00:00";
    }
}
