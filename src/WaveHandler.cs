/*
 * Runs the enemy waves. StartWave works out how many of each enemy type the wave number calls for,
 * marks the wave Active and shows the wave banner. When the banner is deleted it calls HandleWave,
 * which starts one coroutine per enemy type that spawns on a fixed interval. Update ends the wave
 * once all planned spawns are done and no enemy is left on the field. It then clears laser tower
 * targets and saves, except in debug, camera debug or game over. After that it either starts the
 * next wave or sets the status to Waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveHandler : MonoBehaviour
{
    private MainHandler main;
    /// <summary>
    /// Counts live enemies, including extras from the position-taking SpawnEnemy overload. It is
    /// decremented outside this class.
    /// </summary>
    [HideInInspector] public int numOfEnemiesOnField;
    private int numOfEnemies;
    private int numOfSpawnedEnemies;

    private int numOfTrojans;
    private int numOfGhosts;
    private int numOfFATs;
    private int numOfWorms;

    private bool doneSpawning;

    /// <summary>
    /// Shared by all four spawn coroutines and reset to 0 in HandleWave, so enemy IDs restart with
    /// each wave and are handed out in spawn order across the types.
    /// </summary>
    private int IDCount;

    [Header("Wave Settings")]
    public bool autoNextWave;

    [Header("Enemy Settings")]
    [HideInInspector] public List<GameObject> enemyList;

    [Header("Debug Settings")]
    public int debugTrojans;
    public int debugGhosts;
    public int debugFAT;
    public int debugWorms;

    public bool simulateWave;
    public int simulateWaveNum;

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    private void Update()
    {
        // If a wave plans zero enemies, as with all debug counts at 0, this is true at once and
        // the wave ends on the first frame without spawning.
        if (numOfSpawnedEnemies >= numOfEnemies && main.waveStatus == MainHandler.WaveStatus.Active)
        {
            doneSpawning = true;
        }

        if (autoNextWave && numOfEnemiesOnField <= 0 && main.waveStatus == MainHandler.WaveStatus.Active && doneSpawning)
        {
            // In the auto branch, the wave counter is raised and StartWave recalculates the
            // counts; its CalculateNumOfEnemies resets doneSpawning, so this branch cannot fire
            // again for the new wave.
            numOfEnemies = 0;
            HandleTowers();
            if (!main.debug && !main.camDebug && main.mode != MainHandler.Mode.GameOver)
            {
                SaveSystem.SaveGame(1, main);
            }
            main.wave += 1;
            StartWave(main.wave);
        }
        else if (numOfEnemiesOnField <= 0 && main.waveStatus == MainHandler.WaveStatus.Active && doneSpawning)
        {
            numOfEnemies = 0;
            HandleTowers();
            main.waveStatus = MainHandler.WaveStatus.Waiting;
            if (!main.debug && !main.camDebug && main.mode != MainHandler.Mode.GameOver)
            {
                SaveSystem.SaveGame(1, main);
            }
        }
    }

    public void StartWave(int waveNum)
    {
        // With simulateWave in debug mode, the requested number is replaced by simulateWaveNum and
        // main.wave is overwritten to match.
        if (main.debug && simulateWave)
        {
            waveNum = simulateWaveNum;
            main.wave = simulateWaveNum;
        }

        CalculateNumOfEnemies(waveNum);
        StartCoroutine(WaveDisplay());
    }

    private void HandleTowers()
    {
        foreach (GameObject tower in main.mapHandler.towerList)
        {
            if (tower.GetComponent<TowerHandler>().type == MainHandler.Tower.Laser)
            {
                tower.GetComponent<TowerHandler>().currentEnemyID = -1;
            }
        }
    }

    public void HandleWave()
    {
        // Each enemy type spawns in its own coroutine, so the types run at the same time on their
        // own intervals: 1 s for Trojans and Worms, 1.5 s for Ghosts and 3 s for FATs.
        IDCount = 0;

        if (numOfTrojans > 0)
        {
            StartCoroutine(HandleTrojan());
        }
        if (numOfGhosts > 0)
        {
            StartCoroutine(HandleGhost());
        }
        if (numOfFATs > 0)
        {
            StartCoroutine(HandleFAT());
        }
        if (numOfWorms > 0)
        {
            StartCoroutine(HandleWorm());
        }
    }

    IEnumerator WaveDisplay()
    {
        main.PlaySound("startwave");
        GameObject wd = Instantiate(main.waveDisplayPrefab);
        WaveDisplayHandler wdh = wd.GetComponent<WaveDisplayHandler>();
        // SetParent keeps world scale by default, so the local scale is reset to 1 after parenting
        // to the canvas.
        wd.transform.SetParent(GameObject.Find("MainCanvas").transform);
        wd.transform.localScale = new Vector3(1, 1, 1);
        wd.name = "WaveDisplay";
        wdh.OpenDisplay();

        // All the work happens before the first yield, so this coroutine finishes in the same
        // frame it starts.
        yield return null;
    }

    IEnumerator HandleTrojan()
    {
        for (int i = 0; i < numOfTrojans; i++)
        {
            SpawnEnemy(main.GetPrefab(MainHandler.EnemyType.Trojan, 0));
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator HandleGhost()
    {
        for (int i = 0; i < numOfGhosts; i++)
        {
            SpawnEnemy(main.GetPrefab(MainHandler.EnemyType.Ghost, 0));
            yield return new WaitForSeconds(1.5f);
        }
    }

    IEnumerator HandleFAT()
    {
        for (int i = 0; i < numOfFATs; i++)
        {
            SpawnEnemy(main.GetPrefab(MainHandler.EnemyType.FAT, 0));
            yield return new WaitForSeconds(3);
        }
    }

    IEnumerator HandleWorm()
    {
        for (int i = 0; i < numOfWorms; i++)
        {
            SpawnEnemy(main.GetPrefab(MainHandler.EnemyType.Worm, 0));
            yield return new WaitForSeconds(1);
        }
    }

    private void CalculateNumOfEnemies(int waveNum)
    {
        // Counts are only assigned when the wave reaches each threshold, so a type below its
        // threshold, or any wave at 0 or below, keeps whatever count that field already held.
        if (waveNum > 0)
        {
            if (main.debug)
            {
                if (simulateWave)
                {
                    
                    if (waveNum >= 1 && waveNum < 21)
                    {
                        // For example, wave 1 gives floor(sqrt(0)+10) = 10, and wave 20 gives
                        // floor(sqrt(41.8)+10) = 16.
                        numOfTrojans = Mathf.FloorToInt(Mathf.Sqrt(2.2f * (waveNum - 1)) + 10);
                    }
                    else if (waveNum >= 21)
                    {
                        // From wave 21 on, the quadratic takes over. For example, wave 21 gives
                        // floor(0.013*400+13) = floor(18.2) = 18.
                        numOfTrojans = Mathf.FloorToInt(0.013f * Mathf.Pow(waveNum - 1, 2) + 13);
                    }
                    if (waveNum >= 10)
                    {
                        // Ghosts start at 3 on wave 10. For example, wave 30 gives
                        // floor(0.0123*400+3) = floor(7.92) = 7.
                        numOfGhosts = Mathf.FloorToInt(0.0123f * Mathf.Pow(waveNum - 10, 2) + 3);
                    }
                    if (waveNum >= 15)
                    {
                        // FATs start at 1 on wave 15. For example, wave 35 gives
                        // floor(0.0059*400+1) = 3.
                        numOfFATs = Mathf.FloorToInt(0.0059f * Mathf.Pow(waveNum - 15, 2) + 1);
                    }
                    if (waveNum >= 20)
                    {
                        // Worms start at 3 on wave 20. For example, wave 30 gives
                        // floor(0.0125*100+3) = floor(4.25) = 4.
                        numOfWorms = Mathf.FloorToInt(0.0125f * Mathf.Pow(waveNum - 20, 2) + 3);
                    }
                }
                else
                {
                    numOfTrojans = debugTrojans;
                    numOfGhosts = debugGhosts;
                    numOfFATs = debugFAT;
                    numOfWorms = debugWorms;
                }
            }
            else
            {
                if (waveNum >= 1 && waveNum < 21)
                {
                    numOfTrojans = Mathf.FloorToInt(Mathf.Sqrt(2.2f * (waveNum - 1)) + 10);
                }
                else if (waveNum >= 21)
                {
                    numOfTrojans = Mathf.FloorToInt(0.013f * Mathf.Pow(waveNum - 1, 2) + 13);
                }
                if (waveNum >= 10)
                {
                    numOfGhosts = Mathf.FloorToInt(0.0123f * Mathf.Pow(waveNum - 10, 2) + 3);
                }
                if (waveNum >= 15)
                {
                    numOfFATs = Mathf.FloorToInt(0.0059f * Mathf.Pow(waveNum - 15, 2) + 1);
                }
                if (waveNum >= 20)
                {
                    numOfWorms = Mathf.FloorToInt(0.0125f * Mathf.Pow(waveNum - 20, 2) + 3);
                }
            }
        }

        numOfSpawnedEnemies = 0;
        // This sum is what Update compares numOfSpawnedEnemies against to decide that spawning has
        // finished.
        numOfEnemies = numOfTrojans + numOfGhosts + numOfFATs + numOfWorms;
        doneSpawning = false;
        main.waveStatus = MainHandler.WaveStatus.Active;
        main.uiHandler.enemiesCount = numOfEnemies;
    }

    public void SpawnEnemy(GameObject obj)
    {
        GameObject enemy = Instantiate(obj, new Vector3(main.enemySpawn.x, 0.5f, main.enemySpawn.y), Quaternion.identity);
        EnemyController ec = enemy.GetComponent<EnemyController>();
        // The enemy is kept inactive while its parent, ID and target are assigned, and is enabled
        // only at the end.
        enemy.SetActive(false);

        enemy.transform.parent = GameObject.Find("EnemyHandlerInstance").transform;

        enemyList.Add(enemy);

        ec.SetID(IDCount);
        ec.target = main.mapHandler.DetermineTarget();

        numOfEnemiesOnField++;
        numOfSpawnedEnemies++;
        IDCount++;

        // For worm types 1 and 2, the on-screen enemy count is raised by one more than the planned
        // wave total.
        if (ec.wormType == 1 || ec.wormType == 2)
        {
            main.uiHandler.enemiesCount += 1;
        }

        enemy.SetActive(true);
    }

    public void SpawnEnemy(GameObject obj, Vector3 pos)
    {
        GameObject enemy = Instantiate(obj, new Vector3(pos.x, 0.5f, pos.z), Quaternion.identity);
        EnemyController ec = enemy.GetComponent<EnemyController>();
        enemy.SetActive(false);

        enemy.transform.parent = GameObject.Find("EnemyHandlerInstance").transform;

        enemyList.Add(enemy);

        ec.SetID(IDCount);
        ec.target = main.mapHandler.DetermineTarget();

        numOfEnemiesOnField++;
        // Unlike the other overload, this one does not raise numOfSpawnedEnemies. Enemies placed
        // this way keep the wave open while alive but do not count toward the planned spawn total.
        IDCount++;

        if (ec.wormType == 1 || ec.wormType == 2)
        {
            main.uiHandler.enemiesCount += 1;
        }

        enemy.SetActive(true);
    }
}
