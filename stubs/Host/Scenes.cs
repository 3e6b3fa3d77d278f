// Stand-in for the Unity editor's scenes: scene 0 (main menu) and scene 1 (game) built in code,
// with every object the scripts look up, their inspector values and the editor's wiring of
// buttons and toggles to the methods that only the editor reaches.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, where Unity would load them from saved scene assets: BuildMenu
/// fills scene 0 and BuildGame fills scene 1. Each makes its camera, its handler objects with their
/// inspector values, and a canvas whose buttons and toggles get plain onClick or onValueChanged
/// listeners that call the handlers directly. BuildGame makes the settings panel before the canvas
/// because the canvas's Settings button is wired to that panel's OpenSettings.
/// </summary>
public static class Scenes
{
    // Presets of scene 1 (the inspector values of MainHandler and MapHandler).
    public const int MapWidth = 12;
    public const int MapHeight = 9;
    public const int StartMoney = 1000;
    public static readonly Vector2 EnemySpawn = new Vector2(0f, 4f);
    public static readonly Vector2 CoreSpawn = new Vector2(9f, 3f);

    static GameObject Make(string name, GameObject parent = null, string tag = null)
    {
        return Prefabs.Make(name, parent, tag);
    }

    static GameObject UI(string name, GameObject parent)
    {
        return Prefabs.MakeUI(name, parent);
    }

    static Button Button(string name, GameObject parent, string label)
    {
        return Prefabs.MakeButton(name, parent, label);
    }

    static Text Text(string name, GameObject parent, string text)
    {
        return Prefabs.MakeText(name, parent, text);
    }

    static GameObject MakeCamera()
    {
        GameObject go = Make("Main Camera", null, "MainCamera");
        go.transform.position = new Vector3(0f, 20f, 0f);
        go.AddComponent<Camera>().fieldOfView = 45f;
        return go;
    }

    #region Scene 0

    /// <summary>
    /// The main menu: Play, Load and Delete Save, the version line, and the popup asking whether
    /// a new game may replace the save.
    /// </summary>
    public static void BuildMenu()
    {
        MakeCamera();
        Dictionary<string, AudioClip> clips = Prefabs.Clips();

        GameObject handler = Make("MainMenuHandlerInstance");
        AudioSource audio = handler.AddComponent<AudioSource>();
        MainMenuHandler menu = handler.AddComponent<MainMenuHandler>();
        menu.gameVersion = 3;
        menu.buildVersion = 2;
        menu.audioPlayer = audio;
        menu.newGamePrefab = Prefabs.NewGamePopup();
        menu.uiConfirm = clips["uiConfirm"];
        menu.uiBack = clips["uiBack"];
        menu.uiCantSelect = clips["uiCantSelect"];
        menu.uiLoad = clips["uiLoad"];
        menu.uiSave = clips["uiSave"];

        GameObject canvas = UI("MainCanvas", null);
        Text("VersionText", canvas, "");
        Button("PlayGame", canvas, "Play").onClick.AddListener(menu.PlayGame);
        Button("LoadGame", canvas, "Load").onClick.AddListener(menu.LoadGame);
        Button("DeleteSave", canvas, "Delete Save").onClick.AddListener(menu.DeleteSave);
    }

    #endregion Scene 0

    #region Scene 1

    /// <summary>
    /// The game: the handlers, the camera, the settings panel and the HUD under MainCanvas, and
    /// the prefabs on MainHandler.
    /// </summary>
    public static void BuildGame()
    {
        GameObject cameraObj = MakeCamera();
        cameraObj.AddComponent<CameraHandler>();

        GameObject mainObj = Make("MainHandlerInstance");
        AudioSource soundPlayer = mainObj.AddComponent<AudioSource>();
        AudioSource musicPlayer = mainObj.AddComponent<AudioSource>();
        MainHandler main = mainObj.AddComponent<MainHandler>();
        main.soundPlayer = soundPlayer;
        main.musicPlayer = musicPlayer;
        SetMainPresets(main);

        MapHandler map = Make("MapHandlerInstance").AddComponent<MapHandler>();
        map.mapWidth = MapWidth;
        map.mapHeight = MapHeight;

        GameObject uiObj = Make("UIHandlerInstance");
        UIHandler ui = uiObj.AddComponent<UIHandler>();
        WaveHandler waves = uiObj.AddComponent<WaveHandler>();
        // Unity's serializer gives a serialized list an empty list, never null.
        waves.enemyList = new List<GameObject>();
        waves.debugTrojans = 2;
        waves.debugGhosts = 1;
        waves.debugFAT = 1;
        waves.debugWorms = 1;
        waves.simulateWaveNum = 20;

        Make("EnemyHandlerInstance");

        SettingsHandler settings = BuildSettings();
        BuildCanvas(ui, settings);
    }

