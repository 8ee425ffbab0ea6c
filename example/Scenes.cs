/*
 * Builds in code what project settings and scene files would hold. Setup names six layers from
 * index 8 on, sets which layer pairs may collide, and registers four scene builders with Host by
 * build index; Program.Main then loads index 0. Each builder creates objects with small helpers
 * that make a GameObject, attach a component, collider or UI piece, and hand prefab templates to
 * Host.Prefab. The three levels share one builder whose flag picks a high-score end screen or a
 * game-over text. Inside a level, order matters: the loom and its tendrils are built before
 * anything reads their splines, and fields are wired only to objects made earlier in the same
 * method.
 */
using System;
using System.Linq;
using System.Reflection;
using Cinemachine;
using SplineMesh;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Pattern = TendrilBuilder.FollowPattern;

/// <summary>
/// What Unity's project settings, scene files and editor would hold: the layers, the four scenes with
/// every script wired, and the level geometry the editor tools would have generated.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer indices. Setup copies the names into LayerMask.names starting at Player, so the order
    /// of its name array must match these values: Player=8 up to Zone=13.
    /// </summary>
    public const int Player = 8, Rail = 9, Collectible = 10, Pickup = 11, NearMiss = 12, Zone = 13;

    public static void Setup()
    {
        string[] layers = { "Player", "Rail", "Collectible", "Pickup", "NearMiss", "Zone" };
        // Writes the six names into slots 8 to 13; LayerMask.names must already have at least 14
        // entries, or CopyTo throws.
        layers.CopyTo(LayerMask.names, Player);
        // For every layer pair, Rail collides with nothing. Collectible collides only with Pickup,
        // Pickup only with Collectible, and Zone only with Player. For example, when layer equals
        // Pickup, the Collectible line passes false, which turns that one pair back on; every
        // other layer passes true.
        for (int layer = 0; layer < 32; layer++)
        {
            Physics.IgnoreLayerCollision(Rail, layer);
            Physics.IgnoreLayerCollision(Collectible, layer, layer != Pickup);
            Physics.IgnoreLayerCollision(Pickup, layer, layer != Collectible);
            Physics.IgnoreLayerCollision(Zone, layer, layer != Player);
        }
        // NearMiss is set to ignore Player and itself. Its pairs with other layers keep whatever
        // the loop above or the defaults left them.
        Physics.IgnoreLayerCollision(NearMiss, Player);
        Physics.IgnoreLayerCollision(NearMiss, NearMiss);
        // Levels 1 and 2 are built with the high-score screen and level 3 with the game-over text;
        // the index is what Host.LoadScene receives.
        Host.AddScene(0, "MainMenu", MainMenu);
        Host.AddScene(1, "Level1", () => Level(true));
        Host.AddScene(2, "Level2", () => Level(true));
        Host.AddScene(3, "Level3", () => Level(false));
    }

    /// <summary>
    /// With ui true, the RectTransform is the first component, which GameObject.transform reads as
    /// components[0]. SetParent with worldPositionStays false keeps the local values, so position
    /// is then set relative to parent; with no parent it is the world position.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, bool ui = false)
    {
        var obj = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = position;
        return obj;
    }

    /// <summary>
    /// The component goes on a new, non-UI object, so under a canvas such as the HUD it still has a
    /// plain Transform.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, Vector3 position = default) where T : Component =>
        Make(name, parent, position).AddComponent<T>();

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var display = Make(name, parent, ui: true).AddComponent<TextMeshProUGUI>();
        display.text = text;
        return display;
    }

    static Image Bar(string name, Transform parent) => Make(name, parent, ui: true).AddComponent<Image>();

    /// <summary>
    /// The object's name is what a click=Name input line in Program.Run looks up with
    /// GameObject.Find to invoke this listener.
    /// </summary>
    static Button Click(string name, Transform parent, Action onClick)
    {
        var button = Make(name, parent, ui: true).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Returns the same object so calls can be chained inline; the layer defaults to 0 and the
    /// collider is solid unless trigger is set.
    /// </summary>
    static GameObject Sphere(GameObject obj, float radius, int layer = 0, bool trigger = false)
    {
        var collider = obj.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        obj.layer = layer;
        return obj;
    }

    /// <summary>
    /// A radius of 0 or less adds no collider. The method returns what Host.Prefab gives back for
    /// the template built here, and that returned object is what the builders store in prefab
    /// fields.
    /// </summary>
    static GameObject Prefab(string name, float radius = 0, int layer = 0, bool trigger = false, params Type[] components)
    {
        var prefab = new GameObject(name, components);
        if (radius > 0) Sphere(prefab, radius, layer, trigger);
        return Host.Prefab(prefab);
    }

    /// <summary>
    /// Deactivates the object and returns it, so a field can be wired to a starting-hidden object
    /// in one expression.
    /// </summary>
    static GameObject Hidden(GameObject obj)
    {
        obj.SetActive(false);
        return obj;
    }

    static void MainMenu()
    {
        Transform canvas = Make("Canvas", ui: true).transform;
        var menu = Add<MainMenuScript>("Menu", canvas);
        // All five menu buttons go into levelButtons, including Options and Credits.
        menu.levelButtons = new[]
        {
            Click("Level1", canvas, menu.Level1), Click("Level2", canvas, menu.Level2), Click("Level3", canvas, menu.Level3),
            Click("Options", canvas, menu.Options), Click("Credits", canvas, menu.Credits)
        };
        menu.options = Make("OptionsPanel", canvas, ui: true);
        Transform options = menu.options.transform;
        // selectorButtons and optionsText pair by index: InvertX and its value text at 0, InvertY
        // and its value text at 1.
        menu.selectorButtons = new[] { Click("InvertX", options, menu.optionClick0), Click("InvertY", options, menu.optionClick1) };
        menu.optionsText = new[] { Text("InvertXValue", options), Text("InvertYValue", options) };
        // ResetScores and Back are held in no field; only their listeners tie them to the menu.
        Click("ResetScores", options, menu.resetScoreBoard);
        Click("Back", options, menu.OptionsBack);
        menu.credits = Make("CreditsPanel", canvas, ui: true);
        Text("CreditsText", menu.credits.transform, "Programming, art and sound by the team");
    }

    /// <summary>
    /// Each pair is a node's Position and its Direction. In the spline used here, Direction is a
    /// control point, not a unit vector, so the first curve leaves the origin toward (0,-50,100).
    /// Overall, the path drops 800 units while running 2000 along z.
    /// </summary>
    static readonly (Vector3 position, Vector3 direction)[] loomNodes =
    {
        (new Vector3(0, 0, 0), new Vector3(0, -50, 100)),
        (new Vector3(0, -200, 400), new Vector3(0, -250, 500)),
        (new Vector3(0, -400, 800), new Vector3(0, -450, 900)),
        (new Vector3(0, -550, 1200), new Vector3(0, -600, 1300)),
        (new Vector3(0, -700, 1600), new Vector3(0, -750, 1700)),
        (new Vector3(0, -800, 2000), new Vector3(0, -800, 2100)),
    };

    static void Level(bool highScores)
    {
        Transform hud = Make("Canvas", ui: true).transform;
        var audio = Add<AudioManager>("AudioManager");
        audio.tag = "AudioManager";
        // Reflection gives each public AudioClip field a clip named after the field with "Sound"
        // removed; a field named jumpSound would get a clip named jump. These clip names are what
        // View prints under loops and once.
        foreach (FieldInfo field in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(audio, new AudioClip(field.Name.Replace("Sound", "")));

        // The loom, its tendrils and what the editor tools place along them.
        var loomObject = Make("Loom");
        var loom = loomObject.AddComponent<Spline>();
        // Each AddNode after the first closes a curve with the previous node, so these six nodes
        // make five curves.
        foreach (var (position, direction) in loomNodes) loom.AddNode(new SplineNode(position, direction));
        var builder = loomObject.AddComponent<TendrilBuilder>();
        // One tendril per pattern, at index 0 Center, 1 Left and 2 Right. The cavern and blockade
        // data below refer to index 1, so they belong to the Left tendril.
        builder.tendrilData = new[] { Pattern.Center, Pattern.Left, Pattern.Right }.Select(p => new TendrilBuilder.TendrilData { followPattern = p }).ToArray();
        builder.tendrilFollowDistance = 40;
        builder.tendrilPrefab = Prefab("Tendril", components: typeof(Spline));
        builder.dummyTendrilPrefab = Prefab("Finger Flap", components: typeof(Spline));
        builder.cavernPrefab = Prefab("Cavern", components: typeof(Spline));
        builder.cavernMouthPrefab = Prefab("Cavern Mouth");
        builder.cavernData = new[] { new TendrilBuilder.CavernData { tendrilIndex = 1, startIndex = 0, endIndex = 2 } };
        GameObject soul = Prefab("soul", 1, Collectible, true);
        builder.collectiblePrefab = soul;
        builder.collectibleData = new TendrilBuilder.TendrilObjectData[3];
        builder.spikePrefab = Prefab("Spike", 5);
        builder.spikeData = new[] { new TendrilBuilder.TendrilObjectData(300, 310, 0, Pattern.Below) };
        builder.blockadePrefab = Prefab("Blockade", 6);
        builder.blockadeData = new[] { new TendrilBuilder.BlockadeData { tendrilIndex = 1, distance = 600 } };
        // These steps run before the loop below, which reads each tendril's spline, so they must
        // stay ahead of it and of firstTendril.
        builder.BuildTendrils();
        builder.BuildCaverns();
        builder.PopulateCollectibleData();
        builder.PlaceCollectibles();
        builder.PlaceSpikes();
        builder.PlaceBlockades();
        foreach (TendrilBuilder.TendrilData tendril in builder.tendrilData)
        {
            // What the mesh tool generates: colliders on layer Rail, grandchildren of the spline.
            Transform tiles = Make("generated by SplineMeshTiling", tendril.spline.transform).transform;
            // A tile goes every 8 units of arc length, each with a radius-4 sphere, so
            // neighbouring colliders just touch; a tendril 100 long gets 13 tiles, at 0, 8 and so
            // on up to 96. Samples are in the spline's local space. The tiles parent sits at local
            // zero under the spline, so each tile's localPosition equals the sample location.
            for (float d = 0; d < tendril.spline.Length; d += 8)
                Sphere(Make("Tile", tiles, tendril.spline.GetSampleAtDistance(d).location), 4, Rail);
        }
        var placer = loomObject.AddComponent<TendrilPlacer>();
        placer.tendrilPrefab = builder.tendrilPrefab;
        placer.tendrils = new Spline[2];
        var spines = loomObject.AddComponent<SpineGenerator>();
        spines.spinePrefab = Prefab("Spine");
        spines.collectiblePrefab = soul;
        spines.rareCollectiblePrefabs = new[] { Prefab("gold", 1, Collectible, true), Prefab("invincibility", 1, Collectible, true) };
        // A constant curve at 1. The doubleOffsetCurve below rises linearly from 0 to 0.5.
        spines.collectibleGenerationCurve = AnimationCurve.Linear(0, 1, 1, 1);
        spines.startGap = 10;
        spines.doubleOffsetCurve = AnimationCurve.Linear(0, 0, 1, 0.5f);
        var trampolines = loomObject.AddComponent<TrampolinePlacer>();
        trampolines.toPlace = Prefab("Trampoline");
        trampolines.offset = 20;
        loomObject.AddComponent<TestBuildingPlacer>().toPlace = Prefab("Building");
        // Used below to place the helper trigger and the avatar zone at distances along this
        // tendril.
        Spline firstTendril = builder.tendrilData[0].spline;

        // The HUD and the level's managers.
        var umpire = Add<Umpire>("Umpire", hud);
        var timer = Add<UITImer>("Timer", hud);
        timer.minutes = Text("Minutes", hud, "00");
        timer.seconds = Text("Seconds", hud, "00");
        timer.hundredths = Text("Hundredths", hud, "00");
        umpire.timer = timer;
        umpire.totalScoreDisplay = Text("Score", hud, "0");
        umpire.streakDecay = 1;
        umpire.maximumCollectibleValue = 200;
        var feat = Make("FeatText", ui: true);
        var featText = feat.AddComponent<FeatText>();
        featText.featNameDisplay = Text("FeatName", feat.transform);
        featText.featScoreDisplay = Text("FeatScore", feat.transform);
        featText.waveAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        featText.bulgeAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        featText.SetCurveHeight(new Vector2(1, 2));
        featText.SetCurveScale(new Vector2(2, 8));
        // Built without a parent, so the feat text is not under the HUD canvas; the object handed
        // to Host.Prefab becomes the umpire's template.
        umpire.featTextPrefab = Host.Prefab(feat);

        // Randy and his rig.
        var randyObject = Make("Randy", null, new Vector3(0, -8, 0));
        randyObject.tag = "Player";
        randyObject.layer = Player;
        Transform rig = randyObject.transform;
        randyObject.AddComponent<Rigidbody>();
        randyObject.AddComponent<CapsuleCollider>().radius = 1.5f;
        var randy = randyObject.AddComponent<Randy>();
        randy.pivotAxis = "Pivot";
        randy.grabAxis = "Grab";
        randy.grabMarker = Make("Grab Marker");
        randy.ghostArm = Make("Ghost Arm", rig);
        randy.shoulder = Make("Shoulder", rig, new Vector3(0.5f, 1, 0));
        // Elbow and wrist are both direct children of the shoulder, at 1 and 2 units up, not a
        // chain.
        randy.elbow = Make("Elbow", randy.shoulder.transform, new Vector3(0, 1, 0));
        randy.wrist = Make("Wrist", randy.shoulder.transform, new Vector3(0, 2, 0));
        randy.forearm = Make("Forearm", rig);
        randy.hand = Make("Hand", rig);
        randy.rigPackageHandle = Make("Rig Package", rig);
        randy.arialRig = Make("Aerial Rig", randy.rigPackageHandle.transform);
        randy.arialRig.AddComponent<Animation>();
        randy.railRig = Make("Rail Rig", randy.rigPackageHandle.transform);
        randy.hurtRig = Make("Hurt Rig", randy.rigPackageHandle.transform);
        randy.strafeRig = Make("Strafe Rig", randy.rigPackageHandle.transform);
        randy.trolleyVirtualCamera = Add<CinemachineVirtualCamera>("Trolley Camera");
        randy.randyVirtualCamera = Add<CinemachineVirtualCamera>("Randy Camera");
        // Only the Randy camera gets an explicit priority here.
        randy.randyVirtualCamera.Priority = 5;
        randy.speedLines = Add<ParticleSystem>("Speed Lines", rig);
        randy.rocketParticles = Add<ParticleSystem>("Rocket Particles", rig);
        randy.aberrationVolume = Add<PostProcessVolume>("Aberration Volume");
        randy.umpire = umpire;
        randy.trolleyPrefab = Prefab("Trolley", components: new[] { typeof(Rigidbody), typeof(Trolley) });
        // Gravity is turned off on the trolley template's Rigidbody, not on any placed object.
        randy.trolleyPrefab.GetComponent<Rigidbody>().useGravity = false;
        umpire.randy = randy;

        // A child of Randy on layer Pickup with a radius-12 trigger. Under Setup's rules, Pickup
        // collides only with Collectible, the layer the soul, gold and invincibility prefabs use.
        var collector = Make("Collector", rig);
        Sphere(collector, 12, Pickup, true);
        var collectibles = collector.AddComponent<CollectibleManager>();
        collectibles.randy = randy;
        collectibles.umpire = umpire;
        collectibles.collectibleSuctionTime = 0.2f;
        collectibles.soulParticles = Add<ParticleSystem>("Soul Particles", rig);
        collectibles.jetParticles = Add<ParticleSystem>("Jet Particles", rig);

        var air = randyObject.AddComponent<AirControl>();
        air.particles = Add<ParticleSystem>("Strafe Particles", rig);
        air.jetpack = Make("Jetpack", rig);
        air.strafeMeter = Bar("Strafe Meter", hud);
        air.strafeMeterMax = 1;
        air.relativeTo = randyObject;
        air.wristJoint = randy.wrist;

        var hurt = randyObject.AddComponent<HurtSystem>();
        hurt.bloodParticle = Add<ParticleSystem>("Blood", rig);
        hurt.invulnerabilityWindow = 2;
        hurt.delayTime = 4;
        // The invulnerability sphere starts inactive, so it and its children are skipped by View
        // and GetComponentsInChildren until something activates it.
        hurt.invulnerabilitySphere = Hidden(Make("Invulnerability Sphere", rig));
        randyObject.AddComponent<VRGrab>();

        var speedometer = Add<Speedometer>("Speedometer", hud);
        speedometer.toTrack = randyObject;
        speedometer.speed = Text("Speed", hud);

        // Not a child of Randy: it has its own gravity-free Rigidbody and follows through toTrack.
        // Its layer ignores Player and other near-miss colliders.
        var nearMiss = Sphere(Make("Near Miss Detector"), 10, NearMiss);
        nearMiss.AddComponent<Rigidbody>().useGravity = false;
        var detector = nearMiss.AddComponent<NearMissDetector>();
        detector.umpire = umpire;
        detector.toTrack = randyObject;

        var checkpoint = Add<CheckpointScript>("CheckpointCountdown");
        checkpoint.canvas = Make("Countdown Canvas", hud, ui: true);
        checkpoint.countdownText = Text("Countdown", checkpoint.canvas.transform);
        checkpoint.randy = randy;

        var pause = Add<PauseMenuScript>("PauseMenu", hud);
        pause.audioManager = audio;
        pause.menu = Make("Pause Panel", hud, ui: true);
        Transform panel = pause.menu.transform;
        // Both the pause panel and the leaderboard have a button named MainMenu, so a
        // click=MainMenu line gets whichever one Find returns.
        pause.pausedButtons = new[] { Click("Resume", panel, pause.Resume), Click("Restart", panel, pause.Restart), Click("MainMenu", panel, pause.MainMenu) };

        var timeScale = Add<TimeScaleManager>("TimeScaleManager");
        timeScale.timeFXVolume = Add<PostProcessVolume>("Time FX Volume");

        // The tutorial helper, its trigger a short way along the first tendril, and an avatar zone further on.
        var helper = Add<Helper>("Helper", hud);
        helper.tag = "Helper";
        helper.timeScaleManager = timeScale;
        // The speech bubble and avatar start hidden. The dialogue, prompt and delay bar are
        // children of the bubble and are hidden with it.
        helper.speechBubble = Hidden(Make("Speech Bubble", helper.transform, ui: true));
        helper.display = Text("Dialogue", helper.speechBubble.transform);
        helper.promptDisplay = Text("Prompt", helper.speechBubble.transform);
        helper.delayBar = Bar("Delay Bar", helper.speechBubble.transform);
        helper.avatar = Hidden(Make("Avatar", helper.transform));
        helper.avatar.AddComponent<AvatarHover>().amplitude = 0.01f;
        helper.speechSound = helper.gameObject.AddComponent<AudioSource>();
        helper.speechSound.clip = new AudioClip("speech");
        // The sample location is in the tendril spline's local space but is used here as a world
        // position. The two agree only while that spline's transform sits at the origin, unrotated
        // and unscaled. The trigger is on Zone, which collides only with Player.
        var trigger = Sphere(Make("Helper Trigger", null, firstTendril.GetSampleAtDistance(80).location), 8, Zone, true).AddComponent<HelperTrigger>();
        trigger.dialogue = "Hold Pivot to swing";
        trigger.delay = 1;
        trigger.axis = "Pivot";
        // A larger trigger, radius 25, at distance 600 on the same tendril, under the same
        // local-space rule as the helper trigger.
        Sphere(Make("Avatar Zone", null, firstTendril.GetSampleAtDistance(600).location), 25, Zone, true).AddComponent<AvatarManager>();

        // Set dressing and test rigs.
        var obstacles = Add<TestObstaclePlacer>("Obstacle Placer", null, new Vector3(200, -100, 0));
        obstacles.obstaclePrefab = Prefab("Obstacle", 3);
        obstacles.obstacles = 3;
        obstacles.obstacleOffset = 100;
        var linker = Add<BuildingLinker>("Building Linker", null, new Vector3(-150, -200, 600));
        linker.offset = 50;
        linker.buildingPrefabs = new[] { Prefab("Tower"), Prefab("Spire") };
        linker.walkwayPrefab = Prefab("Walkway");
        linker.PlaceBuilding(Vector3.left, 90);
        Add<Spin>("Spinner", null, new Vector3(0, 50, 600)).speed = 90;
        var lava = Make("Lava", null, new Vector3(0, -700, 600));
        lava.AddComponent<Renderer>().sharedMaterial = new Material();
        lava.AddComponent<ScrollingUVs_Layers>();
        Add<TestArm>("Test Arm Root", null, new Vector3(30, 0, 0)).arm = Make("Test Arm");
        Add<TestHandFollow>("Test Hand").toFollow = randy.hand;
        var pendulum = Add<TestPivotController>("Test Pendulum", null, new Vector3(-30, 0, 0));
        pendulum.hJoint = pendulum.gameObject.AddComponent<HingeJoint>();
        pendulum.hPivotAxis = "TestPivot";
        pendulum.speed = 100;
        Make("ToMainMenu").AddComponent<ToMainMenu>();

        // The rail wraith past the first tendril's end, and the end screen it shows.
        var wraith = Sphere(Make("Rail Wraith", null, new Vector3(0, -815, 2130)), 30).AddComponent<RailWraith>();
        wraith.tendrils = builder;
        var hellspawn = new GameObject("Hellspawn");
        hellspawn.AddComponent<Hellspawn>().travelSpeed = 40;
        Sphere(Make("Hellspawn Body", hellspawn.transform), 2);
        // The hellspawn is built as a root with its collider on a child body; the object returned
        // by Host.Prefab is the wraith's template.
        wraith.hellspawnPrefab = Host.Prefab(hellspawn);
        wraith.possibleOffsets = new[] { new Vector3(10, 0, 0), new Vector3(-10, 0, 0), new Vector3(0, -5, 0) };
        wraith.spawnDelay = 2;
        if (highScores)
        {
            var entry = Make("NewHighScore", hud, ui: true).AddComponent<NewHighScore>();
            entry.letters = new[] { Text("Letter 1", entry.transform, "A"), Text("Letter 2", entry.transform, "A"), Text("Letter 3", entry.transform, "A") };
            var board = Make("Leaderboard", hud, ui: true).AddComponent<Leaderboard>();
            // Names and scores are added in step, so index i in both lists is rank i+1. Both lists
            // must already exist on the Leaderboard component.
            for (int rank = 1; rank <= 5; rank++)
            {
                board.leaderboardNames.Add(Text("Name " + rank, board.transform));
                board.leaderboardScores.Add(Text("Score " + rank, board.transform));
            }
            board.currentScore = Text("Your Score", board.transform);
            board.buttons = new[] { Click("Replay", board.transform, board.Replay), Click("MainMenu", board.transform, board.MainMenu) };
            // The leaderboard is a hidden panel inside the hidden entry screen; only the entry
            // object is handed to the wraith as the end screen.
            entry.leaderboard = Hidden(board.gameObject);
            wraith.endScreen = Hidden(entry.gameObject);
        }
        else
        {
            // The fade text and its sound sit on the Game Over object itself, so hiding that
            // object hides both.
            var gameOver = Add<TextFadeIn>("Game Over", hud);
            gameOver.text = gameOver.gameObject.AddComponent<TextMeshProUGUI>();
            gameOver.text.text = "GAME OVER";
            gameOver.gameOverSound = gameOver.gameObject.AddComponent<AudioSource>();
            gameOver.gameOverSound.clip = new AudioClip("gameOver");
            wraith.endScreen = Hidden(gameOver.gameObject);
        }
    }
}
