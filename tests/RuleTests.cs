/*
 * Exercises the game's rules piece by piece: the trolley's speed and pitch, the umpire's feat
 * scoring, the high-score table and menus, air control, feat text, collectibles, damage windows,
 * tendril and spine generation, and the older scoring system. Each test builds its scene through
 * Game.Bench, Game.Ride or Game.Level, or through the local helpers. It then advances play with
 * Game.Play step strings and asserts on components found by name. Scores are read from the static
 * Umpire.tally and ScoringSystem.scoreData.
 */
using System.Linq;
using SplineMesh;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on, part by part.</summary>
public class RuleTests
{
    /// <summary>
    /// Creates a bare AudioManager under the tag and name that other code and the pitch assertion
    /// look it up by.
    /// </summary>
    static AudioManager Audio() => new GameObject("AudioManager") { tag = "AudioManager" }.AddComponent<AudioManager>();

    /// <summary>
    /// Builds a two-node rail from the origin to end. Both handles lie along end (0.3 and 1.3 of
    /// it), so the rail is a straight line. It then puts a Rigidbody trolley on it at the origin.
    /// </summary>
    static Trolley TrolleyOn(Vector3 end)
    {
        Game.Bench(() =>
        {
            Audio();
            var rail = new GameObject("Rail").AddComponent<Spline>();
            rail.AddNode(new SplineNode(Vector3.zero, end * 0.3f));
            rail.AddNode(new SplineNode(end, end * 1.3f));
        });
        var trolley = new GameObject("Trolley", typeof(Rigidbody), typeof(Trolley)).GetComponent<Trolley>();
        // Go runs after Bench, so the rail already exists when Game.Find looks it up.
        trolley.Go(Game.Find<Spline>("Rail"), Vector3.zero);
        return trolley;
    }

    [Fact]
    public void TrolleyClampsDecaysAboveTheSoftMaximumAndSetsThePitch()
    {
        Trolley trolley = TrolleyOn(new Vector3(0, 0, 1000));
        Game.Play("2");
        // After two steps the trolley is expected to have settled at 55.
        Assert.Equal(55, trolley.actualVelocity);
        trolley.actualVelocity = 300;
        Game.Play("1");
        // A speed of 300 is expected to be clamped to 255 and then lose 30 * 0.02 = 0.6 in one
        // step, giving 254.4.
        Assert.Equal(255 - 30 * 0.02f, trolley.actualVelocity, 3);
        trolley.actualVelocity = 215;
        Game.Play("60");
        // Starting at 215, which is above the soft maximum, sixty steps are expected to bring the
        // speed down to about 185.
        Assert.Equal(185, trolley.actualVelocity, 1);
        trolley.actualVelocity = 155;
        Game.Play("60");
        // At 155 nothing decays, and the audio channel 6 pitch is expected to read exactly 2.
        Assert.Equal(155, trolley.actualVelocity, 3);
        Assert.Equal(2, Game.Find<AudioManager>("AudioManager").channels[6].pitch, 3);
    }

    [Fact]
    public void TrolleyGainsSpeedDownhillAndLosesItUphill()
    {
        Trolley down = TrolleyOn(new Vector3(0, -1000, 1000));
        down.actualVelocity = 100;
        Game.Play("60");
        // Both rails rise or fall 1000 over a run of 1000, which is 45 degrees. The expected
        // change is therefore 9.81 * sin 45° ≈ 6.94 over the sixty steps.
        Assert.Equal(100 + 9.81f * 0.7071f, down.actualVelocity, 1);
        Trolley up = TrolleyOn(new Vector3(0, 1000, 1000));
        up.actualVelocity = 100;
        Game.Play("60");
        Assert.Equal(100 - 9.81f * 0.7071f, up.actualVelocity, 1);
    }

