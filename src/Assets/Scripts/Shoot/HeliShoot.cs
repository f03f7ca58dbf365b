/*
 * Configures a missile-firing helicopter enemy on ShootBase, with stats set in Awake and scaled by
 * GameManager's HeliLevel and LevelScale. Before each shot it spawns a muzzle particle on the side
 * facing the target and plays the shoot animation 0.8 seconds later. Bullets get the missile
 * animator, and hits apply knockback.
 */
using UnityEngine;

public class HeliShoot : ShootBase {
	private Sprite _spriteBullet;
	private Object _particleShoot;
	protected override void preloadVirtual() {
		_spriteBullet = null;

		_fireAudio = AssetManager.Instance.Load("Audio/alienmissile") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/alienmissile_hit") as AudioClip;
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Enemies/heliMissile");
		if (!GameManager.Instance.GameStarted) {
			GameObject pART = Object.Instantiate(_particleShoot) as GameObject;
			Object.Destroy(pART.GetComponent<AudioSource>());
			Object.Destroy(pART, 0.016f);
		}
	}

	// Use this for initialization
	void Awake () {
		this.FireRate = 1.5f;
		this.Burst = 1.0f;
		this.Cooldown = 1.5f;
		this.BulletLife = 2.0f;
		this.BulletSpeed = 4.0f;
		this.BulletHoming = 1.0f;
		this.BulletRecoil = 45.0f;
		this.BulletIntercept = false;
		this.TargetRange = 10.0f;
		this.TargetArc = 180.0f;
		this.Damage = 10;
		this.ShotOrigin.Add(new Vector3(0.25f, -1, 0));
		base.Awake();

		// Checked after base.Awake: from HeliLevel 2 the missile turns harder, with homing rising
		// from 1 to 1.66.
		if (GameManager.Instance.HeliLevel >= 2) {
			this.BulletHoming = 1.66f;
		}
	}

	// Use this for initialization
	void Start () {
		base.Start ();
		// Damage grows by 8 per HeliLevel, so level 2 gives 26. Health grows by 5 for every full 3
		// of LevelScale: LevelScale 7 floors 2.33 to 2 and adds 10.
		this.Damage += GameManager.Instance.HeliLevel * 8;
		Entity ent = this.gameObject.GetComponent<Entity>();
		ent.health += (int)(Mathf.Floor(GameManager.Instance.LevelScale()/3f) * 5);
		ent.ResetEntity();
	}

	// Update is called once per frame
	void Update () {
		
	}
	void FixedUpdate() {
		base.FixedUpdate();
	}
	public override void OnBeforeShoot(Vector3 origin) {
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 targetoffset = TargetFunctions.getSpriteOffset(_currentTarget);
		float x2 = _currentTarget.transform.position.x + targetoffset.x;
        float y2 = _currentTarget.transform.position.y + targetoffset.y;
        float angle = Mathf.Atan2(y2 - y, x2 - x);
		// Cos of the angle is negative when the target is to the left, so the origin's x is
		// mirrored: 0.25 becomes -0.25 before the sprite offset is added.
		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;
		GameObject pART = Object.Instantiate(_particleShoot) as GameObject;
		// Parented to the helicopter at a local position, so the muzzle effect moves with it.
		pART.transform.SetParent(gameObject.transform);
		pART.transform.localPosition = new Vector3(x, y);
		pART.name = "EnemyShootParticle";
		ParticleSystem ps = pART.GetComponent<ParticleSystem>();
		ps.Play();
		(ps.GetComponent<Renderer>()).sortingLayerName = "Animations";
		pART.AddComponent<ParticleAutoDestroy>();
		LeanTween.delayedCall(0.8f, () => 
		{
            PlayShootAnimator("Shoot");
        });
	}

	// Override Virtual methods
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90.0f;
		b.SprRenderer.sprite = _spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
	}
	/// <summary>
	/// Overridden with an empty body, so this shooter adds nothing when a bullet damages its
	/// entity.
	/// </summary>
	public override void EntityOnHealthDamage(Bullet bullet) {
		
	}
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		
		DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
	}
}
