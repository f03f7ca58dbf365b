/*
 * Drives a soldier enemy's gun on top of ShootBase, with stats that grow with
 * GameManager.SoldierLevel and, in Start, with the level scale. OnBeforeShoot spawns a muzzle
 * flash on the side facing the target and asks EnemyAIBase to stop and fire. It then snaps the aim
 * to 45 degree steps in _clampedAngle, picks an aim animation and sends ShieldDown. modifyBullet
 * reads that stored _clampedAngle to pick the shoot animation, shift the bullet and set its
 * velocity, so bullets fly only level or at 45 degrees. OnAfterShoot resumes the AI and sends
 * ShieldUp.
 */
using UnityEngine;

public class SoldierShoot : ShootBase {
	private Sprite _spriteBullet;
	private float _clampedAngle;
	private Object _particleShoot;

	protected override void preloadVirtual() {
		// Left null, so modifyBullet clears the bullet's static sprite; the bullet gets the
		// soldierBullet animator instead.
		_spriteBullet = null;
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Enemies/soldierBullet");

		if(!GameManager.Instance.GameStarted) {
			GameObject create = (GameObject)Instantiate(_particleShoot);
			Destroy(create.GetComponent<AudioSource>());
			Destroy(create, 0.016f);
		}
	}
	
	void Awake () {
		// SHOT
		FireRate = 0.5f;
		Burst = 1f;
		Cooldown = 2f;
		
		// BULLET
		BulletLife = 2f;
		BulletSpeed = 4f;
		BulletHoming = 0f;
		BulletIntercept = false;
		
		// TARGETS
		TargetRange = 8f;
		TargetArc = 135f; // adjust based on clamp angle if needed
		
		Damage = 7;
		
		// Objects whose name contains Helicopter fire from below the body rather than from in
		// front of it.
		if(gameObject.name.Contains("Helicopter")) {
			ShotOrigin.Add(new Vector3(0.25f, -1f, 0f));
		} else {
			ShotOrigin.Add(new Vector3(1.3f, 0.15f, 0f));
		}

		base.Awake();

		// Level bonuses stack. At SoldierLevel 2, Burst is 1+1+1 = 3, Cooldown 2+0.2+0.5 = 2.7 and
		// TargetRange 8+2+2 = 12, and BulletRecoil gains 20 over what base.Awake left.
		if(GameManager.Instance.SoldierLevel >= 1) {
			Burst += 1f;
			Cooldown += 0.2f;
			BulletRecoil += 10f;
			TargetRange += 2f;
		}
		if(GameManager.Instance.SoldierLevel >= 2) {
			Burst += 1f;
			Cooldown += 0.5f;
			BulletRecoil += 10f;
			TargetRange += 2f;
		}
		if(GameManager.Instance.SoldierLevel >= 3) {
			// Levels 3 and 4 overwrite rather than add, so level 4 ends at BulletSpeed 6.
			BulletSpeed = 5f;
		}
		if(GameManager.Instance.SoldierLevel >= 4) {
			BulletSpeed = 6f;
		}

		_shotDelay = 0.75f; 
	}
	
	void Start () {
		base.Start();
		// Damage grows by 3 per SoldierLevel (level 2: 7 + 6 = 13). Health gains whole multiples
		// of 3; for example, LevelScale 7 gives floor(7/3)*3 = 6.
		Damage += GameManager.Instance.SoldierLevel * 3;
		base.gameObject.GetComponent<Entity>().health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 3f);
		base.gameObject.GetComponent<Entity>().ResetEntity();
		
