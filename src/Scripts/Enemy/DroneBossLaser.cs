/*
 * Runs the drone boss's aimed shot on top of the ShootBase firing loop. Awake fills in the weapon
 * stats before the base setup runs. The base loop calls OnBeforeShoot and modifyBullet around each
 * shot. FixedUpdate forwards to the base only while the weapon is active. Activate is the switch
 * DroneBossPhases uses; it also resets the base cooldown and rate counters to their full values
 * and the burst count to zero. The OnLaser methods only change the shoot animation.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Random = UnityEngine.Random;


public class DroneBossLaser : ShootBase
{
	Sprite _spriteBullet;

	UnityEngine.Object _particleShoot;

	bool _isActive = true;

	public void Activate(bool b)
	{
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}
	
	#region implemented abstract members of ShootBase
	protected override void preloadVirtual ()
	{
		_spriteBullet = null;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
		_fireAudio = AssetManager.Instance.Load("Audio/alienshoot") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/alienshoot_hit") as AudioClip;
		
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		// Before the game has started, one shoot particle is created with its AudioSource removed,
		// so it makes no sound, and is destroyed about a frame later.
		if(!GameManager.Instance.GameStarted)
		{
			GameObject particle = Instantiate(_particleShoot) as GameObject;
			Destroy(particle.GetComponent<AudioSource>());
			Destroy(particle, 0.016f);
		}
	}
	
	#endregion
	private void Awake()
	{
		// Stats are set before base.Awake so the base setup runs with them in place. _shotDelay is
		// written after it, so 0.3 is the value that remains whatever the base sets.
		FireRate = 0.6f;
		Burst = 3;
		Cooldown = 3f;
		BulletLife = 4f;
		BulletSpeed = 10f;
		BulletHoming = 0f;
		BulletIntercept = false;
		TargetRange = 50f;
		TargetArc = 360f;
		Damage = 10;
		
		ShotOrigin.Add(new Vector3(0, 0,0));
		
		base.Awake ();
		_shotDelay = 0.3f;
	}

	// Use this for initialization
	private void Start()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	private void Update()
	{
	}
	
	private void FixedUpdate ()
	{
		if(_isActive)
		{
			base.FixedUpdate ();
		}
	}

	#region implemented abstract members of ShootBase
	public override void OnBeforeShoot (Vector3 origin)
	{
		// The aim angle is taken between the two sprite-offset positions, not the raw transforms,
		// and only the sign of its cosine is used. A target to the right keeps origin.x and one to
		// the left mirrors it. Mathf.Sign returns 1 at zero, so a target straight above or below
		// counts as right.
		float sx = gameObject.transform.position.x+_spriteOffset.x;
		float sy = gameObject.transform.position.y+_spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset (_currentTarget);
		float tx = _currentTarget.transform.position.x+targetOffset.x;
		float ty = _currentTarget.transform.position.y+targetOffset.y;
		float angle = Mathf.Atan2(ty - sy, tx - sx);
		
		sx = _spriteOffset.x + origin.x*Mathf.Sign(Mathf.Cos(angle));
		sy = _spriteOffset.y + origin.y;
		GameObject particle = Instantiate(_particleShoot) as GameObject;
		// Parenting the flash to the boss and setting localPosition keeps it on the boss as the
		// boss moves.
		particle.transform.SetParent(gameObject.transform);
		particle.transform.localPosition = new Vector3(sx,sy);

		particle.name = "EnemyShootParticle";

		ParticleSystem p = particle.GetComponent<ParticleSystem>();
		p.Play();
		p.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();

		PlayShootAnimator("Attack1");
	}

	protected override void modifyBullet (GameObject bullet)
	{
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glow, 0, 0, 0, 128);
		GOMacros.SetScale(glow, 1f, 1f, 1);

		// RotateAroundLocal takes radians, so -PI/2 is the same -90 degrees stored in SpriteAngle.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI*0.5f);
      
		Bullet b = bullet.GetComponent<Bullet> ();
		b.SpriteAngle = -90f;
      
		b.SprRenderer.sprite = _spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		
		var em = b.ParticleSmoke.emission;
		em.rate = new ParticleSystem.MinMaxCurve(16);
		b.ParticleSmoke.startColor = new Color(1,0,0,1f);
		b.ParticleSmoke.startLifetime = 0.85f;
		b.ParticleSmoke.startSize = 1.5f;
		b.ParticleTrail.startColor = new Color(1,0,0,1f);

		GOMacros.SetScale(bullet.gameObject, 1.5f, 2f, 1);
      
		AudioManager.Instance.PlayOneShot (_fireAudio, 0.5f);
		// The flash is added to the boss itself, not the bullet, and lasts 0.4 seconds per shot.
		gameObject.AddComponent<FlashSpriteColor>().SetDuration(0.4f);
	}

	public override void OnAfterShoot ()
	{
	}

	public override void EntityOnHealthDamage (Bullet bullet)
	{
	}

	public void OnLaserFire()
	{
		PlayShootAnimator("Attack2_Idle");
	}
	
	public void OnLaserCharge()
	{
		PlayShootAnimator("Attack1");
	}
	
	public void OnLaserEnd()
	{
		PlayShootAnimator("Close");
	}
	#endregion

	#region implemented abstract members of ShootBase
	public override void OnUnitHit (Bullet bullet, GameObject unit)
	{
		DoKnockback (bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
	#endregion
}
