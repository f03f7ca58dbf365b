/*
 * Buzz saw gun whose projectiles bounce between enemies. On each unit hit, OnUnitHit plays an
 * impact effect, switches the bullet to the bolt animation and calls chainBounce. chainBounce
 * picks another target inside radius _aoe and, 0.1 seconds later, turns the bullet's velocity
 * toward it. With upgrade slot 2 of unit 7, a bullet whose search uses all five random draws is
 * sent back to the shooter and recorded in _returning. Update watches those bullets and bounces
 * them again once they come within 2.25 units of the shooter.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

//### Buzz Saw shoot variation
public class BuzzShoot : ShootBase {
	/// <summary>
	/// Impact effect prefab, instantiated on every unit hit.
	/// </summary>
	private Object _particleHit;
	/// <summary>
	/// Radius of the chainBounce search: 4, or 8 with upgrade slot 1.
	/// </summary>
	private float _aoe;
	/// <summary>
	/// Animator used while the projectile is in flight; OnUnitHit swaps it for _bolt after a hit.
	/// </summary>
	private RuntimeAnimatorController _ball;
	private RuntimeAnimatorController _bolt;
		
	//Preloads image assets used
	protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
		_bolt = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/buzz_bolt/Buzz_Bolt");
		_ball = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/buzz_bolt/Buzz_Ball");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		
		//Preload particles
		if (!GameManager.Instance.GameStarted) {
			GameObject particle = (GameObject)GameObject.Instantiate(_particleHit);
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			GameObject.Destroy(particle, 0.016f);
		}
	}
	
	//Gun properties
	void Awake () {
		FireRate = 0.8f;
		Burst = 2;
		Cooldown = 1.5f;
		BulletLife = 4;
		BulletSpeed = 15f;
		BulletHoming = 0f;
		BulletIntercept = false;
		BulletHP = 2;
		TargetRange = 9f;
		TargetArc = 120f;
		Damage = 4;
		Multishots.Add (0f);
		
		ShotOrigin.Add (new Vector3 (0.5f, 0.6f, 0));

		//Upgrades
		if (SaveManager.Instance.GetUpgradeForUnit(7, 0) > 0) {
			// The extra shot goes into both lists, so the 5 degree offset pairs with the higher
			// origin.
			Multishots.Add (5f);
			ShotOrigin.Add (new Vector3 (0.5f, 0.9f, 0));
		}
		_aoe = 4f;
		if (SaveManager.Instance.GetUpgradeForUnit(7, 1) > 0) {
			_aoe = 8f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(7, 2) > 0) {
			// The level itself is added, so at level 2 BulletHP goes from 2 to 4.
			BulletHP += SaveManager.Instance.GetUpgradeForUnit(7, 2);
		}

		base.Awake ();
		// Set after base.Awake, so any value base.Awake gives _shotDelay is overwritten.
		_shotDelay = 0.2f;
	}
	
	//Called by GameManager.cs once the Game Starts Playing
	void Start() {
		base.Start();
		// Damage rises by 2 per level (4 + 6 = 10 at level 3); health and shield rise by 3 per
		// level.
		Damage += 2*SaveManager.Instance.GetUpgradeForUnit(7, 4);
		Entity entity = base.gameObject.GetComponent<Entity>();
		entity.health += 3*SaveManager.Instance.GetUpgradeForUnit(7, 5);
		entity = base.gameObject.GetComponent<Entity>();
		entity.shield += 3*SaveManager.Instance.GetUpgradeForUnit(7, 6);
		base.gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	void Update () {
		//Check if the bullet needs to be bounced back
		Bullet foundBullet = null;
		// At most one returning bullet is bounced per frame: the first one found in reach.
		foreach (Bullet bullet in _returning.Keys) {
			// Unity's overloaded comparison reports destroyed objects as null, so bullets
			// destroyed since they were recorded are skipped.
			if (bullet != null) {
				if (GOMacros.getDistanceTo(bullet.gameObject, base.gameObject) <= 2.25f) {
					foundBullet = bullet;
					chainBounce(bullet);
					break;
				}
			}
		}
		// Removal waits until the loop has ended, because changing a Dictionary while enumerating
		// it throws InvalidOperationException.
		if (foundBullet != null) {
			_returning.Remove(foundBullet);
		}
	}

	void FixedUpdate() {
		base.FixedUpdate();
	}
	
	//Called when shoot sequence started, can be used to add spritesheet controller
	public override void OnBeforeShoot(Vector3 origin) {
		//Shooting animation
		base.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
	}
	
	//Called when bullet is created, can be used to add spritesheet controller
	protected override void modifyBullet(GameObject bullet) {
		AudioManager.Instance.PlayOneShot(_fireAudio,0.5f);
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.SpriteAngle = -90;
		bulletObject.Anim.enabled = true;
		bulletObject.Anim.runtimeAnimatorController = _ball;
		bulletObject.ParticleSmoke.Stop();
		bulletObject.ParticleSmoke.Clear();	
		bulletObject.ParticleTrail.Stop();
		bulletObject.ParticleTrail.Clear();	
		//Shooting animation
		base.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
		//Glow animation
		GameObject glowObj = bullet.transform.Find("Glow").gameObject;
		glowObj.transform.localPosition = new Vector3(0,0,0);
		GOMacros.SetColor(glowObj,0,255,255,128);
		GOMacros.SetScale(glowObj,0.5f,0.5f, 1);

		// glowObj gets overwritten by bullet "glow" scale value. Need to set separately
		GOMacros.SetScale(bullet, 0.6f, 0.6f, 0.6f);
	}

	//Called on Emit, can be used to modify the particle emitter parameters
	public override void ModifyImpact(ParticleSystem particle) {
		// Impact styling for this gun: start size 2.5, the energy material, a 3 by 2 tile sheet
		// and red sparks that fade out.
		particle.startSize = 2.5f;
		particle.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		
		var textureSheetAnimation = particle.textureSheetAnimation;
		textureSheetAnimation.numTilesX = 3;
		textureSheetAnimation.numTilesY = 2;
		
		//Spark styling
		ParticleSystem sparkObj = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		var col = sparkObj.colorOverLifetime;
		Gradient grad = new Gradient();
		grad.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) },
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
		particle.transform.SetParent (GameObject.Find ("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		ParticleSystem particleComponent = particle.GetComponent<ParticleSystem> ();
		ModifyImpact(particleComponent);
		particleComponent.Play ();
		particleComponent.GetComponent<Renderer> ().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy> ();
		
		//Recolor the spark
		ParticleSystem sparkObj = particleComponent.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		// Replaces the red-to-red gradient ModifyImpact just set, so hit sparks shift from red to
		// cyan as they fade.
		var col = sparkObj.colorOverLifetime;
		Gradient grad = new Gradient();
		grad.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.cyan, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) } );
		col.color = grad;

		//Set the bullet animation to bolt
		bullet.Anim.runtimeAnimatorController = _bolt;
		// Scale rises to 1.5 from the 0.6 set in modifyBullet, so the bolt is drawn larger than
		// the ball.
		GOMacros.SetScale (bullet.gameObject, 1.5f, 1.5f, 1.5f);
		
		//Apply knockback to target
		DoKnockback(bullet.gameObject,unit,4f,4f,0.1f);

		//Do AOE bounce on nearby units
		chainBounce(bullet, unit);
	}

	/// <summary>
	/// Bullets currently sent back toward the shooter; only the keys are used, and Update removes
	/// an entry once that bullet bounces again.
	/// </summary>
	private Dictionary<Bullet, bool> _returning = new Dictionary<Bullet, bool>();
	/// <summary>
	/// Called with the hit unit so that unit is skipped, or with no unit from Update so any target
	/// in range qualifies; the chosen target is applied after a 0.1 second delay.
	/// </summary>
	private void chainBounce(Bullet bullet, GameObject unit = null) {
		//Find possible targets
		Collider2D[] entities = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(base.gameObject));
		GameObject bounceTarget = null;
		int iters = 0;
		// Up to five random picks, which may repeat, and a pick equal to unit is skipped. If only
		// the hit unit is in range, all five picks fail and bounceTarget stays null. With no
		// colliders in range the loop never runs and iters stays 0.
		while (iters < 5 && entities.Length > 0) {
			int index = Random.Range (0, entities.Length);
			Collider2D col = entities [index];
			iters++;
			if (col.gameObject == unit) {
				continue;
			}
			bounceTarget = col.gameObject;
			break;
		}

		// Special alternative for red buzz
		if (SaveManager.Instance.GetUpgradeForUnit(7, 2) > 0) {
			// iters is 5 whenever the fifth draw was reached, and the bullet is then aimed at the
			// shooter instead.
			if (iters >= 5) {
				_returning[bullet] = true;
				bounceTarget = base.gameObject;
				bullet.RefreshTargets(bounceTarget);
			}
		}

		//If target gets found, bounce the bullet's velocity direction towards it
		LeanTween.delayedCall(0.1f, () => {
			// Both are checked again because the bullet or target can be destroyed during the 0.1
			// second wait.
			if (bounceTarget != null && bullet != null) {
				Vector3 bulletPos = bullet.gameObject.transform.position + (Vector3)TargetFunctions.getSpriteOffset(bullet.gameObject);
				Vector3 targetPos = bounceTarget.transform.position + (Vector3)TargetFunctions.getSpriteOffset(bounceTarget);
				float angle = Mathf.Atan2(targetPos.y - bulletPos.y, targetPos.x - bulletPos.x);
				CollisionControl2D collisionComponent = bullet.gameObject.GetComponent<CollisionControl2D>();
				// Speed is kept and only direction changes: a speed of 15 at an angle of 90
				// degrees gives velocity (0, 15).
				float velMagn = collisionComponent.GetVelocity().magnitude;
				collisionComponent.setVelocityX(Mathf.Cos(angle)*velMagn);
				collisionComponent.setVelocityY(Mathf.Sin(angle)*velMagn);
				Quaternion targetRot = bullet.transform.localRotation;
				// The sprite turns to the new heading, with the angle converted from radians to
				// degrees.
				targetRot.eulerAngles = new Vector3(0,0,angle*Mathf.Rad2Deg);
				bullet.transform.localRotation = targetRot;
				bullet.Target = bounceTarget;
				bullet.RefreshTargets(bounceTarget);
			}
		});
	}
}
