/*
 * Gives the gunship boss its three-shot gun volley on the ShootBase loop. Awake sets the stats and
 * the multishot lists before base setup and sets the shot clamp values after it. OnBeforeShoot is
 * empty, and OnBeforeMulti picks the left or right gun animation for each extra shot from the side
 * the target is on. FixedUpdate forwards to the base only while the weapon is active, and Activate
 * resets the base counters whenever it is toggled.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Random = UnityEngine.Random;


public class GunshipBossGuns : ShootBase
{
	Sprite _spriteBullet;

	UnityEngine.Object _particleShoot;
	
	int multi;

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
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_fireAudio = AssetManager.Instance.Load("Audio/alienshoot") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/alienshoot_hit") as AudioClip;
		
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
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
		FireRate = 1.25f;
		Burst = 2;
		Cooldown = 3f;
		BulletLife = 3f;
		BulletSpeed = 7f;
		BulletHoming = 0f;
		BulletRecoil = 3f;
		BulletIntercept = false;
		TargetRange = 80f;
		TargetArc = 360f;
		Damage = 10;
		
		// Multishots, Multidelays and ShotOrigin each receive three entries in matching order:
		// -15, 0 and 15 with delays 0.016, 0.2 and 0.2, all from the same origin.
		Multishots.Add (-15);
		Multidelays.Add (0.016f);
		Multishots.Add (0);
		Multidelays.Add (0.2f);
		Multishots.Add (15);
		Multidelays.Add (0.2f);
		
		ShotOrigin.Add(new Vector3(3.2f,-2.4f,0));
		ShotOrigin.Add(new Vector3(3.2f,-2.4f,0));
		ShotOrigin.Add(new Vector3(3.2f,-2.4f,0));
		
		base.Awake ();
		// These values are written after base.Awake, so they are the ones that remain whatever the
		// base sets.
		_shotDelay = 0.2f;
		
		_shotClampAngle = 5f;
		_shotClampArc = 135f;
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
	}
	
	public override void OnBeforeMulti (Vector3 origin)
	{
		float sx = gameObject.transform.position.x+_spriteOffset.x;
		float sy = gameObject.transform.position.y+_spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset (_currentTarget);
		float tx = _currentTarget.transform.position.x+targetOffset.x;
		float ty = _currentTarget.transform.position.y+targetOffset.y;
		float angle = Mathf.Atan2(ty - sy, tx - sx);
		
		sx = _spriteOffset.x + origin.x*Mathf.Sign(Mathf.Cos(angle));
		sy = _spriteOffset.y + origin.y;

      // Mathf.Sign gives 1 for a zero cosine, so a target to the right or straight above or below
      // plays GunR, and a target to the left plays GunL.
      if(Mathf.Sign(Mathf.Cos(angle))>0)
		{
			multi++;
			PlayShootAnimator("GunR");
		}
		else
		{
			multi++;

			PlayShootAnimator("GunL");
		}

	}
	
	protected override void modifyBullet (GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI*0.5f);
      
		Bullet b = bullet.GetComponent<Bullet> ();
		b.SpriteAngle = -90f;
      
		b.SprRenderer.sprite = _spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		
		// Stopping and clearing both systems leaves these bullets with no smoke or trail, unlike
		// the other boss weapons, which recolour them.
		b.ParticleSmoke.Stop();
		b.ParticleSmoke.Clear();
		
		b.ParticleTrail.Stop();
		b.ParticleTrail.Clear();
		
		GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);
      
		AudioManager.Instance.PlayOneShot (_fireAudio, 0.5f);
		
		// The flash is put on the bullet here, with no duration set.
		bullet.AddComponent<FlashSpriteColor>();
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
