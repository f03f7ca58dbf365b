/*
 * Fires a lobbed crystal bomb that explodes. modifyBullet swaps in the bomb sprite, enlarges the
 * collider, sets the bullet to collide with obstacle and cover layers, and gives it gravity with
 * an upward kick. Hitting a unit or cover sets the bullet's HP to 0 and calls energyBlast, and so
 * does its destruction. energyBlast damages each entity within _aoe, adds an impact effect and
 * knockback on each, and spawns a blast effect scaled by _expScale. Awake and Start apply saved
 * upgrades for unit 6.
 */
using UnityEngine;
using AssemblyCSharp;

//### Crystl bomb shoot variation
public class CrystalShoot : ShootBase {
	/// <summary>
	/// Blast radius: 2, or 4 with upgrade slot 0.
	/// </summary>
	private float _aoe;
	/// <summary>
	/// Scale of the blast effect: 0.35, or 0.75 together with the larger radius.
	/// </summary>
	private float _expScale;
	private Object _particleHit;
	/// <summary>
	/// Blast effect prefab, spawned once per energyBlast call.
	/// </summary>
	private Object _particleBlast;
	private Sprite _bulletSprite;
		
	//Preloads image assets used
	protected override void preloadVirtual() {
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
		_bulletSprite = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "bomb_projectile");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		_particleBlast = AssetManager.Instance.Load("CrystalBlast");
		
