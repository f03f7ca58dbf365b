/*
 * Builds a short-range spread weapon on top of ShootBase whose bullets leave fading after-images
 * and which can send enemy bullets back at their shooters. Awake and Start set stats and apply
 * saved upgrades for unit 3. doShots checks the target and calls OnBeforeShoot, which snaps the
 * aim to a 5-degree step inside a 60-degree cone on the facing side and stores it in
 * _clampedAngle. It then schedules the shots, and modifyBullet takes each bullet's velocity from
 * that stored angle. OnBulletHit records each bullet it turns back in _deflected so the same one
 * is not deflected twice while it exists, and Update prunes destroyed entries. With upgrade 2, a
 * double or wall jump arms a charge that the next floor check releases as an area slam.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShotgunShoot : ShootBase
{

    Object _particleDeflect;
    Object _particleHit;
    private Sprite spriteBullet;
    /// <summary>
    /// Enemy bullets already turned back. Destroyed ones are removed in Update.
    /// </summary>
    List<GameObject> _deflected = new List<GameObject>();
    /// <summary>
    /// Aim in degrees written by OnBeforeShoot and read by modifyBullet.
    /// </summary>
    float _clampedAngle = 0.0f;

    /// <summary>
    /// True while a charge is armed, between charge() and slam().
    /// </summary>
    bool _didDoubleJump = false;

    protected override void preloadVirtual()
    {
        spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "projectile_tank");

        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
        _particleDeflect = AssetManager.Instance.Load("YellowExplosion");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        // Outside a started game, the hit and deflect particles are each spawned and destroyed
        // about one 60 fps frame later; the hit particle's AudioSource is removed first.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject hit = (GameObject)Instantiate(_particleHit);
            Destroy(hit.GetComponent<AudioSource>());
            Destroy(hit, 0.016f);
            Destroy((GameObject)Instantiate(_particleDeflect), 0.016f);
        }
    }

    // Use this for initialization
    void Awake()
    {
        FireRate = 0.6f;
        Burst = 3.0f;
        Cooldown = 1.0f;
        BulletLife = 0.15f;
        BulletSpeed = 15f;
        BulletHoming = 0;
        BulletHP = 1;
        BulletIntercept = false;
        TargetRange = 3f;
        TargetArc = 120f;
        Damage = 15;

        // Only an origin is added here, not a Multishots entry.
        ShotOrigin.Add(new Vector3(0.75f, 0.0f));

        // Upgrade 0 lets a bullet survive one extra hit.
        if (SaveManager.Instance.GetUpgradeForUnit(3, 0) > 0)
        {
            BulletHP = 2;
        }

        // Upgrade 1 enables both intercept and deflect.
        if (SaveManager.Instance.GetUpgradeForUnit(3, 1) > 0)
        {
            BulletIntercept = true;
            BulletDeflect = true;
        }

        base.Awake();

        // Set after base.Awake, so it replaces any value base.Awake assigns.
        _shotDelay = 0.16f;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();

        if (SaveManager.Instance.GetUpgradeForUnit(3, 3) > 0)
        {
            // Upgrade 3 turns on shield regeneration at a fixed 3 rather than per level.
            gameObject.GetComponent<Entity>().shield_regen = 3;
        }

        // Health and shield get a flat +5 before the per-level upgrade bonuses.
        gameObject.GetComponent<Entity>().health += 5;
        gameObject.GetComponent<Entity>().shield += 5;
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(3, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(3, 5);
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(3, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    // Update is called once per frame
    void Update()
    {
        // Unity objects that were destroyed compare equal to null. The index only advances when
        // nothing was removed, so no entry is skipped after RemoveAt.
        int i = 0;
        while (i < _deflected.Count)
        {
            if (_deflected[i] == null)
                _deflected.RemoveAt(i);
            else
                i++;
        }
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    public void OnDoubleJump()
    {
        // Both jump kinds arm the charge only when none is armed already.
        if (!_didDoubleJump)
            charge();
    }

    public void OnWallJump()
    {
        if (!_didDoubleJump)
            charge();
    }

    public void CCFloorCheck()
    {
        // The slam fires only from an armed charge, and arming already required upgrade 2.
        if (_didDoubleJump)
        {
            if (SaveManager.Instance.GetUpgradeForUnit(3, 2) > 0)
                slam();
        }
    }

    void charge()
    {
        // Without upgrade 2 this does nothing and the flag stays false.
        if (SaveManager.Instance.GetUpgradeForUnit(3, 2) > 0)
        {
            Vector3 pos = new Vector3(-0.25f, 0.50f);
            GameObject _explosion = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/LucyCharge"), pos, new Quaternion());
            // Parented with worldPositionStays false, so (-0.25, 0.5) is an offset from this unit;
            // the effect lasts 1.8 s.
            _explosion.transform.SetParent(gameObject.transform, false);
            _explosion.name = "LucyCharge";
            ParticleSystem _ps = _explosion.GetComponent<ParticleSystem>();
            Destroy(_explosion, 1.8f);

            _didDoubleJump = true;
        }
    }


    void slam()
    {
        // The flag is cleared first, so the next jump can arm a new charge.
        _didDoubleJump = false;

        LeanTween.delayedCall(0.02f, delegate ()
        {
            PlayShootAnimator("Shoot");
        });

        GameObject _explosion = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/LucySlam"), gameObject.transform.position, new Quaternion());
        _explosion.transform.SetParent(GameObject.Find("GameStage").transform);
        _explosion.name = "LucySlam";
        Destroy(_explosion, 3.0f);

        GameObject.Find("Main Camera").GetComponent<CameraTarget>().ShakeCamera(0.12f, 0.12f, 0.30f);

        // All colliders within radius 3 on this unit's target layers are collected.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(gameObject.transform.position.x, gameObject.transform.position.y), 3.0f, TargetFunctions.getTargetMask(gameObject));

        foreach (Collider2D collider in colliders)
        {
            if (collider.GetComponent<Entity>() != null)
            {
                // Entities take the unmodified Damage with no bullet passed. Their hit particle
                // goes through ModifyImpact, which zeroes its sizes, and is attached to the victim
                // at its sprite offset.
                collider.GetComponent<Entity>().TakeDamage(Damage, null, gameObject);

                GameObject _particle = (GameObject)Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation);
                _particle.transform.SetParent(collider.transform);
                _particle.transform.localPosition = TargetFunctions.getSpriteOffset(collider.gameObject);
                _particle.name = "BulletDestroyParticle";
                ParticleSystem _ps = _particle.GetComponent<ParticleSystem>();
                ModifyImpact(_ps);
                _ps.Play();
                _ps.GetComponent<Renderer>().sortingLayerName = "Animations";
                _particle.AddComponent<ParticleAutoDestroy>();

                DoKnockback(gameObject, collider.gameObject, 6, 6, (1f / 10f));
            } else if (collider.GetComponent<Bullet>())
            {
                // Bullets in range are turned back through the same path as OnBulletHit.
                deflectBullet(collider.gameObject);
            }
        }
    }

    protected override bool doShots()
    {
        // With no target, or a target that is an entity at zero or lower health and not a bullet,
        // no shot is made and false is returned.
        if (_currentTarget == null)
            return false;

        if (_currentTarget.GetComponent<Bullet>() == null && _currentTarget.GetComponent<Entity>() != null && _currentTarget.GetComponent<Entity>().GetHealth() <= 0)
            return false;

        // The target position is captured now, so the delayed shots receive where the target was
        // at trigger time.
        Vector3 targetLoc = _currentTarget.transform.position;
        float _delay = _shotDelay;

        // With no Multishots entries, one shot is fired with 0 and ShotOrigin[0]. Otherwise every
        // entry fires in the same delayed call, pairing Multishots[i] with ShotOrigin[i], so
        // ShotOrigin needs at least as many entries.
        if (Multishots.Count == 0)
        {
            OnBeforeShoot(ShotOrigin[0]);

            LeanTween.delayedCall(_delay, delegate()
            {
                singleShot(0f, ShotOrigin[0], targetLoc);
            });
        }
        else
        {
            OnBeforeShoot(ShotOrigin[0]);
            LeanTween.delayedCall(_delay, delegate ()
            {
                for (int i = 0; i < Multishots.Count; i++)
                {
                    singleShot(Multishots[i], ShotOrigin[i], targetLoc);
                }
            });
        }

        // True means the shots were scheduled; they fire _delay seconds later.
        return true;
    }

    /// <summary>
    /// Needs _currentTarget set, since its position is read without a null check.
    /// </summary>
    public override void OnBeforeShoot(Vector3 origin)
    {
        LeanTween.delayedCall(0.016f, delegate ()
        {
            PlayShootAnimator("Shoot");
        });

        float sx = gameObject.transform.position.x + _spriteOffset.x;
        float sy = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 tOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float ex = _currentTarget.transform.position.x + tOffset.x;
        float ey = _currentTarget.transform.position.y + tOffset.y;

        float radians = Mathf.Atan2(ey - sy, ex - sx);

        sx = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(radians)));
        sy = _spriteOffset.y + origin.y;

        // Unity's Mathf.Sign returns 1 for zero, so a cosine of exactly zero counts as facing
        // right.
        float dir = Mathf.Sign(Mathf.Cos(radians));
        // The angle is snapped to a multiple of 5 degrees, with Floor on the right side and Ceil
        // on the left.
        _clampedAngle = dir > 0 ? Mathf.Floor((Mathf.Rad2Deg * radians) / 5f) : Mathf.Ceil((Mathf.Rad2Deg * radians) / 5f);
        _clampedAngle *= 5f;

        // Right side is clamped to [-30, 30]; e.g. 47.3 degrees gives Floor(9.46) = 9, so 45, then
        // 30.
        if (dir > 0)
        {
            _clampedAngle = Mathf.Max(-30f, _clampedAngle);
            _clampedAngle = Mathf.Min(30f, _clampedAngle);
        }
        else
        {
            // Left-side negatives are moved into 0..360 before clamping to [150, 210]; e.g. -100
            // stays -100 after Ceil, becomes 260, then 210.
            if (_clampedAngle < 0)
                _clampedAngle += 360f;
            _clampedAngle = Mathf.Max(150f, _clampedAngle);
            _clampedAngle = Mathf.Min(210f, _clampedAngle);
        }
    }

    protected override void modifyBullet(GameObject bullet)
    {
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2.0f);
        bullet.GetComponent<Bullet>().SpriteAngle = -90f;
        bullet.GetComponent<SpriteRenderer>().sprite = spriteBullet;
        bullet.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 255);

        Vector2 spriteSize = (Vector2)bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
        bullet.GetComponent<BoxCollider2D>().size = spriteSize * 0.66f;

        // Only x and y are reset to 1; z keeps the prefab's value.
        Vector3 bulletScale = bullet.transform.localScale;
        bulletScale.y = 1.0f;
        bulletScale.x = 1.0f;
        bullet.transform.localScale = bulletScale;

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.50f);

        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 255, 128, 0, 255);
        GOMacros.SetScale(glow, 2f, 3, 1);

        float sx = gameObject.transform.position.x + _spriteOffset.x;
        float sy = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 tOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float ex = _currentTarget.transform.position.x + tOffset.x;
        float ey = _currentTarget.transform.position.y + tOffset.y;

        float radians = Mathf.Atan2(ey - sy, ex - sx);

        radians = Mathf.Atan2(ey - sy, ex - sx);
        // Recoil adds a random offset of up to BulletRecoil degrees either way, but this angle
        // only decides the sprite flip below.
        radians += (Mathf.Deg2Rad) * Random.Range(-BulletRecoil, BulletRecoil);

        float dx = Mathf.Cos(radians);
        float dy = Mathf.Sin(radians);

        if (gameObject.GetComponentInChildren<SpriteRenderer>())
            gameObject.GetComponentInChildren<SpriteRenderer>().flipX = dx < 0;

        CollisionControl2D _cc = bullet.GetComponent<CollisionControl2D>();
        // Velocity uses the clamped, snapped angle, e.g. 30 degrees gives (0.866, 0.5) times
        // TotalBulletSpeed.
        _cc.setVelocityX(Mathf.Cos(Mathf.Deg2Rad * _clampedAngle) * TotalBulletSpeed());
        _cc.setVelocityY(Mathf.Sin(Mathf.Deg2Rad * _clampedAngle) * TotalBulletSpeed());
    }

    void deflectBullet(GameObject target)
    {
        _deflected.Add(target);

        // Source and Target are swapped, so the bullet now belongs to this unit and heads for its
        // original shooter.
        Bullet _enemy = target.GetComponent<Bullet>();

        GameObject _temp = _enemy.Source;
        _enemy.Source = gameObject;
        _enemy.Target = _temp;
        // Damage is halved and truncated by the int cast, e.g. 5 becomes 2.
        _enemy.Damage = (int)(_enemy.Damage * 0.5f);

        _enemy.InitSource();

        // The bullet is turned to face its new target, and HP gains 1 so it survives one more hit.
        float newAngle = GOMacros.getAngleTo(_enemy.Source, _enemy.Target);
        Quaternion q = _enemy.transform.localRotation;
        q.eulerAngles = new Vector3(0, 0, newAngle);
        _enemy.transform.localRotation = q;
        _enemy.HP += 1;

        CollisionControl2D _cc = _enemy.GetComponent<CollisionControl2D>();
        Vector3 oldVel = _cc.GetVelocity();
        // Velocity is reversed and sped up by 25%, e.g. (4, -2) becomes (-5, 2.5).
        _cc.setVelocityX(oldVel.x * -1.25f);
        _cc.setVelocityY(oldVel.y * -1.25f);

        GameObject _explosion = (GameObject)Instantiate(_particleDeflect, target.transform.position, target.transform.rotation);
        ParticleSystem _ps = _explosion.GetComponent<ParticleSystem>();
        _ps.Play();
        _ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        _explosion.AddComponent<ParticleAutoDestroy>();

        PlayShootAnimator("Shoot");
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
        // A bullet already in the list is not deflected again.
        if (!_deflected.Contains(target))
            deflectBullet(target);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // Both the particle and its Sparks child get zero start size; the slam's hit particles use
        // this, so they show at zero size.
        particle.startSize = 0f;

        ParticleSystem _sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
        _sparks.startSize *= 0f;
    }

    /// <summary>
    /// OnUnitHit uses this for bullet impacts: a 4.5 size particle with one burst from a 3 by 3
    /// texture sheet, and Sparks enlarged 1.5 times and fading red.
    /// </summary>
    public void impact(ParticleSystem particle)
    {
        if (particle == null)
            return;

        particle.startSize = 4.5f;

        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
        ParticleSystem.TextureSheetAnimationModule tex = particle.textureSheetAnimation;
        tex.enabled = true;
        tex.numTilesX = 3;
        tex.numTilesY = 3;
        ParticleSystem.EmissionModule em = particle.emission;
        em.SetBursts(new ParticleSystem.Burst[] {
            new ParticleSystem.Burst(0.0f, 1, 1)
        });

        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
        sparks.startSize *= 1.5f;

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

    public override void OnBulletTimeout(Bullet bullet)
    {
        // The after-image is spawned before the bullet's particle is detached and the bullet
        // hidden.
        shadowBullet(bullet);
        bullet.DetachParticle();

        GOMacros.SetVisible(bullet.gameObject, false);
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        GameObject _explosion = (GameObject)Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation);
        _explosion.transform.SetParent(GameObject.Find("GameStage").transform);
        _explosion.name = "BulletDestroyParticle";
        ParticleSystem _ps = _explosion.GetComponent<ParticleSystem>();
        impact(_ps);
        _ps.Play();
        _ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        _explosion.AddComponent<ParticleAutoDestroy>();

        // After knockback, a bullet whose HP has run out also leaves an after-image.
        DoKnockback(bullet.gameObject, unit, 10f, 10f, 1f / 10f);

        if (bullet.HP <= 0) {
            shadowBullet(bullet);
        }
    }

    public override void OnCoverHit(Bullet bullet, GameObject cover)
    {
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
        shadowBullet(bullet);
    }

    void shadowBullet(Bullet bullet) {
        // The blast effect lives 3 s. The after-image is a new GameObject copying the bullet's
        // sprite, colour, flips, rotation, scale and sorting, drawn with a glow material.
        GameObject _explosion = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/LucyBlast"), bullet.gameObject.transform.position, new Quaternion());
        _explosion.transform.SetParent(GameObject.Find("GameStage").transform);
        _explosion.name = "LucyBlast";
        ParticleSystem _ps = _explosion.GetComponent<ParticleSystem>();
        Destroy(_explosion, 3.0f);

        GameObject shadow = new GameObject();
        shadow.transform.SetParent(GameObject.Find("GameStage").transform);
        shadow.name = "LucyShadow";
        shadow.transform.position = bullet.gameObject.transform.position;
        SpriteRenderer shadowsprite = shadow.AddComponent<SpriteRenderer>();
        SpriteRenderer sourcesprite = bullet.gameObject.GetComponent<SpriteRenderer>();
        shadowsprite.sprite = sourcesprite.sprite;
        shadowsprite.color = sourcesprite.color;
        shadowsprite.transform.position = sourcesprite.transform.position;
        shadowsprite.flipY = sourcesprite.flipY;
        shadowsprite.flipX = sourcesprite.flipX;
        shadowsprite.transform.localRotation = sourcesprite.transform.localRotation;
        shadowsprite.transform.localScale = sourcesprite.transform.localScale;
        shadowsprite.sortingLayerID = sourcesprite.sortingLayerID;
        shadowsprite.sortingOrder = sourcesprite.sortingOrder;
        shadowsprite.material = AssetManager.Instance.LoadMaterial("Particles/GalakZ/glow");
        GOMacros.SetScale(_explosion, shadowsprite.transform.localScale.x, shadowsprite.transform.localScale.y, shadowsprite.transform.localScale.z);
        // The after-image grows by 0.15 in x and y over 0.5 s while fading, and is destroyed after
        // 1.10 s.
        LeanTween.scale(shadow, (Vector2)(shadowsprite.transform.localScale + new Vector3(0.15f, 0.15f)), 0.5f);
        StartCoroutine(fadeColor(shadowsprite));
        Destroy(shadow, 1.10f);
    }

    IEnumerator fadeColor(SpriteRenderer sprite) {
        int amount = 255;
        // Alpha falls by 7 per step of about 0.016 s, 255, 248, 241 and so on. The loop ends when
        // alpha is no longer above zero or the sprite has been destroyed.
        while (sprite != null && sprite.color.a > 0) {
            amount -= 7;
            GOMacros.SetColor(sprite.gameObject, 255, 255, 255, amount);
            yield return new WaitForSeconds(0.016f);
        }
    }
}
