/*
 * Opens the info panels of cubes, towers, hard drives, the core and shield generators by clicking
 * their cells. Checks their texts, the switch between a tower and its cube, selling and the core
 * upgrade. Towers are bought by dragging the first slot onto a new cube, at $100; generators and
 * drives are put on the map directly, so they cost nothing.
 */
using UnityEngine;
using Xunit;

public class PanelTests : GameTest
{
    private void PlaceTower(int x, int y)
    {
        Map.InstantiatePlayerCube(Main.woodCubePrefab, x, y);
        Run("drag Tower1 " + x + " " + y);
    }

    private ShieldGenHandler PlaceShieldGen(int x, int y)
    {
        return Map.InstantiateShieldGen(Main.shieldGenPrefab, x, y).GetComponent<ShieldGenHandler>();
    }

    [Fact]
    public void TappingEachKindOfObjectOpensItsPanelWithItsValues()
    {
        NewGame();
        PlaceTower(4, 5);
        Map.InstantiatePlayerCube(Main.woodCubePrefab, 2, 2);
        Map.InstantiatePlayerCube(Main.woodCubePrefab, 3, 2);
        Map.InstantiateHardDrive(Main.hardDrivePrefab, 3, 2);
        PlaceShieldGen(6, 7);

        Run("click 2 2");
        Assert.Equal("Wood Cube | HP 100", TextOf("CubeInfo/Desc"));
        Assert.False(Shown("CubeInfo/SwitchBox"));

        Run("click 4 5");
        Assert.Equal("Cannon | Lvl 1", TextOf("TowerInfo/Desc"));
        Assert.Equal("EXP: 0/160 | Skill Points: 0", TextOf("TowerInfo/Exp"));
        Assert.Equal("Sell $100", TextOf("TowerInfo/SellButton/Text"));

        Run("click 3 2");
        Assert.Equal("Hard Drive | HP: 100", TextOf("DriveInfo/Desc"));

        // (10, 4) lies in the 'K' block of the map, and clicking it opens the core panel.
        Run("click 10 4");
        Assert.Equal("Core Level: 1", TextOf("CoreInfo/Desc"));
        Assert.Equal("Passive Healing: +1 per 15s", TextOf("CoreInfo/PassiveHealing"));
        Assert.Equal("Upgrade\n$100", TextOf("CoreInfo/CoreUpgradeBox/Text"));

        string screen = Run("click 6 7", "wait 1", "screen");
        Assert.Equal("Shield Gen | Lvl 1 | HP: 50", TextOf("ShieldGenInfo/Desc"));
        Assert.Equal("Sell $300", TextOf("ShieldGenInfo/SellButton/Text"));
        Assert.DoesNotContain("Core Level", screen);
        // The generator's panel replaced the core's, leaving one info panel.
        Assert.Single(Map.infoRectList);
    }

    [Fact]
    public void TheSwitchBoxGoesFromATowerToItsCubeAndBack()
    {
        NewGame();
        PlaceTower(4, 5);
        Run("click 4 5", "tap TowerInfo/SwitchBox");
        Assert.Equal("Wood Cube | HP 100", TextOf("CubeInfo/Desc"));
        Assert.Same(Map.GetPlayerCube(4, 5), Map.selectedCube);
        Assert.Null(Map.selectedTower);

        Run("tap CubeInfo/SwitchBox");
        Assert.Equal("Cannon | Lvl 1", TextOf("TowerInfo/Desc"));
        Assert.Same(Map.GetTower(4, 5), Map.selectedTower);
    }

    [Fact]
    public void SellingATowerOrAGeneratorRefundsAllInItsOwnWaveAndSixtyPercentLater()
    {
        NewGame();
        PlaceTower(4, 5);
        PlaceShieldGen(6, 7);
        // The tower at (4, 5) is given a total spend of 175, so its refund can be told apart from
        // the $100 of a fresh cannon.
        Map.GetTower(4, 5).GetComponent<TowerHandler>().totalMoneySpent = 175;
        Main.wave = 1;
        PlaceTower(2, 2);
        int money = Main.money;

        Run("click 2 2", "tap SellButton");
        // The tower at (2, 2) was bought in wave 1, the current wave, so it refunds its full $100.
        // The one at (4, 5) was bought in wave 0 and refunds 60% of 175, which is 105.
        Assert.Equal(money + 100, Main.money);
        Run("click 4 5", "tap SellButton", "wait 1");
        Assert.Equal(money + 100 + 105, Main.money);
        // Selling the tower leaves its cube, so the cell returns to 1.
        Assert.Equal(1, Map.mapArray[4, 5]);
        Assert.Empty(Map.towerList);
        Assert.Equal(0, Main.usedCapacity);
        Assert.False(Shown("TowerInfo"));

        Run("click 6 7", "tap SellButton", "wait 1");
        // The generator placed in wave 0 refunds 60% of its 300 cost, which is 180.
        Assert.Equal(money + 205 + 180, Main.money);
        Assert.Equal(0, Map.mapArray[6, 7]);
        Assert.Equal(0, Map.shieldGenCount);
        Assert.False(Shown("ShieldGenInfo"));
    }

    [Fact]
    public void UpgradingTheCoreChargesRaisesItsHealingAndRestoresTheGenerators()
    {
        NewGame();
        ShieldGenHandler shieldGen = PlaceShieldGen(6, 7);
        shieldGen.hp = 5;
        Run("click 10 4", "tap CoreUpgradeBox");

        // The first upgrade costs $100, so 1000 − 100 = 900, and the generator's hp goes from 5 to
        // 53.
        Assert.Equal(900, Main.money);
        Assert.Equal("Core Level: 2", TextOf("CoreInfo/Desc"));
        Assert.Equal("Passive Healing: +2 per 15s", TextOf("CoreInfo/PassiveHealing"));
        Assert.Equal("Upgrade\n$850", TextOf("CoreInfo/CoreUpgradeBox/Text"));
        Assert.Equal(53, shieldGen.hp);

        // One short of the next upgrade's $850, so the tap is refused and neither the level nor
        // the money changes.
        Main.money = 849;
        string screen = Run("tap CoreUpgradeBox", "screen");
        Assert.Equal(2, Main.coreHandler.lvl);
        Assert.Equal(849, Main.money);
        Assert.Contains("uiCantSelect", screen);
    }

    [Fact]
    public void TheCoreHealsItsPassiveHealingEveryFifteenSecondsOfAWave()
    {
        NewGame();
        PlaceShieldGen(2, 4).hp = 10000;
        Main.coreHandler.hp = 90;
        Run("wait 16");
        // Outside a wave, 16 seconds heal nothing.
        Assert.Equal(90, Main.coreHandler.hp);

        Run("tap StartButton", "wait 14");
        Assert.Equal(90, Main.coreHandler.hp);
        // Within a wave, 14 seconds are not yet enough; 16 seconds give the +1 of core level 1.
        Run("wait 2");
        Assert.Equal("Core HP: 91", TextOf("CoreText"));
    }
}
