/*
 * Drives a boss rocket barrage: each shot drops two markers near the target and, a second later,
 * launches one missile per marker from high above, aimed down at it. Awake sets the firing stats
 * and two sub-shot origins before base.Awake, and preloadVirtual loads the rocket sprite,
 * animator, audio and particles. _isActive starts false, so nothing fires until Activate(true);
 * FixedUpdate forwards to ShootBase only while it is set. singleShot places the markers and starts
 * one explosion coroutine per marker. Each coroutine builds a Bullet from _bulletPrefab, copies
 * this weapon's stats onto it and hands it to modifyBullet for its look, collider and launch
 * sound.
 */
using System;
using System.Collections;
using UnityEngine;

public class MechBossVMissiles : ShootBase {
	// basic bullet behavior
	private Sprite _spriteBullet = null;

	private UnityEngine.Object _particleShoot;
	private UnityEngine.Object _particleHit;
    private UnityEngine.Object _particleBlast;

    /// <summary>
    /// Starts false, so something must call Activate(true) before this weapon fires.
    /// </summary>
    private bool _isActive = false;

    /// <summary>
    /// Re-enabling restarts with a full Cooldown of 3 s and an empty burst counter.
    /// </summary>
    public void Activate(bool b) {
	    _isActive = b;
	    _currentCooldown = Cooldown;
	    _currentBurst = 0.0f;
	    _currentRate = FireRate;
    }

	protected override void preloadVirtual() {
		// basic bullet behavior.
		_spriteBullet = GOMacros.loadSpritefromAtlas (this, "Atlases/Projectiles", "boss_rocket");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");

		// shootbase
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		_particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

        // Silent copies of each particle prefab are spawned once before the game starts and
        // removed after 0.016 s.
        if (!GameManager.Instance.GameStarted) {
			var shootParticle = (UnityEngine.GameObject) UnityEngine.Object.Instantiate (_particleShoot);
			UnityEngine.GameObject.Destroy (shootParticle.GetComponent<AudioSource> ());
			UnityEngine.GameObject.Destroy (shootParticle, 0.016f);
			var hitParticle = (UnityEngine.GameObject) UnityEngine.Object.Instantiate (_particleHit);
			UnityEngine.GameObject.Destroy (hitParticle.GetComponent<AudioSource> ());
			UnityEngine.GameObject.Destroy (hitParticle, 0.016f);
            var blastParticle = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(_particleBlast);
            UnityEngine.GameObject.Destroy(blastParticle.GetComponent<AudioSource>());
            UnityEngine.GameObject.Destroy(blastParticle, 0.016f);
        }
	}

