using UnityEngine;
using AssemblyCSharp;

//### Laser shoot variation
public class AlarmLaserShoot : ShootBase {
	private Sprite _spriteBullet;
	/// <summary>
	/// Shooting is gated by this flag: FixedUpdate runs the base logic only while it is true, and
	/// only the vision callbacks set it to true.
	/// </summary>
	private bool _willUpdate;
	private Object _particleShoot;
	
	//Preloads image assets used
	protected override void preloadVirtual() {
		_spriteBullet = null;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		
		//Preload particles
		if (!GameManager.Instance.GameStarted) {
			GameObject particle = (GameObject)GameObject.Instantiate(_particleShoot);
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			// This throwaway copy exists only to warm the prefab before play. Its AudioSource is
			// stripped so it makes no sound, and it is destroyed after 0.016 s, about one frame at
			// 60 fps.
			GameObject.Destroy(particle, 0.016f);
		}
	}
	
	//Gun properties
	void Awake () {
		FireRate = 1f;
		Burst = 2;
		Cooldown = 3f;
		BulletLife = 4;
		BulletSpeed = 5f;
		BulletHoming = 0f;
		BulletIntercept = false;
		TargetRange = 18f;
		TargetArc = 360f;
		Damage = 10;
		
		ShotOrigin.Add(new Vector3(0f, 0f, 0f));
		base.Awake ();
	}
	
	//Called by GameManager.cs once the Game Starts Playing
	void Start() {
		base.Start();

		//Add damage buff
		Damage += GameManager.Instance.AlarmLevel*5;

		//Health buff
		Entity entity = base.gameObject.GetComponent<Entity>();
		// Level scale is counted in whole steps of 3. Example: LevelScale 7 gives floor(2.33) = 2
		// steps, which is +6 health and +4 shield.
		entity.health += (int)Mathf.Floor(GameManager.Instance.LevelScale()/3f)*3;
		entity = base.gameObject.GetComponent<Entity>();
		entity.shield += (int)Mathf.Floor(GameManager.Instance.LevelScale()/3f)*2;
		base.gameObject.GetComponent<Entity>().ResetEntity();
		// The turret starts idle even after Start and waits for OnVisionLocked.
		_willUpdate = false;
	}
	
	void Update () {
	}
	
	void FixedUpdate() {
		if (_willUpdate) {base.FixedUpdate();}
	}
	
	//Called when shoot sequence started, can be used to add spritesheet controller
	public override void OnBeforeShoot(Vector3 origin) {
		//Make the shot go forward of the turret
		float shotX = base.gameObject.transform.position.x + _spriteOffset.x;
		float shotY = base.gameObject.transform.position.y + _spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset (_currentTarget);
		float targetX = _currentTarget.transform.position.x + targetOffset.x;
		float targetY = _currentTarget.transform.position.y + targetOffset.y;
		float angleTowardsTarget = Mathf.Atan2(targetY - shotY, targetX - shotX);
		// The origin's x is mirrored to the side the target is on, since cos is negative for
		// targets to the left. Mathf.Sign(0) returns 1, so a target straight above or below uses
		// the right side.
		shotX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angleTowardsTarget));
		shotY = _spriteOffset.y + origin.y;

		//Create a particle at a place using our own versions
		GameObject particle = Instantiate(_particleShoot) as GameObject;
		particle.transform.SetParent(base.gameObject.transform);
		particle.transform.localPosition = new Vector3(shotX, shotY);
		particle.name = "EnemyShootParticle";
		ParticleSystem particleComponent = particle.GetComponent<ParticleSystem>();
		particleComponent.Play();
		particleComponent.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();
	}
	
	//Called when bullet is created, can be used to add spritesheet controller
	protected override void modifyBullet(GameObject bullet) {
		// RotateAroundLocal takes radians, so -PI/2 matches the SpriteAngle of -90 degrees.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90;
		bulletObject.SprRenderer.sprite = _spriteBullet;
		bulletObject.Anim.enabled = true;
		bulletObject.Anim.runtimeAnimatorController = _bulletAnimator;
		GOMacros.SetScale (bullet.gameObject, 1.5f, 2f, 1f);
		AudioManager.Instance.PlayOneShot(_fireAudio,0.5f);
		// A new FlashSpriteColor is added to the shooter on every bullet.
		base.gameObject.AddComponent<FlashSpriteColor>().SetDuration(0.4f);
		bullet.AddComponent<FlashSpriteColor>();
	}

	//Vision: Target lost, shooting disabled
	private void OnVisionLost() {
		_willUpdate = false;
	}
	
	//Vision: Target found, shooting enabled
	private void OnVisionLocked() {
		_willUpdate = true;
	}
	
	public override void EntityOnHealthDamage(Bullet bullet) {
	}

	//Handles what happens when bullet hits target
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		//Apply knockback to the target if applicable
		DoKnockback(bullet.gameObject,unit,4f,4f,0.3f);
	}
}