		// The tutorial scene overrides the level damage with 1.
		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") {
			Damage = 1;
		}

		// In sector 1, damage is capped one above the current level. At level 2, a Damage of 13
		// becomes 3.
		if(GameManager.Instance.CurrentSector == 1 && GameManager.Instance.CurrentLevel < Damage) {
			Damage = GameManager.Instance.CurrentLevel + 1;
		}
	}

	void Update () {
	
	}
	
	void FixedUpdate () {
		base.FixedUpdate();
	}
	
	public override void OnBeforeShoot(Vector3 origin) {
		// Angle from this unit's sprite centre to the target's. Only the sign of its cosine is
		// used here, to mirror the muzzle x offset toward the target (1.3 becomes -1.3 when the
		// target is to the left).
		float x = base.gameObject.transform.position.x + _spriteOffset.x;
		float y = base.gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = _currentTarget.getSpriteOffset();
		float tx = _currentTarget.transform.position.x + offset.x;
		float ty = _currentTarget.transform.position.y + offset.y;
		float angle = Mathf.Atan2(ty - y, tx - x);

		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;

		// The flash is a child of this unit, so it moves with it. Its local y is adjusted below
		// once the aim direction is known.
		GameObject particle = (GameObject)Instantiate(_particleShoot);
		particle.transform.SetParent(base.gameObject.transform);
		particle.transform.localPosition = new Vector3(x,y);
		particle.name = "EnemyShootParticle";
		
		ParticleSystem particleData = particle.GetComponent<ParticleSystem>();
		particleData.Play();
		particleData.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();

		base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();

		x = base.gameObject.transform.position.x + _spriteOffset.x;
		y = base.gameObject.transform.position.y + _spriteOffset.y;
		tx = _currentTarget.transform.position.x + offset.x;
		ty = _currentTarget.transform.position.y + offset.y;
		angle = Mathf.Atan2(ty - y, tx - x);
		float sign = Mathf.Sign(Mathf.Cos(angle));
		// Snaps to 45 degree steps, rounding down when facing right and up when facing left.
		// Facing right, 60 becomes 45 and -10 becomes -45. Facing left, 100 becomes 135 and -170
		// becomes -135, which the +360 turns into 225. Clamping to -45..45 or 135..225 leaves
		// three directions per side.
		_clampedAngle = sign>0? Mathf.Floor(Mathf.Rad2Deg*angle/45f) : Mathf.Ceil(Mathf.Rad2Deg*angle/45f);
		_clampedAngle *= 45f;
		if(sign>0) {
			_clampedAngle = Mathf.Max(-45f, _clampedAngle);
			_clampedAngle = Mathf.Min(45f, _clampedAngle);
		} else {
			if(_clampedAngle < 0f) _clampedAngle += 360f;
			_clampedAngle = Mathf.Max(135f, _clampedAngle);
			_clampedAngle = Mathf.Min(225f, _clampedAngle);
		}
		// -45 and 225 aim down, 45 and 135 aim up, and 0 or 180 aim level. The flash is moved by
		// the same offset modifyBullet later gives the bullet.
		if(_clampedAngle == -45f || _clampedAngle == 225f) {
			PlayShootAnimator("AimDown"); 
			particle.transform.localPosition -= new Vector3(0f, 1f, 0f);
		} else if(_clampedAngle == 45f || _clampedAngle == 135f) {
			PlayShootAnimator("AimUp");
			particle.transform.localPosition += new Vector3(0f, 1f, 0f);
		} else {
			PlayShootAnimator("Aim");
			particle.transform.localPosition -= new Vector3(0f, 0.15f, 0f);
		}

		// DontRequireReceiver lets units without a shield handler ignore ShieldDown and ShieldUp.
		gameObject.SendMessage("ShieldDown", null, SendMessageOptions.DontRequireReceiver);
	}
	
	public override void OnAfterShoot() {
		base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		gameObject.SendMessage("ShieldUp", null, SendMessageOptions.DontRequireReceiver);
	}
	
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal (Vector3.forward, Mathf.PI*-0.5f);
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		Bullet data = bullet.GetComponent<Bullet>();
		data.SpriteAngle = -90f;
		data.SprRenderer.sprite = _spriteBullet;
		data.Anim.enabled = true;
		data.Anim.runtimeAnimatorController = _bulletAnimator;
		// Same three-way split as in OnBeforeShoot, using the _clampedAngle it stored.
		if(_clampedAngle == -45f || _clampedAngle == 225f) {
			PlayShootAnimator("ShootDown"); 
			bullet.transform.position -= new Vector3(0f, 1f, 0f);
		} else if(_clampedAngle == 45f || _clampedAngle == 135f) {
			PlayShootAnimator("ShootUp");
			bullet.transform.position += new Vector3(0f, 1f, 0f);
		} else {
			PlayShootAnimator("Shoot");
			bullet.transform.position -= new Vector3(0f, 0.15f, 0f);
		}
		CollisionControl2D bulletControl = bullet.GetComponent<CollisionControl2D>();
		// Velocity follows the snapped angle, not the exact target direction; at 225 degrees both
		// components are about -0.71 times TotalBulletSpeed().
		bulletControl.setVelocityX(Mathf.Cos(Mathf.Deg2Rad*_clampedAngle)*TotalBulletSpeed());
		bulletControl.setVelocityY(Mathf.Sin(Mathf.Deg2Rad*_clampedAngle)*TotalBulletSpeed());
	}
	
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}

}
