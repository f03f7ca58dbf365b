/*
 * Builds a short-range slash weapon on top of ShootBase. It loads its projectile sprite, sounds
 * and impact assets, sets starting stats in Awake, and scales them by saved upgrade levels for
 * unit 9 in Start. modifyBullet restyles regular shots as they are fired. A double jump can launch
 * a ring of homing spikes, which jumpSpike builds with the same styling. Unit hits spawn a
 * restyled impact particle and knock the unit back, and a bullet that times out is hidden after
 * its particle is detached.
 */
using UnityEngine;

public class RazorSlash : ShootBase
{
    Sprite _spriteBullet;
    Object _particleHit;

    protected override void preloadVirtual()
    {
        _spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "razor_projectile");

        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        // Outside a started game, one hit particle is spawned and destroyed about one 60 fps frame
        // later (0.016 s), with its AudioSource removed first so the spawn plays no sound from it.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject hit = (GameObject)Instantiate(_particleHit);
            Destroy(hit.GetComponent<AudioSource>());
            Destroy(hit, 0.016f);
        }
    }

    // Use this for initialization
    void Awake()
    {
        // These stats are assigned before base.Awake runs, so base.Awake sees them; Start later
        // adjusts several of them by upgrade level.
        FireRate = 0.9f;
        Burst = 1.0f;
        Cooldown = 0.9f;
        BulletLife = 0.35f;
        BulletSpeed = 12f;
        BulletHoming = 0;
        BulletHP = 10;
        BulletRecoil = 0;
        BulletIntercept = true;
        TargetRange = 3.5f;
        TargetArc = 60f;
        Damage = 4;

        // Multishots and ShotOrigin are appended in pairs, so each shot entry has its origin at
        // the same index.
        Multishots.Add(0f);
        ShotOrigin.Add(new Vector3(0.25f, -0.5f, 0.0f));

        // Upgrade 2 adds a second entry of 30 with the same origin as the first.
        if (SaveManager.Instance.GetUpgradeForUnit(9, 2) > 0)
        {
            Multishots.Add(30f);
            ShotOrigin.Add(new Vector3(0.25f, -0.5f, 0.0f));
        }

        base.Awake();

        // Set after base.Awake, so these values replace anything base.Awake assigns to them.
        _shotDelay = 0.08f;
        _shotClampAngle = 5f;
        _shotClampArc = 60f;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();

        // Each level of upgrade 3 takes 0.08 off both timings, e.g. level 3 gives 0.9 - 0.24 =
        // 0.66.
        Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(9, 3);
        FireRate -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(9, 3);

        // Damage grows by 2 per level of upgrade 4 (level 2 gives 4 + 4 = 8), and shield and
        // health by 3 per level of upgrades 5 and 6.
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(9, 4);

        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(9, 5);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(9, 6);

        // Upgrade 1 lengthens bullet life and targeting range together by 0.3 per level, e.g.
        // level 2 gives 0.95 s and 4.1.
        BulletLife += 0.3f * SaveManager.Instance.GetUpgradeForUnit(9, 1);
        TargetRange += 0.3f * SaveManager.Instance.GetUpgradeForUnit(9, 1);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    /// <summary>
    /// Needs _currentTarget set, because its position is read without a null check. Atan2 gives the
    /// angle from this sprite's centre to the target's sprite centre, and the sign of its cosine is
    /// 1 for a target to the right and -1 to the left.
    /// </summary>
    public override void OnBeforeShoot(Vector3 origin)
    {
        float sx = gameObject.transform.position.x + _spriteOffset.x;
        float sy = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 tOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float ex = _currentTarget.transform.position.x + tOffset.x;
        float ey = _currentTarget.transform.position.y + tOffset.y;

        float radians = Mathf.Atan2(ey - sy, ex - sx);

        sx = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(radians)));
        sy = _spriteOffset.y + origin.y;

        gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
    }

    protected override void modifyBullet(GameObject bullet)
    {
        // RotateAroundLocal takes radians here; the -π/2 turn matches the -90 degree SpriteAngle
        // stored on the next line.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2.0f);
        bullet.GetComponent<Bullet>().SpriteAngle = -90f;
        bullet.GetComponent<SpriteRenderer>().sprite = _spriteBullet;
        GOMacros.SetScale(bullet.gameObject, 1.0f, 1.0f, 0.5f);

        Vector2 spriteSize = (Vector2)bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
        // The collider is shrunk to 66% of the sprite's bounds, so contact needs more overlap than
        // the visible sprite.
        bullet.GetComponent<BoxCollider2D>().size = spriteSize * 0.66f;

        Bullet _b = bullet.GetComponent<Bullet>();
        
        // Smoke and trail are stopped and cleared, so this projectile shows neither effect.
        _b.ParticleSmoke.Stop();
        _b.ParticleSmoke.Clear();

        _b.ParticleTrail.Stop();
        _b.ParticleTrail.Clear();

        // Expects a child named Glow; it is tinted orange, stretched 1.5 by 0.75 and pushed 0.5
        // along the bullet's local x.
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 255, 128, 0, 255);
        GOMacros.SetScale(glow, 1.5f, 0.75f, 1f);
        glow.transform.localPosition = new Vector3(0.5f, 0f, 0f);

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.50f);

        bullet.GetComponent<Bullet>().SourceShoot(this);
    }

    public override void OnAfterShoot()
    {

    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public void OnWallJump()
    {
    }

    public void OnDoubleJump()
    {
        gameObject.GetComponent<CharControl>().AnimateSpriteState("Roll");
        launchSpikes();
    }

    void launchSpikes()
    {
        // Spikes need upgrade 0. With upgrade 2 the ring grows from 4 spikes offset 45 degrees to
        // 6 spikes starting at 0.
        if (SaveManager.Instance.GetUpgradeForUnit(9, 0) > 0)
        {
            int spikes = 4;
            int angle = 45;
            if (SaveManager.Instance.GetUpgradeForUnit(9, 2) > 0)
            {
                spikes = 6;
                angle = 0;
            }
            for (int i = 0; i < spikes; i++)
            {
                // Spikes are evenly spaced: for 4 spikes i = 1 gives 45 + 90 = 135 degrees, so the
                // ring is 45/135/225/315; for 6 it is 0/60/.../300.
                float _a = angle + ((360.0f / (float)spikes) * (float)i);
                jumpSpike(Mathf.Deg2Rad * _a);
            }
        }
    }

    void jumpSpike(float angle)
    {
        float sx = gameObject.transform.position.x + _spriteOffset.x;
        float sy = gameObject.transform.position.y + _spriteOffset.y;

        float dx = Mathf.Cos(angle);
        float dy = Mathf.Sin(angle);

        // Spawns at this unit's sprite centre and expects a GameObject named GameStage to parent
        // it.
        GameObject _bullet = (GameObject)Instantiate(_bulletPrefab, new Vector3(sx, sy, 0.0f), transform.rotation);
        _bullet.transform.SetParent(GameObject.Find("GameStage").transform);
        // Together with the -π/2 turn further down, the net rotation equals the travel angle.
        _bullet.transform.RotateAroundLocal(Vector3.forward, angle + (Mathf.PI / 2.0f));
        CollisionControl2D _cc = _bullet.GetComponent<CollisionControl2D>();
        Bullet _ec = _bullet.GetComponent<Bullet>();
        _cc.setUseGravity(false);
        // Gravity is off, so the spike flies straight along the unit direction (cos, sin) at
        // TotalBulletSpeed.
        _cc.AddVelocity(new Vector3(dx * TotalBulletSpeed(), dy * TotalBulletSpeed(), 0.0f));

        _ec.Source = gameObject;
        _ec.SourceShoot(this);
        // Lifetime follows upgrade 1 like BulletLife: 0.30 s plus 0.30 s per level.
        _ec.TimeOut = 0.30f + 0.30f * SaveManager.Instance.GetUpgradeForUnit(9, 1);
        _ec.Damage = TotalDamage();
        // Every spike homes fully on the current target, whatever angle it was launched at.
        _ec.Target = _currentTarget;
        _ec.Homing = 1.0f;
        _ec.Intercept = BulletIntercept;
        _ec.HP = BulletHP;
        _ec.Explosion = _explodeParticle;
        _ec.SfxExplode = _hitAudio;

        _bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2.0f);
        _bullet.GetComponent<Bullet>().SpriteAngle = -90f;
        _bullet.GetComponent<SpriteRenderer>().sprite = _spriteBullet;

        Bullet _b = _bullet.GetComponent<Bullet>();

        _b.ParticleSmoke.Stop();
        _b.ParticleSmoke.Clear();

        _b.ParticleTrail.Stop();
        _b.ParticleTrail.Clear();

        GameObject glow = _bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 255, 128, 0, 255);
        GOMacros.SetScale(glow, 1.5f, 0.75f, 1f);
        glow.transform.localPosition = new Vector3(0.5f, 0f, 0f);

        _bullet.GetComponent<Bullet>().SourceShoot(this);

        // After the shared styling, the whole spike is scaled down to 0.7 of its size.
        GOMacros.SetScale(_bullet, 0.7f, 0.7f, 0.7f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // A missing particle system is ignored.
        if (particle == null)
            return;

        particle.startSize = 2.5f;

        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
        ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
        tex.enabled = true;
        // A 3 by 3 texture sheet animates through 9 tiles, and the burst below emits exactly one
        // particle at time 0.
        tex.numTilesX = 3;
        tex.numTilesY = 3;
        ParticleSystem.EmissionModule em = particle.emission;
        em.SetBursts(new ParticleSystem.Burst[] {
            new ParticleSystem.Burst(0.0f, 1, 1)
        });

        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
        // The child named Sparks is shrunk to 75% and given a red colour whose alpha fades from 1
        // to 0 over its lifetime.
        sparks.startSize *= 0.75f;

        ParticleSystem.ColorOverLifetimeModule colorlt = sparks.colorOverLifetime;

        Gradient gradient = new Gradient();
        gradient.SetKeys(
        new GradientColorKey[] { 
            new GradientColorKey(Color.red, 0.0f), 
            new GradientColorKey(Color.red, 1.0f) 
        },
        new GradientAlphaKey[] { 
            new GradientAlphaKey(1.0f, 0.0f),
            new GradientAlphaKey(0.0f, 1.0f)
        }
    );

        colorlt.color = new ParticleSystem.MinMaxGradient(gradient);
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // The impact is spawned at the bullet's position and rotation and parented to GameStage,
        // so it stays in the scene after the bullet goes. ParticleAutoDestroy is attached to clear
        // it up.
        GameObject _explosion = (GameObject)Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation);
        _explosion.transform.SetParent(GameObject.Find("GameStage").transform);
        _explosion.name = "BulletDestroyParticle";
        ParticleSystem _ps = _explosion.GetComponent<ParticleSystem>();
        ModifyImpact(_ps);
        _ps.Play();
        _ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        _explosion.AddComponent<ParticleAutoDestroy>();
        // Knockback pushes the unit away from the bullet with this weapon's fixed strength values.
        DoKnockback(bullet.gameObject, unit, 5f, 5f, 1f / 10f);
    }

    public override void OnBulletTimeout(Bullet bullet)
    {
        // The particle is detached before the bullet is hidden.
        bullet.DetachParticle();

        GOMacros.SetVisible(bullet.gameObject, false);
    }

}
