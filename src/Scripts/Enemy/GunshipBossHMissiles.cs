/*
 * Fires the gunship boss's homing missile salvo through ShootBase. It starts inactive, so nothing
 * fires until Activate(true) is called, which also resets the base counters. OnBeforeShoot only
 * picks the missile animation from the side the target is on. OnBeforeMulti spawns a muzzle
 * particle at each salvo origin. modifyBullet sets up the missile look and collider, plus a timer
 * that ends its homing.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Random = UnityEngine.Random;


public class GunshipBossHMissiles : ShootBase
{
	Sprite _spriteBullet;

	UnityEngine.Object _particleShoot;
	
	bool _isActive = false;

	#region implemented abstract members of ShootBase
	protected override void preloadVirtual ()
	{
		_spriteBullet = null;
		_fireAudio = AssetManager.Instance.Load("Audio/alienmissile") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/alienmissile_hit") as AudioClip;

		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");

		if(!GameManager.Instance.GameStarted)
		{
			GameObject particle = Instantiate(_particleShoot) as GameObject;
			Destroy(particle.GetComponent<AudioSource>());
			Destroy(particle, 0.016f);
		}
	}
	#endregion

	public void Activate(bool b)
	{
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}

	private void Awake()
	{
		FireRate = 1.5f;
		Burst = 2;
		Cooldown = 3f;
		BulletLife = 5f;
		BulletSpeed = 8f;
		BulletHoming = 2f;
		BulletRecoil = 10f;
		BulletIntercept = false;
		TargetRange = 30f;
		TargetArc = 360f;
		Damage = 10;

		// Four multishot entries get four matching delays and four origins. The origins step back
		// from x -3.5 to -5 and alternate y between 1.5 and 1.75, and their x is mirrored when the
		// target is on the other side.
		Multishots.Add (200);
		Multidelays.Add (0.016f);
		Multishots.Add (200);
		Multidelays.Add (0.1f);
		Multishots.Add (200);
		Multidelays.Add (0.1f);
		Multishots.Add (200);
		Multidelays.Add (0.1f);

		ShotOrigin.Add(new Vector3(-3.5f,1.5f,0));
		ShotOrigin.Add(new Vector3(-4f,1.75f,0));
		ShotOrigin.Add(new Vector3(-4.5f,1.5f,0));
		ShotOrigin.Add(new Vector3(-5f,1.75f,0));

		base.Awake ();
		// _shotDelay is written after base.Awake, so 0.016 is the delay that remains.
		_shotDelay = 0.016f;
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
		float sx = gameObject.transform.position.x+_spriteOffset.x;
		float sy = gameObject.transform.position.y+_spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset (_currentTarget);
		float tx = _currentTarget.transform.position.x+targetOffset.x;
		float ty = _currentTarget.transform.position.y+targetOffset.y;
		float angle = Mathf.Atan2(ty - sy, tx - sx);
		
		sx = _spriteOffset.x + origin.x*Mathf.Sign(Mathf.Cos(angle));

		// This mapping is the reverse of the gun weapon's. A target to the left plays MissileR. A
		// target to the right, or one at a zero cosine because Mathf.Sign returns 1 there, plays
		// MissileL.
		if(Mathf.Sign(Mathf.Cos(angle))<0)
		{
			PlayShootAnimator("MissileR");
		}
		else
		{
			PlayShootAnimator("MissileL");
		}
	}
	
	public override void OnBeforeMulti (Vector3 origin)
	{
		float sx = gameObject.transform.position.x+_spriteOffset.x;
		float sy = gameObject.transform.position.y+_spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset (_currentTarget);
		float tx = _currentTarget.transform.position.x+targetOffset.x;
		float ty = _currentTarget.transform.position.y+targetOffset.y;
		float angle = Mathf.Atan2(ty - sy, tx - sx);
		
		// The x origin flips with the target's side, and parenting keeps each muzzle particle on
		// the moving boss.
		sx = _spriteOffset.x + origin.x*Mathf.Sign(Mathf.Cos(angle));
		sy = _spriteOffset.y + origin.y;
		GameObject particle = Instantiate(_particleShoot) as GameObject;
		particle.transform.SetParent(gameObject.transform);
		particle.transform.localPosition = new Vector3(sx,sy);
		
		particle.name = "EnemyShootParticle";
		
		ParticleSystem p = particle.GetComponent<ParticleSystem>();
		p.Play();
		p.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();
	}
	
	protected override void modifyBullet (GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI*0.5f);
      
		Bullet b = bullet.GetComponent<Bullet> ();
		b.SpriteAngle = -90f;
      
		b.SprRenderer.sprite = _spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		
		var em = b.ParticleSmoke.emission;
		em.rate = new ParticleSystem.MinMaxCurve(10);
		b.ParticleSmoke.startLifetime = 1.55f;
		b.ParticleSmoke.startSize = 1.55f;

		AudioManager.Instance.PlayOneShot (_fireAudio, 0.5f);

		// CancelHoming is called 2 seconds after each missile is set up, so BulletHoming steers it
		// only during that window.
		LeanTween.delayedCall(2f, () => 
		{
			bullet.GetComponent<Bullet>().CancelHoming();
		});

		GOMacros.SetScale(bullet, 0.9f, 1, 1);
		// The collider is set to 2.65 by 0.7 after scaling, replacing the prefab's size.
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(2.65f,0.7f);

	}

	public override void EntityOnHealthDamage (Bullet bullet)
	{
	}
	#endregion

	#region implemented abstract members of ShootBase
	public override void OnUnitHit (Bullet bullet, GameObject unit)
	{
		DoKnockback (bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
	#endregion
}