    [Fact]
    public void TrolleyRidesARotatedAndScaledRailInItsOwnSpace()
    {
        Trolley trolley = TrolleyOn(new Vector3(0, 0, 1000));
        // Go leaves the trolley under a parent, which is rotated and scaled here to check that
        // travel stays in local space.
        trolley.transform.parent.rotation = Quaternion.Euler(0, 90, 0);
        trolley.transform.parent.localScale = Vector3.one * 2;
        Game.Play("30");
        // With the parent scaled by 2, a world-space run at 55 appears as 55 * 0.5 = 27.5 along
        // local z. The trolley must also stay on local z despite the 90-degree turn.
        Assert.InRange(Vector3.Distance(new Vector3(0, 0, 55 * 0.5f), trolley.transform.localPosition), 0, 1);
    }

    [Fact]
    public void UmpireBonusLevelsStackWhileTheRocketRunsAndSmallAwardsAreIgnored()
    {
        Randy randy = Game.Ride();
        var umpire = Game.Find<Umpire>("Umpire");
        // An award of 999 is below the threshold, so no bonus is recorded.
        umpire.DoBonusFeat(999);
        Assert.Equal(0, Umpire.tally.bonusFeatScore);
        umpire.DoBonusFeat(2500);
        // An award of 2500 yields 200 bonus points, names the feat "Phantom Force" and starts the
        // rocket.
        Assert.Equal((200, "Phantom Force"), (Umpire.tally.bonusFeatScore, Game.Text("FeatName")));
        Assert.True(randy.IsDoingRocket());
        umpire.DoBonusFeat(1000);
        umpire.DoBonusFeat(9000);
        // While the rocket runs, 1000 and 9000 add 300 and 500, which stacks the total to 1000.
        Assert.Equal(200 + 300 + 500, Umpire.tally.totalScore);
        Game.Play("300");
        Assert.False(randy.IsDoingRocket());
        umpire.DoBonusFeat(1000);
        // Once the rocket has ended, a further 1000 raises the bonus from 200 to 1100.
        Assert.Equal(1100, Umpire.tally.bonusFeatScore);
    }

    [Fact]
    public void UmpireStreaksGrowWithTheirLengthAndEmptyOrDoubledAirTimeBanksNothing()
    {
        Game.Ride();
        var umpire = Game.Find<Umpire>("Umpire");
        for (int i = 0; i < 4; i++) umpire.DoCollectibleFeat();
        // Four collectibles in a row are expected to show "+27", so each further link in the
        // streak is worth more.
        Assert.Equal("+27", Game.Text("FeatScore"));
        umpire.StopAirTimeFeat();
        umpire.DoAirTimeFeat();
        Game.Play("60");
        // A stop with no start, and then sixty steps of air time, both bank nothing.
        umpire.StopAirTimeFeat();
        Assert.Equal(0, Umpire.tally.airTimeFeatScore);
        umpire.DoAirTimeFeat();
        umpire.DoAirTimeFeat();
        Game.Play("340");
        umpire.StopAirTimeFeat();
        // A doubled start does not reset anything, and 340 steps of air time bank 3.
        Assert.Equal(1 + 1 + 1, Umpire.tally.airTimeFeatScore);
    }

    /// <summary>
    /// Rides, opens the end screen and lets one step pass before setting the score, so the screen
    /// reads the score when it is later submitted.
    /// </summary>
    static void EndScreen(int score)
    {
        Game.Ride();
        Game.Find<RailWraith>("Rail Wraith").endScreen.SetActive(true);
        Game.Play("1");
        Umpire.tally.totalScore = score;
    }