    static void SetMainPresets(MainHandler main)
    {
        main.money = StartMoney;
        main.enemySpawn = EnemySpawn;
        main.coreSpawn = CoreSpawn;

        // Clips makes new AudioClip objects on every call, so MainHandler's clips are different
        // objects from the main menu's. In Unity, both scenes would point at the same clip assets.
        Dictionary<string, AudioClip> clips = Prefabs.Clips();
        main.uiConfirm = clips["uiConfirm"];
        main.uiBack = clips["uiBack"];
        main.uiCantSelect = clips["uiCantSelect"];
        main.levelUp = clips["levelUp"];
        main.startWave = clips["startWave"];
        main.uiSave = clips["uiSave"];
        main.uiLoad = clips["uiLoad"];
        main.cashIn = clips["cashIn"];
        main.cubePlacement = clips["cubePlacement"];
        main.laserSound = clips["laserSound"];
        main.songList = Prefabs.Songs();

        // Each BuildGame call makes a fresh set of prefab objects, and Finish marks each one as a
        // prefab. In Unity, prefabs are assets that every load of the scene refers to.
        main.groundCubePrefab = Prefabs.GroundCube();
        main.woodCubePrefab = Prefabs.WoodCube();
        main.hardDrivePrefab = Prefabs.HardDrive();
        main.shieldGenPrefab = Prefabs.ShieldGen();
        main.coreObj = Prefabs.Core();
        main.enemySpawnObj = Prefabs.EnemySpawn();

        main.trojanObj = Prefabs.Enemy("Trojan", MainHandler.EnemyType.Trojan, 0);
        main.ghostObj = Prefabs.Enemy("Ghost", MainHandler.EnemyType.Ghost, 0);
        main.fatObj = Prefabs.Enemy("FAT", MainHandler.EnemyType.FAT, 0);
        main.worm0Obj = Prefabs.Enemy("Worm0", MainHandler.EnemyType.Worm, 0);
        main.worm1Obj = Prefabs.Enemy("Worm1", MainHandler.EnemyType.Worm, 1);
        main.worm2Obj = Prefabs.Enemy("Worm2", MainHandler.EnemyType.Worm, 2);

        GameObject cannonBullet = Prefabs.Bullet("CannonBullet", clips["cannonShot"], 20f);
        GameObject railgunBullet = Prefabs.Bullet("RailgunBullet", clips["railgunShot"], 40f);
        GameObject[] cannon = Tiers(MainHandler.Tower.Cannon, cannonBullet);
        GameObject[] railgun = Tiers(MainHandler.Tower.Railgun, railgunBullet);
        GameObject[] laser = Tiers(MainHandler.Tower.Laser, null);
        GameObject[] sonic = Tiers(MainHandler.Tower.Sonic, null);
        main.cannonLvl1Prefab = cannon[0];
        main.cannonLvl10Prefab = cannon[1];
        main.cannonLvl20Prefab = cannon[2];
        main.cannonLvl30Prefab = cannon[3];
        main.cannonLvl40Prefab = cannon[4];
        main.cannonLvl50Prefab = cannon[5];
        main.railgunLvl1Prefab = railgun[0];
        main.railgunLvl10Prefab = railgun[1];
        main.railgunLvl20Prefab = railgun[2];
        main.railgunLvl30Prefab = railgun[3];
        main.railgunLvl40Prefab = railgun[4];
        main.railgunLvl50Prefab = railgun[5];
        main.laserLvl1Prefab = laser[0];
        main.laserLvl10Prefab = laser[1];
        main.laserLvl20Prefab = laser[2];
        main.laserLvl30Prefab = laser[3];
        main.laserLvl40Prefab = laser[4];
        main.laserLvl50Prefab = laser[5];
        main.sonicLvl1Prefab = sonic[0];
        main.sonicLvl10Prefab = sonic[1];
        main.sonicLvl20Prefab = sonic[2];
        main.sonicLvl30Prefab = sonic[3];
        main.sonicLvl40Prefab = sonic[4];
        main.sonicLvl50Prefab = sonic[5];
        main.playerTowers = new GameObject[] { cannon[0], railgun[0], laser[0], sonic[0], null, null };

        main.towerInfoPrefab = Prefabs.InfoPanel("TowerInfo", 2);
        main.cubeInfoPrefab = Prefabs.InfoPanel("CubeInfo", 1);
        main.driveInfoPrefab = Prefabs.InfoPanel("DriveInfo", 3);
        main.coreInfoPrefab = Prefabs.InfoPanel("CoreInfo", 4);
        main.shieldGenInfoPrefab = Prefabs.InfoPanel("ShieldGenInfo", 5);
        main.cannonUpMenuPrefab = Prefabs.UpgradeMenu("CannonUpgradeMenu");
        main.railgunUpMenuPrefab = Prefabs.UpgradeMenu("RailgunUpgradeMenu");
        main.laserUpMenuPrefab = Prefabs.UpgradeMenu("LaserUpgradeMenu");
        main.sonicUpMenuPrefab = Prefabs.UpgradeMenu("SonicUpgradeMenu");
        main.waveDisplayPrefab = Prefabs.WaveDisplay();

        main.woodTransparent = Prefabs.MakeMaterial(new Color(0.6f, 0.4f, 0.2f, 0.4f));
        main.transparent = Prefabs.MakeMaterial(new Color(1f, 1f, 1f, 0.4f));
    }

