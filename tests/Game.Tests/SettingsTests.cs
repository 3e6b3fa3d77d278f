/*
 * Drives the game with scripted commands to check the settings panel. Opening and closing it
 * switches Main.mode between Settings and Game. The three mute toggles write 0 to their
 * PlayerPrefs keys, and those values are read back after a restart with the same save folder.
 * Muting keeps UI, in-game and music sounds off. The text that Run returns after "screen" is
 * searched for element texts and sound names.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    /// <summary>
    /// Reads the live Toggle state of a named scene object, so a test can see whether saved prefs
    /// reached the UI.
    /// </summary>
    private bool IsOn(string toggle)
    {
        return GameHost.FindObject(toggle).GetComponent<Toggle>().isOn;
    }

    [Fact]
    public void SettingsOpenCloseAndKeepTheMuteTogglesInPlayerPrefsOverARestart()
    {
        NewGame();
        Assert.DoesNotContain("SettingsTitle", Run("screen"));
        Assert.Contains("SettingsTitle: Settings", Run("tap SettingsButton", "screen"));
        Assert.Equal(MainHandler.Mode.Settings, Main.mode);

        string closed = Run("tap MuteMusic", "tap MuteInGame", "tap MuteUI", "tap CloseButton", "screen");
        Assert.DoesNotContain("SettingsTitle", closed);
        Assert.Equal(MainHandler.Mode.Game, Main.mode);
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.Equal(0, PlayerPrefs.GetInt("ingamesound"));
        Assert.Equal(0, PlayerPrefs.GetInt("uisound"));

        // Quit and start again with the same save folder: the game reads them back.
        Run("quit");
        GameHost.Start(saveDir);
        NewGame();
        // After the restart all three toggles must be on; unmuting only UI must then write 1 for
        // uisound and leave music at 0.
        Assert.True(IsOn("MuteMusic") && IsOn("MuteInGame") && IsOn("MuteUI"));
        Run("tap SettingsButton", "tap MuteUI", "tap CloseButton");
        Assert.Equal(1, PlayerPrefs.GetInt("uisound"));
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
    }

    [Fact]
    public void MutedUiAndGameSoundsAreNotPlayed()
    {
        NewGame();
        Run("tap BuildModeToggle", "tap CubeBox", "tap CubeBuild", "click 4 4", "tap CubeBuildBack", "tap CubeBuildBack", "tap BuildModeToggle", "drag Tower1 4 4");
        Run("tap SettingsButton", "tap MuteInGame", "tap MuteUI", "tap CloseButton", "screen");

        // Money above 890 shows the game went on while muted, yet no sound name may appear in the
        // screen text.
        string muted = Run("tap StartButton", "wait 8", "screen");
        Assert.True(Main.money > 890);
        Assert.DoesNotContain("startWave", muted);
        Assert.DoesNotContain("cannonShot", muted);

        string unmuted = Run("tap SettingsButton", "tap MuteInGame", "tap MuteUI", "tap CloseButton", "wait 4", "screen");
        Assert.Contains("uiConfirm", unmuted);
        Assert.Contains("cannonShot", unmuted);
    }

    [Fact]
    public void MusicStopsWhenMutedAndMovesOnToADifferentSong()
    {
        NewGame();
        AudioSource music = Main.musicPlayer;
        AudioClip first = music.clip;
        Assert.True(music.isPlaying);
        Assert.Contains(first.name, Run("screen"));

        // Waiting the clip length rounded down plus one second, for example 95.4 s giving wait 96,
        // lets the first song end so another one is chosen.
        Run("wait " + ((int)first.length + 1));
        AudioClip second = music.clip;
        Assert.True(music.isPlaying);
        Assert.NotEqual(first, second);

        Run("tap SettingsButton", "tap MuteMusic", "wait 0.1", "screen");
        Assert.False(music.isPlaying);
        Assert.DoesNotContain("song", Run("wait 2", "screen"));

        // Unmuting must start a clip other than the one that was stopped, not resume it.
        Run("tap MuteMusic", "wait 0.1");
        Assert.True(music.isPlaying);
        Assert.NotEqual(second, music.clip);
    }
}