    [Fact]
    public void HighScoreInsertsBelowTiesAndLeavesTheTableForALowScore()
    {
        EndScreen(30000);
        // The inputs walk the three letters to spell "ZAB" before submitting.
        Game.Play("Vertical=-1", "13", "Horizontal=-1", "13", "Vertical=1", "Submit");
        Assert.Equal("ZAB", PlayerPrefs.GetString("Level1Name4"));
        // The new 30000 goes in below the existing 30000, in fourth place, and the old fourth
        // entry "DDD" drops to fifth.
        Assert.Equal(new[] { 50000, 40000, 30000, 30000, 20000 }, Enumerable.Range(1, 5).Select(i => PlayerPrefs.GetInt("Level1Score" + i)));
        Assert.Equal("DDD", PlayerPrefs.GetString("Level1Name5"));

        EndScreen(5000);
        Game.Play("Submit", "1");
        // A score of 5000 does not qualify. The table keeps its five names, and the score is shown
        // as typed.
        Assert.Equal(new[] { "AAA", "BBB", "CCC", "DDD", "EEE" }, Enumerable.Range(1, 5).Select(i => Game.Text("Name " + i)));
        Assert.Equal("5000", Game.Text("Your Score"));
    }

    [Fact]
    public void LeaderboardTogglesItsButtonsAndIgnoresSubmitBeforeASelection()
    {
        EndScreen(100);
        // The two submits reach the leaderboard. Submits made before a button is selected must be
        // ignored.
        Game.Play("Submit", "1", "Submit", "1");
        Assert.True(Game.Shown("Leaderboard"));
        Game.Play("Horizontal=1", "13", "Horizontal=-1");
        Assert.Equal("MainMenu", Host.selected.name);
        Game.Play("13", "Horizontal=1");
        Assert.Equal("Replay", Host.selected.name);
        Game.Play("Submit", "2");
        // Choosing Replay reloads Level1, which starts its countdown at "3".
        Assert.Equal(("Level1", "3"), (SceneManager.GetActiveScene().name, Game.Text("Countdown")));
    }

    [Fact]
    public void PauseSelectionWrapsBothWaysAndRestartReloadsRunning()
    {
        Game.Ride();
        Game.Play("Cancel", "Submit");
        Assert.True(Game.Shown("Pause Panel"));
        Game.Play("Vertical=1");
        // From Resume, moving up wraps to MainMenu, and moving down wraps back to Resume.
        Assert.Equal("MainMenu", Host.selected.name);
        Game.Play("13", "Vertical=-1");
        Assert.Equal("Resume", Host.selected.name);
        Game.Play("13", "Vertical=-1", "Submit", "2");
        // One more step down followed by submit restarts the level, which reloads Level1 and shows
        // the countdown "3".
        Assert.Equal(("Level1", "3"), (SceneManager.GetActiveScene().name, Game.Text("Countdown")));
    }

    [Fact]
    public void AirControlStopsOnAnEmptyTankAndRefuelsUpToFull()
    {
        Randy randy = Game.Ride();
        var meter = Game.Find<UnityEngine.UI.Image>("Strafe Meter");
        var rigidbody = randy.GetComponent<Rigidbody>();
        // Grabbing and then strafing for 320 steps is expected to drain the strafe meter to empty.
        Game.Play("2 Grab=1", "320 Horizontal=1");
        Assert.Equal(0, meter.fillAmount);
        Vector3 before = rigidbody.velocity;
        Game.Play("6 Horizontal=1 Vertical=1");
        // With the tank empty, the input leaves the horizontal velocity unchanged and the channel
        // 1 audio silent.
        Assert.Equal((before.x, before.z), (rigidbody.velocity.x, rigidbody.velocity.z));
        Assert.False(Game.Find<AudioManager>("AudioManager").channels[1].isPlaying);

        randy = Game.Ride();
        // Grabbing again puts Randy back on a trolley, and the meter is expected to refill to
        // exactly 1.
        Game.Play("2 Grab=1", "30 Horizontal=1", "2 Grab=1", "120 Horizontal=-1");
        Assert.True(randy.GetTrolley() != null);
        Assert.Equal(1, Game.Find<UnityEngine.UI.Image>("Strafe Meter").fillAmount);
    }

