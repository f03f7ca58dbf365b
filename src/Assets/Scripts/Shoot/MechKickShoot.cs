/*
 * Turns ShootBase into a melee kick. A bullet with no damage, no visible sprite and a 0.075 second
 * life covers targets up to 2.25 units away. OnBeforeShoot plays the aim animation and
 * modifyBullet plays the kick. The kick's effect comes from OnUnitHit, which launches the struck
 * unit.
 */
using UnityEngine;

public class MechKickShoot : ShootBase {
	
	private Object _particleShoot;
	private Object _particleHit;
	protected override void preloadVirtual() {
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
	}

	// Use this for initialization
	void Awake () {
		this.FireRate = 0.8f;
		this.Burst = 1.0f;
		this.Cooldown = 0.8f;
		// At speed 8, the bullet travels about 0.6 units before its life ends.
		this.BulletLife = 0.075f;
		this.BulletSpeed = 8.0f;
		this.BulletHoming = 20.0f;
		this.BulletIntercept = false;
		this.TargetRange = 2.25f;
		this.TargetArc = 180.0f;
		this.Damage = 0;
		this.ShotOrigin.Add(new Vector3(1, -0.5f, 0));
		base.Awake();
		_shotDelay = 0.16f;
	}

	// Use this for initialization
	void Start () {
		base.Start ();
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
		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;
        PlayShootAnimator("KickAim");
	}
	public override void OnAfterShoot() {
	}
	/// <summary>
	/// The bullet's sprite is cleared, so the kick hitbox is invisible.
	/// </summary>
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		bullet.GetComponent<Bullet>().SpriteAngle = -90.0f;
		bullet.GetComponent<SpriteRenderer>().sprite = null;
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		PlayShootAnimator("Kick");
		bullet.GetComponent<Bullet>().SourceShoot(this);
	}
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		// Units without a CollisionControl2D are not moved. The horizontal push follows the angle
		// from the mech's sprite centre to the unit's: a unit straight to the right gets velocity
		// (12, 16) and one to the left gets (-12, 16). The upward 16 is the same at any angle.
		CollisionControl2D col = unit.GetComponent<CollisionControl2D>();
		if (col != null) {
			float x = gameObject.transform.position.x + _spriteOffset.x;
			float y = gameObject.transform.position.y + _spriteOffset.y;
			Vector2 targetoffset = TargetFunctions.getSpriteOffset(unit);
			float x2 = unit.transform.position.x + targetoffset.x;
	        float y2 = unit.transform.position.y + targetoffset.y;
	        float angle = Mathf.Atan2(y2 - y, x2 - x);
	        col.setVelocityX(12.0f * Mathf.Cos(angle));
			col.setVelocityY(16f);
			//Reward attack
			if (unit.GetComponent<CharControl>()) 
			{
				// Units with a CharControl also take 0.55 knockback.
				unit.GetComponent<CharControl>().AddKnockback (5.5f/10f);
			}
		}
	}
	public override void EntityOnHealthDamage(Bullet bullet) {
		
	}
}
