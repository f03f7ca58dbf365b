/*
 * Runs a boss rocket attack that fires only after Activate(true). The overridden ShootBase hooks
 * divide the work. OnBeforeShoot shows a muzzle particle and the Rockets shoot animation.
 * singleShot does not fire directly: it starts the explosion coroutine with the target's last
 * location. explosion later spawns a rocket 30 units to the side of that location, flying back
 * across it, and modifyBullet finishes the rocket. Assets are loaded once in preloadVirtual and
 * shared by every rocket this component spawns.
 */
using UnityEngine;
using System.Collections;

public class HunterBossSMissiles : ShootBase
{
    /// <summary>
    /// Gate for FixedUpdate. While false, the base FixedUpdate is not called at all.
    /// </summary>
    private bool _isActive = false;

    private Sprite _spriteBullet;
    private Object _particleShoot;
    private Object _particleHit;
    private Object _particleBlast;

    //setter
    public void Activate(bool b)
    {
        // Turning on and turning off both reset cooldown, burst count and rate to their starting
        // values, so a reactivated attack starts from the same state each time.
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0;
        _currentRate = FireRate;
    }

    //loads resources and gears start modes
    protected override void preloadVirtual()
    {
        _spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_rocket");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");     
        
        // Before the game has started, each particle prefab is instantiated once with its
        // AudioSource removed, so no sound plays, and is destroyed after 16 ms.
        if(!GameManager.Instance.GameStarted)
        {
            GameObject destr = (GameObject)GameObject.Instantiate(_particleShoot);
            Object.Destroy(destr.GetComponent<AudioSource>());
            Object.Destroy(destr, 16.0f / 1000.0f);

            GameObject destr2 = (GameObject)GameObject.Instantiate(_particleHit);
            Object.Destroy(destr2.GetComponent<AudioSource>());
            Object.Destroy(destr2, 16.0f / 1000.0f);

            GameObject destr3 = (GameObject)GameObject.Instantiate(_particleBlast);
            Object.Destroy(destr3.GetComponent<AudioSource>());
            Object.Destroy(destr3, 16.0f / 1000.0f);
        }
    }

    private void Awake()
    {       
        // These values are configured before base.Awake, so it runs with them already in place.
        FireRate = 1.0f;
        Burst = 3;
        Cooldown = 3.0f;
        BulletLife = 6.0f;
        BulletSpeed = 6.5f;
        BulletHoming = 0.0f;
        BulletIntercept = false;
        TargetRange = 50.0f;
        TargetArc = 180 ;
        Damage = 5;
        // Each Multishots entry is added together with a Multidelays and a ShotOrigin entry. This
        // keeps the three lists the same length and aligned by index.
        Multishots.Add(0);
        Multidelays.Add(16 / 1000.0f);
        ShotOrigin.Add(new Vector3(-2, 1));

        Multishots.Add(0);
        Multidelays.Add(0.5f);
        ShotOrigin.Add(new Vector3(1, 1));

        base.Awake();
        _shotDelay = 160 / 1000.0f;
    }

    // Use this for initialization
    void Start () {
        base.Start();
    }

    // Update is called once per frame
    void Update () {
    }

    void FixedUpdate()
    {
        // The base FixedUpdate runs only while the attack is active.
        if(_isActive)
            base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float enemyX = base.gameObject.transform.position.x + _spriteOffset.x;
        float enemyY = base.gameObject.transform.position.y + _spriteOffset.y;
        Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + offset.x;
        float targetY = _currentTarget.transform.position.y + offset.y;

        // This is the angle from the boss sprite centre to the target sprite centre. Only the sign
        // of its horizontal part is used below.
        float angle = Mathf.Atan2(targetY - enemyY, targetX - enemyX);

        // The origin's x is mirrored toward the target. With origin (-2, 1) and the target on the
        // left, cos is negative, so the particle sits at _spriteOffset.x + 2. The result is a
        // local position relative to the boss.
        enemyX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        enemyY = _spriteOffset.y + origin.y;

        GameObject destr = (GameObject)GameObject.Instantiate(_particleShoot);
        // The particle is parented to the boss so it follows the boss's movement.
        destr.transform.SetParent(gameObject.transform);
        destr.transform.localPosition = new Vector3(enemyX, enemyY);
        destr.name = "EnemyShootParticle";
        ParticleSystem destrPar = destr.GetComponent<ParticleSystem>();
        destrPar.Play();
        destrPar.GetComponent<Renderer>().sortingLayerName = "Animations";
        destr.AddComponent<ParticleAutoDestroy>();

        PlayShootAnimator("Rockets");
    }

    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        // Each call starts one delayed strike aimed at the location passed in, not at wherever the
        // target is when the strike lands.
        for(int i = 0; i < 1; i++)
        {
            Vector3 targetLoc = lastTargetLoc;
            StartCoroutine(explosion(targetLoc));
        }
    }

    IEnumerator explosion(Vector3 targetLoc)
    {
        // The strike comes one second after the shot. After that it polls every 0.3 s while this
        // component is disabled, so a disabled boss postpones the strike instead of dropping it.
        yield return new WaitForSeconds(1.0f);

        while(!this.enabled)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // getAngleTo's result is turned from degrees to radians, and its cosine sign picks the
        // side. Example: with the target to the right, targetLoc (10, 0) and random y 3 give spawn
        // (40, 3) and newAngle = atan2(-3, -30). The rocket then flies left and slightly down
        // through (10, 0) at BulletSpeed.
        float angle = GOMacros.getAngleTo(this.gameObject, _currentTarget) * 1.0f / Mathf.Rad2Deg;
        float x = targetLoc.x + Mathf.Sign(Mathf.Cos(angle)) * 30;
        float y = targetLoc.y + UnityEngine.Random.Range(-5.0f, 5.0f);
        float newAngle = Mathf.Atan2(targetLoc.y - y, targetLoc.x - x);

        GameObject g = (GameObject)Instantiate(_bulletPrefab, new Vector3(x, y, 0), this.transform.rotation);
        // The rocket is spawned under the GameStage object instead of the boss, so it does not
        // move with the boss.
        g.transform.SetParent(GameObject.Find("GameStage").transform);
        // The rocket is turned -90 degrees about z. modifyBullet records the same -90 as
        // SpriteAngle.
        g.transform.RotateAroundLocal(Vector3.forward, -90.0f * Mathf.Deg2Rad);
        CollisionControl2D ccontrol = g.GetComponent<CollisionControl2D>();
        Bullet bullet = g.GetComponent<Bullet>();
        ccontrol.setUseGravity(false);
        ccontrol.AddVelocity(new Vector3(BulletSpeed * Mathf.Cos(newAngle),
            BulletSpeed * Mathf.Sin(newAngle), 0));
        bullet.Source = this.gameObject;
        bullet.SourceShoot(this);
        bullet.TimeOut = BulletLife;
        bullet.Damage = TotalDamage();
        bullet.Target = _currentTarget;
        bullet.Homing = BulletHoming;
        bullet.Intercept = BulletIntercept;
        bullet.HP = BulletHP;
        bullet.Explosion = _explodeParticle;
        bullet.SfxExplode = _hitAudio;
        // modifyBullet runs after every Bullet field is set. It also plays the fire sound, so the
        // sound comes with the delayed rocket, not with the shot.
        modifyBullet(g);
    }

    protected override void modifyBullet(GameObject bullet)
    {
        Bullet mybullet = bullet.GetComponent<Bullet>();
        mybullet.SpriteAngle = -90.0f;
        mybullet.SprRenderer.sprite = _spriteBullet;
        mybullet.Anim.enabled = true;
        mybullet.Anim.runtimeAnimatorController = _bulletAnimator;

        ParticleSystem par = mybullet.ParticleSmoke;
        ParticleSystem.EmissionModule emission = par.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(8.0f);
        par.startLifetime = 2.55f;
        par.startSize = 2.0f;

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        // The rocket is scaled to 0.75, and its collider is set to a 3.25 by 0.7 box offset 0.8
        // forward along local x.
        GOMacros.SetScale(bullet, 0.75f, 0.75f, 0.75f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(3.25f, 0.7f);
        bullet.GetComponent<BoxCollider2D>().offset = new Vector2(0.8f, 0);
    }

    //called when entity gets hit
    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    //called when a bullet hits a player
    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // A rocket that hits a unit pushes it back through the shared DoKnockback with fixed
        // strength values.
        base. DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
    }
}
