/*
 * Drives an upgrade panel for the tower that was selected when the panel was created. OpenMenu
 * runs SetAttributes, which hands this handler and the tower to every child AttributeHandler and
 * creates the three-slot pending arrays. CalculateCost then builds a running price from the
 * pending levels in tempAttributeCounter, and ConfirmAttributes or ResetAttributes commits or
 * discards them. Update shows the tower's level, its skill points less the pending spend, and the
 * cost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeHandler : MonoBehaviour
{
    private MainHandler main;
    private Animator animator;
    private GameObject tower;
    private TowerHandler towerHandler;
    [HideInInspector] public bool opened;
    [HideInInspector] public bool start;
    [HideInInspector] public bool confirmed;
    [HideInInspector] public int cost;
    [HideInInspector] public int skillPointIncrement;
    [HideInInspector] public int[] tempAttributeCounter;
    private int[] costHolder;

    private void Awake()
    {
        // The tower is read once here, so the panel stays bound to whatever was selected at
        // creation even if the selection changes later.
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        animator = GetComponent<Animator>();
        tower = main.mapHandler.selectedTower;
        towerHandler = tower.GetComponentInParent<TowerHandler>();
    }

    private void Update()
    {
        if (tower != null)
        {
            transform.Find("TowerLevel").gameObject.GetComponentInChildren<Text>().text = "Level: " + towerHandler.level;
            // Pending skill points are subtracted here for display only; the tower's own count
            // changes only in ConfirmAttributes.
            transform.Find("SkillPoints").gameObject.GetComponentInChildren<Text>().text = "Skill Points: " + (towerHandler.skillPoints - skillPointIncrement);
            transform.Find("CostBox").gameObject.GetComponentInChildren<Text>().text = "Cost: $" + cost;
        }
    }

    private void SetAttributes()
    {
        AttributeHandler[] attributes = GetComponentsInChildren<AttributeHandler>();
        // costHolder and tempAttributeCounter are created only here, so ConfirmAttributes,
        // ResetAttributes and CalculateCost need OpenMenu to have run first.
        costHolder = new int[3];

        foreach (AttributeHandler attribute in attributes)
        {
            attribute.SetUpHandler(this);
            attribute.SetTower(tower);
        }

        tempAttributeCounter = new int[3];
        skillPointIncrement = 0;
    }

    public void ConfirmAttributes()
    {
        AttributeHandler[] attributes = GetComponentsInChildren<AttributeHandler>();

        foreach (AttributeHandler attribute in attributes)
        {
            attribute.ConfirmAttribute();
        }

        // This check runs before the skill points are deducted below, so it sees the tower's
        // points as they were before this confirm.
        if (towerHandler.skillPoints <= 0)
        {
            confirmed = true;
        }

        for (int i = 0; i < towerHandler.attributeCounter.Length; i++)
        {
            towerHandler.attributeCounter[i] += tempAttributeCounter[i]; 
            tempAttributeCounter[i] = 0;
        }

        main.PlaySound("cash");
        // cost is passed on and added to totalMoneySpent before it is zeroed, so these calls must
        // stay above the reset.
        main.uiHandler.MoneyCalculator(cost);
        towerHandler.totalMoneySpent += cost;

        cost = 0;
        towerHandler.skillPoints -= skillPointIncrement;

        // ResetAttributes clears the pending per-row costs, the pending levels, cost and start for
        // the next round of edits.
        ResetAttributes();
    }

    public void ResetAttributes()
    {
        AttributeHandler[] attributes = GetComponentsInChildren<AttributeHandler>();

        foreach (AttributeHandler attribute in attributes)
        {
            attribute.ResetAttribute();
        }

        for (int i = 0; i < tempAttributeCounter.Length; i++)
        {
            tempAttributeCounter[i] = 0;
        }

        skillPointIncrement = 0;

        for (int i = 0; i < costHolder.Length; i++)
        {
            costHolder[i] = 0;
        }

        cost = 0;

        start = false;
    }

    /// <summary>
    /// type 1 adds and type 2 subtracts the price of the given row's current level; any other type
    /// or row leaves costHolder unchanged but still recomputes the total. Price is
    /// ceil(1.95 * level^1.185 + 10), so reaching level 1 costs ceil(11.95) = 12.
    /// </summary>
    public void CalculateCost(int type, int row)
    {
        // The total is rebuilt from scratch each call. Only the changed row's entry moves. For
        // example, with row 0 at 0 committed and 1 pending, type 1 adds the level-1 price of 12.
        cost = 0;

        for (int i = 0; i < towerHandler.attributeCounter.Length; i++)
        {
            if (tempAttributeCounter[i] > 0)
            {
                if (type == 1 && i == row)
                {
                    costHolder[i] += Mathf.CeilToInt(1.95f * Mathf.Pow(towerHandler.attributeCounter[i] + tempAttributeCounter[i], 1.185f) + 10);
                }
                else if (type == 2 && i == row)
                {
                    costHolder[i] -= Mathf.CeilToInt(1.95f * Mathf.Pow(towerHandler.attributeCounter[i] + tempAttributeCounter[i], 1.185f) + 10);
                }
            }
            else
            {
                // A row with no pending levels drops any stored cost. For example, undoing its
                // last level brings its share back to 0.
                costHolder[i] = 0;
            }
        }

        for (int i = 0; i < costHolder.Length; i++)
        {
            cost += costHolder[i];
        }
    }

    public void OpenMenu()
    {
        animator.SetBool("open", true);
        main.mode = MainHandler.Mode.Upgrade;
        SetAttributes();
    }

    public void CloseMenu()
    {
        animator.SetBool("open", false);
        main.mode = MainHandler.Mode.Game;
    }

    public void DeleteMenu()
    {
        // The first call only sets opened, and a later call destroys the panel and removes it from
        // the map's info list.
        if (opened)
        {
            Destroy(this.gameObject);
            main.uiHandler.uiStatus = MainHandler.UIStatus.None;
            main.mapHandler.infoRectList.Remove(this.gameObject);
        }
        else
        {
            opened = true;
        }
    }
}
