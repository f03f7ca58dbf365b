/*
 * Configures an enemy turret that fires bursts of blue energy bullets that arc under gravity.
 * Assets are loaded in preloadVirtual, and Awake sets the firing parameters before it calls
 * base.Awake. Start raises damage, health and shield from the alarm and level values and then
 * resets the Entity so the new totals take effect. The base FixedUpdate, which does the targeting
 * and shooting, runs only between OnVisionLocked and OnVisionLost. Each shot spawns a muzzle
 * particle on the side facing the target, and each hit knocks the struck unit back.
 */
using System;
using UnityEngine;

public class AlarmDroneShoot : ShootBase
{
    /// <summary>
    /// Set to null in preloadVirtual, so bullets get no static sprite and show only the animator
    /// assigned in modifyBullet.
    /// </summary>
    private Sprite _spriteBullet;
	private bool _willUpdate;
	private UnityEngine.Object _particleShoot;

    protected override void preloadVirtual()
    {
        _spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		// Before the game starts, one instance of the particle is spawned with its AudioSource
		// removed, so it makes no sound, and it is destroyed after a short delay.
		if (!GameManager.Instance.GameStarted)
		{
			GameObject preloaded = (GameObject)Instantiate(_particleShoot);
			Destroy(preloaded.GetComponent<AudioSource>());
			Destroy(preloaded, 0.016f);
		}
    }

    void Awake()
    {
        // All of these are assigned before base.Awake is called at the end of this method.
        FireRate = 0.2f;
        Burst = 2;
        Cooldown = 2;
        BulletLife = 4;
        BulletSpeed = 4;
        BulletHoming = 0;
        BulletIntercept = false;
        BulletRecoil = 20;
        TargetRange = 10;
        TargetArc = 360;
        Damage = 10;

        ShotOrigin.Add(new Vector3(0, 0, 0));

        base.Awake();
    }
    // Use this for initialization
    void Start()
    {
        base.Start();

        // Each alarm level adds 5 damage. Health and shield grow per three level-scale units: with
        // LevelScale() at 7, Floor(7/3) is 2, which gives +6 health and +4 shield.
        Damage += GameManager.Instance.AlarmLevel * 5;
        Entity e = gameObject.GetComponent<Entity>();
        e.health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 3);
        e = gameObject.GetComponent<Entity>();
        e.shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 2);
        // ResetEntity copies the raised health and shield fields into the Entity's stored current
        // and maximum values, which otherwise keep what they held at the last reset.
        gameObject.GetComponent<Entity>().ResetEntity();
        // The drone stays idle until OnVisionLocked sets this.
        _willUpdate = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        if (_willUpdate)
        {
            base.FixedUpdate();
        }
    }

    protected override void modifyBullet(GameObject bullet)
    {
        // RotateAroundLocal takes radians, hence the Deg2Rad conversion; SpriteAngle is set to the
        // same -90 degrees.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.Deg2Rad * 90f);
        Bullet bul = bullet.GetComponent<Bullet>();
        bul.SpriteAngle = -90;
        bul.SprRenderer.sprite = _spriteBullet;
        bul.Anim.enabled = true;
        bul.Anim.runtimeAnimatorController = _bulletAnimator;
        bul.ParticleSmoke.startColor = Color.cyan;
        bul.ParticleTrail.startColor = Color.cyan;


        CollisionControl2D c = bullet.GetComponent<CollisionControl2D>();

        // jumpHeight and timeToApex are set before calculateGravity is called, and jumpVelocity is
        // read only after that call for the upward kick.
        c.setUseGravity(true);
        c.jumpHeight = 3f;
        c.timeToApex = 1.5f;
        c.calculateGravity();
        c.AddVelocity(new Vector3(0, c.jumpVelocity, 0));

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        // The drone flashes for 0.4 seconds per shot, while the bullet's flash has no duration
        // set, so it keeps cycling for the bullet's whole life.
        gameObject.AddComponent<FlashSpriteColor>().SetDuration(0.4f); ;
        bullet.AddComponent<FlashSpriteColor>();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        // Only the horizontal sign of the drone-to-target angle is used. A target on the left
        // gives a negative cosine, so an origin.x of 0.5 becomes -0.5 and the particle appears on
        // the side facing the target.
        float xIndicator = gameObject.transform.position.x + _spriteOffset.x;
        float yIndicator = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 vec = TargetFunctions.getSpriteOffset(_currentTarget);
        float xTarget = _currentTarget.transform.position.x + vec.x;
        float yTarget = _currentTarget.transform.position.y + vec.y;
        float angle = Mathf.Atan2(yTarget - yIndicator, xTarget - xIndicator);

        xIndicator = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        yIndicator = _spriteOffset.y + origin.y;

		var shootObj = Instantiate(_particleShoot) as GameObject;
        shootObj.transform.SetParent(gameObject.transform);
        shootObj.transform.localPosition = new Vector3(xIndicator, yIndicator);
        shootObj.name = "EnemyShootParticle";
        ParticleSystem ps = shootObj.GetComponent<ParticleSystem>();

        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        shootObj.AddComponent<ParticleAutoDestroy>();
    }

    void OnVisionLost()
    {
        _willUpdate = false;
    }

    void OnVisionLocked()
    {
        _willUpdate = true;
    }

    /// <summary>
    /// The empty override means health damage to the drone triggers no reaction here.
    /// </summary>
    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
