/*
 * Fires the mech boss's big missiles, but only after MechBossPhases calls Activate(true).
 * OnBeforeShoot starts the Missiles animation at the start of a burst. OnBeforeMulti schedules the
 * return to Idle once the burst counter reaches Burst. modifyBullet dresses each spawned bullet
 * with the missile sprite, animator, smoke and collider. The Idle and charge animation states are
 * shared with MechBossMovement, which plays the charge states during a swap.
 */
using UnityEngine;

public class MechBossRockets : ShootBase {
    private bool _isActive = false;

    private Sprite _spriteBullet;
    private Object _particleShoot;

    //loads resources and gears start modes
    protected override void preloadVirtual(){
        _spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_missile_big");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");  

        // Before the game starts, the shoot particle is spawned once without its AudioSource and
        // destroyed after 16 ms.
        if(!GameManager.Instance.GameStarted)
        {
            GameObject destr = (GameObject)GameObject.Instantiate(_particleShoot);
            Object.Destroy(destr.GetComponent<AudioSource>());
            Object.Destroy(destr, 16.0f / 1000.0f);
        }
    }

    public void Activate(bool b)
    {
        // Turning on and turning off both reset cooldown, burst count and rate to their starting
        // values.
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0;
        _currentRate = FireRate;
    }

    private void Awake()
    {       
        // These values are set before base.Awake, so it runs with them. Each Multishots entry is
        // added with a Multidelays entry, keeping the two lists the same length, and ShotOrigin
        // holds two origins.
        FireRate = 0.4f;
        Burst = 3;
        Cooldown = 2.0f;
        BulletLife = 3.0f;
        BulletSpeed = 6.0f;
        BulletHoming = 0.0f;
        BulletRecoil = 30.0f;
        BulletIntercept = false;
        TargetRange = 50.0f;
        TargetArc = 180 ;
        Damage = 10;
        Multishots.Add(15);
        Multidelays.Add(16 / 1000.0f);
        Multishots.Add(15);
        Multidelays.Add(100 / 1000.0f);
        ShotOrigin.Add(new Vector3(-1, 1));
        ShotOrigin.Add(new Vector3(2, 1));

        base.Awake();
        _shotDelay = 16 / 1000.0f;
    }

    // Use this for initialization
    void Start () {
        base.Start();
    }

    // Update is called once per frame
    void Update () {
    }

    void FixedUpdate()
    {
        // The base FixedUpdate runs only while the missiles are active.
        if(_isActive)
            base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        // The Missiles animation is skipped while either charge state from a MechBossMovement swap
        // is playing, so that animation is not cut off. It is also played only when _currentBurst
        // is 0.
        if(!_animationRig.IsCurrentStateName("IdleCharge") &&
            !_animationRig.IsCurrentStateName("ChargeIdle") &&
            _currentBurst == 0)
            PlayShootAnimator("Missiles");
    }

    public override void OnBeforeMulti(Vector3 origin)
    {
        float enemyX = base.gameObject.transform.position.x + _spriteOffset.x;
        float enemyY = base.gameObject.transform.position.y + _spriteOffset.y;
        Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + offset.x;
        float targetY = _currentTarget.transform.position.y + offset.y;

        float angle = Mathf.Atan2(targetY - enemyY, targetX - enemyX);

        enemyX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        enemyY = _spriteOffset.y + origin.y;

        // When the burst counter equals Burst, Idle is played 0.33 s later.
        if(_currentBurst == Burst)
        {
            LeanTween.delayedCall(0.33f, () => {
                PlayShootAnimator("Idle");
            });
        }
    }
  
    protected override void modifyBullet(GameObject bullet)
    {
        // -90 divided by Rad2Deg is -90 degrees in radians, matching the SpriteAngle set below.
        bullet.transform.RotateAroundLocal(Vector3.forward, -90.0f / Mathf.Rad2Deg);
      
        Bullet mybullet = bullet.GetComponent<Bullet>();
        mybullet.SpriteAngle = -90.0f;
        mybullet.SprRenderer.sprite = _spriteBullet;
        mybullet.Anim.enabled = true;
        mybullet.Anim.runtimeAnimatorController = _bulletAnimator;

        ParticleSystem par = mybullet.ParticleSmoke;
        ParticleSystem.EmissionModule emission = par.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(12.0f);
        par.startLifetime = 1.25f;
        par.startSize = 1.55f;

        // The fire sound plays once per bullet, from here instead of from the shot hooks.
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        // The scale is non-uniform, with x at 0.7, and the collider is set to a 2.65 by 0.7 box.
        GOMacros.SetScale(bullet, 0.7f, 0.8f, 0.8f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(2.65f, 0.7f);
    }

    //called when entity gets hit
    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public override void OnAfterShoot()
    {
        // Idle is also played after every shot.
        PlayShootAnimator("Idle");
    }

    //called when a bullet hits a player
    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // A missile that hits a unit pushes it back through the shared DoKnockback with fixed
        // strength values.
        base. DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
    }
} 
