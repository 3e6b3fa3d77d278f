/*
 * Runs one enemy. Start sets hp, speed, damage and attack rate from the wave number and enemy
 * type. Each Update applies any slow, moves toward target, destroys the enemy at zero hp, updates
 * the health bar, picks a new target when MapHandler rejects the current one, and attacks on a
 * countdown while inRange is true. Trojan, FAT and Worm path with the NavMeshAgent, while a Ghost
 * flies straight until reached. On death the enemy pays out by type and leaves the wave's list and
 * counters, and Worms of type 0 or 1 split.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class EnemyController : MonoBehaviour
{
    //Navigation
    MainHandler main;
    public NavMeshAgent _navMeshAgent;

    //Health Bar
    [SerializeField] public GameObject healthObj;
    public Image healthBar;

    //Targeting
    public Vector3 target;
    public string targetTag;
    public int targetShieldGen;

    //Debuffs
    public enum Debuff {None, Slow};
    public Debuff debuff = Debuff.None;
    private float percentage = 1.0f;

    //Attack
    private float atkCountdown = 0.0f;

    [Header("Enemy Attributes")]
    public int id;
    public float hp;
    private float startHP;
    public MainHandler.EnemyType enemyType;
    public float range;
    public int damage;
    public float attackRate;
    public float movementSpd;
    private Transform rangeObj;
    [HideInInspector] public Vector3 deathSpot;
    [HideInInspector] public bool reached;
    [HideInInspector] public bool inCube;

    public int wormType;

    [HideInInspector] public bool inRange;
    public bool targetedByTower;

	void Awake()
	{
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
        _navMeshAgent = GetComponent<NavMeshAgent>();
	}

	void Start()
	{
        rangeObj = transform.Find("EnemyRange");

        if (enemyType == MainHandler.EnemyType.Trojan)
        {
            // At wave 1 a Trojan gets hp = floor(0.032 + 15) = 15, speed = sqrt(0) + 0.9 = 0.9,
            // damage = floor(0.015 + 1) = 1 and an attack rate of 1.
            startHP = Mathf.FloorToInt((0.032f * Mathf.Pow(main.wave, 2.25f)) + 15);
            hp = startHP;

            movementSpd = (Mathf.Sqrt(0.00092f * (main.wave - 1))) + 0.9f;
            _navMeshAgent.speed = movementSpd;

            damage = Mathf.FloorToInt((0.015f * Mathf.Pow(main.wave, 1.32f)) + 1);

            attackRate = (3.8e-5f * Mathf.Pow(main.wave - 1, 2)) + 1;
        }
        else if (enemyType == MainHandler.EnemyType.Ghost)
        {
            startHP = Mathf.FloorToInt((0.0195f * Mathf.Pow(main.wave, 2.25f)) + 10);
            hp = startHP;

            movementSpd = (Mathf.Sqrt(0.00101f * (main.wave - 1))) + 0.75f;
            _navMeshAgent.speed = movementSpd;

            damage = Mathf.FloorToInt((0.015f * Mathf.Pow(main.wave, 1.32f)) + 1);

            attackRate = (3.8e-5f * Mathf.Pow(main.wave - 1, 2)) + 1;
        }
        else if (enemyType == MainHandler.EnemyType.FAT)
        {
            startHP = Mathf.FloorToInt((0.045f * Mathf.Pow(main.wave, 2.56f)) + 300);
            hp = startHP;

            // For FAT the 0.35 sits inside the square root, so at wave 1 the speed is sqrt(0.35),
            // about 0.59.
            movementSpd = Mathf.Sqrt(0.00054f * (main.wave - 1) + 0.35f);
            _navMeshAgent.speed = movementSpd;

            damage = Mathf.FloorToInt((0.014f * Mathf.Pow(main.wave, 1.32f)) + 10);

            // A FAT starts at an attack rate of 0.5, which is one hit every 2 seconds.
            attackRate = (4.3e-5f * Mathf.Pow(main.wave - 1, 2)) + 0.5f;
        }
        else if (enemyType == MainHandler.EnemyType.Worm)
        {
            // Split worms get a share of the base health. At wave 1 the base is floor(0.0145 + 10)
            // = 10, so with integer division type 1 gets 5 and type 2 gets 3.
            if (wormType == 0)
            {
                startHP = Mathf.FloorToInt((0.0145f * Mathf.Pow(main.wave, 2.24f)) + 10);
            }
            else if (wormType == 1)
            {
                startHP = Mathf.FloorToInt((0.0145f * Mathf.Pow(main.wave, 2.24f)) + 10) / 2;
            }
            else if (wormType == 2)
            {
                startHP = Mathf.FloorToInt((0.0145f * Mathf.Pow(main.wave, 2.24f)) + 10) / 3;
            }

            // At wave 1 a worm's speed is sqrt(1.2), about 1.10.
            movementSpd = Mathf.Sqrt(0.00109f * (main.wave - 1) + 1.2f);
            hp = startHP;
            _navMeshAgent.speed = movementSpd;

            damage = Mathf.FloorToInt((0.015f * Mathf.Pow(main.wave, 1.32f)) + 1);

            attackRate = (3.8e-5f * Mathf.Pow(main.wave - 1, 2)) + 1;
        }
	}

	void Update()
	{
        DebuffManager();

        FollowTarget();

        CheckEnemy();

        HealthBarHandler();

        // The range object is sized to a diameter of 2 * range and kept hidden.
        rangeObj.localScale = new Vector3(range * 2, 0, range * 2);
        rangeObj.gameObject.GetComponent<MeshRenderer>().enabled = false;

        // When CheckTarget rejects the target, a new one comes from DetermineTarget and targetTag
        // is cleared. HitTarget then deals no damage until the tag is set again. A Ghost starts
        // flying again, and other types restart their agent.
        if (!main.mapHandler.CheckTarget(target))
        {
            target = main.mapHandler.DetermineTarget();
            targetTag = null;

            if (enemyType == MainHandler.EnemyType.Ghost)
            {
                reached = false;
            }
            else
            {
                _navMeshAgent.isStopped = false;
            }
        }

        // inRange is never set in this class.
        if (!inRange)
        {
            return;
        }

        // The countdown starts at 0, so the first hit lands on the first frame in range. After
        // that it waits 1 / attackRate seconds, for example 2 seconds at rate 0.5. The countdown
        // does not run while the enemy is out of range.
        if (atkCountdown <= 0f)
        {
            HitTarget();
            atkCountdown = 1f / attackRate;
        }

        atkCountdown -= Time.deltaTime;
    }

    void OnTriggerEnter(Collider col)
    {
        // Only Ghosts track whether they are inside a PlayerCube trigger.
        if (enemyType == MainHandler.EnemyType.Ghost)
        {
            if (col.gameObject.tag == "PlayerCube")
            {
                inCube = true;
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (enemyType == MainHandler.EnemyType.Ghost)
        {
            if (col.gameObject.tag == "PlayerCube")
            {
                inCube = false;
            }
        }
    }

    private void HealthBarHandler()
    {
        if (hp < startHP)
        {
            healthObj.SetActive(true);
            // The fill is the fraction of health left, so 7.5 of 15 shows half a bar. At full
            // health the bar is hidden.
            healthBar.fillAmount = hp / startHP;
        }
        else
        {
            healthObj.SetActive(false);
        }
    }

	private void CheckEnemy()
    {
        if (hp <= 0)
        {
            DestroyEnemy();
        }
    }

    private void HitTarget()
    {
        // Core damage goes straight to the core's hp. Shield generator damage applies only if
        // GetShieldGen finds the generator with targetShieldGen.
        if (targetTag != null)
        {
            if (targetTag == "Core")
            {
                main.coreHandler.hp -= damage;
            }
            else if (targetTag == "ShieldGen")
            {
                if (main.mapHandler.GetShieldGen(targetShieldGen) != null)
                {
                    main.mapHandler.GetShieldGen(targetShieldGen).GetComponent<ShieldGenHandler>().hp -= damage;
                }
            }
        }
    }

    private void DestroyEnemy()
    {
        if (enemyType == MainHandler.EnemyType.Trojan)
        {
            // At wave 10 a Trojan pays floor(0.022 * 10^2.1 + 5) = floor(7.77) = 7.
            main.money += Mathf.FloorToInt((0.022f * Mathf.Pow(main.wave, 2.10f)) + 5);
        }
        else if (enemyType == MainHandler.EnemyType.Ghost)
        {
            main.money += Mathf.FloorToInt((0.024f * Mathf.Pow(main.wave, 2.10f)) + 5);
        }
        else if (enemyType == MainHandler.EnemyType.FAT)
        {
            main.money += Mathf.FloorToInt((0.034f * Mathf.Pow(main.wave, 2.10f)) + 50);
        }
        else if (enemyType == MainHandler.EnemyType.Worm)
        {
            main.money += Mathf.FloorToInt((0.0052f * Mathf.Pow(main.wave, 2.10f)) + 5);

            // deathSpot is recorded first because WormSpawnLocation scatters the split worms
            // around it.
            deathSpot = transform.position;

            if (wormType < 2)
            {
                WormDeathDuplication();
            }
        }
        // The enemy leaves the list and both counters before the object is destroyed.
        main.waveHandler.enemyList.Remove(gameObject);
        main.waveHandler.numOfEnemiesOnField--;
        main.uiHandler.enemiesCount--;
        Destroy(gameObject);
    }

    /// <summary>
    /// A type 0 worm splits into 2 type 1 worms, and each of those splits into 3 type 2 worms. One
    /// type 0 worm can therefore yield 8 more worms in total.
    /// </summary>
    private void WormDeathDuplication()
    {
        if (wormType == 0)
        {
            for (int i = 0; i < 2; i++)
            {
                Vector3 spawnLocation = WormSpawnLocation();
                main.waveHandler.SpawnEnemy(main.GetPrefab(MainHandler.EnemyType.Worm, 1), spawnLocation);
            }
        }
        else if (wormType == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                Vector3 spawnLocation = WormSpawnLocation();
                main.waveHandler.SpawnEnemy(main.GetPrefab(MainHandler.EnemyType.Worm, 2), spawnLocation);
            }
        }
    }

    /// <summary>
    /// Picks a random point within 0.5 of the death spot on x and z at height 0.5 and casts a ray
    /// upward. It retries while the ray hits a PlayerCube or a Tower, so the worm does not spawn
    /// under either.
    /// </summary>
    private Vector3 WormSpawnLocation()
    {
        float x = Random.Range(deathSpot.x - 0.5f, deathSpot.x + 0.5f);
        float y = 0.5f;
        float z = Random.Range(deathSpot.z - 0.5f, deathSpot.z + 0.5f);
        Vector3 spawnVec = new Vector3(x,y,z);
        RaycastHit hit;
        bool isHit = Physics.Raycast(spawnVec, Vector3.up, out hit);
        while (isHit && hit.transform.gameObject.tag == "PlayerCube" || isHit && hit.transform.gameObject.tag == "Tower")
        {
            x = Random.Range(deathSpot.x - 0.5f, deathSpot.x + 0.5f);
            z = Random.Range(deathSpot.z - 0.5f, deathSpot.z + 0.5f);
            spawnVec = new Vector3(x,y,z);
            isHit = Physics.Raycast(spawnVec, Vector3.up, out hit);
        }
        return spawnVec;
    }

    public void FollowTarget()
    {   
        if (enemyType == MainHandler.EnemyType.Trojan || enemyType == MainHandler.EnemyType.FAT || enemyType == MainHandler.EnemyType.Worm)
        {
            _navMeshAgent.SetDestination(target);
        }
        else if (enemyType == MainHandler.EnemyType.Ghost)
        {
            if (!reached)
            {
                // A Ghost flies straight through everything and ignores the navmesh; it moves at
                // its agent's speed, which carries a slow.
                transform.forward = Vector3.RotateTowards(transform.forward, target - transform.position, Time.deltaTime, 0.0f);
                transform.position = Vector3.MoveTowards(transform.position, target, _navMeshAgent.speed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Speed is recomputed every frame. With no debuff it is movementSpd. With Slow it is
    /// movementSpd * percentage while targetedByTower is true. Once the enemy is no longer
    /// targeted, percentage resets to 1 and the debuff clears.
    /// </summary>
    private void DebuffManager()
    {
        if (debuff == Debuff.None)
        {
            _navMeshAgent.speed = movementSpd;
        }
        else
        {
            if (targetedByTower == true)
            {
                if (debuff == Debuff.Slow)
                {
                    _navMeshAgent.speed = movementSpd * percentage;
                }
            }
            else
            {
                percentage = 1.0f;
                debuff = Debuff.None;
            }
        }
    }

    /// <summary>
    /// This clears the debuff but not percentage, so a later weaker slow is still compared against
    /// the old lower value.
    /// </summary>
    public void NoDebuff()
    {
        debuff = Debuff.None;
    }
	
	public void Slow(float _percentage)
    {
        // Only the strongest slow is kept. Slows of 0.7 then 0.8 leave percentage at 0.7.
        if (_percentage < percentage)
        {
            percentage = _percentage;
        }
        debuff = Debuff.Slow;
    }

    public void SetID(int _id)
    {
        id = _id;
    }

    public int GetID()
    {
        return id;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
