/*
 * Configures a rocketeer shooter that fires homing missiles in bursts, with Rocketeer upgrades
 * adding bursts, a second spread shot, a shorter cooldown, damage, health and range. modifyBullet
 * records every fired missile. FixedUpdate prunes destroyed ones and holds firing at zero once the
 * live count reaches Burst times Multishots.Count, until all of them are gone. Missiles that time
 * out detach their particles and are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissilesShoot : ShootBase {
	
	private Object _missileTrail;

	/// <summary>
	/// Holds missiles fired and not yet destroyed; it is filled in modifyBullet and pruned in
	/// FixedUpdate.
	/// </summary>
	private List<GameObject> _activeMissiles;
	/// <summary>
	/// Set when the cap is reached and cleared only once no missile remains, so firing does not
	/// resume as soon as one missile dies.
	/// </summary>
	private bool _atMaxMissiles = false;

	protected override void preloadVirtual() {
		_fireAudio = AssetManager.Instance.Load("Audio/missile") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/missile_hit") as AudioClip;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_yellow/Missile_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
		_missileTrail = AssetManager.Instance.Load("Jetpack");
		if (!GameManager.Instance.GameStarted) {
			GameObject missileTrail = Object.Instantiate(_missileTrail) as GameObject;
			Object.Destroy(missileTrail, 0.016f);
		}
	}
	// Use this for initialization
	void Awake () {
		this.FireRate = 0.4f;
		this.Burst = 3.0f;
		this.Cooldown = 1.0f;
		this.BulletLife = 2.5f;
		this.BulletSpeed = 5.0f;
		this.BulletHoming = 3.0f;
		this.BulletRecoil = 45.0f;
		this.BulletIntercept = false;
		this.TargetRange = 6.0f;
		this.TargetArc = 90.0f;
		this.Multishots.Add(25.0f);
		this.ShotOrigin.Add(new Vector3(-0.25f, -0.2f, 0));
		this.Damage = 3;
		
		// UPGRADES
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 0) > 0) {
			this.Burst += 1.0f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 1) > 0) {
			this.Burst += 1.0f;
		}
		// Upgrade 2 adds a second Multishots angle with its own ShotOrigin entry, which also
		// doubles the missile cap.
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 2) > 0) {
			this.Multishots.Add(55.0f);
			this.ShotOrigin.Add(new Vector3(-0.25f, -0.2f, 0));
		}
		if (SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 3) > 0) {
			this.Cooldown = 0.6f;
		}
		
		
		base.Awake();
		// Override basic values

		_activeMissiles = new List<GameObject>();
		// Created in Awake, before any FixedUpdate reads it.
		_atMaxMissiles = false;
		_shotDelay = 0.016f;
	}

	// Use this for initialization
	void Start () {
		base.Start ();
		// again, if upgraded
		this.Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 4);
		Entity ent = this.gameObject.GetComponent<Entity>();
		ent.health += 3 * SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 5);
		this.TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(UnitList.Rocketeer, 6);
		this.gameObject.GetComponent<Entity>().ResetEntity();
	}

	// Update is called once per frame
	void Update () {
	}
	void FixedUpdate() {
		// Removes destroyed missiles in place: i advances only past a kept entry, because RemoveAt
		// shifts the next entry into slot i.
		int i = 0;
	    while(i < _activeMissiles.Count) 
	    {
	      if (_activeMissiles[i] == null) 
		  {
	        _activeMissiles.RemoveAt(i);
	      } 
		  else 
	      {
	        ++i;
	      }
	    }
	    _activeMissiles.TrimExcess();
		// With no upgrades the cap is 3 × 1 = 3. With upgrades 0, 1 and 2, Burst is 5 and there
		// are two Multishots, so the cap is 10.
		if (_activeMissiles.Count >= Burst * Multishots.Count) {
			_atMaxMissiles = true;
		}
		if (_activeMissiles.Count == 0 && _atMaxMissiles) {
			_atMaxMissiles = false;
		}
		if (_atMaxMissiles) {
			// NO MORE FIRING!!
			this._currentRate = 0.0f;
			this._currentCooldown = 0.0f;
			this._currentBurst = 0.0f;
		}
		
		base.FixedUpdate();
	}
	// Override Virtual methods
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
		Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90.0f;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		ParticleSystem particle = b.ParticleSmoke;
		ParticleSystem.EmissionModule emission = particle.emission;
		emission.rate = new ParticleSystem.MinMaxCurve(10);
		particle.startColor = new Color(1, 0.55f, 0, 1);
		particle.startLifetime = 0.75f;
		particle = b.ParticleTrail;
		particle.startColor = new Color(1, 0.55f, 0, 1);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.25f);
		base.gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");

		// Registering here ties every fired missile to the cap checked in FixedUpdate.
		_activeMissiles.Add(bullet);

		// Mod glow
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		glow.transform.localPosition = new Vector3(0.05f, 0.05f, 0);
		GOMacros.SetColor(glow, 171, 255, 0, 128);
		GOMacros.SetScale(glow, 0.3f, 0.3f, 1);
		
		// A missile moving left is flipped vertically to mirror its leftward direction.
		if (bullet.GetComponent<CollisionControl2D>().GetVelocity().x < 0) {
			bullet.GetComponent<SpriteRenderer>().flipY = true;
		}
		

		GOMacros.SetScale(bullet, 1.5f, 1.5f, 1.5f);
	}
	/// <summary>
	/// Larger than Ghost's impact (size 3.5), with a 2 by 3 texture sheet and yellow sparks that
	/// fade from full to zero alpha.
	/// </summary>
	public override void ModifyImpact( ParticleSystem particle) {
		particle.startSize = 3.5f;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
		tex.numTilesX = 2;
		tex.numTilesY = 3;
		ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		ParticleSystem.ColorOverLifetimeModule col = sparks.colorOverLifetime;
		Gradient grad = new Gradient();
		grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.yellow, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
		col.color = grad;
	}
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		
		DoKnockback(bullet.gameObject, unit, 5.0f, 5.0f, 0.1f);
	}
	public override void OnBulletTimeout(Bullet bullet) {
		// A timed-out missile detaches its particle and is hidden rather than removed here. It
		// stays in _activeMissiles until it is destroyed.
		bullet.DetachParticle();
		GOMacros.SetVisible(bullet.gameObject, false);
	}
}
