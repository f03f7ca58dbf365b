/*
 * Gives the boss a close-range slash on top of ShootBase: a short-lived interceptable bullet fired
 * within 2.5 units and a 90-degree arc. Firing is gated by _isActive, which stays false until
 * Activate(true). OnBeforeShoot spawns a muzzle particle, halts the AI and plays the hold pose.
 * modifyBullet swaps the sprite, resizes the collider, tints the glow and plays the attack pose,
 * and OnAfterShoot resumes the AI. Hits launch the unit away, and when the slash ends,
 * shadowBullet leaves a fading glowing afterimage.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;

public class XFemaleBossSlash : ShootBase {
	
	bool _isActive = false;

	Sprite _spriteBullet;
	private Object _particleShoot;

	/// <summary>
	/// Resets the counters on every toggle, so each activation waits a full Cooldown of 2 before
	/// the first slash. Enabling also calls ResumeAfterFire.
	/// </summary>
	public void Activate(bool b) {
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
		if (b) {
			gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}
	}


	protected override void preloadVirtual() {
		_spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "projectile_tank");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

			_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		if (!GameManager.Instance.GameStarted) {
			GameObject obj = (GameObject)GameObject.Instantiate(_particleShoot);
			GameObject.Destroy(obj.GetComponent<AudioSource>());
			GameObject.Destroy(obj, 0.016F);
		}
	}

	void Awake() {
		FireRate = 1;
		Burst = 1;
		Cooldown = 2;
		BulletLife = 0.35f;
		BulletSpeed = 12;
		BulletHoming = 0;
		BulletHP = 10;
		BulletRecoil = 0;
		BulletIntercept = true;
		TargetRange = 2.5f;
		TargetArc = 90;
		Damage = 5;
		Multishots.Add(0);

		ShotOrigin.Add(new Vector3(-0.5f, 0f));


		base.Awake ();
		// Set after base.Awake, so these replace any value it assigns.
		_shotDelay = 0.33f;
		_shotClampAngle = 5;
	}

	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate() {
		if (_isActive) base.FixedUpdate();
	}


	override public void OnBeforeShoot(Vector3 origin) {
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 Spr = TargetFunctions.getSpriteOffset(_currentTarget);
		float x2 = _currentTarget.transform.position.x + Spr.x ;
		float y2 = _currentTarget.transform.position.y + Spr.y ;
		float angle = Mathf.Atan2(y2 - y, x2 - x);
		// Only the cosine's sign is kept, so the -0.5 x origin flips with the target's side. A
		// target to the right gives x = _spriteOffset.x - 0.5.
		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;


		GameObject shootParticle = GameObject.Instantiate (_particleShoot) as GameObject;
		shootParticle.transform.SetParent(gameObject.transform);
		shootParticle.transform.localPosition = new Vector3(x, y);
		shootParticle.name = "EnemyShootParticle";
		var ps = shootParticle.GetComponent<ParticleSystem>();
		ps.Play();
		ps.GetComponent<Renderer>().sortingLayerName = "Animations";
		shootParticle.AddComponent<ParticleAutoDestroy>();

			gameObject.GetComponent<EnemyAIBase>().StopAndFire();
			PlayShootAnimator("SlashHold");
		}

	override protected void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal (Vector3.forward, -90 * Mathf.Deg2Rad);
		bullet.GetComponent<Bullet>().SpriteAngle = -90;
		bullet.GetComponent<SpriteRenderer>().sprite = _spriteBullet;
		GOMacros.SetScale(bullet.gameObject, 1.0f, 1.0f, 1);
		Vector2 size = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
		// The collider is sized to 66% of the sprite bounds, so a 1.5 × 0.6 sprite gets a 0.99 ×
		// 0.396 box.
		bullet.GetComponent<BoxCollider2D> ().size = (size * 0.66f);
		Bullet b = bullet.GetComponent<Bullet>();
		b.ParticleSmoke.Stop();
		b.ParticleSmoke.Clear();
		b.ParticleTrail.Stop();
		b.ParticleTrail.Clear();
		GameObject glowBullet = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glowBullet, 255,128,0, 255);
		GOMacros.SetScale(glowBullet, 2.0F, 3.0F, 1);
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.AddComponent<FlashSpriteColor>();
		bullet.GetComponent<Bullet> ().SourceShoot (this);

		PlayShootAnimator ("SlashAttack");
	}

	override public void OnUnitHit(Bullet bullet, GameObject unit) {
		CollisionControl2D ccunit = unit.GetComponent<CollisionControl2D>();
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 Spr = TargetFunctions.getSpriteOffset(unit);
		float x2 = unit.gameObject.transform.position.x + Spr.x ;
		float y2 = unit.gameObject.transform.position.y + Spr.y ;
		float angle = Mathf.Atan2(y2 - y, x2 - x);
		// Pushes the unit 10 horizontally away from the boss, using the sign of the boss-to-unit
		// cosine, and 12 upward. CharControl units also get 0.7 of knockback.
		ccunit.setVelocityX(10 * Mathf.Sign(Mathf.Cos(angle)));
		ccunit.setVelocityY(12);
		if ((bool)unit.GetComponent<CharControl>()) {
			unit.GetComponent<CharControl>().AddKnockback(0.7f);
		}

		// A hit that leaves the bullet with no HP also gets an afterimage.
		if (bullet.HP <= 0) { 
			shadowBullet (bullet);
		}
	}

	override public void OnAfterShoot() {
		gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
	}


	override public void EntityOnHealthDamage(Bullet bullet) {
	}

	override public void OnCoverHit(Bullet bullet, GameObject cover) {
	}

	override public void OnBulletDestroyed(Bullet bullet) {
		shadowBullet (bullet);
	} 	

	override public void OnBulletTimeout(Bullet bullet) {
		shadowBullet (bullet);
		bullet.DetachParticle ();
		// On timeout the bullet is hidden and its particle detached, leaving only the afterimage
		// visible.
		GOMacros.SetVisible (bullet.gameObject, false);
	} 


	void shadowBullet(Bullet bullet) {
		// The afterimage is a separate object under GameStage. It copies the bullet's sprite,
		// color, flips, transform and sorting, so it outlives the bullet. It grows by 0.15 over
		// 0.5 s and is destroyed after 1.1 s.
		GameObject shadow = new GameObject();
		shadow.transform.SetParent(GameObject.Find("GameStage").transform);
		shadow.name = "LucyShadow";
		shadow.transform.position = bullet.gameObject.transform.position;
		SpriteRenderer sr = shadow.AddComponent<SpriteRenderer>();
		SpriteRenderer sh = bullet.gameObject.GetComponent<SpriteRenderer>();
		sr.sprite = sh.sprite;
		sr.color = sh.color;
		sr.transform.position = sh.transform.position;
		sr.flipY = sh.flipY;
		sr.flipX = sh.flipX;
		sr.transform.localRotation = sh.transform.localRotation;
		sr.transform.localScale = sh.transform.localScale;
		sr.sortingLayerID = sh.sortingLayerID;
		sr.sortingOrder = sh.sortingOrder;
		sr.material = AssetManager.Instance.LoadMaterial("Particles/GalakZ/glow");
	
		LeanTween.scale(shadow, (Vector2)(sr.transform.localScale + new Vector3(0.15f, 0.15f)), 0.5f);
		StartCoroutine (fadeColor (sr));
		Destroy(shadow, 1.1f);
	} 


	IEnumerator fadeColor(SpriteRenderer sprite){
		// The value passed to SetColor drops by 7 every 0.016 s, so from 255 it reaches -4 after
		// 37 steps. The loop stops once the renderer's alpha is no longer above zero or the
		// renderer is destroyed.
		int countColor = 255;
		while (sprite != null && sprite.color.a > 0) {
			countColor -= 7;
			GOMacros.SetColor(sprite.gameObject, 255, 255, 255, countColor);
			yield return new WaitForSeconds(0.016f); 
		}	
	}




}
