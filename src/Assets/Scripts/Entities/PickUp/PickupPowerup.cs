/*
 * Handles a dropped power-up. Start picks one of four types at random and sets the icon and
 * floating label to match. For the first half second the pickup slows down. After that it turns
 * off gravity, starts a hover loop and runs the base pickup logic on each step. A Temporary pickup
 * flashes and removes itself after a timeout. On pickup, if the game has started, it plays an
 * effect on the collector and each of its clones. A health pickup heals every one of them, while
 * the other types add a buff component to the collector only.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupPowerup : PickUpBase
{

    CollisionControl2D _cc;
    public bool Ready = false;
    public bool Temporary = false;
    protected PickUpPowerType _type;
    /// <summary>
    /// Counts seconds of fixed steps; once it reaches 0.5 the settling phase ends.
    /// </summary>
    float _delay = 0;
    /// <summary>
    /// Counts seconds since spawn, and only while Temporary is true.
    /// </summary>
    float _timeOut = 0;
    /// <summary>
    /// Makes sure the flash and the delayed Destroy are scheduled only once.
    /// </summary>
    bool _fade = false;
    bool _didGet = false;

    /// <summary>
    /// Vector3.zero here means the hover has not been scheduled yet.
    /// </summary>
    Vector3 _startPos = Vector3.zero;

    public enum PickUpPowerType { HEALTH, RAPIDFIRE, INTERCEPTOR, SEEKER };

    void Start()
    {
        _radius = 1;
        _cc = gameObject.GetComponent<CollisionControl2D>();
        GameObject go = GameObject.Instantiate(AssetManager.Instance.Load("UI/InGame/FloatingText"),
                                          gameObject.transform.position + new Vector3(0, 0, 0), new Quaternion()) as GameObject;
        // The int overload of Range excludes the upper bound, so it returns 0 to 3 with equal
        // odds, and exactly one of the branches below runs.
        int rand = UnityEngine.Random.Range(0, 4);

        if (rand == 0)
        {
            _type = PickUpPowerType.HEALTH;
            gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_regen");
            go.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_regen"), -1);

        }
        else if (rand == 1)
        {
            _type = PickUpPowerType.RAPIDFIRE;
            gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_rapid"); 
            go.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_rapid"), -1);
        }
        else if (rand == 2)
        {
            _type = PickUpPowerType.INTERCEPTOR;
            gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_interceptor");
            go.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_interceptor"), -1);
        }
        else if (rand == 3)
        {
            _type = PickUpPowerType.SEEKER;
            gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_seeker");
            go.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_seeker"), -1);
        }

        // In the Tutorial scene this overrides any earlier setting, so a tutorial pickup never
        // times out.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial")
        {
            Temporary = false;
        }
    }

    void Update()
    {
        if (Temporary)
        {
            _timeOut += UnityEngine.Time.deltaTime;

            // The flash and the Destroy both last 1 second, so the pickup disappears about 8
            // seconds after its timer starts. Without the _fade check, a new FlashSprite would be
            // added on every frame after 7 seconds.
            if (_timeOut > 7 && !_fade)
            {
                _fade = true;
                gameObject.AddComponent<FlashSprite>().SetDuration(1);
                GameObject.Destroy(gameObject, 1);
            }
                
            
        }
    }

    void FixedUpdate()
    {
        // Velocity is multiplied by 0.92 on each step. With a 0.02 s fixed step that is 25 steps,
        // which leaves about 0.92^25 ≈ 0.12 of the starting speed.
        if (_delay < 0.5f)
        {
            _delay += UnityEngine.Time.fixedDeltaTime;
            // Slow to a stop
            _cc.setVelocityX(_cc.GetVelocity().x * 0.92f);
            _cc.setVelocityY(_cc.GetVelocity().y * 0.92f);
        }
        else
        {
            Ready = true;

            _cc.setUseGravity(false);
            _cc.setVelocityX(_cc.GetVelocity().x * 0.9f);
            _cc.setVelocityY(_cc.GetVelocity().y * 0.9f);

            // This runs on the first settled step. The delayed callback records the position again
            // after 0.33 s, because the pickup keeps drifting while its velocity decays. The hover
            // loop then centers on that second position.
            if (_startPos == Vector3.zero)
            {
                _startPos = gameObject.transform.position;
                LeanTween.delayedCall(gameObject, 0.33f, delegate ()
                {
                    // Unity's overloaded null check catches a pickup that was destroyed during the
                    // 0.33 s delay, such as one collected or timed out in that time.
                    if(gameObject != null)
                    {
                        
                        _startPos = gameObject.transform.position;
                        addHover();
                    }
                });
            }

            // The base pickup logic only runs once the settling phase is over.
            base.FixedUpdate();
        }
    }

    /// <summary>
    /// Starts an endless hover: up tweens 0.33 above _startPos, down tweens back to it, each over
    /// 1.5 s with a random sideways offset of ±0.15, and each one starts the other when it
    /// finishes. Both actions are declared first so that each lambda captures the other variable.
    /// The reassignments below are then seen when the tweens run.
    /// </summary>
    void addHover()
    {
        System.Action up = () => { };
        System.Action down = () => { };
        up = () => {
            LeanTween.move(gameObject, _startPos + new Vector3(UnityEngine.Random.Range(-0.15f, 0.15f), 0.33f), 1.5f).setOnComplete(down);
        };
        down = () => {
            LeanTween.move(gameObject, _startPos + new Vector3(UnityEngine.Random.Range(-0.15f, 0.15f), 0), 1.5f).setOnComplete(up);
        };
        up();
    }

    /* Whenever an object has entered within a certain proximity of this object */
    protected override void doPickup(GameObject go)
    {
        // Before the game starts, pickups are ignored and the object stays in the scene.
        if (!GameManager.Instance.GameStarted)
            return;

        // Destroy takes effect at the end of the frame, so the rest of this method still runs.
        Destroy(gameObject);

        _owner = go;
        // The targets are the collector plus every clone listed by its CharControl, if it has one.
        List<GameObject> list = new List<GameObject>();
        list.Add(_owner);
        AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1.0f);

        CharControl cc = _owner.GetComponent<CharControl>();

        if(cc != null )
        {
            foreach (GameObject x in cc.CloneList)
            {
                list.Add(x);
            }
        }


        foreach (GameObject x in list)
        {
            // Spawns a yellow explosion on each target, offset to the center of its sprite, and
            // puts it on the "Animations" sorting layer.
            GameObject spawn = GameObject.Instantiate(AssetManager.Instance.Load("YellowExplosion"),x.transform.position+(Vector3)TargetFunctions.getSpriteOffset(x), x.transform.rotation) as GameObject;
            ParticleSystem mod_particles = spawn.GetComponent<ParticleSystem>();
            mod_particles.GetComponent<Renderer>().sortingLayerName = "Animations";

            BuffBase b = new BuffBase();
            // Apply effect to clone as well
            switch (_type)
            {
                case PickUpPowerType.HEALTH:
                    mod_particles.startColor = Color.red;
                    b.AddHealth(100, 0);
                    b.Apply(x, x, 0.5f);

                    b.DisplayIcon = AssetManager.Instance.Load("Sprites/Powerups/asset_regen") as Sprite;
                    b.DisplayText = "100";
                    break;
          
            }

            mod_particles.Play();
            spawn.AddComponent<ParticleAutoDestroy>();
        }

        // These buffs go on the collector only, not on its clones. HEALTH has no case here because
        // it was applied in the loop.
        switch (_type)
        {
            case PickUpPowerType.RAPIDFIRE: _owner.AddComponent<RapidFireBuff>();  break;
            case PickUpPowerType.INTERCEPTOR: _owner.AddComponent<InterceptorBuff>();  break;
            case PickUpPowerType.SEEKER: _owner.AddComponent<SeekerBuff>(); break;
        }

        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_MODS, 1);
    }
}
