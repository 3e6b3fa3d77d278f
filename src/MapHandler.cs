using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The map: the grid and what stands on each cell, placing and removing, selection and the info
/// panels, cube building and selling by tap and drag, path checks, the navmesh and save restores.
/// <br />
/// Cell values in mapArray: 0 free ground, 1 player cube, 2 tower on a cube, 3 drive on a cube,
/// 4 core (3x3 from main.coreSpawn), 5 shield generator, 6 enemy spawn.
/// </summary>
public class MapHandler : MonoBehaviour
{
    private MainHandler main;

    [Header("Map Size")]
    public int mapWidth;
    public int mapHeight;

    [Header("Grid")]
    public int[,] mapArray;
    /// <summary>
    /// 1 under a cube still pending (a see-through preview) in cube-build mode.
    /// </summary>
    public int[,] usedMapArray;
    public GameObject[,] playerCubeArray;
    /// <summary>
    /// The see-through copies that UIHandler.CubeBuildSelection(2) puts over every cube to sell.
    /// </summary>
    public GameObject[,] sellCubeArray;
    private GameObject[,] groundCubeArray;
    private bool groundBuilt;

    [Header("Lists")]
    /// <summary>
    /// Batches of pending cubes: previews in Build, sell copies in Sell. Undo works batch by batch.
    /// </summary>
    public List<GameObject[]> cubeBuildList = new List<GameObject[]>();
    public List<GameObject> towerList = new List<GameObject>();
    public List<GameObject> driveList = new List<GameObject>();
    public List<GameObject> shieldGenList = new List<GameObject>();
    public List<GameObject> infoRectList = new List<GameObject>();

    [Header("Counters")]
    public int towerID;
    public int driveID;
    /// <summary>
    /// Number of shield generators standing.
    /// </summary>
    public int shieldGenCount;
    // Ids only grow, so an enemy still holding the id of a destroyed generator never hits a new one.
    private int nextShieldGenID;

    [Header("Selection")]
    public GameObject selectedTower;
    public GameObject selectedCube;
    public GameObject selectedDrive;
    public GameObject selectedShieldGen;

    [Header("Navigation")]
    public NavMeshData navMeshData;
    private NavMeshDataInstance navMeshInstance;
    private List<NavMeshBuildSource> navMeshSources = new List<NavMeshBuildSource>();

    private GameObject coreInstance;
    private GameObject enemySpawnInstance;

    // The batch collected by a drag (option 2), added to cubeBuildList as one on release.
    private List<GameObject> dragBatch = new List<GameObject>();
    private bool dragging;

    // Buffers of the path search, reused so the search that runs every frame allocates nothing.
    private bool[,] visited;
    private int[] searchQueue;

    #region Unity

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        AllocateGrid();

