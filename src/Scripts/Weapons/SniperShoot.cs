/*
 * Configures a sniper weapon on top of ShootBase. preloadVirtual loads its audio, bullet animator,
 * impact material and hit effect. Awake sets the base stats and applies upgrade slots 0 to 3 of
 * unit 4 before calling base.Awake, and Start adds the per-level bonuses from slots 4 to 6. Each
 * fired bullet is restyled red in modifyBullet. A hit spawns the AlienImpact effect, restyled
 * through ModifyImpact, and knocks the struck unit back, while a timed-out bullet is hidden rather
 * than destroyed.
 */
using UnityEngine;

public class SniperShoot : ShootBase {
	private Object _particleHit;
	
	protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/sniper");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/sniper_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_sniper_blue_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		
		// Only before the game has started, spawns one muted copy of the hit effect, with its
		// AudioSource removed, and destroys it 0.016 s later.
		if(!GameManager.Instance.GameStarted) {
			GameObject create = (GameObject)Instantiate(_particleHit);
			Destroy(create.GetComponent<AudioSource>());
			Destroy(create, 0.016f);
		}
	}
	
	void Awake() {
		
		// SHOT
		FireRate = 1.2f;
		Burst = 1f;
		Cooldown = 1.5f;
		
		// BULLET
		BulletLife = 1f;
		BulletSpeed = 10f;
		BulletHoming = 0f;
		BulletIntercept = false;
		BulletHP = 5;
		
		// TARGETS
		TargetRange = 9f;
		TargetArc = 30f;
		
		Damage = 8;
		
		// Baseline single shot: one Multishots entry of 0 with a 0.016 s delay from one
		// ShotOrigin. Upgrade slot 2 extends all three lists together, so each index keeps a
		// matching value in every list.
		Multishots.Add(0f);
		Multidelays.Add(0.016f);
		ShotOrigin.Add(new Vector3(1f, -0.35f, 0f));
		
		// SNIPER
		if(SaveManager.Instance.GetUpgradeForUnit(4,0) > 0) {
			FireRate = 0.6f; // faster shot
			BulletSpeed = 15f;
		}
		if(SaveManager.Instance.GetUpgradeForUnit(4,1) > 0) {
			// Slot 1 raises Burst from 1 to 2.
			Burst += 1f;
		}
		if(SaveManager.Instance.GetUpgradeForUnit(4,2) > 0) {
			// Slot 2 adds a second shot entry of 15 with a 0.15 s delay, fired from the same
			// origin as the first.
			Multishots.Add(15f);
			Multidelays.Add(0.15f);
			ShotOrigin.Add(new Vector3(1f, -0.35f, 0f));
		}
		if(SaveManager.Instance.GetUpgradeForUnit(4,3) > 0) {
			Cooldown = 0.75f;
		}
		
		// All stats are set before base.Awake runs; _shotDelay is assigned afterwards, so any
		// value base.Awake gave it is overwritten.
		base.Awake();
		_shotDelay = 0.016f;
	}
	
	void Start() {
		base.Start();
		
		// Slots 4 to 6 scale with their level: level 2 in slot 4 gives Damage 8 + 2*2 = 12, level
		// 3 in slot 5 adds 9 health, and level 1 in slot 6 takes TargetRange from 9 to 10.
		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(4,4);
		base.gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(4,5);
		TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(4,6);

		// Runs after the health bonus is added, so the reset sees the raised value.
		base.gameObject.GetComponent<Entity>().ResetEntity();
		
	}
	
	void Update() {
		
	}
	
	void FixedUpdate() {
		base.FixedUpdate();
	}
	
	public override void OnBeforeMulti(Vector3 origin) {
		base.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
	}
	
	protected override void modifyBullet(GameObject bullet) {
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		// Turns the bullet a quarter-turn clockwise (RotateAroundLocal takes radians) and records
		// the matching -90 degree SpriteAngle.
		bullet.transform.RotateAroundLocal (Vector3.forward, Mathf.PI*-0.5f);
		Bullet data = bullet.GetComponent<Bullet>();
		data.SpriteAngle = -90f;

		data.Anim.enabled = true;
		data.Anim.runtimeAnimatorController = _bulletAnimator;
		ParticleSystem particle = data.ParticleSmoke;
		// The emission module is a struct bound to the live system, so setting rate on the local
		// copy still changes the smoke. Smoke and trail are then tinted opaque red.
		ParticleSystem.EmissionModule particleEm = particle.emission;
		particleEm.rate = new ParticleSystem.MinMaxCurve(42.0f);
		particle.startColor = new Color(1f, 0f, 0f, 1f);
		particle.startSize = 0.8f;

		data.ParticleTrail.startColor = new Color(1f, 0f, 0f, 1f);
		
		// Expects a child named Glow on the bullet; it is pushed 0.5 along local x, tinted red
		// with alpha 128 and shrunk to 0.8.
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		glow.transform.localPosition = new Vector3(0.5f, 0f, 0f);
		glow.SetColor(255, 0, 0, 128);
		glow.SetScale(0.8f, 0.8f, 1f);
	}
	
	public override void ModifyImpact(ParticleSystem particle) {
		particle.startSize = 2.5f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
		// 3 by 2 tiles gives six frames read from the impact material's texture sheet.
		tex.numTilesX = 3;
		tex.numTilesY = 2;
		
		ParticleSystem spark = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		// Sparks stay red and fade from opaque to transparent over their lifetime.
		ParticleSystem.ColorOverLifetimeModule col = spark.colorOverLifetime;
		Gradient grad = new Gradient();
		grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) } );
		col.color = grad;
	}
	
	public override void OnBulletTimeout(Bullet bullet) {
		// The bullet is detached from its particle and hidden, not destroyed.
		bullet.DetachParticle();
		bullet.gameObject.SetVisible(false);
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		// particle explosion when hitting target
		GameObject particle;
		// The effect is placed at the bullet's position and rotation and parented to the GameStage
		// object, so such an object must exist in the scene.
		particle = Instantiate (_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		particle.transform.SetParent (GameObject.Find ("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		
		ParticleSystem particleData = particle.GetComponent<ParticleSystem> ();
		
		ModifyImpact(particleData);
		
		particleData.Play ();
		particleData.GetComponent<Renderer> ().sortingLayerName = "Animations";
		// ParticleAutoDestroy is left to remove the effect; nothing here keeps a reference to it.
		particle.AddComponent<ParticleAutoDestroy> ();

		ParticleSystem spark = particleData.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		ParticleSystem.ColorOverLifetimeModule col = spark.colorOverLifetime;
		Gradient grad = new Gradient();
		grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) } );
		col.color = grad;

		// apply knockback
		DoKnockback(bullet.gameObject, unit, 6f, 6f, 0.1f);
		
	}
}
