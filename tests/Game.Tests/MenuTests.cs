/*
 * Checks the main menu's buttons against save slot 1, which is the file save1.dat in the test's
 * save folder. In these asserts scene 0 is the menu, and scene 1 is reached by a new or loaded
 * game.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    private string SaveFile => Path.Combine(saveDir, "save1.dat");

    // A save of wave 3 with $555, then back at the main menu.
    private void MakeSave()
    {
        NewGame();
        Main.wave = 3;
        Main.money = 555;
        SaveSystem.SaveGame(1, Main);
        // Start with no folder goes back to the main menu, and the save written just before is
        // still found afterwards.
        GameHost.Start();
    }

    [Fact]
    public void PlayWithNoSaveStartsAFreshGame()
    {
        Assert.Equal("Version: Beta v0.3.2", TextOf("VersionText"));
        NewGame();
        Assert.Equal(1, EngineHost.activeScene);
        Assert.Equal(0, Main.wave);
    }

    [Fact]
    public void PlayOverASaveAsksAndYesDeletesItAndStartsFresh()
    {
        MakeSave();
        // With a save present, Play first asks for confirmation and stays on scene 0.
        Run("tap PlayGame");
        Assert.Equal(0, EngineHost.activeScene);
        Assert.True(Shown("YesButton"));

        Run("tap YesButton", "wait 0.1");
        Assert.False(File.Exists(SaveFile));
        Assert.Equal(1, EngineHost.activeScene);
        Assert.Equal(0, Main.wave);
        Assert.Equal(1000, Main.money);
    }

    [Fact]
    public void NoClosesThePopupAndKeepsTheSave()
    {
        MakeSave();
        Run("tap PlayGame", "screen");
        string screen = Run("tap NoButton", "screen");
        Assert.False(Shown("NoButton"));
        Assert.Contains("sounds: uiBack", screen);
        Assert.Equal(0, EngineHost.activeScene);
        Assert.True(File.Exists(SaveFile));
    }

    [Fact]
    public void LoadResumesTheSave()
    {
        MakeSave();
        Run("tap LoadGame", "wait 0.1");
        Assert.Equal(1, EngineHost.activeScene);
        Assert.Equal(3, Main.wave);
        Assert.Equal("$555", TextOf("MoneyCounter"));
    }

    [Fact]
    public void LoadWithNoSaveIsRefused()
    {
        // With no save, the menu plays a refusal sound and stays on scene 0.
        string screen = Run("tap LoadGame", "wait 0.1", "screen");
        Assert.Equal(0, EngineHost.activeScene);
        Assert.Contains("sounds: uiCantSelect", screen);
    }

    [Fact]
    public void DeleteSaveRemovesTheSave()
    {
        MakeSave();
        Run("tap DeleteSave");
        Assert.False(File.Exists(SaveFile));
        Run("tap PlayGame", "wait 0.1");
        Assert.Equal(1, EngineHost.activeScene);
    }
}
