/*
 * Drives a swarm enemy's slow green shot on top of ShootBase with fixed stats and no level
 * scaling. OnBeforeShoot shows a muzzle flash on the side facing the target and asks EnemyAIBase
 * to stop and fire. modifyBullet restyles the bullet, OnAfterShoot lets the AI resume, and a hit
 * knocks the unit back. Unlike the soldier weapon, it plays no aim animation and does not set the
 * bullet's velocity itself.
 */
using UnityEngine;

public class SwarmShoot : ShootBase {
	private Sprite _spriteBullet;
	private Object _particleShoot;
	
	protected override void preloadVirtual() {
		_spriteBullet = null;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		
		// Before the game starts, one muted flash is spawned and destroyed 0.016 s later.
		if(!GameManager.Instance.GameStarted) {
			GameObject create = (GameObject)Instantiate(_particleShoot);
			Destroy(create.GetComponent<AudioSource>());
			Destroy(create, 0.016f);
		}
	}
	
	void Awake () {
		// SHOT
		FireRate = 1f;
		Burst = 1f;
		Cooldown = 3f;
		
		// BULLET
		BulletLife = 1.5f;
		BulletSpeed = 3f;
		BulletHoming = 0f;
		BulletRecoil = 10f;
		BulletIntercept = false;
		
		// TARGETS
		TargetRange = 8f;
		TargetArc = 180f; // adjust based on clamp angle if needed
		
		Damage = 2;

		// One shot entry of 0 from one origin; nothing in this class extends these lists.
		Multishots.Add(0f);
		ShotOrigin.Add(new Vector3(1f, 0f, 0f));

		base.Awake();

		// Assigned after base.Awake, so this is the value left in effect.
		_shotDelay = 0.66f; 
	}
	
	void Start () {
		base.Start();
	}
	
	void Update () {
		
	}
	
	void FixedUpdate () {
		base.FixedUpdate();
	}
	
	public override void OnBeforeShoot(Vector3 origin) {
		float x = base.gameObject.transform.position.x + _spriteOffset.x;
		float y = base.gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = _currentTarget.getSpriteOffset();
		float tx = _currentTarget.transform.position.x + offset.x;
		float ty = _currentTarget.transform.position.y + offset.y;
		float angle = Mathf.Atan2(ty - y, tx - x);
		
		// Only the facing side matters here: the muzzle x offset of 1 becomes -1 when the target
		// is to the left.
		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;
		
		GameObject particle = (GameObject)Instantiate(_particleShoot);
		particle.transform.SetParent(base.gameObject.transform);
		particle.transform.localPosition = new Vector3(x,y);
		particle.name = "EnemyShootParticle";

		ParticleSystem particleData = particle.GetComponent<ParticleSystem>();
		particleData.Play();
		particleData.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();
		
		base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();
	}
	
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal (Vector3.forward, Mathf.PI*-0.5f);
		Bullet data = bullet.GetComponent<Bullet>();
		data.SpriteAngle = -90f;
		data.SprRenderer.sprite = _spriteBullet;
		data.Anim.enabled = true;
		data.Anim.runtimeAnimatorController = _bulletAnimator;
		// Smoke and trail are stopped and cleared, so only the animated bullet, scaled to 1.5, is
		// shown.
		data.ParticleSmoke.Stop ();
		data.ParticleSmoke.Clear ();
		data.ParticleTrail.Stop ();
		data.ParticleTrail.Clear ();
		bullet.gameObject.SetScale(1.5f, 1.5f, 1.5f);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		// Adds FlashSpriteColor to every fired bullet.
		bullet.AddComponent<FlashSpriteColor>();
	}
	
	public override void OnAfterShoot() {
		base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
	}
	
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}

}