    [Fact]
    public void FeatTextRejectsAnIntensityOutsideZeroToOne()
    {
        Game.Ride();
        GameObject prefab = Game.Find<Umpire>("Umpire").featTextPrefab;
        // Builds a feat text and applies each intensity in order before playing the wave, so an
        // accepted value can be overwritten only by another accepted one.
        FeatText Wave(params float[] intensities)
        {
            var feat = Object.Instantiate(prefab).GetComponent<FeatText>();
            feat.SetFeatName("Wave");
            foreach (float intensity in intensities) feat.SetAnimationIntensity(intensity);
            feat.PlayFeatWave();
            return feat;
        }
        // Measures how far the highest vertex rises above the font size, which gives the wave's
        // height.
        float Height(FeatText feat) => feat.featNameDisplay.mesh.vertices.Max(v => v.y) - feat.featNameDisplay.fontSize;
        // In the first text 1 is kept and 2 is rejected. In the second both are rejected, so it
        // waves at its default height.
        FeatText full = Wave(1, 2), rejected = Wave(-1, 2);
        Game.Play("2");
        Assert.InRange(Height(rejected), 0.5f, 2.5f);
        Assert.InRange(Height(full), 4, 8);
    }

    static GameObject Collect(string prefab)
    {
        var spines = Game.Find<SpineGenerator>("Loom");
        GameObject source = prefab == "soul" ? spines.collectiblePrefab : spines.rareCollectiblePrefabs.FirstOrDefault(p => p.name == prefab);
        GameObject item = source == null ? new GameObject(prefab) { layer = Scenes.Collectible } : Object.Instantiate(source);
        if (source == null) item.AddComponent<SphereCollider>().isTrigger = true;
        // The item is placed 8 units ahead in z so that sixty steps carry Randy into it. Unity's
        // overloaded == then reports a destroyed item as null.
        item.transform.position = GameObject.Find("Randy").transform.position + new Vector3(0, 0, 8);
        Game.Play("60");
        return item;
    }

    [Fact]
    public void CollectiblesActByTheFirstLetterOfTheirName()
    {
        Randy randy = Game.Ride();
        Host.oneShots.Clear();
        // An item whose name matches no rule is still consumed, but it scores nothing and plays no
        // one-shot sound.
        Assert.True(Collect("rock") == null);
        Assert.Equal(0, Umpire.tally.totalScore);
        Assert.Empty(Host.oneShots);

        Assert.True(Collect("gold") == null);
        // "gold" adds 100 both to the bonus and to the total.
        Assert.Equal((100, 100), (Umpire.tally.bonusFeatScore, Umpire.tally.totalScore));

        Assert.True(Collect("invincibility") == null);
        Assert.True(Game.Shown("Invulnerability Sphere"));
        // Invincibility shows the sphere and disables Randy's capsule collider until the effect
        // ends within 300 steps.
        Assert.False(randy.GetComponent<CapsuleCollider>().enabled);
        Game.Play("300");
        Assert.False(Game.Shown("Invulnerability Sphere"));
    }

    [Fact]
    public void HitsInsideTheInvulnerabilityWindowAreIgnored()
    {
        Randy randy = Game.Ride();
        var health = randy.GetComponent<HurtSystem>();
        GameObject spike = Game.Find<TendrilBuilder>("Loom").spikePrefab;
        Object.Instantiate(spike).transform.position = randy.transform.position;
        Game.Play("2");
        health.Hurt(40);
        Object.Instantiate(spike).transform.position = randy.transform.position;
        Game.Play("2");
        // Health stands at 60 after the first spike and the direct hit of 40, because the hit that
        // lands inside the window is dropped.
        Assert.Equal(60, health.currentHealth);
        Game.Play("120");
        Object.Instantiate(spike).transform.position = randy.transform.position;
        Game.Play("2");
        // After 120 steps the window has closed, and the next spike takes health from 60 to 20.
        Assert.Equal(20, health.currentHealth);
    }

