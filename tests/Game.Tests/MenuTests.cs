using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void PlayWithNoSaveStartsAFreshGame()
    {
        Assert.Equal("Version: Beta v0.3.2", TextOf("VersionText"));
        NewGame();
        Assert.Equal(1, EngineHost.activeScene);
        Assert.Equal(0, Main.wave);
    }
}
