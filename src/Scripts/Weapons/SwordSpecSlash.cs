/*
 * Turns the ShootBase shot into a short-range slash. Its projectile is short-lived, intercepting,
 * has 10 HP and is fired from close by. Before the shot the unit stops, shows a flash and plays
 * its Shoot animation. modifyBullet gives the bullet an atlas sprite, a small hitbox and an orange
 * glow. A hit throws the struck unit away from the attacker and upward instead of calling
 * DoKnockback. When the bullet times out, is destroyed, or hits a unit with its HP at 0 or below,
 * shadowBullet leaves a glowing copy that grows and fades before it is removed.
 */
using UnityEngine;
using System.Collections;

public class SwordSpecSlash : ShootBase {
	private Sprite _spriteBullet;

	private Object _particleShoot;

	protected override void preloadVirtual() {
		// Custom Sprite Loading
		_spriteBullet = this.loadSpritefromAtlas ("Atlases/Projectiles", "projectile_tank");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		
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
		Cooldown = 1f;
		
		// BULLET
		BulletLife = 0.5f;
		BulletSpeed = 7f;
		BulletHoming = 0f;
		BulletHP = 10;
		BulletRecoil = 0f;
		BulletIntercept = true;
		
		// TARGETS
		TargetRange = 2.5f; // very short
		TargetArc = 90f; // adjust based on clamp angle if needed
		
		Damage = 3;
		
		Multishots.Add(0f);
		
		ShotOrigin.Add(new Vector3(1.5f, 0.5f, 0f));

		base.Awake();

		_shotDelay = 0.3f; // needs to stop around target a bit
		_shotClampAngle = 5f;// not 45, finer
		_shotClampArc = 90f;
	}
	
	void Start () {
		base.Start();
		// Same scaling as the soldier: 3 damage per SoldierLevel, and health rising in steps of 3
		// with LevelScale (LevelScale 5 gives floor(5/3)*3 = 3).
		Damage += GameManager.Instance.SoldierLevel * 3;
		base.gameObject.GetComponent<Entity>().health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 3f);
		base.gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	void Update () {
		
	}
	
	void FixedUpdate () {
		base.FixedUpdate();
	}
	
	public override void OnBeforeShoot(Vector3 origin) {
		float x = base.gameObject.transform.position.x + _spriteOffset.x;
		float y = base.gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = _currentTarget.getSpriteOffset();
		float tx = _currentTarget.transform.position.x + offset.x;
		float ty = _currentTarget.transform.position.y + offset.y;
		float angle = Mathf.Atan2(ty - y, tx - x);
		
		x = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		y = _spriteOffset.y + origin.y;
		
		GameObject particle = (GameObject)Instantiate(_particleShoot);
		particle.transform.SetParent(base.gameObject.transform);
		particle.transform.localPosition = new Vector3(x,y);
		particle.name = "EnemyShootParticle";
		
		ParticleSystem particleData = particle.GetComponent<ParticleSystem>();
		particleData.Play();
		particleData.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();
		
		base.gameObject.GetComponent<EnemyAIBase>().StopAndFire();

		// Always the plain Shoot state; there are no up or down variants.
		PlayShootAnimator("Shoot");
	}
	
