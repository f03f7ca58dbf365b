/*
 * Configures a green energy-gun shooter on ShootBase. Assets load in preloadVirtual, and stats and
 * saved Ghost upgrades are applied in Awake and Start. modifyBullet restyles each shot and starts
 * jitter, which weaves the bullet's path at a constant speed. Hits spawn an impact effect and
 * knockback, and with upgrade 1 a bullet this shot strikes is turned back to home on its own
 * shooter.
 */
using UnityEngine;
using System.Collections;

public class GhostShoot : ShootBase {
	private Object _particleHit;
	protected override void preloadVirtual() {
		_fireAudio = AssetManager.Instance.Load("Audio/energygun") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/energygun_hit") as AudioClip;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_geist/Ghost_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		// Before the game starts, one copy of the hit particle is created with its AudioSource
		// removed and destroyed after 0.016 seconds, so the prefab is instantiated once without
		// playing its sound.
		if (!GameManager.Instance.GameStarted) {
			GameObject m = Object.Instantiate(_particleHit) as GameObject;
			Object.Destroy(m.GetComponent<AudioSource>());
			Object.Destroy(m, 0.016f);
		}
	}

	// Use this for initialization
	void Awake () {
		this.FireRate = 1.0f;
		this.Burst = 2.0f;
		this.Cooldown = 1.5f;
		this.BulletLife = 5.0f;
		this.BulletSpeed = 7.0f;
		this.BulletHoming = 0.0f;
		this.BulletHP = 3;
		this.BulletIntercept = true;
		this.TargetRange = 7.0f;
		this.TargetArc = 180.0f;
		this.Damage = 4;
		this.ShotOrigin.Add(new Vector3(0, -0.4f, 0));
		// UPGRADES
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 0) > 0) {
			this.Burst += 1.0f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 2) > 0) {
			this.BulletHP = 6;
		}
		base.Awake();
		_shotDelay = 0.016f;
	}

	// Use this for initialization
	void Start () {
		base.Start ();
		// Applied after base.Start, one step per upgrade level: level 2 of upgrade 4 turns Damage
		// 4 into 8, and each level of upgrades 5 and 6 adds 3 health and 1 range. ResetEntity runs
		// after the health change.
		this.Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 4);
		Entity ent = this.gameObject.GetComponent<Entity>();
		ent.health += 3 * SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 5);
		this.TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 6);
		
		this.gameObject.GetComponent<Entity>().ResetEntity();
	}

	// Update is called once per frame
	void Update () {

	}
	void FixedUpdate() {
		base.FixedUpdate();
	}

	// Override Virtual methods
	protected override void modifyBullet(GameObject bullet) {
		
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		
		// RotateAroundLocal takes radians, so this turns the bullet a quarter turn clockwise,
		// matching SpriteAngle -90.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet bulletb = bullet.GetComponent<Bullet>();
		bulletb.SpriteAngle = -90.0f;
		bulletb.SprRenderer.sprite = null;
		bulletb.Anim.enabled = true;
		bulletb.Anim.runtimeAnimatorController = _bulletAnimator;

		ParticleSystem particle = bulletb.ParticleSmoke;
		ParticleSystem.EmissionModule emission = particle.emission;
		emission.rate = new ParticleSystem.MinMaxCurve(8);
		particle.startColor = new Color(0.5f, 1, 0, 1);
		particle.startLifetime = 0.65f;
		particle.startSize = 1.5f;

		bulletb.ParticleTrail.Stop();
		bulletb.ParticleTrail.Clear();

		//First jitter animations
		
		this.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
		StartCoroutine(jitter(bullet.GetComponent<CollisionControl2D>()));

		// Mod glow
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glow, 0, 255, 00, 128);
		GOMacros.SetScale(glow, 1, 1, 1);
		
		BoxCollider2D col = bullet.GetComponent<BoxCollider2D>();
		col.size = new Vector2(1.0f, 1.0f);
	}
	IEnumerator spin(GameObject obj, float vel) {
		while (obj != null) {
			Vector3 euler = obj.transform.eulerAngles;
			euler.z -= 3.0f * Mathf.Sign(vel);
			obj.transform.eulerAngles = euler;
			yield return new WaitForEndOfFrame();
		}
	}
	/// <summary>
	/// Weaves the bullet around its heading while keeping its speed. For heading 0° sign is 1, so
	/// the angle starts at 60° and drops 4° per frame. After 31 frames (-64°) multiplier flips and
	/// the angle climbs back, swinging between about 60° and -64°. A leftward heading gives sign
	/// -1, which mirrors the swing and flips the sprite.
	/// </summary>
	IEnumerator jitter(CollisionControl2D obj) {
		int i = 0;
		int multiplier = 1;
		float angle = Mathf.Atan2(obj.GetVelocity().y, obj.GetVelocity().x) * Mathf.Rad2Deg;
		float sign = Mathf.Sign(Mathf.Cos(angle * Mathf.Deg2Rad));
		if (sign == -1 && !obj.gameObject.GetComponent<SpriteRenderer>().flipY) {
			obj.gameObject.GetComponent<SpriteRenderer>().flipY = true;
		}
		angle += 60.0f * sign;

		// A destroyed bullet compares equal to null in Unity, which ends the coroutine.
		while (obj != null) {
			float vel = obj.GetVelocity().magnitude;
			angle -= 4 * multiplier * sign;
			obj.setVelocityX(vel * Mathf.Cos(angle * Mathf.Deg2Rad));
			obj.setVelocityY(vel * Mathf.Sin(angle * Mathf.Deg2Rad));
			i++;
			if (i > 30) {
				i = 0;
				multiplier *= -1;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 2) > 0) {
			bullet.Damage += 2;
		}
		//// PARTICLES EFFECTS
		GameObject child = Object.Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		child.transform.SetParent(GameObject.Find("GameStage").transform);
		child.name = "BulletDestroyParticle";
		ParticleSystem ps = child.GetComponent<ParticleSystem>();
		ModifyImpact(ps);
		ps.Play();
		(ps.GetComponent<Renderer>()).sortingLayerName = "Animations";
		child.AddComponent<ParticleAutoDestroy>();

		DoKnockback(bullet.gameObject, unit, 3.0f, 3.0f, 0.1f);
	}
	public override void OnBulletHit(Bullet bullet, GameObject target) {
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 2) > 0) {
			bullet.Damage += 2;
		}
		//FIRST PERK SET
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Ghost, 1) > 0) {
			deflectBullet(target);
		}
	}
	/// <summary>
	/// Takes over a struck bullet: swapping Source and Target makes it this shooter's and aims it
	/// at the unit that fired it, with homing 2, a 10 second timeout and one extra HP. Source is
	/// swapped first because getAngleTo reads it to face the bullet at its new target.
	/// </summary>
	private void deflectBullet(GameObject target) {
		GameObject glow = target.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glow, 0, 255, 00, 128);

		ParticleSystem particle = target.GetComponent<Bullet>().ParticleSmoke;
		ParticleSystem.EmissionModule emission = particle.emission;
		particle.startColor = new Color(0.5f, 1, 0, 1);
		particle = target.GetComponent<Bullet>().ParticleTrail;
		emission = particle.emission;
		particle.startColor = new Color(0.5f, 1, 0, 1);

		Bullet bullet = target.GetComponent<Bullet>();

		GameObject tmp = bullet.Source;
		bullet.Source = this.gameObject;
		bullet.Target = tmp;
		bullet.Damage = (int)(bullet.Damage * 1.0f);
		bullet.InitSource();
		bullet.SourceShoot(this);
		bullet.Homing = 2.0f;
		bullet.TimeOut = 10.0f;

		float angle = GOMacros.getAngleTo(bullet.Source, bullet.Target);
		Quaternion rot = bullet.transform.localRotation;
        rot.eulerAngles = new Vector3(0.0f, 0.0f, angle);
		bullet.transform.localRotation = rot;
		
		bullet.HP += 1;

		CollisionControl2D col = bullet.GetComponent<CollisionControl2D>();
		Vector3 vel = col.GetVelocity();
		// The velocity is reversed and sped up by a quarter: (3, 1) becomes (-3.75, -1.25).
		col.setVelocityX(vel.x * -1.25f);
		col.setVelocityY(vel.y * -1.25f);
	}
	public override void OnBulletDestroyed(Bullet bullet) {
	}

	/// <summary>
	/// Restyles a hit particle with size 3, the green impact material and a 3 by 2 texture sheet.
	/// Its sparks stay white while fading from full to zero alpha.
	/// </summary>
	public override void ModifyImpact(ParticleSystem particle) {
		particle.startSize = 3;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
		tex.numTilesX = 3;
		tex.numTilesY = 2;
		ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		ParticleSystem.ColorOverLifetimeModule col = sparks.colorOverLifetime;
		Gradient grad = new Gradient();
		grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
		col.color = grad;
	}
}
