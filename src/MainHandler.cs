/*
 * Central game object that other scripts find through the MainHandlerInstance scene object: it
 * holds game state such as money, wave, capacity, mode and wave status, references to the other
 * handlers, and the prefabs, clips and materials they need. Awake finds the handlers by scene
 * object name, and Update each frame applies the time scale, the music preference, the build-path
 * check and the nav-mesh flag, and while dragging snaps mousePos to the grid cell under the
 * cursor. The GetPrefab overloads map enum values and small integers to Inspector prefabs,
 * returning null for combinations they do not cover. PlaySound and PlayMusic wrap the two audio
 * sources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles main game loop
/// </summary>
public class MainHandler : MonoBehaviour
{
    private int FramesPerSec; // Debug testing purpose only
    private float frequency = 0.5f; // How often the FPS counter is updated

    [Header("Game Variables")]
    public int money;
    public int wave = 0;
    /// <summary>
    /// Capacity counters start at 0; Start raises maxCapacity to 5 when wave is still 0.
    /// </summary>
    public int usedCapacity = 0;
    public int maxCapacity = 0;
    public int numOfDrives = 0;

    public WaveStatus waveStatus;
    public Mode mode;
    public CubeBuildMode cubeBuildMode;

    [Header("Game Settings")]
    public bool debug = false;
    public bool camDebug = false;
    public bool gameLoading = false;
    public GameObject[] playerTowers = new GameObject[6];
    /// <summary>
    /// Grid position under the cursor while dragging, with the grid x in x and the grid y in z;
    /// Update resets it to zero whenever nothing is being dragged.
    /// </summary>
    public Vector3 mousePos;
    /// <summary>
    /// Core Spawn Point is indicated by bottom left of the Core. It covers a 3x3 square.
    /// </summary>
    [Tooltip("Core Spawn Point is indicated by bottom left of the Core. It covers a 3x3 square.")]
    public Vector2 coreSpawn;
    public Vector2 enemySpawn;
    /// <summary>
    /// World point built in Awake from coreSpawn, with coreSpawn.y mapped to the z axis and the
    /// height fixed at 1.
    /// </summary>
    private Vector3 enemyTarget;
    /// <summary>
    /// Copied into Time.timeScale on every Update, so a change made to Time.timeScale elsewhere is
    /// overwritten on the next frame.
    /// </summary>
    public float timeScale = 1f;

    /// <summary>
    /// Recomputed every frame: true only while mode is CubeBuild.
    /// </summary>
    public bool updateNavMesh = true;

    // Path to core from spawn
    public bool build = true;

    [Header("Handlers")]
    public MapHandler mapHandler;
    public UIHandler uiHandler;
    public CameraHandler camHandler;
    public SettingsHandler setHandler;
    public WaveHandler waveHandler;
    public CoreHandler coreHandler;

    [Header("Music and Sounds")]
    public AudioSource soundPlayer;
    public AudioSource musicPlayer;
    public AudioClip laserSound;

    [Header("Music")]
    public List<AudioClip> songList;
    /// <summary>
    /// One-based index of the song PlayMusic chose last; 0 means none chosen yet, since chosen
    /// indexes start at 1.
    /// </summary>
    private int previousSong = 0;

    [Header("Sounds")]
    public AudioClip cubePlacement;
    public AudioClip uiConfirm;
    public AudioClip uiBack;
    public AudioClip uiCantSelect;
    public AudioClip levelUp;
    public AudioClip startWave;
    public AudioClip uiSave;
    public AudioClip uiLoad;
    public AudioClip cashIn;

    [Header("Enemy Prefabs")]
    public GameObject trojanObj;
    public GameObject ghostObj;
    public GameObject fatObj;
    public GameObject worm0Obj;
    public GameObject worm1Obj;
    public GameObject worm2Obj;

    [Header("Tower Prefabs")]
    public GameObject cannonLvl1Prefab;
    public GameObject cannonLvl10Prefab;
    public GameObject cannonLvl20Prefab;
    public GameObject cannonLvl30Prefab;
    public GameObject cannonLvl40Prefab;
    public GameObject cannonLvl50Prefab;

    public GameObject railgunLvl1Prefab;
    public GameObject railgunLvl10Prefab;
    public GameObject railgunLvl20Prefab;
    public GameObject railgunLvl30Prefab;
    public GameObject railgunLvl40Prefab;
    public GameObject railgunLvl50Prefab;

    public GameObject laserLvl1Prefab;
    public GameObject laserLvl10Prefab;
    public GameObject laserLvl20Prefab;
    public GameObject laserLvl30Prefab;
    public GameObject laserLvl40Prefab;
    public GameObject laserLvl50Prefab;

    public GameObject sonicLvl1Prefab;
    public GameObject sonicLvl10Prefab;
    public GameObject sonicLvl20Prefab;
    public GameObject sonicLvl30Prefab;
    public GameObject sonicLvl40Prefab;
    public GameObject sonicLvl50Prefab;

    [Header("Cube Prefabs")]
    public GameObject groundCubePrefab;
    public GameObject woodCubePrefab;

    [Header("Drive Prefabs")]
    public GameObject hardDrivePrefab;

    [Header("Shield Gen Prefabs")]
    public GameObject shieldGenPrefab;

    [Header("Obj Prefabs")]
    public GameObject enemySpawnObj;
    public GameObject coreObj;

    [Header("UI Prefabs")]
    public GameObject savePopupPrefab;
    public GameObject restartPopupPrefab;
    public GameObject quitPopupPrefab;
    public GameObject towerInfoPrefab;
    public GameObject cubeInfoPrefab;
    public GameObject driveInfoPrefab;
    public GameObject coreInfoPrefab;
    public GameObject shieldGenInfoPrefab;
    public GameObject waveDisplayPrefab;
    public GameObject cannonUpMenuPrefab;
    public GameObject railgunUpMenuPrefab;
    public GameObject laserUpMenuPrefab;
    public GameObject sonicUpMenuPrefab;

    [Header("Materials Prefabs")]
    public Material woodTransparent;
    public Material transparent;

    #region Enums

    /// <summary>
    /// Current game or menu screen; Update runs the path check while it is Build or CubeBuild.
    /// </summary>
    public enum Mode
    {
        Game,
        Build,
        CubeBuild,
        Upgrade,
        Settings,
        Save,
        Restart,
        Quit,
        GameOver
    }

    /// <summary>
    /// UIHandler.uiStatus holds one of these; Dragging turns on the cursor-to-grid tracking in
    /// Update.
    /// </summary>
    public enum UIStatus
    {
        None,
        UI,
        Button,
        Dragging
    }

    /// <summary>
    /// LoadButton disables loading while Active, and Update keeps the screen awake during an Active
    /// wave.
    /// </summary>
    public enum WaveStatus
    {
        Waiting,
        Active
    }

    #region Tower

    /// <summary>
    /// Underlying values run from None = 0 to Sonic = 4, the same numbers GetFromTowerEnum maps
    /// back.
    /// </summary>
    public enum Tower
    {
        None,
        Cannon,
        Railgun,
        Laser,
        Sonic
    }

    /// <summary>
    /// Turns a stored integer back into a Tower: 1 to 4 give Cannon, Railgun, Laser and Sonic, and
    /// any other value, 0 included, gives None. For example 3 returns Laser.
    /// </summary>
    public Tower GetFromTowerEnum(int hashCode)
    {
        switch (hashCode)
        {
            case 1:
                return Tower.Cannon;
            case 2:
                return Tower.Railgun;
            case 3:
                return Tower.Laser;
            case 4:
                return Tower.Sonic;
            default:
                return Tower.None;
        }
    }

    public enum TowerStatus
    {
        /// <summary>
        /// Tower is able to shoot but has no projectiles left
        /// </summary>
        Built,

        /// <summary>
        /// Tower is loaded with projectiles and always either shooting or redy to
        /// </summary>
        Loaded,

        /// <summary>
        /// Tower is loaded with a augament projectile
        /// </summary>
        Augament
    }

    #endregion Tower

    #region Drive

    public enum Drive
    {
        None,
        Hard,
        SolidState
    }

    /// <summary>
    /// Maps 1 to Hard and 2 to SolidState, the enum's own underlying values; any other value yields
    /// None.
    /// </summary>
    public Drive GetFromDriveEnum(int hashCode)
    {
        switch (hashCode)
        {
            case 1:
                return Drive.Hard;
            case 2:
                return Drive.SolidState;
            default:
                return Drive.None;
        }
    }

    #endregion Drive

    #region Cube

    public enum CubeBuildMode
    {
        None,
        Build,
        Sell,
        Upgrade
    }

    public enum CubeType
    {
        None,
        Wood
    }

    #endregion Cube

    #region Enemy

    public enum EnemyType
    {
        None,
        Trojan,
        Ghost,
        FAT,
        Worm
    }

    #endregion Enemy

    #endregion Enums

    #region Getter

    //Return the correct tower prefab given the tower and its augament type/level
    public GameObject GetPrefab(Tower tower, int augamentType)
    {
        // Each tower type has six prefabs, one per augament step: augamentType 0 gives the Lvl1
        // prefab and 1 to 5 give Lvl10 to Lvl50, so (Laser, 3) returns laserLvl30Prefab. An
        // augamentType outside 0 to 5 breaks out of the switch, and Tower.None matches no case;
        // both end at the null return.
        switch (tower)
        {
            case (Tower.Cannon):
                if (augamentType == 0)
                {
                    return cannonLvl1Prefab;
                }
                else if (augamentType == 1)
                {
                    return cannonLvl10Prefab;
                }
                else if (augamentType == 2)
                {
                    return cannonLvl20Prefab;
                }
                else if (augamentType == 3)
                {
                    return cannonLvl30Prefab;
                }
                else if (augamentType == 4)
                {
                    return cannonLvl40Prefab;
                }
                else if (augamentType == 5)
                {
                    return cannonLvl50Prefab;
                }
                break;

            case (Tower.Railgun):
                if (augamentType == 0)
                {
                    return railgunLvl1Prefab;
                }
                else if (augamentType == 1)
                {
                    return railgunLvl10Prefab;
                }
                else if (augamentType == 2)
                {
                    return railgunLvl20Prefab;
                }
                else if (augamentType == 3)
                {
                    return railgunLvl30Prefab;
                }
                else if (augamentType == 4)
                {
                    return railgunLvl40Prefab;
                }
                else if (augamentType == 5)
                {
                    return railgunLvl50Prefab;
                }
                break;

            case (Tower.Laser):
                if (augamentType == 0)
                {
                    return laserLvl1Prefab;
                }
                else if (augamentType == 1)
                {
                    return laserLvl10Prefab;
                }
                else if (augamentType == 2)
                {
                    return laserLvl20Prefab;
                }
                else if (augamentType == 3)
                {
                    return laserLvl30Prefab;
                }
                else if (augamentType == 4)
                {
                    return laserLvl40Prefab;
                }
                else if (augamentType == 5)
                {
                    return laserLvl50Prefab;
                }
                break;

            case (Tower.Sonic):
                if (augamentType == 0)
                {
                    return sonicLvl1Prefab;
                }
                else if (augamentType == 1)
                {
                    return sonicLvl10Prefab;
                }
                else if (augamentType == 2)
                {
                    return sonicLvl20Prefab;
                }
                else if (augamentType == 3)
                {
                    return sonicLvl30Prefab;
                }
                else if (augamentType == 4)
                {
                    return sonicLvl40Prefab;
                }
                else if (augamentType == 5)
                {
                    return sonicLvl50Prefab;
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// Returns the enemy object reference to the given enemy type
    /// </summary>
    public GameObject GetPrefab(EnemyType enemyType, int type)
    {
        // Only Worm looks at type, choosing worm0Obj, worm1Obj or worm2Obj for 0, 1 or 2; any
        // other type for Worm, and EnemyType.None, fall through to null.
        switch (enemyType)
        {
            case EnemyType.Trojan:
                return trojanObj;

            case EnemyType.Ghost:
                return ghostObj;

            case EnemyType.FAT:
                return fatObj;

            case EnemyType.Worm:
                if (type == 0)
                {
                    return worm0Obj;
                }
                else if (type == 1)
                {
                    return worm1Obj;
                }
                else if (type == 2)
                {
                    return worm2Obj;
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// Returns the cube object reference to the given cube type
    /// </summary>
    /// <param name="cube">The operating skin (ground or player)</param>
    /// <param name="cubeType">The actual type (if it falls under the incorrect operating skin, it will return NULL)</param>
    public GameObject GetPrefab(string cube, CubeType cubeType)
    {
        // The switch compares exact lowercase strings, so "Ground" or "PLAYER" match no case and
        // return null.
        switch (cube)
        {
            case "ground":
                return groundCubePrefab;

            case "player":
                if (cubeType == CubeType.Wood)
                {
                    return woodCubePrefab;
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// Returns the drive prefab demanded
    /// </summary>
    /// <param name="drive"></param>
    /// <returns></returns>
    public GameObject GetPrefab(Drive drive)
    {
        // Only Drive.Hard has a prefab here; SolidState and None both return null.
        if (drive == Drive.Hard)
        {
            return hardDrivePrefab;
        }
        return null;
    }

    #endregion Getter

    #region Unity

    private void Awake()
    {
        // Each handler is found by its scene object name, so renaming those objects breaks these
        // lookups; WaveHandler sits on the same object as UIHandler.
        mapHandler = GameObject.Find("MapHandlerInstance").GetComponent<MapHandler>();
        uiHandler = GameObject.Find("UIHandlerInstance").GetComponent<UIHandler>();
        waveHandler = GameObject.Find("UIHandlerInstance").GetComponent<WaveHandler>();
        camHandler = GameObject.Find("Main Camera").GetComponent<CameraHandler>();
        setHandler = GameObject.Find("SettingsHandlerInstance").GetComponent<SettingsHandler>();

        // Relies on coreSpawn already holding its Inspector value, which Unity deserializes before
        // Awake runs.
        enemyTarget = new Vector3(coreSpawn.x, 1f, coreSpawn.y);
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        // A nonzero wave at Start leaves maxCapacity as it is; only at wave 0 is it set to 5.
        if (wave == 0)
        {
            maxCapacity = 5;
        }
        StartCoroutine(FPS());
    }

    /// <summary>
    /// Measures frames per real second every frequency seconds and writes the result into the
    /// FPSText object, looping for the lifetime of this component.
    /// </summary>
    private IEnumerator FPS()
    {
        while (true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;

            // WaitForSeconds runs on scaled time, so with timeScale 2 this wait lasts about 0.25
            // real seconds; the rate stays per real second because timeSpan is measured with
            // realtimeSinceStartup.
            yield return new WaitForSeconds(frequency);

            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            // Example: 30 frames over 0.5 real seconds gives 30 / 0.5 = 60. frameCount is an int
            // but timeSpan is a float, so the division is done in float before rounding.
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);

            GameObject.Find("FPSText").GetComponent<Text>().text = "FPS: " + FramesPerSec.ToString();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Keeps the device screen from sleeping only during an active wave and hands control back
        // to the system setting otherwise.
        if (waveStatus == WaveStatus.Active)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        // Checked every frame: PlayMusic starts a new song only when nothing is playing, so with
        // music enabled a fresh random song follows as soon as one ends; a missing or non-1
        // "music" key stops playback.
        if (PlayerPrefs.HasKey("music") && PlayerPrefs.GetInt("music") == 1)
        {
            PlayMusic();
        }
        else
        {
            StopMusic();
        }

        Time.timeScale = timeScale;

        // In debug mode money is pinned to 99999 every frame, so spending has no lasting effect.
        if (debug && money != 99999)
        {
            money = 99999;
        }

        if (mode == Mode.Build || mode == Mode.CubeBuild)
        {
            // The path check stores its result in build and runs only in the two build modes; in
            // other modes build keeps its last result.
            build = mapHandler.CheckPaths();
        }

        if (mode == Mode.CubeBuild)
        {
            updateNavMesh = true;
        }
        else
        {
            updateNavMesh = false;
        }

        // Finds the ground cube's location in x and z
        if (uiHandler.uiStatus == UIStatus.Dragging)
        {
            RaycastHit hit;
            // While dragging, a ray from the cursor picks the hit object by tag and copies its
            // grid coordinates into mousePos. Player cubes, towers and shield gens count only once
            // isSet is true, and drives also need isMoving false; if the hit fails those checks or
            // has another tag, mousePos keeps the value from the previous frame.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.transform.gameObject != null)
                {
                    if (hit.transform.gameObject.tag == "GroundCube")
                    {
                        // Grid y from GetY goes into the z component, matching the x-z ground
                        // plane.
                        mousePos = new Vector3(hit.transform.gameObject.GetComponent<GroundCubeController>().GetX(), 0, hit.transform.gameObject.GetComponent<GroundCubeController>().GetY());
                    }
                    else if (hit.transform.gameObject.tag == "PlayerCube")
                    {
                        if (hit.transform.gameObject.GetComponent<PlayerCubeController>().isSet)
                        {
                            mousePos = new Vector3(hit.transform.gameObject.GetComponent<PlayerCubeController>().GetX(), 0f, hit.transform.gameObject.GetComponent<PlayerCubeController>().GetY());
                        }
                    }
                    else if (hit.transform.gameObject.tag == "Tower")
                    {
                        if (hit.transform.gameObject.GetComponentInParent<TowerHandler>().isSet)
                        {
                            mousePos = new Vector3(hit.transform.gameObject.GetComponentInParent<TowerHandler>().GetX(), 0f, hit.transform.gameObject.GetComponentInParent<TowerHandler>().GetY());
                        }
                    }
                    else if (hit.transform.gameObject.tag == "Drive")
                    {
                        if (hit.transform.gameObject.GetComponentInParent<DriveHandler>().isSet && !hit.transform.gameObject.GetComponentInParent<DriveHandler>().isMoving)
                        {
                            mousePos = new Vector3(hit.transform.gameObject.GetComponentInParent<DriveHandler>().GetX(), 0f, hit.transform.gameObject.GetComponentInParent<DriveHandler>().GetY());
                        }
                    }
                    else if (hit.transform.gameObject.tag == "ShieldGen")
                    {
                        if (hit.transform.gameObject.GetComponentInParent<ShieldGenHandler>().isSet)
                        {
                            mousePos = new Vector3(hit.transform.gameObject.GetComponentInParent<ShieldGenHandler>().GetX(), 0f, hit.transform.gameObject.GetComponentInParent<ShieldGenHandler>().GetY());
                        }
                    }
                }
            }
        }
        else
        {
            mousePos = new Vector3(0f, 0f, 0f);
        }
    }

    #endregion Unity

    #region Sounds

    /// <summary>
    /// Determines what type of sound to play based on the command.
    /// 
    /// confirm     - UI sucessful button press<br />
    /// back        - UI button/exit a screen<br />
    /// cantselect  - UI selecting a button that is not allowed<br />
    /// load        - UI load/back up game<br />
    /// save        - UI save game<br />
    /// startwave   - Start next wave<br />
    /// cash        - Money
    /// </summary>
    public void PlaySound(string command)
    {
        // Sounds play only when the "uisound" preference is exactly 1; PlayerPrefs.GetInt returns
        // 0 for a missing key, so nothing plays until the preference is written. Unknown commands
        // play nothing. Each clip has its own volume scale, from 0.4 for plain UI clicks to 1.1
        // for load.
        if (PlayerPrefs.GetInt("uisound") == 1)
        {
            if (command == "confirm")
            {
                soundPlayer.PlayOneShot(uiConfirm, 0.4f);
            }
            else if (command == "cantselect")
            {
                soundPlayer.PlayOneShot(uiCantSelect, 0.4f);
            }
            else if (command == "back")
            {
                soundPlayer.PlayOneShot(uiBack, 0.4f);
            }
            else if (command == "load")
            {
                soundPlayer.PlayOneShot(uiLoad, 1.1f);
            }
            else if (command == "save")
            {
                soundPlayer.PlayOneShot(uiSave, 0.8f);
            }
            else if (command == "startwave")
            {
                soundPlayer.PlayOneShot(startWave, 0.5f);
            }
            else if (command == "cash")
            {
                soundPlayer.PlayOneShot(cashIn, 0.5f);
            }
        }
    }

    /// <summary>
    /// Chooses a random song to play
    /// </summary>
    public void PlayMusic()
    {
        if (songList.Count > 0 && !musicPlayer.isPlaying)
        {
            // Random.Range with int arguments excludes the upper bound, so with three songs this
            // picks 1, 2 or 3, and the list index is one less.
            int chooseSong = Random.Range(1, songList.Count + 1);
            // Rerolls until the pick differs from the last song, but only when there is more than
            // one song, so a one-song list repeats instead of looping forever.
            while (chooseSong == previousSong && songList.Count > 1)
            {
                chooseSong = Random.Range(1, songList.Count + 1);
            }

            previousSong = chooseSong;
            musicPlayer.clip = songList[chooseSong - 1];
            musicPlayer.Play();
        }
    }

    public void StopMusic()
    {
        // Update calls this every frame while music is off, so it acts only when a clip is
        // actually playing.
        if (musicPlayer.isPlaying)
        {
            musicPlayer.Stop();
        }
    }

    #endregion Sounds
}
