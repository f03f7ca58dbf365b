/*
 * Configures a homing-missile ShootBase weapon that fires volleys of four missiles. It starts
 * inactive until Activate is called, and FixedUpdate forwards to the base only while active.
 * OnBeforeShoot plays the launch animation once per volley, and OnBeforeMulti runs per missile.
 * Minimize turns the weapon into a lighter three-missile variant, which HunterBossPhases uses for
 * summoned minihunters.
 */
using UnityEngine;

public class HunterBossHMissiles : ShootBase {
	private Sprite _spriteBullet		= null;
	private Object _particleShoot		= null;

	protected override void preloadVirtual() {
		_spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_missile_big");
		_fireAudio = (AudioClip) AssetManager.Instance.Load("Audio/alienmissile");
		_hitAudio = (AudioClip) AssetManager.Instance.Load("Audio/alienmissile_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");
			
		if (!GameManager.Instance.GameStarted) {
			GameObject shootpart = (GameObject) Instantiate(_particleShoot);
			Destroy(shootpart.GetComponent<AudioSource>());
			Destroy(shootpart, 0.016f);	
		}
		
	}

	/// <summary>
	/// Starts false, unlike the gun, so missiles stay silent until a phase change activates them.
	/// </summary>
	bool _isActive = false;
	public void Activate(bool b) {
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}
	
	private void Awake() {
		FireRate = 1.5f;
		Burst = 2f;
		Cooldown = 2f;

		BulletLife = 3;
		BulletSpeed = 5.5f;
		BulletHoming = 0.6f;
		BulletRecoil = 45f;
		BulletIntercept = false;
		
		TargetRange = 30f;
		TargetArc = 120f;
		
		Damage = 10;
		
		// Four paired entries with delays of 0.016, 0.1, 0.1 and 0.1 s.
		Multishots.Add(0f);
		Multidelays.Add(0.016f);
		
		Multishots.Add(0f);
		Multidelays.Add(0.1f);
		
		Multishots.Add(0f);
		Multidelays.Add(0.1f);
		
		Multishots.Add(0f);
		Multidelays.Add(0.1f);
		
		// Launch points alternate between x 0.5 and x 2.5.
		ShotOrigin.Add(new Vector3(.5f, -.8f, 0f));
		ShotOrigin.Add(new Vector3(2.5f, -.8f, 0f));
		ShotOrigin.Add(new Vector3(.5f, -.8f, 0f));
		ShotOrigin.Add(new Vector3(2.5f, -.8f, 0f));

		base.Awake();
		
		_shotDelay = 0.016f;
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
		PlayShootAnimator("Missiles");
	}
	
	public override void OnBeforeMulti(Vector3 origin) {
		float x = (gameObject.transform.position.x) + _spriteOffset.x;
		float y = (gameObject.transform.position.y) + _spriteOffset.y;
        var targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float trgX = (_currentTarget.transform.position.x) + targetOffset.x;
		float trgY = (_currentTarget.transform.position.y) + targetOffset.y;
		float angle = Mathf.Atan2(trgY - y, trgX - x);
		// Mirrors the launch x toward the target's side, as the gun does.
		x = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(angle)));
		y =	_spriteOffset.y + origin.y;
	}
	
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -90 * Mathf.Deg2Rad);
		Bullet bulletInfo = bullet.GetComponent<Bullet>();
		bulletInfo.SpriteAngle = -90.0f;
		bulletInfo.SprRenderer.sprite = _spriteBullet;

		bulletInfo.Anim.enabled = true;						// Enable Animator
		bulletInfo.Anim.runtimeAnimatorController = _bulletAnimator;

		// Thickens each missile's smoke trail: emission 8, lifetime 1.25 and size 1.25.
		ParticleSystem smoke = bulletInfo.ParticleSmoke;			// Setup SmokeParticles
		ParticleSystem.EmissionModule emission = smoke.emission;
		emission.rate = new ParticleSystem.MinMaxCurve(8);
		smoke.startLifetime = 1.25f;
		smoke.startSize = 1.25f;
		
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		GOMacros.SetScale(bullet, 0.7f, 0.8f, 0.8f);
		// The collider is resized along with the non-uniform scale to fit the elongated missile.
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(2.65f, 0.7f);
	}
	
	public override void EntityOnHealthDamage(Bullet bullet) {
	}

	/// <summary>
	/// Precondition: the lists must already be filled, as they are when Awake has run. After
	/// removing index 1, the delays are [0.016, 0.1, 0.1] and the origins are [0.5, 0.5, 2.5]. Each
	/// further call removes another entry, and RemoveAt(1) throws once fewer than two remain.
	/// </summary>
	public void Minimize() {
		_isActive = true;
		Burst = 1;
		Cooldown = 2f;
		Multishots.RemoveAt(1);
		Multidelays.RemoveAt(1);
		
		ShotOrigin.RemoveAt(1);
	}
	
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
}
