using UnityEngine;

/// <summary>
/// The trigger around a tower (child "Range") or an enemy (child "EnemyRange"), kept sized by its
/// owner's range. A tower's range collects the enemies it may shoot; an enemy's range stops it at
/// the core or at the shield generator it is heading for.
/// </summary>
public class RangeHandler : MonoBehaviour
{
    private TowerHandler tower;
    private EnemyController enemy;

    void Awake()
    {
        tower = GetComponentInParent<TowerHandler>();
        enemy = GetComponentInParent<EnemyController>();
    }

    void Update()
    {
        // The trigger is a sphere of radius 0.5, so a scale of twice the range gives that range.
        float range = tower != null ? tower.range : enemy.range;
        transform.localScale = new Vector3(range * 2, transform.localScale.y, range * 2);

        // A target destroyed by a kill never leaves the trigger, so the next one in range takes its
        // place here.
        if (tower != null && tower.target == null)
        {
            TakeNextTarget();
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (tower != null)
        {
            // A tower still being dragged from its slot does not target anything.
            if (tower.isSet && col.gameObject.tag == "Enemy" && !tower.targets.Contains(col.transform))
            {
                tower.targets.Add(col.transform);
                col.GetComponent<EnemyController>().targetedByTower = true;
                if (tower.target == null)
                {
                    tower.target = col.gameObject;
                }
            }
        }
        else if (enemy != null)
        {
            if (col.gameObject.tag == "Core")
            {
                Reach("Core");
            }
            else if (col.gameObject.tag == "ShieldGen")
            {
                // Only the generator the enemy is heading for stops it; it walks past the others.
                ShieldGenHandler shieldGen = col.GetComponentInParent<ShieldGenHandler>();
                if (shieldGen.isSet && shieldGen.targetPath == enemy.target)
                {
                    enemy.targetShieldGen = shieldGen.id;
                    Reach("ShieldGen");
                }
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (tower != null && col.gameObject.tag == "Enemy")
        {
            StopTargetting(col.transform);
        }
    }

    private void Reach(string targetTag)
    {
        enemy.inRange = true;
        enemy.targetTag = targetTag;

        // A Ghost moves itself rather than by its agent.
        if (enemy.enemyType == MainHandler.EnemyType.Ghost)
        {
            enemy.reached = true;
        }
        else
        {
            enemy._navMeshAgent.isStopped = true;
        }
    }

    /// <summary>
    /// Drops t from the tower's targets; when it was the target, the next enemy in range follows.
    /// </summary>
    public void StopTargetting(Transform t)
    {
        tower.targets.Remove(t);
        if (t != null)
        {
            t.GetComponent<EnemyController>().targetedByTower = false;
        }

        if (tower.target == null || tower.target.transform == t)
        {
            TakeNextTarget();
        }
    }

    /// <summary>
    /// The first enemy still in range becomes the tower's target, or none.
    /// </summary>
    private void TakeNextTarget()
    {
        tower.targets.RemoveAll(x => x == null);
        tower.target = tower.targets.Count > 0 ? tower.targets[0].gameObject : null;
    }
}
