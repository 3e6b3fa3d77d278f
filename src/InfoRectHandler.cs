/*
 * Drives a small info panel for one selected scene object: the setting value picks which child
 * Text elements Start looks up and which component Update reads, and Update rewrites the panel
 * text every frame from that component's live fields. The target comes from SetGameObject, and
 * until it is set Update shows nothing. OpenRect and CloseRect only toggle the Animator's "open"
 * bool, while DeleteRect removes the panel from MainHandler's bookkeeping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoRectHandler : MonoBehaviour
{
    private MainHandler main;
    private Animator animator;
    /// <summary>
    /// 1 - Cube<br />
    /// 2 - Tower<br />
    /// 3 - Drive<br />
    /// 4 - Core
    /// </summary>
    public int setting;
    public Text description;
    public Text exp;
    public bool opened = false;
    /// <summary>
    /// Target object set through SetGameObject; Update skips all work while it is null.
    /// </summary>
    private GameObject obj;

    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        // Each setting finds a child named "Desc"; settings 2 and 4 also bind exp to "Exp" or
        // "PassiveHealing". A setting outside 1 to 5 leaves the Text fields as assigned in the
        // Inspector.
        if (setting == 1)
        {
            description = transform.Find("Desc").gameObject.GetComponent<Text>();
        }
        else if (setting == 2)
        {
            description = transform.Find("Desc").gameObject.GetComponent<Text>();
            exp = transform.Find("Exp").gameObject.GetComponent<Text>();
        }
        else if (setting == 3)
        {
            description = transform.Find("Desc").gameObject.GetComponent<Text>();
        }
        else if (setting == 4)
        {
            description = transform.Find("Desc").gameObject.GetComponent<Text>();
            exp = transform.Find("PassiveHealing").gameObject.GetComponent<Text>();
        }
        else if (setting == 5)
        {
            description = transform.Find("Desc").gameObject.GetComponent<Text>();
        }

        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    // Update is called once per frame
    private void Update()
    {
        if (obj != null)
        {
            if (setting == 1)
            {
                // Setting 1 reads the component from obj itself, while the other settings use
                // GetComponentInParent, so obj may be a child collider of a tower, drive, core or
                // shield gen.
                PlayerCubeController playerCube = obj.GetComponent<PlayerCubeController>();
                description.text = playerCube.cubeName + " | HP " + playerCube.hp;
            }
            else if (setting == 2)
            {
                TowerHandler tower = obj.GetComponentInParent<TowerHandler>();
                description.text = tower.towerName + " | Lvl " + tower.level;
                exp.text = "EXP: " + tower.exp + "/" + tower.maxExp + " | Skill Points: " + tower.skillPoints;
                transform.Find("SellButton").GetComponentInChildren<Text>().text = "Sell $" + tower.CalculateSellCost();
            }
            else if (setting == 3)
            {
                DriveHandler driveCube = obj.GetComponentInParent<DriveHandler>();
                description.text = "Hard Drive | HP: " + driveCube.hp;
            }
            else if (setting == 4)
            {
                CoreHandler core = obj.GetComponentInParent<CoreHandler>();
                description.text = "Core Level: " + core.lvl;
                exp.text = "Passive Healing: +" + core.passiveHeal + " per 15s";
            }
            else if (setting == 5)
            {
                ShieldGenHandler shieldGen = obj.GetComponentInParent<ShieldGenHandler>();
                // The level shown here is the core's level taken from MainHandler, not a value of
                // the shield gen.
                description.text = "Shield Gen | Lvl " + main.coreHandler.lvl + " | HP: " + shieldGen.hp;
                transform.Find("SellButton").GetComponentInChildren<Text>().text = "Sell $" + shieldGen.CalculateSellCost();
            }
        }
    }

    public void SetGameObject(GameObject _obj)
    {
        obj = _obj;
    }

    public void OpenRect()
    {
        animator.SetBool("open", true);
    }

    public void CloseRect()
    {
        animator.SetBool("open", false);
    }

    /// <summary>
    /// Destroys the Info Rect and removes it from the info rect list
    /// </summary>
    public void DeleteRect()
    {
        // The first call only sets opened, so the panel goes on the second call unless opened was
        // already true. Destroy takes effect at the end of the frame, so the two lines after it
        // still run, resetting the UI status and dropping this panel from the map's list.
        if (opened)
        {
            Destroy(gameObject);
            main.uiHandler.uiStatus = MainHandler.UIStatus.None;
            main.mapHandler.infoRectList.Remove(gameObject);
        }
        else
        {
            opened = true;
        }
    }
}
