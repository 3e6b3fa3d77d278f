/*
 * Checks tower progression and the upgrade menu by putting a cannon on a wood cube at tile (4, 5)
 * and scripting clicks. EXP fills several levels with the rest carried over. Level 10 replaces the
 * tower object with the next tier and keeps its stats. The menu stages skill points at a price
 * that rises per point, and Confirm is where the price is charged and the points reach the tower.
 */
using UnityEngine;
using Xunit;

public class TowerTests : GameTest
{
    private TowerHandler PlaceCannon()
    {
        NewGame();
        Map.InstantiatePlayerCube(Main.woodCubePrefab, 4, 5);
        Run("drag Tower1 4 5");
        return Map.GetTower(4, 5).GetComponent<TowerHandler>();
    }

    /// <summary>
    /// Sets the points first, then selects the tower and opens its upgrade menu.
    /// </summary>
    private TowerHandler OpenUpgradeMenu(int skillPoints)
    {
        TowerHandler tower = PlaceCannon();
        tower.skillPoints = skillPoints;
        Run("click 4 5", "tap UpgradeBox");
        return tower;
    }

    [Fact]
    public void ExpRaisesTheLevelSeveralAtATimeWithTwoSkillPointsEach()
    {
        TowerHandler tower = PlaceCannon();
        Assert.Equal(160, tower.maxExp);
        // 507 EXP: 160 fills the first bar, 340 the second, 7 carries over and the next bar is
        // 540; two level-ups at 2 points each give 4.
        tower.exp = 160 + 340 + 7;
        Run("click 4 5");

        Assert.Equal(3, tower.level);
        Assert.Equal(7, tower.exp);
        Assert.Equal(4, tower.skillPoints);
        Assert.Equal("EXP: 7/540 | Skill Points: 4", TextOf("TowerInfo/Exp"));

        // At level 50 EXP no longer raises the level and the bar reads 0/0.
        tower.level = 50;
        tower.exp = 999;
        Run("wait 0.1");
        Assert.Equal(50, tower.level);
        Assert.Equal("EXP: 0/0 | Skill Points: 4", TextOf("TowerInfo/Exp"));
    }

    [Fact]
    public void LevelTenSwapsInTheNextTierKeepingTheStatsAndAddingItsBonus()
    {
        TowerHandler old = PlaceCannon();
        old.level = 9;
        old.maxExp = 2160;
        old.damage = 20f;
        old.skillPoints = 5;
        old.attributeCounter[1] = 7;
        Run("click 4 5");
        // EXP is raised after the click has selected the tower, so the swap must also move the
        // selection to the new object.
        old.exp = 2160;
        Run("wait 0.1");

        TowerHandler tower = Map.GetTower(4, 5).GetComponent<TowerHandler>();
        Assert.True(old == null);
        Assert.Single(Map.towerList);
        Assert.Equal("CannonLvl10(Clone)", tower.name);
        Assert.Equal(1, tower.augamentType);
        Assert.Equal(10, tower.level);
        // 7 = 5 carried points + 2 for the level gained; damage 20 is kept, fire rate goes from
        // 1.5 to 1.6, and money spent stays at the 100 of the placement.
        Assert.Equal(7, tower.skillPoints);
        Assert.Equal(7, tower.attributeCounter[1]);
        Assert.Equal(20f, tower.damage);
        Assert.Equal(1.6f, tower.fireRate, 4);
        Assert.Equal(100, tower.totalMoneySpent);
        Assert.Same(tower.gameObject, Map.selectedTower);
        Assert.Equal("Cannon Lvl 10 | Lvl 10", TextOf("TowerInfo/Desc"));
    }

    [Fact]
    public void AMenuOpenAtATierUpFollowsTheNewTowerAndKeepsItsBonusOnConfirm()
    {
        TowerHandler old = OpenUpgradeMenu(1);
        old.level = 9;
        old.maxExp = 2160;
        old.exp = 2160;
        // The tier-up happens during wait 1 while the menu is open; the staged damage point, 15 +
        // 0.65, lands on the new tower, and its 1.6 fire rate survives.
        Run("wait 1", "tap Row2/AddButton", "tap ConfirmButton");

        TowerHandler tower = Map.GetTower(4, 5).GetComponent<TowerHandler>();
        Assert.Equal(10, tower.level);
        Assert.Equal(1.6f, tower.fireRate, 4);
        Assert.Equal(15.65f, tower.damage, 4);
    }

