/*
 * Moves a projectile toward its target each frame and applies its damage on arrival. Seek sets the
 * target and whether the hit earns experience, and SetTowerHandler supplies the tower that
 * receives it. The mesh is hidden from Start, and the object destroys itself on a hit or when the
 * target is gone.
 */
using UnityEngine;
 
public class BulletHandler : MonoBehaviour {
    private MainHandler main;
    public float speed = 70f;
    private Transform target;
    private bool giveExp = true;
    private TowerHandler towerHandler;
 
    public float damage;
 
    public GameObject impactEffect;
    public AudioClip shootSound;
 
    private void Awake() {
        main = GameObject.Find("MainHandlerInstance").GetComponent<MainHandler>();
    }
 
    private void Start() {
        GetComponent<MeshRenderer>().enabled = false;
    }
 
    public void Seek(Transform _target, bool _giveExp) {
        target = _target;
        giveExp = _giveExp;
    }
 
    public void SetTowerHandler(TowerHandler _towerHandler) {
        towerHandler = _towerHandler;
    }
 
    private void Update() {
        if(target == null) {
            Destroy(gameObject);
            return;
        }
 
        Vector3 dir = target.position - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;
        // Hits when the remaining distance fits within this frame's step; at speed 70 and a 0.02 s
        // frame the step is 1.4 units, so the hit happens before the bullet can overshoot.
        if(dir.magnitude <= distanceThisFrame) {
            HitTarget();
            return;
        }
        transform.Translate(dir.normalized * distanceThisFrame, Space.World);
    }
    
    private void HitTarget() {
        EnemyController enemy = target.GetComponentInParent<EnemyController>();
        if(PlayerPrefs.GetInt("ingamesound") == 1) {
            AudioSource.PlayClipAtPoint(shootSound, transform.position);
        }
        
        // The damage is taken off the EnemyController found on the target or its parents;
        // HandleEXP needs SetTowerHandler to have run whenever giveExp is true.
        enemy.hp -= damage;
        if(giveExp) {
            towerHandler.HandleEXP();
        }
        Destroy(gameObject);
    }
 
}
