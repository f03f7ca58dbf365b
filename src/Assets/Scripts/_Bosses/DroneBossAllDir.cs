/*
 * A boss turret built on ShootBase that fires a 12-way spread in bursts. FixedUpdate runs the base
 * shooting loop only while _isActive, which Activate sets. Awake fixes stats and the spread before
 * base.Awake, and preloadVirtual loads the bullet animator, sounds and muzzle particle.
 * OnBeforeShoot, modifyBullet and OnAfterShoot add a muzzle flash, a green animated bullet, sound,
 * and open/close animations to each shot. Hit units are knocked back, and damage to the turret
 * itself is ignored.
 */
using UnityEngine;

/// <summary>
/// Boss turrent
/// </summary>
public class DroneBossAllDir : ShootBase 
{
    private Sprite _spriteBullet;
    private Object _particleShoot;
    private bool _isActive = false;

    private void Awake()
    {
        // Stats
        FireRate = 0.5f;
        Burst = 3f;
        Cooldown = 4f;
     	BulletLife = 2f;
     	BulletSpeed = 5f;
        BulletHoming = 0.05f;
        BulletIntercept = false;
        TargetRange = 50f;
        TargetArc = 360f;
     	Damage = 10;

        // Basic comfiguration
        Multishots.Add(0f);
        // Twelve angles in four groups of three, each a center with ±15°: 0, 180, 90 and -90.
        Multishots.Add(15f);
        Multishots.Add(-15f);
        Multishots.Add(180f);
        Multishots.Add(195f);
        Multishots.Add(165f);
        Multishots.Add(90f);
        Multishots.Add(105f);
        Multishots.Add(75f);
        Multishots.Add(-90f);
        Multishots.Add(-75f);
        Multishots.Add(-105f);

        // Twelve zero origins, one for each of the twelve angles.
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());
        ShotOrigin.Add(new Vector3());

        // The two fields set after base.Awake cannot be overwritten by it.
        base.Awake();
        _shotDelay = 0.016f;
        _shotClampAngle = 90f;
    }

    /// <summary>
    /// Enables or disables the turrent and resets its timers
    /// </summary>
    /// <param name="b"></param>
    public void Activate(bool b)
    {
        _isActive = b;
        // Resets cooldown, burst count and fire interval, so each activation starts a fresh cycle.
        _currentCooldown = Cooldown;
        _currentBurst = 0f;
        _currentRate = FireRate;
    }

    protected override void preloadVirtual()
    {
        _spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
        _fireAudio = (AudioClip) AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip) AssetManager.Instance.Load("Audio/alienshoot_hit");
        // cache particles
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        // Before the game starts, one muzzle particle is instantiated with its audio removed and
        // destroyed after 0.016 s.
        if(!GameManager.Instance.GameStarted)
        {
            GameObject particle = (GameObject) Instantiate(_particleShoot);
            Destroy(particle.GetComponent<AudioSource>());
            Destroy(particle, 0.016f);
        }
    }

    private void Start()
    {
        base.Start();
    }

    private void Update()
    {}

    private void FixedUpdate()
    {
        if(_isActive)
        {
            base.FixedUpdate();
        }
    }

    /// <summary>
    /// Spawn the shooting particle at the muzzle facing the target
    /// </summary>
    /// <param name="origin"></param>
    public override void OnBeforeShoot(Vector3 origin)
    {
        float rx = gameObject.transform.position.x + _spriteOffset.x;
        float ry = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 offsets = TargetFunctions.getSpriteOffset(_currentTarget);
        float tx = _currentTarget.transform.position.x + offsets.x;
        float ty = _currentTarget.transform.position.y + offsets.y;
        // The angle to the target picks the muzzle side: origin x is mirrored by the sign of
        // cos(r), so a target on the left (cos < 0) flips x.
        float r = Mathf.Atan2(ty - ry, tx - rx);

        rx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(r));
        ry = _spriteOffset.y + origin.y;

        GameObject particle = Instantiate(_particleShoot) as GameObject;
        particle.transform.SetParent(gameObject.transform);
        particle.transform.localPosition = new Vector3(rx, ry);
        particle.name = "EnemyShootParticle";
        ParticleSystem p = particle.GetComponent<ParticleSystem>();
        p.Play();
        p.GetComponent<Renderer>().sortingLayerName = "Animations";
        particle.AddComponent<ParticleAutoDestroy>();
        
        // The open animation plays only on the first shot of a burst.
        if(_currentBurst == 0f)
        {
            PlayShootAnimator("Attack2");
        }
    }

    protected override void modifyBullet(GameObject bullet)
    {
        // Turns the bullet a quarter turn (-PI/2 radians) to match the SpriteAngle of -90 set
        // below.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2f);
        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90f;
        // _spriteBullet is null, so the runtime animator controller set below supplies the
        // bullet's image.
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;
        b.ParticleSmoke.Stop();
        b.ParticleSmoke.Clear();
        b.ParticleTrail.Stop();
        b.ParticleTrail.Clear();

        GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        bullet.AddComponent<FlashSpriteColor>();
        // When the burst count reaches Burst, the close animation follows 0.7 s later.
        if(_currentBurst == Burst)
        {
            LeanTween.delayedCall(0.7f, () => 
                {
                    PlayShootAnimator("Close");
                });
        }
    }

    public override void OnAfterShoot()
    {
        PlayShootAnimator("Close");
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {}

    /// <summary>
    /// Lower angle clamp with a longer cooldown
    /// </summary>
    public void NoClamp()
    {
        // Drops the clamp from 90° to 5° and triples the cooldown from 4 s to 12 s.
        _shotClampAngle = 5f;
        Cooldown = 12f;
    }

    /// <summary>
    /// Knockouts
    /// </summary>
    /// <param name="bullet"></param>
    /// <param name="unit"></param>
    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