    [Fact]
    public void TheMenuStagesPointsRefusesBackWhileACostIsPendingAndConfirmApplies()
    {
        TowerHandler tower = OpenUpgradeMenu(3);
        Assert.Equal(MainHandler.Mode.Upgrade, Main.mode);
        Run("tap Row2/AddButton", "tap Row2/AddButton", "tap Row1/AddButton", "tap Row1/SubtractButton");

        Assert.Equal("Damage: 2", TextOf("Row2"));
        Assert.Equal("Range: 0", TextOf("Row1"));
        Assert.Equal("Skill Points: 1", TextOf("SkillPoints"));
        // Two damage points cost 12 + 15 = 27; the range point added and taken back costs nothing
        // and leaves 3 − 2 = 1 point.
        Assert.Equal("Cost: $27", TextOf("CostBox"));

        // Back is refused while $27 is staged, so the menu and the Upgrade mode both stay.
        Run("tap BackButton", "wait 1");
        Assert.True(Shown("CannonUpgradeMenu"));
        Assert.Equal(MainHandler.Mode.Upgrade, Main.mode);

        Run("tap ConfirmButton");
        Assert.Equal(15f + 2 * 0.65f, tower.damage, 4);
        Assert.Equal(3f, tower.range);
        Assert.Equal(2, tower.attributeCounter[1]);
        Assert.Equal(1, tower.skillPoints);
        Assert.Equal(900 - 27, Main.money);
        // Confirm takes 27 from 900, adds it to the 100 already spent and clears the staged cost;
        // after that, Back closes the menu.
        Assert.Equal(127, tower.totalMoneySpent);
        Assert.Equal("Cost: $0", TextOf("CostBox"));

        Run("tap BackButton", "wait 1");
        Assert.False(Shown("CannonUpgradeMenu"));
        Assert.Equal(MainHandler.Mode.Game, Main.mode);
    }

    [Fact]
    public void HoldingAddRepeatsUpToTheSkillPointsAndResetDropsTheStagedPoints()
    {
        TowerHandler tower = OpenUpgradeMenu(5);
        // A held Add repeats but stops at the 5 points available.
        Run("tap Row3/AddButton 1");
        Assert.Equal("Rate of Fire: 5", TextOf("Row3"));
        Assert.Equal("Skill Points: 0", TextOf("SkillPoints"));

        Run("tap ResetButton");
        Assert.Equal("Rate of Fire: 0", TextOf("Row3"));
        Assert.Equal("Cost: $0", TextOf("CostBox"));
        Assert.Equal("Skill Points: 5", TextOf("SkillPoints"));
        Assert.Equal(1.5f, tower.fireRate);
    }

    [Fact]
    public void ASonicsPointsLowerItsSlowPercentageAndWidenItsSpread()
    {
        NewGame();
        Map.InstantiatePlayerCube(Main.woodCubePrefab, 4, 5);
        Run("drag Tower4 4 5");
        TowerHandler sonic = Map.GetTower(4, 5).GetComponent<TowerHandler>();
        sonic.skillPoints = 2;
        Run("click 4 5", "tap UpgradeBox", "tap Row2/AddButton", "tap Row3/AddButton", "tap ConfirmButton");

        // One Row2 point sets slowPct to 0.4975 and one Row3 point sets slowSpread to 1.5; a sonic
        // does no damage.
        Assert.Equal(0.4975f, sonic.slowPct, 4);
        Assert.Equal(1.5f, sonic.slowSpread, 4);
        Assert.Equal(0f, sonic.damage);
    }

    [Fact]
    public void ConfirmIsRefusedWithoutTheMoney()
    {
        TowerHandler tower = OpenUpgradeMenu(1);
        // $11 is one short of the $12 first point, so Confirm leaves damage, money and the staged
        // cost unchanged.
        Main.money = 11;
        Run("tap Row2/AddButton", "tap ConfirmButton");
        Assert.Equal(15f, tower.damage);
        Assert.Equal(11, Main.money);
        Assert.Equal("Cost: $12", TextOf("CostBox"));
    }

    [Fact]
    public void EachPointCostsThePriceOfItsLevelAndTakingItBackRefundsThatPrice()
    {
        OpenUpgradeMenu(3);
        Run("tap Row1/AddButton", "tap Row2/AddButton", "tap Row2/AddButton");
        // The price grows with each attribute's own count: the first Row1 point is 12, the Row2
        // points are 12 then 15, total 39. Taking back the second Row2 point refunds its 15 and
        // leaves 24.
        Assert.Equal("Cost: $39", TextOf("CostBox"));
        Run("tap Row2/SubtractButton");
        Assert.Equal("Cost: $24", TextOf("CostBox"));
    }
}
