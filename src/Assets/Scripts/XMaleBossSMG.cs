/*
 * Boss submachine-gun weapon that, unlike the other boss weapons here, starts active. It fires
 * spreads of animated bullets that knock back the units they hit. OnBeforeShoot stops the AI and
 * plays SMGHold, then switches to SMGAttack after 0.66 seconds, matching _shotDelay. OnBeforeMulti
 * spawns a muzzle flash for each spread bullet, and OnAfterShoot resumes the AI and returns to
 * SMGIdle.
 */
using System;
using UnityEngine;

public class XMaleBossSMG : ShootBase
{
    private bool _isActive = true;
    private Sprite _spriteBullet;
    private UnityEngine.Object _particleShoot;

    /// <summary>
    /// Resets the firing counters to their configured starting values; only activation resumes the
    /// AI.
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
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

        // Before the game has started, spawns the shoot effect without its AudioSource and
        // destroys it after 0.016 seconds.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject flash = (GameObject)Instantiate(_particleShoot);
            Destroy(flash.GetComponent<AudioSource>());
            Destroy(flash, 0.016f);
        }
    }

	void Awake()
    {
        FireRate = 1.4f;
        Burst = 2;
        Cooldown = 3f;
        BulletLife = 2f;
        BulletSpeed = 5f;
        BulletHoming = 0f;
        BulletRecoil = 0f;
        BulletIntercept = false;
        TargetRange = 9f;
        TargetArc = 180f;
        Damage = 10;

        // Max burst shot
        Multishots.Add(-15f);
        Multidelays.Add(0.016f);
        Multishots.Add(0f);
        Multidelays.Add(0.1f);
        Multishots.Add(15f);
        Multidelays.Add(0.1f);
        Multishots.Add(30f);
        Multidelays.Add(0.1f);
        Multishots.Add(45f);
        Multidelays.Add(0.1f);
        // The five origins step 0.3 upward from -0.3 to 0.9, alongside spread angles that step 15
        // degrees from -15 to 45.
        ShotOrigin.Add(new Vector3(1f, -0.3f, 0f));
        ShotOrigin.Add(new Vector3(1f, 0f, 0f));
        ShotOrigin.Add(new Vector3(1f, 0.3f, 0f));
        ShotOrigin.Add(new Vector3(1f, 0.6f, 0f));
        ShotOrigin.Add(new Vector3(1f, 0.9f, 0f));

        // _shotDelay and _shotClampAngle are assigned after base.Awake, so these values replace
        // anything base.Awake sets.
        base.Awake();
        _shotDelay = 0.66f;
        _shotClampAngle = 5f;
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
        gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        PlayShootAnimator("SMGHold");
        LeanTween.delayedCall(0.66f, () =>
        {
            PlayShootAnimator("SMGAttack");
        });
    }

    public override void OnBeforeMulti(Vector3 origin)
    {
        float x = gameObject.transform.position.x + _spriteOffset.x;
        float y = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetx = _currentTarget.transform.position.x + targetOffset.x;
        float targety = _currentTarget.transform.position.y + targetOffset.y;
        float angle = Mathf.Atan2(targety - y, targetx - x);
        // Only the cosine's sign is used, mirroring the muzzle's x offset toward the side facing
        // the target.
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
    }

    protected override void modifyBullet(GameObject bullet)
    {
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90f;
        // _spriteBullet is only ever assigned null, so the bullet's look comes from the animator
        // controller.
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;
        // The smoke and trail emitters are stopped and cleared, leaving only the animated sprite
        // visible on these bullets.
        b.ParticleSmoke.Stop();
        b.ParticleSmoke.Clear();
        b.ParticleTrail.Stop();
        b.ParticleTrail.Clear();
        GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        bullet.AddComponent<FlashSpriteColor>();
    }

    public override void OnAfterShoot()
    {
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        PlayShootAnimator("SMGIdle");
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Knocks back only the unit directly hit, with the bullet as the source.
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }

}
