/*
 * Covers camera control, debug overlays, the FPS counter, NavMesh building and HUD panels. Swipes
 * pan and pinches zoom the main camera within fixed limits. Keys and scroll move it only once
 * camDebug is set. A press held on a HUD element, or cube build mode, blocks panning. The NavMesh
 * test counts build sources, then walls off column 4 and steps frames to see enemies path around
 * the wall.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using Xunit;

public class ViewTests : GameTest
{
    private Transform Cam => Camera.main.transform;

    [Fact]
    public void CameraPansPinchZoomsAndTakesKeysInCamDebugWithinBounds()
    {
        NewGame();
        // A swipe of half the screen width pans 3.75 units; the two huge swipes then run into the
        // limits and leave (0, 20, 8).
        Run("swipe 960 540 480 540");
        Assert.Equal(3.75f, Cam.position.x, 3);
        Run("swipe 960 540 960 -5000", "swipe 0 540 1920 540");
        Assert.Equal(new Vector3(0f, 20f, 8f), Cam.position);

        // Pinches set the field of view, which is kept between 14 and 54.
        Run("pinch 100 200");
        Assert.Equal(35f, Camera.main.fieldOfView, 3);
        Run("pinch 100 2000");
        Assert.Equal(14f, Camera.main.fieldOfView, 3);
        Run("pinch 2000 0");
        Assert.Equal(54f, Camera.main.fieldOfView, 3);

        // Without camDebug, keys and scroll are ignored. With it, 0.2 s of d moves x by 3 and a
        // 0.1 scroll lowers y by 2.5. The longer inputs stop at x 0, z 0 and y 25.
        Run("key d 0.2", "scroll 0.1");
        Assert.Equal(new Vector3(0f, 20f, 8f), Cam.position);
        Run("set MainHandlerInstance MainHandler camDebug true", "key d 0.2", "scroll 0.1");
        Assert.Equal(new Vector3(3f, 17.5f, 8f), Cam.position);
        Run("key a 2", "key s 2", "scroll -1");
        Assert.Equal(new Vector3(0f, 25f, 0f), Cam.position);
    }

    [Fact]
    public void DebugModeHoldsMoneyShowsDebugTextsAndFastForwards()
    {
        NewGame();
        Assert.False(Shown("DebugText") || Shown("FastForwardButton") || Shown("UIStatusText"));

        Run("set MainHandlerInstance MainHandler debug true", "wait 0.1");
        // In debug mode money is overwritten, so even 5 shows as $99999.
        Main.money = 5;
        Run("wait 0.1");
        Assert.Equal("$99999", TextOf("MoneyCounter"));
        Assert.Equal("Wave: Debug", TextOf("WaveCounter"));
        Assert.Equal("Debug Mode", TextOf("DebugText"));
        Assert.Equal("UIStatus: None", TextOf("UIStatusText"));
        Assert.Equal("1X", TextOf("FastForwardButton/Text"));

        Run("tap FastForwardButton", "wait 0.1");
        Assert.Equal("2X", TextOf("FastForwardButton/Text"));
        Assert.Equal(2f, Time.timeScale);
        Run("tap FastForwardButton", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData(false, 1, 5)]
    [InlineData(true, 20, 24)]
    public void DebugWaveSpawnsTheSetOrSimulatedEnemyCounts(bool simulate, int wave, int enemies)
    {
        NewGame();
        Run("set MainHandlerInstance MainHandler debug true", "set UIHandlerInstance WaveHandler simulateWave " + simulate);
        Run("tap StartButton", "wait 0.1");
        Assert.Equal(wave, Main.wave);
        Assert.Equal("Enemies Left: " + enemies, TextOf("EnemyCounter"));
    }

    [Fact]
    public void FpsCounterShowsFramesPerSecondAlsoAtDoubleSpeed()
    {
        NewGame();
        Run("wait 1");
        Assert.Equal("FPS: 60", TextOf("FPSText"));
        // The counter must still read 60 at time scale 2.
        Run("set MainHandlerInstance MainHandler timeScale 2", "wait 2");
        Assert.Equal("FPS: 60", TextOf("FPSText"));
    }

    [Fact]
    public void NavMeshIsBuiltFromTaggedMeshesRebuiltInCubeBuildModeAndEnemiesGoRoundAWall()
    {
        NewGame();
        NavMeshData data = Map.navMeshData;
        // The NavMesh starts with 108 tagged sources, and idling must not rebuild it. A cube at
        // (4, 4) must rebuild it and add a source whose translation (m03, m13, m23) is (4, 1, 4).
        // Undo takes that source out again.
        Assert.Equal(108, data.sources.Count);
        int builds = data.builds;
        Run("wait 0.5");
        Assert.Equal(builds, data.builds);

        Run("tap BuildModeToggle", "tap CubeBox", "tap CubeBuild", "click 4 4");
        Assert.True(data.builds > builds);
        Assert.Equal(109, data.sources.Count);
        Assert.Contains(data.sources, s => s.transform.m03 == 4f && s.transform.m13 == 1f && s.transform.m23 == 4f);
        Run("tap CubeBuildUndo", "wait 0.1");
        Assert.Equal(108, data.sources.Count);

        // A wall on x = 4, rows 0 to 6: the way lies through rows 7 and 8.
        Run("tap DragBuild", "mousedrag 4 0 4 6", "tap CubeBuildBack", "tap CubeBuildBack", "tap BuildModeToggle", "tap StartButton");
        bool roundTheWall = false;
        // Over 600 frames no enemy may enter the wall's band, within 0.45 of x 4 and below z 6.45.
        // At least one enemy must cross x 4 beyond z 6.5.
        for (int frame = 0; frame < 600; frame++)
        {
            EngineHost.Frame();
            foreach (GameObject enemy in Main.waveHandler.enemyList)
            {
                Vector3 p = enemy.transform.position;
                Assert.False(System.Math.Abs(p.x - 4f) < 0.45f && p.z < 6.45f);
                roundTheWall |= System.Math.Abs(p.x - 4f) < 0.5f && p.z > 6.5f;
            }
        }
        Assert.True(roundTheWall);
    }

    [Theory]
    [InlineData("MoneyBoxUI")]
    [InlineData("SettingsButton")]
    public void PressOnTheHudKeepsTheCameraStill(string name)
    {
        NewGame();
        GameObject hud = GameHost.FindObject(name);
        // A finger held on the box while it moves: the host has no command for both at once.
        PointerEventData data = new PointerEventData(EventSystem.current);
        hud.GetComponent<IPointerDownHandler>().OnPointerDown(data);
        Run("swipe 960 540 480 540");
        // While the press lasts, the swipe must not move the camera; after release the same swipe
        // pans the usual 3.75.
        Assert.Equal(0f, Cam.position.x);

        hud.GetComponent<IPointerUpHandler>().OnPointerUp(data);
        Run("swipe 960 540 480 540");
        Assert.Equal(3.75f, Cam.position.x, 3);
    }

    [Fact]
    public void SwipeInCubeBuildModeKeepsTheCameraStill()
    {
        NewGame();
        Run("tap BuildModeToggle", "tap CubeBox", "tap CubeBuild", "swipe 960 540 480 540");
        Assert.Equal(0f, Cam.position.x);
    }

    [Fact]
    public void HelpButtonOpensAndClosesTheHelpPanel()
    {
        NewGame();
        Assert.False(Shown("HelpRect"));
        Run("tap HelpButton");
        Assert.StartsWith("Build cubes", TextOf("HelpRect/HelpText"));
        Run("tap HelpButton");
        Assert.False(Shown("HelpRect"));
    }

    [Fact]
    public void EnemyHealthBarShowsOnceHitAndKeepsItsRotation()
    {
        NewGame();
        Run("tap BuildModeToggle", "tap CubeBox", "tap CubeBuild", "click 4 4", "tap CubeBuildBack", "tap CubeBuildBack", "tap BuildModeToggle", "drag Tower3 4 4");
        Run("tap StartButton", "wait 2");
        EnemyController enemy = GameHost.FindComponent<EnemyController>();
        GameObject bar = enemy.healthObj;
        Assert.False(bar.activeSelf);

        // The enemy is turned 90 degrees before it is hit, so a bar still facing +z shows the bar
        // keeps its own rotation.
        enemy.transform.Rotate(new Vector3(0f, 90f, 0f));
        // Polls in 0.1 s steps, up to 100, until the first hit drops hp below the full 15; the bar
        // must then fill to hp / 15.
        for (int i = 0; i < 100 && enemy.hp == 15f; i++)
        {
            Run("wait 0.1");
        }
        Assert.True(enemy.hp < 15f && enemy.hp > 0f);
        Assert.True(bar.activeSelf);
        Assert.Equal(enemy.hp / 15f, enemy.healthBar.fillAmount, 3);
        Assert.Equal(1f, bar.transform.forward.z, 3);
    }
}