    [Fact]
    public void TendrilsFollowTheirPatternAndCavernsIncludeTheirEndIndex()
    {
        TendrilBuilder builder = null;
        Game.Bench(() =>
        {
            var loom = new GameObject("Loom").AddComponent<Spline>();
            // Four nodes run along z at x = 50, every 100 units, each with its handle 30 units
            // further on.
            for (int i = 0; i < 4; i++) loom.AddNode(new SplineNode(new Vector3(50, 0, 100 * i), new Vector3(50, 0, 100 * i + 30)));
            builder = loom.gameObject.AddComponent<TendrilBuilder>();
            builder.tendrilData = new[] { TendrilBuilder.FollowPattern.Above, TendrilBuilder.FollowPattern.Below, TendrilBuilder.FollowPattern.Orbit, TendrilBuilder.FollowPattern.Right }
                .Select(p => new TendrilBuilder.TendrilData { followPattern = p }).ToArray();
            builder.tendrilFollowDistance = 10;
            builder.tendrilOrbitSpeed = 90;
            // One object serves as tendril, dummy and cavern prefab, so every build yields a plain
            // Spline.
            builder.tendrilPrefab = builder.dummyTendrilPrefab = builder.cavernPrefab = Host.Prefab(new GameObject("Spline", typeof(Spline)));
            builder.cavernMouthPrefab = Host.Prefab(new GameObject("Mouth"));
            builder.cavernData = new[] { new TendrilBuilder.CavernData { tendrilIndex = 0, startIndex = 1, endIndex = 2 } };
            builder.collectibleData = new TendrilBuilder.TendrilObjectData[3];
            builder.BuildTendrils();
            builder.BuildCaverns();
            builder.PopulateCollectibleData();
        });
        // The "Above" pattern offsets by the follow distance in y, giving (50, 10, 100). "Below"
        // gives -10.
        Assert.Equal(new Vector3(50, 10, 100), builder.tendrilData[0].spline.nodes[1].Position);
        Assert.Equal(new Vector3(50, -10, 200), builder.tendrilData[1].spline.nodes[2].Position);
        // The orbit angle runs on across tendrils: the third starts at 360 degrees, then turns 90 about the tangent.
        Assert.Equal(new Vector3(50, 10, 0), builder.tendrilData[2].spline.nodes[0].Position);
        Assert.Equal(new Vector3(40, 0, 100), builder.tendrilData[2].spline.nodes[1].Position);
        // "Right" offsets by +10 in x, and the handle keeps its 30-unit lead, giving (60, 0, 330).
        Assert.Equal((new Vector3(60, 0, 300), new Vector3(60, 0, 330)), (builder.tendrilData[3].spline.nodes[3].Position, builder.tendrilData[3].spline.nodes[3].Direction));
        // The cavern runs from index 1 to index 2 inclusive, so it has nodes at z = 100 and 200.
        Assert.Equal(new[] { 100f, 200f }, builder.cavernData[0].spline.nodes.Select(n => n.Position.z));
        Assert.All(builder.collectibleData.Select((d, i) => (d, i)), e =>
        {
            Assert.Equal(e.i * 1000, e.d.start);
            // Each of the three collectible ranges starts at its index times 1000, lasts between
            // 150 and 799, and never uses Orbit.
            Assert.InRange(e.d.end - e.d.start, 150, 799);
            Assert.NotEqual(TendrilBuilder.FollowPattern.Orbit, e.d.followPattern);
        });
    }

    [Fact]
    public void SpinesLeaveTheStartGapEmpty()
    {
        Game.Level();
        Game.Play("1");
        var loom = Game.Find<Spline>("Loom");
        var spines = Game.Find<SpineGenerator>("Loom");
        float first = Host.Objects.Where(o => o.name == "Spine(Clone)").Min(o => loom.GetDistanceFromLocation(o.transform.position));
        // The nearest spine lies startGap * stepSize along the rail, to the nearest whole unit.
        Assert.Equal(spines.startGap * spines.stepSize, first, 0);
    }

