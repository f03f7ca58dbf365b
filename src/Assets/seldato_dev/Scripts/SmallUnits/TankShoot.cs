/*
 * Sets up a tank enemy's weapon: a slow, lobbed, animated shell fired at a target picked by
 * ShootBase. Stats are set in Awake, then raised by GameManager.Instance.TankLevel; Start scales
 * damage and health further. Before each shot OnBeforeShoot plays the muzzle effect and stores a
 * launch angle snapped to 5-degree steps and held to a 60-degree cone on the facing side.
 * modifyBullet then gives each bullet that angle, gravity and an upward push.
 */
using UnityEngine;

public class TankShoot : ShootBase
{
	Sprite _spriteBullet;

	Object _particleShoot;
	float _clampedAngle;

	override protected void preloadVirtual()
	{
		_spriteBullet = null;

		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Enemies/tankBullet");

		// When the game has not started yet, one muzzle effect is spawned with its AudioSource
		// removed, so it makes no sound, and it is destroyed after 0.016 s.
		if(!GameManager.Instance.GameStarted)
		{
			GameObject particle = (GameObject)(GameObject.Instantiate(_particleShoot));
			Destroy(particle.GetComponent<AudioSource>());
			Destroy(particle, 0.016f);
		}
	}

	void Awake()
	{
		// Base stats are assigned before base.Awake; the TankLevel bonuses below are applied after
		// it.
		FireRate = 1f;
		Burst = 1f;
		Cooldown = 2.50f;
		
		BulletLife = 4f;
		BulletSpeed = 4f;
		BulletHoming = 0;
		BulletIntercept = false;
		
		TargetRange = 10f;
		TargetArc = 120f;
		
		Damage = 5;
		
		ShotOrigin.Add(new Vector3(2f, 0.75f, 0));
		
		base.Awake();

		// Bonuses stack: at TankLevel 2 the range is 10 + 2 + 2 = 14, and Burst becomes 2.
		if(GameManager.Instance.TankLevel >= 1)
		{
			gameObject.AddComponent<AbsorbEnergy>();
			BulletRecoil = 20f;
			TargetRange += 2f;
		}
		
		if(GameManager.Instance.TankLevel >= 2)
		{
			Burst += 1f;
			TargetRange += 2f;
		}
		
		_shotDelay = 0.75f;
	}
	
	void Start()
	{
		base.Start();
		// Example: TankLevel 2 raises Damage from 5 to 15. With LevelScale 7, health gains floor(7
		// / 3) * 5 = 10.
		Damage += GameManager.Instance.TankLevel * 5;

		Entity entity = gameObject.GetComponent<Entity>();
		entity.health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 5);
		// ResetEntity runs after health is changed.
		gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void FixedUpdate()
	{
		base.FixedUpdate();
	}

	public override void OnBeforeShoot(Vector3 origin)
	{
		float fromx = gameObject.transform.position.x + _spriteOffset.x;
		float fromy = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetx = _currentTarget.transform.position.x + targetOffset.x;
		float targety = _currentTarget.transform.position.y + targetOffset.y;

		// The angle runs from this unit's sprite-offset point to the target's sprite-offset point,
		// in radians.
		float angle = Mathf.Atan2(targety - fromy, targetx - fromx);

		// The sign of cos(angle) mirrors the muzzle's x offset, so the effect appears on the side
		// facing the target.
		fromx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		fromy = _spriteOffset.y + origin.y;

        GameObject p = (GameObject)(GameObject.Instantiate(_particleShoot));
        p.transform.SetParent(gameObject.transform);
		p.transform.localPosition = new Vector3(fromx, fromy);
        p.name = "EnemyShootParticle";

        ParticleSystem psystem = p.GetComponent<ParticleSystem>();
        psystem.Play();
        psystem.GetComponent<Renderer>().sortingLayerName = "Animations";
        p.AddComponent<ParticleAutoDestroy>();

		gameObject.GetComponent<EnemyAIBase>().StopAndFire();
		PlayShootAnimator("Aim");

		// clamping angle downwards
		float dir = Mathf.Sign(Mathf.Cos(angle));
		// Snaps toward the ground in 5-degree steps: floor when facing right and ceil when facing
		// left. Example facing right at 47 degrees: floor(9.4) = 9, which becomes 45.
		_clampedAngle = ((dir > 0) ? Mathf.Floor(Mathf.Rad2Deg * angle / 5f) : Mathf.Ceil(Mathf.Rad2Deg * angle / 5f));
		_clampedAngle *= 5f;

		if(dir > 0)
		{
		    // Facing right the angle is held within -30 to 30, so 45 becomes 30.
		    _clampedAngle = Mathf.Max(-30f, _clampedAngle);
		    _clampedAngle = Mathf.Min(30f, _clampedAngle);
		}
		else
		{
			// Facing left, the angle is moved into 0 to 360 and held within 150 to 210. Example:
			// -170 becomes 190 and is kept, while 120 is raised to 150.
			if(_clampedAngle < 0)
				_clampedAngle += 360f;
			_clampedAngle = Mathf.Max(150f, _clampedAngle);
			_clampedAngle = Mathf.Min(210f, _clampedAngle);
		}
	}

	public override void OnAfterShoot()
	{
		gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
	}

	/// <summary>
	/// Uses the _clampedAngle stored by the latest OnBeforeShoot call; 0.0174532925 is pi / 180,
	/// which turns it into radians.
	/// </summary>
	protected override void modifyBullet(GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2f);
		GOMacros.SetScale(bullet, 0.65f, 0.65f, 1f);

		Bullet bulletScript = bullet.GetComponent<Bullet>();
		bulletScript.SpriteAngle = -90f;
		bulletScript.SprRenderer.sprite = _spriteBullet;
		bulletScript.Anim.enabled = true;
		bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;

		CollisionControl2D cc = bullet.GetComponent<CollisionControl2D>();
		cc.setVelocityX(Mathf.Cos(0.0174532925f * _clampedAngle) * TotalBulletSpeed());
		cc.setVelocityY(Mathf.Sin(0.0174532925f * _clampedAngle) * TotalBulletSpeed());
		cc.setUseGravity( true );
		cc.jumpHeight = 2f;
		cc.timeToApex = 1.5f;
		cc.calculateGravity();
		// After gravity is derived from a 2-unit jump height and a 1.5 s time to the top, 65% of
		// the resulting jump velocity is added upward, which makes the shot fly in an arc.
		cc.AddVelocity(new Vector3( 0, cc.jumpVelocity * 0.65f, 0 ));

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		PlayShootAnimator("Shoot");
	}
		
	public override void EntityOnHealthDamage(Bullet bullet)
	{
	}

	/// <summary>
	/// Pushes the hit unit back with DoKnockback, using the values 8, 8 and 0.3, which are larger
	/// than TronShoot's 4, 4 and 0.1.
	/// </summary>
	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 8, 8, 0.3f);
	}
}
