/*
 * Lays out the game's scene in code. Engine.Reset comes first, then the camera, the canvas and its
 * panels, the rune controller and rune prefab, the ad object, the player with skins and particles,
 * the terrain with its obstacle prefabs, the tutorial and the GameManager, wiring each script
 * field the scripts read, private ones through Engine.Set. Each panel made by Panel or Message is
 * recorded in panels, which PanelsShown filters for the state line. Objects passed to
 * Engine.MakePrefab leave the frame loop. Run and Tap advance the shared Engine clock in steps of
 * FrameTime.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene and prefabs, laid out in code as the editor would hold them, with the scripts'
/// fields wired. Placeholders are blank: no art, no sound.
/// </summary>
public class Scene
{
    /// <summary>
    /// Program reaches the scripts through these references; the scripts reach one another through
    /// the fields wired in the constructor.
    /// </summary>
    public GameManager gameManager;
    public PlayerController player;
    public TerrainController terrain;
    public UIManager ui;
    public Tutorial tutorial;
    public RuneController runes;
    public CameraControl cameraControl;
    /// <summary>
    /// Filled only by Panel, so plain texts such as Distance or Points never show up in
    /// PanelsShown.
    /// </summary>
    public readonly List<GameObject> panels = new List<GameObject>();

    /// <summary>The host runs 60 frames a second.</summary>
    public const float FrameTime = 1f / 60f;

    public Scene(string prefsFile, int seed = 0, bool offline = false)
    {
        // Reset must come first because it clears the Engine's object, invoke and coroutine lists,
        // the clock and the saved data, and seeds Random.
        Engine.Reset(prefsFile, seed);
        // Set before any script's Start, which first runs on the first Engine.Frame after
        // construction.
        PlayGamesPlatform.Offline = offline;
        Screen.width = 1080;

        // Tagged MainCamera because Camera.main looks the camera up by that tag.
        var cameraObject = New("Main Camera", "MainCamera");
        cameraObject.AddComponent<Camera>();
        cameraControl = cameraObject.AddComponent<CameraControl>();

        // The canvas and its panels.
        var canvas = New("Canvas", "UI");
        ui = canvas.AddComponent<UIManager>();
        // Only the menu starts active; every other panel starts hidden and is switched on later by
        // the scripts.
        ui.menuPanel = Panel("Menu", canvas, true);
        ui.tapToPlayPanel = Panel("TapToPlay", canvas);
        ui.gameOverPanel = Panel("GameOver", canvas);
        ui.rewardedAdPanel = Panel("RewardedAdOffer", canvas);
        ui.runeRewardPanel = Panel("RuneReward", canvas);
        ui.deathTutorialPanel = Panel("DeathTutorial", canvas);
        // Handed to Tutorial below rather than to UIManager.
        var tutorialPanel = Panel("Tutorial", canvas);
        // Four rune icons, matching the four rune sprites and the "/4" in Program's state line.
        ui.uiRunes = new GameObject[4];
        for (int i = 0; i < 4; i++)
            ui.uiRunes[i] = Panel("Rune" + (i + 1), canvas);
        ui.distanceText = TextOn(canvas, "Distance");
        ui.goldenTearsText = TextOn(canvas, "GoldenTears");
        ui.gameOverPointsText = TextOn(ui.gameOverPanel, "Points");
        ui.phraseText = TextOn(ui.gameOverPanel, "Phrase");
        ui.highScoreText = TextOn(ui.menuPanel, "HighScore");
        ui.recordText = TextOn(ui.menuPanel, "Record");
        // The pool GameOverStandard draws its random game-over line from.
        ui.phrases = ScriptableObject.CreateInstance<StringContainer>();
        ui.phrases.phrases = new List<string> { "The dunes keep what they take.", "Sand remembers every fall.", "The wind will carry you again." };

        var runeObject = New("RuneController", "RuneController");
        runes = runeObject.AddComponent<RuneController>();
        runes.runeSound = Sound("RuneSound", runeObject);
        var rune = New("Rune");
        rune.AddComponent<SpriteRenderer>();
        rune.AddComponent<BoxCollider>();
        // The rune particles are made a prefab with no parent, and the rune prefab's
        // RuneIndividualCode gets it through a private field, before the rune itself becomes a
        // prefab.
        Engine.Set(rune.AddComponent<RuneIndividualCode>(), "particlesPrefab", Engine.MakePrefab(Particles("RuneParticles", null).gameObject));
        Engine.Set(runes, "runePrefab", Engine.MakePrefab(rune));
        Engine.Set(runes, "runeSprites", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() });

        New("Ads", "Ads").AddComponent<AdController>();

        // The player: the skin first, then its particle systems.
        var playerObject = New("Player", "Player");
        // The player starts 7 units up, above the terrain placed at -6.35.
        playerObject.transform.position = new Vector3(0, 7, 0);
        // Physics multiplies velocity by 1 - drag * dt each frame, so at 60 frames a second the
        // player keeps 1 - 8/60, about 87%, of its speed per frame.
        playerObject.AddComponent<Rigidbody>().drag = 8f;
        // Physics only tests colliders whose object has a Rigidbody against the others, so the
        // player is the body whose overlaps with rocks and tears send OnTriggerEnter.
        playerObject.AddComponent<BoxCollider>();
        // This source sits on the player object itself and is passed to GameManager as slideSound.
        var slideSound = playerObject.AddComponent<AudioSource>();
        // The skin is parented before any particle object so it is the player's first child, and
        // per Skin its Animator sits on its own first child.
        Skin("Skin").transform.SetParent(playerObject.transform);
        var trail = playerObject.AddComponent<ParticleController>();
        trail.trail = Particles("SandTrail", playerObject);
        player = playerObject.AddComponent<PlayerController>();
        player.jumpCurve = new AnimationCurve();
        // Thirteen skin prefabs, indices 0 to 12; MakePrefab keeps them out of the frame loop.
        player.skinsPrefabs = new GameObject[13];
        for (int i = 0; i < 13; i++)
            player.skinsPrefabs[i] = Engine.MakePrefab(Skin("Skin" + i));
        player.rightSandParticles = Particles("RightSand", playerObject);
        // Each burst is a child of its sand system, not of the player.
        Particles("RightBurst", player.rightSandParticles.gameObject);
        player.leftSandParticles = Particles("LeftSand", playerObject);
        Particles("LeftBurst", player.leftSandParticles.gameObject);
        player.playerAfterCoinParticles = Particles("CoinParticles", playerObject);
        player.dieParticles = Particles("DieParticles", playerObject);
        // The death particles stay inactive until the scripts turn them on.
        player.dieParticles.gameObject.SetActive(false);

        // The ground tile and the obstacle prefabs, two of distinct names for each level.
        var terrainObject = New("Terrain", "Terrain");
        terrainObject.transform.position = new Vector3(0, -6.35f, 0);
        var ground = New("Ground");
        // The ground tile is 10 by 16 and moves with the terrain as its child.
        ground.AddComponent<SpriteRenderer>().size = new Vector2(10, 16);
        ground.transform.SetParent(terrainObject.transform);
        terrain = terrainObject.AddComponent<TerrainController>();
        terrain.playerController = player;
        terrain.runeController = runes;
        terrain.obstacleParent = New("Obstacles");
        // Group takes the x offsets of rock, golden tear and rune slot, so Level1A has its rock at
        // -3, its tear at 0 and its slot at 3.
        terrain.obstacleLevel1 = new List<GameObject> { Group("Level1A", -3, 0, 3), Group("Level1B", 3, 0, -3) };
        terrain.obstacleLevel2 = new List<GameObject> { Group("Level2A", 0, 3, -3), Group("Level2B", -3, 0, 3) };
        terrain.obstacleLevel3 = new List<GameObject> { Group("Level3A", 0, -3, 3), Group("Level3B", 3, 0, -3) };
        terrain.obstacleLevel4 = new List<GameObject> { Group("Level4A", 0, 3, -3), Group("Level4B", 0, -3, 3) };
        // The groups become prefabs only after they are listed, which removes them and their
        // children from the frame loop so their colliders are not tested where they were built.
        foreach (var level in new[] { terrain.obstacleLevel1, terrain.obstacleLevel2, terrain.obstacleLevel3, terrain.obstacleLevel4 })
            level.ForEach(g => Engine.MakePrefab(g));

        var tutorialObject = New("Tutorial", "Tutorial");
        tutorial = tutorialObject.AddComponent<Tutorial>();
        tutorial.runeController = runes;
        tutorial.panelTutorial = tutorialPanel;
        tutorial.panelSecondTutorial = ui.deathTutorialPanel;
        tutorial.textMessage1 = Message(tutorialPanel, "Message1");
        tutorial.textMessage2 = Message(tutorialPanel, "Message2");
        tutorial.textMessage3 = Message(tutorialPanel, "Message3");
        // The tutorial groups stay in the scene, at y -20 and -52, below the player's start at 7.
        tutorial.firstGroup = Group("TutorialGroup1", 4, 0, -4);
        tutorial.firstGroup.transform.position = new Vector3(0, -20, 0);
        tutorial.secondGroup = Group("TutorialGroup2", -4, 0, 4);
        tutorial.secondGroup.transform.position = new Vector3(0, -52, 0);

        var managerObject = New("GameManager");
        gameManager = managerObject.AddComponent<GameManager>();
        gameManager.playerController = player;
        gameManager.terrainController = terrain;
        gameManager.music = Sound("Music", managerObject);
        gameManager.startButtonSFX = Sound("StartButtonSFX", managerObject);
        gameManager.deathSFX = Sound("DeathSFX", managerObject);
        gameManager.coinSFX = Sound("CoinSFX", managerObject);
        gameManager.slideSound = slideSound;
        gameManager.musicTracks = new[] { new AudioClip { name = "Track1" }, new AudioClip { name = "Track2" }, new AudioClip { name = "Track3" } };
        // Back-references are set last, once GameManager exists.
        player.gameManager = gameManager;
        terrain.gameManager = gameManager;
    }

    /// <summary>Runs the game for this many seconds of frames.</summary>
    public static void Run(float seconds)
    {
        // Seconds are rounded to whole frames with Math.Round's default to-even rule: 0.5 gives 30
        // frames, and 1/120 second or less gives none.
        for (int i = 0; i < (int)System.Math.Round(seconds / FrameTime); i++)
            Engine.Frame(FrameTime);
    }

    /// <summary>A touch, for one frame.</summary>
    public static void Tap()
    {
        // Frame clears the touch at its end, so the touch is seen by exactly this one frame.
        Engine.Touch();
        Engine.Frame(FrameTime);
    }

    /// <summary>The terrain's pool of obstacle groups in the scene.</summary>
    public List<GameObject> Pool => (List<GameObject>)Engine.Get(terrain, "obstaclePrefabsList");

    /// <summary>The names of the panels and messages on screen.</summary>
    public List<string> PanelsShown() => panels.FindAll(p => p.activeInHierarchy).ConvertAll(p => p.name);

    static GameObject New(string name, string tag = "Untagged") => new GameObject(name) { tag = tag };

    /// <summary>
    /// Panels start hidden unless asked otherwise, and are recorded for PanelsShown.
    /// </summary>
    GameObject Panel(string name, GameObject parent, bool active = false)
    {
        var panel = New(name);
        panel.transform.SetParent(parent.transform);
        panel.SetActive(active);
        panels.Add(panel);
        return panel;
    }

    static Text TextOn(GameObject parent, string name)
    {
        var text = New(name);
        text.transform.SetParent(parent.transform);
        return text.AddComponent<Text>();
    }

    /// <summary>
    /// A message is a Panel, so it starts hidden and is listed in PanelsShown.
    /// </summary>
    Text Message(GameObject parent, string name) => Panel(name, parent).AddComponent<Text>();

    static AudioSource Sound(string name, GameObject parent)
    {
        var sound = New(name);
        sound.transform.SetParent(parent.transform);
        return sound.AddComponent<AudioSource>();
    }

    /// <summary>
    /// A null parent leaves the system at the scene root, as the rune particles prefab needs.
    /// </summary>
    static ParticleSystem Particles(string name, GameObject parent)
    {
        var particles = New(name);
        if (parent != null) particles.transform.SetParent(parent.transform);
        return particles.AddComponent<ParticleSystem>();
    }

    /// <summary>A skin with its Animator on its first child.</summary>
    static GameObject Skin(string name)
    {
        var skin = New(name);
        var body = New("Body");
        body.AddComponent<Animator>();
        body.transform.SetParent(skin.transform);
        return skin;
    }

    /// <summary>
    /// An obstacle group: a rock, a golden tear and the rune's slot, at these x offsets.
    /// </summary>
    static GameObject Group(string name, float rockX, float tearX, float runeSlotX)
    {
        var group = New(name);
        var rock = New("Rock", "Obstacle");
        rock.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        rock.transform.localPosition = new Vector3(rockX, 0, 0);
        rock.transform.SetParent(group.transform);
        var tear = New("GoldenTear", "Coin");
        tear.AddComponent<BoxCollider>();
        tear.transform.localPosition = new Vector3(tearX, 0, 0);
        tear.transform.SetParent(group.transform);
        var slot = New("RuneSlot");
        slot.transform.localPosition = new Vector3(runeSlotX, 0, 0);
        slot.transform.SetParent(group.transform);
        return group;
    }
}
