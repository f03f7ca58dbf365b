/*
 * Gives the mech boss a close-range shove in place of a projectile. singleShot, overriding a
 * ShootBase hook, plays the fire sound and finds every entity on the target mask within 1.5 units
 * of the last target location. It launches each of them away from the boss and shows a hit
 * particle on it. Damage is 0, so the attack only moves units, and the remaining hooks are left
 * empty.
 */
using UnityEngine;

public class MechBossKnockback : ShootBase
{ 
    private Object _particleShoot;
    private Object _particleHit;

    //loads resources and gears start modes
    protected override void preloadVirtual()
    {
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    }

    private void Awake()
    {
        FireRate = 1.0f;
        Burst = 1;
        Cooldown = 0.8f;
        BulletLife = 0.05f;
        BulletSpeed = 8.0f;
        BulletHoming = 20.0f;
        BulletIntercept = false;
        TargetRange = 2.0f;
        TargetArc = 180;
        Damage = 0;
        // There is one origin, below and in front of the boss.
        ShotOrigin.Add(new Vector3(1.5f, -3.5f));

        base.Awake();
        _shotDelay = 0.05f;
    }

    // Use this for initialization
    void Start(){
        base.Start();
    }

    // Update is called once per frame
    void Update(){        
    }

    void FixedUpdate(){        
        base.FixedUpdate();
    }  

    public override void OnBeforeShoot(Vector3 origin)
    {
        float enemyX = base.gameObject.transform.position.x + _spriteOffset.x;
        float enemyY = base.gameObject.transform.position.y + _spriteOffset.y;
        Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + offset.x;
        float targetY = _currentTarget.transform.position.y + offset.y;

        float angle = Mathf.Atan2(targetY - enemyY, targetX - enemyX);

        enemyX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        enemyY = _spriteOffset.y + origin.y;
    }

    public override void OnAfterShoot()
    {
    } 

    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        // Hits are gathered around the target's last location, not around the boss, in a 1.5 unit
        // radius. They are limited to the layers getTargetMask returns for this boss.
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(lastTargetLoc, 1.5f, TargetFunctions.getTargetMask(this.gameObject));

        foreach (Collider2D collider in hitColliders)
        {
            // Colliders without an Entity component are ignored.
            if (collider.GetComponent<Entity>() != null)
            {
                CollisionControl2D control = collider.GetComponent<CollisionControl2D>();

                float enemyX = base.gameObject.transform.position.x + _spriteOffset.x;
                float enemyY = base.gameObject.transform.position.y + _spriteOffset.y;
                Vector2 offset = TargetFunctions.getSpriteOffset(collider.gameObject);
                float targetX = collider.gameObject.transform.position.x + offset.x;
                float targetY = collider.gameObject.transform.position.y + offset.y;

                // Only the horizontal sign of the angle is used. A target to the right of the boss
                // gets velocity (16, 18); one to the left gets (-16, 18).
                float angle = Mathf.Atan2(targetY - enemyY, targetX - enemyX);

                control.setVelocityX(16.0f * Mathf.Sign(Mathf.Cos(angle)));
                control.setVelocityY(18.0f);

                // Units with a CharControl also receive AddKnockback(0.7).
                if (collider.GetComponent<CharControl>())
                {
                    collider.GetComponent<CharControl>().AddKnockback(0.7f);
                }

                // The hit particle is placed at each launched unit and parented to GameStage, so
                // it stays where the hit happened instead of following the unit.
                GameObject destr = (GameObject)GameObject.Instantiate(_particleHit, collider.gameObject.transform.position, new Quaternion());
                destr.transform.SetParent(GameObject.Find("GameStage").transform);
                destr.name = "BulletDestroyParticle";
                ParticleSystem destrPar = destr.GetComponent<ParticleSystem>();
                destrPar.Play();
                destrPar.GetComponent<Renderer>().sortingLayerName = "Animations";
                destr.AddComponent<ParticleAutoDestroy>();
            }
        }
    }
  
    protected override void modifyBullet(GameObject bullet)
    {
    }

    //called when a bullet hits a player
    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
    }

    //called when entity gets hit
    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }
}
