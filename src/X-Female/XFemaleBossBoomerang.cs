/*
 * Drives a boss boomerang attack: a spinning projectile flies out, and on hitting a unit, timing
 * out or being destroyed it turns round and homes back to the boss, which removes it once it is
 * within one unit. OnBeforeShoot shows a muzzle particle, tells EnemyAIBase to stop and fire, and
 * plays the throw animation; OnAfterShoot and Activate(true) let the AI resume. modifyBullet hides
 * the bullet's own sprite and attaches a rotating Spinner child that shows it instead. doReturn
 * records each returning bullet in _returning, and Update scans that map every frame to collect
 * bullets that have come back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class XFemaleBossBoomerang : ShootBase {

    private Dictionary<Bullet, int> _bounces = new Dictionary<Bullet, int>();
    // basic bullet behavior
    private Sprite _spriteBullet = null;

    private UnityEngine.Object _particleShoot;
    /// <summary>
    /// Maps each returning bullet to true; doReturn adds entries, and Update removes them when the
    /// bullet reaches the boss.
    /// </summary>
    private Dictionary<Bullet, bool> _returning = new Dictionary<Bullet, bool>();

    private bool _isActive = false;

    public void Activate(bool b) {
	    _isActive = b;
	    _currentCooldown = Cooldown;
	    _currentBurst = 0.0f;
	    _currentRate = FireRate;

	    // Only enabling hands control back to the AI; disabling just stops firing.
	    if (!b) return;

	    gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
    }
	
    protected override void preloadVirtual() {
        // basic bullet behavior.
        _spriteBullet = AssetManager.Instance.LoadSprite("Sprites/Humans/Bosses/XenoFemale/spin");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

        // shootbase
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

        if (!GameManager.Instance.GameStarted)
        {
            var obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(_particleShoot);
            UnityEngine.GameObject.Destroy(obj.GetComponent<AudioSource>());
            UnityEngine.GameObject.Destroy(obj, 0.016f);
        }
    }

    private void Awake()
    {
        FireRate = 1.0f;
        Burst = 1;
        Cooldown = 3f;
        // Multiple objects

        BulletLife = 2;
        BulletSpeed = 7;
        BulletHoming = 0;
        BulletRecoil = 0;
        BulletIntercept = false;
        TargetRange = 18;
        TargetArc = 180;
        Damage = 10;
        // A single sub-shot from origin (1, 0, 0).
        Multishots.Add(0);
        ShotOrigin.Add(new Vector3(1, 0, 0));
        base.Awake();
        _shotDelay = 0.33f;
        // Set after base.Awake, so these are the values in effect once the base setup has run.
        _shotClampAngle = 5f;
    }
	
    private void Start()
    {
		// don't forget to call this
        base.Start();
    }

    private void Update()
    {
        // remove if exist
        Bullet dBullet = null;
        // At most one bullet is removed per frame: the loop breaks at the first match, and removal
        // waits until after the loop because a Dictionary cannot be changed while it is
        // enumerated.
        foreach (KeyValuePair<Bullet, bool> e in _returning)
        {
            // A key that Unity reports as null because it was destroyed is skipped.
            if (e.Key != null && GOMacros.getDistanceTo(e.Key.gameObject, gameObject) <= 1)
            {
                dBullet = e.Key;
                // The bullet is hidden first because Destroy only takes effect at the end of the
                // frame.
                GOMacros.SetVisible(e.Key.gameObject, false);
                UnityEngine.Object.Destroy(e.Key.gameObject);
                break;
            }
        }
        if (dBullet != null)
        {
            _returning.Remove(dBullet);
        }
    }

    void FixedUpdate ()
    {
	    if (!_isActive) return;
	    base.FixedUpdate ();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float objx = gameObject.transform.position.x + _spriteOffset.x;
        float objy = gameObject.transform.position.y + _spriteOffset.y;

        Vector2 vec2 = TargetFunctions.getSpriteOffset(_currentTarget);
        float unitx = _currentTarget.transform.position.x + vec2.x;
        float unity = _currentTarget.transform.position.y + vec2.y;
        // The muzzle particle is placed at the shot origin mirrored to the target's side; for a
        // target on the left, cos(dir) < 0, so origin x 1 becomes -1 plus the sprite offset.
        float dir = Mathf.Atan2(unity - objy, unitx - objx);

        // Adjust shot origin from sprite to bullet origin
        objx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(dir));
        objy = _spriteOffset.y + origin.y;

        // create a cosmetic shoot particle
        var particle = Instantiate(_particleShoot) as GameObject;
        // Parented to the boss, so it moves with it.
        particle.transform.SetParent(gameObject.transform);
        particle.transform.localPosition = new Vector3(objx, objy);
        particle.name = "EnemyShootParticle";

        var ps = particle.GetComponent<ParticleSystem>();
        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        particle.AddComponent<ParticleAutoDestroy>();

        // The AI halts for the throw; OnAfterShoot calls ResumeAfterFire to release it.
        gameObject.GetComponent<EnemyAIBase>().StopAndFire();
	    PlayShootAnimator("BoomerangAttack");
    }

    // bullet modifier - default: changes spawn position
    protected override void modifyBullet(GameObject bullet)
    {
        bullet.transform.RotateAroundLocal(Vector3.forward, -90 * Mathf.Deg2Rad);
        bullet.GetComponent<Bullet>().SpriteAngle = -90;
        bullet.GetComponent<SpriteRenderer>().sprite = _spriteBullet;
        // The sprite is set only to measure its bounds; a 3 by 2 unit sprite would give a 1.98 by
        // 1.32 collider. The sprite is then cleared, so the bullet itself draws nothing.
        Vector2 vec2 = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
        bullet.GetComponent<BoxCollider2D>().size = vec2 * 0.66f;
        bullet.GetComponent<SpriteRenderer>().sprite = null; // so no need for add ptcl func in bullet
        GOMacros.SetScale(bullet.gameObject, 1f, 1f, 1f);

        Bullet b = bullet.GetComponent<Bullet>();
        // Smoke and trail are stopped and cleared, so only the spinner child shows.
        b.ParticleSmoke.Stop();
        b.ParticleSmoke.Clear();
        b.ParticleTrail.Stop();
        b.ParticleTrail.Clear();

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        bullet.GetComponent<Bullet>().SourceShoot(this);

        // create spinner bit
        GameObject s = new GameObject();
        s.name = "Spinner";
        s.transform.SetParent(bullet.transform);
        s.transform.localPosition = Vector3.zero;
        s.AddComponent<SpriteRenderer>().sprite = _spriteBullet;
        s.GetComponent<SpriteRenderer>().sortingLayerName = "Animations";
        s.GetComponent<SpriteRenderer>().sortingOrder = 1;
        // The spin direction is fixed from the bullet's x velocity at launch.
        StartCoroutine(spin(s, bullet.GetComponent<CollisionControl2D>().GetVelocity().x));
    }

    /// <summary>
    /// Turns obj 6 degrees on z each frame, positive for a non-negative vel (Mathf.Sign(0) is 1)
    /// and negative otherwise; the loop ends once obj is destroyed, which happens when its parent
    /// bullet is destroyed.
    /// </summary>
    private IEnumerator spin(GameObject obj, float vel)
    {
        while (obj != null)
        {
            Vector3 v = obj.transform.eulerAngles;
            v.z += 6 * Mathf.Sign(vel);
            obj.transform.eulerAngles = v;
            yield return new WaitForEndOfFrame();
        }
    }
    
    public override void OnAfterShoot()
    {
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
    }
    
    /// <summary>
    /// Sends a bullet back: HP rises by 1, it homes on this GameObject with strength 30 for up to
    /// 10 s, and its velocity is reversed so it starts back along its path. Writing through the
    /// indexer means a repeated call for the same bullet does not throw on a duplicate key.
    /// </summary>
    private void doReturn(Bullet bullet)
    {
        bullet.HP += 1;
        bullet.Homing = 30f;
        bullet.TimeOut = 10.0f;
        bullet.Target = gameObject;
        var mover = bullet.GetComponent<CollisionControl2D>();
        var v = mover.GetVelocity();
        mover.setVelocityX(-v.x);
        mover.setVelocityY(-v.y);
        _returning[bullet] = true;
    }
    
    /// <summary>
    /// The bullet is turned back before the knockback is applied to the unit.
    /// </summary>
    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        doReturn(bullet);
        DoKnockback(bullet.gameObject, unit, 4f);
    }

    public override void OnBulletTimeout(Bullet bullet)
    {
        doReturn(bullet);
    }

    /// <summary>
    /// Destruction, like a timeout or a hit, routes the bullet through doReturn.
    /// </summary>
    public override void OnBulletDestroyed(Bullet bullet)
    {
        doReturn(bullet);
    }
    
    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }
}
