/*
 * Runs one tower each frame: it levels up from experience, turns toward its target, and fires in
 * the way its type and augment tier set. Experience comes from HandleEXP, which runs on Laser
 * ticks and the Sonic timer, and from a passive grant during active waves. At every tenth level,
 * DetermineAugament asks the map handler to swap in that tier's prefab. A replacement marked
 * Augament adds its tier bonus in Start on top of stats copied by TransferStats, so the copy,
 * level included, must happen before that Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TowerHandler : MonoBehaviour
{
    private MainHandler main;

    #region INTERNAL VARIABlES
    /// <summary>
    /// The tower's grid cell, set through SetX and SetY. y holds the map's z index, and both are
    /// handed to the map handler when the tower is augmented.
    /// </summary>
    private int x, y;

    [Header("Attributes")]
    public float range;
    /// <summary>
    /// For Cannon and Railgun this is shots per second, because the countdown resets to 1 /
    /// fireRate; a fireRate of 2 gives 0.5 s between shots.
    /// </summary>
    public float fireRate = 1f;
    public float damage;
    /// <summary>
    /// Passed unchanged to EnemyController.Slow for every Sonic target on every aiming frame; the
    /// Sonic augments lower it.
    /// </summary>
    public float slowPct;
    public float slowSpread;
    public int targeting;
    /// <summary>
    /// The child named Range, looked up in Start; its ShowRange and ShowAngle renderers follow
    /// showRange every frame.
    /// </summary>
    private Transform rangeObj;
    /// <summary>
    /// Enemies used by Sonic, and by HandleEXP when target is null; each entry is null-checked
    /// before use.
    /// </summary>
    public List<Transform> targets = new List<Transform>();
    #endregion

    #region SERIALIZED VARIABlES
    [Header("Unity Preset Values")]
    public string towerName;
    public int id;
    public MainHandler.Tower type;
    public int cost;
    public int level;
    public int exp;
    public int maxExp;
    public int skillPoints;
    public int waveBuiltOn;
    public int totalMoneySpent;
    [HideInInspector]
    public int[] attributeCounter;

    [Header("Unity Setup Fields")]
    public MainHandler.TowerStatus towerStatus;
    /// <summary>
    /// AddAugamentStats sets this to 1 through 5 at levels 10 through 50. Shoot, Laser and Update
    /// use it to pick the firing pattern and the spinning parts, and any other value, such as 0,
    /// gets the base behaviour.
    /// </summary>
    public int augamentType;
    public float turnSpeed = 10f;
    public GameObject target;
    public Transform partToRotate;
    /// <summary>
    /// Seconds until the next shot or damage tick. It runs down only while the tower is aiming, and
    /// TransferStats carries it over so a replacement keeps the rhythm.
    /// </summary>
    private float fireCountdown = 0f;
    public bool showRange;
    public bool isSet;
    #endregion

    #region CANNON
    public GameObject bulletPrefab;
    public Transform firePoint;
    #endregion

    #region MINE
    /// <summary>
    /// Time accumulated toward the next passive experience grant; it is zeroed whenever no wave is
    /// active.
    /// </summary>
    private float passiveEXPCountdown = 0f;
    #endregion

    #region RAILGUN
    /// <summary>
    /// Railgun switch between a short delay and a full delay, turned on by the level 40 and level
    /// 50 augments and flipped after every shot.
    /// </summary>
    private bool snapShot;
    #endregion

    #region LASER
    public LineRenderer laserLine;
    /// <summary>
    /// The id of the enemy the laser is on; when target changes to a different id, the damage ramp
    /// and warm-up restart.
    /// </summary>
    public int currentEnemyID = -1;
    /// <summary>
    /// Counts damage ticks on the current enemy, starting from 1; from augment tier 3 on it raises
    /// each tick's damage.
    /// </summary>
    private int damageMultiplier;
    /// <summary>
    /// Warm-up before the laser starts dealing damage to a newly targeted enemy.
    /// </summary>
    private float targetCountdown = 0f;
    #endregion


    private void Awake()
    {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }

    void Start()
    {
        rangeObj = transform.Find("Range");

        // Only a freshly built tower is set to level 1 and given a new attribute array; an
        // augmented replacement skips this so its level and counters are kept.
        if (towerStatus == MainHandler.TowerStatus.Built)
        {
            level = 1;
            maxExp = CalculateMaxEXP();

            switch (type)
            {
                case MainHandler.Tower.Cannon:
                    attributeCounter = new int[3];
                    break;
                case MainHandler.Tower.Railgun:
                    attributeCounter = new int[3];
                    break;
                case MainHandler.Tower.Laser:
                    attributeCounter = new int[3];
                    break;
                case MainHandler.Tower.Sonic:
                    attributeCounter = new int[3];
                    break;
            }

            // adds the cost of the base tower
            totalMoneySpent += cost;
        }

        // AddAugamentStats picks its bonus from the current level, so the level the augment was
        // reached at must already be in place here.
        if (towerStatus == MainHandler.TowerStatus.Augament)
        {
            AddAugamentStats();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Leveling runs first, so reaching a multiple of ten triggers the augment replacement in
        // that same frame.
        LevelHandler();
        PassiveEXPHandler();

        if (showRange)
        {
            rangeObj.Find("ShowRange").gameObject.GetComponent<MeshRenderer>().enabled = true;
            rangeObj.Find("ShowAngle").gameObject.GetComponent<MeshRenderer>().enabled = true;
        }
        else
        {
            rangeObj.Find("ShowRange").gameObject.GetComponent<MeshRenderer>().enabled = false;
            rangeObj.Find("ShowAngle").gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        // Laser draws its beam only while a target exists, so the beam is switched off here once
        // the target is gone.
        if (target == null && type == MainHandler.Tower.Laser && laserLine.enabled)
        {
            laserLine.enabled = false;
        }

        // Aiming and firing need the tower to be placed and to have a target. This includes Sonic,
        // even though Sonic slows every entry in targets.
        if ((isSet && target != null) || (isSet && target != null && targets.Count > 0))
        {
            FindTarget();

            if (type == MainHandler.Tower.Cannon)
            {
                if (augamentType == 5)
                {
                    // A level 50 Cannon spins its barrel at 750 degrees per second while it aims.
                    transform.Find("Head").gameObject.transform.Find("Cannon_GunBarrel").Rotate(new Vector3(0, 0, 1), 750f * Time.deltaTime);
                }
            }
            else if (type == MainHandler.Tower.Sonic)
            {
                if (augamentType == 5)
                {
                    Transform fan = transform.Find("Head").gameObject.transform.Find("Fan");
                    Transform disc = transform.Find("Head").gameObject.transform.Find("Disc");

                    fan.Rotate(new Vector3(0, 0, 1), 350f * Time.deltaTime);
                    disc.Rotate(new Vector3(0, 1, 0), 350f * Time.deltaTime);
                }
            }

            // Shooting Mechanics
            if (type == MainHandler.Tower.Cannon || type == MainHandler.Tower.Railgun)
            {
                // Shoot resets the countdown to the next interval, and this same frame's deltaTime
                // is then taken off it.
                if (fireCountdown <= 0f)
                {
                    Shoot();
                }
                
                fireCountdown -= Time.deltaTime;
            }
            else if ((type == MainHandler.Tower.Laser))
            {
                // Switching to a different enemy sets the multiplier back to 1 and adds a 0.65 s
                // warm-up before Laser is called.
                if (currentEnemyID != target.GetComponent<EnemyController>().id)
                {
                    currentEnemyID = target.GetComponent<EnemyController>().id;
                    damageMultiplier = 1;

                    // allowing the laser to start from 0 damage and build up to full damage
                    targetCountdown = 0.65f;
                }

                if (targetCountdown <= 0f)
                {
                    Laser();
                }

                // Both timers run down every frame, so a damage tick may already be due by the
                // time the warm-up ends.
                fireCountdown -= Time.deltaTime;
                targetCountdown -= Time.deltaTime;
            }
            else if (type == MainHandler.Tower.Sonic)
            {
                // The slow is applied every frame, while experience is granted only each time the
                // 0.8 s timer runs out.
                Sonic();

                if (fireCountdown <= 0f)
                {
                    HandleEXP();
                    fireCountdown = 0.8f;
                }

                fireCountdown -= Time.deltaTime;
            }
        }

    }

    /// <summary>
    /// While a wave is active, the wave number is added as experience each time more than 5 s have
    /// built up. In wave 4 a tower gains 4 exp roughly every 5 s, and the count starts over between
    /// waves.
    /// </summary>
    private void PassiveEXPHandler()
    {
        if (main.waveStatus == MainHandler.WaveStatus.Active)
        {
            passiveEXPCountdown += Time.deltaTime;
            if (passiveEXPCountdown > 5f)
            {
                exp += main.wave;
                passiveEXPCountdown = 0f;
            }
        }
        else
        {
            passiveEXPCountdown = 0f;
        }
    }

    /// <summary>
    /// Turns partToRotate toward the target around the vertical axis only, closing a turnSpeed ×
    /// deltaTime fraction of the gap each frame; at turnSpeed 10 and 60 fps that is about a sixth
    /// per frame. Tilt and roll are forced to zero.
    /// </summary>
    private void FindTarget()
    {
        Quaternion lookRotation = Quaternion.LookRotation(target.transform.position - transform.position);
        Vector3 rotation = Quaternion.Lerp(partToRotate.rotation, lookRotation, Time.deltaTime * turnSpeed).eulerAngles;
        partToRotate.rotation = Quaternion.Euler(0f, rotation.y, 0f);
    }

    /// <summary>
    /// Level 50 is the cap: from then on experience is held at 0 and maxExp at 0.
    /// </summary>
    private void LevelHandler()
    {
        if (level == 50)
        {
            exp = 0;
            maxExp = 0;
            return;
        }

        if (exp >= maxExp)
        {
            // Surplus experience carries across several levels in one frame. For example, at level
            // 1 with 600 exp, maxExp is 160, so the tower moves to level 2 with 440. Level 2 needs
            // 340, so it moves to level 3 with 100, and it gains 4 skill points.
            while (exp >= maxExp)
            {
                level++;
                exp -= maxExp;
                skillPoints += 2;
                maxExp = CalculateMaxEXP();

                // Every 10 levels you get to upgrade 
                if (level % 10 == 0)
                {
                    // get to pick your augament
                    DetermineAugament();
                    // The loop stops at the augment level, and any leftover experience stays in
                    // exp, which TransferStats copies to the replacement.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Adds the one-time bonus for the tier whose level was just reached, on top of the stats
    /// copied from the previous tower, and records augamentType. Any level that is not 10, 20, 30,
    /// 40 or 50 changes nothing.
    /// </summary>
    private void AddAugamentStats()
    {
        if (towerStatus == MainHandler.TowerStatus.Augament)
        {
            if (level == 10)
            {
                augamentType = 1;
                switch (type)
                {
                    case MainHandler.Tower.Cannon:
                        fireRate += 0.1f;
                        break;
                    case MainHandler.Tower.Railgun:
                        fireRate += 0.5f;
                        break;
                    case MainHandler.Tower.Laser:
                        fireRate += 0.5f;
                        break;
                    case MainHandler.Tower.Sonic:
                        slowPct -= 0.005f;
                        break;
                }
                return;
            }
            else if (level == 20)
            {
                augamentType = 2;
                switch (type)
                {
                    case MainHandler.Tower.Cannon:
                        damage += 5f;
                        break;
                    case MainHandler.Tower.Railgun:
                        damage += 10f;
                        break;
                    case MainHandler.Tower.Laser:
                        damage += 1f;
                        break;
                    case MainHandler.Tower.Sonic:
                        slowSpread += 3f;
                        break;
                }
                return;
            }
            else if (level == 30)
            {
                augamentType = 3;
                switch (type)
                {
                    case MainHandler.Tower.Cannon:
                        damage += 5f;
                        range += 0.25f;
                        break;
                    case MainHandler.Tower.Railgun:
                        fireRate += 0.2f;
                        break;
                    case MainHandler.Tower.Laser:
                        break;
                    case MainHandler.Tower.Sonic:
                        range += 0.5f;
                        break;
                }
                return;
            }
            else if (level == 40)
            {
                augamentType = 4;
                switch (type)
                {
                    case MainHandler.Tower.Cannon:
                        fireRate += 0.35f;
                        break;
                    case MainHandler.Tower.Railgun:
                        snapShot = true;
                        break;
                    case MainHandler.Tower.Laser:
                        break;
                    case MainHandler.Tower.Sonic:
                        break;
                }
                return;
            }
            else if (level == 50)
            {
                augamentType = 5;
                switch (type)
                {
                    case MainHandler.Tower.Cannon:
                        fireRate += 1f;
                        range += 0.5f;
                        damage += 15f;
                        break;
                    case MainHandler.Tower.Railgun:
                        fireRate += 0.5f;
                        range += 1.5f;
                        damage += 10f;
                        snapShot = true;
                        break;
                    case MainHandler.Tower.Laser:
                        fireRate += 0.5f;
                        range += 1f;
                        damage += 3f;
                        break;
                    case MainHandler.Tower.Sonic:
                        range += 1f;
                        slowPct -= 0.0075f;
                        slowSpread += 5f;
                        break;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Asks the map handler to replace this tower, at its own grid cell, with the prefab for tier
    /// level ÷ 10, so level 30 uses tier 3.
    /// </summary>
    private void DetermineAugament()
    {
        // stop targetting, if any to avoid null searching
        if (target != null)
        {
            GetComponentInChildren<RangeHandler>().StopTargetting(target.transform);
        }

        if (level == 10)
        {
            main.mapHandler.AugamentTower(main.GetPrefab(type, 1), gameObject, x, y);
        }
        else if (level == 20)
        {
            main.mapHandler.AugamentTower(main.GetPrefab(type, 2), gameObject, x, y);
        }
        else if (level == 30)
        {
            main.mapHandler.AugamentTower(main.GetPrefab(type, 3), gameObject, x, y);
        }
        else if (level == 40)
        {
            main.mapHandler.AugamentTower(main.GetPrefab(type, 4), gameObject, x, y);
        }
        else if (level == 50)
        {
            main.mapHandler.AugamentTower(main.GetPrefab(type, 5), gameObject, x, y);
        }
    }

    /// <summary>
    /// The experience needed to leave the current level: level 10 needs 10 × 25 × 10 = 2500, and
    /// level 49 needs 49 × 64 × 10 = 31360.
    /// </summary>
    private int CalculateMaxEXP()
    {
        return level * (15 + level) * 10;
    }

    /// <summary>
    /// Scales each gain by tower type. Railgun doubles it, Laser halves it with integer division so
    /// 5 becomes 2, and Cannon and Sonic take it as given. From level 50 on nothing is added.
    /// </summary>
    public void AddEXP(int amount)
    {
        if (level < 50)
        {
            switch (type)
            {
                case MainHandler.Tower.Cannon:
                    exp += amount;
                    break;
                case MainHandler.Tower.Railgun:
                    exp += (amount * 2);
                    break;
                case MainHandler.Tower.Laser:
                    exp += (amount / 2);
                    break;
                case MainHandler.Tower.Sonic:
                    exp += amount;
                    break;
            }
        }
    }

    /// <summary>
    /// Spawns bullets at the fire points, gives each one this tower and its share of the damage,
    /// and sets the countdown to the next volley. Every bullet seeks the current target.
    /// </summary>
    private void Shoot()
    {
        if (type == MainHandler.Tower.Cannon)
        {
            if (augamentType == 0 || augamentType == 1)
            {
                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();
                bullet.SetTowerHandler(this);
                bullet.damage = damage;
                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                fireCountdown = 1f / fireRate;
            }
            else if (augamentType == 2 || augamentType == 3)
            {
                // Tiers 2 and 3 fire from two barrels, each bullet carrying half the damage, so a
                // volley keeps the same total. Only the first bullet passes true to Seek.
                Transform firePoint2 = transform.Find("FirePoint2");

                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
                GameObject bulletGO2 = Instantiate(bulletPrefab, firePoint2.position, firePoint2.rotation);
                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();
                BulletHandler bullet2 = bulletGO2.GetComponent<BulletHandler>();

                bullet.SetTowerHandler(this);
                bullet2.SetTowerHandler(this);
                bullet.damage = damage / 2f;
                bullet2.damage = damage / 2f;

                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                if (bullet2 != null)
                {
                    bullet2.Seek(target.transform, false);
                }

                fireCountdown = 1f / fireRate;
            }
            else if (augamentType == 4)
            {
                // Tier 4 adds a third barrel, and each bullet carries a third of the damage.
                Transform firePoint2 = transform.Find("FirePoint2");
                Transform firePoint3 = transform.Find("FirePoint3");

                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
                GameObject bulletGO2 = Instantiate(bulletPrefab, firePoint2.position, firePoint2.rotation);
                GameObject bulletGO3 = Instantiate(bulletPrefab, firePoint3.position, firePoint3.rotation);
                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();
                BulletHandler bullet2 = bulletGO2.GetComponent<BulletHandler>();
                BulletHandler bullet3 = bulletGO3.GetComponent<BulletHandler>();

                bullet.SetTowerHandler(this);
                bullet2.SetTowerHandler(this);
                bullet3.SetTowerHandler(this);
                bullet.damage = damage / 3f;
                bullet2.damage = damage / 3f;
                bullet3.damage = damage / 3f;

                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                if (bullet2 != null)
                {
                    bullet2.Seek(target.transform, false);
                }

                if (bullet3 != null)
                {
                    bullet3.Seek(target.transform, false);
                }

                fireCountdown = 1f / fireRate;
            }
            else if (augamentType == 5)
            {
                // At tier 5 a single bullet carries a quarter of the damage, but the delay is
                // halved: fireRate 2 gives 0.25 s between shots.
                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();
                bullet.SetTowerHandler(this);
                bullet.damage = damage / 4f;

                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                fireCountdown = 0.5f / fireRate;
            }
        }
        else if (type == MainHandler.Tower.Railgun)
        {
            // For the Railgun, tiers 0 through 3 change only stats, not the firing pattern.
            if (augamentType >= 0 && augamentType < 4)
            {
                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();

                bullet.SetTowerHandler(this);
                bullet.damage = damage;

                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                fireCountdown = 1f / fireRate;
            }
            else if (augamentType == 4)
            {
                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);

                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();
                bullet.SetTowerHandler(this);
                bullet.damage = damage;

                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                // Delays alternate between short and full. With fireRate 1, shots come in pairs
                // 0.3 s apart, with 1 s between pairs.
                if (snapShot)
                {
                    fireCountdown = 0.3f;
                    snapShot = false;
                }
                else if (!snapShot)
                {
                    fireCountdown = 1f / fireRate;
                    snapShot = true;
                }
            }
            else if (augamentType == 5)
            {
                Transform firePoint2 = transform.Find("FirePoint2");

                GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
                GameObject bulletGO2 = Instantiate(bulletPrefab, firePoint2.position, firePoint2.rotation);
                BulletHandler bullet = bulletGO.GetComponent<BulletHandler>();
                BulletHandler bullet2 = bulletGO2.GetComponent<BulletHandler>();

                bullet.SetTowerHandler(this);
                bullet2.SetTowerHandler(this);
                bullet.damage = damage / 2f;
                bullet2.damage = damage / 2f;

                if (bullet != null)
                {
                    bullet.Seek(target.transform, true);
                }

                if (bullet2 != null)
                {
                    bullet2.Seek(target.transform, false);
                }

                if (snapShot)
                {
                    fireCountdown = 0.3f;
                    snapShot = false;
                }
                else if (!snapShot)
                {
                    fireCountdown = 1f / fireRate;
                    snapShot = true;
                }
            }
        }
    }

    /// <summary>
    /// Deals a damage tick when fireCountdown has run out, then redraws the beam to the target on
    /// every call, whether or not damage was dealt.
    /// </summary>
    private void Laser()
    {
        if (fireCountdown <= 0f)
        {
            // From tier 3, damage grows with each tick on the same enemy as floor(2 ×
            // multiplier^1.5 + damage). With damage 3 the first tick deals 5 and the fourth deals
            // 2 × 8 + 3 = 19.
            if (augamentType >= 3)
            {
                target.GetComponent<EnemyController>().hp -= Mathf.FloorToInt((2 * Mathf.Pow(damageMultiplier, 1.5f)) + damage);
            }
            else
            {
                target.GetComponent<EnemyController>().hp -= damage;
            }

            if (augamentType >= 4)
            {
                target.GetComponent<EnemyController>().Slow(0.65f);
            }

            // At the same fireRate, ticks come twice as often as Cannon or Railgun shots; fireRate
            // 1 gives 0.5 s between ticks.
            fireCountdown = 0.5f / fireRate;
            damageMultiplier++;

            HandleEXP();
        }

        // Line between target and the firepoint
        laserLine.SetPosition(0, firePoint.position);
        // The beam ends 0.5 units above the target's pivot.
        laserLine.SetPosition(1, new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, target.transform.position.z));

        if (!laserLine.enabled)
        {
            laserLine.enabled = true;
        }

        // If In game sound is enabled, play audio
        if (PlayerPrefs.GetInt("ingamesound") == 1)
        {
            AudioSource.PlayClipAtPoint(main.laserSound, transform.position);
        }
    }

    /// <summary>
    /// Applies slowPct to every enemy in targets, skipping entries that are null.
    /// </summary>
    private void Sonic()
    {
        foreach (Transform t in targets)
        {
            if (t != null)
            {
                t.GetComponent<EnemyController>().Slow(slowPct);
            }
        }
    }

    /// <summary>
    /// Awards experience from the single target if there is one, and otherwise once for each enemy
    /// type present in targets. Each type's base is floor(k × wave^1.85 + c); for a Trojan in wave
    /// 10, 10^1.85 ≈ 70.8, so floor(7.08 + 5) = 12. AddEXP then scales the result by tower type.
    /// </summary>
    public void HandleEXP()
    {
        if (target != null)
        {
            EnemyController script = target.GetComponent<EnemyController>();

            // In debug mode without a simulated wave, every call grants 10000 whatever the enemy.
            if (main.debug && !main.waveHandler.simulateWave)
            {
                AddEXP(10000); 
            }
            else if (script.hp <= 0f)
            {
                if (script.enemyType == MainHandler.EnemyType.Trojan)
                {
                    AddEXP(Mathf.CeilToInt((Mathf.FloorToInt((0.1f * Mathf.Pow(main.wave, 1.85f)) + 5) * 0.05f) + Mathf.FloorToInt((0.1f * Mathf.Pow(main.wave, 1.85f)) + 5)));
                }
                else if (script.enemyType == MainHandler.EnemyType.Ghost)
                {
                    AddEXP(Mathf.CeilToInt((Mathf.FloorToInt((0.14f * Mathf.Pow(main.wave, 1.85f)) + 5) * 0.05f) + Mathf.FloorToInt((0.14f * Mathf.Pow(main.wave, 1.85f)) + 5)));
                }
                else if (script.enemyType == MainHandler.EnemyType.FAT)
                {
                    AddEXP(Mathf.CeilToInt((Mathf.FloorToInt((0.165f * Mathf.Pow(main.wave, 1.85f)) + 3) * 0.05f) + Mathf.FloorToInt((0.165f * Mathf.Pow(main.wave, 1.85f)) + 3)));
                }
                else if (script.enemyType == MainHandler.EnemyType.Worm)
                {
                    AddEXP(Mathf.CeilToInt((Mathf.FloorToInt((0.095f * Mathf.Pow(main.wave, 1.85f)) + 2) * 0.05f) + Mathf.FloorToInt((0.095f * Mathf.Pow(main.wave, 1.85f)) + 2)));
                }
            }
            else
            {
                // A hit that does not kill gives only the base amount.
                if (script.enemyType == MainHandler.EnemyType.Trojan)
                {
                    AddEXP(Mathf.FloorToInt((0.1f * Mathf.Pow(main.wave, 1.85f)) + 5));
                }
                else if (script.enemyType == MainHandler.EnemyType.Ghost)
                {
                    AddEXP(Mathf.FloorToInt((0.14f * Mathf.Pow(main.wave, 1.85f)) + 5));
                }
                else if (script.enemyType == MainHandler.EnemyType.FAT)
                {
                    AddEXP(Mathf.FloorToInt((0.165f * Mathf.Pow(main.wave, 1.85f)) + 3));
                }
                else if (script.enemyType == MainHandler.EnemyType.Worm)
                {
                    AddEXP(Mathf.FloorToInt((0.095f * Mathf.Pow(main.wave, 1.85f)) + 2));
                }
            }
        }
        else if (targets.Count > 0)
        {
            // Each enemy type counts once per call, however many of that type are in range, so
            // three Worms grant the same as one.
            bool hasTrojan = false;
            bool hasGhost = false;
            bool hasFAT = false;
            bool hasWorm = false;

            foreach(Transform t in targets)
            {
                if (t != null)
                {
                    if (t.gameObject.GetComponent<EnemyController>().enemyType == MainHandler.EnemyType.Trojan)
                    {
                        hasTrojan = true;
                    }
                    else if (t.gameObject.GetComponent<EnemyController>().enemyType == MainHandler.EnemyType.Ghost)
                    {
                        hasGhost = true;
                    }
                    else if (t.gameObject.GetComponent<EnemyController>().enemyType == MainHandler.EnemyType.FAT)
                    {
                        hasFAT = true;
                    }
                    else if (t.gameObject.GetComponent<EnemyController>().enemyType == MainHandler.EnemyType.Worm)
                    {
                        hasWorm = true;
                    }
                }
            }

            if (hasTrojan)
            {
                AddEXP(Mathf.FloorToInt((0.1f * Mathf.Pow(main.wave, 1.85f)) + 5));
            }
            
            if (hasGhost)
            {
                AddEXP(Mathf.FloorToInt((0.14f * Mathf.Pow(main.wave, 1.85f)) + 5));
            }

            if (hasFAT)
            {
                AddEXP(Mathf.FloorToInt((0.165f * Mathf.Pow(main.wave, 1.85f)) + 3));
            }

            if (hasWorm)
            {
                AddEXP(Mathf.FloorToInt((0.095f * Mathf.Pow(main.wave, 1.85f)) + 2));
            }
        }
    }

    /// <summary>
    /// Copies this tower's stats, progress, timer and grid cell onto a replacement. target,
    /// targets, augamentType and towerName are not copied, and attributeCounter becomes the same
    /// array in both towers.
    /// </summary>
    public void TransferStats(TowerHandler _towerHandler)
    {

        // Transfer stats
        _towerHandler.range = range;
        _towerHandler.fireRate = fireRate;
        _towerHandler.damage = damage;
        _towerHandler.slowPct = slowPct;
        _towerHandler.slowSpread = slowSpread;
        _towerHandler.targeting = targeting;
        _towerHandler.id = id;
        _towerHandler.type = type;
        _towerHandler.cost = cost;
        _towerHandler.level = level;
        _towerHandler.exp = exp;
        _towerHandler.maxExp = maxExp;
        _towerHandler.skillPoints = skillPoints;
        _towerHandler.attributeCounter = attributeCounter;
        _towerHandler.fireCountdown = fireCountdown;
        _towerHandler.totalMoneySpent = totalMoneySpent;
        _towerHandler.waveBuiltOn = waveBuiltOn;

        _towerHandler.SetX(x);
        _towerHandler.SetY(y);
    }

    public int CalculateSellCost()
    {
        // If built on the wave, return all the money, otherwise return only 60%
        if (waveBuiltOn == main.wave)
        {
            return totalMoneySpent;
        }

        // The cast truncates, so 250 spent sells for 150 and 99 spent sells for 59.
        return (int)(totalMoneySpent * 0.6f);
    }

    public void SetX(int num) { x = num; }
    public void SetY(int num) { y = num; }
    public int GetX() { return x; }
    public int GetY() { return y; }
}
