/*
 * Boss weapon that fires bursts of homing rocket bullets and turns every rocket's end into an area
 * blast that damages and knocks back each Entity in range, whether the rocket hits a unit, is
 * destroyed or times out. It starts inactive, and the inherited FixedUpdate runs only after
 * Activate(true). Each shot calls the EnemyAIBase on the same object to stop for firing and later
 * resume. Assets load in preloadVirtual and stats are set in Awake before base.Awake.
 * OnBeforeShoot, modifyBullet and OnAfterShoot drive the LaunchHold, LaunchAttack and LaunchIdle
 * animations.
 */
using UnityEngine;

public class XMaleBossMissile : ShootBase
{
    private bool _isActive = false;

    private float _aoe;
    private float _expScale;
    private Object _particleHit;
    private Object _particleBlast;
    private Object _particleShoot;
    private Sprite sprBullet;

    /// <summary>
    /// Resets cooldown, burst count and fire-rate timer to their configured values whether
    /// activating or not, so reactivation starts from the full Cooldown and a fresh burst; only
    /// activation resumes the AI.
    /// </summary>
    public void Activate(bool b)
    {
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0;
        _currentRate = FireRate;
        if (b)
        {
            gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        }
    }

    protected override void preloadVirtual()
    {
        sprBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_rocket");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/GalakZ/EnemyBulletExp");

        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

        // Before the game has started, spawns the hit and blast effects once and destroys them
        // after 0.016 seconds.
        if (!GameManager.Instance.GameStarted)
        {
            Destroy(((GameObject)Instantiate(_particleHit)), 0.016f);
            Destroy(((GameObject)Instantiate(_particleBlast)), 0.016f);
        }
    }

	void Awake()
    {
        FireRate = 0.75f;
        Burst = 3f;
        Cooldown = 4f;
        BulletLife = 2f;
        BulletSpeed = 6f;
        BulletHoming = 0.5f;
        BulletHP = 10;
        BulletIntercept = true;
        TargetRange = 10f;
        TargetArc = 120f;
        Damage = 5;
        ShotOrigin.Add(new Vector3(1f, 0f, 0f));

        _aoe = 1.25f;
        _expScale = 2f;

        // _shotDelay is assigned after base.Awake, so this value replaces anything base.Awake
        // sets.
        base.Awake();
        _shotDelay = 0.5f;
	}

	void Start ()
    {
        base.Start();
    }
	
	void Update () {
	}

    void FixedUpdate()
    {
        if (_isActive)
        {
            base.FixedUpdate();
        }
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float x = gameObject.transform.position.x + _spriteOffset.x;
        float y = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetx = _currentTarget.transform.position.x + targetOffset.x;
        float targety = _currentTarget.transform.position.y + targetOffset.y;
        // Only the sign of the cosine is used, mirroring the muzzle offset to the side facing the
        // target. Example: a target to the left gives a negative cosine, so an origin.x of 1
        // places the flash at _spriteOffset.x - 1.
        float angle = Mathf.Atan2(targety - y, targetx - x);
        x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        y = _spriteOffset.y + origin.y;
        GameObject particle = Instantiate(_particleShoot) as GameObject;
        particle.transform.SetParent(gameObject.transform);
        particle.transform.localPosition = new Vector3(x, y);
        particle.name = "EnemyShootParticle";
        ParticleSystem ps = particle.GetComponent<ParticleSystem>();
        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        particle.AddComponent<ParticleAutoDestroy>();

        gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        // The hold animation plays only for the first shot of a burst.
        if (_currentBurst == 0)
        {
            PlayShootAnimator("LaunchHold");
        }
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        // RotateAroundLocal takes radians, so this turns the bullet a quarter turn clockwise,
        // matching the SpriteAngle of -90.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90f;
        b.SprRenderer.sprite = sprBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;
        ParticleSystem ps = b.ParticleSmoke;
        ParticleSystem.EmissionModule es = ps.emission;
        es.rate = new ParticleSystem.MinMaxCurve(12f);
        ps.startLifetime = 1.25f;
        ps.startSize = 1.55f;
        GOMacros.SetScale(bullet, 0.6f, 0.8f, 0.8f);
        // The collider is shifted one unit along local x and sized 3 by 0.75 in local units.
        bullet.GetComponent<BoxCollider2D>().offset = new Vector2(1f, 0f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(3f, 0.75f);
        bullet.GetComponent<Bullet>().SourceShoot(this);
        gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        PlayShootAnimator("LaunchAttack");
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        bullet.HP = 0;
        energyBlast(bullet);
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
    }

    public override void OnBulletDestroyed(Bullet bullet) {
        energyBlast(bullet);
    }

    public override void OnBulletTimeout(Bullet bullet) {
        energyBlast(bullet);
    }

    /// <summary>
    /// Damages every collider within _aoe (1.25) of the bullet that is on the shooter's target mask
    /// and has an Entity, using the bullet's Damage. Each victim gets a hit effect at its sprite
    /// offset and a knockback with the bullet as the source. The blast effect at the bullet's
    /// position is scaled by _expScale (2) and removed after 3 seconds, whether or not anything was
    /// hit.
    /// </summary>
    private void energyBlast(Bullet bullet)
    {
        Collider2D[] overlaps = Physics2D.OverlapCircleAll(
            new Vector2(bullet.transform.position.x, bullet.transform.position.y),
            _aoe, TargetFunctions.getTargetMask(gameObject)
        );
        foreach (Collider2D c in overlaps)
        {
            if (c.GetComponent<Entity>() != null)
            {
                c.GetComponent<Entity>().TakeDamage(bullet.Damage, bullet, gameObject);
                GameObject particle = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                particle.transform.SetParent(c.transform);
                particle.transform.localPosition = TargetFunctions.getSpriteOffset(c.gameObject);
                particle.name = "BulletDestroyParticle";
                Destroy(particle, 3f);
                DoKnockback(bullet.gameObject, c.gameObject, 4f, 4f, 0.3f);
            }
        }

        GameObject expparticle = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
        expparticle.name = "EnergyBlastParticle";
        GOMacros.SetScale(expparticle, _expScale, _expScale, _expScale);
        Destroy(expparticle, 3f);
    }

    /// <summary>
    /// Resumes the AI movement that OnBeforeShoot and modifyBullet stopped.
    /// </summary>
    public override void OnAfterShoot()
    {
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        PlayShootAnimator("LaunchIdle");
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

}
