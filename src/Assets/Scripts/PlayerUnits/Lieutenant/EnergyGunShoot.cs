/*
 * Fires two-shot bursts of cyan energy bullets that slow sharply after launch and burst into area
 * damage. modifyBullet sets up each bullet's look and starts the slowdown coroutine. A unit hit or
 * the bullet's destruction zeroes its HP and calls energyBlast. energyBlast damages and knocks
 * back every Entity in the target mask within _aoe, then shows a blast scaled by _expScale. Each
 * OnBulletHit call grows the bullet and doubles its damage.
 */
using UnityEngine;
using System.Collections;

public class EnergyGunShoot : ShootBase
{
    /// <summary>
    /// Blast radius for energyBlast: 2, or 4 with upgrade slot 0.
    /// </summary>
    private float _aoe;
    /// <summary>
    /// Scale of the blast particle: 0.55, or 1.05 with upgrade slot 0.
    /// </summary>
    private float _expScale;
    private Object _particleHit;
    private Object _particleBlast;
    private float _bulletAccel;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
        _particleBlast = AssetManager.Instance.Load("EnergyBlast");
        // Before play, both effects are created once, silenced, and destroyed after 0.016 seconds.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(_particleHit);
            Destroy(obj.GetComponent<AudioSource>());
            Destroy(obj, 0.016f);
            GameObject obje = (GameObject)GameObject.Instantiate(_particleBlast);
            Destroy(obje.GetComponent<AudioSource>());
            Destroy(obje, 0.016f);
        }
    }

    void Awake()
    {
        FireRate = 0.75f;
        Burst = 2f;
        Cooldown = 1.25f;
        BulletLife = 5f;
        BulletSpeed = 18f;
        BulletHoming = 0f;
        BulletHP = 1;
        BulletIntercept = true;
        TargetRange = 6f;
        TargetArc = 120f;
        Damage = 2;
        Multishots.Add(0f);
        Multidelays.Add(0.12f);
        ShotOrigin.Add(new Vector3(0, -0.4f, 0));
        //power good 
        _aoe = 2f;
        _expScale = 0.55f;
        if (SaveManager.Instance.GetUpgradeForUnit(5, 0) > 0)
        {
            _aoe += 2f;
            _expScale += 0.5f;
        }
        base.Awake();
        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();
        //Upgrades
        if (SaveManager.Instance.GetUpgradeForUnit(5, 1) > 0)
        {
            gameObject.GetComponent<Entity>().shield_regen = 3;
        }
        // Slot 2 sets Damage to 8 outright. The additive slot 4 bonus comes after it, so level 1
        // in both slots gives 10. Reversing the two steps would discard the addition.
        if (SaveManager.Instance.GetUpgradeForUnit(5, 2) > 0)
        {
            Damage = 8;
        }
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(5, 3);
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(5, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(5, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(5, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    /// <summary>
    /// The Shoot animation is triggered here rather than in modifyBullet.
    /// </summary>
    public override void OnBeforeMulti(Vector3 origin)
    {
        gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2f);
        Bullet bulletRef = bullet.GetComponent<Bullet>();
        bulletRef.SpriteAngle = -90f;
        bulletRef.Anim.enabled = true;
        bulletRef.Anim.runtimeAnimatorController = _bulletAnimator;
        bulletRef.ParticleSmoke.Stop();
        bulletRef.ParticleSmoke.Clear();
        bulletRef.ParticleTrail.Stop();
        bulletRef.ParticleTrail.Clear();
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 0, 255, 255, 128);
        GOMacros.SetScale(glow, 1f, 1f, 1f);
        // Sets a 1.2 by 1.2 collider, then starts a slowdown coroutine for this one bullet.
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
        StartCoroutine(slowdown(bullet.GetComponent<CollisionControl2D>()));
    }

    /// <summary>
    /// Multiplies the bullet's velocity by 0.91 once per frame for 16 frames, ending early if the
    /// controller is destroyed. Since 0.91^16 is about 0.22, a launch speed of 18 drops to roughly
    /// 4.
    /// </summary>
    private IEnumerator slowdown(CollisionControl2D obj)
    {
        int i = 0;
        while (obj != null)
        {
            Vector3 vel = obj.GetVelocity();
            obj.setVelocityX(vel.x * 0.91f);
            obj.setVelocityY(vel.y * 0.91f);
            i++;
            yield return new WaitForEndOfFrame();
            if (i > 15) break;
        }
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // HP is zeroed before the blast on both a unit hit and destruction.
        bullet.HP = 0;
        energyBlast(bullet);
    }

    /// <summary>
    /// Each call adds 0.5 to the bullet's scale, tints it by the share of HP left, and doubles
    /// Damage (2 becomes 4). The float casts avoid integer division. With BulletHP 1, HP 1 gives
    /// white and HP 0 gives red.
    /// </summary>
    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
        GOMacros.SetScale(bullet.gameObject, bullet.transform.localScale.x + 0.5f, bullet.transform.localScale.y + 0.5f, 1f);
        GOMacros.SetColor(bullet.gameObject, 255, (int)(255f * ((float)bullet.HP / (float)BulletHP)), (int)(255f * ((float)bullet.HP / (float)BulletHP)), 255);
        bullet.Damage += bullet.Damage;
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
        bullet.HP = 0;
        energyBlast(bullet);
    }

    private void energyBlast(Bullet bullet)
    {
        Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject));
        // Adds 2 once, before the loop, so every Entity in range takes the same amount. A bullet
        // with Damage 2 deals 4 to each.
        bullet.Damage += 2;
        foreach (Collider2D col in hits)
        {
            // Colliders without an Entity are skipped.
            if (col.GetComponent<Entity>() != null)
            {
                col.GetComponent<Entity>().TakeDamage(bullet.Damage, bullet, this.gameObject);
                // The impact is created at the shooter's position, then parented to the target and
                // moved to its sprite offset, so it appears on the target.
                GameObject ob = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                ob.transform.SetParent(col.transform);
                ob.transform.localPosition = (Vector3)TargetFunctions.getSpriteOffset(col.gameObject);
                ob.name = "BulletDestroyParticle";
                ParticleSystem particle = ob.GetComponent<ParticleSystem>();
                ModifyImpact(particle);
                particle.Play();
                particle.GetComponent<Renderer>().sortingLayerName = "Animations";
                ob.AddComponent<ParticleAutoDestroy>();
                DoKnockback(bullet.gameObject, col.gameObject, 6f, 6f, 0.1f);
            }
        }
        // One blast effect is made per call whether or not anything was hit. It is sorted on
        // Characters at order -1.
        GameObject partOb = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
        partOb.name = "EnergyBlastParticle";
        GOMacros.SetScale(partOb, _expScale, _expScale, _expScale);
        ParticleSystem partSys = partOb.GetComponent<ParticleSystem>();
        partSys.Play();
        partSys.GetComponent<Renderer>().sortingLayerName = "Characters";
        partSys.GetComponent<Renderer>().sortingOrder = -1;
        partOb.AddComponent<ParticleAutoDestroy>();
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // Uses a 3 by 2 tile sheet. The sparks stay white and fade from alpha 1 to 0 over their
        // lifetime.
        particle.startSize = 3f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
        ParticleSystem.TextureSheetAnimationModule anim = particle.textureSheetAnimation;
        anim.numTilesX = 3;
        anim.numTilesY = 2;
        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
        ParticleSystem.ColorOverLifetimeModule colmod = sparks.colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
        colmod.color = new ParticleSystem.MinMaxGradient(grad);
    }
}
