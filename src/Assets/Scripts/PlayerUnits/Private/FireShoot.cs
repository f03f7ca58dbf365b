/*
 * Fires slow, enlarged fire bullets that trail orange smoke and explode. Each explosion damages
 * and knocks back every Entity in the target mask within 2 units and leaves a fire blast effect.
 * Striking cover explodes the bullet and removes it at once. Each OnDestHit costs one HP and
 * explodes. A unit hit shows an impact and, with upgrade slot 2, explodes when the hit is lethal.
 * OnBulletHit and OnBulletDestroyed have empty bodies.
 */
using UnityEngine;

public class FireShoot : ShootBase
{
    private Object _particleHit;
    private Object _particleBlast;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_fire/Fire_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
        _particleBlast = AssetManager.Instance.Load("FireBlast");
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
        FireRate = 0.3f;
        Burst = 2f;
        Cooldown = 1.5f;
        BulletLife = 3f;
        BulletSpeed = 7f;
        BulletHoming = 0f;
        BulletHP = 2;
        BulletIntercept = false;
        TargetRange = 6f;
        TargetArc = 180f;
        Damage = 4;
        ShotOrigin.Add(new Vector3(0.5f, -0.8f, 0f));
        //good power
        if (SaveManager.Instance.GetUpgradeForUnit(10, 0) > 0)
        {
            // Raises BulletHP from 2 to 5. OnDestHit spends one HP per hit, so this allows five
            // explosions instead of two.
            BulletHP = 5;
        }
        base.Awake();
        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();
        //Upgrade perks
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(10, 3);
        // Each level in slot 4 cuts Cooldown by 0.08. For example, level 3 gives 1.5 - 0.24 =
        // 1.26.
        Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(10, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(10, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(10, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2f);
        Bullet bulletRef = bullet.GetComponent<Bullet>();
        bulletRef.SpriteAngle = -90f;
        // The sprite is cleared, and the fire animator controller is assigned in its place.
        bulletRef.SprRenderer.sprite = null;
        bulletRef.Anim.enabled = true;
        bulletRef.Anim.runtimeAnimatorController = _bulletAnimator;
        // The smoke system is kept running and retuned: 8 particles per second, orange, 0.45
        // second lifetime, size 1.75. Only the trail is stopped.
        ParticleSystem part = bulletRef.ParticleSmoke;
        ParticleSystem.EmissionModule module = part.emission;
        module.rate = new ParticleSystem.MinMaxCurve(8f);
        part.startColor = new Color(1f, 0.5f, 0f, 1f);
        part.startLifetime = 0.45f;
        part.startSize = 1.75f;
        bulletRef.ParticleTrail.Stop();
        bulletRef.ParticleTrail.Clear();
        gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 255, 128, 0, 128);
        GOMacros.SetScale(glow, 1f, 1f, 1f);
        // The collider size is in local units, so after the 1.75 scale below it covers 1.75 by
        // 1.75 world units.
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        GOMacros.SetScale(bullet, 1.75f, 1.75f, 1.75f);
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        GameObject ob = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
        ob.transform.SetParent(GameObject.Find("GameStage").transform);
        ob.name = "BulletDestroyParticle";
        ParticleSystem particle = ob.GetComponent<ParticleSystem>();
        ModifyImpact(particle);
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        ob.AddComponent<ParticleAutoDestroy>();
        // With slot 2, a hit whose Damage is at least the unit's current health (health 4 against
        // Damage 4, say) triggers an explosion.
        if (SaveManager.Instance.GetUpgradeForUnit(10, 2) > 0)
        {
            if (!(unit.GetComponent<Entity>().GetHealth() > bullet.Damage)) //is dead
            {
                explosion(bullet);
            }
        }
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
    }

    public override void OnCoverHit(Bullet bullet, GameObject cover)
    {
        // The explosion runs first, while the bullet's position and damage are still in place.
        // Unity's Destroy takes effect at the end of the frame, so reading SfxExplode afterwards
        // still works.
        explosion(bullet);
        bullet.HP = 0;
        bullet.DetachParticle();
        Destroy(bullet.gameObject);
        AudioManager.Instance.PlayOneShot(bullet.SfxExplode, 0.3f);
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {

    }

    public override void OnDestHit(Bullet bullet, GameObject dest)
    {
        // Each hit costs one HP and always explodes. The bullet is removed only when HP reaches 0,
        // so BulletHP 2 gives two explosions.
        bullet.HP -= 1;
        explosion(bullet);
        if (bullet.HP <= 0)
        {
            bullet.DetachParticle();
            Destroy(bullet.gameObject);
        }
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // Uses a 3 by 2 tile sheet. The sparks are orange and fade from alpha 1 to 0.
        particle.startSize = 3f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
        ParticleSystem.TextureSheetAnimationModule anim = particle.textureSheetAnimation;
        anim.numTilesX = 3;
        anim.numTilesY = 2;
        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
        ParticleSystem.ColorOverLifetimeModule colmod = sparks.colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(1f, 0.5f, 0f, 1f), 0.0f), new GradientColorKey(new Color(1f, 0.5f, 0f, 1f), 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
        colmod.color = new ParticleSystem.MinMaxGradient(grad);
    }

    private void explosion(Bullet bullet)
    {
        // The radius here is fixed at 2 units, unlike the _aoe field in the energy gun.
        Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), 2f, TargetFunctions.getTargetMask(gameObject));
        GameObject partOb = null;
        int damage = bullet.Damage;
        // Slot 1 adds 3 to a local copy, so bullet.Damage itself is unchanged between explosions.
        if (SaveManager.Instance.GetUpgradeForUnit(10, 1) > 0)
        {
            damage += 3;
        }
        foreach (Collider2D col in hits)
        {
            if (col.GetComponent<Entity>() != null)
            {
                col.GetComponent<Entity>().TakeDamage(damage, bullet, this.gameObject);
                // The impact is created at the shooter's position, then parented to the target and
                // moved to its sprite offset.
                GameObject ob = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                ob.transform.SetParent(col.transform);
                ob.transform.localPosition = (Vector3)TargetFunctions.getSpriteOffset(col.gameObject);
                ob.name = "BulletDestroyParticle";
                ParticleSystem particle = ob.GetComponent<ParticleSystem>();
                ModifyImpact(particle);
                particle.Play();
                particle.GetComponent<Renderer>().sortingLayerName = "Animations";
                ob.AddComponent<ParticleAutoDestroy>();
                DoKnockback(bullet.gameObject, col.gameObject, 4f, 4f, 0.1f);
            }
        }
        // One blast effect is made per call and removed after 3 seconds by Destroy rather than by
        // ParticleAutoDestroy.
        partOb = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
        partOb.name = "EnergyBlastParticle";
        GOMacros.SetScale(partOb, 1.2f, 1.2f, 1.2f);
        Destroy(partOb, 3f);
    }
}
