/*
 * Runs the three-choice power-up popup. ShowPopUp pauses game time, records the camera zoom and
 * rolls the choices, and a click on a choice applies it to the owner character and closes the
 * popup. Choices are indices 0-29 into two parallel lists filled in rollChoices: _upgradeNames
 * holds the names and _icons the sprite paths. Indices 0-11 rescue an alien, and 12-29 are stat
 * upgrades in pairs of indices that share a name. The _didTake flag, cleared on each open, lets
 * only one click take effect.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;

public class PowerUpScreenHandler : MonoBehaviour
{
    private GamePauseHandler _pauseHandler;
    private GameObject _selectScreen;
    /// <summary>
    /// The character that receives the chosen power. ShowPopUp sets it, and selectPower and
    /// ClosePopUp read it, so those two need a prior ShowPopUp.
    /// </summary>
    private GameObject _owner;
    /// <summary>
    /// When set, closing the popup calls GameManager.OnSceneEnd after the shrink tween.
    /// </summary>
    private bool _isEnding;
    /// <summary>
    /// Display names indexed by choice number. selectPower also uses the name as a buff's generic
    /// name, so both indices of an upgrade pair feed the same buff.
    /// </summary>
    private List<string> _upgradeNames;
    /// <summary>
    /// Sprite resource paths in the same index order as _upgradeNames.
    /// </summary>
    private List<string> _icons;
    /// <summary>
    /// Orthographic camera size captured when the popup opens and restored by ClosePopUp.
    /// </summary>
    private float _prevZoom;
    /// <summary>
    /// Set by the first accepted selection, so later clicks on any choice are ignored until the
    /// next ShowPopUp.
    /// </summary>
    private bool _didTake;

    void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        // Both lookups find objects by name, so CanvasUI and CanvasTransition must exist and be
        // active when Start runs.
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        _selectScreen = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
        _upgradeNames = new List<string>();
        _icons = new List<string>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void updateList()
    {
    }

    void initPowers()
    {
        // Shows only the power-up panel of the shared popup root and hides the other panels, then
        // fills the choices.
        _selectScreen.transform.Find("PowerUpPopup").gameObject.SetActive(true);
        _selectScreen.transform.Find("PausePopup").gameObject.SetActive(false);
        _selectScreen.transform.Find("GameOverPopup").gameObject.SetActive(false);
        _selectScreen.transform.Find("PostStoryPopup").gameObject.SetActive(false);
        _selectScreen.transform.Find("PreAchievements").gameObject.SetActive(false);
        rollChoices();
    }

    void rollChoices()
    {
        GameObject TakeScreen = _selectScreen.transform.Find("PowerUpPopup").gameObject;
        EventTrigger et1 = TakeScreen.transform.Find("Selection1").gameObject.GetComponent<EventTrigger>();
        EventTrigger et2 = TakeScreen.transform.Find("Selection2").gameObject.GetComponent<EventTrigger>();
        EventTrigger et3 = TakeScreen.transform.Find("Selection3").gameObject.GetComponent<EventTrigger>();
        // Clears the listeners left by the previous roll, so a click fires only for the current
        // choice.
        et1.triggers.Clear();
        et2.triggers.Clear();
        et3.triggers.Clear();


        // Indices 0-11 hold one rescue entry per alien: the rescue prefix joined to the localized
        // alien name. Their icons are added below in the same order.
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien1_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien2_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien3_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien4_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien5_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien6_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien7_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien8_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien9_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien10_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien11_name"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_rescue") + LocalizableText.getLocalTextAt("alien12_name"));

        _icons.Add("Sprites/Powerups/powerup_eddy");
        _icons.Add("Sprites/Powerups/powerup_rifle");
        _icons.Add("Sprites/Powerups/powerup_missile");
        _icons.Add("Sprites/Powerups/powerup_tank");
        _icons.Add("Sprites/Powerups/powerup_sniper");
        _icons.Add("Sprites/Powerups/powerup_energy");
        _icons.Add("Sprites/Powerups/powerup_bomber");
        _icons.Add("Sprites/Powerups/powerup_buzz");
        _icons.Add("Sprites/Powerups/powerup_geist");
        _icons.Add("Sprites/Powerups/powerup_razor");
        _icons.Add("Sprites/Powerups/powerup_fire");
        _icons.Add("Sprites/Powerups/powerup_tron");

        // Indices 12-29 add each upgrade twice, so every upgrade fills two of the 30 equally
        // likely roll slots. selectPower maps each pair to one stat.
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_health"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_health"));
        _icons.Add("Sprites/Powerups/asset_up_health");
        _icons.Add("Sprites/Powerups/asset_up_health");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_shield"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_shield"));
        _icons.Add("Sprites/Powerups/asset_up_shield");
        _icons.Add("Sprites/Powerups/asset_up_shield");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_damage"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_damage"));
        _icons.Add("Sprites/Powerups/asset_up_damage");
        _icons.Add("Sprites/Powerups/asset_up_damage");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_coins"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_coins"));
        _icons.Add("Sprites/Powerups/asset_magnet");
        _icons.Add("Sprites/Powerups/asset_magnet");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_jump"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_jump"));
        _icons.Add("Sprites/Powerups/asset_up_jump");
        _icons.Add("Sprites/Powerups/asset_up_jump");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_range"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_range"));
        _icons.Add("Sprites/Powerups/asset_up_range");
        _icons.Add("Sprites/Powerups/asset_up_range");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_aspeed"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_aspeed"));
        _icons.Add("Sprites/Powerups/asset_cooldown");
        _icons.Add("Sprites/Powerups/asset_cooldown");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_projectiles"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_projectiles"));
        _icons.Add("Sprites/Powerups/asset_up_bullet");
        _icons.Add("Sprites/Powerups/asset_up_bullet");

        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_bspeed"));
        _upgradeNames.Add(LocalizableText.getLocalTextAt("power_bspeed"));
        _icons.Add("Sprites/Powerups/asset_up_speed");
        _icons.Add("Sprites/Powerups/asset_up_speed");

        // Choice 1
        int randBase1 = UnityEngine.Random.Range(0, 30);
        // Rerolls until the index is an upgrade (above 11) or an alien that SaveManager reports as
        // available, and also appears in neither GameManager index list. Upgrades skip the
        // availability test but are still checked against both lists.
        while ((!(SaveManager.CharacterAvailable(randBase1) || randBase1 > 11) ||
            GameManager.Instance.AlienIndices().Contains(randBase1)) || GameManager.Instance.LockedAlienIndices().Contains(randBase1))
        {
            randBase1 = UnityEngine.Random.Range(0, 30);
        }

        // Choice 2
        int randBase2 = UnityEngine.Random.Range(0, 30);
        // Also rejects any index whose name matches choice 1, which rules out an upgrade's paired
        // twin. If choice 1 is 14 (shield), both 14 and 15 are rejected here.
        while ((_upgradeNames[randBase1] == _upgradeNames[randBase2] ||
            !(SaveManager.CharacterAvailable(randBase2) || randBase2 > 11) || GameManager.Instance.AlienIndices().Contains(randBase2)) ||
            GameManager.Instance.LockedAlienIndices().Contains(randBase2))
        {
            randBase2 = UnityEngine.Random.Range(0, 30);
        }

        // Choice 3
        int randBase3 = UnityEngine.Random.Range(0, 30);
        // Uses the same rules and excludes the names of both earlier choices, so the three options
        // shown all differ.
        while ((_upgradeNames[randBase1] == _upgradeNames[randBase3] || _upgradeNames[randBase2] == _upgradeNames[randBase3] ||
            !(SaveManager.CharacterAvailable(randBase3) || randBase3 > 11) || GameManager.Instance.AlienIndices().Contains(randBase3)) ||
            GameManager.Instance.LockedAlienIndices().Contains(randBase3))
        {
            randBase3 = UnityEngine.Random.Range(0, 30);
        }

        // In the Tutorial scene the choices are fixed at indices 1, 3 and 2, replacing the rolls
        // above, which still run first.
        if(SceneManager.GetActiveScene().name == "Tutorial")
        {
            randBase1 = 1;
            randBase2 = 3;
            randBase3 = 2;
        }
        


        displayOptions(randBase1, TakeScreen.transform.Find("Selection1").Find("Image").gameObject.GetComponent<Image>(),
            TakeScreen.transform.Find("Selection1").Find("Text").gameObject.GetComponent<Text>());
        displayOptions(randBase2, TakeScreen.transform.Find("Selection2").Find("Image").gameObject.GetComponent<Image>(),
            TakeScreen.transform.Find("Selection2").Find("Text").gameObject.GetComponent<Text>());
        displayOptions(randBase3, TakeScreen.transform.Find("Selection3").Find("Image").gameObject.GetComponent<Image>(),
            TakeScreen.transform.Find("Selection3").Find("Text").gameObject.GetComponent<Text>());

        var e1 = new EventTrigger.Entry();
        e1.eventID = EventTriggerType.PointerClick;
        // Each listener captures its local index after the tutorial override. The _didTake check
        // keeps a second click on any choice from applying a power or starting another close
        // tween.
        e1.callback.AddListener((eventData) => { if (_didTake) return; selectPower(randBase1); ClosePopUp(); });
        et1.triggers.Add(e1);

        var e2 = new EventTrigger.Entry();
        e2.eventID = EventTriggerType.PointerClick;
        e2.callback.AddListener((eventData) => { if (_didTake) return; selectPower(randBase2); ClosePopUp(); });
        et2.triggers.Add(e2);

        var e3 = new EventTrigger.Entry();
        e3.eventID = EventTriggerType.PointerClick;
        e3.callback.AddListener((eventData) => { if (_didTake) return; selectPower(randBase3); ClosePopUp(); });
        et3.triggers.Add(e3);
    }

    /// <summary>
    /// Fills one choice slot. An alien index shows that alien's sprite from _icons at 0.68 scale,
    /// with the name from SaveManager character data. An upgrade index shows the container sprite
    /// at full scale, with the upgrade's icon as a child Image named Icon. Indices above 29 leave
    /// the slot as it was.
    /// </summary>
    void displayOptions(int i, Image img, Text text)
    {
        if (i <= 11)
        {
            SaveManager.CharacterData alien = SaveManager.Instance.CharData[i];
            text.text = LocalizableText.getLocalTextAt("power_rescue") + alien.name;
            img.sprite = AssetManager.Instance.LoadSprite(_icons[i]);
            img.SetNativeSize();
            img.gameObject.transform.localScale = new Vector3(0.68f, 0.68f, 1f);

            // The slot objects are reused between rolls, so an Icon child left by an earlier
            // upgrade in this slot is removed.
            if (img.gameObject.transform.Find("Icon"))
            {
                Destroy(img.gameObject.transform.Find("Icon").gameObject);
            }
        }
        else if(i <= 29)
        {
            text.text = _upgradeNames[i];
            img.sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_powerup_container");
            img.SetNativeSize();
            img.transform.localScale = new Vector3(1f, 1f, 1f);

            if (img.gameObject.transform.Find("Icon"))
            {
                Destroy(img.gameObject.transform.Find("Icon").gameObject);
            }

            // Builds the upgrade icon centred in the container at its sprite's native size.
            GameObject upgrade = new GameObject();
            upgrade.name = "Icon";
            upgrade.transform.SetParent(img.gameObject.transform);
            upgrade.transform.localScale = new Vector3(1f, 1f, 1f);
            upgrade.transform.localPosition = Vector3.zero;
            upgrade.AddComponent<Image>().sprite = AssetManager.Instance.LoadSprite(_icons[i]);
            upgrade.GetComponent<Image>().SetNativeSize();
        }
    }

    /// <summary>
    /// Opens the popup for newOwner, and endScene makes closing it end the scene. The zoom is read
    /// before anything changes so ClosePopUp can restore it, and _didTake is cleared first so the
    /// new choices accept one click.
    /// </summary>
    public void ShowPopUp(GameObject newOwner, bool endScene=false)
    {
        _didTake = false;
        _prevZoom =GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize;
        initPowers();
        _owner = newOwner;
        _isEnding = endScene;
        _pauseHandler.PauseGameTime(true);
        _selectScreen.SetActive(true);
        // Starts the panel at zero scale and grows it to full size over 0.33 seconds.
        GOMacros.SetScale(_selectScreen.transform.Find("PowerUpPopup").gameObject, 0f, 0f, 0f);
        LeanTween.scale(_selectScreen.transform.Find("PowerUpPopup").gameObject, new Vector3(1f, 1f, 1f), 0.33f);
        _owner.GetComponent<CharControl>().ReleaseInput();

        if(_isEnding)
        {
            // For a scene-ending popup, hides the text under LoadingFade in the transition canvas.
            GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies choice i to _owner at most once per popup. An alien index spawns that alien as a
    /// clone of the owner. An upgrade index raises one stat on the owner's components and records a
    /// level count on a BuffBase that is found or created by generic name.
    /// </summary>
    void selectPower(int i)
    {
        // Repeats the click listeners' guard, so a direct call also applies only once.
        if (_didTake)
        {
            return;
        }

        _didTake = true;

        if (i <= 11)
        {
            // The new alien goes under GameStage at the owner's position with player and button
            // input off and clone number 0, then it is passed to the owner's CloneAdd and reset.
            GameObject newChar = GameManager.Instance.CreateAlien(i);
            GOMacros.SetVisible(newChar, true);
            newChar.SetActive(true);
            newChar.transform.SetParent(GameObject.Find("GameStage").transform);
            newChar.transform.position = _owner.transform.position;
            newChar.GetComponent<CharControl>().ReceivePlayerInput = false;
            newChar.GetComponent<CharControl>().ReceiveButtonInput = false;
            newChar.GetComponent<CharControl>().CloneNumber = 0;
            _owner.GetComponent<CharControl>().CloneAdd(newChar);
            newChar.GetComponent<Entity>().ResetEntity();
            AnalyticsManager.Instance.LogPowerup("Rescue " + newChar.name, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
            AnalyticsManager.Instance.LogPowerupAlien(_upgradeNames[i], (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
        }
        else if(i >= 12)
        {
            AnalyticsManager.Instance.LogPowerup(_upgradeNames[i], (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
            List<GameObject> battlers = new List<GameObject>();
            battlers.Add(_owner);
            battlers.AddRange(_owner.GetComponent<CharControl>().CloneList);
            // Reuses an existing buff with the same generic name, so repeated picks of one upgrade
            // raise a single level counter.
            BuffBase findBuff = _owner.GetComponent<BuffList>().GetBuffWithGenericName(_upgradeNames[i]);

            if (findBuff == null)
            {
                // When no such buff exists, a new one is applied to the owner with the upgrade's
                // name, and the branch below then raises its GenericBonus.
                findBuff = new BuffBase();
                findBuff.Apply(_owner, _owner, -1);
                findBuff.GenericName = _upgradeNames[i];
            }

            // Index pairs map to stats: 12-13 max health +3, 14-15 max shield +3, 16-17 damage +2,
            // 18-19 coin magnet, 20-21 jumps +1, 22-23 range +1, 24-25 cooldown -0.08, 26-27 burst
            // +1, 28-29 bullet speed +1. Each branch adds one to GenericBonus and sets the display
            // text to the level label plus that count.
            if (i <= 13)
            {
                _owner.GetComponent<Entity>().AddMaxHealth(3);
                _owner.GetComponent<Entity>().ResetEntity();
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 15)
            {
                _owner.GetComponent<Entity>().AddMaxShield(3);
                _owner.GetComponent<Entity>().ResetEntity();
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if(i <= 17)
            {
                // These stat changes touch only the owner's own components, not the clones in its
                // CloneList.
                _owner.GetComponent<ShootBase>().Damage += 2;
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 19)
            {
                // The first coin pick adds a CoinMagnet with its default radius, and later picks
                // widen it by 3.
                if (_owner.GetComponent<CoinMagnet>())
                {
                    _owner.GetComponent<CoinMagnet>().Radius += 3;
                }
                else
                {
                    _owner.AddComponent<CoinMagnet>();
                }

                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 21)
            {
                _owner.GetComponent<CharControl>().MaxJumps += 1;
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 23)
            {
                _owner.GetComponent<ShootBase>().TargetRange += 1;
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 25)
            {
                // Each pick takes 0.08 off the cooldown, so three picks lower it by 0.24 in total.
                _owner.GetComponent<ShootBase>().Cooldown -= 0.08f;
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 27)
            {
                _owner.GetComponent<ShootBase>().Burst += 1;
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
            else if (i <= 29)
            {
                _owner.GetComponent<ShootBase>().BulletSpeed += 1;
                findBuff.GenericBonus += 1;
                findBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + findBuff.GenericBonus;
                findBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
            }
        }
    }

    /// <summary>
    /// Shrinks the panel over 0.15 seconds. Only when that tween completes does it resume game
    /// time, hide the popup root and, for a scene-ending popup, call GameManager.OnSceneEnd. The
    /// zoom restore and the particle effect start at once, while the panel is still shrinking.
    /// </summary>
    public void ClosePopUp()
    {
        LeanTween.scale(_selectScreen.transform.Find("PowerUpPopup").gameObject, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() =>
        {
            _pauseHandler.PauseGameTime(false);
            _selectScreen.SetActive(false);
            if(_isEnding)
            {
                GameManager.Instance.OnSceneEnd();
            }
        });

        // Returns the camera to the size recorded in ShowPopUp, passing the owner.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().ZoomCamera(_prevZoom, 1, _owner);

        // The spawned RescueParticle object gets ParticleAutoDestroy and is not kept in any field
        // here.
        GameObject p = Instantiate(Resources.Load("RescueParticle"), _owner.transform.position, new Quaternion()) as GameObject;
        ParticleSystem ps = p.GetComponent<ParticleSystem>();
        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Obstacles";
        p.AddComponent<ParticleAutoDestroy>();
    }

    /// <summary>
    /// Opens the popup for whatever object the main camera's CameraTarget is following, without
    /// ending the scene.
    /// </summary>
    public void CheatPopup()
    {
        ShowPopUp(GameObject.Find("Main Camera").GetComponent<CameraTarget>().targetObject);
    }
}
