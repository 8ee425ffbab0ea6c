/*
 * Each test starts with a load through Game, which clears PlayerPrefs, reseeds Random, resets the
 * time scale and the recorded clips. The test then feeds play lines to Program.Run and checks
 * objects found by name, TextMesh Pro labels, PlayerPrefs, Host.selected and the clip names in
 * Host.oneShots. Time, PlayerPrefs, Host and Umpire.tally are static and shared by all tests, so
 * parallel runs are turned off. Several tests reload partway through, and each reload wipes any
 * PlayerPrefs key set before it.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job the scripts offer, played through the example's scenes.</summary>
public class JobTests
{
    /// <summary>
    /// Assert.Equal uses this to compare vectors within an inclusive distance. GetHashCode returns
    /// a constant so every vector falls in one bucket and only Equals decides, since close vectors
    /// could not otherwise be given equal hashes.
    /// </summary>
    class Close : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float tolerance;
        public Close(float tolerance) { this.tolerance = tolerance; }
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= tolerance;
        public int GetHashCode(Vector3 v) => 0;
    }

    /// <summary>
    /// The offset is added along world axes, not the named object's local axes; for example, (0, 0,
    /// 8) puts a spawned object 8 units from Randy along world z.
    /// </summary>
    static Vector3 Near(string name, Vector3 offset) => GameObject.Find(name).transform.position + offset;

    [Fact]
    public void MainMenuMovesWrapsAndOpensALevel()
    {
        // Load has just cleared PlayerPrefs, and GetInt gives 0 for a missing key, so only the
        // yInverted value of 1 proves that the menu wrote its defaults during the first frame.
        Game.Load(0);
        Game.Play("1");
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("xInverted"), PlayerPrefs.GetInt("yInverted")));
        Game.Play("Vertical=1");
        // Moving up from the first button selects Credits, and moving down from Credits returns to
        // Level1, so the selection wraps both ways.
        Assert.Equal("Credits", Host.selected.name);
        Game.Play("13", "Vertical=-1");
        Assert.Equal("Level1", Host.selected.name);
        Game.Play("Submit", "1");
        // Scene loads wait for the next frame, so one more frame is played before the active
        // scene's name changes.
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OptionsToggleSaveAndResetKeepsTheAxes()
    {
        Game.Load(0);
        Game.Play("1", "click=Options");
        // The labels show the defaults, X off and Y on; after the toggles and Cancel, the saved
        // values are X 1 and Y 0.
        Assert.Equal(("Off", "On"), (Game.Text("InvertXValue"), Game.Text("InvertYValue")));
        Game.Play("Vertical=1", "Horizontal=1", "13", "click=InvertY");
        Assert.Equal(("On", "Off"), (Game.Text("InvertXValue"), Game.Text("InvertYValue")));
        Game.Play("Cancel");
        Assert.False(Game.Shown("OptionsPanel"));
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("xInverted"), PlayerPrefs.GetInt("yInverted")));
        // This score key is written directly so that ResetScores has something to delete; the
        // check after the reset shows that the two axis keys survive it.
        PlayerPrefs.SetInt("Level1Score1", 7);
        Game.Play("click=Options", "click=ResetScores", "Cancel");
        Assert.False(PlayerPrefs.HasKey("Level1Score1"));
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("xInverted"), PlayerPrefs.GetInt("yInverted")));
        Game.Play("click=Credits");
        Assert.True(Game.Shown("CreditsText"));
        Game.Play("Cancel");
        Assert.False(Game.Shown("CreditsText"));
    }

    [Fact]
    public void CountdownFreezesTimeThenRandyTakesTheFirstRail()
    {
        Game.Load(1);
        Game.Play("2");
        // The time scale stays 0 while the countdown shows 3 and 2. It is back to 1 at Go!, when
        // Randy already holds a trolley, and the label is gone 60 frames later.
        Assert.Equal("3", Game.Text("Countdown"));
        Assert.Equal(0, Time.timeScale);
        Game.Play("60");
        Assert.Equal("2", Game.Text("Countdown"));
        Game.Play("120");
        Assert.Equal("Go!", Game.Text("Countdown"));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.Find<Randy>("Randy").GetTrolley() != null);
        Game.Play("60");
        Assert.False(Game.Shown("Countdown"));
    }

    [Fact]
    public void GrabRidesTheNearestRailAndGrabAgainReleases()
    {
        Randy randy = Game.Ride();
        Trolley trolley = randy.GetTrolley();
        var rigidbody = randy.GetComponent<Rigidbody>();
        // Riding parents the trolley to the first tendril's spline and hangs Randy's rigidbody
        // from its hinge. It also switches gravity off, raises the trolley camera to priority 10
        // and keeps Randy about 5 units below the trolley.
        Assert.Same(Game.Find<TendrilBuilder>("Loom").tendrilData[0].spline.transform, trolley.transform.parent);
        Assert.Same(rigidbody, trolley.GetComponent<HingeJoint>().connectedBody);
        Assert.Equal(10, Game.Find<CinemachineVirtualCamera>("Trolley Camera").Priority);
        Assert.False(rigidbody.useGravity);
        Assert.InRange(Vector3.Distance(randy.transform.position, trolley.transform.position), 4.9f, 5.1f);

        // Grabbing again lets go: gravity returns, the camera drops to 0 and the release clip is
        // recorded. Three frames later the ghost arm shows, with the grab marker within grabRadius
        // of Randy.
        Game.Play("2 Grab=1");
        Assert.True(randy.GetTrolley() == null);
        Assert.True(rigidbody.useGravity);
        Assert.Equal(0, Game.Find<CinemachineVirtualCamera>("Trolley Camera").Priority);
        Assert.Contains("release", Host.oneShots);
        Game.Play("3");
        Assert.True(Game.Shown("Ghost Arm"));
        Assert.InRange(Vector3.Distance(randy.transform.position, GameObject.Find("Grab Marker").transform.position), 0, randy.grabRadius);

        // With a rail in reach, another grab takes it and hides the ghost arm.
        Game.Play("2 Grab=1");
        Assert.True(randy.GetTrolley() != null);
        Assert.False(Game.Shown("Ghost Arm"));
    }

    [Fact]
    public void PivotSwingsRandyAndTheXOptionInvertsIt()
    {
        Randy randy = Game.Ride();
        Game.Play("Pivot=1");
        // Full Pivot sets a motor target of 150. The swing is measured in the trolley's own space
        // so that the trolley's travel along the rail does not count.
        Assert.Equal(150, randy.GetTrolley().GetComponent<HingeJoint>().motor.targetVelocity);
        Vector3 before = randy.GetTrolley().transform.InverseTransformPoint(randy.transform.position);
        Game.Play("30 Pivot=1");
        Vector3 after = randy.GetTrolley().transform.InverseTransformPoint(randy.transform.position);
        Assert.InRange(Vector3.Angle(before, after), 30, 90);

        // Level reloads and clears PlayerPrefs, so the X option is set after it and before the
        // countdown frames. Half Pivot then gives -37.5, and the negative sign shows the
        // inversion.
        Game.Level();
        PlayerPrefs.SetInt("xInverted", 1);
        Game.Play("250", "Pivot=0.5");
        randy = Game.Find<Randy>("Randy");
        Assert.Equal(-37.5f, randy.GetTrolley().GetComponent<HingeJoint>().motor.targetVelocity);
    }

    [Fact]
    public void RailEndReleasesAndTheAvatarZoneTurnsGrabIntoWind()
    {
        Randy randy = Game.Ride();
        // With the zone placed on Randy, a grab records the wind clip and keeps the trolley
        // instead of releasing it.
        GameObject.Find("Avatar Zone").transform.position = randy.transform.position;
        Game.Play("2");
        Game.Play("2 Grab=1");
        Assert.Contains("wind", Host.oneShots);
        Assert.True(randy.GetTrolley() != null);

        // The trolley speed is raised and the wraith is made inactive before the 900 frames; by
        // their end Randy is off the rail with gravity on.
        randy.GetTrolley().actualVelocity = 255;
        GameObject.Find("Rail Wraith").SetActive(false);
        Game.Play("900");
        Assert.True(randy.GetTrolley() == null);
        Assert.True(randy.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void StrafingDrainsTheMeterInFlightAndHorizontalRefuelsOnARail()
    {
        Randy randy = Game.Ride();
        var rigidbody = randy.GetComponent<Rigidbody>();
        Game.Play("2 Grab=1");
        Vector3 velocity = rigidbody.velocity;
        // After letting go, 20 frames of strafing in flight drain the meter to between 0.9 and
        // 0.99 and play channel 1.
        Game.Play("20 Horizontal=1 Vertical=1");
        Image meter = Game.Find<Image>("Strafe Meter");
        Assert.InRange(meter.fillAmount, 0.9f, 0.99f);
        // Free fall over 0.34 s would take about 3.34 off the vertical speed. Requiring less than
        // 2.34 lost shows that strafing held the fall back by more than 1.
        Assert.True(rigidbody.velocity.y > velocity.y - 9.81f * 0.34f + 1);
        Assert.True(Game.Find<AudioManager>("AudioManager").channels[1].isPlaying);
        float drained = meter.fillAmount;
        // Back on a rail, Horizontal alone refills the meter above its drained value.
        Game.Play("2 Grab=1", "10 Horizontal=1");
        Assert.True(meter.fillAmount > drained);
    }

    [Fact]
    public void CollectiblesArePulledInShrunkAndApplied()
    {
        Randy randy = Game.Ride();
        var spines = Game.Find<SpineGenerator>("Loom");
        GameObject soul = Object.Instantiate(spines.collectiblePrefab);
        // Within 6 frames the soul is parented to Randy and its x scale is below 1. After 60 more
        // frames it is gone, the trolley is more than 2 faster, the soul clip is recorded and the
        // feat label reads Soul Harvester.
        soul.transform.position = Near("Randy", new Vector3(0, 0, 8));
        float speed = randy.GetTrolley().actualVelocity;
        Game.Play("6");
        Assert.Same(randy.transform, soul.transform.parent);
        Assert.True(soul.transform.localScale.x < 1);
        Game.Play("60");
        Assert.True(soul == null);
        Assert.True(randy.GetTrolley().actualVelocity > speed + 2);
        Assert.Contains("soul", Host.oneShots);
        Assert.Equal("Soul Harvester", Game.Text("FeatName"));
    }

    [Fact]
    public void FeatsAreBankedIntoTheScoreAndTheTally()
    {
        Randy randy = Game.Ride();
        var umpire = Game.Find<Umpire>("Umpire");
        // Two collectible feats are banked late: the score still reads 0 after 30 frames and reads
        // 3 after 70.
        umpire.DoCollectibleFeat();
        umpire.DoCollectibleFeat();
        Game.Play("30");
        Assert.Equal("0", Game.Text("Score"));
        Game.Play("40");
        Assert.Equal("3", Game.Text("Score"));
        Assert.Equal(3, Umpire.tally.collectibleFeatScore);

        // An obstacle 8 units to Randy's side counts as a dodge worth 10, so the score goes from 3
        // to 13.
        Object.Instantiate(Game.Find<TestObstaclePlacer>("Obstacle Placer").obstaclePrefab).transform.position = Near("Randy", new Vector3(8, 0, 0));
        Game.Play("2");
        Assert.Equal("13", Game.Text("Score"));
        Assert.Equal(10, Umpire.tally.dodgeFeatScore);

        // The rare collectible adds 100, giving 113; it also starts Randy's rocket and enlarges
        // the score text past size 45.
        GameObject gold = Object.Instantiate(Game.Find<SpineGenerator>("Loom").rareCollectiblePrefabs[0]);
        gold.transform.position = Near("Randy", new Vector3(0, 0, 8));
        Game.Play("40");
        Assert.Equal(113, Umpire.tally.totalScore);
        Assert.True(randy.IsDoingRocket());
        Assert.True(Game.Find<TMPro.TextMeshProUGUI>("Score").fontSize > 45);

        // After 400 frames in flight the Hangman feat is named. Ending air time directly banks a
        // positive score, and the label then shows the whole total.
        Game.Play("2 Grab=1", "400");
        Assert.Equal("Hangman", Game.Text("FeatName"));
        umpire.StopAirTimeFeat();
        Assert.True(Umpire.tally.airTimeFeatScore > 0);
        Assert.Equal(Umpire.tally.totalScore.ToString(), Game.Text("Score"));
    }

    [Fact]
    public void HitsCostHealthRegenerateAndDeathRespawnsOnARail()
    {
        Randy randy = Game.Ride();
        var health = randy.GetComponent<HurtSystem>();
        // The level's own spike is switched off, so the only hit comes from the spike placed on
        // Randy.
        GameObject.Find("Spike(Clone)").SetActive(false);
        GameObject spike = Game.Find<TendrilBuilder>("Loom").spikePrefab;
        Object.Instantiate(spike).transform.position = randy.transform.position;
        Game.Play("2");
        // One hit takes health from 100 to 60. Health stays at 60 for the next 60 frames and is
        // back at 100 after 200 more.
        Assert.Equal(60, health.currentHealth);
        Assert.Contains("hurt", Host.oneShots);
        Game.Play("60");
        Assert.Equal(60, health.currentHealth);
        Game.Play("200");
        Assert.Equal(100, health.currentHealth);

        // Three hits 130 frames apart cost 120 of 100 health, so Randy dies: health resets to 100,
        // he has no trolley and time stands at 0. After 190 frames he is on a rail again, and
        // Hurt(25) takes 100 down to 75.
        for (int hit = 0; hit < 3; hit++)
        {
            Object.Instantiate(spike).transform.position = randy.transform.position;
            Game.Play("130");
        }
        Assert.Equal(100, health.currentHealth);
        Assert.True(randy.GetTrolley() == null);
        Assert.Equal(0, Time.timeScale);
        Game.Play("190");
        Assert.True(randy.GetTrolley() != null);
        Game.Play("130");
        health.Hurt(25);
        Assert.Equal(75, health.currentHealth);
    }

    [Fact]
    public void TimerRunsFromGoAndTheSpeedometerShowsRandysSpeed()
    {
        Game.Level();
        // The timer is frozen during the countdown: the hundredths do not change over 70 frames
        // and the seconds read 00. After 400 frames in all, the clock reads 00:03.
        Game.Play("100");
        string frozen = Game.Text("Hundredths");
        Game.Play("70");
        Assert.Equal(("00", frozen), (Game.Text("Seconds"), Game.Text("Hundredths")));
        Game.Play("230");
        Assert.Equal(("00", "03"), (Game.Text("Minutes"), Game.Text("Seconds")));
        // The speed label is Randy's speed, truncated to an integer.
        Assert.Equal(((int)Game.Find<Rigidbody>("Randy").velocity.magnitude).ToString(), Game.Text("Speed"));
    }

    [Fact]
    public void PauseFreezesAndResumesTheRideAndLeadsToTheMenu()
    {
        Game.Ride();
        var audio = Game.Find<AudioManager>("AudioManager");
        // Cancel stops time, shows the panel and stops rail channel 6. Resume, reached by moving
        // down, restarts both, and m leads to the menu one frame later.
        Game.Play("Cancel");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Game.Shown("Pause Panel"));
        Assert.False(audio.channels[6].isPlaying);
        Game.Play("Vertical=-1");
        Assert.Equal("Resume", Host.selected.name);
        Game.Play("Submit");
        Assert.Equal(1, Time.timeScale);
        Assert.True(audio.channels[6].isPlaying);
        Assert.False(Game.Shown("Pause Panel"));
        Game.Play("m", "1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HellspawnRunTheTendrilsAndTheWraithEndsTheRun()
    {
        Game.Level();
        // The speed is set on the prefab, so clones made from it afterwards, including the first
        // one spawned within 2 frames, start at 1000.
        Game.Find<RailWraith>("Rail Wraith").hellspawnPrefab.GetComponent<Hellspawn>().travelSpeed = 1000;
        Game.Play("2");
        var first = Game.Find<Hellspawn>("Hellspawn(Clone)");
        // This world-space start point of the first hellspawn's spline is the height its later
        // fall is measured against.
        Vector3 start = first.spline.transform.TransformPoint(first.spline.nodes[0].Position);
        Game.Play("240", "120");
        var tendrils = Game.Find<TendrilBuilder>("Loom").tendrilData.Select(t => t.spline).ToArray();
        // Assert.Equal on sequences compares in order, so the live hellspawn must run the first
        // two tendrils in tendril order.
        Assert.Equal(tendrils.Take(2), Host.Objects.Select(o => o.GetComponent<Hellspawn>()).Where(h => h != null).Select(h => h.spline));
        Assert.True(first.GetComponent<Rigidbody>().velocity.y < 0);
        // By now the first hellspawn has left its spline and fallen more than 20 units below its
        // start; 300 frames later it has been destroyed.
        Assert.True(first.transform.position.y < start.y - 20);
        Game.Play("300");
        Assert.True(first == null);

        // Ride reloads the level. Flying Randy to 30 units behind the wraith along z ends the run:
        // all three position axes are frozen (2 + 4 + 8 = 14, FreezePosition) and the first letter
        // shows.
        Randy randy = Game.Ride();
        Game.Play("2 Grab=1");
        randy.transform.position = Near("Rail Wraith", new Vector3(0, 0, -30));
        Game.Play("2");
        Assert.Equal(RigidbodyConstraints.FreezePosition, randy.GetComponent<Rigidbody>().constraints);
        Assert.True(Game.Shown("Letter 1"));
    }

    [Fact]
    public void AGoodRunEntersItsNameInTheLevelsTopFive()
    {
        Game.Load(0);
        // The recorded play is read from the example folder, four levels up from the test's
        // working folder, and stops before the leaderboard section.
        foreach (string line in System.IO.File.ReadAllLines("../../../../example/play.txt").TakeWhile(l => !l.StartsWith("# Leaderboard")))
            Program.Run(line);
        Game.Play("1");
        // The run's 11847 enters fifth place as BZA, while DDD with 20000 stays fourth.
        Assert.Equal(("BZA", "11847", "11847"), (Game.Text("Name 5"), Game.Text("Score 5"), Game.Text("Your Score")));
        Assert.Equal(("DDD", 20000), (PlayerPrefs.GetString("Level1Name4"), PlayerPrefs.GetInt("Level1Score4")));
        // From the leaderboard, Horizontal then Submit restarts Level1 at its countdown.
        Game.Play("Horizontal=1", "Submit", "2");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Equal("3", Game.Text("Countdown"));
    }

    [Fact]
    public void GameOverFadesAndReturnsToTheMenu()
    {
        Randy randy = Game.Ride(3);
        // Both the maximum and the current health are raised to 1000, so the run in level 3 ends
        // at the wraith and not by damage.
        randy.GetComponent<HurtSystem>().health = 1000;
        randy.GetComponent<HurtSystem>().currentHealth = 1000;
        Game.Play("2 Grab=1");
        randy.transform.position = Near("Rail Wraith", new Vector3(0, 0, -30));
        Game.Play("2");
        var text = Game.Find<TMPro.TextMeshProUGUI>("Game Over");
        // The Game Over text fades in (alpha 0.5 to 1 after 90 frames, 1 after 190) and fades out
        // by 290. The menu loads between frames 305 and 345.
        Game.Play("90");
        Assert.InRange(text.color.a, 0.5f, 1);
        Assert.Contains("gameOver", Host.oneShots);
        Game.Play("100");
        Assert.Equal(1, text.color.a);
        Game.Play("100");
        Assert.InRange(text.color.a, 0, 0.5f);
        Game.Play("15");
        Assert.Equal("Level3", SceneManager.GetActiveScene().name);
        Game.Play("40");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HelperSlowsTimeSpeaksAndTheAxisConfirms()
    {
        Game.Ride(helper: true);
        // After 15 frames the helper's slow motion is still ramping: the time scale lies between
        // 0.41 and 0.99 and the avatar is growing. Twenty-five frames later they have settled at
        // 0.4 and full size.
        Game.Play("15");
        Transform avatar = GameObject.Find("Avatar").transform;
        Assert.InRange(Time.timeScale, 0.41f, 0.99f);
        Assert.InRange(avatar.localScale.x, 0.01f, 0.99f);
        Game.Play("25");
        Assert.Equal((0.4f, 1f), (Time.timeScale, avatar.localScale.x));
        Assert.False(Game.Shown("Dialogue"));
        Game.Play("35");
        // After 35 more frames the dialogue holds 1 to 18 of the 19 characters in its line; 40
        // frames later it shows the whole line.
        Assert.Equal("<Pivot>", Game.Text("Prompt"));
        string partial = Game.Text("Dialogue");
        Assert.InRange(partial.Length, 1, 18);
        Game.Play("40");
        Assert.Equal("Hold Pivot to swing", Game.Text("Dialogue"));
        // Pivot answers the prompt, ramping time back to 1 and shrinking the avatar to 0.
        Game.Play("Pivot=1", "30");
        Assert.Equal((1f, 0f), (Time.timeScale, avatar.localScale.x));
        Assert.False(Game.Shown("Dialogue"));
        // Leaving slow motion while entering it still ramps: the later ramp alone runs on, so a pause holds.
        var slowMotion = Game.Find<TimeScaleManager>("TimeScaleManager");
        slowMotion.EnterSlowMo(0.4f, 3f);
        Game.Play("5");
        slowMotion.ExitSlowMo(3f);
        Game.Play("60", "Cancel", "5");
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void LevelBuildingLaysOutTendrilsAndDressing()
    {
        Game.Load(1);
        var builder = Game.Find<TendrilBuilder>("Loom");
        var loom = builder.GetComponent<SplineMesh.Spline>();
        // Each tendril spline has six nodes. The first tendril copies the loom's node 3, and the
        // other two start mirrored across x at -35.78 and 35.78, both at y -17.89, within 0.01.
        Assert.All(builder.tendrilData, t => Assert.Equal(6, t.spline.nodes.Count));
        Assert.Equal(loom.nodes[3].Position, builder.tendrilData[0].spline.nodes[3].Position);
        Assert.Equal(new Vector3(-35.78f, -17.89f, 0), builder.tendrilData[1].spline.nodes[0].Position, new Close(0.01f));
        Assert.Equal(new Vector3(35.78f, -17.89f, 0), builder.tendrilData[2].spline.nodes[0].Position, new Close(0.01f));
        // Three finger flaps hang on splines whose node 1 sits at y -1000, and the first cavern
        // spline has three nodes.
        var droops = Host.Objects.Where(o => o.name == "Finger Flap(Clone)").Select(o => o.GetComponent<SplineMesh.Spline>()).ToList();
        Assert.Equal(3, droops.Count);
        Assert.Equal(-1000, droops[0].nodes[1].Position.y);
        Assert.Equal(3, builder.cavernData[0].spline.nodes.Count);
        // The build places exactly one spike, one blockade, one walkway and one tower or spire,
        // and at least one soul.
        Assert.Equal((1, 1), (Game.Count("Spike(Clone)"), Game.Count("Blockade(Clone)")));
        Assert.True(Game.Count("soul(Clone)") > 0);
        Assert.Equal((1, 1), (Game.Count("Walkway(Clone)"), Host.Objects.Count(o => o.name is "Tower(Clone)" or "Spire(Clone)")));
        // One frame later there are 15 obstacles, copied tendrils of six nodes each, more than 20
        // spines and at least one trampoline or building.
        Game.Play("1");
        Assert.Equal(15, Game.Count("Obstacle(Clone)"));
        var copies = Game.Find<TendrilPlacer>("Loom").tendrils;
        Assert.All(copies, c => Assert.Equal(6, c.nodes.Count));
        Assert.True(Game.Count("Spine(Clone)") > 20);
        Assert.True(Game.Count("Trampoline(Clone)") + Game.Count("Building(Clone)") > 0);
    }

    [Fact]
    public void AudioPlaysChannelsMusicLoopsAndFollowsSlowMotion()
    {
        Game.Level(helper: true);
        var audio = Game.Find<AudioManager>("AudioManager");
        // Nine channels sit under the manager; channel 8 is the looping music, already playing. On
        // the rail, channel 6 plays the tendril clip.
        Assert.Equal(9, audio.GetComponentsInChildren<AudioSource>().Length);
        Assert.True(audio.channels[8].isPlaying && audio.channels[8].loop);
        Game.Play("250");
        Assert.True(audio.channels[6].isPlaying);
        Assert.Equal("tendril", audio.channels[6].clip.name);
        float railPitch = audio.channels[6].pitch;
        Game.Play("40");
        // The index filter skips channel 6. In slow motion every other channel plays at pitch 0.4
        // while channel 6 drops below its rail pitch, and after Pivot the others are back at 1.
        Assert.All(audio.channels.Where((c, i) => i != 6), c => Assert.Equal(0.4f, c.pitch));
        Assert.True(audio.channels[6].pitch < railPitch);
        Game.Play("40", "Pivot=1", "30");
        Assert.All(audio.channels.Where((c, i) => i != 6), c => Assert.Equal(1, c.pitch));
    }

    [Fact]
    public void SmallBehavioursMoveAsTheyShould()
    {
        Game.Ride(helper: true);
        Game.Play("40");
        // Values are taken after 40 frames and compared after 30 more: the spinner turns, the lava
        // texture scrolls along x and the avatar moves in height.
        Transform spinner = GameObject.Find("Spinner").transform, avatar = GameObject.Find("Avatar").transform;
        Material lava = Game.Find<Renderer>("Lava").sharedMaterial;
        Vector2 offset = lava.textureOffset;
        float spin = spinner.eulerAngles.x, height = avatar.position.y;
        Game.Play("30", "TestPivot=0.5");
        Assert.NotEqual(spin, spinner.eulerAngles.x);
        Assert.True(lava.textureOffset.x > offset.x);
        Assert.NotEqual(height, avatar.position.y);
        // The test arm's z scale matches the distance from its root to Randy to two decimal
        // places, and the test hand copies the Hand's rotation.
        Assert.Equal(Vector3.Distance(Near("Test Arm Root", Vector3.zero), Near("Randy", Vector3.zero)), GameObject.Find("Test Arm").transform.localScale.z, 2);
        Assert.Equal(GameObject.Find("Hand").transform.rotation.eulerAngles, GameObject.Find("Test Hand").transform.rotation.eulerAngles);
        // The test pendulum's motor targets 50, and one frame later its force is 0.
        Assert.Equal(50, Game.Find<HingeJoint>("Test Pendulum").motor.targetVelocity);
        Game.Play("1");
        Assert.Equal(0, Game.Find<HingeJoint>("Test Pendulum").motor.force);
        // The loop's increment plays one frame after each check, so for 60 frames the avatar stays
        // within 0.01 of its parent's height.
        for (int frame = 0; frame < 60; frame++, Game.Play("1"))
            Assert.InRange(avatar.position.y, avatar.parent.position.y - 0.01f, avatar.parent.position.y + 0.01f);
    }
}
