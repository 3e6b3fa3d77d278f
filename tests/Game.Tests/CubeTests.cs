/*
 * Exercises the cube-build menu. Cubes picked by click or drag are first only marked in
 * usedMapArray and priced on the CubeBuildBack label. Tapping that button charges them and sets
 * them into mapArray. With nothing pending, the label reads "Back" and the tap returns to build
 * mode. Undo, refusals and selling are checked through the label text and the money.
 */
using Xunit;

public class CubeTests : GameTest
{
    // A new game, in cube-build mode with one option (CubeBuild, CubeSell, CubeUpgrade) chosen.
    private void CubeMode(string option)
    {
        NewGame();
        Run("tap BuildModeToggle", "tap CubeBox", "tap " + option);
    }

    private string Label => TextOf("CubeBuildBack/Text");

    [Fact]
    public void CubesBuiltByTapAndDragAreChargedOnConfirm()
    {
        CubeMode("CubeBuild");
        Run("click 4 4");
        Assert.Equal("Build $10", Label);
        // The click costs $10 and the drag covers the five cells (2, 2) to (2, 6), so 10 + 50 =
        // 60. These cells stay pending in usedMapArray until confirmed.
        Run("tap DragBuild", "mousedrag 2 2 2 6");
        Assert.Equal("Build $60", Label);
        Assert.Equal(1, Map.usedMapArray[2, 6]);
        Assert.Equal(0, Map.mapArray[2, 6]);

        Run("tap CubeBuildBack");
        // 1000 − 60 = 940.
        Assert.Equal(940, Main.money);
        Assert.Equal(1, Map.mapArray[4, 4]);
        Assert.Equal(1, Map.mapArray[2, 6]);
        Assert.Equal(0, Map.usedMapArray[2, 6]);
        Assert.True(Map.GetPlayerCube(2, 6).GetComponent<PlayerCubeController>().isSet);
        Assert.Equal("Back", Label);

        Run("tap CubeBuildBack");
        Assert.Equal(MainHandler.Mode.Build, Main.mode);
    }

    [Fact]
    public void UndoDropsTheLastBatchAndUndoAllTheRest()
    {
        CubeMode("CubeBuild");
        // The click and the drag are two batches; Undo drops the drag's three cells and keeps the
        // click's cell.
        Run("click 4 4", "tap DragBuild", "mousedrag 2 2 2 4", "tap CubeBuildUndo");
        Assert.Equal("Build $10", Label);
        Assert.Equal(0, Map.usedMapArray[2, 3]);
        Assert.Equal(1, Map.usedMapArray[4, 4]);

        Run("mousedrag 6 6 6 7", "tap CubeBuildUndoAll");
        Assert.Equal("Back", Label);
        Assert.Empty(Map.cubeBuildList);
        Assert.Equal(0, Map.usedMapArray[4, 4]);
        Assert.Equal(0, Map.usedMapArray[6, 7]);
        Run("tap CubeBuildBack");
        // With everything undone, confirming charges nothing and places no cube.
        Assert.Equal(1000, Main.money);
        Assert.Null(Map.GetPlayerCube(4, 4));
    }

    [Fact]
    public void BuildIsRefusedWhenShortOfMoneyOrWhenTheWayIsSealed()
    {
        CubeMode("CubeBuild");
        // 5 is short of the $10 a cube costs, so confirming buys nothing.
        Main.money = 5;
        Run("click 4 4", "tap CubeBuildBack");
        Assert.Equal(5, Main.money);
        Assert.Equal(0, Map.mapArray[4, 4]);

        Main.money = 1000;
        // The drag fills column 1 from row 0 to row 8, which the build refuses; nothing is charged
        // and no cell of the column becomes a cube.
        Run("tap CubeBuildUndoAll", "tap DragBuild", "mousedrag 1 0 1 8");
        Assert.Equal("Can Not Build!", Label);
        Run("tap CubeBuildBack");
        Assert.Equal(1000, Main.money);
        Assert.Equal(0, Map.mapArray[1, 4]);
        Assert.Single(Map.cubeBuildList);
    }

    [Fact]
    public void CubesSellByTapAndDragForFullInTheirWaveAnd60PercentLater()
    {
        CubeMode("CubeBuild");
        Run("tap DragBuild", "mousedrag 2 2 2 6", "tap CubeBuildBack");
        Main.wave = 1;
        // The column was built in wave 0 and (6, 6) in wave 1. In wave 1, (6, 6) sells for its
        // full $10 and each column cube for 60% of 10, which is $6: 10 + 6 = 16. The drag over (2,
        // 3) and (2, 4) raises that to 28, and Undo takes it back to 16.
        Run("tap CubeBuild", "click 6 6", "tap CubeBuildBack", "tap CubeSell", "click 6 6");
        Assert.Equal("Sell $10", Label);
        Run("click 2 2");
        Assert.Equal("Sell $16", Label);
        Run("tap DragAndSelect", "mousedrag 2 3 2 4");
        Assert.Equal("Sell $28", Label);
        Run("tap CubeBuildUndo");
        Assert.Equal("Sell $16", Label);
        Assert.True(Map.sellCubeArray[2, 4].activeSelf);

        Run("tap CubeBuildBack");
        // 1000 − 50 − 10 + 16 = 956. The sale of (2, 3) was undone, so it stays a cube.
        Assert.Equal(956, Main.money);
        Assert.Equal(0, Map.mapArray[6, 6]);
        Assert.Equal(0, Map.mapArray[2, 2]);
        Assert.Null(Map.GetPlayerCube(2, 2));
        Assert.Equal(1, Map.mapArray[2, 3]);
        Assert.True(Map.GetPlayerCube(2, 3).activeSelf);
    }

    [Fact]
    public void UpgradeOptionShowsItsToolsAndBackLeavesIt()
    {
        CubeMode("CubeUpgrade");
        string screen = Run("screen");
        Assert.Equal(MainHandler.CubeBuildMode.Upgrade, Main.cubeBuildMode);
        Assert.Contains("DragAndSelect/Text: Drag", screen);
        Assert.Contains("CubeBuildUndo/Text: Undo", screen);

        screen = Run("tap CubeBuildBack", "screen");
        Assert.Equal(MainHandler.CubeBuildMode.None, Main.cubeBuildMode);
        Assert.Contains("CubeUpgrade/Text: Upgrade", screen);
    }
}