    private void Awake()
    {
        FireRate = 1.0f;
        Burst = 3;
        Cooldown = 3 * 1;
        // Multiple objects

        BulletLife = 3;
        BulletSpeed = 28;
        BulletHoming = 0;
        BulletIntercept = false;
        TargetRange = 50;
        TargetArc = 180;
        Damage = 5;
        // Parallel lists: sub-shot 0 fires after 0.016 s from (-2, 1), and sub-shot 1 fires after
        // 0.5 s from (1, 1).
        Multishots.Add(0);
        Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(-2, 1, 0));
        Multishots.Add(0);
        Multidelays.Add(0.5f);
        ShotOrigin.Add(new Vector3(1f, 1, 0));
        base.Awake();
        _shotDelay = 0.016f;
    }

    private void Start()
    {
		// don't forget to call this
        base.Start();
    }

    private void Update()
    {
    }

    void FixedUpdate ()
    {
	    if (!_isActive) return;
	    base.FixedUpdate ();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float objx = gameObject.transform.position.x + _spriteOffset.x;
        float objy = gameObject.transform.position.y + _spriteOffset.y;

        Vector2 vec2 = TargetFunctions.getSpriteOffset(_currentTarget);
        float unitx = _currentTarget.transform.position.x + vec2.x;
        float unity = _currentTarget.transform.position.y + vec2.y;
        float dir = Mathf.Atan2(unity - objy, unitx - objx);

        // Adjust shot origin from sprite to bullet origin
        objx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(dir));
        objy = _spriteOffset.y + origin.y;

        // The Rockets animation plays only when the rig is outside both charge states.
        bool gun = !_animationRig.IsCurrentStateName("IdleCharge") && !_animationRig.IsCurrentStateName("ChargeIdle");

        if(gun)
		    PlayShootAnimator("Rockets");
    }

    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        // create a cosmetic shoot particle
        for (int i = 0; i < 2; i++)
        {
            // Each pass of the loop makes one marker and starts its own missile coroutine, so
            // every shot yields two missiles.
            var loc = lastTargetLoc;
            // Markers sit 2 units below the boss's height, not at the target's height; only x
            // follows the target.
            loc.y = gameObject.transform.position.y-2;
            // The int overload of Random.Range excludes its maximum, so x is shifted by a whole
            // number from -6 to 5.
            loc.x += UnityEngine.Random.Range(-6, 6);
            var particle = Instantiate(_particleShoot) as GameObject;

            particle.transform.position = loc;
            particle.transform.SetParent(gameObject.transform.parent);
            particle.name = "EnemyShootParticle";
            GOMacros.SetScale(particle, 2, 2, 2);

            var ps = particle.GetComponent<ParticleSystem>();
            ps.Play();
            ps.GetComponent<Renderer>().sortingLayerName = "Animations";
            particle.AddComponent<ParticleAutoDestroy>();
            StartCoroutine(explosion(loc));
        }
    }

    private IEnumerator explosion(Vector3 targetLoc)
    {
        // The missile is launched one second after its marker appears.
        yield return new WaitForSeconds(1.0f);

        // Coroutines keep running while this component is disabled, so the launch is held back in
        // 0.3 s steps until the component is enabled again.
        while (!enabled)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // The missile starts 25 units above the boss and up to 5 units to either side of the
        // marker, and flies straight at it; with randomX equal to the marker's x, dir is -π/2 and
        // the added velocity is (0, -10, 0).
        float randomX = targetLoc.x + UnityEngine.Random.Range(-5f, 5f);
        float initY = gameObject.transform.position.y + 25;
        float dir = Mathf.Atan2(targetLoc.y - initY, targetLoc.x - randomX);

        var missile = (GameObject) Instantiate(_bulletPrefab, new Vector3(randomX, initY, 0), gameObject.transform.rotation);
        // The stage is looked up by name on every launch, so the scene must contain an object
        // named GameStage, or this line throws.
        missile.transform.SetParent(GameObject.Find("GameStage").transform);   // so its world z, not sheet z
        missile.transform.RotateAroundLocal(Vector3.forward, -90f);

        CollisionControl2D movingObject = missile.GetComponent<CollisionControl2D>();
        Bullet bullet = missile.GetComponent<Bullet>();
        // With gravity off, the missile keeps the straight line set by the 10-unit-per-second
        // velocity below.
        movingObject.setUseGravity(false);
        movingObject.AddVelocity(new Vector3(10 * Mathf.Cos(dir), 10 * Mathf.Sin(dir), 0));
        bullet.Source = gameObject;
        bullet.SourceShoot(this);
        bullet.TimeOut = BulletLife;
        // Damage comes from TotalDamage() rather than the raw Damage field.
        bullet.Damage = TotalDamage();
        bullet.Target = _currentTarget;
        bullet.Homing = BulletHoming;
        bullet.Intercept = BulletIntercept;
        bullet.HP = BulletHP;
        bullet.Explosion = _explodeParticle;
        bullet.SfxExplode = _hitAudio;

        // modifyBullet runs last, so its sprite, scale and collider settings are applied after all
        // the stat fields.
        modifyBullet(missile);
    }

    // bullet modifier - default: changes spawn position
    protected override void modifyBullet(GameObject bullet)
    {
        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90;
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;

        // The smoke trail emits 12 particles per second, each living 2.55 s at size 2.
        ParticleSystem ps = b.ParticleSmoke;
        ParticleSystem.EmissionModule emission = ps.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(12);
        ps.startLifetime = 2.55f;
        ps.startSize = 2f;

        // The launch sound plays here, once per missile, when the missile is spawned rather than
        // when its marker is shown.
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        GOMacros.SetScale(bullet, 0.8f,0.8f,0.8f);
        // The collider becomes a 3 by 0.75 box shifted 1 unit along local x, set after the 0.8
        // scale is applied to the object.
        bullet.GetComponent<BoxCollider2D>().offset = new Vector2(1,0);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(3, 0.75f);
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    /// <summary>
    /// A unit hit by a missile is pushed back with strength 4.
    /// </summary>
    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        DoKnockback(bullet.gameObject, unit, 4f);
    }
}