		//Preload particles
		if (!GameManager.Instance.GameStarted) {
			GameObject particle = (GameObject)GameObject.Instantiate(_particleHit);
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			GameObject.Destroy(particle, 0.016f);
			// The blast prefab gets the same silent throwaway instance as the impact prefab.
			GameObject explosion = (GameObject)GameObject.Instantiate(_particleBlast);
			GameObject.Destroy(explosion.GetComponent<AudioSource>());
			GameObject.Destroy(explosion, 0.016f);
		}
	}
	
	//Gun properties
	void Awake () {
		FireRate = 0.75f;
		Burst = 2;
		Cooldown = 1.25f;
		BulletLife = 4;
		BulletSpeed = 8f;
		BulletHoming = 0f;
		BulletHP = 1;
		BulletIntercept = true;
		TargetRange = 7f;
		TargetArc = 120f;
		Damage = 3;
		
		ShotOrigin.Add(new Vector3(0f, 0f, 0));
		_aoe = 2f;
		_expScale = 0.35f;

		//Upgrades
		if (SaveManager.Instance.GetUpgradeForUnit(6, 0) > 0) {
			_aoe = 4f;
			_expScale = 0.75f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(6, 1) > 0) {
			// Slots 1 and 2 each add one shot per burst, for up to 4.
			Burst++;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(6, 2) > 0) {
			Burst++;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(6, 3) > 0) {
			// Replaces the base damage outright; Start still adds 2 per level of slot 4, so with
			// slot 4 at level 2 Damage is 8 + 4 = 12.
			Damage = 8;
		}
		
		base.Awake ();
		_shotDelay = 0.016f;
		
	}
	
	//Called by GameManager.cs once the Game Starts Playing
	void Start() {
		base.Start();
		Damage += 2*SaveManager.Instance.GetUpgradeForUnit(6, 4);
		Entity entity = base.gameObject.GetComponent<Entity>();
		entity.health += 3*SaveManager.Instance.GetUpgradeForUnit(6, 5);
		TargetRange += 1f*SaveManager.Instance.GetUpgradeForUnit(6, 6);
		base.gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	void Update () {
	}
	
	void FixedUpdate() {
		base.FixedUpdate();
	}
	
	//Called when bullet is created, can be used to add spritesheet controller
	protected override void modifyBullet(GameObject bullet) {
		Bullet bulletObject = bullet.GetComponent<Bullet>();
		bulletObject.ParticleSmoke.Stop();
		bulletObject.ParticleSmoke.Clear();	
		bulletObject.ParticleTrail.Stop();
		bulletObject.ParticleTrail.Clear();	
		AudioManager.Instance.PlayOneShot(_fireAudio,0.5f);
		bullet.GetComponent<SpriteRenderer>().sprite = _bulletSprite;
		GOMacros.SetScale (bullet, 0.25f,0.25f, 1);
		
		// BoxCollider2D size is in local units and scales with the object, so this 3 by 3 box
		// shrinks with the 0.25 scale set above.
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(3f, 3f);

		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
		bullet.GetComponent<Bullet>().SpriteAngle = -90;
		//Shooting animation
		base.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
		//Glow animation
		GameObject glowObj = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glowObj,128,255,0,128);
		GOMacros.SetScale(glowObj,3f,3f, 1);
		
		CollisionControl2D collisionComponent = bullet.GetComponent<CollisionControl2D>();
		//Set the bullet to bounce
		int mask = (1 << LayerMask.NameToLayer ("Obstacles"));
		mask |= (1 << LayerMask.NameToLayer ("Cover"));
		collisionComponent.CollisionMask = mask;
		collisionComponent.bounce = 1f;
		collisionComponent.friction = 0.3f;
		
		//Init gravity on bullet
		collisionComponent.setUseGravity(true);
		collisionComponent.jumpHeight = 3f;
		collisionComponent.timeToApex = 0.5f;
		// jumpHeight and timeToApex are assigned before calculateGravity, and jumpVelocity is read
		// only after it, giving an upward kick of 70% of that value.
		collisionComponent.calculateGravity();
		collisionComponent.AddVelocity(new Vector3(0, collisionComponent.jumpVelocity*0.7f, 0));
	}	
	
	//Handles what happens when bullet hits target
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		//Stop movement
		bullet.HP = 0;
		// The blast goes off at the moment of impact.
		energyBlast(bullet);
	}
	
	//Handles what happens when bullet hits cover
	public override void OnCoverHit(Bullet bullet, GameObject cover) {
		//Stop movement
		bullet.HP = 0;
		energyBlast (bullet);
	}

	//Handles what happens when bullet hits target
	public override void OnBulletHit(Bullet bullet, GameObject target) {
		//Size up
		GOMacros.SetScale (bullet.gameObject, bullet.transform.localScale.x+0.5f, bullet.transform.localScale.y+0.5f, 1);
		// Tint fades from white to red as HP drops: green and blue are 255 * HP / BulletHP, so at
		// half HP the color is (255, 127, 127).
		GOMacros.SetColor (bullet.gameObject, 255, (int)(255f*((float)bullet.HP/(float)BulletHP)), (int)(255f*((float)bullet.HP/(float)BulletHP)), 255);
	}
	
	/// <summary>
	/// Destruction of the bullet also detonates the bomb.
	/// </summary>
	public override void OnBulletDestroyed(Bullet bullet) {
		//Detonate!
		energyBlast(bullet);
	}

	//Deal damage to surrounding enemies and explode
	private void energyBlast(Bullet bullet) {
		//Deals damage to nearby things
		Collider2D[] entities = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(base.gameObject));
		// Every collider on the shooter's target layers within _aoe is checked. Those with an
		// Entity take the bullet's own Damage rather than this gun's field.
		foreach (Collider2D col in entities) {
			if (col.GetComponent<Entity>() != null) {
				col.GetComponent<Entity>().TakeDamage(bullet.Damage,bullet, base.gameObject);

				//Hit emit particles
				GameObject particle = Instantiate(_particleHit, base.gameObject.transform.position, base.gameObject.transform.rotation) as GameObject;
				// The impact effect is spawned at the shooter, then parented to the target and
				// moved to its sprite offset, so it ends up on the target and follows it.
				particle.transform.SetParent (col.transform);
				particle.transform.localPosition = TargetFunctions.getSpriteOffset(col.gameObject);
				particle.name = "BulletDestroyParticle";
				ParticleSystem particleComponent = particle.GetComponent<ParticleSystem> ();
				ModifyImpact(particleComponent);
				particleComponent.Play ();
				particleComponent.GetComponent<Renderer> ().sortingLayerName = "Animations";
				particle.AddComponent<ParticleAutoDestroy> ();
				
				//Apply knockback to target
				DoKnockback(bullet.gameObject,col.gameObject,6f,6f,0.1f);
			}
		}
		
		//Blast particle emit
		GameObject particle2 = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
		particle2.name = "EnergyBlastParticle";
		GOMacros.SetScale(particle2, _expScale, _expScale, _expScale);
		ParticleSystem particleComponent2 = particle2.GetComponent<ParticleSystem> ();
		particleComponent2.Play ();
		particleComponent2.GetComponent<Renderer> ().sortingLayerName = "Characters";
		// Drawn on the Characters layer at order -1, so it sits behind sprites at order 0 or above
		// on that layer.
		particleComponent2.GetComponent<Renderer> ().sortingOrder = -1;
		particle2.AddComponent<ParticleAutoDestroy> ();
	}
	
	//Called on Emit, can be used to modify the particle emitter parameters
	public override void ModifyImpact(ParticleSystem particle) {
		// Impact styling for the crystal: start size 3, a 2 by 3 tile sheet, and white sparks
		// fading from full to zero alpha.
		particle.startSize = 3f;
		particle.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		
		var textureSheetAnimation = particle.textureSheetAnimation;
		textureSheetAnimation.numTilesX = 2;
		textureSheetAnimation.numTilesY = 3;
		
		//Spark styling
		ParticleSystem sparkObj = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		var col = sparkObj.colorOverLifetime;
		
		Gradient grad = new Gradient();
		grad.SetKeys(
			new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) } );
		
		col.color = grad;
	}
}
