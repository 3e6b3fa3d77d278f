/*
 * Drives the build features of a new game through the host and checks the results in the map
 * arrays, the money, the capacity and the HUD texts. Most tests send whole host commands such as
 * "drag Tower1 4 4". Tests that must look at the scene in the middle of a drag call the UI box's
 * handlers themselves instead: begin, drag over a cell, then end, with frames run in between.
 * Cubes are put straight onto the map through MapHandler, so no cube build cost is paid.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BuildTests : GameTest
{
    /// <summary>
    /// Shared by every handler call in a test. It carries no position, so the cell a handler acts
    /// on comes from the host's mouse position, which DragOver sets.
    /// </summary>
    private readonly PointerEventData data = new PointerEventData(EventSystem.current);

    private void Cube(int x, int y)
    {
        Map.InstantiatePlayerCube(Main.woodCubePrefab, x, y);
    }

    // A drag from a UI box held over cell x, y (the host's drag, stopped before its end).
    private void DragOver(IDragHandler box, int x, int y)
    {
        // The mouse x and y serve as the map cell, so (4, 4) aims at cell (4, 4). One frame runs
        // with the new position before OnDrag and another runs after it, so the caller checks the
        // state after the drag was handled.
        EngineHost.mousePosition = new Vector3(x, y, 0f);
        EngineHost.Frame();
        box.OnDrag(data);
        EngineHost.Frame();
    }

    private Color GroundColor(int x, int y)
    {
        foreach (GameObject go in EngineHost.SceneObjects())
        {
            GroundCubeController g = go.GetComponent<GroundCubeController>();
            if (g != null && g.GetX() == x && g.GetY() == y)
            {
                return g.rend.material.color;
            }
        }
        // Black is not one of the highlight colors the tests expect, so a missing ground cube
        // makes the color asserts fail.
        return Color.black;
    }

    private ShieldGenHandler ShieldGen(int x, int y)
    {
        // Find gives null when no generator stands at (x, y), and the next line then throws, which
        // fails the test.
        GameObject gen = Map.shieldGenList.Find(g => g.GetComponent<ShieldGenHandler>().GetX() == x && g.GetComponent<ShieldGenHandler>().GetY() == y);
        return gen.GetComponent<ShieldGenHandler>();
    }

    [Fact]
    public void NewGameShowsMapCoreSpawnHudAndTowerSlots()
    {
        NewGame();
        string screen = Run("screen");
        // Rows 5 to 3 of the screen dump show 'P' at x 0 of row 4 and 'K' at x 9 to 11. The map
        // array codes these as 6 and 4, and the plain ground at (8, 4) as 0.
        Assert.Contains("   5 GGGGGGGGGKKK", screen);
        Assert.Contains("   4 PGGGGGGGGKKK", screen);
        Assert.Contains("   3 GGGGGGGGGKKK", screen);
        Assert.Equal(6, Map.mapArray[0, 4]);
        Assert.Equal(4, Map.mapArray[11, 5]);
        Assert.Equal(0, Map.mapArray[8, 4]);
        Assert.Equal("$1000", TextOf("MoneyCounter"));
        Assert.Equal("Wave: 0", TextOf("WaveCounter"));
        Assert.Equal("Capacity: 0/5", TextOf("CapacityText"));
        Assert.Equal("Core HP: 100", TextOf("CoreText"));
        // Each entry is a slot's label and its cost; slots 5 and 6 have no object at the start.
        string[] slots = { "Cannon 100", "Railgun 150", "Laser 120", "Sonic 120" };
        for (int i = 0; i < slots.Length; i++)
        {
            string[] slot = slots[i].Split(' ');
            Assert.Equal(slot[0], TextOf("Tower" + (i + 1) + "/Text"));
            Assert.Equal("Cost: $" + slot[1], TextOf("Tower" + (i + 1) + "/Cost"));
        }
        Assert.False(Shown("Tower5"));
        Assert.False(Shown("Tower6"));
    }

    [Fact]
    public void BuildModeToggleOpensTheBuildPanelAndHoldsTheStartButton()
    {
        NewGame();
        string screen = Run("tap BuildModeToggle", "screen");
        Assert.Equal(MainHandler.Mode.Build, Main.mode);
        Assert.Contains("DriveBox/Text: Hard Drive Cost: $250", screen);
        Assert.Contains("ShieldGenBox/Text: Shield Gen Cost: $300", screen);
        Assert.DoesNotContain("StartButton", screen);

        screen = Run("tap BuildModeToggle", "screen");
        Assert.Equal(MainHandler.Mode.Game, Main.mode);
        Assert.DoesNotContain("DriveBox", screen);
        Assert.Contains("StartButton/Text: Start Wave", screen);
    }

    [Fact]
    public void TowerDraggedOntoACubeShowsItsRangeAndIsChargedAndCounted()
    {
        NewGame();
        Cube(4, 4);
        // Exactly the cannon's cost of 100, so the money ends at 0.
        Main.money = 100;
        TowerSelectionHandler slot = GameHost.FindObject("Tower1").GetComponent<TowerSelectionHandler>();
        slot.OnBeginDrag(data);
        Transform showRange = GameHost.FindComponent<TowerHandler>().transform.Find("Range").Find("ShowRange");
        DragOver(slot, 5, 5);
        // Cell (5, 5) holds no cube, so the range stays hidden; over the cube at (4, 4) it shows.
        Assert.False(showRange.GetComponent<MeshRenderer>().enabled);
        DragOver(slot, 4, 4);
        Assert.True(showRange.GetComponent<MeshRenderer>().enabled);
        slot.OnEndDrag(data);
        EngineHost.Frame();

        Assert.Equal(0, Main.money);
        // The cube's cell goes from 1 to 2 once a tower stands on it.
        Assert.Equal(2, Map.mapArray[4, 4]);
        Assert.Equal(MainHandler.Tower.Cannon, Map.GetTower(4, 4).GetComponent<TowerHandler>().type);
        Assert.Single(Map.towerList);
        Assert.Equal("Capacity: 1/5", TextOf("CapacityText"));
    }

    [Fact]
    public void TowerIsRefusedOnGroundWithoutMoneyAndAtFullCapacity()
    {
        NewGame();
        Cube(4, 4);
        // (5, 5) holds no cube, so this drag places nothing. Next, 99 is one short of the $100
        // cost, and then a used capacity of 5 fills the maximum of 5.
        Run("drag Tower1 5 5");
        Main.money = 99;
        Run("drag Tower1 4 4");
        Assert.Equal(99, Main.money);
        Main.money = 1000;
        Main.usedCapacity = 5;
        Run("drag Tower1 4 4");
        Assert.Equal(1000, Main.money);
        Assert.Empty(Map.towerList);
        // All three refusals leave the cube's cell at 1.
        Assert.Equal(1, Map.mapArray[4, 4]);
    }

    [Fact]
    public void HardDrivesGoOnCubesAtARisingCostAndAddCapacity()
    {
        NewGame();
        Cube(4, 4);
        Cube(5, 5);
        // (6, 6) holds no cube, so the drive is refused and nothing is charged.
        Run("tap BuildModeToggle", "drag DriveBox 6 6");
        Assert.Equal(1000, Main.money);
        Assert.Empty(Map.driveList);

        Run("drag DriveBox 4 4");
        // 1000 − 250 = 750; the second drive costs the shown $500, leaving 250. Each drive raises
        // the capacity maximum by 5, so two drives take it from 5 to 15.
        Assert.Equal(750, Main.money);
        Assert.Equal(3, Map.mapArray[4, 4]);
        Assert.Equal("Hard Drive Cost: $500", TextOf("DriveBox/Text"));
        Run("drag DriveBox 5 5");
        Assert.Equal(250, Main.money);
        Assert.Equal("Capacity: 0/15", TextOf("CapacityText"));
        Assert.Equal("Hard Drive Cost: $1250", TextOf("DriveBox/Text"));
    }

    [Fact]
    public void HardDriveMovesOntoAnotherCubeInBuildModeOnly()
    {
        NewGame();
        Cube(4, 4);
        Cube(5, 5);
        // The mousedrag moves the drive from (4, 4) to (5, 5): the old cell goes back to a plain
        // cube (1) and the new one becomes 3.
        Run("tap BuildModeToggle", "drag DriveBox 4 4", "mousedrag 4 4 5 5");
        DriveHandler drive = Map.driveList[0].GetComponent<DriveHandler>();
        Assert.Equal(1, Map.mapArray[4, 4]);
        Assert.Equal(3, Map.mapArray[5, 5]);
        Assert.Equal(new Vector3(5f, 1.63f, 5f), drive.transform.position);

        // (7, 7) holds no cube, so the drive stays put. After build mode is toggled off, the drag
        // from (5, 5) to (4, 4) leaves it in place too.
        Run("mousedrag 5 5 7 7");
        Assert.Equal(new Vector3(5f, 1.63f, 5f), drive.transform.position);
        Run("tap BuildModeToggle", "mousedrag 5 5 4 4");
        Assert.Equal(3, Map.mapArray[5, 5]);
        Assert.Equal(5, drive.GetX());
    }

    [Fact]
    public void HardDriveTappedInBuildModeStaysOnItsCell()
    {
        NewGame();
        Cube(0, 0);
        Cube(3, 1);
        // A click without movement keeps the drive on (3, 1), and the other cube at (0, 0) stays a
        // plain cube.
        Run("tap BuildModeToggle", "drag DriveBox 3 1", "click 3 1");
        Assert.Equal(3, Map.mapArray[3, 1]);
        Assert.Equal(1, Map.mapArray[0, 0]);
        Assert.Equal(new Vector3(3f, 1.63f, 1f), Map.driveList[0].transform.position);
    }

    [Fact]
    public void ShieldGenGoesOntoFreeGroundWithTheHighlight()
    {
        NewGame();
        Run("tap BuildModeToggle");
        ShieldGenSelectionHandler box = GameHost.FindObject("ShieldGenBox").GetComponent<ShieldGenSelectionHandler>();
        box.OnBeginDrag(data);
        DragOver(box, 3, 6);
        // The cell is green while the generator is held over a cell it may take and white again
        // after the drop; the money goes 1000 − 300 = 700.
        Assert.Equal(Color.green, GroundColor(3, 6));
        box.OnEndDrag(data);
        EngineHost.Frame();

        Assert.Equal(Color.white, GroundColor(3, 6));
        Assert.Equal(700, Main.money);
        Assert.Equal(5, Map.mapArray[3, 6]);
        Assert.Equal(1, Map.shieldGenCount);
        Assert.Equal(300, ShieldGen(3, 6).cost);
        Assert.Equal(50, ShieldGen(3, 6).hp);
    }

    [Fact]
    public void ShieldGenIsRefusedWhereItClosesTheWayAndPastTwo()
    {
        NewGame();
        // Column 2 gets cubes in rows 0 to 8 except row 4, so (2, 4) is that column's only open
        // cell; a generator there is refused, with a red highlight.
        for (int y = 0; y < 9; y++)
        {
            if (y != 4)
            {
                Cube(2, y);
            }
        }
        Run("tap BuildModeToggle");
        ShieldGenSelectionHandler box = GameHost.FindObject("ShieldGenBox").GetComponent<ShieldGenSelectionHandler>();
        box.OnBeginDrag(data);
        DragOver(box, 2, 4);
        Assert.Equal(Color.red, GroundColor(2, 4));
        box.OnEndDrag(data);
        EngineHost.Frame();
        Assert.Equal(1000, Main.money);
        Assert.Equal(0, Map.mapArray[2, 4]);

        // The first two generators cost 300 each, so 1000 − 600 = 400. The third is refused at a
        // count of 2, and the box's button is no longer interactable.
        Run("drag ShieldGenBox 5 7", "drag ShieldGenBox 6 7", "drag ShieldGenBox 7 7");
        Assert.Equal(2, Map.shieldGenCount);
        Assert.Equal(400, Main.money);
        Assert.Equal(0, Map.mapArray[7, 7]);
        Assert.False(GameHost.FindObject("ShieldGenBox").GetComponent<Button>().interactable);
    }

    [Fact]
    public void ShieldGenCostAndHpRiseWithTheCoreLevel()
    {
        NewGame();
        // Core level 3 raises the generator cost from 300 to 400 and its hp from 50 to 64, so the
        // money goes 1000 − 400 = 600.
        Main.coreHandler.lvl = 3;
        Run("tap BuildModeToggle");
        Assert.Equal("Shield Gen Cost: $400", TextOf("ShieldGenBox/Text"));
        Run("drag ShieldGenBox 3 6");
        Assert.Equal(600, Main.money);
        Assert.Equal(400, ShieldGen(3, 6).cost);
        Assert.Equal(64, ShieldGen(3, 6).hp);
    }
}
