/*
 * Drives a boss weapon that marks the target's position with a shoot particle and, one second
 * later, deals area damage there instead of firing a travelling bullet. Awake sets the firing
 * stats and two sub-shot origins before base.Awake runs, and preloadVirtual loads the animator,
 * audio and particle prefabs. FixedUpdate forwards to ShootBase only while _isActive is set, and
 * Activate sets that flag and resets the cooldown, burst and rate counters. On each shot,
 * OnBeforeShoot picks the gun animation, and singleShot places the marker and starts the explosion
 * coroutine, which damages, knocks back and spawns the blast effect.
 */
using System;
using System.Collections;
using UnityEngine;

public class MechBossTrackingShot : ShootBase {
	// basic bullet behavior
	private Sprite _spriteBullet = null;

	private UnityEngine.Object _particleShoot;
	private UnityEngine.Object _particleHit;
    private UnityEngine.Object _particleBlast;

    /// <summary>
    /// Starts true, so this weapon fires from spawn until Activate(false) is called.
    /// </summary>
    private bool _isActive = true;

    /// <summary>
    /// Resetting the counters to their configured values means a re-enabled weapon waits a full
    /// Cooldown before its next burst rather than resuming mid-cycle.
    /// </summary>
    public void Activate(bool b) {
	    _isActive = b;
	    _currentCooldown = Cooldown;
	    _currentBurst = 0.0f;
	    _currentRate = FireRate;
    }

	protected override void preloadVirtual() {
		// basic bullet behavior.
		_spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Sniper_Bullet");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

		// shootbase
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		_particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

        // Before the game starts, each particle prefab is instantiated once with its AudioSource
        // removed, so the copy is silent, and it is destroyed after 0.016 s, about one frame at 60
        // fps.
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
        FireRate = 0.8f;
        Burst = 3;
        Cooldown = 2f;
        // Multiple objects

        BulletLife = 4;
        BulletSpeed = 12;
        BulletHoming = 0;
        BulletIntercept = false;
        TargetRange = 50;
        TargetArc = 180;
        Damage = 5;
        // The three lists are filled in step, so index 0 of each describes the first sub-shot
        // (delay 0.016 s, origin 0.5, -1.35) and index 1 describes the second (delay 0.3 s, origin
        // 2.5, -1.35).
        Multishots.Add(0);
        Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(0.5f, -1.35f, 0));
        Multishots.Add(0);
        Multidelays.Add(0.300f);
        ShotOrigin.Add(new Vector3(2.5f, -1.35f, 0));
        base.Awake();
        // Set after base.Awake, so this is the value in effect once the base setup has run.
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
	    // While inactive, the inherited FixedUpdate is skipped entirely, so no firing logic from
	    // ShootBase runs.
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
        // dir is the angle from the boss's sprite centre to the target's sprite centre; the sign
        // of its cosine mirrors origin.x, so for a target on the left, cos(dir) < 0 and an
        // origin.x of 0.5 becomes -0.5.
        float dir = Mathf.Atan2(unity - objy, unitx - objx);

        // Adjust shot origin from sprite to bullet origin
        objx = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(dir));
        objy = _spriteOffset.y + origin.y;

        // The gun animation is skipped while the rig is in either charge state, so a shot does not
        // interrupt that animation.
        bool guns = !_animationRig.IsCurrentStateName("IdleCharge") && !_animationRig.IsCurrentStateName("ChargeIdle");

        if(guns) PlayShootAnimator("Guns");
    }

    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        // create a cosmetic shoot particle
        var particle = Instantiate(_particleShoot) as GameObject;

        // The marker goes at the target's last known position, not at the gun, and shares the
        // boss's parent, so it does not move with the boss.
        particle.transform.position = lastTargetLoc;
        particle.transform.SetParent(gameObject.transform.parent);
        particle.name = "EnemyShootParticle";
        GOMacros.SetScale(particle, 2,2,2);

        var ps = particle.GetComponent<ParticleSystem>();
        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        particle.AddComponent<ParticleAutoDestroy>();
        // No Bullet is spawned here; all damage comes from the delayed explosion coroutine.
        StartCoroutine(explosion(lastTargetLoc));
    }

    private IEnumerator explosion(Vector3 targetLoc) {
	    // The one-second wait is the gap between marker and damage; a target that leaves the
	    // 1.5-unit circle in that time is not hit.
	    yield return new WaitForSeconds(1f);
        // --- do damage
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(targetLoc, 1.5f, TargetFunctions.getTargetMask(gameObject));

        // Only colliders carrying an Entity take damage and knockback; each gets its own hit
        // particle parented to it at its sprite offset, removed after 3 s.
        foreach (var hit in hitColliders) {
            if (hit.GetComponent<Entity>() != null) {
                hit.GetComponent<Entity>().TakeDamage(Damage, null, gameObject);

                // hit particle
                var particle = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                particle.transform.SetParent(hit.transform);
                particle.transform.localPosition = TargetFunctions.getSpriteOffset(hit.gameObject);
                particle.name = "BulletDestroyParticle";
                Destroy(particle, 3);

                DoKnockback(particle, hit.gameObject, 4f);
                particle = null;
            }
        }

        hitColliders = null;

        // big explosion
        var explode = Instantiate(_particleBlast, targetLoc, new Quaternion()) as GameObject;
        explode.name = "EnergyBlastParticle";
        GOMacros.SetScale(explode, 1.75f,1.75f,1.75f);
        Destroy(explode, 3f);
    }

	// bullet modifier - default: changes spawn position
	protected override void modifyBullet(GameObject bullet)
    {
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

	/// <summary>
	/// Knockback strength 4 matches the strength used by the explosion.
	/// </summary>
	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback(bullet.gameObject, unit, 4f);
	}
}
