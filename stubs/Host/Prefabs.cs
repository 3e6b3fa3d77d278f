// Stand-in for the Unity editor's prefabs: the objects that MainHandler and MainMenuHandler hold,
// built in code with their preset values, blank placeholders where the art would be. Every maker
// marks its root as a prefab, so it stays outside the scene until the game instantiates it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Marks a panel that slides off screen while its Animator bool is not true (what the editor's
/// open and close clips do): `screen` leaves it out and `tap` and `drag` can't reach it.
/// </summary>
public class SlidePanel : MonoBehaviour
{
    public string parameter = "open";
}

public static class Prefabs
{
    #region Helpers

    /// <summary>
    /// A new object, under parent when one is given, tagged when a tag is given.
    /// </summary>
    public static GameObject Make(string name, GameObject parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    /// <summary>
    /// A UI object: a RectTransform as every object on a canvas has.
    /// </summary>
    public static GameObject MakeUI(string name, GameObject parent = null)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    public static Text MakeText(string name, GameObject parent, string text)
    {
        GameObject go = MakeUI(name, parent);
        Text label = go.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with a child "Text" holding its label (no label: no child).
    /// </summary>
    public static Button MakeButton(string name, GameObject parent, string label)
    {
        GameObject go = MakeUI(name, parent);
        Button button = go.AddComponent<Button>();
        button.interactable = true;
        if (label != null)
        {
            MakeText("Text", go, label);
        }
        return button;
    }

    public static Toggle MakeToggle(string name, GameObject parent, string label)
    {
        GameObject go = MakeUI(name, parent);
        Toggle toggle = go.AddComponent<Toggle>();
        toggle.interactable = true;
        MakeText("Label", go, label);
        return toggle;
    }

    /// <summary>
    /// An Animator, and the SlidePanel that tells `screen` whether the panel is on screen.
    /// </summary>
    public static Animator MakeSlide(GameObject go, string parameter)
    {
        Animator animator = go.AddComponent<Animator>();
        go.AddComponent<SlidePanel>().parameter = parameter;
        return animator;
    }

    public static Material MakeMaterial(Color color)
    {
        Material material = new Material();
        material.color = color;
        return material;
    }

    /// <summary>
    /// A placeholder body: renderer with a material, and a mesh for the navmesh when asked.
    /// </summary>
    static void AddBody(GameObject go, Material material, bool mesh)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;
        if (mesh)
        {
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        }
    }

    static BoxCollider AddBox(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static SphereCollider AddSphere(GameObject go, float radius, bool trigger)
    {
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = trigger;
        return sphere;
    }

    static GameObject Finish(GameObject root)
    {
        EngineHost.MarkPrefab(root);
        return root;
    }

    #endregion Helpers

    #region Audio

    public static Dictionary<string, AudioClip> Clips()
    {
        Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        string[] names = { "uiConfirm", "uiBack", "uiCantSelect", "levelUp", "startWave", "uiSave", "uiLoad", "cashIn", "cubePlacement", "laserSound", "cannonShot", "railgunShot" };
        float[] lengths = { 0.2f, 0.2f, 0.3f, 1f, 1.5f, 0.5f, 0.5f, 0.6f, 0.2f, 0.1f, 0.25f, 0.4f };
        for (int i = 0; i < names.Length; i++)
        {
            clips[names[i]] = new AudioClip(names[i], lengths[i]);
        }
        return clips;
    }

    public static List<AudioClip> Songs()
    {
        return new List<AudioClip> { new AudioClip("songCircuit", 90f), new AudioClip("songFirewall", 75f), new AudioClip("songOverclock", 60f) };
    }

    #endregion Audio

    #region Map objects

    public static GameObject GroundCube()
    {
        GameObject go = Make("GroundCube", null, "GroundCube");
        AddBody(go, MakeMaterial(Color.white), true);
        AddBox(go, Vector3.one);
        go.AddComponent<GroundCubeController>();
        go.AddComponent<NavMeshSourceTag>();
        return Finish(go);
    }

    public static GameObject WoodCube()
    {
        GameObject go = Make("WoodCube", null, "PlayerCube");
        AddBody(go, MakeMaterial(new Color(0.6f, 0.4f, 0.2f, 1f)), true);
        AddBox(go, Vector3.one);
        PlayerCubeController cube = go.AddComponent<PlayerCubeController>();
        cube.cubeType = MainHandler.CubeType.Wood;
        cube.cubeName = "Wood Cube";
        cube.hp = 100;
        cube.cost = 10;
        go.AddComponent<NavMeshSourceTag>();
        return Finish(go);
    }

    public static GameObject HardDrive()
    {
        GameObject go = Make("HardDrive", null, "Drive");
        AddBody(go, MakeMaterial(new Color(0.5f, 0.5f, 0.5f, 1f)), false);
        AddBox(go, new Vector3(1f, 0.25f, 1f));
        DriveHandler drive = go.AddComponent<DriveHandler>();
        drive.driveType = MainHandler.Drive.Hard;
        drive.hp = 100;
        return Finish(go);
    }

    public static GameObject ShieldGen()
    {
        GameObject go = Make("ShieldGen", null, "ShieldGen");
        AddBody(go, MakeMaterial(new Color(0f, 1f, 1f, 1f)), false);
        AddBox(go, new Vector3(1f, 1.2f, 1f));
        go.AddComponent<ShieldGenHandler>();
        return Finish(go);
    }

    public static GameObject Core()
    {
        GameObject go = Make("Core", null, "Core");
        AddBody(go, MakeMaterial(new Color(0f, 0f, 1f, 1f)), false);
        AddBox(go, new Vector3(3f, 1f, 3f));
        CoreHandler core = go.AddComponent<CoreHandler>();
        core.hp = 100;
        core.lvl = 1;
        core.passiveHeal = 1;
        return Finish(go);
    }

    public static GameObject EnemySpawn()
    {
        GameObject go = Make("EnemySpawn", null, "EnemySpawn");
        AddBody(go, MakeMaterial(Color.red), false);
        return Finish(go);
    }

    #endregion Map objects

    #region Enemies

    /// <summary>
    /// An enemy: its stats come from the wave in EnemyController.Start; the body is a small trigger
    /// tagged Enemy, the child EnemyRange stops it at the core or a shield generator.
    /// </summary>
    public static GameObject Enemy(string name, MainHandler.EnemyType type, int wormType)
    {
        GameObject go = Make(name, null, "Enemy");
        AddBody(go, MakeMaterial(Color.red), false);
        AddSphere(go, 0.3f, true);
        go.AddComponent<NavMeshAgent>();
        EnemyController enemy = go.AddComponent<EnemyController>();
        enemy.enemyType = type;
        enemy.wormType = wormType;
        enemy.range = 0.6f;

        GameObject range = Make("EnemyRange", go);
        AddSphere(range, 0.5f, true);
        range.AddComponent<RangeHandler>();
        range.AddComponent<MeshRenderer>().enabled = false;

        GameObject health = MakeUI("HealthBar", go);
        health.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        health.AddComponent<FixHealthBar>();
        GameObject fill = MakeUI("Fill", health);
        Image bar = fill.AddComponent<Image>();
        bar.fillAmount = 1f;
        enemy.healthObj = health;
        enemy.healthBar = bar;
        return Finish(go);
    }

    #endregion Enemies

    #region Towers

    public static GameObject Bullet(string name, AudioClip shootSound, float speed)
    {
        GameObject go = Make(name);
        AddBody(go, MakeMaterial(new Color(1f, 0.92f, 0.016f, 1f)), false);
        BulletHandler bullet = go.AddComponent<BulletHandler>();
        bullet.speed = speed;
        bullet.shootSound = shootSound;
        return Finish(go);
    }

    /// <summary>
    /// One tower prefab of a type and tier (0 the base tower, 1 to 5 the augments at levels 10 to
    /// 50). An augment's stats come from the tower it replaces (TransferStats).
    /// </summary>
    public static GameObject Tower(MainHandler.Tower type, int tier, GameObject bullet)
    {
        string typeName = type.ToString();
        GameObject go = Make(typeName + "Lvl" + (tier == 0 ? 1 : tier * 10), null, "Tower");
        AddBody(go, MakeMaterial(Color.green), false);
        AddBox(go, Vector3.one);

        TowerHandler tower = go.AddComponent<TowerHandler>();
        tower.towerName = tier == 0 ? typeName : typeName + " Lvl " + tier * 10;
        tower.type = type;
        tower.towerStatus = tier == 0 ? MainHandler.TowerStatus.Built : MainHandler.TowerStatus.Augament;
        tower.augamentType = tier;
        tower.turnSpeed = 10f;
        tower.bulletPrefab = bullet;
        tower.attributeCounter = new int[3];
        switch (type)
        {
            case MainHandler.Tower.Cannon:
                tower.cost = 100;
                tower.range = 3f;
                tower.fireRate = 1.5f;
                tower.damage = 15f;
                break;
            case MainHandler.Tower.Railgun:
                tower.cost = 150;
                tower.range = 3.5f;
                tower.fireRate = 0.75f;
                tower.damage = 30f;
                break;
            case MainHandler.Tower.Laser:
                tower.cost = 120;
                tower.range = 3f;
                tower.fireRate = 2f;
                tower.damage = 4f;
                break;
            case MainHandler.Tower.Sonic:
                tower.cost = 120;
                tower.range = 2f;
                tower.fireRate = 1f;
                tower.damage = 0f;
                tower.slowPct = 0.5f;
                tower.slowSpread = 1f;
                break;
        }

        GameObject range = Make("Range", go);
        AddSphere(range, 0.5f, true);
        range.AddComponent<RangeHandler>();
        Make("ShowRange", range).AddComponent<MeshRenderer>().enabled = false;
        Make("ShowAngle", range).AddComponent<MeshRenderer>().enabled = false;

        GameObject head = Make("Head", go);
        head.transform.localPosition = new Vector3(0f, 0.3f, 0f);
        Make("Cannon_GunBarrel", head);
        Make("Fan", head);
        Make("Disc", head);
        GameObject firePoint = Make("FirePoint", head);
        firePoint.transform.localPosition = new Vector3(0f, 0f, 0.5f);
        Make("FirePoint2", go).transform.localPosition = new Vector3(0.2f, 0.3f, 0.5f);
        Make("FirePoint3", go).transform.localPosition = new Vector3(-0.2f, 0.3f, 0.5f);
        tower.partToRotate = head.transform;
        tower.firePoint = firePoint.transform;

        if (type == MainHandler.Tower.Laser)
        {
            LineRenderer line = go.AddComponent<LineRenderer>();
            line.enabled = false;
            tower.laserLine = line;
        }
        return Finish(go);
    }

    #endregion Towers

    #region UI

    /// <summary>
    /// An info panel (InfoRectHandler setting: 1 cube, 2 tower, 3 drive, 4 core, 5 shield
    /// generator). Its open clip arms DeleteRect, its close clip calls it again, which removes it.
    /// </summary>
    public static GameObject InfoPanel(string name, int setting)
    {
        GameObject go = MakeUI(name);
        Animator animator = MakeSlide(go, "open");
        animator.AddEvent("open", true, "DeleteRect", 0.5f);
        animator.AddEvent("open", false, "DeleteRect", 0.5f);
        go.AddComponent<InfoRectHandler>().setting = setting;

        MakeText("Desc", go, "");
        if (setting == 2)
        {
            MakeText("Exp", go, "");
        }
        if (setting == 4)
        {
            MakeText("PassiveHealing", go, "");
            MakeButton("CoreUpgradeBox", go, "Upgrade").gameObject.AddComponent<CoreUpgradeBoxHandler>();
        }
        if (setting == 2 || setting == 5)
        {
            Button sell = MakeButton("SellButton", go, "Sell");
            if (setting == 2)
            {
                sell.onClick.AddListener(() => GameHost.Map()?.SellTower());
            }
            else
            {
                sell.onClick.AddListener(() => GameHost.Map()?.SellShieldGen());
            }
        }
        if (setting == 2)
        {
            MakeButton("UpgradeBox", go, "Upgrade").gameObject.AddComponent<UpgradeBoxHandler>().setting = 2;
        }
        if (setting == 1 || setting == 2)
        {
            MakeButton("SwitchBox", go, setting == 1 ? "Tower" : "Cube").gameObject.AddComponent<SwitchBoxHandler>().setting = setting;
        }
        return Finish(go);
    }

    /// <summary>
    /// The upgrade menu of a tower type: three rows Row1..Row3 (range, damage or power or slow,
    /// rate or spread), each with AddButton and SubtractButton.
    /// </summary>
    public static GameObject UpgradeMenu(string name)
    {
        GameObject go = MakeUI(name);
        Animator animator = MakeSlide(go, "open");
        animator.AddEvent("open", true, "DeleteMenu", 0.5f);
        animator.AddEvent("open", false, "DeleteMenu", 0.5f);
        go.AddComponent<UpgradeHandler>().tempAttributeCounter = new int[3];

        MakeText("TowerLevel", go, "");
        MakeText("SkillPoints", go, "");
        MakeText("CostBox", go, "");
        for (int i = 1; i <= 3; i++)
        {
            GameObject row = MakeUI("Row" + i, go);
            row.AddComponent<Text>().text = "";
            row.AddComponent<AttributeHandler>().attributeType = i;
            MakeButton("AddButton", row, null).gameObject.AddComponent<AddButton>();
            MakeButton("SubtractButton", row, null).gameObject.AddComponent<SubtractButton>();
        }
        MakeButton("ConfirmButton", go, "Confirm").gameObject.AddComponent<ConfirmButton>();
        MakeButton("BackButton", go, "Back").gameObject.AddComponent<UpgradeBackButtonHandler>();
        Button reset = MakeButton("ResetButton", go, "Reset");
        reset.onClick.AddListener(() =>
        {
            UpgradeHandler menu = GameHost.clicked != null ? GameHost.clicked.GetComponentInParent<UpgradeHandler>() : GameHost.FindComponent<UpgradeHandler>();
            if (menu != null)
            {
                menu.ResetAttributes();
            }
        });
        return Finish(go);
    }

    /// <summary>
    /// The wave banner: shown for about a second, then CloseDisplay slides it out and the second
    /// DeleteDisplay removes it, which starts the wave's spawning.
    /// </summary>
    public static GameObject WaveDisplay()
    {
        GameObject go = MakeUI("WaveDisplay");
        Animator animator = MakeSlide(go, "show");
        animator.AddEvent("show", true, "CloseDisplay", 1f);
        animator.AddEvent("show", true, "DeleteDisplay", 1f);
        animator.AddEvent("show", false, "DeleteDisplay", 0.5f);
        go.AddComponent<WaveDisplayHandler>();
        MakeText("WaveText", go, "");
        return Finish(go);
    }

    /// <summary>
    /// The main menu's popup when a save exists: Yes starts a new game, No closes it.
    /// </summary>
    public static GameObject NewGamePopup()
    {
        GameObject go = MakeUI("NewGamePopup");
        MakeText("PopupText", go, "A saved game exists. Start a new game?");
        MakeButton("YesButton", go, "Yes").onClick.AddListener(() =>
        {
            MainMenuHandler menu = GameHost.FindComponent<MainMenuHandler>();
            if (menu != null)
            {
                menu.YesButton();
            }
        });
        MakeButton("NoButton", go, "No").onClick.AddListener(() =>
        {
            MainMenuHandler menu = GameHost.FindComponent<MainMenuHandler>();
            if (menu != null)
            {
                menu.NoButton();
            }
            GameHost.ClosePopup("NewGamePopup");
        });
        return Finish(go);
    }

    #endregion UI
}
