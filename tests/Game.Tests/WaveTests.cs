/*
 * Plays waves with towers on wood cubes and checks spawning, rewards, saving and how each enemy
 * and tower kind behaves. Helpers put a tower on a tile, step the game in 0.02 s waits until a
 * condition holds, and filter the wave's live enemy list by type. Tests set the wave number, hit
 * points or money directly on the handlers before they start a wave.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WaveTests : GameTest
{
    private TowerHandler PlaceTower(string slot, int x, int y)
    {
        // The cube goes down first, so the tower slot is dragged onto it.
        Map.InstantiatePlayerCube(Main.woodCubePrefab, x, y);
        Run("drag " + slot + " " + x + " " + y);
        return Map.GetTower(x, y).GetComponent<TowerHandler>();
    }

    private void WaitUntil(Func<bool> done)
    {
        // At most 1000 steps, which is 20 s of game time; it returns even if the condition never
        // holds, so callers assert afterwards.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Run("wait 0.02");
        }
    }

    private EnemyController[] Enemies(MainHandler.EnemyType type)
    {
        return Main.waveHandler.enemyList.Select(e => e.GetComponent<EnemyController>()).Where(e => e.enemyType == type).ToArray();
    }

    [Theory]
    [InlineData("Tower1", "cannonShot", 60)]
    [InlineData("Tower2", "railgunShot", 120)]
    public void AWaveShowsItsBannerAndTheTowerShootsItDownThenItSaves(string slot, string shot, int killExp)
    {
        NewGame();
        TowerHandler tower = PlaceTower(slot, 4, 5);
        int money = Main.money;
        string screen = Run("tap StartButton", "screen");

        Assert.Contains("WaveText: Wave 1", screen);
        Assert.Contains("EnemyCounter: Enemies Left: 10", screen);
        Assert.Contains("startWave", screen);
        // No save exists while wave 1 runs; one exists once the ten enemies are down and the
        // status is back to Waiting.
        Assert.False(SaveSystem.CheckSaveFile(1));

        screen = Run("wait 16", "screen");
        Assert.Equal(MainHandler.WaveStatus.Waiting, Main.waveStatus);
        Assert.Contains(shot + " x10", screen);
        // Ten kills at 5 each add 50; the tower's EXP may exceed the row's value by up to 3.
        Assert.Equal(money + 10 * 5, Main.money);
        Assert.InRange(tower.exp, killExp, killExp + 3);
        Assert.Equal(100, Main.coreHandler.hp);
        Assert.True(SaveSystem.CheckSaveFile(1));
    }

    [Theory]
    [InlineData(19, 16, 4, 1, 3)]
    [InlineData(20, 18, 4, 1, 3)]
    public void EachWaveSpawnsItsCountOfEveryKind(int lastWave, int trojans, int ghosts, int fats, int worms)
    {
        NewGame();
        Main.wave = lastWave;
        // Core hp is raised so the game survives the 20 s wait; the counter must show the sum of
        // the four counts, for example 16 + 4 + 1 + 3 = 24.
        Main.coreHandler.hp = 100000;
        Run("tap StartButton");
        Assert.Equal("Enemies Left: " + (trojans + ghosts + fats + worms), TextOf("EnemyCounter"));

        Run("wait 20");
        Assert.Equal(trojans, Enemies(MainHandler.EnemyType.Trojan).Length);
        Assert.Equal(ghosts, Enemies(MainHandler.EnemyType.Ghost).Length);
        Assert.Equal(fats, Enemies(MainHandler.EnemyType.FAT).Length);
        Assert.Equal(worms, Enemies(MainHandler.EnemyType.Worm).Length);
        Assert.All(Enemies(MainHandler.EnemyType.Ghost), g => Assert.True(g.reached && g.targetTag == "Core"));
    }

    [Fact]
    public void EnemiesStopAtTheirShieldGeneratorAndGoOnToTheCoreWhenItFalls()
    {
        NewGame();
        // A shield generator at (5, 4) with 3 hp is where the trojans stop, short of x 4.5.
        ShieldGenHandler shieldGen = Map.InstantiateShieldGen(Main.shieldGenPrefab, 5, 4).GetComponent<ShieldGenHandler>();
        shieldGen.hp = 3;
        int money = Main.money;
        Run("tap StartButton", "wait 7");

        EnemyController first = Enemies(MainHandler.EnemyType.Trojan)[0];
        Assert.Equal("ShieldGen", first.targetTag);
        Assert.True(first._navMeshAgent.isStopped);
        Assert.True(first.transform.position.x < 4.5f);
        Assert.Equal(100, Main.coreHandler.hp);

        Run("wait 4");
        // Once it is destroyed it is gone from the lookup, its map cell is 0, and it pays no
        // money.
        Assert.Null(Map.GetShieldGen(shieldGen.id));
        Assert.Equal(0, Map.mapArray[5, 4]);
        Assert.Equal(money, Main.money);

        Run("wait 10");
        // The same trojan then targets the Core, stops there and wears its hp down into the range
        // 1 to 99, which the core text mirrors.
        Assert.Equal("Core", first.targetTag);
        Assert.True(first._navMeshAgent.isStopped);
        Assert.InRange(Main.coreHandler.hp, 1, 99);
        Assert.Equal("Core HP: " + Main.coreHandler.hp, TextOf("CoreText"));
    }

    [Fact]
    public void TheLaserWarmsUpOnANewTargetBeforeItBurns()
    {
        NewGame();
        TowerHandler laser = PlaceTower("Tower3", 4, 5);
        Run("tap StartButton");
        WaitUntil(() => laser.target != null);
        EnemyController enemy = laser.target.GetComponent<EnemyController>();

        // After 0.55 s on a new target the laser has neither hurt it nor played its sound; 0.2 s
        // later it has done 4 to 14 damage with the beam shown.
        string screen = Run("wait 0.55", "screen");
        Assert.Equal(15, enemy.hp);
        Assert.DoesNotContain("laserSound", screen);

        screen = Run("wait 0.2", "screen");
        Assert.InRange(enemy.hp, 1, 11);
        Assert.True(laser.laserLine.enabled);
        Assert.Contains("laserSound", screen);
    }

    [Fact]
    public void TheSonicSlowsWhatItTargetsAndTurnsToTheNextOneLeavingItsRange()
    {
        NewGame();
        TowerHandler sonic = PlaceTower("Tower4", 4, 5);
        Run("tap StartButton");
        WaitUntil(() => sonic.target != null);
        EnemyController first = sonic.target.GetComponent<EnemyController>();
        Run("wait 1");
        // The target moves at half its movementSpd and takes no damage, while the sonic still
        // earns EXP.
        Assert.Equal(first.movementSpd * 0.5f, first._navMeshAgent.speed, 3);
        Assert.Equal(15, first.hp);
        Assert.True(sonic.exp > 0);

        // Once the first enemy leaves range, its speed returns to normal and the sonic's new
        // target is halved in turn.
        WaitUntil(() => !first.targetedByTower);
        Assert.False(first.targetedByTower);
        Assert.Equal(first.movementSpd, first._navMeshAgent.speed, 3);
        Assert.NotEqual(first.gameObject, sonic.target);
        Assert.Equal(0.5f * first.movementSpd, sonic.target.GetComponent<EnemyController>()._navMeshAgent.speed, 3);
    }

    [Fact]
    public void AKilledWormSplitsIntoTwoThenEachOfThoseIntoThree()
    {
        NewGame();
        Main.wave = 19;
        Run("tap StartButton", "wait 2");
        int money = Main.money;
        // Setting hp to 0 kills the worm; that pays 7 and leaves two type-1 worms.
        Enemies(MainHandler.EnemyType.Worm)[0].hp = 0;
        Run("wait 0.1");
        EnemyController[] worms = Enemies(MainHandler.EnemyType.Worm);
        Assert.Equal(new[] { 1, 1 }, worms.Select(w => w.wormType));
        Assert.Equal(money + 7, Main.money);

        worms[0].hp = 0;
        Run("wait 0.1");
        // A killed type-1 worm splits into three type-2 worms, and the other type-1 worm is still
        // alive.
        Assert.Equal(new[] { 1, 2, 2, 2 }, Enemies(MainHandler.EnemyType.Worm).Select(w => w.wormType));

        foreach (EnemyController worm in Enemies(MainHandler.EnemyType.Worm).Where(w => w.wormType == 2))
        {
            worm.hp = 0;
        }
        Run("wait 0.1");
        // Type-2 worms do not split, so only the untouched type-1 worm remains.
        Assert.Single(Enemies(MainHandler.EnemyType.Worm));
    }

    [Fact]
    public void AutoWaveSavesAndStartsTheNextWaveOnceOneIsCleared()
    {
        NewGame();
        PlaceTower("Tower2", 4, 5);
        // With auto wave on, clearing wave 1 saves it and starts wave 2 within the same 16 s.
        Run("tap AutoWaveToggle", "tap StartButton", "wait 16");
        Assert.Equal(2, Main.wave);
        Assert.Equal(MainHandler.WaveStatus.Active, Main.waveStatus);
        Assert.Equal(1, SaveSystem.LoadGame(1).wave);
        Assert.Equal("Wave 2", TextOf("WaveText"));
    }
}