	protected override void modifyBullet(GameObject bullet) {
		bullet.transform.RotateAroundLocal (Vector3.forward, Mathf.PI*-0.5f);
		bullet.GetComponent<Bullet>().SpriteAngle = -90f;
		bullet.GetComponent<SpriteRenderer>().sprite = _spriteBullet;
		bullet.gameObject.SetScale(1f, 1f, 1f);
		// Scale is reset to 1 before the sprite bounds are read. The collider is then set to a
		// third of the sprite's size, so a 3 by 1.5 sprite gets about a 1 by 0.5 box.
		Vector2 boundSize = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
		bullet.GetComponent<BoxCollider2D>().size = boundSize * 0.33f;
		Bullet data = bullet.GetComponent<Bullet>();
		data.ParticleSmoke.Stop ();
		data.ParticleSmoke.Clear ();
		data.ParticleTrail.Stop ();
		data.ParticleTrail.Clear ();

		// The Glow child is tinted orange and stretched to 2 by 3.
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		glow.SetColor(255, 128, 0, 255);
		glow.SetScale(2f, 3f, 1f);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		bullet.AddComponent<FlashSpriteColor>();
		bullet.GetComponent<Bullet>().SourceShoot(this);
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		CollisionControl2D unitControl = unit.GetComponent<CollisionControl2D>();
		float x = base.gameObject.transform.position.x + _spriteOffset.x;
		float y = base.gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = unit.gameObject.getSpriteOffset();
		float tx = unit.gameObject.transform.position.x + offset.x;
		float ty = unit.gameObject.transform.position.y + offset.y;
		float angle = Mathf.Atan2(ty - y, tx - x);
		
		// Throws the unit horizontally away from the attacker at 10 and upward at 12, whatever the
		// bullet's own direction.
		unitControl.setVelocityX(10f*Mathf.Sign(Mathf.Cos(angle)));
		unitControl.setVelocityY(12f);
		if(unit.GetComponent<CharControl>()) {
			unit.GetComponent<CharControl>().AddKnockback(0.7f);
		}
		// Once the bullet's HP is at 0 or below, a shadow marks where it was.
		if(bullet.HP <= 0) {
			shadowBullet(bullet);
		}
	}
	
	public override void OnAfterShoot() {
		base.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
	}
	
	public override void EntityOnHealthDamage(Bullet bullet) {
		// These empty overrides keep the base handling for health damage and cover hits from
		// running for this weapon.
		return;
	}
	
	public override void OnCoverHit(Bullet bullet, GameObject cover) {
		return;
	}
	
	public override void OnBulletDestroyed(Bullet bullet) {
		shadowBullet(bullet);
	}
	
	public override void OnBulletTimeout(Bullet bullet) {
		// The shadow is built from the bullet's current sprite and transform before the bullet is
		// hidden.
		shadowBullet(bullet);
		bullet.DetachParticle();
		bullet.gameObject.SetVisible(false);
	}
	
	private void shadowBullet(Bullet bullet) {
		// The shadow is a new object under GameStage, separate from the bullet, so hiding the
		// bullet does not affect it.
		GameObject shadow = new GameObject();
		shadow.transform.SetParent (GameObject.Find("GameStage").transform);
		shadow.name = "LucyShadow";
		shadow.transform.position = bullet.gameObject.transform.position;

		SpriteRenderer bulletSprite = bullet.gameObject.GetComponent<SpriteRenderer>();
		
		SpriteRenderer shadowSprite = shadow.AddComponent<SpriteRenderer> ();
		// Copies sprite, colour, flips, rotation, scale and sorting so the shadow lines up with
		// the bullet, then swaps in a glow material.
		shadowSprite.sprite = bulletSprite.sprite;
		shadowSprite.color = bulletSprite.color;
		shadowSprite.transform.position = bulletSprite.transform.position;
		shadowSprite.flipY = bulletSprite.flipY;
		shadowSprite.flipX = bulletSprite.flipX;
		shadowSprite.transform.localRotation = bulletSprite.transform.localRotation;
		shadowSprite.transform.localScale = bulletSprite.transform.localScale;
		shadowSprite.sortingLayerID = bulletSprite.sortingLayerID;
		shadowSprite.sortingOrder = bulletSprite.sortingOrder;
		shadowSprite.material = AssetManager.Instance.LoadMaterial("Particles/GalakZ/glow");

		// Grows by 0.15 on x and y over 0.5 s while fading, and is destroyed after 1.1 s whether
		// or not the fade has finished.
		LeanTween.scale(shadow, (Vector2) (shadowSprite.transform.localScale + new Vector3 (0.15f, 0.15f)), 0.5f);

		// The fade coroutine runs on this component, so it stops if this weapon's object is
		// disabled or destroyed; the timed Destroy still removes the shadow.
		StartCoroutine(fadeColor(shadowSprite));

		Destroy (shadow, 1.1f);
	}
	
	private IEnumerator fadeColor(SpriteRenderer sprite) {
		int alpha = 255;
		// Alpha drops by 7 from 255 every 0.016 s, giving 3 after 36 steps and -4 after 37. The
		// null check ends the loop once the shadow has been destroyed.
		while(sprite != null && sprite.color.a > 0f) {
			alpha -= 7;
			sprite.gameObject.SetColor (255, 255, 255, alpha);
			yield return new WaitForSeconds(0.016f);
		}
	}
}
