/*
 * Gives the boss a three-shot ranged attack on top of ShootBase. The base FixedUpdate runs only
 * while the _isActive flag, set through Activate, is true. For each shot, OnBeforeShoot spawns a
 * muzzle particle on the side facing the target, halts the EnemyAIBase with StopAndFire and plays
 * the throw animation. modifyBullet then restyles each spawned bullet, and OnAfterShoot releases
 * the AI with ResumeAfterFire.
 */
using UnityEngine;

using GameSparks.Core;
using GameSparks.RT;

public class XFemaleBossKunai : ShootBase {

	bool _isActive = true;

	Sprite _spriteBullet;
	Object _particleShoot;

	/// <summary>
	/// Resets the cooldown, burst and rate counters on every toggle, so re-enabling starts from a
	/// full Cooldown wait rather than a half-spent one. Turning on also makes the same
	/// ResumeAfterFire call that follows each shot.
	/// </summary>
	public void Activate(bool b) {
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
		if (b) {
			gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}
	}


	protected override void preloadVirtual() {
		_spriteBullet = null;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

			_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		// Before the game starts, a throwaway copy of the particle is spawned with its AudioSource
		// removed so it stays silent, and it is destroyed after 0.016 s.
		if (!GameManager.Instance.GameStarted) {
			GameObject obj = (GameObject)GameObject.Instantiate(_particleShoot);
			GameObject.Destroy(obj.GetComponent<AudioSource>());
			GameObject.Destroy(obj, 0.016F);
		}
	}

	void Awake() {
		FireRate = 1;
		Burst = 1;
		Cooldown = 3;
		BulletLife = 2;
		BulletSpeed = 6;
		BulletHoming = 0;
		BulletRecoil = 0;
		BulletIntercept = false;
		TargetRange = 18;
		TargetArc = 180;
		Damage = 10;
		Multishots.Add(-15);
		Multishots.Add(0);
		Multishots.Add(15);
		ShotOrigin.Add(new Vector3(1.0f, -0.3f));
		ShotOrigin.Add(new Vector3(1.0f, 0f));
		ShotOrigin.Add(new Vector3(1.0f, 0.3f));
		base.Awake ();
		// Set after base.Awake, so any value it gives these two is replaced.
		_shotDelay = 0.33f;
		_shotClampAngle = 5;
	}

	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate() {
		if (_isActive) base.FixedUpdate();
	}


		
	override public void OnBeforeShoot(Vector3 origin) {
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 Spr = TargetFunctions.getSpriteOffset(_currentTarget);
		float x2 = _currentTarget.transform.position.x + Spr.x ;
		float y2 = _currentTarget.transform.position.y + Spr.y ;
		// Only the sign of this angle's cosine is used, and it mirrors origin.x to the target's
		// side. For example, a target to the left gives cos < 0, so origin (1.0, -0.3) yields x =
		// _spriteOffset.x - 1.0.
		float angle = Mathf.Atan2(y2 - y, x2 - x);
		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;


		GameObject shootParticle = GameObject.Instantiate (_particleShoot) as GameObject;
		shootParticle.transform.SetParent(gameObject.transform);
		shootParticle.transform.localPosition = new Vector3(x, y);
		shootParticle.name = "EnemyShootParticle";
		var ps = shootParticle.GetComponent<ParticleSystem>();
		ps.Play();
		ps.GetComponent<Renderer>().sortingLayerName = "Animations";
		shootParticle.AddComponent<ParticleAutoDestroy>();

			gameObject.GetComponent<EnemyAIBase>().StopAndFire();
			PlayShootAnimator("KunaiAttack");
		}

	override protected void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal (Vector3.forward, -90 * Mathf.Deg2Rad);
		Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90;
		b.SprRenderer.sprite = _spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		b.ParticleSmoke.Stop();
		b.ParticleSmoke.Clear();
		b.ParticleTrail.Stop();
		b.ParticleTrail.Clear();
		GOMacros.SetScale(bullet.gameObject, 1.0f, 1.0f, 1);
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.AddComponent<FlashSpriteColor>();
		bullet.GetComponent<Bullet> ().SourceShoot (this);
	}

	override public void OnAfterShoot() {
		gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
	}


	override public void EntityOnHealthDamage(Bullet bullet) {
	}

	override public void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback (bullet.gameObject, unit, 4, 4, 0.3f);

	} 
	}