    static GameObject[] Tiers(MainHandler.Tower type, GameObject bullet)
    {
        GameObject[] tiers = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            tiers[i] = Prefabs.Tower(type, i, bullet);
        }
        return tiers;
    }

    /// <summary>
    /// The settings panel: three mute toggles (off) and Close.
    /// </summary>
    static SettingsHandler BuildSettings()
    {
        GameObject go = UI("SettingsHandlerInstance", null);
        Prefabs.MakeSlide(go, "open");
        SettingsHandler settings = go.AddComponent<SettingsHandler>();
        Text("SettingsTitle", go, "Settings");
        Prefabs.MakeToggle("MuteMusic", go, "Mute Music");
        Prefabs.MakeToggle("MuteInGame", go, "Mute Game Sounds");
        Prefabs.MakeToggle("MuteUI", go, "Mute UI Sounds");
        Button("CloseButton", go, "Close").gameObject.AddComponent<CloseButton>();
        return settings;
    }

    static void BuildCanvas(UIHandler ui, SettingsHandler settings)
    {
        GameObject canvas = UI("MainCanvas", null);
        Text("FPSText", canvas, "");

        GameObject moneyBox = Button("MoneyBoxUI", canvas, null).gameObject;
        moneyBox.AddComponent<BoxHandler>();
        Text("MoneyCounter", moneyBox, "");
        GameObject waveBox = Button("WaveBoxUI", canvas, null).gameObject;
        waveBox.AddComponent<BoxHandler>();
        Text("WaveCounter", waveBox, "");
        GameObject enemyBox = Button("EnemyBoxUI", canvas, null).gameObject;
        enemyBox.AddComponent<BoxHandler>();
        Text("EnemyCounter", enemyBox, "");

        // The build box holds the build-mode toggle and the tower slots; it hides during a wave.
        GameObject buildBox = Button("BuildBoxUI", canvas, null).gameObject;
        buildBox.AddComponent<BoxHandler>();
        Toggle buildMode = Prefabs.MakeToggle("BuildModeToggle", buildBox, "Build Mode");
        buildMode.onValueChanged.AddListener(on => ui.IntoBuildMode());
        GameObject towerRect = UI("TowerRect", buildBox);
        towerRect.AddComponent<Animator>();
        for (int i = 1; i <= 6; i++)
        {
            GameObject slot = UI("Tower" + i, towerRect);
            slot.AddComponent<TowerSelectionHandler>();
            Text("Text", slot, "");
            Text("Cost", slot, "");
        }

        GameObject capacity = UI("CapacityRect", canvas);
        Text("CapacityText", capacity, "");
        Text("CoreText", canvas, "");

        GameObject start = Button("StartButton", canvas, "Start Wave").gameObject;
        Prefabs.MakeSlide(start, "open");
        start.AddComponent<StartBoxHandler>();
        start.AddComponent<ButtonHandler>();
        Prefabs.MakeToggle("AutoWaveToggle", canvas, "Auto Wave");
        Button fastForward = Button("FastForwardButton", canvas, "1X");
        FastForwardHandler fastForwardHandler = fastForward.gameObject.AddComponent<FastForwardHandler>();
        fastForward.gameObject.AddComponent<ButtonHandler>();
        fastForward.onClick.AddListener(fastForwardHandler.ToggleFastForward);

        Text("GameOverText", canvas, "Game Over");
        Button("GOQuitButton", canvas, "Main Menu").onClick.AddListener(ui.Quit);
        Button("GORestartButton", canvas, "Restart").onClick.AddListener(ui.Restart);
        Text("DebugText", canvas, "Debug Mode");
        Text("UIStatusText", canvas, "");

        // Build mode: the drive, shield-generator and cube boxes.
        GameObject buildRect = UI("BuildRect", canvas);
        Prefabs.MakeSlide(buildRect, "open");
        Button("DriveBox", buildRect, "").gameObject.AddComponent<DriveSelectionHandler>();
        Button("ShieldGenBox", buildRect, "").gameObject.AddComponent<ShieldGenSelectionHandler>();
        Button("CubeBox", buildRect, "Cubes").gameObject.AddComponent<CubeBoxHandler>();

        // Cube-build mode: Build / Sell / Upgrade, then the tool of each.
        GameObject cubeBuildRect = UI("CubeBuildRect", canvas);
        Prefabs.MakeSlide(cubeBuildRect, "open");
        Button("CubeBuild", cubeBuildRect, "Build").onClick.AddListener(() => ui.CubeBuildSelection(1));
        Button("CubeSell", cubeBuildRect, "Sell").onClick.AddListener(() => ui.CubeBuildSelection(2));
        Button("CubeUpgrade", cubeBuildRect, "Upgrade").onClick.AddListener(() => ui.CubeBuildSelection(3));
        CubeTools("BuildCubesRect", canvas, "ClickBuild", "DragBuild");
        CubeTools("SellCubesRect", canvas, "Select", "DragAndSelect");
        CubeTools("UpgradeCubesRect", canvas, "Select", "DragAndSelect");

        GameObject back = Button("CubeBuildBack", canvas, "Back").gameObject;
        Prefabs.MakeSlide(back, "open");
        back.AddComponent<CubeBackButtonHandler>();
        back.AddComponent<ButtonHandler>();
        Button undo = Button("CubeBuildUndo", canvas, "Undo");
        undo.gameObject.AddComponent<ButtonHandler>();
        undo.onClick.AddListener(ui.CubeBuildUndoExecute);
        Button undoAll = Button("CubeBuildUndoAll", canvas, "Undo All");
        undoAll.gameObject.AddComponent<ButtonHandler>();
        undoAll.onClick.AddListener(ui.CubeBuildUndoAllExecute);

        Button settingsButton = Button("SettingsButton", canvas, "Settings");
        settingsButton.gameObject.AddComponent<ButtonHandler>();
        settingsButton.onClick.AddListener(settings.OpenSettings);
        Button("LoadButton", canvas, "Load").gameObject.AddComponent<LoadButton>();

        // A help panel that the help button opens and closes (BoxHandler.GameObjectHandler).
        GameObject help = UI("HelpRect", canvas);
        BoxHandler helpBox = help.AddComponent<BoxHandler>();
        Text("HelpText", help, "Build cubes, put towers and drives on them, then start the wave.");
        help.SetActive(false);
        Button("HelpButton", canvas, "Help").onClick.AddListener(helpBox.GameObjectHandler);
    }

    /// <summary>
    /// A tool panel of cube-build mode: two CubeBuildButtonHandler buttons (options 1 and 2), each
    /// with the child Selected that shows the chosen one.
    /// </summary>
    static void CubeTools(string name, GameObject canvas, string first, string second)
    {
        GameObject rect = UI(name, canvas);
        Prefabs.MakeSlide(rect, "open");
        string[] names = { first, second };
        string[] labels = { "Tap", "Drag" };
        for (int i = 0; i < 2; i++)
        {
            GameObject tool = Button(names[i], rect, labels[i]).gameObject;
            tool.AddComponent<CubeBuildButtonHandler>().selectionIndex = i + 1;
            UI("Selected", tool);
        }
    }

    #endregion Scene 1
}
