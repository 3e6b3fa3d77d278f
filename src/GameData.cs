/*
 * A serializable snapshot of the game, built from MainHandler in one constructor call. Scalar
 * state is copied directly. Scene objects are flattened into numbers: player cubes into an int
 * grid, tower slots into type codes, and each tower, drive and shield generator into a float array
 * with a fixed layout. mapArray is assigned by reference, so it is the live map array itself.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameData
{
    public int[,] mapArray;
    public int[,] playerCubeArray;

    public int[] playerTowers;

    public List<float[]> towerList;
    public List<float[]> driveList;
    public List<float[]> shieldGenList;

    public int towerIDCount;
    public int driveIDCount;
    public int shieldGenCount;

    public int mapWidth;
    public int mapHeight;

    public int money;
    public int wave;

    public int usedCapacity;
    public int maxCapacity;
    public int numOfDrives;

    public float[] coreSpawnPoint;
    public float[] enemySpawnPoint;

    public float gameVersion;
    public float buildVersion;

    public int coreHP;
    public int coreLvl;
    public int corePassiveHeal;

    public GameData(MainHandler main)
    {
        gameVersion = PlayerPrefs.GetFloat("gameVersion");
        buildVersion = PlayerPrefs.GetFloat("buildVersion");

        mapArray = main.mapHandler.mapArray;

        towerIDCount = main.mapHandler.towerID;
        driveIDCount = main.mapHandler.driveID;
        shieldGenCount = main.mapHandler.shieldGenCount;

        mapWidth = main.mapHandler.mapWidth;
        mapHeight = main.mapHandler.mapHeight;

        playerCubeArray = new int[mapWidth, mapHeight];
        playerTowers = new int[6];
        towerList = new List<float[]>();
        driveList = new List<float[]>();
        shieldGenList = new List<float[]>();

        money = main.money;
        wave = main.wave;

        usedCapacity = main.usedCapacity;
        maxCapacity = main.maxCapacity;
        numOfDrives = main.numOfDrives;

        coreHP = main.coreHandler.hp;
        coreLvl = main.coreHandler.lvl;
        corePassiveHeal = main.coreHandler.passiveHeal;

        // Only the x and y components of each spawn point are kept.
        coreSpawnPoint = new float[2];
        coreSpawnPoint[0] = main.coreSpawn.x;
        coreSpawnPoint[1] = main.coreSpawn.y;

        enemySpawnPoint = new float[2];
        enemySpawnPoint[0] = main.enemySpawn.x;
        enemySpawnPoint[1] = main.enemySpawn.y;


        //Saving PlayerCube Array
        for (int i = 0; i < mapWidth; i++)
        {
            for (int j = 0; j < mapHeight; j++)
            {
                if (main.mapHandler.playerCubeArray[i, j] != null)
                {
                    // Stores the cube type's GetHashCode, which is its underlying value for an
                    // int-based enum. Empty cells hold 0.
                    playerCubeArray[i, j] = main.mapHandler.playerCubeArray[i, j].GetComponent<PlayerCubeController>().cubeType.GetHashCode();
                }
                else
                {
                    playerCubeArray[i, j] = 0;
                }
            }
        }

        //Saving Towers in Slots
        for (int i = 0; i < main.playerTowers.Length; i++)
        {
            if (main.playerTowers[i] != null)
            {
                if (main.playerTowers[i].GetComponent<TowerHandler>().type == MainHandler.Tower.Cannon)
                {
                    playerTowers[i] = 1;
                }
                else if (main.playerTowers[i].GetComponent<TowerHandler>().type == MainHandler.Tower.Railgun)
                {
                    playerTowers[i] = 2;
                }
                else if (main.playerTowers[i].GetComponent<TowerHandler>().type == MainHandler.Tower.Laser)
                {
                    playerTowers[i] = 3;
                }
                else if (main.playerTowers[i].GetComponent<TowerHandler>().type == MainHandler.Tower.Sonic)
                {
                    playerTowers[i] = 4;
                }
            }
            else
            {
                playerTowers[i] = 0;
            }
        }

        foreach (GameObject tower in main.mapHandler.towerList)
        {
            TowerHandler towerHandler = tower.GetComponent<TowerHandler>();
            // Layout: [0] type code 1 to 4, [1] augamentType, [2] and [3] the cell, [4] to [7]
            // range, fire rate, damage and targeting, [8] to [14] id, level, exp, maxExp, skill
            // points, money spent and wave built, [15] and [16] slow percent and spread, [17] the
            // count n of attribute counters, then n counter values from index 18. For example, 3
            // counters give a 21-element array.
            float[] towerArr = new float[18 + towerHandler.attributeCounter.Length];
            if (towerHandler.type == MainHandler.Tower.Cannon)
            {
                towerArr[0] = 1.0f;
            }
            else if (towerHandler.type == MainHandler.Tower.Railgun)
            {
                towerArr[0] = 2.0f;
            }
            else if (towerHandler.type == MainHandler.Tower.Laser)
            {
                towerArr[0] = 3.0f;
            }
            else if (towerHandler.type == MainHandler.Tower.Sonic)
            {
                towerArr[0] = 4.0f;
            }
            towerArr[1] = towerHandler.augamentType;
            towerArr[2] = towerHandler.GetX();
            towerArr[3] = towerHandler.GetY();
            towerArr[4] = towerHandler.range;
            towerArr[5] = towerHandler.fireRate;
            towerArr[6] = towerHandler.damage;
            towerArr[7] = towerHandler.targeting;
            towerArr[8] = towerHandler.id;
            towerArr[9] = towerHandler.level;
            towerArr[10] = towerHandler.exp;
            towerArr[11] = towerHandler.maxExp;
            towerArr[12] = towerHandler.skillPoints;
            towerArr[13] = towerHandler.totalMoneySpent;
            towerArr[14] = towerHandler.waveBuiltOn;

            towerArr[15] = towerHandler.slowPct;
            towerArr[16] = towerHandler.slowSpread;

            towerArr[17] = towerHandler.attributeCounter.Length;

            for (int i = 18; i < 18 + towerHandler.attributeCounter.Length; i++)
            {
                towerArr[i] = towerHandler.attributeCounter[i - 18];
            }

            towerList.Add(towerArr);
        }
        foreach (GameObject drive in main.mapHandler.driveList)
        {
            DriveHandler driveHandler = drive.GetComponent<DriveHandler>();
            // Layout: [0] 1 for Hard or 2 for SolidState, [1] and [2] the cell, [3] id, [4] hp.
            float[] driveArr = new float[5];
            if (driveHandler.driveType == MainHandler.Drive.Hard)
            {
                driveArr[0] = 1.0f;
            }
            else if (driveHandler.driveType == MainHandler.Drive.SolidState)
            {
                driveArr[0] = 2.0f;
            }

            driveArr[1] = driveHandler.GetX();
            driveArr[2] = driveHandler.GetY();
            driveArr[3] = driveHandler.id;
            driveArr[4] = driveHandler.hp;

            driveList.Add(driveArr);
        }
        foreach (GameObject shieldGen in main.mapHandler.shieldGenList)
        {
            ShieldGenHandler shieldGenHandler = shieldGen.GetComponent<ShieldGenHandler>();
            // Layout: [0] and [1] the cell, [2] id, [3] hp, [4] wave built, [5] cost.
            float[] shieldGenArr = new float[6];

            shieldGenArr[0] = shieldGenHandler.GetX();
            shieldGenArr[1] = shieldGenHandler.GetY();
            shieldGenArr[2] = shieldGenHandler.id;
            shieldGenArr[3] = shieldGenHandler.hp;
            shieldGenArr[4] = shieldGenHandler.waveBuiltOn;
            shieldGenArr[5] = shieldGenHandler.cost;

            shieldGenList.Add(shieldGenArr);
        }
    }
}
