/*
 * Tracks health and shield for a game object, applies damage, regeneration and timed despawn, and
 * runs the death sequence with drops and, for the last player, the continue popup. Current and
 * maximum values are stored in masked ints and read back only through DataMaskManager.Unmask. The
 * public health and shield fields are base totals that ResetEntity copies in. Every frame, Update
 * counts down the timeout, deals lethal damage when the entity leaves room or default geometry,
 * applies buff and per-second regeneration, and refreshes the lifebar. TakeDamage drains shield
 * before health and calls kill once health reaches zero; kill then schedules destruction,
 * disabling or the continue flow through a delayed callback.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(CollisionControl2D))]
public class Entity : MonoBehaviour, IPreloadable
{
	//cached references
	private CollisionControl2D _collisionControl;
	private LifebarScript _lifeBarScript;
    private CharControl _charControl;
    private BuffList _buffList;

    /// <summary>
    /// Base totals. ResetEntity copies them into the masked current and maximum values, so changing
    /// them later has no effect until another ResetEntity, unless AddMaxHealth or AddMaxShield is
    /// used.
    /// </summary>
    public int health, shield;
    /// <summary>
    /// Amounts restored once per second in Update. Shield regenerates first, and health regenerates
    /// only while shield is full.
    /// </summary>
    public int shield_regen;
    public int health_regen;
	//if greater than -1, it is a despawnable entity
	public float timeOut;
    public bool IsPreloader = false;

    /// <summary>
    /// Set by kill, despawn and onContinue; it keeps kill and despawn from running twice.
    /// </summary>
    private bool _isDead = false;
    /// <summary>
    /// Checked at the top of Update, so the object is destroyed on the frame after a delayed
    /// callback sets this.
    /// </summary>
    private bool _willDestroy;
    private GameObject _clone;

    private int _maxHealthMasked;
    private int _maxShieldMasked;
    private int _curHealthMasked;
    private int _curShieldMasked;
    private float _curTime;
    private float _regenTime;
    /// <summary>
    /// Fractional remainders of buff regeneration, carried from frame to frame by powerUpRegen.
    /// </summary>
    private float _regenHealth;
    private float _regenShield;

    private GameObject _lifebar;
	private CameraTarget _camTarget;

	private AudioClip _alienDieClip;

    private UnityEngine.Object _coin;
    private UnityEngine.Object _powerup;
	private UnityEngine.Object _disintegrateAnim;

	private UnityEngine.Object _bar;

	private AnimatorBase _animatorRig;

    private static float PRD_C = 0.0557f;//From /wiki/Pseudo_random_distribution
    /// <summary>
    /// Counts consecutive enemy deaths without a power-up. It is static, so all entities share it.
    /// </summary>
    private static int PRD_N = 1;
    private static int PRD_MAXN = 17;

    //Psuedo-random-distribution, reduces when not viewing coin after so many repeats
    bool pseudoRandomPowerup()
    {
        // The chance grows linearly with each miss: 0.0557 on the first roll, 0.1114 on the
        // second, and up to 17 × 0.0557 ≈ 0.947 at PRD_MAXN. A hit, or reaching PRD_MAXN, resets
        // the counter to 1.
        float called_chance = PRD_C * PRD_N;
        bool actual_call = UnityEngine.Random.Range(0f, 1f) <= called_chance;
        if (PRD_N == PRD_MAXN || actual_call)
        { PRD_N = 1; }
        else { PRD_N++; }
        return actual_call;
    }

	public void PreloadAssets()
	{
		_bar = AssetManager.Instance.Load("Sprites/Lifebar/Lifebar");
		_disintegrateAnim = AssetManager.Instance.Load("Particles/disintegrate/Disintegrate");
		_alienDieClip = AssetManager.Instance.Load("Audio/alien_die") as AudioClip;
        _powerup = AssetManager.Instance.Load("PowerUp");
        _coin = AssetManager.Instance.Load("Coins");
		// Before the game starts, each loaded prefab is instantiated once and destroyed after a
		// short delay.
		if (!GameManager.Instance.GameStarted)
		{
			Destroy(Instantiate(_bar), 0.016f);
			Destroy(Instantiate(_disintegrateAnim), 0.016f);
            Destroy(Instantiate(_powerup), 0.016f);
			Destroy(Instantiate(_coin), 0.016f);
			Destroy(Instantiate(AssetManager.Instance.Load("Particles/CoinGet")), 0.016f);
		}
	}
    void Awake()
    {
        _willDestroy = false;
        _isDead = false;
    }

    void Start()
    {
		// The lifebar prefab is loaded here, so this call must come before the instantiation
		// below.
		PreloadAssets();
        _lifebar = Instantiate(_bar) as GameObject;
        _lifebar.transform.SetParent(this.gameObject.transform);
        _lifebar.name = "EntityLife";
        _lifeBarScript = _lifebar.GetComponent<LifebarScript>();
		_lifeBarScript.Init();

		GOMacros.SetScale(_lifebar.transform.Find("Dim").gameObject, 1.5f, 1.3f, 1);
		GOMacros.SetColor(_lifebar.transform.Find("Dim").gameObject, 0, 0, 0, 64);

        // Players get their lifebar closer beneath them than other entities do.
        if (gameObject.tag == "Player")
        { _lifebar.transform.localPosition = new Vector3(0f, -.4f, 0f); }
        else
        { _lifebar.transform.localPosition = new Vector3(0f, -1.25f, 0f); }

        _collisionControl = GetComponent<CollisionControl2D>();
        _charControl = GetComponent<CharControl>();
        _buffList = GetComponent<BuffList>();

        // ResetEntity also looks up the main camera's CameraTarget, which TakeDamage uses for
        // shaking.
        ResetEntity();

		_animatorRig = GetComponent<AnimatorBase>();
    }

    public void ResetEntity()
    {
        // Restarts the despawn countdown from timeOut. A value of -1 or below leaves Update's
        // countdown off.
        _curTime = timeOut;
        _maxHealthMasked = DataMaskManager.Mask(health);
        _maxShieldMasked = DataMaskManager.Mask(shield);
        _curHealthMasked = _maxHealthMasked;
        _curShieldMasked = _maxShieldMasked;
        _regenTime = 1f;
        ResetCameraReference();
    }

    public void ResetCameraReference()
    {
        GameObject camObj = GameObject.FindWithTag("MainCamera");
        _camTarget = camObj.GetComponent<CameraTarget>();
    }

    void OnDestroy()
    {
    }

    void Update()
    {
        if (_willDestroy)
        { Destroy(gameObject); }

        // When the countdown reaches zero it is pinned at -1, which stops further counting and
        // lets despawn run only once.
        if (_curTime > -1f)
        {
            _curTime -= Time.deltaTime;
            if (_curTime <= 0f && !_isDead)
            {
				_curTime = -1f;
				despawn();
            }
        }

		if(!_isDead)
		{
			// An entity whose position overlaps no collider on the Rooms or Default layers is
			// treated as outside the level and takes 10000 damage.
			int rooms_mask = 1 << LayerMask.NameToLayer("Rooms");
			rooms_mask |= 1 << LayerMask.NameToLayer("Default");

			if(Physics2D.OverlapPoint(gameObject.transform.position, rooms_mask) == null)
			{
				//dangerous position, take damage
				TakeDamage(10000, null, gameObject);
			}			
		}

        //power-up checks
        powerUpRegen();

        // Once per full second, shield gains shield_regen if it is below max, capped at max;
        // otherwise health gains health_regen. For example, shield 8 of 10 with shield_regen 5
        // becomes 10, and health starts rising only on the next tick.
        _regenTime += Time.deltaTime;
        if (_regenTime >= 1f)
        {
            _regenTime = 0f;
            if (GetShield() < GetMaxShield())
            { SetShield(Mathf.Min(GetMaxShield(), GetShield() + shield_regen)); }
            else
            { SetHealth(Mathf.Min(GetMaxHealth(), GetHealth() + health_regen)); }
		
			if(_lifeBarScript != null)
				_lifeBarScript.RefreshDisplayText(GetHealth(), GetShield());
        }

        // The shield test also requires shield to differ from its max, because GetPercShield
        // returns 0 when max shield is 0. Without that, an entity with no shield would always show
        // its bar.
        var isHealthNotFull = GetPercHealth() < 1f || (GetPercShield() < 1f && GetShield() != GetMaxShield());
        if (isHealthNotFull && _lifeBarScript && !GOMacros.IsVisible(_lifeBarScript.gameObject))
        { _lifeBarScript.SetVisible(true); }

        // Players always keep a visible lifebar.
        if (gameObject.tag == "Player" && _lifeBarScript && !GOMacros.IsVisible(_lifeBarScript.gameObject))
        { _lifeBarScript.SetVisible(true); }
    }

    public void AddHealth(int i)
    {
        // Unmasks, adds and masks again. Negative amounts subtract, and no clamp is applied.
        _curHealthMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_curHealthMasked) + i);
    }

    public void SetHealth(int i)
    {
        _curHealthMasked = DataMaskManager.Mask(i);
    }

    public int GetHealth()
    {
        return DataMaskManager.Unmask(_curHealthMasked);
    }

    public void AddMaxHealth(int i)
    {
        health += i;
        // Raises both the base field and the stored maximum, leaving current health unchanged.
        _maxHealthMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_maxHealthMasked) + i);
    }

    public int GetMaxHealth()
    {
        return DataMaskManager.Unmask(_maxHealthMasked);
    }

    public float GetPercHealth()
    {
        return Mathf.Max(0f, (float)GetHealth() / (float)GetMaxHealth());
    }

    public void AddShield(int i)
    {
        _curShieldMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_curShieldMasked) + i);
    }

    public void SetShield(int i)
    {
        _curShieldMasked = DataMaskManager.Mask(i);
    }

    public int GetShield()
    {
        return DataMaskManager.Unmask(_curShieldMasked);
    }

    public void AddMaxShield(int i)
    {
        shield += i;
        _maxShieldMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_maxShieldMasked) + i);
    }

    public int GetMaxShield()
    {
        return DataMaskManager.Unmask(_maxShieldMasked);
    }

    public float GetPercShield()
    {
        // Entities without shield report 0 here rather than dividing by zero.
        if (GetMaxShield() == 0)
        { return 0f; }
        return Mathf.Max(0f, (float)GetShield() / (float)GetMaxShield());
    }

    public void TakeDamage(int damage, Bullet bullet, GameObject source)
    {
        // Preloader instances ignore all damage.
        if (IsPreloader)
            return;
        
        // Every IDamageModifier on this object or its children rewrites the amount in turn, each
        // one receiving the previous one's result.
        var modifyList = gameObject.GetComponentsInChildren<IDamageModifier>();
        foreach (var modifier in modifyList)
        {
            damage = modifier.ModifyDamage(damage, bullet);
        }

        // Shield absorbs damage first, and any overflow carries into health. For example, shield 5
        // hit for 12 becomes -7, so health loses 7 and shield is set to 0. Only damage that
        // reaches health sends EntityOnHealthDamage; otherwise EntityOnShieldDamage is sent.
        AddShield(-damage);
        if (GetShield() < 0)
        {
			AddHealth(GetShield());
			SetShield(0);
            gameObject.SendMessage("EntityOnHealthDamage", bullet, SendMessageOptions.DontRequireReceiver);
			// A flash is added only if none is running, so repeated hits do not stack flashes.
			if(gameObject.GetComponent<FlashSprite>() == null)
				gameObject.AddComponent<FlashSprite>().SetDuration(0.16f);
        }
        else
            gameObject.SendMessage("EntityOnShieldDamage", bullet, SendMessageOptions.DontRequireReceiver);

        // Relies on _camTarget having been set by ResetEntity.
        if (gameObject.tag == "Player")
        {
			_camTarget.ShakeCamera(0.3f, 0.3f, 0.3f);
			_camTarget.FlashRed();

			//unity 2d animation
			if(_animatorRig != null)
				_animatorRig.HitFlash(new Color(1, 0.0f, 0, 1f), 3);
        }
        else
        {
            _camTarget.ShakeCamera(0.12f, 0.12f, 0.3f);

			//unity 2d animation
			if(_animatorRig != null)
			{
				_animatorRig.HitFlash(new Color(1, 0.33f, 0, 0.95f), 0.66f);
			}
			else
			{
				//sprite
				if (gameObject.GetComponent<FillSpriteColor>() != null)
				{
					Destroy(gameObject.GetComponent<FillSpriteColor>());
				}
				gameObject.AddComponent<FillSpriteColor>().Init(new Color(1, 0.33f, 0, 0.95f), .66f);
			}
        }

        // The _isDead check lets kill run only once, even if more damage arrives after death.
        if (GetHealth() <= 0 && !_isDead)
        {
            killedByObject(source);
            kill();
        }

		if(_lifeBarScript != null)
			_lifeBarScript.RefreshDisplayText(GetHealth(), GetShield());
    }

    void powerUpRegen()
    {
        if (_buffList != null)
        {
            // Buff totals are treated as per-second rates. At 3 per second with 0.1-second frames,
            // the partial amounts 0.3, 0.6 and 0.9 add nothing because the int cast truncates;
            // then 1.2 adds one point and 0.2 is carried. Both results are capped at the stored
            // maximum.
            float h = _buffList.TotalHealth();
            float s = _buffList.TotalShield();
            h = h * Time.deltaTime + _regenHealth;
            s = s * Time.deltaTime + _regenShield;
            _regenHealth = h - (int)h;
            _regenShield = s - (int)s;
            SetHealth((int)Mathf.Min(GetHealth()+h, GetMaxHealth()));
            SetShield((int)Mathf.Min(GetShield()+s, GetMaxShield()));
        }
    }

    void killedByObject(GameObject killer)
    {
        // Only entities with a CharControl are logged. The killer's name is cut at the first '('
        // so that a suffix such as "(Clone)" is dropped.
        if (_charControl != null)
        {
            string alienKillName = killer.name;
            string[] alienKill = alienKillName.Split('(');

            AnalyticsManager.Instance.LogAlienDeath(gameObject.name, alienKill[0], (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
        }
    }

    void kill()
    {
		if (IsPreloader)
			return;
		
        AudioManager.Instance.PlayOneShot(_alienDieClip, 1.0f);

        bool isEnemy = gameObject.tag == "Enemy";

        if (isEnemy)
        {
			AchievementManager.Instance.AddAchievementCounter (AchievementManager.ACHIEVEMENT_ELIMINATE, 1);
			var disinteg = Instantiate(_disintegrateAnim) as GameObject;
			disinteg.transform.SetParent(gameObject.transform);
			disinteg.transform.localPosition = Vector3.zero;
            Destroy(gameObject.GetComponentInChildren<FlashSprite>());
        }

        // Because of short-circuit evaluation, the pseudo-random roll and its static counter
        // advance only on enemy deaths. An enemy drops either one power-up or CoinSpawnRate()
        // coins, never both.
        if (isEnemy && pseudoRandomPowerup())
        { 
            //spawn powerup
            //no power-ups for the player
            GameObject obj = Instantiate(_powerup) as GameObject;
            obj.transform.SetParent(GameObject.Find("GameStage").transform);
            obj.transform.position = gameObject.transform.position;
            obj.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(UnityEngine.Random.Range(-2.5f, 2.5f), UnityEngine.Random.Range(5f, 15f), 0));
        }
		else if(isEnemy)
        {
			//scaled coin drops to match spawn code and shop upgrade Scan Bot WOW-249
			for (int i = 0; i < GameManager.Instance.CoinSpawnRate(); ++i)
			{
				GameObject obj = Instantiate(_coin) as GameObject;
				obj.GetComponent<PickUpCoin>().Temporary = true;
				obj.transform.SetParent(GameObject.Find("GameStage").transform);
				obj.transform.position = gameObject.transform.position;
				obj.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(20f, 30f), 0));
			}
        }

        // The tag is cleared before players are counted, so a dying player is not counted among
        // the survivors.
        string prevTag = gameObject.tag;
        gameObject.tag = "Untagged";

        _isDead = true;
        _collisionControl.setVelocityX(0);
        _collisionControl.setVelocityY(0);
        _collisionControl.setUseGravity(true);

        // Saved so the continue flow can put the player back at the height where it died, after it
        // has fallen under gravity.
        float prevY = gameObject.transform.position.y;

        var noPlayersLeft = GameObject.FindGameObjectsWithTag("Player").Length == 0 && prevTag == "Player";
        var isBoss = gameObject.GetComponent<BossDeathDrops>() != null;

        // Runs after the delay. The last player opens the continue flow, a boss is only disabled
        // so its object stays in the scene, and any other entity is marked for destruction on the
        // next Update.
        Action callback = () => 
        {
            if(noPlayersLeft)
            {
                var v = transform.gameObject.transform.position;
                v.y = prevY;
                transform.gameObject.transform.position = v;
                checkContinue();
            }
            else if(isBoss)
            {
                enabled = false;
            }
            else if (!_willDestroy)
            {
                _willDestroy = true;
            }
        };

        // Enemies are handled after 0.85 seconds; everything else after 2.5 seconds.
        var delay = prevTag == "Enemy" ? 0.85f : 2.5f;
        LeanTween.delayedCall(delay, callback);


        if (_charControl != null)
        {
            _charControl.OnDeath();
        }

		if(gameObject.GetComponentInChildren<ReticleAnimations>())
			gameObject.GetComponentInChildren<ReticleAnimations>().RemoveSelf();

        // Sent last, after the entity has already been marked dead and untagged.
        gameObject.SendMessage("EntityOnDeath", null, SendMessageOptions.DontRequireReceiver);
    }

    void checkContinue()
    {
        // If a popup is already on screen, the continue flow is running, so no second popup opens.
        if (GameObject.Find("PopupContinue(Clone)") != null)
            return;
		
		// The Tutorial scene skips the popup and continues directly.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial")
		{
			onContinue();
			return;
		}

        // Game time is paused before the popup appears, and the popup receives onContinue and
        // onQuit as its two outcomes.
        GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>().PauseGameTime(true);

        GameObject continueObj = Instantiate(AssetManager.Instance.Load("UI/Popup/PopupContinue"), Vector3.zero, new Quaternion()) as GameObject;
        continueObj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        continueObj.GetComponent<PopupContinueHandler>().SetCallBacks(onContinue, onQuit);
    }

    void onContinue()
    {
        // Survival and boss rush modes use GameOverHandler; every other mode uses
        // PostStoryHandler.
        if(GameManager.Instance.Mode == GameMode.SURVIVAL || GameManager.Instance.Mode == GameMode.BOSSRUSH)
            GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().OnContinue(gameObject);
        else
            GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>().OnContinue(gameObject);

        // After the object is handed to the handler, its Player tag is restored and it is marked
        // dead and for destruction at the next Update.
        gameObject.tag = "Player";

        _isDead = true;
        _collisionControl.setUseGravity(true);

        _willDestroy = true;
    }

    void onQuit()
    {
        if (GameManager.Instance.Mode == GameMode.SURVIVAL || GameManager.Instance.Mode == GameMode.BOSSRUSH)
            GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().OpenPopup(gameObject);
        else
            GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>().OpenPopup(gameObject, false);
    }

    private void respawn()
    {
        Vector3 v = transform.position;
        // Random.Range with ints excludes the upper bound, so x shifts by -10 to 9 and y by -2 to
        // 2. The clone gets a 3-second timeout and no gravity.
        v.x += UnityEngine.Random.Range(-10, 10);
        v.y += UnityEngine.Random.Range(-2, 3);

        GameObject c = (GameObject)Instantiate(_clone, v, this.transform.rotation);

        c.GetComponent<Entity>().timeOut = 3f;
        c.GetComponent<CollisionControl2D>().setUseGravity(false);
    }

    private void despawn()
    {
        // Stops vertical motion and lets gravity drop the entity, then marks it for destruction
        // half a second later.
        _isDead = true;
        _collisionControl.setVelocityY(0);
        _collisionControl.setUseGravity(true);

        Sequence tween = new Sequence();
        Action kill = () => 
        {
            _willDestroy = true;
        };
		tween.RunActions(LeanTween.delayedCall(0.5f, kill));
    }

    public bool IsDead()
    {
        return _isDead;
    }

    public void RemoveLifebar()
    {
        // Both references are cleared afterwards, so a second call returns early and Update's
        // lifebar checks are skipped.
        if (_lifeBarScript == null || _lifebar == null)
            return;
        _lifeBarScript.SetVisible(false);
        Destroy(_lifeBarScript);
        Destroy(_lifebar);
        _lifebar = null;
        _lifeBarScript = null;
    }
}
