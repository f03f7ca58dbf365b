/*
 * Configures a ShootBase gun that fires short bursts of animated bullets and can be paused and
 * restarted. Awake fills in the stats and the per-shot lists, then sets the shot delay and clamp
 * fields after base.Awake. FixedUpdate forwards to the base only while active. Activate restarts
 * the firing counters. HunterBossPhases also attaches this gun to summoned minihunters and tunes
 * it there with Burst, BulletSpeed and Unclamp.
 */
using UnityEngine;

public class HunterBossGuns : ShootBase {
	private Sprite _spriteBullet		= null;
	private Object _particleShoot		= null;
	private bool _isActive = true;
	
	/// <summary>
	/// Resets cooldown, burst count and rate from the configured values, so re-enabling starts a
	/// fresh cycle instead of resuming mid-burst.
	/// </summary>
	public void Activate(bool b) {
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}
	
	protected override void preloadVirtual() {
		_spriteBullet = null;
		_bulletAnimator	= AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_fireAudio		= (AudioClip) AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio		= (AudioClip) AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot	= AssetManager.Instance.Load("Particles/EnemyShoot");
		
		// Before the game starts, one shoot particle is spawned with its AudioSource removed and
		// destroyed after 0.016 s, so the effect is instantiated once without sound.
		if (!GameManager.Instance.GameStarted) {
			GameObject shootpart = (GameObject) Instantiate(_particleShoot);
			Destroy(shootpart.GetComponent<AudioSource>());
			Destroy(shootpart, 0.016f);	
		}	
	}

	private void Awake() {
		FireRate = 0.3f;
		Burst = 3f;
		Cooldown = 3f;

		BulletLife = 3f;
		BulletSpeed = 7f;
		BulletHoming = 0f;
		BulletRecoil = 3f;
		BulletIntercept = false;

		TargetRange = 60f;
		TargetArc = 180f;

		Damage = 4;
		
		// Multishots and Multidelays are filled in pairs, so index i of one matches index i of the
		// other: two shots delayed by 0.016 s and 0.2 s.
		Multishots.Add(0f);
		Multidelays.Add(0.016f);
		
		Multishots.Add(0f);
		Multidelays.Add(0.2f);
		
		ShotOrigin.Add(new Vector3(1.5f, -1.5f, 0f));
		ShotOrigin.Add(new Vector3(2.7f, -1.5f, 0f));

		base.Awake();

		_shotDelay = 0.33f;
		_shotClampAngle = 5;
		_shotClampArc = 5;
	}
	
	private void Start() {
		base.Start();
	}

	
	private void Update() {
		
	}

	private void FixedUpdate() {
		if (_isActive) {
			base.FixedUpdate();
		}
	}
	
	public override void OnBeforeShoot(Vector3 origin) {
		float x = (gameObject.transform.position.x) + _spriteOffset.x;
		float y = (gameObject.transform.position.y) + _spriteOffset.y;
        var targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float trgX = (_currentTarget.transform.position.x) + targetOffset.x;
		float trgY = (_currentTarget.transform.position.y) + targetOffset.y;
		float angle = Mathf.Atan2(trgY - y, trgX - x);
		// The origin's x is mirrored by the side the target is on: with origin.x 1.5 and the
		// target to the left, cos < 0 and x becomes offset.x − 1.5.
		x = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(angle)));
		y =	_spriteOffset.y + origin.y;
	}
	
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -90 * Mathf.Deg2Rad);
		Bullet bulletInfo = bullet.GetComponent<Bullet>();
		bulletInfo.SpriteAngle = -90.0f;
		// _spriteBullet is null, so the static sprite is cleared and the animator supplies every
		// frame.
		bulletInfo.SprRenderer.sprite = _spriteBullet;

		bulletInfo.Anim.enabled = true;						// Enable Animator
		bulletInfo.Anim.runtimeAnimatorController = _bulletAnimator;

		// Stop plus Clear removes particles already emitted on the pooled bullet, not just future
		// ones.
		bulletInfo.ParticleSmoke.Stop();	// Clear Smoke Particles
		bulletInfo.ParticleSmoke.Clear();
		bulletInfo.ParticleTrail.Stop();	// Clear Trail Particles
		bulletInfo.ParticleTrail.Clear();

		GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		bullet.AddComponent<FlashSpriteColor>();

		PlayShootAnimator("Guns");
	}

	public override void EntityOnHealthDamage(Bullet bullet) {
	}

	/// <summary>
	/// Zeroes both clamp values; HunterBossPhases calls this on guns it gives to minihunters.
	/// </summary>
	public void Unclamp() {
		_shotClampAngle = 0;
		_shotClampArc = 0;
	}
	
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
}
