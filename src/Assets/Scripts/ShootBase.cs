/*
 * Runs automatic targeting and firing for a game object. A coroutine scans for a target every 0.16
 * s while none is held, and FixedUpdate advances the fire-rate, burst and cooldown timers, calling
 * doShots whenever the rate timer expires. doShots schedules a delayed single shot or starts the
 * multi coroutine; both end in singleShot, which aims, applies the clamps, the multi-shot offset
 * and random recoil, and spawns a bullet set up from the Total* values. The timers are shared by
 * the coroutine, FixedUpdate and EntityOnHealthDamage. Virtual hooks let subclasses react to
 * bullet events and change bullets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// PreloadAssets is also called from Start, so the assets are loaded even if nothing else calls it
/// first.
/// </summary>
public class ShootBase : MonoBehaviour, IPreloadable
{
    private GameObject _camera = null;
    CharControl _charControl = null;
    // launched bullet will try to collide and deflect enemy's bullet
    public bool BulletIntercept { get; set; } = true;
    /// <summary>
    /// Passed to TargetFunctions.isValidTarget while scanning, so it decides which colliders in
    /// range count as targets.
    /// </summary>
    public bool BulletDeflect { get; set; } = false;
    // HP of bullet from this shoot base
    protected int BulletHP { get; set; } = 1;
    // angle offset in degrees of every multi-shot
    protected List<float> Multishots { get; set; } = new List<float>();
    // with of the delay bewteen the insertion of multi-shot
    protected List<float> Multidelays { get; set; } = new List<float>();
    // the originating point of a shot and every multi-shot
    // e.g. dual shot
    protected List<Vector3> ShotOrigin { get; set; } = new List<Vector3>();
    protected Sprite _sprite;

    // static values, serves as base for important properties which may be changed by skills or buffs

    // base static data, base real Value
    protected BuffList _buffList;
    protected int _upgradeLevel;
    protected GameObject _currentTarget;
    /// <summary>
    /// Counts up from 0 after each shot; a new shot is allowed only once it reaches TotalFireRate.
    /// Setting it to TotalFireRate makes the next shot immediate.
    /// </summary>
    protected float _currentRate;
    /// <summary>
    /// Shots fired in the current burst; once it reaches TotalBurst, FixedUpdate runs the cooldown
    /// instead of firing.
    /// </summary>
    protected float _currentBurst;
    /// <summary>
    /// Set to 0 on every shot, so the cooldown is measured from the last shot of a burst.
    /// </summary>
    protected float _currentCooldown;
    /// <summary>
    /// Seconds between doShots deciding to fire and the bullet spawning; Awake sets it to 1.
    /// </summary>
    protected float _shotDelay;
    protected float _shotClampAngle;  // a shot is clamped to a multiple of this angle
    protected float _shotClampArc;  // when not 0, a shot is clamped to this arc around the horizontal line

    /// <summary>
    /// Seconds spent without a target, added in 0.16 s steps by ShootUpdate; at 3 s the idle timers
    /// start refilling.
    /// </summary>
    protected float _resetCounter = 0;
    protected Vector2 _spriteOffset;
    protected Object _bulletPrefab; // Bullet template
    protected AudioClip _fireAudio; // SFX of this gun
    protected AudioClip _hitAudio;
    protected RuntimeAnimatorController _bulletAnimator; // how does this bullet looks like
    protected Material _impactMaterial;
    protected Object _explodeParticle; // particle system
    protected Object _reticle;
    protected Object _bar;
    protected Object _alienImpact;
    protected Object _enemyImpact;
    protected AnimatorBase _animationRig;
    /// <summary>
    /// Lets Reinitialize act only after Start has wired the cooldown bar and components.
    /// </summary>
    protected bool _didStart = false;

    // derived compute values
    public float FireRate { get; set; }  // time between single shots as a burst
    public float Burst { get; set; }  // how many bullets are shot in one burst

    public float Cooldown { get; set; }  // end cooldown time between every burst

    public float BulletLife { get; set; }

    public float BulletSpeed { get; set; }
    public float BulletHoming { get; set; }
    public float BulletRecoil { get; set; }  // how much random in degree we've deviated from the perfect target
    public float TargetRange { get; set; }  // to activate shooting we need to see target inside this range
    /// <summary>
    /// Passed to TargetFunctions.isValidAngle when a target is picked and when it is rechecked.
    /// </summary>
    protected float TargetArc { get; set; }

    public int Damage { get; set; }

    protected GameObject _cooldownBar = null;
    protected LifebarScript _cooldownBarScript = null;

    public ShootBase()
    {
    }

    public void PreloadAssets()
    {
        _bulletPrefab = AssetManager.Instance.Load("Bullet");
        _bar = AssetManager.Instance.Load("Sprites/Lifebar/Lifebar");
        _reticle = AssetManager.Instance.Load("Sprites/Reticle/Reticle");
        _alienImpact = AssetManager.Instance.Load("Particles/AlienImpact");
        _enemyImpact = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        // Creates one hidden bullet instance and destroys it straight away; Unity's Destroy takes
        // effect at the end of the frame.
        GameObject virtualInstance = (GameObject)Instantiate(_bulletPrefab);
        virtualInstance.SetVisible(false);
        Destroy(virtualInstance);

        // Runs only before the game starts. Each copy is destroyed after 0.016 s, and the
        // AudioSource is removed first, so the impact and reticle copies play no sound.
        if (!GameManager.Instance.GameStarted)
        {
            Destroy(Instantiate(_bar), 0.016f);
            GameObject alienImpact = (GameObject)Instantiate(_alienImpact);
            Destroy(alienImpact.GetComponent<AudioSource>());
            Destroy(alienImpact, 0.016f);
            GameObject enemyImpact = (GameObject)Instantiate(_enemyImpact);
            Destroy(enemyImpact.GetComponent<AudioSource>());
            Destroy(enemyImpact, 0.016f);
            GameObject reticle = (GameObject)Instantiate(_reticle);
            Destroy(reticle.GetComponent<AudioSource>());
            Destroy(reticle, 0.016f);
        }
        // Hook for subclasses to load their own assets; it runs after the base assets are loaded.
        preloadVirtual();
    }

    protected virtual void preloadVirtual()
    {
    }

    // Use this for initialization
    protected void Awake()
    {
        _currentTarget = null;
        // Copies whatever FireRate and Cooldown hold at Awake, so a target seen first can be shot
        // at once and the cooldown counts as already complete.
        _currentRate = FireRate;
        _currentBurst = 0;
        _currentCooldown = Cooldown;
        _cooldownBar = null;
        _shotDelay = 1;
        _shotClampAngle = 0;
        _shotClampArc = 0;
        // Cached here; ShootUpdateRoutine and FixedUpdate look the camera up again if it becomes
        // null.
        _camera = GameObject.FindGameObjectWithTag("MainCamera");
    }

    protected void Start()
    {
        // Must come before the cooldown bar is made, because the bar is instantiated from _bar.
        PreloadAssets();

        _spriteOffset = TargetFunctions.getSpriteOffset(gameObject);
        _buffList = GetComponent<BuffList>();
        _animationRig = GetComponent<AnimatorBase>();
        _charControl = gameObject.GetComponent<CharControl>();

        // Reuses an existing child named CooldownBar, so the object never gets two bars; in that
        // branch initCooldownBar is not called.
        if (gameObject.transform.Find("CooldownBar") == null)
        {
            _cooldownBar = (GameObject)Instantiate(_bar);
            _cooldownBar.name = "CooldownBar";
            _cooldownBar.transform.SetParent(gameObject.transform);
            _cooldownBarScript = _cooldownBar.GetComponent<LifebarScript>();
            initCooldownBar();
        }
        else
        {
            _cooldownBar = gameObject.transform.Find("CooldownBar").gameObject;
            _cooldownBarScript = _cooldownBar.GetComponent<LifebarScript>();
        }

        // Player shooters use the alien impact particle for their bullets' explosions, and
        // everything else uses the enemy one.
        bool isPlayerShoot = gameObject.tag == "Player";
        if (isPlayerShoot)
        {
            _explodeParticle = _alienImpact;
        }
        else
        {
            _explodeParticle = _enemyImpact;
        }

        StartCoroutine(ShootUpdateRoutine());
        _didStart = true;
    }

    /// <summary>
    /// Coroutines stop when the GameObject is deactivated, so this restarts the scan loop and
    /// redoes the bar setup. Calling it while the loop is still running starts a second loop.
    /// </summary>
    public void Reinitialize()
    {
        if (_didStart)
        {
            initCooldownBar();
            StartCoroutine(ShootUpdateRoutine());
        }
    }

    public GameObject GetCurrentTarget()
    {
        return _currentTarget;
    }

    /// <summary>
    /// For players, the bar is shown at half scale below the object, with its HP anchor tinted and
    /// the SH and HP children hidden; this needs _cooldownBar to be non-null. For enemies, the bar
    /// is deactivated.
    /// </summary>
    private void initCooldownBar()
    {
        if (gameObject.tag == "Player")
        {
            _cooldownBar.SetVisible(true);
            _cooldownBar.SetScale(0.5f, 0.5f, 1);
            _cooldownBar.transform.localPosition = new Vector3(0, -0.9000001f, 0);
            _cooldownBar.transform.Find("Anchor_H").transform.Find("HP").gameObject.SetColor(0, 255, 255, 255);
            _cooldownBar.transform.Find("Anchor_S").transform.Find("Shield").gameObject.SetColor(255, 255, 255, 255);
            _cooldownBar.transform.Find("SH").gameObject.SetActive(false);
            _cooldownBar.transform.Find("HP").gameObject.SetActive(false);
        }
        if (gameObject.tag == "Enemy" && _cooldownBar != null && _cooldownBar.activeSelf)
        {
            _cooldownBar.SetActive(false);
        }
    }

    /// <summary>
    /// Loops forever in 0.16 s steps and scans only while the component is enabled and within 30
    /// units of the camera; ShootUpdate gets the fixed 0.16 rather than measured time.
    /// </summary>
    IEnumerator ShootUpdateRoutine()
    {
        while (true)
        {
            if (_camera == null)
            {
                _camera = GameObject.FindGameObjectWithTag("MainCamera");
            }

            if (enabled && gameObject.getDistanceTo(_camera) <= 30)
            {
                ShootUpdate(0.16f);
            }
            yield return new WaitForSeconds(0.16f);
        }
    }

    /// <summary>
    /// Acts only while no target is held. Example: after 19 empty ticks (19 × 0.16 = 3.04 ≥ 3), the
    /// cooldown grows by 0.16 per tick and the burst is marked spent. Once the cooldown reaches
    /// TotalCooldown, the counter and the burst go back to 0, so the next target gets a full burst.
    /// </summary>
    private void ShootUpdate(float deltaTime)
    {
        if (_currentTarget == null)
        {
            checkRange();
            if (_currentTarget == null)
            {
                // Keeping the rate full while idle lets the first shot at a newly found target
                // fire at once.
                _currentRate = TotalFireRate();
                _resetCounter += deltaTime;
            }
            else
            {
                _resetCounter = 0;
            }
            if (_resetCounter >= 3f)
            {
                if (_currentCooldown < TotalCooldown())
                {
                    _currentCooldown += deltaTime;
                    _currentBurst = TotalBurst();
                    _currentRate = TotalFireRate();
                }
                else
                {
                    _resetCounter = 0;
                    _currentBurst = 0;
                    _currentRate = TotalFireRate();
                }
            }
        }
    }

    /// <summary>
    /// Advances the firing timers at the physics rate. It does nothing when no child Renderer is
    /// visible or the camera is 30 or more units away, and it expects a Renderer among the
    /// children.
    /// </summary>
    protected void FixedUpdate()
    {
        if (_camera == null)
        {
            _camera = GameObject.FindGameObjectWithTag("MainCamera");
        }

        if (!GetComponentInChildren<Renderer>().isVisible || gameObject.getDistanceTo(_camera) >= 30)
        {
            return;
        }

        // The object counts as a clone when its CharControl has CloneNumber other than -1; without
        // a CharControl it never counts as a clone.
        bool isClone = false;
        if (_charControl != null)
        {
            isClone = _charControl.CloneNumber != -1;
        }
        // Shows the fill as cooldown / TotalCooldown capped at 1, and as 0 once the cooldown is
        // complete. Ammo reads 0 while the cooldown is part way, otherwise Burst - _currentBurst
        // (Burst 3 after one shot shows 2).
        if (gameObject.tag == "Player" && !isClone)
        {
            _cooldownBar.SetScale(0.5f, 0.5f, 1);
            if (_currentCooldown < TotalCooldown())
            {
                _cooldownBarScript.RefreshDisplay(0, Mathf.Min((_currentCooldown / TotalCooldown()), 1));
            }
            else
            {
                _cooldownBarScript.RefreshDisplay(0, 0);
            }
            if (_currentCooldown > 0 && _currentCooldown < TotalCooldown())
            {
                _cooldownBarScript.RefreshAmmo(0);
            }
            else
            {
                _cooldownBarScript.RefreshAmmo((int)(Burst - _currentBurst));
            }
        }
        // Clones always show an empty bar and no ammo.
        if (isClone)
        {
            _cooldownBarScript.RefreshAmmo(0);
            _cooldownBarScript.RefreshDisplay(0, 0);
        }

        if (_cooldownBar != null)
        {
            if (gameObject.tag == "Enemy" && _cooldownBar.activeSelf)
            {
                _cooldownBar.SetActive(false);
            }
        }

        // Example with TotalFireRate 0.5, Burst 3, TotalCooldown 2: the rate climbs by
        // fixedDeltaTime to 0.5, a shot fires and the rate resets. After three shots, the cooldown
        // climbs from 0 to 2. Then the burst returns to 0 and the rate is set full, so the next
        // shot follows at once.
        if (_currentTarget)
        {
            _resetCounter = 0;
            if (_currentBurst < TotalBurst())
            {
                if (_currentRate < TotalFireRate())
                {
                    _currentRate += Time.fixedDeltaTime;
                }
                else
                {
                    // reCheckTarget may clear the target. doShots then returns false and leaves
                    // the timers as they are, and the next ShootUpdate scan looks for a new
                    // target.
                    reCheckTarget();
                    bool didShoot = doShots();
                    if (didShoot)
                    {
                        // Reset only once a shot has been scheduled; the bullet itself appears
                        // _shotDelay seconds later.
                        _currentRate = 0;
                        _currentCooldown = 0;
                        _currentBurst++;
                    }
                }
            }
            else
            {
                if (_currentCooldown < TotalCooldown())
                {
                    _currentCooldown += Time.fixedDeltaTime;
                }
                else
                {
                    _currentBurst = 0;
                    _currentRate = TotalFireRate();
                    // Runs once each time a full burst-and-cooldown cycle ends.
                    OnAfterShoot();
                }
            }
        }
    }

    /// <summary>
    /// Checks only BoxCollider2D hits. Each collider that passes the enemy, angle and visibility
    /// tests overwrites _currentTarget, so the last one in the array wins. Bullets count as visible
    /// without line of sight. While wall sticking outside the Shoot animation, the angle test is
    /// mirrored by 180 degrees.
    /// </summary>
    private void loopColliders(float sourceX, float sourceY, Collider2D[] collides)
    {
        foreach (Collider2D c in collides)
        {
            if (!(c as BoxCollider2D))
            {
                continue;
            }
            Vector2 targetOffset = TargetFunctions.getSpriteOffset(c.gameObject);
            float targetX = c.gameObject.transform.position.x + targetOffset.x;
            float targetY = c.gameObject.transform.position.y + targetOffset.y;
            float angle = Mathf.Atan2(targetY - sourceY, targetX - sourceX);
            float angle_d = Mathf.Rad2Deg * angle;
            float distance = Mathf.Sqrt(Mathf.Pow(targetY - sourceY, 2) + Mathf.Pow(targetX - sourceX, 2));
            bool isVisible = TargetFunctions.checkLineOfSight(gameObject, c, new Vector2(sourceX, sourceY), angle_d, distance);
            isVisible = isVisible || c.GetComponent<Bullet>() != null;
            bool isValidEnemy = TargetFunctions.isValidTarget(gameObject, c, BulletDeflect);
            CharControl cc = gameObject.GetComponent<CharControl>();
            bool isValidAngle = TargetFunctions.isValidAngle(gameObject, angle_d, TargetArc);

            if (cc != null)
            {
                //adjust arc when wall sticking
                if (cc.WallStick && !_animationRig.IsCurrentStateName("Shoot"))
                {
                    isValidAngle = TargetFunctions.isValidAngle(gameObject, angle_d + 180, TargetArc);
                }
            }

            if (isValidEnemy && isValidAngle && isVisible)
            {
                Debug.DrawRay(new Vector3(sourceX, sourceY, 0), new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, 0), Color.white, 0.25f);
                _currentTarget = c.gameObject;
                if(_currentBurst==0){
                    // correction for AB charge effect
                    // when the target is chosen during cooldown
                   _currentRate = TotalFireRate();
                }
            }
        }
        // Called even when nothing was found; addReticle returns early on a null target.
        addReticle();
    }

    /// <summary>
    /// Scans from the sprite centre (position plus sprite offset). The Bullets layer is searched
    /// only when no character-layer target was found, so characters are preferred over bullets.
    /// </summary>
    private void checkRange()
    {
        float objX = gameObject.transform.position.x + _spriteOffset.x;
        float objY = gameObject.transform.position.y + _spriteOffset.y;

        int target_mask = TargetFunctions.getTargetMask(gameObject);
        float range = TargetRange;

        Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(objX, objY), range, target_mask);
        loopColliders(objX, objY, colliders);

        if (_currentTarget == null)
        {
            Collider2D[] bulletColliders = Physics2D.OverlapCircleAll(new Vector2(objX, objY), range, 1 << LayerMask.NameToLayer("Bullets"));
            loopColliders(objX, objY, bulletColliders);
        }
    }

    /// <summary>
    /// Called only while _currentTarget is non-null. It keeps the target up to 2 units beyond
    /// TargetRange (range 8: 9.5 is kept, 10.5 is dropped) and applies the same visibility and
    /// mirrored-arc rules as loopColliders. It returns false and removes the reticle when the
    /// target is dropped.
    /// </summary>
    private bool reCheckTarget()
    {
        float objX = gameObject.transform.position.x + _spriteOffset.x;
        float objY = gameObject.transform.position.y + _spriteOffset.y;

        Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + targetOffset.x;
        float targetY = _currentTarget.transform.position.y + targetOffset.y;
        float angle = Mathf.Atan2(targetY - objY, targetX - objX);
        float distance = Mathf.Sqrt(Mathf.Pow(targetY - objY, 2) + Mathf.Pow(targetX - objX, 2));
        float xSpeed = Mathf.Cos(angle);
        float ySpeed = Mathf.Sin(angle);
        float angle_d = Mathf.Rad2Deg * angle;

        bool isVisible = TargetFunctions.checkLineOfSight(gameObject, _currentTarget.GetComponent<Collider2D>(), new Vector2(objX, objY), angle_d, distance);
        // The Bullet component converts to bool through Unity's implicit object check, so any
        // target that is a bullet counts as visible.
        isVisible = isVisible || _currentTarget.GetComponent<Bullet>();
        CharControl cc = gameObject.GetComponent<CharControl>();
        bool isValidAngle = TargetFunctions.isValidAngle(gameObject, angle_d, TargetArc);
        if (cc != null)
        {
            //adjust arc when wall sticking
            if (cc.WallStick && !_animationRig.IsCurrentStateName("Shoot"))
            {
                isValidAngle = TargetFunctions.isValidAngle(gameObject, angle_d + 180, TargetArc);
            }
        }

        if (distance > TargetRange + 2 || !isVisible || !isValidAngle)
        {
            removeReticle();
            _currentTarget = null;
            return false;
        }

        Entity ue = _currentTarget.GetComponent<Entity>();
        Bullet be = _currentTarget.GetComponent<Bullet>();
        // Drops an entity only when its health is at most 0, it is disabled, and it is not a
        // bullet.
        if (ue && ue.GetHealth() <= 0 && !ue.enabled && be == null)
        {
            removeReticle();
            _currentTarget = null;
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Refuses bullet targets whose Entity health is already at most 0. It returns true as soon as
    /// the shot is scheduled, before any bullet exists.
    /// </summary>
    protected virtual bool doShots()
    {
        if (_currentTarget == null)
        {
            return false;
        }

        if (_currentTarget.GetComponent<Bullet>() != null && _currentTarget.GetComponent<Entity>() != null && _currentTarget.GetComponent<Entity>().GetHealth() <= 0)
        {
            return false;
        }

        float delay = _shotDelay;
        if (Multishots.Count == 0)
        {
            OnBeforeShoot(ShotOrigin[0]);
            // every cost we cache the current target position
            Vector3 targetLoc = _currentTarget.transform.position;
            // The bullet spawns after the delay and aims at the position cached now, not at where
            // the target is at spawn time.
            LeanTween.delayedCall(delay, () =>
            {
                singleShot(0, ShotOrigin[0], targetLoc);
            });
        }
        else
        {
            StartCoroutine(multi(delay));
        }

        return true;
    }

    /// <summary>
    /// Caches the target position, waits the delay, then keeps waiting in steps of the same delay
    /// while disabled. Example: Multishots {-10, 0, 10} with Multidelays {0, 0.1, 0.1} fires three
    /// bullets 10 degrees apart, the last two 0.1 s after the one before.
    /// </summary>
    IEnumerator multi(float delay)
    {
        Vector3 targetLoc = _currentTarget.transform.position;
        OnBeforeShoot(ShotOrigin[0]);
        yield return new WaitForSeconds(delay);
        while (!enabled)
        {
            yield return new WaitForSeconds(delay);
        }

        for (int i = 0; i < Multishots.Count; i++)
        {
            OnBeforeMulti(ShotOrigin[i]);
            if (Multidelays.Count > 0)
            {
                do
                {
                    yield return new WaitForSeconds(Multidelays[i]);
                } while (!enabled);
            }
            singleShot(Multishots[i], ShotOrigin[i], targetLoc);
        }
    }

    /// <summary>
    /// Returns without firing if the shooter's Entity is dead. The first angle, taken from the
    /// sprite centre, gives only the facing side, so origin.x is mirrored when aiming left (origin
    /// (0.5, 0.2) aimed left spawns at x - 0.5); the angle is then recomputed from that muzzle.
    /// </summary>
    protected virtual void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        if (gameObject.GetComponent<Entity>() && gameObject.GetComponent<Entity>().IsDead())
        {
            return;
        }
        float objX = gameObject.transform.position.x + _spriteOffset.x;
        float objY = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = lastTargetLoc.x + targetOffset.x;
        float targetY = lastTargetLoc.y + targetOffset.y;
        float angle = Mathf.Atan2(targetY - objY, targetX - objX);

        objX = gameObject.transform.position.x + _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        objY = gameObject.transform.position.y + _spriteOffset.y + origin.y;
        angle = Mathf.Atan2(targetY - objY, targetX - objX);

        // Right-facing angles round down and left-facing ones round up to the step. With 45: 30°
        // becomes 0°, -30° becomes -45°, and 100° (facing left) becomes 135°.
        if (_shotClampAngle != 0)
        {
            float xDirection = Mathf.Sign(Mathf.Cos(angle));
            if (xDirection > 0)
            {
                angle = Mathf.Floor(Mathf.Rad2Deg * angle / _shotClampAngle);
            }
            else
            {
                angle = Mathf.Ceil(Mathf.Rad2Deg * angle / _shotClampAngle);
            }
            angle *= _shotClampAngle;
            angle *= Mathf.Deg2Rad;
        }
        // Atan2 gives -180 to 180, so negative left-facing angles are moved to 180–360 before
        // clamping to 180 ± arc. With arc 20: 35° becomes 20°, 135° becomes 160°, and -170°
        // becomes 190° and stays there.
        if (_shotClampArc != 0)
        {
            float xDirection = Mathf.Sign(Mathf.Cos(angle));
            angle *= Mathf.Rad2Deg;
            if (xDirection > 0)
            {
                angle = Mathf.Max(-_shotClampArc, angle);
                angle = Mathf.Min(_shotClampArc, angle);
            }
            else
            {
                if (angle < 0)
                {
                    angle += 360;
                }
                angle = Mathf.Max(180 - _shotClampArc, angle);
                angle = Mathf.Min(180 + _shotClampArc, angle);
            }
            angle *= Mathf.Deg2Rad;
        }
        // Mirrors the multi-shot offset by facing side: +10 aimed right is -10 aimed left, so the
        // spread keeps the same shape on both sides.
        multi *= Mathf.Sign(Mathf.Cos(angle));
        angle += multi * Mathf.Deg2Rad;
        // UnityEngine.Random.Range with floats is inclusive at both ends, so the deviation spans
        // ±BulletRecoil degrees.
        angle += Mathf.Deg2Rad * UnityEngine.Random.Range(-BulletRecoil, BulletRecoil);  // recoil is simply random deviation,
        float distance = Mathf.Sqrt(Mathf.Pow(targetY - objY, 2) + Mathf.Pow(targetX - objX, 2));
        float xSpeed = Mathf.Cos(angle);
        float ySpeed = Mathf.Sin(angle);
        float angle_d = Mathf.Rad2Deg * angle;


        // The bullet is parented under the object named GameStage and turned by the flight angle
        // plus a quarter turn about Z.
        GameObject prefab = (GameObject)Instantiate(_bulletPrefab, new Vector3(objX, objY, 0), transform.rotation);
        prefab.transform.SetParent(GameObject.Find("GameStage").transform);
        prefab.transform.RotateAroundLocal(Vector3.forward, angle + Mathf.PI / 2);

        CollisionControl2D pcc = prefab.GetComponent<CollisionControl2D>();
        Bullet pb = prefab.GetComponent<Bullet>();

        pcc.setUseGravity(false);
        // Gravity is off, so the bullet flies straight at TotalBulletSpeed unless homing changes
        // its course.
        pcc.AddVelocity(new Vector3(xSpeed * TotalBulletSpeed(), ySpeed * TotalBulletSpeed(), 0));
        pb.Source = gameObject;
        pb.SourceShoot(this);
        pb.TimeOut = BulletLife;
        // Only damage and speed include buffs; life, homing and HP are the base values.
        pb.Damage = TotalDamage();
        pb.Target = _currentTarget;
        pb.Homing = BulletHoming;
        pb.Intercept = BulletIntercept;
        pb.HP = BulletHP;
        pb.Explosion = _explodeParticle;
        pb.SfxExplode = _hitAudio;
        // Runs after every field is set, so a subclass override can replace any of them.
        modifyBullet(prefab);

        // Sent once per bullet to every component on the shooter; having no receiver is allowed.
        gameObject.SendMessage("DidConsumeAmmo", null, SendMessageOptions.DontRequireReceiver);
    }

    protected virtual void modifyBullet(GameObject bullet)
    {

    }

    public virtual void ModifyImpact(ParticleSystem particle)
    {

    }

    /// <summary>
    /// Only non-enemy shooters mark targets. A reticle is added only when the target has a
    /// LifebarScript child and no reticle yet; it is placed at the sprite offset and makes the
    /// target's lifebar visible.
    /// </summary>
    private void addReticle()
    {
        if (_currentTarget == null)
        {
            return;
        }
        if (_currentTarget.GetComponentInChildren<ReticleAnimations>() != null)
        {
            return;
        }
        if (gameObject.tag == "Enemy")
        {
            return;
        }
        if (_currentTarget.GetComponentInChildren<LifebarScript>() == null)
            return;
        GameObject reticle = (GameObject)Instantiate(_reticle);
        reticle.transform.SetParent(_currentTarget.transform);
        reticle.transform.localPosition = new Vector3(TargetFunctions.getSpriteOffset(_currentTarget).x, TargetFunctions.getSpriteOffset(_currentTarget).y);
        _currentTarget.GetComponentInChildren<LifebarScript>().SetVisible(true);
    }

    private void removeReticle()
    {
        if (_currentTarget == null)
        {
            return;
        }
        ReticleAnimations r = _currentTarget.GetComponentInChildren<ReticleAnimations>();
        if (r != null)
        {
            r.RemoveSelf();
        }
    }

    public virtual void OnUnitHit(Bullet bullet, GameObject unit)
    {
    }

    public virtual void OnBulletHit(Bullet bullet, GameObject target)
    {
    }

    /// <summary>
    /// By default a cover hit ends the bullet: HP goes to 0, the particle is detached, and the
    /// object is destroyed. The explosion sound plays at volume 0.3, read before the deferred
    /// Destroy takes effect.
    /// </summary>
    public virtual void OnCoverHit(Bullet bullet, GameObject cover)
    {
        bullet.HP = 0;
        bullet.DetachParticle();
        Destroy(bullet.gameObject);
        AudioManager.Instance.PlayOneShot(bullet.SfxExplode, 0.3f);
    }

    public virtual void OnBulletDestroyed(Bullet bullet)
    {
    }

    public virtual void OnBulletTimeout(Bullet bullet)
    {
    }

    public virtual void OnBeforeShoot(Vector3 origin)
    {
    }

    public virtual void OnBeforeMulti(Vector3 origin)
    {
        
    }

    public virtual void OnAfterShoot()
    {
    }

    public virtual void OnBulletBounce(Bullet bullet)
    {
    }

    public virtual void OnDestHit(Bullet bullet, GameObject dest)
    {
    }

    /// <summary>
    /// When the shooter takes damage, the burst is marked spent and the cooldown restarts from 0,
    /// so firing pauses for a full TotalCooldown. The rate is set full, so the next burst opens at
    /// once.
    /// </summary>
    public virtual void EntityOnHealthDamage(Bullet bullet)
    {
        _currentCooldown = 0;
        _currentBurst = Burst;
        _currentRate = TotalFireRate();
    }

    /// <summary>
    /// Shooters outside the Players layer stop firing on death; players keep the component enabled.
    /// </summary>
    public virtual void EntityOnDeath()
    {
        if (gameObject.layer != LayerMask.NameToLayer("Players"))
        {
            enabled = false;
        }
    }

    public void PlayShootAnimator(string name)
    {
        // Needs an Entity component on the object whenever an AnimatorBase is present.
        if (_animationRig && !gameObject.GetComponent<Entity>().IsDead())
        {
            _animationRig.Play(name);
        }
    }

    /// <summary>
    /// Buffs shorten the time between shots, down to a floor of 0.125 s: FireRate 0.5 with a 0.5
    /// buff gives 0.125.
    /// </summary>
    public float TotalFireRate()
    {
        if(_buffList == null)
            return FireRate;
        return Mathf.Max(0.125f, FireRate - _buffList.TotalFireRate());
    }

    public float TotalBurst()
    {
        return Burst;
    }

    /// <summary>
    /// Buffs add to the cooldown, but the result is never shorter than TotalFireRate: Cooldown 1
    /// with a -0.8 buff and rate 0.5 gives 0.5.
    /// </summary>
    public float TotalCooldown()
    {
        if(_buffList == null)
            return Cooldown;
        return Mathf.Max(Cooldown + _buffList.TotalCooldown(), TotalFireRate());
    }

    public float TotalBulletLife()
    {
        return BulletLife;
    }

    public float TotalBulletSpeed()
    {
        if(_buffList == null)
            return BulletSpeed;
        return BulletSpeed + _buffList.TotalBulletSpeed();
    }

    public float TotalBulletHoming()
    {
        return BulletHoming;
    }

    public float TotalBulletRecoil()
    {
        return BulletRecoil;
    }

    public float TotalTargetRange()
    {
        return TargetRange;
    }

    public float TotalTargetArc()
    {
        return TargetArc;
    }

    public int TotalDamage()
    {
        if(_buffList == null)
            return Damage;
        // The buff total is cast to int, so 2.7 bonus damage adds 2.
        return Damage + (int)_buffList.TotalDamage();
    }

    /// <summary>
    /// Uses the same force for both axes and a 0.3 s duration.
    /// </summary>
    public void DoKnockback(GameObject bullet, GameObject target, float fx)
    {
        DoKnockback(bullet, target, fx, fx, 0.3f);
    }

    /// <summary>
    /// The horizontal push follows the sign of the cosine of the bullet-to-target angle, so a
    /// target right of the bullet is pushed right, while fy is applied as given. Players get
    /// CharControl knockback. Enemies with EnemyAIBase are handed to AfterKnockback after dur, or
    /// stopped if the AI is gone; other targets are untouched.
    /// </summary>
    public void DoKnockback(GameObject bullet, GameObject target, float fx, float fy, float dur)
    {
        float angle = bullet.getAngleTo(target) * Mathf.Deg2Rad;

        CollisionControl2D cc = target.GetComponent<CollisionControl2D>();
        if (target.tag == "Player")
        {
            target.GetComponent<CharControl>().AddKnockback(dur);
            cc.setVelocityY(fy);
            cc.setVelocityX(fx * Mathf.Sign(Mathf.Cos(angle)));
        }
        else if (target.tag == "Enemy" && target.GetComponent<EnemyAIBase>() != null)
        {
            cc.setVelocityY(fy);
            cc.setVelocityX(fx * Mathf.Sign(Mathf.Cos(angle)));
            LeanTween.delayedCall(dur, () =>
            {
                // The target may be destroyed during the delay, and Unity's null check catches
                // that.
                if (target == null)
                {
                    return;
                }
                if (target.GetComponent<EnemyAIBase>())
                {
                    target.GetComponent<EnemyAIBase>().AfterKnockback();
                }
                else
                {
                    cc.setVelocityY(0);
                    cc.setVelocityX(0);
                }
            });
        }
    }
}
