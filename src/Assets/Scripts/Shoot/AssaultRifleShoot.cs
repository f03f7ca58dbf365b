/*
 * Builds a short-range burst rifle on top of ShootBase. preloadVirtual loads the audio, bullet
 * animator, impact material and hit particle. Awake sets the base gun stats, adds spread shots
 * from saved upgrades, then calls base.Awake, and Start adds per-level bonuses after base.Start.
 * Each bullet is restyled in modifyBullet as it is created, and OnUnitHit spawns an impact
 * particle that ModifyImpact restyles before it plays. Every upgrade read goes through
 * SaveManager.GetUpgradeForUnit with unit 1.
 */
using UnityEngine;
using AssemblyCSharp;

//### Assault Rifle shoot variation
public class AssaultRifleShoot : ShootBase {
	/// <summary>
	/// Prefab for the impact effect, loaded in preloadVirtual and instantiated on every unit hit.
	/// </summary>
	private Object _particleHit;
	
	//Preloads image assets used
	protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle_hit");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		
		//Preload particles
		if (!GameManager.Instance.GameStarted) {
			// Before the game starts, one throwaway copy is created, has its AudioSource removed
			// and is destroyed after 0.016 seconds, so the prefab gets instantiated once without
			// playing its sound.
			GameObject particle = (GameObject)GameObject.Instantiate(_particleHit);
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			GameObject.Destroy(particle, 0.016f);
		}
	}
	
	//Gun properties ***//
	void Awake () {
		FireRate = 0.15f;
		Burst = 3;
		Cooldown = 0.6f;
		BulletLife = 1.2f;
		BulletSpeed = 10f;
		BulletHoming = 0f;
		BulletRecoil = 10f;
		BulletIntercept = false;
		TargetRange = 6f;
		TargetArc = 90f;
		Damage = 2;

		// ShotOrigin and Multishots grow together in each branch below, so entries at the same
		// index pair an origin with an angle offset.
		ShotOrigin.Add (new Vector3 (0.6f, -0.6f, 0f));
		Multishots.Add (0f);

		//Upgrades
		if (SaveManager.Instance.GetUpgradeForUnit(1, 0) > 0) {
			BulletHP = 2;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(1, 1) > 0) {
			Multishots.Add (25f);
			ShotOrigin.Add (new Vector3 (0.6f, -0.6f, 0f));
		}
		if (SaveManager.Instance.GetUpgradeForUnit(1, 2) > 0) {
			// Inserted at the front with a matching origin so the angles stay in order; with both
			// spread upgrades Multishots is [-25, 0, 25].
			Multishots.Insert (0, -25f);
			ShotOrigin.Insert(0, new Vector3 (0.6f, -0.6f, 0f));
		}

		base.Awake ();
		// Set after base.Awake, so any value base.Awake gives _shotDelay is overwritten.
		_shotDelay = 0.016f;
		
	}
	
	//Called by GameManager.cs once the Game Starts Playing
	void Start() {
		base.Start();

		// Each bonus scales with the saved level: at level 3 Damage is 2 + 6 = 8, and at level 5
		// Cooldown is 0.6 - 0.4 = 0.2.
		Damage += 2*SaveManager.Instance.GetUpgradeForUnit(1, 3);
		Cooldown -= 0.08f*SaveManager.Instance.GetUpgradeForUnit(1, 4);
		Entity entity = base.gameObject.GetComponent<Entity>();
		entity.health += 3*SaveManager.Instance.GetUpgradeForUnit(1, 5);
		TargetRange += 1f*SaveManager.Instance.GetUpgradeForUnit(1, 6);
		base.gameObject.GetComponent<Entity>().ResetEntity();
	}

	void Update () {
	}

	/// <summary>
	/// Unity calls this class's own FixedUpdate, so the base logic runs only through this explicit
	/// call.
	/// </summary>
	void FixedUpdate() {
		base.FixedUpdate();
	}

	//Called when bullet is created, can be used to add spritesheet controller
	protected override void modifyBullet(GameObject bullet) {
		AudioManager.Instance.PlayOneShot(_fireAudio,0.5f);
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90;
		bulletObject.Anim.enabled = true;
		bulletObject.Anim.runtimeAnimatorController = _bulletAnimator;
		// Smoke and trail emitters are stopped and cleared so this bullet shows only its animated
		// sprite and glow.
		bulletObject.ParticleSmoke.Stop();
		bulletObject.ParticleSmoke.Clear();	
		bulletObject.ParticleTrail.Stop();
		bulletObject.ParticleTrail.Clear();	
		//Shooting animation
		base.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
		//Glow animation
		GameObject glowObj = bullet.transform.Find("Glow").gameObject;
		glowObj.transform.localPosition = new Vector3(0.5f,0,0);
		GOMacros.SetColor(glowObj,255,171,0,128);
		GOMacros.SetScale(glowObj,0.8f,0.8f, 1);
	}

	//Called on Emit, can be used to modify the particle emitter parameters
	public override void ModifyImpact(ParticleSystem particle) {
		particle.startSize = 2.3f;
		particle.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

		// Particle system modules are structs that write through to the system, so setting fields
		// on this local copy changes the emitter.
		var textureSheetAnimation = particle.textureSheetAnimation;
		textureSheetAnimation.numTilesX = 3;
		textureSheetAnimation.numTilesY = 2;
		
		//Spark styling
		ParticleSystem sparkObj = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		// Sparks shrink to 60% of their prefab size, and the gradient below keeps them yellow
		// while alpha fades from 1 to 0.
		sparkObj.startSize *= 0.6f;
		var col = sparkObj.colorOverLifetime;

		Gradient grad = new Gradient();
		grad.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.yellow, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) } );
		
		col.color = grad;
	}

	//Handles what happens when bullet times out
	public override void OnBulletTimeout(Bullet bullet) {
		//Remove the smoke trail
		bullet.DetachParticle ();
		// The bullet is hidden here rather than destroyed.
		GOMacros.SetVisible (bullet.gameObject, false);
	}

	//Handles what happens when bullet hits target
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		//Emit the particle
		GameObject particle = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		// Parented to the object named GameStage instead of the bullet, so the effect stays where
		// the hit happened.
		particle.transform.SetParent (GameObject.Find ("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		ParticleSystem particleComponent = particle.GetComponent<ParticleSystem> ();
		ModifyImpact(particleComponent);
		particleComponent.Play ();
		particleComponent.GetComponent<Renderer> ().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy> ();

		//Apply knockback to the target if applicable
		DoKnockback(bullet.gameObject,unit,3f,3f, 0.1f);
	}
}
