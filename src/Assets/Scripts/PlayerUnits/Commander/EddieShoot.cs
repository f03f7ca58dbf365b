/*
 * Drives a ranged unit whose orb bullets come back to it. Awake sets base stats and early upgrades
 * before calling base.Awake. Start adds per-level upgrades after base.Start and then resets the
 * Entity. A bullet's end events (hitting a unit, timing out, being destroyed or striking cover)
 * each go through doReturn, which reverses the bullet, aims it at this unit and records it in
 * _returning. Update then destroys a returning bullet once it is within 1.3 units of the unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EddieShoot : ShootBase
{
    private Object _particleHit;
    private Sprite _spriteBullet;
    private Dictionary<Bullet, int> _bounces = new Dictionary<Bullet, int>();
    /// <summary>
    /// Holds the bullets that are flying back. Only the keys are read, and Update removes an entry
    /// when it catches that bullet.
    /// </summary>
    private Dictionary<Bullet, bool> _returning = new Dictionary<Bullet, bool>();

    protected override void preloadVirtual()
    {
        _spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "orb");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_eddy_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
        // Before play starts, one impact effect is created, its AudioSource is removed so it stays
        // silent, and it is destroyed after 0.016 seconds.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(_particleHit);
            Destroy(obj.GetComponent<AudioSource>());
            Destroy(obj, 0.016f);
        }
    }

    void Awake()
    {
        FireRate = 0.33f;
        Burst = 1;
        Cooldown = 1.2f;
        BulletLife = 1f;
        BulletSpeed = 14f;
        BulletHoming = 2f;
        BulletRecoil = 15f;
        BulletIntercept = false;
        TargetRange = 6f;
        TargetArc = 180f;
        Multishots.Add(0f);
        Damage = 4;
        ShotOrigin.Add(new Vector3(-1f, 0.5f, 0f));
        //Upgrade perks
        if (SaveManager.Instance.GetUpgradeForUnit(0, 0) > 0)
        {
            BulletHP = 2;
            BulletIntercept = true;
        }
        // Slots 1 and 2 each add one to Burst, so Burst is 1, 2 or 3.
        if (SaveManager.Instance.GetUpgradeForUnit(0, 1) > 0)
        {
            Burst += 1f;
        }
        if (SaveManager.Instance.GetUpgradeForUnit(0, 2) > 0)
        {
            Burst += 1f;
        }
        base.Awake();
        // This is set after base.Awake, so it overrides any _shotDelay that base.Awake assigns.
        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();
        //Upgrade perks
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(0, 3);
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(0, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(0, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit(0, 6);
        BulletLife += 0.1f * SaveManager.Instance.GetUpgradeForUnit(0, 6);
        // Called last, after shield and health have been raised.
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    void Update()
    {
        //bullet return check
        Bullet flagged = null;
        // Finds the first non-null returning bullet within 1.3 units, hides and destroys it, and
        // stops the search there, so at most one bullet is caught per frame.
        foreach (Bullet b in _returning.Keys)
        {
            if (b != null)
            {
                if (GOMacros.getDistanceTo(b.gameObject, gameObject) <= 1.3f)
                {
                    flagged = b;
                    GOMacros.SetVisible(b.gameObject, false);
                    Destroy(b.gameObject);
                    break;
                }
            }
        }
        // The removal happens after the loop because changing a Dictionary while enumerating its
        // Keys throws InvalidOperationException.
        if (flagged != null)
        {
            _returning.Remove(flagged);
        }
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        bullet.GetComponent<SpriteRenderer>().sprite = _spriteBullet;
        Bullet bulletRef = bullet.GetComponent<Bullet>();
        bulletRef.ParticleSmoke.Stop();
        bulletRef.ParticleSmoke.Clear();
        bulletRef.ParticleTrail.Stop();
        bulletRef.ParticleTrail.Clear();
        // Stretches the orb to 1.65 by 0.75 over 0.15 seconds. The quarter turn below is given in
        // radians and matches the SpriteAngle of 90 degrees.
        LeanTween.scaleX(bullet, 1.65f, 0.15f);
        LeanTween.scaleY(bullet, 0.75f, 0.15f);
        bullet.transform.RotateAroundLocal(Vector3.forward, Mathf.PI / 2f);
        bullet.GetComponent<Bullet>().SpriteAngle = 90;
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.25f);
        gameObject.GetComponent<CharControl>().AnimateSpriteState("Shoot");

        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 128, 0, 255, 128);
        GOMacros.SetScale(glow, 1f, 1f, 1f);
    }

    /// <summary>
    /// Turns a spent bullet around. It adds one HP, raises homing from 2 to 30, extends the timeout
    /// to 99 and targets this unit. It negates the velocity, so (14, 0) becomes (-14, 0). Writing
    /// through the indexer, unlike Add, does not throw if the same bullet is returned twice.
    /// </summary>
    private void doReturn(Bullet bullet)
    {
        bullet.HP = bullet.HP + 1;
        bullet.Homing = 30f;
        bullet.TimeOut = 99f;
        bullet.Target = this.gameObject;
        CollisionControl2D bulcon = bullet.GetComponent<CollisionControl2D>();
        Vector3 bulvel = bulcon.GetVelocity();
        bulcon.setVelocityX(-bulvel.x);
        bulcon.setVelocityY(-bulvel.y);
        LeanTween.scaleX(bullet.gameObject, 0.85f, 0.25f);
        LeanTween.scaleY(bullet.gameObject, 0.85f, 0.25f);
        _returning[bullet] = true;
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Spawns the impact at the bullet's position under GameStage, sends the bullet back, then
        // knocks the unit back.
        GameObject ob = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
        ob.transform.SetParent(GameObject.Find("GameStage").transform);
        ob.name = "BulletDestroyParticle";
        ParticleSystem particle = ob.GetComponent<ParticleSystem>();
        ModifyImpact(particle);
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        ob.AddComponent<ParticleAutoDestroy>();
        doReturn(bullet);
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.1f);
    }

    /// <summary>
    /// Timeout, destruction and cover hits all reuse doReturn, so each of these end events brings
    /// the bullet back.
    /// </summary>
    public override void OnBulletTimeout(Bullet bullet)
    {
        doReturn(bullet);
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
        doReturn(bullet);
    }

    public override void OnCoverHit(Bullet bullet, GameObject cover)
    {
        doReturn(bullet);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // The impact material is read as a 3 by 3 tile sheet.
        particle.startSize = 3f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
        ParticleSystem.TextureSheetAnimationModule anim = particle.textureSheetAnimation;
        anim.numTilesX = 3;
        anim.numTilesY = 3;
    }
}
