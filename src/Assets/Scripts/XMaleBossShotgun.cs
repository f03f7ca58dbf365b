/*
 * Boss weapon that fires no bullets. Each shot marks the target's last location with an enlarged
 * flash, then explodes there one second later, damaging and knocking back each Entity within 1.5
 * units. It starts inactive and runs the inherited FixedUpdate only after Activate(true) or
 * Minimize. It stops the AI while firing and moves through the ShotHold, ShotAttack and ShotIdle
 * animations.
 */
using System;
using System.Collections;
using UnityEngine;

public class XMaleBossShotgun : ShootBase
{
    private bool _isActive = false;
    private Sprite _spriteBullet;
    private UnityEngine.Object _particleShoot;
    private UnityEngine.Object _particleHit;
    private UnityEngine.Object _particleBlast;

    /// <summary>
    /// Resets cooldown, burst count and fire-rate timer to their configured values; only activation
    /// resumes the AI.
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
        _spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

        // Before the game has started, each of the three effects is spawned without its
        // AudioSource and destroyed after 0.016 seconds.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject flash = (GameObject)Instantiate(_particleShoot);
            Destroy(flash.GetComponent<AudioSource>());
            Destroy(flash, 0.016f);

            GameObject boom = (GameObject)Instantiate(_particleHit);
            Destroy(boom.GetComponent<AudioSource>());
            Destroy(boom, 0.016f);

            GameObject flash2 = (GameObject)Instantiate(_particleBlast);
            Destroy(flash2.GetComponent<AudioSource>());
            Destroy(flash2, 0.016f);
        }
    }

	void Awake()
    {
        FireRate = 0.8f;
        Burst = 2;
        Cooldown = 2f;
        BulletLife = 4f;
        BulletSpeed = 12f;
        BulletHoming = 0f;
        BulletIntercept = false;
        TargetRange = 8f;
        TargetArc = 180f;
        Damage = 5;
        Multishots.Add(0f);
        Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(1f, 0f, 0f));
        Multishots.Add(0f);
        Multidelays.Add(0.3f);
        ShotOrigin.Add(new Vector3(1f, 0f, 0f));

        // _shotDelay is assigned after base.Awake, so this value replaces anything base.Awake
        // sets.
        base.Awake();
        _shotDelay = 0.33f;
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
        float angle = Mathf.Atan2(targety - y, targetx - x);
        // Only the cosine's sign is used, mirroring the flash's x offset toward the side facing
        // the target. ShotHold plays only on the first shot of a burst.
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
        if (_currentBurst == 0)
        {
            PlayShootAnimator("ShotHold");
        }
    }

    /// <summary>
    /// Replaces bullet creation with a flash scaled by 2 at lastTargetLoc. The flash is parented to
    /// the boss's parent rather than the boss, so it does not follow the boss. The delayed
    /// explosion then starts at that point.
    /// </summary>
    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        // Direct Circle
        GameObject particle = Instantiate(_particleShoot) as GameObject;
        particle.transform.position = lastTargetLoc;
        particle.transform.SetParent(gameObject.transform.parent);
        particle.name = "EnemyShootParticle";
        GOMacros.SetScale(particle, 2f, 2f, 2f);
        ParticleSystem ps = particle.GetComponent<ParticleSystem>();
        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        particle.AddComponent<ParticleAutoDestroy>();

        StartCoroutine(explosion(lastTargetLoc));
        PlayShootAnimator("ShotAttack");
    }

    IEnumerator explosion(Vector3 targetLoc)
    {
        // Damage lands one second after the mark, at the location captured when the shot fired. A
        // target that moves out of the 1.5 radius in that time is not hit.
        yield return new WaitForSeconds(1f);

        Collider2D[] overlaps = Physics2D.OverlapCircleAll(
            (Vector2)targetLoc,
            1.5f, TargetFunctions.getTargetMask(gameObject)
        );
        foreach (Collider2D c in overlaps)
        {
            if (c.GetComponent<Entity>() != null)
            {
                Debug.Log(c);
                // Damage uses the weapon's own Damage with no bullet. Each hit effect is spawned
                // at the boss, moved onto the victim at its sprite offset, and then passed as the
                // knockback source.
                c.GetComponent<Entity>().TakeDamage(Damage, null, gameObject);
                GameObject particle = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                particle.transform.SetParent(c.transform);
                particle.transform.localPosition = TargetFunctions.getSpriteOffset(c.gameObject);
                particle.name = "BulletDestroyParticle";
                Destroy(particle, 3f);
                DoKnockback(particle, c.gameObject, 4f, 4f, 0.3f);
            }
        }

        // The blast effect plays at the marked point whether or not anything was hit.
        GameObject blasting = Instantiate(_particleBlast, targetLoc, new Quaternion()) as GameObject;
        blasting.name = "EnergyBlastParticle";
        GOMacros.SetScale(blasting, 1.75f, 1.75f, 1.75f);
        Destroy(blasting, 3f);
    }

    /// <summary>
    /// Left empty, since singleShot here spawns no bullet.
    /// </summary>
    protected override void modifyBullet(GameObject bullet)
    {
    }

    public override void OnAfterShoot()
    {
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        PlayShootAnimator("ShotIdle");
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    /// <summary>
    /// Turns the weapon on without the counter reset and AI resume that Activate performs, and cuts
    /// each burst to one shot.
    /// </summary>
    public void Minimize()
    {
        _isActive = true;
        Burst = 1;
    }
}
