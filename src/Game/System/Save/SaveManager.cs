/*
 * Holds the game's persistent progress and settings (coins, scores, unlock flags, upgrade levels,
 * counters and options), reading and writing each value through DataMaskManager under a fixed or
 * derived string key. It also builds an in-memory catalogue of twelve playable characters with
 * seven upgrades each, and a character's name supplies the key prefix for its per-unit values.
 * Callers reach one shared object through Instance, which constructs it and runs init on first
 * access. init fills CharData, then the masked demo whitelists, then the per-character key lists
 * copied from CharData. Only AddCoins and BuyAlienUnlock call PlayerPrefs.Save; every other setter
 * writes without calling it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Plain C# class rather than a MonoBehaviour, so it has no scene lifetime. The working object
/// lives in the static _instance until SelfDestruct clears it.
/// </summary>
public class SaveManager
{
    /// <summary>
    /// Value type, so List.Add stores a copy and CharData[i] returns a copy, and a field cannot be
    /// assigned through the list indexer. The components and upgrades lists are references, so
    /// every copy shares them, and a change to their contents shows through all copies.
    /// </summary>
    public struct CharacterData
    {
        /// <summary>
        /// Equals the entry's position in CharData, 0 to 11 as built. getEnglishName looks
        /// characters up by list position, not by this field, so the two must stay in step.
        /// </summary>
        public int index;
        /// <summary>
        /// Localized text fetched once in initCharacterData. It stays in the language that was
        /// active then until a new instance is built, and getEnglishName maps it back to English to
        /// form storage keys.
        /// </summary>
        public string name;
        public string animator_key;
        public string sprite_key;
        /// <summary>
        /// Copied into UPGRADE_LEVEL in CharData order by initUpgradeData; ResetUpgrades writes
        /// through that list.
        /// </summary>
        public string upgrade_key;
        /// <summary>
        /// Copied into KILLS in CharData order by initUpgradeData.
        /// </summary>
        public string kills_key;
        public string description;
        public string textures_folder;
        /// <summary>
        /// Holds one class-name string for the characters at positions 0 to 5 and is empty for
        /// positions 6 to 11.
        /// </summary>
        public List<string> components;
        /// <summary>
        /// Seven entries per character, indexed 0 to 6 in list order. The upgradeIndex argument of
        /// GetUpgradeForUnit and related methods only goes into a storage key and is never checked
        /// against this list.
        /// </summary>
        public List<UpgradeData> upgrades;
        /// <summary>
        /// Ranges from 0 to 6500 across the catalogue. GetAlienPrice and BuyAlienUnlock compute
        /// their cost from the ALIENSBOUGHT count instead of reading this field.
        /// </summary>
        public int price;
    }
    /// <summary>
    /// initCharacterData declares these as locals without new. C# accepts that only because all six
    /// fields are assigned before the value is passed to Add, so any field added here must be set
    /// in every one of those blocks or the file stops compiling.
    /// </summary>
    public struct UpgradeData
    {
        public int index;
        public string name;
        public string description;
        /// <summary>
        /// True on the first three or four entries of each character and false on the rest; every
        /// entry set to false costs 250.
        /// </summary>
        public bool unique;
        public int price;
        public string icon;
    }

    /// <summary>
    /// Static whitelists holding masked values. They stay null until initAvailabilityData runs
    /// through Instance, so CharacterAvailable and SectorAvailable throw NullReferenceException if
    /// called before any Instance access.
    /// </summary>
    public static List<int> WebDemoCharacters;
    public static List<int> WebDemoSectors;
    public static bool WebDemoMode = false;

    /// <summary>
    /// Masks i the same way initAvailabilityData masked the stored entries and looks for an exact
    /// match. The answer therefore relies on DataMaskManager.Mask giving the same result for the
    /// same input both times. Raw character indices 0 to 5 are listed.
    /// </summary>
    public static bool CharacterAvailable(int i)
    {
        return WebDemoCharacters.Contains(DataMaskManager.Mask(i));
    }

    /// <summary>
    /// Same check against the sector whitelist, which was built from raw values 1 to 5, so sector 0
    /// and anything above 5 are not available.
    /// </summary>
    public static bool SectorAvailable(int i)
    {
        return WebDemoSectors.Contains(DataMaskManager.Mask(i));
    }

    #region attributes
    /// <summary>
    /// Set lazily by Instance and cleared by SelfDestruct; all per-instance state, including
    /// CharData and the key lists, hangs off this object.
    /// </summary>
    private static SaveManager _instance;

    /// <summary>
    /// Storage key names passed to DataMaskManager. Renaming one makes existing saves return the
    /// getter's default for that value, because the old key is no longer read.
    /// </summary>
    private string COINS = "PREF_COINS";
    private string LAST_SCORE = "LAST_SCORE";
    private string LAST_LVL = "LAST_LVL";
    private string HIGH_SCORE_ENDLESS = "HIGH_SCORE_ENDLESS";
    private string HIGH_LVL_ENDLESS = "HIGH_LVL_ENDLESS";
    private string HIGH_SCORE_BOSS = "HIGH_SCORE_BOSS";
    private string HIGH_LVL_BOSS = "HIGH_LVL_BOSS";
    private string GAMEPAD = "GAMEPAD";
    private string AUDIO = "AUDIO";

    /// <summary>
    /// Purchase counter read by GetAlienPrice, raised by BuyAlienUnlock and written back to 1 by
    /// ResetUpgradeForUnit. An unset value reads as 1.
    /// </summary>
    private string ALIENSBOUGHT = "ALIENS_BOUGHT";
    /// <summary>
    /// Holds a tick count as a decimal string, or is absent until GetInstallTime first runs.
    /// </summary>
    private string INSTALL_TIME = "INSTALL_TIME";
    private string RATING_PENDING = "RATING_PENDING";
    private string RATING_PLAYS = "RATING_PLAYS";

    /// <summary>
    /// Parallel to CharData, so entry i is CharData[i].upgrade_key. It is filled by initUpgradeData
    /// and null before that runs.
    /// </summary>
    private List<string> UPGRADE_LEVEL;
    /// <summary>
    /// Parallel list of kills_key values, built in the same loop as UPGRADE_LEVEL.
    /// </summary>
    private List<string> KILLS;

    /// <summary>
    /// Purchase flags stored as 1 or 0; an unset flag reads as locked.
    /// </summary>
    private string ENDLESS_UNLOCKED = "ENDLESS_UNLOCKED";
    private string BOSS_RUSH_UNLOCKED = "BOSS_RUSH_UNLOCKED";
    private string FULL_STORY_PURCHASED = "FULL_STORY_PURCHASED";

    /// <summary>
    /// Rebuilt by every new instance. Its positions are the unit indices that every per-unit
    /// accessor takes.
    /// </summary>
    public List<CharacterData> CharData;
    #endregion
    #region logic
    /// <summary>
    /// Does not call init. Building an object directly instead of through Instance leaves CharData
    /// and both key lists null, and every per-unit accessor then throws.
    /// </summary>
    public SaveManager()
    {
        Trace.Log("NEW SAVE MANAGER");
    }

    /// <summary>
    /// Singleton.
    /// </summary>
    public static SaveManager Instance
    {
        get
        {
            // _instance is assigned before init runs, so an Instance read that happens during init
            // gets this same partly built object instead of creating another.
            if (_instance == null)
            {
                _instance = new SaveManager();
                _instance.init();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Drops the shared reference so the next Instance read builds and initializes a fresh object,
    /// which reloads localized names and resets the static whitelists. Stored values are untouched,
    /// and references already held elsewhere keep using the old object.
    /// </summary>
    public void SelfDestruct()
    {
        _instance = null;
    }
    #endregion

    #region init
    /// <summary>
    /// Order matters: initUpgradeData reads CharData, so initCharacterData must run first.
    /// initAvailabilityData depends on neither.
    /// </summary>
    public void init()
    {
        initCharacterData();
        initAvailabilityData();
        initUpgradeData();
    }

    void initAvailabilityData()
    {
        // The static lists are replaced on every init, so each new instance resets them to these
        // raw indices before masking.
        WebDemoCharacters = new List<int>() { 0, 1, 2, 3, 4, 5 };
        WebDemoSectors = new List<int>() { 1, 2, 3, 4, 5 };

        for (int i = 0; i < WebDemoCharacters.Count; ++i)
        {
            // Each element is overwritten in place with its masked form, so the list never holds
            // raw indices once init returns, and lookups must mask their argument too.
            WebDemoCharacters[i] = DataMaskManager.Mask(WebDemoCharacters[i]);
        }

        for (int i = 0; i < WebDemoSectors.Count; ++i)
        {
            WebDemoSectors[i] = DataMaskManager.Mask(WebDemoSectors[i]);
        }
    }

    /// <summary>
    /// Rebuilds the catalogue from scratch: twelve characters in index order 0 to 11, each with
    /// exactly seven upgrades indexed 0 to 6. Text keys follow the one-based numbering, so
    /// character index 2's upgrade index 1 uses alien3_upgrade2_name. Each string is fetched now,
    /// in the active language.
    /// </summary>
    void initCharacterData()
    {
        // A fresh list replaces any earlier one, so calling init twice on one object does not
        // duplicate characters.
        CharData = new List<CharacterData>();

        // Index 0, price 0. Its three entries flagged unique cost 750 each, followed by four at
        // 250.
        CharacterData alien1 = new CharacterData();
        alien1.index = 0;
        alien1.name = LocalizableText.getLocalTextAt("alien1_name");
        alien1.animator_key = "Sprites/Aliens/Eddie/Eddie";
        alien1.sprite_key = "Sprites/Aliens/Eddie/Idle/eddy_idle0001";
        alien1.upgrade_key = "EDDIE_LEVEL";
        alien1.kills_key = "EDDIE_KILLS";
        alien1.textures_folder = "Sprites/Aliens/Eddie";
        alien1.description = LocalizableText.getLocalTextAt("alien1_desc");
        alien1.components = new List<string>() { "EddieShoot" };
        alien1.upgrades = new List<UpgradeData>();
        alien1.price = 0;
        // Struct local without new; all six fields are assigned below before Add copies the value
        // into the list.
        UpgradeData alien1upgrade1;
        alien1upgrade1.index = 0;
        alien1upgrade1.name = LocalizableText.getLocalTextAt("alien1_upgrade1_name");
        alien1upgrade1.description = LocalizableText.getLocalTextAt("alien1_upgrade1_desc");
        alien1upgrade1.unique = true;
        alien1upgrade1.price = 750;
        alien1upgrade1.icon = "Sprites/Powerups/asset_interceptor";
        alien1.upgrades.Add(alien1upgrade1);
        UpgradeData alien1upgrade2;
        alien1upgrade2.index = 1;
        alien1upgrade2.name = LocalizableText.getLocalTextAt("alien1_upgrade2_name");
        alien1upgrade2.description = LocalizableText.getLocalTextAt("alien1_upgrade2_desc");
        alien1upgrade2.unique = true;
        alien1upgrade2.price = 750;
        alien1upgrade2.icon = "Sprites/Powerups/asset_up_bullet";
        alien1.upgrades.Add(alien1upgrade2);
        UpgradeData alien1upgrade3;
        alien1upgrade3.index = 2;
        alien1upgrade3.name = LocalizableText.getLocalTextAt("alien1_upgrade3_name");
        alien1upgrade3.description = LocalizableText.getLocalTextAt("alien1_upgrade3_desc");
        alien1upgrade3.unique = true;
        alien1upgrade3.price = 750;
        alien1upgrade3.icon = "Sprites/Powerups/asset_up_bullet";
        alien1.upgrades.Add(alien1upgrade3);
        UpgradeData alien1upgrade4;
        alien1upgrade4.index = 3;
        alien1upgrade4.name = LocalizableText.getLocalTextAt("alien1_upgrade4_name");
        alien1upgrade4.description = LocalizableText.getLocalTextAt("alien1_upgrade4_desc");
        alien1upgrade4.unique = false;
        alien1upgrade4.price = 250;
        alien1upgrade4.icon = "Sprites/Powerups/asset_up_damage";
        alien1.upgrades.Add(alien1upgrade4);
        UpgradeData alien1upgrade5;
        alien1upgrade5.index = 4;
        alien1upgrade5.name = LocalizableText.getLocalTextAt("alien1_upgrade5_name");
        alien1upgrade5.description = LocalizableText.getLocalTextAt("alien1_upgrade5_desc");
        alien1upgrade5.unique = false;
        alien1upgrade5.price = 250;
        alien1upgrade5.icon = "Sprites/Powerups/asset_up_shield";
        alien1.upgrades.Add(alien1upgrade5);
        UpgradeData alien1upgrade6;
        alien1upgrade6.index = 5;
        alien1upgrade6.name = LocalizableText.getLocalTextAt("alien1_upgrade6_name");
        alien1upgrade6.description = LocalizableText.getLocalTextAt("alien1_upgrade6_desc");
        alien1upgrade6.unique = false;
        alien1upgrade6.price = 250;
        alien1upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien1.upgrades.Add(alien1upgrade6);
        UpgradeData alien1upgrade7;
        alien1upgrade7.index = 6;
        alien1upgrade7.name = LocalizableText.getLocalTextAt("alien1_upgrade7_name");
        alien1upgrade7.description = LocalizableText.getLocalTextAt("alien1_upgrade7_desc");
        alien1upgrade7.unique = false;
        alien1upgrade7.price = 250;
        alien1upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien1.upgrades.Add(alien1upgrade7);
        CharData.Add(alien1);

        // Index 1, price 1500. Its unique entries cost 500, 1000 and 750.
        CharacterData alien2 = new CharacterData();
        alien2.index = 1;
        alien2.name = LocalizableText.getLocalTextAt("alien2_name");
        alien2.animator_key = "Sprites/Aliens/Rifle/Rifle";
        alien2.sprite_key = "Sprites/Aliens/Rifle/Idle/rifle_alien_idle0001";
        alien2.upgrade_key = "RIFLE_LEVEL";
        alien2.kills_key = "RIFLE_KILLS";
        alien2.textures_folder = "Sprites/Aliens/Rifle";
        alien2.description = LocalizableText.getLocalTextAt("alien2_desc");
        alien2.components = new List<string>() { "AssaultRifleShoot" };
        alien2.upgrades = new List<UpgradeData>();
        alien2.price = 1500;
        UpgradeData alien2upgrade1;
        alien2upgrade1.index = 0;
        alien2upgrade1.name = LocalizableText.getLocalTextAt("alien2_upgrade1_name");
        alien2upgrade1.description = LocalizableText.getLocalTextAt("alien2_upgrade1_desc");
        alien2upgrade1.unique = true;
        alien2upgrade1.price = 500;
        alien2upgrade1.icon = "Sprites/Powerups/asset_pierce";
        alien2.upgrades.Add(alien2upgrade1);
        UpgradeData alien2upgrade2;
        alien2upgrade2.index = 1;
        alien2upgrade2.name = LocalizableText.getLocalTextAt("alien2_upgrade2_name");
        alien2upgrade2.description = LocalizableText.getLocalTextAt("alien2_upgrade2_desc");
        alien2upgrade2.unique = true;
        alien2upgrade2.price = 1000;
        alien2upgrade2.icon = "Sprites/Powerups/asset_multishot";
        alien2.upgrades.Add(alien2upgrade2);
        UpgradeData alien2upgrade3;
        alien2upgrade3.index = 2;
        alien2upgrade3.name = LocalizableText.getLocalTextAt("alien2_upgrade3_name");
        alien2upgrade3.description = LocalizableText.getLocalTextAt("alien2_upgrade3_desc");
        alien2upgrade3.unique = true;
        alien2upgrade3.price = 750;
        alien2upgrade3.icon = "Sprites/Powerups/asset_multishot";
        alien2.upgrades.Add(alien2upgrade3);
        UpgradeData alien2upgrade4;
        alien2upgrade4.index = 3;
        alien2upgrade4.name = LocalizableText.getLocalTextAt("alien2_upgrade4_name");
        alien2upgrade4.description = LocalizableText.getLocalTextAt("alien2_upgrade4_desc");
        alien2upgrade4.unique = false;
        alien2upgrade4.price = 250;
        alien2upgrade4.icon = "Sprites/Powerups/asset_up_damage";
        alien2.upgrades.Add(alien2upgrade4);
        UpgradeData alien2upgrade5;
        alien2upgrade5.index = 4;
        alien2upgrade5.name = LocalizableText.getLocalTextAt("alien2_upgrade5_name");
        alien2upgrade5.description = LocalizableText.getLocalTextAt("alien2_upgrade5_desc");
        alien2upgrade5.unique = false;
        alien2upgrade5.price = 250;
        alien2upgrade5.icon = "Sprites/Powerups/asset_cooldown";
        alien2.upgrades.Add(alien2upgrade5);
        UpgradeData alien2upgrade6;
        alien2upgrade6.index = 5;
        alien2upgrade6.name = LocalizableText.getLocalTextAt("alien2_upgrade6_name");
        alien2upgrade6.description = LocalizableText.getLocalTextAt("alien2_upgrade6_desc");
        alien2upgrade6.unique = false;
        alien2upgrade6.price = 250;
        alien2upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien2.upgrades.Add(alien2upgrade6);
        UpgradeData alien2upgrade7;
        alien2upgrade7.index = 6;
        alien2upgrade7.name = LocalizableText.getLocalTextAt("alien2_upgrade7_name");
        alien2upgrade7.description = LocalizableText.getLocalTextAt("alien2_upgrade7_desc");
        alien2upgrade7.unique = false;
        alien2upgrade7.price = 250;
        alien2upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien2.upgrades.Add(alien2upgrade7);
        CharData.Add(alien2);

        // Index 2, price 2000. It has four unique entries at 750, 750, 1250 and 750, then three at
        // 250.
        CharacterData alien3 = new CharacterData();
        alien3.index = 2;
        alien3.name = LocalizableText.getLocalTextAt("alien3_name");
        alien3.animator_key = "Sprites/Aliens/Missile/Missile";
        alien3.sprite_key = "Sprites/Aliens/Missile/Idle/missle_alien_idle0001";
        alien3.upgrade_key = "MISSILE_LEVEL";
        alien3.kills_key = "MISSILE_KILLS";
        alien3.textures_folder = "Sprites/Aliens/Missile";
        alien3.description = LocalizableText.getLocalTextAt("alien3_desc");
        alien3.components = new List<string>() { "MissilesShoot" };
        alien3.upgrades = new List<UpgradeData>();
        alien3.price = 2000;
        UpgradeData alien3upgrade1;
        alien3upgrade1.index = 0;
        alien3upgrade1.name = LocalizableText.getLocalTextAt("alien3_upgrade1_name");
        alien3upgrade1.description = LocalizableText.getLocalTextAt("alien3_upgrade1_desc");
        alien3upgrade1.unique = true;
        alien3upgrade1.price = 750;
        alien3upgrade1.icon = "Sprites/Powerups/asset_up_bullet";
        alien3.upgrades.Add(alien3upgrade1);
        UpgradeData alien3upgrade2;
        alien3upgrade2.index = 1;
        alien3upgrade2.name = LocalizableText.getLocalTextAt("alien3_upgrade2_name");
        alien3upgrade2.description = LocalizableText.getLocalTextAt("alien3_upgrade2_desc");
        alien3upgrade2.unique = true;
        alien3upgrade2.price = 750;
        alien3upgrade2.icon = "Sprites/Powerups/asset_up_bullet";
        alien3.upgrades.Add(alien3upgrade2);
        UpgradeData alien3upgrade3;
        alien3upgrade3.index = 2;
        alien3upgrade3.name = LocalizableText.getLocalTextAt("alien3_upgrade3_name");
        alien3upgrade3.description = LocalizableText.getLocalTextAt("alien3_upgrade3_desc");
        alien3upgrade3.unique = true;
        alien3upgrade3.price = 1250;
        alien3upgrade3.icon = "Sprites/Powerups/asset_multishot";
        alien3.upgrades.Add(alien3upgrade3);
        UpgradeData alien3upgrade4;
        alien3upgrade4.index = 3;
        alien3upgrade4.name = LocalizableText.getLocalTextAt("alien3_upgrade4_name");
        alien3upgrade4.description = LocalizableText.getLocalTextAt("alien3_upgrade4_desc");
        alien3upgrade4.unique = true;
        alien3upgrade4.price = 750;
        alien3upgrade4.icon = "Sprites/Powerups/asset_cooldown";
        alien3.upgrades.Add(alien3upgrade4);
        UpgradeData alien3upgrade5;
        alien3upgrade5.index = 4;
        alien3upgrade5.name = LocalizableText.getLocalTextAt("alien3_upgrade5_name");
        alien3upgrade5.description = LocalizableText.getLocalTextAt("alien3_upgrade5_desc");
        alien3upgrade5.unique = false;
        alien3upgrade5.price = 250;
        alien3upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien3.upgrades.Add(alien3upgrade5);
        UpgradeData alien3upgrade6;
        alien3upgrade6.index = 5;
        alien3upgrade6.name = LocalizableText.getLocalTextAt("alien3_upgrade6_name");
        alien3upgrade6.description = LocalizableText.getLocalTextAt("alien3_upgrade6_desc");
        alien3upgrade6.unique = false;
        alien3upgrade6.price = 250;
        alien3upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien3.upgrades.Add(alien3upgrade6);
        UpgradeData alien3upgrade7;
        alien3upgrade7.index = 6;
        alien3upgrade7.name = LocalizableText.getLocalTextAt("alien3_upgrade7_name");
        alien3upgrade7.description = LocalizableText.getLocalTextAt("alien3_upgrade7_desc");
        alien3upgrade7.unique = false;
        alien3upgrade7.price = 250;
        alien3upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien3.upgrades.Add(alien3upgrade7);
        CharData.Add(alien3);

        // Index 3, price 3000. It has four unique entries at 500, 1000, 1250 and 750.
        CharacterData alien4 = new CharacterData();
        alien4.index = 3;
        alien4.name = LocalizableText.getLocalTextAt("alien4_name");
        alien4.animator_key = "Sprites/Aliens/Tank/Tank";
        alien4.sprite_key = "Sprites/Aliens/Tank/Idle/tank_alien_idle0001";
        alien4.upgrade_key = "TANK_LEVEL";
        alien4.kills_key = "TANK_KILLS";
        alien4.textures_folder = "Sprites/Aliens/Tank";
        alien4.description = LocalizableText.getLocalTextAt("alien4_desc");
        alien4.components = new List<string>() { "ShotgunShoot" };
        alien4.upgrades = new List<UpgradeData>();
        alien4.price = 3000;
        UpgradeData alien4upgrade1;
        alien4upgrade1.index = 0;
        alien4upgrade1.name = LocalizableText.getLocalTextAt("alien4_upgrade1_name");
        alien4upgrade1.description = LocalizableText.getLocalTextAt("alien4_upgrade1_desc");
        alien4upgrade1.unique = true;
        alien4upgrade1.price = 500;
        alien4upgrade1.icon = "Sprites/Powerups/asset_pierce";
        alien4.upgrades.Add(alien4upgrade1);
        UpgradeData alien4upgrade2;
        alien4upgrade2.index = 1;
        alien4upgrade2.name = LocalizableText.getLocalTextAt("alien4_upgrade2_name");
        alien4upgrade2.description = LocalizableText.getLocalTextAt("alien4_upgrade2_desc");
        alien4upgrade2.unique = true;
        alien4upgrade2.price = 1000;
        alien4upgrade2.icon = "Sprites/Powerups/asset_interceptor";
        alien4.upgrades.Add(alien4upgrade2);
        UpgradeData alien4upgrade3;
        alien4upgrade3.index = 2;
        alien4upgrade3.name = LocalizableText.getLocalTextAt("alien4_upgrade3_name");
        alien4upgrade3.description = LocalizableText.getLocalTextAt("alien4_upgrade3_desc");
        alien4upgrade3.unique = true;
        alien4upgrade3.price = 1250;
        alien4upgrade3.icon = "Sprites/Powerups/asset_explosion";
        alien4.upgrades.Add(alien4upgrade3);
        UpgradeData alien4upgrade4;
        alien4upgrade4.index = 3;
        alien4upgrade4.name = LocalizableText.getLocalTextAt("alien4_upgrade4_name");
        alien4upgrade4.description = LocalizableText.getLocalTextAt("alien4_upgrade4_desc");
        alien4upgrade4.unique = true;
        alien4upgrade4.price = 750;
        alien4upgrade4.icon = "Sprites/Powerups/asset_shield_recharge";
        alien4.upgrades.Add(alien4upgrade4);
        UpgradeData alien4upgrade5;
        alien4upgrade5.index = 4;
        alien4upgrade5.name = LocalizableText.getLocalTextAt("alien4_upgrade5_name");
        alien4upgrade5.description = LocalizableText.getLocalTextAt("alien4_upgrade5_desc");
        alien4upgrade5.unique = false;
        alien4upgrade5.price = 250;
        alien4upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien4.upgrades.Add(alien4upgrade5);
        UpgradeData alien4upgrade6;
        alien4upgrade6.index = 5;
        alien4upgrade6.name = LocalizableText.getLocalTextAt("alien4_upgrade6_name");
        alien4upgrade6.description = LocalizableText.getLocalTextAt("alien4_upgrade6_desc");
        alien4upgrade6.unique = false;
        alien4upgrade6.price = 250;
        alien4upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien4.upgrades.Add(alien4upgrade6);
        UpgradeData alien4upgrade7;
        alien4upgrade7.index = 6;
        alien4upgrade7.name = LocalizableText.getLocalTextAt("alien4_upgrade7_name");
        alien4upgrade7.description = LocalizableText.getLocalTextAt("alien4_upgrade7_desc");
        alien4upgrade7.unique = false;
        alien4upgrade7.price = 250;
        alien4upgrade7.icon = "Sprites/Powerups/asset_up_shield";
        alien4.upgrades.Add(alien4upgrade7);
        CharData.Add(alien4);

        // Index 4, price 3500. It has four unique entries at 750, 750, 1250 and 750.
        CharacterData alien5 = new CharacterData();
        alien5.index = 4;
        alien5.name = LocalizableText.getLocalTextAt("alien5_name");
        alien5.animator_key = "Sprites/Aliens/Sniper/Sniper";
        alien5.sprite_key = "Sprites/Aliens/Sniper/Idle/sniper_alien_idle0001";
        alien5.upgrade_key = "SNIPER_LEVEL";
        alien5.kills_key = "SNIPER_KILLS";
        alien5.textures_folder = "Sprites/Aliens/Sniper";
        alien5.description = LocalizableText.getLocalTextAt("alien5_desc");
        alien5.components = new List<string>() { "SniperShoot" };
        alien5.upgrades = new List<UpgradeData>();
        alien5.price = 3500;
        UpgradeData alien5upgrade1;
        alien5upgrade1.index = 0;
        alien5upgrade1.name = LocalizableText.getLocalTextAt("alien5_upgrade1_name");
        alien5upgrade1.description = LocalizableText.getLocalTextAt("alien5_upgrade1_desc");
        alien5upgrade1.unique = true;
        alien5upgrade1.price = 750;
        alien5upgrade1.icon = "Sprites/Powerups/asset_rapid";
        alien5.upgrades.Add(alien5upgrade1);
        UpgradeData alien5upgrade2;
        alien5upgrade2.index = 1;
        alien5upgrade2.name = LocalizableText.getLocalTextAt("alien5_upgrade2_name");
        alien5upgrade2.description = LocalizableText.getLocalTextAt("alien5_upgrade2_desc");
        alien5upgrade2.unique = true;
        alien5upgrade2.price = 750;
        alien5upgrade2.icon = "Sprites/Powerups/asset_up_bullet";
        alien5.upgrades.Add(alien5upgrade2);
        UpgradeData alien5upgrade3;
        alien5upgrade3.index = 2;
        alien5upgrade3.name = LocalizableText.getLocalTextAt("alien5_upgrade3_name");
        alien5upgrade3.description = LocalizableText.getLocalTextAt("alien5_upgrade3_desc");
        alien5upgrade3.unique = true;
        alien5upgrade3.price = 1250;
        alien5upgrade3.icon = "Sprites/Powerups/asset_multishot";
        alien5.upgrades.Add(alien5upgrade3);
        UpgradeData alien5upgrade4;
        alien5upgrade4.index = 3;
        alien5upgrade4.name = LocalizableText.getLocalTextAt("alien5_upgrade4_name");
        alien5upgrade4.description = LocalizableText.getLocalTextAt("alien5_upgrade4_desc");
        alien5upgrade4.unique = true;
        alien5upgrade4.price = 750;
        alien5upgrade4.icon = "Sprites/Powerups/asset_cooldown";
        alien5.upgrades.Add(alien5upgrade4);
        UpgradeData alien5upgrade5;
        alien5upgrade5.index = 4;
        alien5upgrade5.name = LocalizableText.getLocalTextAt("alien5_upgrade5_name");
        alien5upgrade5.description = LocalizableText.getLocalTextAt("alien5_upgrade5_desc");
        alien5upgrade5.unique = false;
        alien5upgrade5.price = 250;
        alien5upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien5.upgrades.Add(alien5upgrade5);
        UpgradeData alien5upgrade6;
        alien5upgrade6.index = 5;
        alien5upgrade6.name = LocalizableText.getLocalTextAt("alien5_upgrade6_name");
        alien5upgrade6.description = LocalizableText.getLocalTextAt("alien5_upgrade6_desc");
        alien5upgrade6.unique = false;
        alien5upgrade6.price = 250;
        alien5upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien5.upgrades.Add(alien5upgrade6);
        UpgradeData alien5upgrade7;
        alien5upgrade7.index = 6;
        alien5upgrade7.name = LocalizableText.getLocalTextAt("alien5_upgrade7_name");
        alien5upgrade7.description = LocalizableText.getLocalTextAt("alien5_upgrade7_desc");
        alien5upgrade7.unique = false;
        alien5upgrade7.price = 250;
        alien5upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien5.upgrades.Add(alien5upgrade7);
        CharData.Add(alien5);

        // Index 5, price 4000, and the last character given a components entry. Its unique entries
        // cost 1000, 500 and 750.
        CharacterData alien6 = new CharacterData();
        alien6.index = 5;
        alien6.name = LocalizableText.getLocalTextAt("alien6_name");
        alien6.animator_key = "Sprites/Aliens/Energy/Energy";
        alien6.sprite_key = "Sprites/Aliens/Energy/Idle/energy_alien_idle0001";
        alien6.upgrade_key = "ENERGY_LEVEL";
        alien6.kills_key = "ENERGY_KILLS";
        alien6.textures_folder = "Sprites/Aliens/Energy";
        alien6.description = LocalizableText.getLocalTextAt("alien6_desc");
        alien6.components = new List<string>() { "EnergyGunShoot" };
        alien6.upgrades = new List<UpgradeData>();
        alien6.price = 4000;
        UpgradeData alien6upgrade1;
        alien6upgrade1.index = 0;
        alien6upgrade1.name = LocalizableText.getLocalTextAt("alien6_upgrade1_name");
        alien6upgrade1.description = LocalizableText.getLocalTextAt("alien6_upgrade1_desc");
        alien6upgrade1.unique = true;
        alien6upgrade1.price = 1000;
        alien6upgrade1.icon = "Sprites/Powerups/asset_explosion";
        alien6.upgrades.Add(alien6upgrade1);
        UpgradeData alien6upgrade2;
        alien6upgrade2.index = 1;
        alien6upgrade2.name = LocalizableText.getLocalTextAt("alien6_upgrade2_name");
        alien6upgrade2.description = LocalizableText.getLocalTextAt("alien6_upgrade2_desc");
        alien6upgrade2.unique = true;
        alien6upgrade2.price = 500;
        alien6upgrade2.icon = "Sprites/Powerups/asset_shield_recharge";
        alien6.upgrades.Add(alien6upgrade2);
        UpgradeData alien6upgrade3;
        alien6upgrade3.index = 2;
        alien6upgrade3.name = LocalizableText.getLocalTextAt("alien6_upgrade3_name");
        alien6upgrade3.description = LocalizableText.getLocalTextAt("alien6_upgrade3_desc");
        alien6upgrade3.unique = true;
        alien6upgrade3.price = 750;
        alien6upgrade3.icon = "Sprites/Powerups/asset_up_damage";
        alien6.upgrades.Add(alien6upgrade3);
        UpgradeData alien6upgrade4;
        alien6upgrade4.index = 3;
        alien6upgrade4.name = LocalizableText.getLocalTextAt("alien6_upgrade4_name");
        alien6upgrade4.description = LocalizableText.getLocalTextAt("alien6_upgrade4_desc");
        alien6upgrade4.unique = false;
        alien6upgrade4.price = 250;
        alien6upgrade4.icon = "Sprites/Powerups/asset_up_shield";
        alien6.upgrades.Add(alien6upgrade4);
        UpgradeData alien6upgrade5;
        alien6upgrade5.index = 4;
        alien6upgrade5.name = LocalizableText.getLocalTextAt("alien6_upgrade5_name");
        alien6upgrade5.description = LocalizableText.getLocalTextAt("alien6_upgrade5_desc");
        alien6upgrade5.unique = false;
        alien6upgrade5.price = 250;
        alien6upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien6.upgrades.Add(alien6upgrade5);
        UpgradeData alien6upgrade6;
        alien6upgrade6.index = 5;
        alien6upgrade6.name = LocalizableText.getLocalTextAt("alien6_upgrade6_name");
        alien6upgrade6.description = LocalizableText.getLocalTextAt("alien6_upgrade6_desc");
        alien6upgrade6.unique = false;
        alien6upgrade6.price = 250;
        alien6upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien6.upgrades.Add(alien6upgrade6);
        UpgradeData alien6upgrade7;
        alien6upgrade7.index = 6;
        alien6upgrade7.name = LocalizableText.getLocalTextAt("alien6_upgrade7_name");
        alien6upgrade7.description = LocalizableText.getLocalTextAt("alien6_upgrade7_desc");
        alien6upgrade7.unique = false;
        alien6upgrade7.price = 250;
        alien6upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien6.upgrades.Add(alien6upgrade7);
        CharData.Add(alien6);

        // Index 6, price 4500. From here on components is empty and sprite_key ends at Idle with
        // no frame name. Its unique entries cost 1250, 500 and 500.
        CharacterData alien7 = new CharacterData();
        alien7.index = 6;
        alien7.name = LocalizableText.getLocalTextAt("alien7_name");
        alien7.animator_key = "Sprites/Aliens/Bomb/Bomb";
        alien7.sprite_key = "Sprites/Aliens/Bomb/Idle";
        alien7.upgrade_key = "BOMB_LEVEL";
        alien7.kills_key = "BOMB_KILLS";
        alien7.textures_folder = "Sprites/Aliens/Bomb";
        alien7.description = LocalizableText.getLocalTextAt("alien7_desc");
        alien7.components = new List<string>() { };
        alien7.upgrades = new List<UpgradeData>();
        alien7.price = 4500;
        UpgradeData alien7upgrade1;
        alien7upgrade1.index = 0;
        alien7upgrade1.name = LocalizableText.getLocalTextAt("alien7_upgrade1_name");
        alien7upgrade1.description = LocalizableText.getLocalTextAt("alien7_upgrade1_desc");
        alien7upgrade1.unique = true;
        alien7upgrade1.price = 1250;
        alien7upgrade1.icon = "Sprites/Powerups/asset_explosion";
        alien7.upgrades.Add(alien7upgrade1);
        UpgradeData alien7upgrade2;
        alien7upgrade2.index = 1;
        alien7upgrade2.name = LocalizableText.getLocalTextAt("alien7_upgrade2_name");
        alien7upgrade2.description = LocalizableText.getLocalTextAt("alien7_upgrade2_desc");
        alien7upgrade2.unique = true;
        alien7upgrade2.price = 500;
        alien7upgrade2.icon = "Sprites/Powerups/asset_up_bullet";
        alien7.upgrades.Add(alien7upgrade2);
        UpgradeData alien7upgrade3;
        alien7upgrade3.index = 2;
        alien7upgrade3.name = LocalizableText.getLocalTextAt("alien7_upgrade3_name");
        alien7upgrade3.description = LocalizableText.getLocalTextAt("alien7_upgrade3_desc");
        alien7upgrade3.unique = true;
        alien7upgrade3.price = 500;
        alien7upgrade3.icon = "Sprites/Powerups/asset_up_bullet";
        alien7.upgrades.Add(alien7upgrade3);
        UpgradeData alien7upgrade4;
        alien7upgrade4.index = 3;
        alien7upgrade4.name = LocalizableText.getLocalTextAt("alien7_upgrade4_name");
        alien7upgrade4.description = LocalizableText.getLocalTextAt("alien7_upgrade4_desc");
        alien7upgrade4.unique = false;
        alien7upgrade4.price = 250;
        alien7upgrade4.icon = "Sprites/Powerups/asset_up_damage";
        alien7.upgrades.Add(alien7upgrade4);
        UpgradeData alien7upgrade5;
        alien7upgrade5.index = 4;
        alien7upgrade5.name = LocalizableText.getLocalTextAt("alien7_upgrade5_name");
        alien7upgrade5.description = LocalizableText.getLocalTextAt("alien7_upgrade5_desc");
        alien7upgrade5.unique = false;
        alien7upgrade5.price = 250;
        alien7upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien7.upgrades.Add(alien7upgrade5);
        UpgradeData alien7upgrade6;
        alien7upgrade6.index = 5;
        alien7upgrade6.name = LocalizableText.getLocalTextAt("alien7_upgrade6_name");
        alien7upgrade6.description = LocalizableText.getLocalTextAt("alien7_upgrade6_desc");
        alien7upgrade6.unique = false;
        alien7upgrade6.price = 250;
        alien7upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien7.upgrades.Add(alien7upgrade6);
        UpgradeData alien7upgrade7;
        alien7upgrade7.index = 6;
        alien7upgrade7.name = LocalizableText.getLocalTextAt("alien7_upgrade7_name");
        alien7upgrade7.description = LocalizableText.getLocalTextAt("alien7_upgrade7_desc");
        alien7upgrade7.unique = false;
        alien7upgrade7.price = 250;
        alien7upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien7.upgrades.Add(alien7upgrade7);
        CharData.Add(alien7);

        // Index 7, price 5000. Its unique entries cost 1000, 750 and 500.
        CharacterData alien8 = new CharacterData();
        alien8.index = 7;
        alien8.name = LocalizableText.getLocalTextAt("alien8_name");
        alien8.animator_key = "Sprites/Aliens/Buzz/Buzz";
        alien8.sprite_key = "Sprites/Aliens/Buzz/Idle";
        alien8.upgrade_key = "BUZZ_LEVEL";
        alien8.kills_key = "BUZZ_KILLS";
        alien8.textures_folder = "Sprites/Aliens/Buzz";
        alien8.description = LocalizableText.getLocalTextAt("alien8_desc");
        alien8.components = new List<string>() { };
        alien8.upgrades = new List<UpgradeData>();
        alien8.price = 5000;
        UpgradeData alien8upgrade1;
        alien8upgrade1.index = 0;
        alien8upgrade1.name = LocalizableText.getLocalTextAt("alien8_upgrade1_name");
        alien8upgrade1.description = LocalizableText.getLocalTextAt("alien8_upgrade1_desc");
        alien8upgrade1.unique = true;
        alien8upgrade1.price = 1000;
        alien8upgrade1.icon = "Sprites/Powerups/asset_up_bullet";
        alien8.upgrades.Add(alien8upgrade1);
        UpgradeData alien8upgrade2;
        alien8upgrade2.index = 1;
        alien8upgrade2.name = LocalizableText.getLocalTextAt("alien8_upgrade2_name");
        alien8upgrade2.description = LocalizableText.getLocalTextAt("alien8_upgrade2_desc");
        alien8upgrade2.unique = true;
        alien8upgrade2.price = 750;
        alien8upgrade2.icon = "Sprites/Powerups/asset_explosion";
        alien8.upgrades.Add(alien8upgrade2);
        UpgradeData alien8upgrade3;
        alien8upgrade3.index = 2;
        alien8upgrade3.name = LocalizableText.getLocalTextAt("alien8_upgrade3_name");
        alien8upgrade3.description = LocalizableText.getLocalTextAt("alien8_upgrade3_desc");
        alien8upgrade3.unique = true;
        alien8upgrade3.price = 500;
        alien8upgrade3.icon = "Sprites/Powerups/asset_up_shield";
        alien8.upgrades.Add(alien8upgrade3);
        UpgradeData alien8upgrade4;
        alien8upgrade4.index = 3;
        alien8upgrade4.name = LocalizableText.getLocalTextAt("alien8_upgrade4_name");
        alien8upgrade4.description = LocalizableText.getLocalTextAt("alien8_upgrade4_desc");
        alien8upgrade4.unique = false;
        alien8upgrade4.price = 250;
        alien8upgrade4.icon = "Sprites/Powerups/asset_multishot";
        alien8.upgrades.Add(alien8upgrade4);
        UpgradeData alien8upgrade5;
        alien8upgrade5.index = 4;
        alien8upgrade5.name = LocalizableText.getLocalTextAt("alien8_upgrade5_name");
        alien8upgrade5.description = LocalizableText.getLocalTextAt("alien8_upgrade5_desc");
        alien8upgrade5.unique = false;
        alien8upgrade5.price = 250;
        alien8upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien8.upgrades.Add(alien8upgrade5);
        UpgradeData alien8upgrade6;
        alien8upgrade6.index = 5;
        alien8upgrade6.name = LocalizableText.getLocalTextAt("alien8_upgrade6_name");
        alien8upgrade6.description = LocalizableText.getLocalTextAt("alien8_upgrade6_desc");
        alien8upgrade6.unique = false;
        alien8upgrade6.price = 250;
        alien8upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien8.upgrades.Add(alien8upgrade6);
        UpgradeData alien8upgrade7;
        alien8upgrade7.index = 6;
        alien8upgrade7.name = LocalizableText.getLocalTextAt("alien8_upgrade7_name");
        alien8upgrade7.description = LocalizableText.getLocalTextAt("alien8_upgrade7_desc");
        alien8upgrade7.unique = false;
        alien8upgrade7.price = 250;
        alien8upgrade7.icon = "Sprites/Powerups/asset_up_shield";
        alien8.upgrades.Add(alien8upgrade7);
        CharData.Add(alien8);

        // Index 8, also priced 5000, so catalogue prices never decrease but are not strictly
        // increasing. It has four unique entries at 750, 1000, 750 and 1000.
        CharacterData alien9 = new CharacterData();
        alien9.index = 8;
        alien9.name = LocalizableText.getLocalTextAt("alien9_name");
        alien9.animator_key = "Sprites/Aliens/Geist/Geist";
        alien9.sprite_key = "Sprites/Aliens/Geist/Idle";
        alien9.upgrade_key = "GEIST_LEVEL";
        alien9.kills_key = "GEIST_KILLS";
        alien9.textures_folder = "Sprites/Aliens/Geist";
        alien9.description = LocalizableText.getLocalTextAt("alien9_desc");
        alien9.components = new List<string>() { };
        alien9.upgrades = new List<UpgradeData>();
        alien9.price = 5000;
        UpgradeData alien9upgrade1;
        alien9upgrade1.index = 0;
        alien9upgrade1.name = LocalizableText.getLocalTextAt("alien9_upgrade1_name");
        alien9upgrade1.description = LocalizableText.getLocalTextAt("alien9_upgrade1_desc");
        alien9upgrade1.unique = true;
        alien9upgrade1.price = 750;
        alien9upgrade1.icon = "Sprites/Powerups/asset_up_bullet";
        alien9.upgrades.Add(alien9upgrade1);
        UpgradeData alien9upgrade2;
        alien9upgrade2.index = 1;
        alien9upgrade2.name = LocalizableText.getLocalTextAt("alien9_upgrade2_name");
        alien9upgrade2.description = LocalizableText.getLocalTextAt("alien9_upgrade2_desc");
        alien9upgrade2.unique = true;
        alien9upgrade2.price = 1000;
        alien9upgrade2.icon = "Sprites/Powerups/asset_interceptor";
        alien9.upgrades.Add(alien9upgrade2);
        UpgradeData alien9upgrade3;
        alien9upgrade3.index = 2;
        alien9upgrade3.name = LocalizableText.getLocalTextAt("alien9_upgrade3_name");
        alien9upgrade3.description = LocalizableText.getLocalTextAt("alien9_upgrade3_desc");
        alien9upgrade3.unique = true;
        alien9upgrade3.price = 750;
        alien9upgrade3.icon = "Sprites/Powerups/asset_pierce";
        alien9.upgrades.Add(alien9upgrade3);
        UpgradeData alien9upgrade4;
        alien9upgrade4.index = 3;
        alien9upgrade4.name = LocalizableText.getLocalTextAt("alien9_upgrade4_name");
        alien9upgrade4.description = LocalizableText.getLocalTextAt("alien9_upgrade4_desc");
        alien9upgrade4.unique = true;
        alien9upgrade4.price = 1000;
        alien9upgrade4.icon = "Sprites/Powerups/asset_up_damage";
        alien9.upgrades.Add(alien9upgrade4);
        UpgradeData alien9upgrade5;
        alien9upgrade5.index = 4;
        alien9upgrade5.name = LocalizableText.getLocalTextAt("alien9_upgrade5_name");
        alien9upgrade5.description = LocalizableText.getLocalTextAt("alien9_upgrade5_desc");
        alien9upgrade5.unique = false;
        alien9upgrade5.price = 250;
        alien9upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien9.upgrades.Add(alien9upgrade5);
        UpgradeData alien9upgrade6;
        alien9upgrade6.index = 5;
        alien9upgrade6.name = LocalizableText.getLocalTextAt("alien9_upgrade6_name");
        alien9upgrade6.description = LocalizableText.getLocalTextAt("alien9_upgrade6_desc");
        alien9upgrade6.unique = false;
        alien9upgrade6.price = 250;
        alien9upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien9.upgrades.Add(alien9upgrade6);
        UpgradeData alien9upgrade7;
        alien9upgrade7.index = 6;
        alien9upgrade7.name = LocalizableText.getLocalTextAt("alien9_upgrade7_name");
        alien9upgrade7.description = LocalizableText.getLocalTextAt("alien9_upgrade7_desc");
        alien9upgrade7.unique = false;
        alien9upgrade7.price = 250;
        alien9upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien9.upgrades.Add(alien9upgrade7);
        CharData.Add(alien9);

        // Index 9, price 5500. Its unique entries cost 750, 500 and 1000.
        CharacterData alien10 = new CharacterData();
        alien10.index = 9;
        alien10.name = LocalizableText.getLocalTextAt("alien10_name");
        alien10.animator_key = "Sprites/Aliens/Razor/Razor";
        alien10.sprite_key = "Sprites/Aliens/Razor/Idle";
        alien10.upgrade_key = "RAZOR_LEVEL";
        alien10.kills_key = "RAZOR_KILLS";
        alien10.textures_folder = "Sprites/Aliens/Razor";
        alien10.description = LocalizableText.getLocalTextAt("alien10_desc");
        alien10.components = new List<string>() { };
        alien10.upgrades = new List<UpgradeData>();
        alien10.price = 5500;
        UpgradeData alien10upgrade1;
        alien10upgrade1.index = 0;
        alien10upgrade1.name = LocalizableText.getLocalTextAt("alien10_upgrade1_name");
        alien10upgrade1.description = LocalizableText.getLocalTextAt("alien10_upgrade1_desc");
        alien10upgrade1.unique = true;
        alien10upgrade1.price = 750;
        alien10upgrade1.icon = "Sprites/Powerups/asset_up_jump";
        alien10.upgrades.Add(alien10upgrade1);
        UpgradeData alien10upgrade2;
        alien10upgrade2.index = 1;
        alien10upgrade2.name = LocalizableText.getLocalTextAt("alien10_upgrade2_name");
        alien10upgrade2.description = LocalizableText.getLocalTextAt("alien10_upgrade2_desc");
        alien10upgrade2.unique = true;
        alien10upgrade2.price = 500;
        alien10upgrade2.icon = "Sprites/Powerups/asset_up_range";
        alien10.upgrades.Add(alien10upgrade2);
        UpgradeData alien10upgrade3;
        alien10upgrade3.index = 2;
        alien10upgrade3.name = LocalizableText.getLocalTextAt("alien10_upgrade3_name");
        alien10upgrade3.description = LocalizableText.getLocalTextAt("alien10_upgrade3_desc");
        alien10upgrade3.unique = true;
        alien10upgrade3.price = 1000;
        alien10upgrade3.icon = "Sprites/Powerups/asset_up_bullet";
        alien10.upgrades.Add(alien10upgrade3);
        UpgradeData alien10upgrade4;
        alien10upgrade4.index = 3;
        alien10upgrade4.name = LocalizableText.getLocalTextAt("alien10_upgrade4_name");
        alien10upgrade4.description = LocalizableText.getLocalTextAt("alien10_upgrade4_desc");
        alien10upgrade4.unique = false;
        alien10upgrade4.price = 250;
        alien10upgrade4.icon = "Sprites/Powerups/asset_cooldown";
        alien10.upgrades.Add(alien10upgrade4);
        UpgradeData alien10upgrade5;
        alien10upgrade5.index = 4;
        alien10upgrade5.name = LocalizableText.getLocalTextAt("alien10_upgrade5_name");
        alien10upgrade5.description = LocalizableText.getLocalTextAt("alien10_upgrade5_desc");
        alien10upgrade5.unique = false;
        alien10upgrade5.price = 250;
        alien10upgrade5.icon = "Sprites/Powerups/asset_up_damage";
        alien10.upgrades.Add(alien10upgrade5);
        UpgradeData alien10upgrade6;
        alien10upgrade6.index = 5;
        alien10upgrade6.name = LocalizableText.getLocalTextAt("alien10_upgrade6_name");
        alien10upgrade6.description = LocalizableText.getLocalTextAt("alien10_upgrade6_desc");
        alien10upgrade6.unique = false;
        alien10upgrade6.price = 250;
        alien10upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien10.upgrades.Add(alien10upgrade6);
        UpgradeData alien10upgrade7;
        alien10upgrade7.index = 6;
        alien10upgrade7.name = LocalizableText.getLocalTextAt("alien10_upgrade7_name");
        alien10upgrade7.description = LocalizableText.getLocalTextAt("alien10_upgrade7_desc");
        alien10upgrade7.unique = false;
        alien10upgrade7.price = 250;
        alien10upgrade7.icon = "Sprites/Powerups/asset_up_shield";
        alien10.upgrades.Add(alien10upgrade7);
        CharData.Add(alien10);

        // Index 10, price 6000. Its unique entries cost 500, 750 and 1000.
        CharacterData alien11 = new CharacterData();
        alien11.index = 10;
        alien11.name = LocalizableText.getLocalTextAt("alien11_name");
        alien11.animator_key = "Sprites/Aliens/Fire/Fire";
        alien11.sprite_key = "Sprites/Aliens/Fire/Idle";
        alien11.upgrade_key = "FIRE_LEVEL";
        alien11.kills_key = "FIRE_KILLS";
        alien11.textures_folder = "Sprites/Aliens/FIRE";
        alien11.description = LocalizableText.getLocalTextAt("alien11_desc");
        alien11.components = new List<string>() { };
        alien11.upgrades = new List<UpgradeData>();
        alien11.price = 6000;
        UpgradeData alien11upgrade1;
        alien11upgrade1.index = 0;
        alien11upgrade1.name = LocalizableText.getLocalTextAt("alien11_upgrade1_name");
        alien11upgrade1.description = LocalizableText.getLocalTextAt("alien11_upgrade1_desc");
        alien11upgrade1.unique = true;
        alien11upgrade1.price = 500;
        alien11upgrade1.icon = "Sprites/Powerups/asset_pierce";
        alien11.upgrades.Add(alien11upgrade1);
        UpgradeData alien11upgrade2;
        alien11upgrade2.index = 1;
        alien11upgrade2.name = LocalizableText.getLocalTextAt("alien11_upgrade2_name");
        alien11upgrade2.description = LocalizableText.getLocalTextAt("alien11_upgrade2_desc");
        alien11upgrade2.unique = true;
        alien11upgrade2.price = 750;
        alien11upgrade2.icon = "Sprites/Powerups/asset_up_bullet";
        alien11.upgrades.Add(alien11upgrade2);
        UpgradeData alien11upgrade3;
        alien11upgrade3.index = 2;
        alien11upgrade3.name = LocalizableText.getLocalTextAt("alien11_upgrade3_name");
        alien11upgrade3.description = LocalizableText.getLocalTextAt("alien11_upgrade3_desc");
        alien11upgrade3.unique = true;
        alien11upgrade3.price = 1000;
        alien11upgrade3.icon = "Sprites/Powerups/asset_explosion";
        alien11.upgrades.Add(alien11upgrade3);
        UpgradeData alien11upgrade4;
        alien11upgrade4.index = 3;
        alien11upgrade4.name = LocalizableText.getLocalTextAt("alien11_upgrade4_name");
        alien11upgrade4.description = LocalizableText.getLocalTextAt("alien11_upgrade4_desc");
        alien11upgrade4.unique = false;
        alien11upgrade4.price = 250;
        alien11upgrade4.icon = "Sprites/Powerups/asset_up_damage";
        alien11.upgrades.Add(alien11upgrade4);
        UpgradeData alien11upgrade5;
        alien11upgrade5.index = 4;
        alien11upgrade5.name = LocalizableText.getLocalTextAt("alien11_upgrade5_name");
        alien11upgrade5.description = LocalizableText.getLocalTextAt("alien11_upgrade5_desc");
        alien11upgrade5.unique = false;
        alien11upgrade5.price = 250;
        alien11upgrade5.icon = "Sprites/Powerups/asset_cooldown";
        alien11.upgrades.Add(alien11upgrade5);
        UpgradeData alien11upgrade6;
        alien11upgrade6.index = 5;
        alien11upgrade6.name = LocalizableText.getLocalTextAt("alien11_upgrade6_name");
        alien11upgrade6.description = LocalizableText.getLocalTextAt("alien11_upgrade6_desc");
        alien11upgrade6.unique = false;
        alien11upgrade6.price = 250;
        alien11upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien11.upgrades.Add(alien11upgrade6);
        UpgradeData alien11upgrade7;
        alien11upgrade7.index = 6;
        alien11upgrade7.name = LocalizableText.getLocalTextAt("alien11_upgrade7_name");
        alien11upgrade7.description = LocalizableText.getLocalTextAt("alien11_upgrade7_desc");
        alien11upgrade7.unique = false;
        alien11upgrade7.price = 250;
        alien11upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien11.upgrades.Add(alien11upgrade7);
        CharData.Add(alien11);

        // Index 11, the last entry and the highest price at 6500. Its unique entries cost 500, 750
        // and 1000.
        CharacterData alien12 = new CharacterData();
        alien12.index = 11;
        alien12.name = LocalizableText.getLocalTextAt("alien12_name");
        alien12.animator_key = "Sprites/Aliens/Tron/Tron";
        alien12.sprite_key = "Sprites/Aliens/Tron/Idle";
        alien12.upgrade_key = "TRON_LEVEL";
        alien12.kills_key = "TRON_KILLS";
        alien12.textures_folder = "Sprites/Aliens/Tron";
        alien12.description = LocalizableText.getLocalTextAt("alien12_desc");
        alien12.components = new List<string>() { };
        alien12.upgrades = new List<UpgradeData>();
        alien12.price = 6500;
        UpgradeData alien12upgrade1;
        alien12upgrade1.index = 0;
        alien12upgrade1.name = LocalizableText.getLocalTextAt("alien12_upgrade1_name");
        alien12upgrade1.description = LocalizableText.getLocalTextAt("alien12_upgrade1_desc");
        alien12upgrade1.unique = true;
        alien12upgrade1.price = 500;
        alien12upgrade1.icon = "Sprites/Powerups/asset_interceptor";
        alien12.upgrades.Add(alien12upgrade1);
        UpgradeData alien12upgrade2;
        alien12upgrade2.index = 1;
        alien12upgrade2.name = LocalizableText.getLocalTextAt("alien12_upgrade2_name");
        alien12upgrade2.description = LocalizableText.getLocalTextAt("alien12_upgrade2_desc");
        alien12upgrade2.unique = true;
        alien12upgrade2.price = 750;
        alien12upgrade2.icon = "Sprites/Powerups/asset_up_bullet";
        alien12.upgrades.Add(alien12upgrade2);
        UpgradeData alien12upgrade3;
        alien12upgrade3.index = 2;
        alien12upgrade3.name = LocalizableText.getLocalTextAt("alien12_upgrade3_name");
        alien12upgrade3.description = LocalizableText.getLocalTextAt("alien12_upgrade3_desc");
        alien12upgrade3.unique = true;
        alien12upgrade3.price = 1000;
        alien12upgrade3.icon = "Sprites/Powerups/asset_pierce";
        alien12.upgrades.Add(alien12upgrade3);
        UpgradeData alien12upgrade4;
        alien12upgrade4.index = 3;
        alien12upgrade4.name = LocalizableText.getLocalTextAt("alien12_upgrade4_name");
        alien12upgrade4.description = LocalizableText.getLocalTextAt("alien12_upgrade4_desc");
        alien12upgrade4.unique = false;
        alien12upgrade4.price = 250;
        alien12upgrade4.icon = "Sprites/Powerups/asset_up_damage";
        alien12.upgrades.Add(alien12upgrade4);
        UpgradeData alien12upgrade5;
        alien12upgrade5.index = 4;
        alien12upgrade5.name = LocalizableText.getLocalTextAt("alien12_upgrade5_name");
        alien12upgrade5.description = LocalizableText.getLocalTextAt("alien12_upgrade5_desc");
        alien12upgrade5.unique = false;
        alien12upgrade5.price = 250;
        alien12upgrade5.icon = "Sprites/Powerups/asset_up_shield";
        alien12.upgrades.Add(alien12upgrade5);
        UpgradeData alien12upgrade6;
        alien12upgrade6.index = 5;
        alien12upgrade6.name = LocalizableText.getLocalTextAt("alien12_upgrade6_name");
        alien12upgrade6.description = LocalizableText.getLocalTextAt("alien12_upgrade6_desc");
        alien12upgrade6.unique = false;
        alien12upgrade6.price = 250;
        alien12upgrade6.icon = "Sprites/Powerups/asset_up_health";
        alien12.upgrades.Add(alien12upgrade6);
        UpgradeData alien12upgrade7;
        alien12upgrade7.index = 6;
        alien12upgrade7.name = LocalizableText.getLocalTextAt("alien12_upgrade7_name");
        alien12upgrade7.description = LocalizableText.getLocalTextAt("alien12_upgrade7_desc");
        alien12upgrade7.unique = false;
        alien12upgrade7.price = 250;
        alien12upgrade7.icon = "Sprites/Powerups/asset_up_range";
        alien12.upgrades.Add(alien12upgrade7);
        CharData.Add(alien12);
    }

    /// <summary>
    /// Turns a unit index into a storage-key prefix by passing the localized name held in CharData
    /// back through LocalizableText.getEnglishTextOf. The index is a list position, so anything
    /// outside 0 to CharData.Count - 1 throws ArgumentOutOfRangeException.
    /// </summary>
    string getEnglishName(int index)
    {
        return LocalizableText.getEnglishTextOf(CharData[index].name);
    }

    /// <summary>
    /// Rebuilds both key lists in CharData order. It must run after initCharacterData: a null
    /// CharData would throw here, and an empty one would leave both lists empty.
    /// </summary>
    void initUpgradeData()
    {
        UPGRADE_LEVEL = new List<string>();
        KILLS = new List<string>();

        for (int i = 0; i < CharData.Count; ++i)
        {
            UPGRADE_LEVEL.Add(CharData[i].upgrade_key);
            KILLS.Add(CharData[i].kills_key);
        }
    }
    #endregion
    #region totalCoins
    /// <summary>
    /// An unset balance reads as 0.
    /// </summary>
    public int GetCoins()
    {
        return DataMaskManager.GetDecryptedInt(COINS, 0);
    }
    /// <summary>
    /// Adds a signed amount, so negative values spend. The sum is floored at 0, so a balance of 300
    /// plus -500 stores 0 rather than -200, and the result is flushed at once with
    /// PlayerPrefs.Save.
    /// </summary>
    public void AddCoins(int i)
    {        
        int coins = DataMaskManager.GetDecryptedInt(COINS, 0);
        DataMaskManager.SetEncryptedInt(COINS, Mathf.Max(coins + i, 0));
        PlayerPrefs.Save();
    }
    #endregion
    #region unitsUpgrades
    /// <summary>
    /// Zeroes the upgrade_key values of the characters at positions 0 to 5 only. CharData must hold
    /// at least six entries or the indexer throws, and the per-upgrade _UP keys read by
    /// GetUpgradeForUnit are left as they are.
    /// </summary>
    public void ResetUpgrades()
    {
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[0], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[1], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[2], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[3], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[4], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[5], 0);
    }
    #endregion

    #region lastScore
    /// <summary>
    /// An unset score reads as 0.
    /// </summary>
    public int GetLastScore()
    {
        return DataMaskManager.GetDecryptedInt(LAST_SCORE, 0);
    }

    /// <summary>
    /// An unset level reads as 1, the same level default the endless and boss getters use.
    /// </summary>
    public int GetLastLvl()
    {
        return DataMaskManager.GetDecryptedInt(LAST_LVL, 1);
    }

    /// <summary>
    /// Stores one run's result as a pair, writing level first then score. Neither value is compared
    /// with the old one, and nothing is flushed here.
    /// </summary>
    public void SetLastScore(int lastScore, int level)
    {
        DataMaskManager.SetEncryptedInt(LAST_LVL, level);
        DataMaskManager.SetEncryptedInt(LAST_SCORE, lastScore);
    }
    #endregion

    #region endlessData
    /// <summary>
    /// An unset endless level reads as 1, matching GetLastLvl.
    /// </summary>
    public int GetHighLvlEndless()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_LVL_ENDLESS, 1);
    }

    /// <summary>
    /// An unset endless score reads as 0.
    /// </summary>
    public int GetHighScoreEndless()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_SCORE_ENDLESS, 0);
    }

    /// <summary>
    /// Rewrites the record only when the run beats the stored score or the stored level, and then
    /// keeps the larger of each separately. The stored pair can therefore mix two runs: with 1000
    /// at level 5 stored, a run of 800 at level 7 leaves 1000 at level 7.
    /// </summary>
    public void SetHighScoreEndless(int lastScore, int level)
    {
        // Both values are read before either write, so the Max comparisons below use the old
        // record even though level is written first.
        int highScore = GetHighScoreEndless();
        int highLvl = GetHighLvlEndless();

        // Ties count as no improvement, and when neither value rises nothing is written.
        if (lastScore > highScore || level > highLvl)
        {
            DataMaskManager.SetEncryptedInt(HIGH_LVL_ENDLESS, Mathf.Max(level, highLvl));
            DataMaskManager.SetEncryptedInt(HIGH_SCORE_ENDLESS, Mathf.Max(lastScore, highScore));
        }
    }
    #endregion

    #region bossRushData
    /// <summary>
    /// An unset boss level reads as 1.
    /// </summary>
    public int GetHighLvlBoss()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_LVL_BOSS, 1);
    }

    /// <summary>
    /// An unset boss score reads as 0.
    /// </summary>
    public int GetHighScoreBoss()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_SCORE_BOSS, 0);
    }

    /// <summary>
    /// Same merge as the endless record, applied to the boss keys. Against the defaults of 0 at
    /// level 1, any positive score or any level above 1 triggers a write.
    /// </summary>
    public void SetHighScoreBoss(int lastScore, int level)
    {
        int highScore = GetHighScoreBoss();
        int highLvl = GetHighLvlBoss();

        if (lastScore > highScore || level > highLvl)
        {
            DataMaskManager.SetEncryptedInt(HIGH_LVL_BOSS, Mathf.Max(level, highLvl));
            DataMaskManager.SetEncryptedInt(HIGH_SCORE_BOSS, Mathf.Max(lastScore, highScore));
        }
    }
    #endregion

    #region gamepad
    /// <summary>
    /// An unset value reads as 1, so the gamepad setting is on for a fresh save; any stored value
    /// other than 1 reads as off.
    /// </summary>
    public bool GetGamepad()
    {
        return DataMaskManager.GetDecryptedInt(GAMEPAD, 1) == 1;
    }

    /// <summary>
    /// Takes the raw int without conversion. Only 1 makes GetGamepad return true, so storing 2
    /// reads back as off.
    /// </summary>
    public void SetGamepad(int b)
    {
        DataMaskManager.SetEncryptedInt(GAMEPAD, b);
    }
    #endregion

    /// <summary>
    /// The key is the character's English name, then _UP, then the upgrade index, giving name_UP3
    /// for upgradeIndex 3, and an unset key reads as 0. upgradeIndex is not checked against the
    /// character's upgrade list, so any integer produces a distinct key.
    /// </summary>
    public int GetUpgradeForUnit(int unitIndex, int upgradeIndex)
    {
        return DataMaskManager.GetDecryptedInt(getEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
    }

    /// <summary>
    /// Reads, increments and writes the same key, so level 2 becomes 3. It reads neither the unique
    /// flag nor any maximum, and spends no coins; getEnglishName is evaluated once for the read and
    /// once for the write.
    /// </summary>
    public void AddUpgradeForUnit(int unitIndex, int upgradeIndex)
    {
        int level = DataMaskManager.GetDecryptedInt(getEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
        DataMaskManager.SetEncryptedInt(getEnglishName(unitIndex) + "_UP" + upgradeIndex, level + 1);
    }

    /// <summary>
    /// Zeroes one upgrade's level and also writes ALIENSBOUGHT as 1, which returns GetAlienPrice to
    /// its starting value of 500.
    /// </summary>
    public void ResetUpgradeForUnit(int unitIndex, int upgradeIndex)
    {
        DataMaskManager.SetEncryptedInt(getEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
        DataMaskManager.SetEncryptedInt(ALIENSBOUGHT, 1);
    }

    #region achievements
    /// <summary>
    /// The achievement id is the storage key itself, in the same key space as the fixed keys above,
    /// so an id equal to one of them would share its value. An unset id reads as 0.
    /// </summary>
    public int LoadAchievementProgress(string id)
    {
        return DataMaskManager.GetDecryptedInt(id, 0);
    }

    /// <summary>
    /// Writes whatever progress the caller passes, with no comparison to the stored value and no
    /// flush.
    /// </summary>
    public void SaveAchievementProgress(string id, int progress)
    {
        DataMaskManager.SetEncryptedInt(id, progress);
    }
    #endregion

    #region unitsUnlocked
    /// <summary>
    /// The key is the English name plus _UNLOCKED. With no stored value, index 0 reads as unlocked
    /// and every other index reads as locked.
    /// </summary>
    public bool GetUnitUnlocked(int index)
    {
        // The log line performs the same decrypt-and-compare read as the return statement, so each
        // call does the lookup twice.
        Debug.Log("UNLOCKED DATA " + index + " " + ((DataMaskManager.GetDecryptedInt(getEnglishName(index) + "_UNLOCKED", index == 0 ? 1 : 0) == 1).ToString()));
        return DataMaskManager.GetDecryptedInt(getEnglishName(index) + "_UNLOCKED", index == 0 ? 1 : 0) == 1;
    }

    /// <summary>
    /// Stores 1 or 0 without flushing. BuyAlienUnlock does not call this, so paying for a character
    /// and marking it unlocked are separate calls.
    /// </summary>
    public void SetUnitUnlocked(int index, bool b)
    {
        Debug.Log("UNLOCKING DATA " + index);
        DataMaskManager.SetEncryptedInt(getEnglishName(index) + "_UNLOCKED", b ? 1 : 0);
    }
    #endregion

    #region audioOnOff
    /// <summary>
    /// Stored as 1 or 0. GetAudioOn treats an unset value as 1, so audio is on for a fresh save.
    /// </summary>
    public void SetAudioOn(bool b)
    {
        DataMaskManager.SetEncryptedInt(AUDIO, b ? 1 : 0);
    }

    public bool GetAudioOn()
    {
        return DataMaskManager.GetDecryptedInt(AUDIO, 1) == 1;
    }
    #endregion

    #region priceForNextAlien
    /// <summary>
    /// Derives the price from the purchase count, which reads as 1 when unset. Starting at 500,
    /// each step i from 1 to count - 1 sets the price to i * 500 plus 1.5 times the previous price,
    /// rounded up to a multiple of 250. Count 2 gives 500 + 3 * 250 = 1250, and count 3 gives 1000
    /// + ceil(1875 / 250) * 250 = 1000 + 2000 = 3000.
    /// </summary>
    public int GetAlienPrice()
    {
        int howMany = DataMaskManager.GetDecryptedInt(ALIENSBOUGHT, 1);
        int base_ = 500;
        // Continuing the steps, counts 4 to 7 give 6000, 11000, 19000 and 31500. Count 8 computes
        // 3500 + 47250 = 50750, which the final Min cuts to 50000.
        for (int i = 1; i < howMany; ++i)
        {
            // The inner CeilToInt does the rounding up after the division by 250; the outer call
            // receives an int and leaves it unchanged.
            base_ = (i * 500) + Mathf.CeilToInt(Mathf.CeilToInt((base_ * 1.5f) / 250f)) * 250;
        }
        //cap
        return Mathf.Min(base_, 50000);
    }

    /// <summary>
    /// Charges the price for the current count before raising it, so the first purchase costs 500
    /// and moves the count from 1 to 2. Coins are not compared with the price first, and AddCoins
    /// floors the balance at 0.
    /// </summary>
    public void BuyAlienUnlock()
    {
        // AddCoins flushes the new balance here, and the count is flushed separately once it is
        // written below.
        AddCoins(-GetAlienPrice());
        int howMany = DataMaskManager.GetDecryptedInt(ALIENSBOUGHT, 1);
        ++howMany;
        DataMaskManager.SetEncryptedInt(ALIENSBOUGHT, howMany);
        PlayerPrefs.Save();
    }
    #endregion

    #region installTime
    /// <summary>
    /// Please note that if you play the game at 23:59:59.95 and then advance to next day (you can also change the clock,
    /// or timezone), the game's install date might appear to be the next day.
    /// There isn't any way to prevent that, other than having a server complicity.
    /// </summary>
    public DateTime GetInstallTime()
    {
        // The literal string null marks a missing value, because the default passed in comes back
        // when the key is unset.
        string s = DataMaskManager.GetDecryptedString(INSTALL_TIME, "null");
        if (s == "null")
        {
            // DateTime.Today is local midnight, so only the date is kept, stored as a decimal tick
            // count. Later calls read back that same value instead of taking a new one.
            s = System.DateTime.Today.Ticks.ToString();
            DataMaskManager.SetEncryptedString(INSTALL_TIME, s);
        }

        // long.Parse throws FormatException if the stored string is not a plain integer. The
        // DateTime built from ticks has DateTimeKind.Unspecified, not the Local kind that
        // DateTime.Today carried.
        long t = long.Parse(s);
        return new DateTime(t);
    }
    #endregion

    #region ratings
    /// <summary>
    /// The rating counters default to 0, and their setters store whatever the caller passes, with
    /// no range check and no flush.
    /// </summary>
    public int GetRatingPending()
    {
        return DataMaskManager.GetDecryptedInt(RATING_PENDING, 0);
    }

    public void SetRatingPending(int i)
    {
        DataMaskManager.SetEncryptedInt(RATING_PENDING, i);
    }

    public int GetRatingPlays()
    {
        return DataMaskManager.GetDecryptedInt(RATING_PLAYS, 0);
    }

    public void SetRatingPlays(int i)
    {
        DataMaskManager.SetEncryptedInt(RATING_PLAYS, i);
    }
    #endregion

    #region iaps

    /// <summary>
    /// The purchase-flag setters store 1 or 0 and the getters treat only 1 as true, so an unset
    /// flag reads as false. None of them flush.
    /// </summary>
    public void SetBossRushUnlocked(bool b)
    {
        DataMaskManager.SetEncryptedInt(BOSS_RUSH_UNLOCKED, b ? 1 : 0);
    }

    public bool GetBossRushUnlocked()
    {
        return DataMaskManager.GetDecryptedInt(BOSS_RUSH_UNLOCKED, 0) == 1;
    }

    public void SetStoryPurchased(bool b)
    {
        DataMaskManager.SetEncryptedInt(FULL_STORY_PURCHASED, b ? 1 : 0);
    }

    public bool GetStoryPurchased()
    {
        return DataMaskManager.GetDecryptedInt(FULL_STORY_PURCHASED, 0) == 1;
    }

    public void SetEndlessUnlocked(bool b)
    {
        DataMaskManager.SetEncryptedInt(ENDLESS_UNLOCKED, b ? 1 : 0);
    }

    public bool GetEndlessUnlocked()
    {
        return DataMaskManager.GetDecryptedInt(ENDLESS_UNLOCKED, 0) == 1;
    }

    #endregion
}