    [Fact]
    public void PerlinSpinesDriftSmoothlyAlongTheRail()
    {
        Game.Bench(() =>
        {
            var rail = new GameObject("Rail").AddComponent<Spline>();
            rail.AddNode(new SplineNode(Vector3.zero, new Vector3(0, 0, 300)));
            rail.AddNode(new SplineNode(new Vector3(0, 0, 1500), new Vector3(0, 0, 1800)));
            var spines = rail.gameObject.AddComponent<SpineGenerator>();
            spines.spinePrefab = Host.Prefab(new GameObject("Spine"));
            spines.startGap = 0;
            spines.chunkSizePercent = 2;
            // A seed whose first pattern is Perlin.
            Random.InitState(9);
        });
        Game.Play("1");
        // Sorting by z puts the spines in rail order, so neighbouring angles can be compared.
        float[] angles = Host.Objects.Where(o => o.name == "Spine(Clone)").OrderBy(o => o.transform.position.z).Select(o => o.transform.eulerAngles.z).ToArray();
        Assert.Equal(100, angles.Length);
        Assert.Equal(angles.Length, angles.Distinct().Count());
        // All 100 angles are distinct, and each differs from the one before it by at most 10
        // degrees.
        Assert.All(angles.Skip(1).Zip(angles), pair => Assert.InRange(Mathf.Abs(pair.First - pair.Second), 0, 10));
    }

    static ScoringSystem Scoring()
    {
        ScoringSystem scoring = null;
        Game.Bench(() =>
        {
            Audio();
            var feat = new GameObject("Feat", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            // The feat prefab carries a Shadow text child alongside its own text.
            new GameObject("Shadow", typeof(RectTransform)).AddComponent<TextMeshProUGUI>().transform.SetParent(feat.transform);
            scoring = new GameObject("Scoring", typeof(RectTransform)).AddComponent<ScoringSystem>();
            scoring.textMeshProTextPrefab = Host.Prefab(feat.gameObject);
            scoring.display = new GameObject("Score", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        });
        Game.Play("1");
        return scoring;
    }

    [Fact]
    public void ScoringSystemBanksSoulStreaksAfterASecond()
    {
        ScoringSystem scoring = Scoring();
        for (int i = 0; i < 6; i++) scoring.SoulCollector();
        Game.Play("1");
        // Six souls are shown as "+180 Soul Harvester".
        Assert.Equal("+180 Soul Harvester", Game.Text("Feat(Clone)"));
        Game.Play("54");
        Assert.Equal(0, ScoringSystem.scoreData.soulCollector);
        Game.Play("10");
        // The 180 has not yet been banked 55 steps in, but it has after 65, and the display then
        // shows it.
        Assert.Equal((180, "180"), (ScoringSystem.scoreData.soulCollector, scoring.display.text));
    }

    [Fact]
    public void ScoringSystemGreedGrantsSpiritSurgeAndNearMissesCoolDown()
    {
        ScoringSystem scoring = Scoring();
        scoring.Greed();
        scoring.NearMiss();
        // Greed adds 1000 to the total and 100 spirit surge. A near miss made straight after it
        // scores nothing.
        Assert.Equal((1000, 100, 0), (ScoringSystem.scoreData.totalScore, ScoringSystem.scoreData.spiritSurge, ScoringSystem.scoreData.nearMiss));
        Game.Play("7");
        scoring.NearMiss();
        scoring.NearMiss();
        // After seven steps, the two near misses together add only 10, so the second is held back
        // by the cooldown.
        Assert.Equal((10, 1010), (ScoringSystem.scoreData.nearMiss, ScoringSystem.scoreData.totalScore));
        scoring.StartArial();
        Game.Play("140");
        scoring.StopArial();
        Assert.Equal(0, ScoringSystem.scoreData.acrobat);
        scoring.StartArial();
        Game.Play("165");
        scoring.StopArial();
        // An aerial of 140 steps banks nothing, while one of 165 steps banks 6.
        Assert.Equal(2 + 2 + 2, ScoringSystem.scoreData.acrobat);
    }
}
