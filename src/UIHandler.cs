/*
 * Drives the in-game HUD from the shared MainHandler state and holds the cube-building and money
 * helpers. Awake looks up every UI object by name, and Start fills the tower slots once. Each
 * frame, Update either shows the game-over screen or runs the panel handlers in a fixed order, and
 * a later handler can overwrite what an earlier one set. Cube building works on
 * main.mapHandler.cubeBuildList, a list of cube groups: undo pops the newest group, undo-all walks
 * the list from newest to oldest, and confirm turns the groups into real cubes or sales before
 * clearing it. The tower drag handler also writes uiStatus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIHandler : MonoBehaviour
{
    MainHandler main;

    [HideInInspector]
    public GameObject buildModeToggle, autoWaveToggle, coreText, towerRect, capacityRect, cubeBuildRect, buildCubesRect, sellCubesRect, upgradeCubesRect, fastForwardButton;
    GameObject moneyCounter, waveCounter, enemyCounter, debugText, uiStatusText, gameOverText, buildRect;
    [HideInInspector]
    public Button buildBox, moneyBox, waveBox, startButton, enemyBox, cubeBuildBack, cubeBuildUndo, cubeBuildUndoAll, gameOverQuit, gameOverRestart;
    GameObject[] buildCubesButtons = new GameObject[2], sellCubesButtons = new GameObject[2], upgradeCubesButtons = new GameObject[2];

    //Utilities
    [HideInInspector]
    public int enemiesCount;
    [HideInInspector]
    public int cubeBuildCost, cubeBuildOption;
    /// <summary>
    /// Shown in debug mode by UIStatusTextHandler; the tower drag handler sets it to Dragging
    /// during a drag and back to None when the drag ends.
    /// </summary>
    public MainHandler.UIStatus uiStatus;
    /// <summary>
    /// Update sets this every frame while in Build mode; UIController uses it to call
    /// OpenRectHandler(null, 0) once after the build toggle is off, then clears it.
    /// </summary>
    [HideInInspector]
    public bool uiControllerSwitch;

    /// <summary>
    /// GAME FUNCTIONS
    /// </summary>
    /// 
    void Awake()
    {
        // GameObject.Find returns only active objects, so every named object below must be active
        // when the scene starts; otherwise the lookup yields null and the chained GetComponent
        // calls throw.
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();

        buildBox = GameObject.Find("BuildBoxUI").GetComponent<Button>();
        moneyBox = GameObject.Find("MoneyBoxUI").GetComponent<Button>();
        waveBox = GameObject.Find("WaveBoxUI").GetComponent<Button>();
        startButton = GameObject.Find("StartButton").GetComponent<Button>();
        cubeBuildBack = GameObject.Find("CubeBuildBack").GetComponent<Button>();

        enemyBox = GameObject.Find("EnemyBoxUI").GetComponent<Button>();
        fastForwardButton = GameObject.Find("FastForwardButton");

        gameOverQuit = GameObject.Find("GOQuitButton").GetComponent<Button>();
        gameOverRestart = GameObject.Find("GORestartButton").GetComponent<Button>();

        moneyCounter = GameObject.Find("MoneyCounter");
        waveCounter = GameObject.Find("WaveCounter");
        enemyCounter = GameObject.Find("EnemyCounter");
        gameOverText = GameObject.Find("GameOverText");
        coreText = GameObject.Find("CoreText");

        debugText = GameObject.Find("DebugText");
        uiStatusText = GameObject.Find("UIStatusText");

        cubeBuildRect = GameObject.Find("CubeBuildRect");
        cubeBuildUndo = GameObject.Find("CubeBuildUndo").GetComponent<Button>();
        cubeBuildUndoAll = GameObject.Find("CubeBuildUndoAll").GetComponent<Button>();
        buildCubesRect = GameObject.Find("BuildCubesRect");
        sellCubesRect = GameObject.Find("SellCubesRect");
        upgradeCubesRect = GameObject.Find("UpgradeCubesRect");

        buildModeToggle = GameObject.Find("BuildModeToggle");
        autoWaveToggle = GameObject.Find("AutoWaveToggle");
        buildRect = GameObject.Find("BuildRect");
        towerRect = GameObject.Find("TowerRect");
        capacityRect = GameObject.Find("CapacityRect");
    }

    void Start()
    {
        // Fills the tower slots once, so later changes to main.playerTowers show up only if
        // TowerRectHandler runs again.
        TowerRectHandler();
    }
    
    /// <summary>
    /// Closes any open rect and then yields one frame; Update starts it again on every game-over
    /// frame, so the close call keeps repeating.
    /// </summary>
    IEnumerator goBackMainMenu()
    {
        main.mapHandler.OpenRectHandler(null, 0);
        yield return null;
    }

    void Update()
    {
        // The game-over branch skips every handler in the else branch, so those panels keep the
        // state they had on the last normal frame.
        if (main.mode == MainHandler.Mode.GameOver)
        {
            gameOverText.SetActive(true);
            gameOverRestart.gameObject.SetActive(true);
            gameOverQuit.gameObject.SetActive(true);
            StartCoroutine("goBackMainMenu");
        }
        else
        {
            gameOverText.SetActive(false);
            gameOverRestart.gameObject.SetActive(false);
            gameOverQuit.gameObject.SetActive(false);

            CubeBuildHandler();

            if (main.mode == MainHandler.Mode.Build)
            {
                uiControllerSwitch = true;

                // Only Build mode opens buildRect; every other mode, CubeBuild included, closes
                // it.
                buildRect.GetComponent<Animator>().SetBool("open", true);
            }
            else
            {
                buildRect.GetComponent<Animator>().SetBool("open", false);
            }

            // The toggle is copied into the wave handler every frame, so any other value given to
            // autoNextWave is replaced on the next frame.
            if (autoWaveToggle.GetComponent<Toggle>().isOn)
            {
                main.waveHandler.autoNextWave = true;
            }
            else
            {
                main.waveHandler.autoNextWave = false;
            }

            // Order matters here. GameOverHandler can switch to GameOver mid-frame, yet the
            // handlers after it still run this frame. BuildBoxHandler runs after
            // StartButtonHandler, so its start-button animator setting wins.
            GameOverHandler();
            StartButtonHandler();
            MoneyHandler();
            WaveHandler();
            EnemyCountHandler();
            BuildBoxHandler();
            CoreTextHandler();
            UIController();
            CapacityController();
            UIStatusTextHandler();
            FastForwardDebug();

            if (main.debug)
                debugText.SetActive(true);
            else
                debugText.SetActive(false);
        }
    }

    void FastForwardDebug()
    {
        if (main.debug || main.camDebug)
        {
            // Checking activeSelf avoids calling SetActive(true) on every frame while the button
            // is already shown.
            if (!fastForwardButton.activeSelf)
                fastForwardButton.SetActive(true);
        }
        else
        {
            fastForwardButton.SetActive(false);
        }
    }

    void UIStatusTextHandler()
    {
        if (main.debug)
        {
            uiStatusText.GetComponent<Text>().text = "UIStatus: " + uiStatus;
            uiStatusText.SetActive(true);
        }
        else
        {
            uiStatusText.SetActive(false);
        }
    }

    void CubeBuildHandler()
    {
        // In CubeBuild mode one panel opens for each known sub-mode: the chooser when
        // cubeBuildMode is None, otherwise the Build, Sell or Upgrade panel. The undo buttons
        // appear only once a sub-mode has been picked.
        if (main.mode == MainHandler.Mode.CubeBuild)
        {
            cubeBuildBack.gameObject.GetComponent<Animator>().SetBool("open", true);

            // The back button can be pressed only while main.build is true.
            if (!main.build)
                cubeBuildBack.interactable = false;
            else
                cubeBuildBack.interactable = true;

            if (main.cubeBuildMode == MainHandler.CubeBuildMode.None)
            {
                cubeBuildRect.GetComponent<Animator>().SetBool("open", true);

                buildCubesRect.GetComponent<Animator>().SetBool("open", false);
                sellCubesRect.GetComponent<Animator>().SetBool("open", false);
                upgradeCubesRect.GetComponent<Animator>().SetBool("open", false);

                cubeBuildUndo.gameObject.SetActive(false);
                cubeBuildUndoAll.gameObject.SetActive(false);
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
            {
                cubeBuildRect.GetComponent<Animator>().SetBool("open", false);

                buildCubesRect.GetComponent<Animator>().SetBool("open", true);

                sellCubesRect.GetComponent<Animator>().SetBool("open", false);
                upgradeCubesRect.GetComponent<Animator>().SetBool("open", false);

                cubeBuildUndo.gameObject.SetActive(true);
                cubeBuildUndoAll.gameObject.SetActive(true);
            }
            else if(main.cubeBuildMode == MainHandler.CubeBuildMode.Sell)
            {
                cubeBuildRect.GetComponent<Animator>().SetBool("open", false);

                buildCubesRect.GetComponent<Animator>().SetBool("open", false);

                sellCubesRect.GetComponent<Animator>().SetBool("open", true);
                upgradeCubesRect.GetComponent<Animator>().SetBool("open", false);

                cubeBuildUndo.gameObject.SetActive(true);
                cubeBuildUndoAll.gameObject.SetActive(true);
            }
            else if(main.cubeBuildMode == MainHandler.CubeBuildMode.Upgrade)
            {
                cubeBuildRect.GetComponent<Animator>().SetBool("open", false);

                buildCubesRect.GetComponent<Animator>().SetBool("open", false);
                sellCubesRect.GetComponent<Animator>().SetBool("open", false);

                upgradeCubesRect.GetComponent<Animator>().SetBool("open", true);

                cubeBuildUndo.gameObject.SetActive(true);
                cubeBuildUndoAll.gameObject.SetActive(true);
            }
        }
        else
        {
            // Leaving CubeBuild closes the back button and the chooser and hides both undo
            // buttons; the three sub-panels keep their last animator state.
            cubeBuildBack.gameObject.GetComponent<Animator>().SetBool("open", false);
            cubeBuildUndo.gameObject.SetActive(false);
            cubeBuildUndoAll.gameObject.SetActive(false);

            cubeBuildRect.GetComponent<Animator>().SetBool("open", false);
        }
    }

    /// <summary>
    /// Reverses only the newest group in cubeBuildList. In Build mode each preview cube's cost is
    /// subtracted from cubeBuildCost, its cell in usedMapArray is reset to 0 and the cube is
    /// destroyed. In Sell mode each cube's sell value is subtracted and the cube is reactivated.
    /// For example, undoing a group of three cubes that cost 10 each lowers cubeBuildCost by 30.
    /// </summary>
    public void CubeBuildUndoExecute()
    {
        if (main.mapHandler.cubeBuildList.Count > 0)
        {
            GameObject[] _tempArray = main.mapHandler.cubeBuildList[main.mapHandler.cubeBuildList.Count - 1];
            if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
            {
                for (int ii = 0; ii < _tempArray.Length; ii++)
                {
                    cubeBuildCost -= _tempArray[ii].GetComponent<PlayerCubeController>().cost;

                    main.mapHandler.usedMapArray[_tempArray[ii].GetComponent<PlayerCubeController>().GetX(),
                    _tempArray[ii].GetComponent<PlayerCubeController>().GetY()] = 0;

                    Destroy(_tempArray[ii]);
                }

                main.mapHandler.cubeBuildList.RemoveAt(main.mapHandler.cubeBuildList.Count - 1);
            }
            else if (main.cubeBuildMode == MainHandler.CubeBuildMode.Sell)
            {
                for (int ii = 0; ii < _tempArray.Length; ii++)
                {
                    cubeBuildCost -= _tempArray[ii].GetComponent<PlayerCubeController>().CalculateSellCost();

                    _tempArray[ii].SetActive(true);
                }

                main.mapHandler.cubeBuildList.RemoveAt(main.mapHandler.cubeBuildList.Count - 1);
            }

            // In Upgrade or None mode neither branch runs and the group stays on the list, but the
            // sound still plays.
            main.PlaySound("back");
        }
    }

    /// <summary>
    /// Does the same per-cube work as CubeBuildUndoExecute on every group, from newest to oldest;
    /// walking backwards keeps index ii valid while groups are removed.
    /// </summary>
    public void CubeBuildUndoAllExecute()
    {
        if (main.mapHandler.cubeBuildList.Count > 0)
        {
            GameObject[] _tempArray;
            for (int ii = main.mapHandler.cubeBuildList.Count - 1; ii >= 0; ii--)
            {
                if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
                {
                    _tempArray = main.mapHandler.cubeBuildList[ii];
                    for (int jj = 0; jj < _tempArray.Length; jj++)
                    {
                        cubeBuildCost -= _tempArray[jj].GetComponent<PlayerCubeController>().cost;
                        main.mapHandler.usedMapArray[_tempArray[jj].GetComponent<PlayerCubeController>().GetX(), _tempArray[jj].GetComponent<PlayerCubeController>().GetY()] = 0;
                        Destroy(_tempArray[jj]);
                    }

                    // Remove matches by reference, so it drops the very array that was just
                    // processed.
                    main.mapHandler.cubeBuildList.Remove(_tempArray);
                }
                else if(main.cubeBuildMode == MainHandler.CubeBuildMode.Sell)
                {
                    _tempArray = main.mapHandler.cubeBuildList[ii];
                    for (int jj = 0; jj < _tempArray.Length; jj++)
                    {
                        cubeBuildCost -= _tempArray[jj].GetComponent<PlayerCubeController>().CalculateSellCost();
                        _tempArray[jj].SetActive(true);
                    }

                    main.mapHandler.cubeBuildList.Remove(_tempArray);
                }
            }
            // Set to 0 after the loop in every mode, so groups left on the list in Upgrade mode no
            // longer count toward the total.
            cubeBuildCost = 0;
            main.PlaySound("back");
        }
    }

    /// <summary>
    /// Commits every pending group, newest first. In Build mode a real wood player cube is placed
    /// at each preview's position, with x and z truncated to grid indices (3.7 becomes 3), and the
    /// preview is destroyed. In Sell mode the real cube at the preview's stored grid cell is handed
    /// to RemovePlayerCube, and the preview is destroyed.
    /// </summary>
    public void CubeBuildConfirm()
    {
        if (main.mapHandler.cubeBuildList.Count > 0)
        {
            GameObject[] _tempArray;
            for (int ii = main.mapHandler.cubeBuildList.Count - 1; ii >= 0; ii--)
            {
                if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
                {
                    _tempArray = main.mapHandler.cubeBuildList[ii];
                    for (int jj = 0; jj < _tempArray.Length; jj++)
                    {
                        main.mapHandler.InstantiatePlayerCube(main.GetPrefab("player", MainHandler.CubeType.Wood), (int)_tempArray[jj].transform.position.x, (int)_tempArray[jj].transform.position.z);

                        Destroy(_tempArray[jj]);
                    }

                    main.mapHandler.cubeBuildList.Remove(_tempArray);
                }
                else if(main.cubeBuildMode == MainHandler.CubeBuildMode.Sell)
                {
                    _tempArray = main.mapHandler.cubeBuildList[ii];
                    for (int jj = 0; jj < _tempArray.Length; jj++)
                    {
                        // Reverses the SetActive(false) that CubeBuildSelection applied when Sell
                        // mode began, before the cube goes to RemovePlayerCube.
                        main.mapHandler.playerCubeArray[_tempArray[jj].GetComponent<PlayerCubeController>().GetX(), _tempArray[jj].GetComponent<PlayerCubeController>().GetY()].SetActive(true);

                        main.mapHandler.RemovePlayerCube(main.mapHandler.playerCubeArray[_tempArray[jj].GetComponent<PlayerCubeController>().GetX(), _tempArray[jj].GetComponent<PlayerCubeController>().GetY()],
                            _tempArray[jj].GetComponent<PlayerCubeController>().GetX(), _tempArray[jj].GetComponent<PlayerCubeController>().GetY());

                        Destroy(_tempArray[jj]);
                    }

                    main.mapHandler.cubeBuildList.Remove(_tempArray);
                }
            }

            main.PlaySound("cash");
            // In Build and Sell modes the loop above has already emptied the list, so this call
            // finds no groups and returns at once. If groups remain, it undoes them and zeroes
            // cubeBuildCost.
            CubeBuildUndoAllExecute();
        }
    }

    /// <summary>
    /// Caches each cube panel's two child buttons by child name; it must run before
    /// CubeBuildExecute, which reads these arrays.
    /// </summary>
    public void CubeBuildButtonHandler()
    {
        buildCubesButtons[0] = buildCubesRect.transform.Find("ClickBuild").gameObject;
        buildCubesButtons[1] = buildCubesRect.transform.Find("DragBuild").gameObject;
        sellCubesButtons[0] = sellCubesRect.transform.Find("Select").gameObject;
        sellCubesButtons[1] = sellCubesRect.transform.Find("DragAndSelect").gameObject;
        upgradeCubesButtons[0] = upgradeCubesRect.transform.Find("Select").gameObject;
        upgradeCubesButtons[1] = upgradeCubesRect.transform.Find("DragAndSelect").gameObject;
    }

    /// <summary>
    /// Marks as selected every button in all three panels whose selectionIndex equals the argument,
    /// and clears the rest, so one index picks the matching option in each panel at once. For
    /// example, passing 1 selects whichever Build, Sell and Upgrade buttons carry index 1.
    /// </summary>
    public void CubeBuildExecute(int selectionIndex)
    {
        cubeBuildOption = selectionIndex;

        for (int ii = 0; ii < buildCubesButtons.Length; ii++)
        {
            CubeBuildButtonHandler _tempObj = buildCubesButtons[ii].GetComponent<CubeBuildButtonHandler>();
            if (_tempObj.selectionIndex == selectionIndex)
            {
                _tempObj.selected = true;
            }
            else
            {
                _tempObj.selected = false;
            }
        }

        for (int ii = 0; ii < sellCubesButtons.Length; ii++)
        {
            CubeBuildButtonHandler _tempObj = sellCubesButtons[ii].GetComponent<CubeBuildButtonHandler>();
            if (_tempObj.selectionIndex == selectionIndex)
            {
                _tempObj.selected = true;
            }
            else
            {
                _tempObj.selected = false;
            }
        }

        for (int ii = 0; ii < upgradeCubesButtons.Length; ii++)
        {
            CubeBuildButtonHandler _tempObj = upgradeCubesButtons[ii].GetComponent<CubeBuildButtonHandler>();
            if (_tempObj.selectionIndex == selectionIndex)
            {
                _tempObj.selected = true;
            }
            else
            {
                _tempObj.selected = false;
            }
        }
    }

    /// <summary>
    /// Maps type 1, 2 and 3 to the Build, Sell and Upgrade sub-modes. Any other value leaves
    /// cubeBuildMode unchanged but still resets the option and plays the sound.
    /// </summary>
    public void CubeBuildSelection(int type)
    {
        if (type == 1)
        {
            main.cubeBuildMode = MainHandler.CubeBuildMode.Build;
        }
        else if(type == 2)
        {
            main.cubeBuildMode = MainHandler.CubeBuildMode.Sell;

            // Entering Sell scans every cell of the mapWidth by mapHeight grid. For each cell
            // holding 1, the real cube is hidden and a transparent wood copy is spawned over it at
            // height 1. The copy stores its grid x and y, which confirm reads back to find the
            // real cube in playerCubeArray.
            for (int ii = 0; ii < main.mapHandler.mapWidth; ii++)
            {
                for (int jj = 0; jj < main.mapHandler.mapHeight; jj++)
                {
                    if (main.mapHandler.mapArray[ii, jj] == 1)
                    {
                        main.mapHandler.playerCubeArray[ii, jj].SetActive(false);
                        main.mapHandler.sellCubeArray[ii, jj] = Instantiate(main.GetPrefab("player", MainHandler.CubeType.Wood), new Vector3(ii, 1f, jj), Quaternion.identity);
                        main.mapHandler.sellCubeArray[ii, jj].GetComponent<PlayerCubeController>().SetX(ii);
                        main.mapHandler.sellCubeArray[ii, jj].GetComponent<PlayerCubeController>().SetY(jj);
                        main.mapHandler.sellCubeArray[ii, jj].GetComponent<Renderer>().sharedMaterial = main.woodTransparent;
                    }
                }
            }
        }
        else if(type == 3)
        {
            main.cubeBuildMode = MainHandler.CubeBuildMode.Upgrade;
        }

        if (main.mapHandler.cubeBuildList.Count <= 0)
        {
            main.mapHandler.cubeBuildList.Clear();
        }

        // Every sub-mode choice starts on option 1.
        CubeBuildExecute(1);

        main.PlaySound("confirm");
    }

    void CapacityController()
    {
        capacityRect.GetComponentInChildren<Text>().text = "Capacity: " + main.usedCapacity + "/" + main.maxCapacity;
    }

    /// <summary>
    /// While the build toggle is on, this closes any open rect and plays the tower panel's close
    /// animation every frame. Once the toggle is off, uiControllerSwitch lets OpenRectHandler(null,
    /// 0) run just once.
    /// </summary>
    void UIController()
    {
        if (buildModeToggle.GetComponent<Toggle>().isOn)
        {
            main.mapHandler.OpenRectHandler(null, 0);
            towerRect.GetComponent<Animator>().SetBool("close", true);
        }
        else
        {
            if (uiControllerSwitch)
            {
                main.mapHandler.OpenRectHandler(null, 0);
                uiControllerSwitch = false;
            }
        }
    }

    /// <summary>
    /// Slot objects are named Tower1, Tower2 and so on, and slot N shows playerTowers[N - 1]; with
    /// three entries the loop visits Tower1 to Tower3. A null entry hides its slot and sets its
    /// type to None. Because GameObject.Find sees only active objects, every slot must be active
    /// when this runs.
    /// </summary>
    void TowerRectHandler()
    {
        for (int ii = 1; ii < main.playerTowers.Length + 1; ii++)
        {
            GameObject _towerSelection = GameObject.Find("Tower" + ii);
            TowerSelectionHandler _tempHandler = _towerSelection.GetComponent<TowerSelectionHandler>();
            if (main.playerTowers[ii - 1] != null)
            {
                TowerHandler _tower = main.playerTowers[ii - 1].GetComponent<TowerHandler>();
                _tempHandler.towerType = _tower.type;
                _towerSelection.transform.Find("Text").gameObject.GetComponentInChildren<Text>().text = _tower.towerName;
                _towerSelection.transform.Find("Cost").gameObject.GetComponentInChildren<Text>().text = "Cost: $" + _tower.cost;
                _towerSelection.SetActive(true);
            }
            else
            {
                _tempHandler.towerType = MainHandler.Tower.None;
                _towerSelection.SetActive(false);
            }
        }
    }

    /// <summary>
    /// When the core's HP is 0 or below, save slot 1 is deleted and the mode becomes GameOver,
    /// which Update acts on from the next frame.
    /// </summary>
    void GameOverHandler()
    {
        if (main.coreHandler != null)
        {
            if (main.coreHandler.hp <= 0)
            {
                SaveSystem.DeleteSaveFile(1);
                main.mode = MainHandler.Mode.GameOver;
            }
        }
    }

    void CoreTextHandler()
    {
        if (main.coreHandler != null)
        {
            coreText.GetComponentInChildren<Text>().text = "Core HP: " + main.coreHandler.hp;
        }
    }

    void MoneyHandler()
    {
        moneyCounter.GetComponent<Text>().text = "$" + main.money;
    }

    void EnemyCountHandler()
    {
        // The counter text is written even while hidden, so it is already current when a wave
        // becomes active.
        if (main.waveStatus == MainHandler.WaveStatus.Active)
        {
            enemyCounter.gameObject.SetActive(true);
            enemyBox.gameObject.SetActive(true);
        }
        else
        {
            enemyCounter.gameObject.SetActive(false);
            enemyBox.gameObject.SetActive(false);
        }

        enemyCounter.GetComponent<Text>().text = "Enemies Left: " + enemiesCount;
    }

    /// <summary>
    /// Opens the start button between waves and closes it during one; the button is disabled in
    /// Settings, Restart or Quit mode.
    /// </summary>
    void StartButtonHandler()
    {
        if (main.waveStatus == MainHandler.WaveStatus.Active)
        {
            startButton.gameObject.GetComponent<Animator>().SetBool("open", false);
        }
        else
        {
            startButton.gameObject.GetComponent<Animator>().SetBool("open", true);
        }

        if (main.mode == MainHandler.Mode.Settings || main.mode == MainHandler.Mode.Restart || main.mode == MainHandler.Mode.Quit)
            startButton.interactable = false;
        else
            startButton.interactable = true;
    }

    void WaveHandler()
    {
        if (!main.debug)
            waveCounter.GetComponent<Text>().text = "Wave: " + main.wave;
        else
            waveCounter.GetComponent<Text>().text = "Wave: Debug";
    }

    /// <summary>
    /// During an active wave the build toggle is forced off and hidden along with the build box.
    /// Between waves both are hidden in CubeBuild mode. With the toggle on, the start button closes
    /// and auto-wave is hidden; with it off, the build box returns to a fixed anchored position and
    /// size. The toggle can be changed only in Game or Build mode.
    /// </summary>
    void BuildBoxHandler()
    {
        RectTransform _buildBoxRect = buildBox.GetComponent<RectTransform>();
        if (main.waveStatus == MainHandler.WaveStatus.Active)
        {
            // UIController runs after this in Update, so it sees the toggle off in the same frame.
            buildModeToggle.GetComponent<Toggle>().isOn = false;
            buildModeToggle.SetActive(false);
            buildBox.gameObject.SetActive(false);
        }
        else
        {
            if (main.mode == MainHandler.Mode.CubeBuild)
            {
                buildModeToggle.SetActive(false);
                buildBox.gameObject.SetActive(false);
            }
            else
            {
                buildModeToggle.SetActive(true);
                buildBox.gameObject.SetActive(true);
            }

            if (buildModeToggle.GetComponent<Toggle>().isOn)
            {
                startButton.gameObject.GetComponent<Animator>().SetBool("open", false);
                autoWaveToggle.gameObject.SetActive(false);
            }
            else
            {
                _buildBoxRect.anchoredPosition = new Vector2(-1165, 625);
                _buildBoxRect.sizeDelta = new Vector2(535, 115);
                startButton.gameObject.GetComponent<Animator>().SetBool("open", true);
                autoWaveToggle.gameObject.SetActive(true);
            }
        }

        if (main.mode == MainHandler.Mode.Game || main.mode == MainHandler.Mode.Build)
            buildModeToggle.GetComponent<Toggle>().interactable = true;
        else
            buildModeToggle.GetComponent<Toggle>().interactable = false;
    }

    /// <summary>
    /// Sets the mode from the build toggle: on gives Build, off gives Game.
    /// </summary>
    public void IntoBuildMode()
    {
        if (buildModeToggle.GetComponent<Toggle>().isOn)
        {
            main.mode = MainHandler.Mode.Build;
        }
        else
        {
            main.mode = MainHandler.Mode.Game;
        }
    }

    /// <summary>
    /// Game-over Restart: a new game, as the main menu starts one with no save.
    /// </summary>
    public void Restart()
    {
        // LoadScene takes effect on the next frame, so the gameload pref written after the call is
        // already 0 when scene 1 starts.
        main.PlaySound("confirm");
        SceneManager.LoadScene(1);
        PlayerPrefs.SetInt("gameload", 0);
    }

    /// <summary>
    /// Game-over Main Menu: back to the main menu.
    /// </summary>
    public void Quit()
    {
        main.PlaySound("back");
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Deducts the cost only when it can be afforded, and reports whether it did. With money at
    /// 100, a cost of 100 succeeds and leaves 0, while a cost of 101 fails and leaves 100
    /// untouched.
    /// </summary>
    public bool MoneyCalculator(int _cost)
    {
        if (_cost <= main.money)
        {
            main.money -= _cost;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the same affordability test as MoneyCalculator but spends nothing.
    /// </summary>
    public bool MoneyChecker(int _cost)
    {
        if (_cost <= main.money)
        {
            return true;
        }
        return false;
    }

    public int CalculateDriveCost()
    {
        // Grows with the square of numOfDrives: 0 drives cost 250, 1 costs 500 and 2 cost 1250.
        return (int)(Mathf.Pow(main.numOfDrives, 2) * 250) + 250;
    }

    public int CalculateShieldGenCost()
    {
        // Grows with the square of the core's level above 1: level 1 costs 300, level 2 costs 325
        // and level 3 costs 400. main.coreHandler must be set.
        return (int)(Mathf.Pow(main.coreHandler.lvl - 1, 2) * 25) + 300;
    }
}