        navMeshData = new NavMeshData();
        navMeshInstance = NavMesh.AddNavMeshData(navMeshData);
    }

    private void Start()
    {
        // MainMenuHandler sets "gameload" to 1 when the player chose to continue the saved game.
        if (PlayerPrefs.GetInt("gameload") == 1 && RestoreSave())
        {
            return;
        }
        NewMap();
    }

    private void Update()
    {
        if (main.updateNavMesh)
        {
            UpdateNavMesh();
        }

        HandleMapInput();
    }

    private void OnDestroy()
    {
        navMeshInstance.Remove();
    }

    #endregion Unity

    #region Map

    /// <summary>
    /// Sizes every grid array from mapWidth and mapHeight; all cells start free and empty.
    /// </summary>
    private void AllocateGrid()
    {
        mapArray = new int[mapWidth, mapHeight];
        usedMapArray = new int[mapWidth, mapHeight];
        playerCubeArray = new GameObject[mapWidth, mapHeight];
        sellCubeArray = new GameObject[mapWidth, mapHeight];
        groundCubeArray = new GameObject[mapWidth, mapHeight];
        visited = new bool[mapWidth, mapHeight];
        searchQueue = new int[mapWidth * mapHeight];
    }

    private bool InMap(int x, int y)
    {
        return x >= 0 && y >= 0 && x < mapWidth && y < mapHeight;
    }

    private bool IsCoreCell(int x, int y)
    {
        int cx = (int)main.coreSpawn.x;
        int cy = (int)main.coreSpawn.y;
        return x >= cx && x < cx + 3 && y >= cy && y < cy + 3;
    }

    /// <summary>
    /// A fresh map: ground cubes, the core, the enemy spawn and the camera bounds.
    /// </summary>
    private void NewMap()
    {
        BuildGround();

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                int x = (int)main.coreSpawn.x + i;
                int y = (int)main.coreSpawn.y + j;
                if (InMap(x, y))
                {
                    mapArray[x, y] = 4;
                }
            }
        }
        int ex = (int)main.enemySpawn.x;
        int ey = (int)main.enemySpawn.y;
        if (InMap(ex, ey))
        {
            mapArray[ex, ey] = 6;
        }

        BuildCoreAndSpawn();
        SetCameraBounds();
        UpdateNavMesh();
    }

    /// <summary>
    /// One ground cube per cell at height 0, each knowing its cell.
    /// </summary>
    private void BuildGround()
    {
        groundBuilt = true;
        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                GameObject ground = Instantiate(main.GetPrefab("ground", MainHandler.CubeType.None), new Vector3(x, 0f, y), Quaternion.identity);
                GroundCubeController controller = ground.GetComponent<GroundCubeController>();
                controller.SetX(x);
                controller.SetY(y);
                groundCubeArray[x, y] = ground;
            }
        }
    }

    private void BuildCoreAndSpawn()
    {
        float cx = main.coreSpawn.x + 1f;
        float cy = main.coreSpawn.y + 1f;
        coreInstance = Instantiate(main.coreObj, new Vector3(cx, 1f, cy), Quaternion.identity);
        CoreHandler core = coreInstance.GetComponent<CoreHandler>();
        // Enemies walk to the middle of the core at the height they move on.
        core.targetPath = new Vector3(cx, 0.5f, cy);
        main.coreHandler = core;

        enemySpawnInstance = Instantiate(main.enemySpawnObj, new Vector3(main.enemySpawn.x, 0.5f, main.enemySpawn.y), Quaternion.identity);
    }

    private void SetCameraBounds()
    {
        main.camHandler.SetBoundsX(0f, mapWidth - 1);
        main.camHandler.SetBoundsZ(0f, mapHeight - 1);
    }

    /// <summary>
    /// Rebuilds the navmesh from every NavMeshSourceTag in the scene.
    /// </summary>
    private void UpdateNavMesh()
    {
        NavMeshSourceTag.Collect(ref navMeshSources);
        Vector3 center = new Vector3((mapWidth - 1) / 2f, 0.5f, (mapHeight - 1) / 2f);
        Vector3 size = new Vector3(mapWidth + 2f, 6f, mapHeight + 2f);
        NavMeshBuilder.UpdateNavMeshData(navMeshData, NavMesh.GetSettingsByID(0), navMeshSources, new Bounds(center, size));
    }

    #endregion Map

    #region Paths

    /// <summary>
    /// True when a way along free ground leads from the enemy spawn to the core. Cubes pending in
    /// usedMapArray count as taken.
    /// </summary>
    public bool CheckPaths()
    {
        return SearchPath(-1, -1);
    }

    /// <summary>
    /// CheckPaths with the cell x, y taken as well, as a shield generator there would take it.
    /// </summary>
    public bool CheckShieldGen(int x, int y)
    {
        return SearchPath(x, y);
    }

    /// <summary>
    /// Breadth-first search over the 4-neighbours from the spawn cell to any core cell, through
    /// cells whose mapArray and usedMapArray are both 0 and that are not the blocked cell.
    /// </summary>
    private bool SearchPath(int blockX, int blockY)
    {
        int sx = (int)main.enemySpawn.x;
        int sy = (int)main.enemySpawn.y;
        if (!InMap(sx, sy) || mapArray == null)
        {
            return false;
        }

        System.Array.Clear(visited, 0, visited.Length);
        int head = 0;
        int tail = 0;
        searchQueue[tail++] = sx * mapHeight + sy;
        visited[sx, sy] = true;

        while (head < tail)
        {
            int cell = searchQueue[head++];
            int x = cell / mapHeight;
            int y = cell % mapHeight;

            for (int d = 0; d < 4; d++)
            {
                int nx = x + (d == 0 ? 1 : d == 1 ? -1 : 0);
                int ny = y + (d == 2 ? 1 : d == 3 ? -1 : 0);
                if (!InMap(nx, ny) || visited[nx, ny])
                {
                    continue;
                }
                if (IsCoreCell(nx, ny))
                {
                    return true;
                }
                visited[nx, ny] = true;
                if (mapArray[nx, ny] == 0 && usedMapArray[nx, ny] == 0 && !(nx == blockX && ny == blockY))
                {
                    searchQueue[tail++] = nx * mapHeight + ny;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tints the ground cube at x, y green when a shield generator may go there, else red.
    /// </summary>
    public void HighlightShieldGen(int x, int y)
    {
        ResetGroundCube();
        if (!InMap(x, y) || groundCubeArray[x, y] == null)
        {
            return;
        }

        Color color = mapArray[x, y] == 0 && CheckShieldGen(x, y) ? Color.green : Color.red;
        groundCubeArray[x, y].GetComponent<GroundCubeController>().rend.material.color = color;
    }

    /// <summary>
    /// Every ground cube back to white.
    /// </summary>
    public void ResetGroundCube()
    {
        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                if (groundCubeArray[x, y] != null)
                {
                    groundCubeArray[x, y].GetComponent<GroundCubeController>().rend.material.color = Color.white;
                }
            }
        }
    }

    #endregion Paths

    #region Placing

    /// <summary>
    /// Places a tower at x, y, height. The caller has charged it and marks the cell 2.
    /// </summary>
    public GameObject InstantiateTower(GameObject prefab, int x, int y, float height)
    {
        GameObject tower = Instantiate(prefab, new Vector3(x, height, y), Quaternion.identity);
        TowerHandler handler = tower.GetComponent<TowerHandler>();
        // Built lets its Start give a fresh tower level 1 and count its cost.
        handler.towerStatus = MainHandler.TowerStatus.Built;
        handler.id = towerID++;
        handler.waveBuiltOn = main.wave;
        handler.SetX(x);
        handler.SetY(y);
        handler.isSet = true;

        main.usedCapacity++;
        towerList.Add(tower);
        return tower;
    }

    /// <summary>
    /// Places a hard drive at x, y and adds its capacity. The caller has charged it and marks the
    /// cell 3.
    /// </summary>
    public GameObject InstantiateHardDrive(GameObject prefab, int x, int y)
    {
        GameObject drive = PlaceDrive(prefab, x, y, driveID++);
        drive.GetComponent<DriveHandler>().SetHardDrive();
        return drive;
    }

    private GameObject PlaceDrive(GameObject prefab, int x, int y, int id)
    {
        GameObject drive = Instantiate(prefab, new Vector3(x, 1.63f, y), Quaternion.identity);
        DriveHandler handler = drive.GetComponent<DriveHandler>();
        handler.driveType = MainHandler.Drive.Hard;
        handler.id = id;
        handler.SetX(x);
        handler.SetY(y);
        handler.isSet = true;

        driveList.Add(drive);
        return drive;
    }

    /// <summary>
    /// Places a shield generator at x, y. The caller has charged it; its cell becomes 5.
    /// </summary>
    public GameObject InstantiateShieldGen(GameObject prefab, int x, int y)
    {
        GameObject shieldGen = PlaceShieldGen(prefab, x, y, nextShieldGenID++);
        ShieldGenHandler handler = shieldGen.GetComponent<ShieldGenHandler>();
        handler.hp = handler.DetermineHP();
        handler.cost = main.uiHandler.CalculateShieldGenCost();
        handler.waveBuiltOn = main.wave;
        return shieldGen;
    }

    private GameObject PlaceShieldGen(GameObject prefab, int x, int y, int id)
    {
        GameObject shieldGen = Instantiate(prefab, new Vector3(x - 0.04f, 0.6f, y), Quaternion.identity);
        ShieldGenHandler handler = shieldGen.GetComponent<ShieldGenHandler>();
        handler.id = id;
        handler.SetX(x);
        handler.SetY(y);
        handler.targetPath = new Vector3(x, 0.5f, y);
        handler.isSet = true;

        mapArray[x, y] = 5;
        shieldGenList.Add(shieldGen);
        shieldGenCount = shieldGenList.Count;
        return shieldGen;
    }

    /// <summary>
    /// Places a player cube at x, y (height 1) and marks the cell 1.
    /// </summary>
    public GameObject InstantiatePlayerCube(GameObject prefab, int x, int y)
    {
        return PlacePlayerCube(prefab, x, y, main.wave);
    }

    private GameObject PlacePlayerCube(GameObject prefab, int x, int y, int waveBuiltOn)
    {
        GameObject cube = Instantiate(prefab, new Vector3(x, 1f, y), Quaternion.identity);
        PlayerCubeController controller = cube.GetComponent<PlayerCubeController>();
        controller.SetX(x);
        controller.SetY(y);
        controller.isSet = true;
        controller.waveBuiltOn = waveBuiltOn;

        mapArray[x, y] = 1;
        playerCubeArray[x, y] = cube;
        return cube;
    }

    /// <summary>
    /// The next-tier prefab takes the tower's place, stats, list entry and selection.
    /// </summary>
    public void AugamentTower(GameObject prefab, GameObject tower, int x, int y)
    {
        if (prefab == null || tower == null)
        {
            return;
        }

        TowerHandler oldHandler = tower.GetComponent<TowerHandler>();
        GameObject newTower = Instantiate(prefab, tower.transform.position, tower.transform.rotation);
        TowerHandler newHandler = newTower.GetComponent<TowerHandler>();
        oldHandler.TransferStats(newHandler);
        // Augament makes its Start add the tier bonus instead of resetting it to level 1.
        newHandler.towerStatus = MainHandler.TowerStatus.Augament;
        newHandler.SetX(x);
        newHandler.SetY(y);
        newHandler.isSet = true;

        int index = towerList.IndexOf(tower);
        if (index >= 0)
        {
            towerList[index] = newTower;
        }
        else
        {
            towerList.Add(newTower);
        }

        if (selectedTower == tower)
        {
            selectedTower = newTower;
            // The tower panel follows the new tower; an upgrade menu is bound to its tower when it
            // is made, so it is opened again for the new one once its Start has added the tier bonus.
            bool menuOpen = false;
            foreach (GameObject rect in infoRectList)
            {
                Animator animator = rect != null ? rect.GetComponent<Animator>() : null;
                if (animator == null || !animator.GetBool("open"))
                {
                    continue;
                }
                InfoRectHandler info = rect.GetComponent<InfoRectHandler>();
                if (info != null && info.setting == 2)
                {
                    info.SetGameObject(newTower);
                }
                else if (rect.GetComponent<UpgradeHandler>() != null)
                {
                    menuOpen = true;
                }
            }
            if (menuOpen)
            {
                StartCoroutine(ReopenUpgradeMenu(newTower));
            }
        }

        Destroy(tower);
    }

    private IEnumerator ReopenUpgradeMenu(GameObject newTower)
    {
        yield return null;
        if (newTower != null && selectedTower == newTower)
        {
            OpenRectHandler(newTower, 3);
        }
    }

    #endregion Placing

    #region Removing

    /// <summary>
    /// Sells a player cube: refund, cell freed, cube destroyed.
    /// </summary>
    public void RemovePlayerCube(GameObject cube, int x, int y)
    {
        if (cube == null)
        {
            return;
        }

        main.money += cube.GetComponent<PlayerCubeController>().CalculateSellCost();
        mapArray[x, y] = 0;
        playerCubeArray[x, y] = null;
        // The sell copy over it is destroyed by the caller (UIHandler.CubeBuildConfirm).
        sellCubeArray[x, y] = null;
        if (selectedCube == cube)
        {
            selectedCube = null;
        }
        Destroy(cube);
    }

    /// <summary>
    /// Removes a shield generator; a sale (sell true) refunds it, a destroyed one gives nothing.
    /// </summary>
    public void RemoveShieldGen(GameObject shieldGen, int x, int y, bool sell)
    {
        if (shieldGen == null || !shieldGenList.Contains(shieldGen))
        {
            return;
        }

        ShieldGenHandler handler = shieldGen.GetComponent<ShieldGenHandler>();
        // Its Update would otherwise ask again until the Destroy takes effect.
        handler.isSet = false;
        if (sell)
        {
            main.money += handler.CalculateSellCost();
        }

        if (InMap(x, y))
        {
            mapArray[x, y] = 0;
        }
        shieldGenList.Remove(shieldGen);
        shieldGenCount = shieldGenList.Count;

        if (selectedShieldGen == shieldGen)
        {
            selectedShieldGen = null;
            OpenRectHandler(null, 0);
        }
        Destroy(shieldGen);
    }

    /// <summary>
    /// The tower panel's SellButton: sells the selected tower, leaving its cube.
    /// </summary>
    public void SellTower()
    {
        if (selectedTower == null)
        {
            return;
        }

        TowerHandler handler = selectedTower.GetComponentInParent<TowerHandler>();
        if (handler == null)
        {
            return;
        }
        main.money += handler.CalculateSellCost();
        main.usedCapacity--;
        mapArray[handler.GetX(), handler.GetY()] = 1;
        towerList.Remove(handler.gameObject);
        Destroy(handler.gameObject);

        OpenRectHandler(null, 0);
        selectedTower = null;
        main.PlaySound("cash");
    }

    /// <summary>
    /// The shield generator panel's SellButton: sells the selected generator.
    /// </summary>
    public void SellShieldGen()
    {
        if (selectedShieldGen == null)
        {
            return;
        }

        ShieldGenHandler handler = selectedShieldGen.GetComponentInParent<ShieldGenHandler>();
        RemoveShieldGen(handler.gameObject, handler.GetX(), handler.GetY(), true);
        selectedShieldGen = null;
        OpenRectHandler(null, 0);
        main.PlaySound("cash");
    }

    #endregion Removing

    #region Getters

    public GameObject GetTower(int x, int y)
    {
        foreach (GameObject tower in towerList)
        {
            TowerHandler handler = tower.GetComponent<TowerHandler>();
            if (handler.GetX() == x && handler.GetY() == y)
            {
                return tower;
            }
        }
        return null;
    }

    public GameObject GetPlayerCube(int x, int y)
    {
        return InMap(x, y) ? playerCubeArray[x, y] : null;
    }

    /// <summary>
    /// The standing shield generator with that id, or null.
    /// </summary>
    public GameObject GetShieldGen(int id)
    {
        foreach (GameObject shieldGen in shieldGenList)
        {
            if (shieldGen != null && shieldGen.GetComponent<ShieldGenHandler>().id == id)
            {
                return shieldGen;
            }
        }
        return null;
    }

    /// <summary>
    /// Where enemies go: the first standing shield generator, else the core.
    /// </summary>
    public Vector3 DetermineTarget()
    {
        foreach (GameObject shieldGen in shieldGenList)
        {
            if (shieldGen != null)
            {
                return shieldGen.GetComponent<ShieldGenHandler>().targetPath;
            }
        }
        return main.coreHandler != null ? main.coreHandler.targetPath : Vector3.zero;
    }

    /// <summary>
    /// True while the target is still the core's or a standing shield generator's.
    /// </summary>
    public bool CheckTarget(Vector3 target)
    {
        if (main.coreHandler != null && main.coreHandler.targetPath == target)
        {
            return true;
        }
        foreach (GameObject shieldGen in shieldGenList)
        {
            if (shieldGen != null && shieldGen.GetComponent<ShieldGenHandler>().targetPath == target)
            {
                return true;
            }
        }
        return false;
    }

    #endregion Getters

    #region Panels

    /// <summary>
    /// Opens the panel for obj and closes the others: 1 tower, 2 cube, 3 the upgrade menu of the
    /// tower's type, 4 drive, 5 core, 6 shield generator. A null obj (or another number) only
    /// closes every open panel. Closed panels stay listed until their DeleteRect/DeleteMenu.
    /// </summary>
    public void OpenRectHandler(GameObject obj, int n)
    {
        CloseAllRects();
        if (obj == null)
        {
            return;
        }

        GameObject prefab = null;
        switch (n)
        {
            case 1:
                prefab = main.towerInfoPrefab;
                break;
            case 2:
                prefab = main.cubeInfoPrefab;
                break;
            case 3:
                TowerHandler tower = obj.GetComponentInParent<TowerHandler>();
                if (tower != null)
                {
                    // UpgradeHandler and its buttons read selectedTower in their Awake.
                    selectedTower = tower.gameObject;
                    prefab = GetUpgradeMenuPrefab(tower.type);
                }
                break;
            case 4:
                prefab = main.driveInfoPrefab;
                break;
            case 5:
                prefab = main.coreInfoPrefab;
                break;
            case 6:
                prefab = main.shieldGenInfoPrefab;
                break;
        }
        if (prefab == null)
        {
            return;
        }

        GameObject rect = Instantiate(prefab);
        rect.name = prefab.name;
        rect.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
        rect.transform.localScale = Vector3.one;

        if (n == 3)
        {
            rect.GetComponent<UpgradeHandler>().OpenMenu();
        }
        else
        {
            InfoRectHandler info = rect.GetComponent<InfoRectHandler>();
            info.SetGameObject(obj);
            info.OpenRect();
        }
        infoRectList.Add(rect);
    }

    private GameObject GetUpgradeMenuPrefab(MainHandler.Tower type)
    {
        switch (type)
        {
            case MainHandler.Tower.Cannon:
                return main.cannonUpMenuPrefab;
            case MainHandler.Tower.Railgun:
                return main.railgunUpMenuPrefab;
            case MainHandler.Tower.Laser:
                return main.laserUpMenuPrefab;
            case MainHandler.Tower.Sonic:
                return main.sonicUpMenuPrefab;
        }
        return null;
    }

    /// <summary>
    /// Plays the close animation of every open panel; safe to call every frame.
    /// </summary>
    private void CloseAllRects()
    {
        foreach (GameObject rect in infoRectList)
        {
            if (rect == null)
            {
                continue;
            }

            InfoRectHandler info = rect.GetComponent<InfoRectHandler>();
            if (info != null)
            {
                info.CloseRect();
                continue;
            }

            Animator animator = rect.GetComponent<Animator>();
            if (animator != null && animator.GetBool("open"))
            {
                // Not UpgradeHandler.CloseMenu, which always sets mode Game and would end build
                // mode or game over; only an Upgrade mode left without its menu goes back to Game.
                animator.SetBool("open", false);
                if (main.mode == MainHandler.Mode.Upgrade)
                {
                    main.mode = MainHandler.Mode.Game;
                }
            }
        }
    }

    #endregion Panels

    #region Input

    /// <summary>
    /// Mouse taps on the map: selection in Game mode, pending cubes in CubeBuild mode.
    /// </summary>
    private void HandleMapInput()
    {
        if (main.mode == MainHandler.Mode.CubeBuild)
        {
            HandleCubeBuildInput();
            return;
        }

        // A drag can not outlive cube-build mode; what it collected stays undoable.
        FinishDrag();

        if (main.mode == MainHandler.Mode.Game && Input.GetMouseButtonDown(0) && main.uiHandler.uiStatus == MainHandler.UIStatus.None)
        {
            GameObject hitObject = RaycastMouse();
            if (hitObject != null)
            {
                Select(hitObject);
            }
        }
    }

    private GameObject RaycastMouse()
    {
        if (Camera.main == null)
        {
            return null;
        }

        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            return hit.transform.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Selects what was tapped and opens its panel; a tap on bare ground closes the panels.
    /// </summary>
    private void Select(GameObject hitObject)
    {
        GameObject target = null;
        int rect = 0;

        if (hitObject.tag == "Tower")
        {
            TowerHandler tower = hitObject.GetComponentInParent<TowerHandler>();
            if (tower != null && tower.isSet)
            {
                target = tower.gameObject;
                rect = 1;
            }
        }
        else if (hitObject.tag == "PlayerCube")
        {
            PlayerCubeController cube = hitObject.GetComponentInParent<PlayerCubeController>();
            if (cube != null && cube.isSet)
            {
                target = cube.gameObject;
                rect = 2;
            }
        }
        else if (hitObject.tag == "Drive")
        {
            DriveHandler drive = hitObject.GetComponentInParent<DriveHandler>();
            if (drive != null && drive.isSet)
            {
                target = drive.gameObject;
                rect = 4;
            }
        }
        else if (hitObject.tag == "Core")
        {
            CoreHandler core = hitObject.GetComponentInParent<CoreHandler>();
            if (core != null)
            {
                target = core.gameObject;
                rect = 5;
            }
        }
        else if (hitObject.tag == "ShieldGen")
        {
            ShieldGenHandler shieldGen = hitObject.GetComponentInParent<ShieldGenHandler>();
            if (shieldGen != null && shieldGen.isSet)
            {
                target = shieldGen.gameObject;
                rect = 6;
            }
        }

        selectedTower = rect == 1 ? target : null;
        selectedCube = rect == 2 ? target : null;
        selectedDrive = rect == 4 ? target : null;
        selectedShieldGen = rect == 6 ? target : null;

        // The panels have no close button of their own, so a tap elsewhere closes them.
        OpenRectHandler(target, rect);
        if (target != null)
        {
            main.PlaySound("confirm");
        }
    }

    /// <summary>
    /// Build and Sell: option 1 adds one batch of one cube a tap, option 2 one batch of every cell
    /// passed over while the mouse is held.
    /// </summary>
    private void HandleCubeBuildInput()
    {
        bool buildOrSell = main.cubeBuildMode == MainHandler.CubeBuildMode.Build || main.cubeBuildMode == MainHandler.CubeBuildMode.Sell;
        if (!buildOrSell)
        {
            FinishDrag();
            return;
        }

        bool uiFree = main.uiHandler.uiStatus == MainHandler.UIStatus.None;

        if (main.uiHandler.cubeBuildOption == 2)
        {
            if (Input.GetMouseButtonDown(0) && uiFree)
            {
                dragging = true;
            }
            if (dragging && uiFree && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                GameObject cube = PickCell(RaycastMouse());
                if (cube != null)
                {
                    dragBatch.Add(cube);
                }
            }
            if (!Input.GetMouseButton(0))
            {
                FinishDrag();
            }
        }
        else
        {
            FinishDrag();
            if (Input.GetMouseButtonDown(0) && uiFree)
            {
                GameObject cube = PickCell(RaycastMouse());
                if (cube != null)
                {
                    cubeBuildList.Add(new GameObject[] { cube });
                }
            }
        }
    }

    /// <summary>
    /// Adds the cubes of a drag as one batch.
    /// </summary>
    private void FinishDrag()
    {
        if (dragBatch.Count > 0)
        {
            cubeBuildList.Add(dragBatch.ToArray());
            dragBatch.Clear();
        }
        dragging = false;
    }

    /// <summary>
    /// In Build, a free cell gets a pending preview; in Sell, a cube's sell copy is picked. Returns
    /// the preview or the copy, or null when the cell takes nothing.
    /// </summary>
    private GameObject PickCell(GameObject hitObject)
    {
        int x, y;
        if (hitObject == null || !GetCell(hitObject, out x, out y))
        {
            return null;
        }

        if (main.cubeBuildMode == MainHandler.CubeBuildMode.Build)
        {
            if (mapArray[x, y] != 0 || usedMapArray[x, y] != 0)
            {
                return null;
            }

            GameObject preview = Instantiate(main.GetPrefab("player", MainHandler.CubeType.Wood), new Vector3(x, 1f, y), Quaternion.identity);
            PlayerCubeController controller = preview.GetComponent<PlayerCubeController>();
            controller.SetX(x);
            controller.SetY(y);
            preview.GetComponent<Renderer>().sharedMaterial = main.woodTransparent;
            usedMapArray[x, y] = 1;
            main.uiHandler.cubeBuildCost += controller.cost;
            return preview;
        }

        GameObject copy = sellCubeArray[x, y];
        if (mapArray[x, y] != 1 || copy == null || !copy.activeSelf || playerCubeArray[x, y] == null)
        {
            return null;
        }

        PlayerCubeController real = playerCubeArray[x, y].GetComponent<PlayerCubeController>();
        PlayerCubeController copyController = copy.GetComponent<PlayerCubeController>();
        // The copy shows the sale price of the cube it stands for.
        copyController.waveBuiltOn = real.waveBuiltOn;
        copyController.cost = real.cost;
        copy.SetActive(false);
        main.uiHandler.cubeBuildCost += copyController.CalculateSellCost();
        return copy;
    }

    /// <summary>
    /// The cell of a tapped ground cube or cube (a preview or sell copy included); only those can
    /// take a pending cube or be picked for sale.
    /// </summary>
    private bool GetCell(GameObject hitObject, out int x, out int y)
    {
        x = -1;
        y = -1;
        if (hitObject.tag == "GroundCube")
        {
            GroundCubeController ground = hitObject.GetComponentInParent<GroundCubeController>();
            x = ground.GetX();
            y = ground.GetY();
        }
        else if (hitObject.tag == "PlayerCube")
        {
            PlayerCubeController cube = hitObject.GetComponentInParent<PlayerCubeController>();
            x = cube.GetX();
            y = cube.GetY();
        }
        return InMap(x, y);
    }

    #endregion Input

    #region Save

    /// <summary>
    /// LoadButton: replaces the running game with the save in slot 1.
    /// </summary>
    public void LoadGame()
    {
        RestoreSave();
    }

    /// <summary>
    /// Restores slot 1 in place of what stands. False, with nothing touched, when there is no save.
    /// </summary>
    private bool RestoreSave()
    {
        GameData data = SaveSystem.LoadGame(1);
        if (data == null)
        {
            return false;
        }

        main.gameLoading = true;
        ClearMap();

        // The grid size comes from the save; the ground is rebuilt only when it differs.
        if (!groundBuilt || data.mapWidth != mapWidth || data.mapHeight != mapHeight)
        {
            DestroyAll(groundCubeArray);
            mapWidth = data.mapWidth;
            mapHeight = data.mapHeight;
            AllocateGrid();
            BuildGround();
        }
        else
        {
            GameObject[,] ground = groundCubeArray;
            AllocateGrid();
            groundCubeArray = ground;
            ResetGroundCube();
        }

        main.money = data.money;
        main.wave = data.wave;
        main.usedCapacity = data.usedCapacity;
        main.maxCapacity = data.maxCapacity;
        main.numOfDrives = data.numOfDrives;
        main.coreSpawn = new Vector2(data.coreSpawnPoint[0], data.coreSpawnPoint[1]);
        main.enemySpawn = new Vector2(data.enemySpawnPoint[0], data.enemySpawnPoint[1]);
        main.waveStatus = MainHandler.WaveStatus.Waiting;

        for (int i = 0; i < main.playerTowers.Length && i < data.playerTowers.Length; i++)
        {
            main.playerTowers[i] = main.GetPrefab(main.GetFromTowerEnum(data.playerTowers[i]), 0);
        }

        BuildCoreAndSpawn();
        main.coreHandler.hp = data.coreHP;
        main.coreHandler.lvl = data.coreLvl;
        main.coreHandler.passiveHeal = data.corePassiveHeal;

        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                GameObject prefab = main.GetPrefab("player", (MainHandler.CubeType)data.playerCubeArray[x, y]);
                if (prefab != null)
                {
                    // The save keeps no build wave for cubes, so they count as built before this
                    // wave and sell at the reduced price.
                    PlacePlayerCube(prefab, x, y, -1);
                }
            }
        }

        foreach (float[] saved in data.towerList)
        {
            RestoreTower(saved);
        }

        foreach (float[] saved in data.driveList)
        {
            GameObject prefab = main.GetPrefab(main.GetFromDriveEnum((int)saved[0]));
            if (prefab != null)
            {
                GameObject drive = PlaceDrive(prefab, (int)saved[1], (int)saved[2], (int)saved[3]);
                drive.GetComponent<DriveHandler>().hp = (int)saved[4];
            }
        }

        nextShieldGenID = 0;
        foreach (float[] saved in data.shieldGenList)
        {
            int id = (int)saved[2];
            GameObject shieldGen = PlaceShieldGen(main.shieldGenPrefab, (int)saved[0], (int)saved[1], id);
            ShieldGenHandler handler = shieldGen.GetComponent<ShieldGenHandler>();
            handler.hp = (int)saved[3];
            handler.waveBuiltOn = (int)saved[4];
            handler.cost = (int)saved[5];
            nextShieldGenID = Mathf.Max(nextShieldGenID, id + 1);
        }

        // The saved cells replace whatever the placing above wrote (towers 2, drives 3 and so on).
        mapArray = (int[,])data.mapArray.Clone();
        towerID = data.towerIDCount;
        driveID = data.driveIDCount;
        shieldGenCount = shieldGenList.Count;

        SetCameraBounds();
        UpdateNavMesh();
        main.build = CheckPaths();
        main.gameLoading = false;
        return true;
    }

    /// <summary>
    /// A tower from its save array (layout in GameData), keeping its level, stats and counters.
    /// </summary>
    private void RestoreTower(float[] saved)
    {
        MainHandler.Tower type = main.GetFromTowerEnum((int)saved[0]);
        int augamentType = (int)saved[1];
        GameObject prefab = main.GetPrefab(type, augamentType);
        if (prefab == null)
        {
            return;
        }

        int x = (int)saved[2];
        int y = (int)saved[3];
        GameObject tower = Instantiate(prefab, new Vector3(x, 1.5f, y), Quaternion.identity);
        TowerHandler handler = tower.GetComponent<TowerHandler>();
        // Loaded keeps its Start from resetting the level or adding a tier bonus again.
        handler.towerStatus = MainHandler.TowerStatus.Loaded;
        handler.type = type;
        handler.augamentType = augamentType;
        handler.SetX(x);
        handler.SetY(y);
        handler.range = saved[4];
        handler.fireRate = saved[5];
        handler.damage = saved[6];
        handler.targeting = (int)saved[7];
        handler.id = (int)saved[8];
        handler.level = (int)saved[9];
        handler.exp = (int)saved[10];
        handler.maxExp = (int)saved[11];
        handler.skillPoints = (int)saved[12];
        handler.totalMoneySpent = (int)saved[13];
        handler.waveBuiltOn = (int)saved[14];
        handler.slowPct = saved[15];
        handler.slowSpread = saved[16];
        handler.attributeCounter = new int[(int)saved[17]];
        for (int i = 0; i < handler.attributeCounter.Length; i++)
        {
            handler.attributeCounter[i] = (int)saved[18 + i];
        }
        handler.isSet = true;

        towerList.Add(tower);
    }

    /// <summary>
    /// Destroys everything standing on the map (not the ground), the pending cubes, the open panels
    /// and the selections, ready for a restore.
    /// </summary>
    private void ClearMap()
    {
        DestroyAll(infoRectList);
        if (main.mode == MainHandler.Mode.Upgrade)
        {
            main.mode = MainHandler.Mode.Game;
        }

        foreach (GameObject[] batch in cubeBuildList)
        {
            dragBatch.AddRange(batch);
        }
        cubeBuildList.Clear();
        DestroyAll(dragBatch);
        dragging = false;
        main.uiHandler.cubeBuildCost = 0;
        if (main.mode == MainHandler.Mode.CubeBuild)
        {
            main.cubeBuildMode = MainHandler.CubeBuildMode.None;
        }

        DestroyAll(playerCubeArray);
        DestroyAll(sellCubeArray);
        DestroyAll(towerList);
        DestroyAll(driveList);
        DestroyAll(shieldGenList);
        shieldGenCount = 0;
        if (coreInstance != null)
        {
            Destroy(coreInstance);
        }
        if (enemySpawnInstance != null)
        {
            Destroy(enemySpawnInstance);
        }

        selectedTower = null;
        selectedCube = null;
        selectedDrive = null;
        selectedShieldGen = null;
    }

    private void DestroyAll(GameObject[,] grid)
    {
        foreach (GameObject obj in grid)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
    }

    private void DestroyAll(List<GameObject> list)
    {
        foreach (GameObject obj in list)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
        list.Clear();
    }

    #endregion Save
}
