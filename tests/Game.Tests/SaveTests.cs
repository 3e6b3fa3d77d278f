/*
 * Plays the first wave to its end, which writes save slot 1. Checks that the in-game Load button
 * and the menu's Load both restore it: the map, money, wave, capacity, core and the tower's stats.
 * Also checks when Load is refused, and that a core falling to zero hp ends the game and deletes
 * the save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    // A cube at (4, 4) with a cannon on it, then wave 1 played to its end.
    private TowerHandler PlayFirstWave()
    {
        // One cube at (4, 4) through the cube menu ($10), then back out of cube and build mode,
        // then a cannon dragged onto it ($100).
        Run("tap BuildModeToggle", "tap CubeBox", "tap CubeBuild", "click 4 4", "tap CubeBuildBack", "tap CubeBuildBack", "tap BuildModeToggle", "drag Tower1 4 4");
        TowerHandler tower = Map.towerList[0].GetComponent<TowerHandler>();
        // As the upgrade menu and a few waves would leave it.
        tower.level = 5;
        tower.damage = 21f;
        tower.attributeCounter = new int[] { 2, 1, 0 };
        // 15 seconds are enough for wave 1 to end and be saved.
        Run("tap StartButton", "wait 15");
        return tower;
    }

    [Fact]
    public void WaveEndSavesAndLoadButtonRestoresTheSave()
    {
        NewGame();
        TowerHandler saved = PlayFirstWave();
        Assert.True(SaveSystem.CheckSaveFile(1));
        // A copy of the saved state, taken before the game is changed, to compare with after the
        // load.
        int[] cells = Map.mapArray.Cast<int>().ToArray();
        int money = Main.money;
        int exp = saved.exp;

        // Changes made after the save: a second cube and tower at (2, 2), core hp 40 and max
        // capacity 30. The load must undo all of them.
        Run("tap BuildModeToggle", "tap CubeBox", "tap CubeBuild", "click 2 2", "tap CubeBuildBack", "tap CubeBuildBack", "tap BuildModeToggle", "drag Tower1 2 2", "screen");
        Main.coreHandler.hp = 40;
        Main.maxCapacity = 30;
        Assert.Equal(2, Map.towerList.Count);

        Assert.Contains("uiConfirm", Run("tap LoadButton", "wait 0.1", "screen"));
        Assert.Equal(cells, Map.mapArray.Cast<int>());
        Assert.Null(Map.playerCubeArray[2, 2]);
        Assert.NotNull(Map.playerCubeArray[4, 4]);
        Assert.Equal(money, Main.money);
        Assert.Equal(1, Main.wave);
        Assert.Equal(1, Main.usedCapacity);
        Assert.Equal(5, Main.maxCapacity);
        Assert.Equal(100, Main.coreHandler.hp);
        Assert.Equal(1, Main.coreHandler.lvl);
        TowerHandler tower = Assert.Single(Map.towerList).GetComponent<TowerHandler>();
        // The loaded tower has the saved level, exp, damage and attribute counts; its
        // totalMoneySpent is the $100 of the cannon's purchase.
        Assert.Equal(new Vector3(4f, 1.5f, 4f), tower.transform.position);
        Assert.Equal(MainHandler.TowerStatus.Loaded, tower.towerStatus);
        Assert.Equal(5, tower.level);
        Assert.Equal(exp, tower.exp);
        Assert.Equal(21f, tower.damage);
        Assert.Equal(100, tower.totalMoneySpent);
        Assert.Equal(new[] { 2, 1, 0 }, tower.attributeCounter);
    }

    [Fact]
    public void LoadButtonIsRefusedWithoutASaveAndDuringAWave()
    {
        NewGame();
        Run("screen");
        Main.money = 500;
        Assert.Contains("sounds: uiCantSelect", Run("tap LoadButton", "screen"));
        Assert.Equal(500, Main.money);

        PlayFirstWave();
        // Wave 2 has been running for a second, so Load is refused even though a save exists.
        Run("tap StartButton", "wait 1", "screen");
        Main.money = 500;
        Assert.Contains("uiCantSelect", Run("tap LoadButton", "screen"));
        Assert.Equal(500, Main.money);
        Assert.Equal(2, Main.wave);
        Assert.Equal(MainHandler.WaveStatus.Active, Main.waveStatus);
    }

    [Fact]
    public void MenuLoadResumesTheSavedGame()
    {
        NewGame();
        PlayFirstWave();
        int money = Main.money;
        // Back to the main menu; the save from wave 1 remains.
        GameHost.Start();

        Run("tap LoadGame", "wait 0.1");
        Assert.Equal(1, EngineHost.activeScene);
        Assert.Equal("Wave: 1", TextOf("WaveCounter"));
        Assert.Equal("$" + money, TextOf("MoneyCounter"));
        Assert.Equal(2, Map.mapArray[4, 4]);
        Assert.Equal(5, Assert.Single(Map.towerList).GetComponent<TowerHandler>().level);
    }

    [Fact]
    public void CoreAtZeroHpDeletesTheSaveAndShowsGameOver()
    {
        NewGame();
        // A save is made first, so its deletion at game over can be seen; with core hp at 1, wave
        // 1 brings the core to zero.
        SaveSystem.SaveGame(1, Main);
        Main.coreHandler.hp = 1;
        Assert.False(Shown("GameOverText"));

        Run("tap StartButton", "wait 15");
        Assert.False(SaveSystem.CheckSaveFile(1));
        Assert.Equal(MainHandler.Mode.GameOver, Main.mode);
        Assert.Equal("Game Over", TextOf("GameOverText"));
        Assert.True(Shown("GOQuitButton"));
        Assert.True(Shown("GORestartButton"));
    }

    [Fact]
    public void GameOverRestartStartsANewGameAndMainMenuLeavesIt()
    {
        NewGame();
        Main.coreHandler.hp = 1;
        // GORestartButton starts a fresh game at wave 0 with full core hp; GOQuitButton returns to
        // scene 0, the menu.
        Run("tap StartButton", "wait 15", "tap GORestartButton", "wait 0.1");
        Assert.Equal(MainHandler.Mode.Game, Main.mode);
        Assert.Equal("Wave: 0", TextOf("WaveCounter"));
        Assert.Equal(100, Main.coreHandler.hp);

        Main.coreHandler.hp = 1;
        Run("tap StartButton", "wait 15", "tap GOQuitButton", "wait 0.1");
        Assert.Equal(0, EngineHost.activeScene);
        Assert.True(Shown("PlayGame"));
    }
}
