/*
 * Sets up a unit weapon that fires fast red projectiles which bounce off obstacles and cover a
 * limited number of times. Stats come from Awake and are raised by the upgrade levels in slots 0
 * to 6 of unit 11 in SaveManager. modifyBullet styles each bullet and, after a short delay, makes
 * obstacles reflect it. Hits on cover go through OnBulletBounce, which widens what the bullet
 * collides with, lowers its HP and destroys it at zero. Hits on units spawn a red impact effect
 * through ModifyImpact and push the unit back.
 */
using UnityEngine;

public class TronShoot : ShootBase
{
	Object _particleHit;
	private Sprite _spriteBullet;

	override protected void preloadVirtual()
	{
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");

		_spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "projectile_tron");

		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

		// When the game has not started yet, one impact effect is spawned with its AudioSource
		// removed, so it makes no sound, and it is destroyed after 0.016 s.
		if(!GameManager.Instance.GameStarted)
		{
			GameObject particle = (GameObject)(GameObject.Instantiate(_particleHit));
			Destroy(particle.GetComponent<AudioSource>());
			Destroy(particle, 0.016f);
		}
	}

	void Awake()
	{
		FireRate = 0.45f;
		Burst = 1f;
		Cooldown = 1.50f;
		
		BulletLife = 5f;
		BulletSpeed = 15f;
		BulletHoming = 0;
		BulletHP = 4;
		BulletIntercept = false;
		
		TargetRange = 8f;
		TargetArc = 120f;
		
		Damage = 4;
		
		ShotOrigin.Add(new Vector3(0.5f, -0.8f, 0));
		
		// Slots 0 and 1 are on/off upgrades applied before base.Awake: any level doubles
		// BulletLife to 10 and BulletHP to 8.
		if(SaveManager.Instance.GetUpgradeForUnit(11, 0) > 0)
		{
			BulletLife += 5f;
		}

		if(SaveManager.Instance.GetUpgradeForUnit(11, 1) > 0)
		{
			BulletHP += 4;
		}

		base.Awake();
		
		_shotDelay = 0.16f;
	}
	
	void Start()
	{
		base.Start();

		// These slots scale by level. Example: level 3 in slot 3 raises Damage from 4 to 10. Slot
		// 6 raises both TargetRange and BulletLife.
		Damage += 2*SaveManager.Instance.GetUpgradeForUnit(11, 3);
		gameObject.GetComponent<Entity>().shield += 3*SaveManager.Instance.GetUpgradeForUnit(11, 4);
		gameObject.GetComponent<Entity>().health += 3*SaveManager.Instance.GetUpgradeForUnit(11, 5);
		TargetRange += 1f*SaveManager.Instance.GetUpgradeForUnit(11, 6);
		BulletLife += 0.1f*SaveManager.Instance.GetUpgradeForUnit(11, 6);

		// ResetEntity runs after shield and health are changed.
		gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void FixedUpdate()
	{
		base.FixedUpdate();
	}

	protected override void modifyBullet(GameObject bullet)
	{
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2f);

		Bullet bulletScript = bullet.GetComponent<Bullet>();
		bulletScript.SpriteAngle = -90f;
		bulletScript.SprRenderer.sprite = _spriteBullet;

		ParticleSystem ps = bulletScript.ParticleSmoke;

		var emissionModule = ps.emission;
		emissionModule.rate = new ParticleSystem.MinMaxCurve(18f);
		ps.startColor = new Color(1f, 0f, 0f, 1f);
		ps.startLifetime = 2f;
		ps.startSize = 1.25f;

		bulletScript.ParticleTrail.startColor = new Color(1f, 0f, 0f, 1f);

		gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");

		Vector2 size = (Vector2)bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
		// The collider is set to a fixed 1 by 0.25, whatever the sprite's size.
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f, 0.25f);

		// Color
		GameObject child = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(child, 255, 0, 0, 128);
		GOMacros.SetScale(child, 1f,1f,1f);

		GOMacros.SetScale(bullet, 1.33f, 1.33f, 1.33f);

		CollisionControl2D cc = bullet.GetComponent<CollisionControl2D>();
		// For the first 0.08 s the bullet keeps its starting collision settings. After that it
		// collides only with Obstacles, with full bounce and no friction, so it reflects off
		// walls.
		LeanTween.delayedCall(0.08f, () =>
		{
			int mask = 1 << LayerMask.NameToLayer("Obstacles");
			cc.CollisionMask = mask;
			cc.bounce = 1f;
			cc.friction = 0f;
		});
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		GameObject particle = (GameObject)(GameObject.Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation));
		particle.transform.SetParent(GameObject.Find("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		
		ParticleSystem psystem = particle.GetComponent<ParticleSystem>();

		ModifyImpact(psystem);
		psystem.Play();
		psystem.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();

		DoKnockback(bullet.gameObject, unit, 4, 4, 0.1f );
	}

	public override void OnBulletHit(Bullet bullet, GameObject target)
	{
	}

	/// <summary>
	/// Cover hits are handled as bounces, so they use up bullet HP instead of destroying the bullet
	/// right away.
	/// </summary>
	public override void OnCoverHit(Bullet bullet, GameObject cover)
	{
		OnBulletBounce(bullet);
	}

	public override void OnBulletDestroyed(Bullet bullet)
	{
	}

	/// <summary>
	/// Sets the impact material, a 3 by 3 texture sheet, a larger start size, and sparks that stay
	/// red while fading from opaque to clear.
	/// </summary>
	public override void ModifyImpact(ParticleSystem particle)
	{
		particle.startSize = 2f;

		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

		var tsa = particle.textureSheetAnimation;
		tsa.numTilesX = 3;
		tsa.numTilesY = 3;

		ParticleSystem ps = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		var colorOverLifetime = ps.colorOverLifetime;
		Gradient gradient = new Gradient();
		gradient.SetKeys(new GradientColorKey[2]{ new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.red, 1f)}, 
		                 new GradientAlphaKey[2]{ new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.0f, 1f)});
		colorOverLifetime.color = new ParticleSystem.MinMaxGradient(gradient);
	}

	public override void OnBulletBounce(Bullet bullet)
	{
		CollisionControl2D cck = bullet.GetComponent<CollisionControl2D>();

		// With slot 2 upgraded, every bounce adds another 6 damage, so damage keeps growing with
		// each bounce.
		if(SaveManager.Instance.GetUpgradeForUnit(11, 2) > 0)
		{
			bullet.Damage += 6;
		}

		// After a bounce the bullet also collides with Players and Cover, not just Obstacles.
		int mask = 1 << LayerMask.NameToLayer("Obstacles");
		mask |= 1 << LayerMask.NameToLayer("Players");
		mask |= 1 << LayerMask.NameToLayer("Cover");
		cck.CollisionMask = mask;

		bullet.HP -= 1;
		bullet.RefreshTargets(null);
		// Example: a bullet with HP 4 is destroyed on its fourth bounce. DetachParticle runs
		// before the bullet is destroyed.
		if(bullet.HP <= 0)
		{
			bullet.DetachParticle();
			GameObject.Destroy(bullet.gameObject);
		}
	}
}
