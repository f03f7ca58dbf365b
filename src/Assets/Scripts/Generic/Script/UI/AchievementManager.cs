/*
 * Tracks tiered achievements: counters grow during play, coin rewards build up when a counter
 * lands on a tier, and everything is written to the save when SaveAchievements is called. A lazily
 * created singleton builds the fixed table of seven achievements, then fills in each one's
 * progress from SaveManager; this order matters because loading walks the table. Achievement
 * entries are structs, so every change is made on a copy that must be written back into the
 * dictionary. AddAchievementCounter is the play-time entry point; it may show an on-screen
 * notification through popNotif, which reuses UpdatePrefab to fill in the same UI layout that
 * achievement list entries use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AchievementManager
{
    /// <summary>
    /// Value type: reading it from the dictionary gives a copy, although the tiers and rewards
    /// lists inside are shared references. tiers[i] pairs with rewards[i].
    /// </summary>
    public struct AchievementData
    {
        public string id;
        public string name;
        public string description;
        public string icon;

        public List<int> tiers;
        public List<int> rewards;

        public int progress;

        public bool hidden;

        public void initTiers(params int[] ints)
        {
            tiers = new List<int>();
            tiers.AddRange(ints);
        }
        
        public void initRewards(params int[] ints)
        {
            rewards = new List<int>();
            rewards.AddRange(ints);
        }

        /// <summary>
        /// Returns the first tier not below progress, or the last tier once progress passes all of
        /// them. Example with tiers {150, 300}: progress 100 gives 150, 200 gives 300, and 400
        /// gives 300.
        /// </summary>
        public int nearestTier()
        {
            for(int i = 0; i < tiers.Count; i++)
            {
                if(progress <= tiers[i])
                    return tiers[i];
            }
            return tiers[tiers.Count - 1];
        }
    }

    /// <summary>
    /// Each id below is also the dictionary key and the id passed to SaveManager and
    /// GamesServicesManager.
    /// </summary>
    static AchievementManager _instance;

    
    public static string ACHIEVEMENT_ELIMINATE     = "Eliminate";
    public static string ACHIEVEMENT_CIVILIANS     = "CollectCivs";
    public static string ACHIEVEMENT_OBJECTS       = "DestroyObjects";
    public static string ACHIEVEMENT_UPGRADES      = "PickUpgrades";
    public static string ACHIEVEMENT_MODS          = "PickMods";
    public static string ACHIEVEMENT_STAGES        = "ClearStages";
    public static string ACHIEVEMENT_BOSSES        = "BossKill";
    
    private Dictionary<string, AchievementData> _achievements;
    /// <summary>
    /// Coins earned since the last SaveAchievements; they are granted to the player only when that
    /// method runs.
    /// </summary>
    private int _pendingRewards;

    public AchievementManager()
    {
        Trace.Log( "NEW ACHIEVEMENT MANAGER" );
    }

    public Dictionary<string, AchievementData> GetAchievements()
    {
        return _achievements;
    }
    
    static public AchievementManager Instance {
        get {
            if(_instance == null)
            {
                _instance = new AchievementManager();
                _instance.init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// initAchievements must come before loadAchievements, which only fills progress for entries
    /// already in the table.
    /// </summary>
    public void init()
    {
        initAchievements();
        loadAchievements();
        _pendingRewards = 0;
    }

    private void initAchievements()
    {
        _achievements = new Dictionary<string, AchievementData>();
        // The same local is reused: after Add stores a copy, a fresh struct is assigned so the
        // next entry starts empty.
        AchievementData ad = new AchievementData();

        ad.id = AchievementManager.ACHIEVEMENT_ELIMINATE;
        // Names and descriptions are looked up in the current language once, when the singleton is
        // built.
        ad.name = LocalizableText.getLocalTextAt("achiev1_name");
        ad.description = LocalizableText.getLocalTextAt("achiev1_desc");
        ad.icon = "UI/Version6/achievement_eliminate";
        ad.initTiers(new int[2] {150, 300});
        ad.initRewards(new int[2] {250, 500});
        ad.hidden = false;

        _achievements.Add(ad.id, ad);

        ad = new AchievementData();
        ad.id = AchievementManager.ACHIEVEMENT_CIVILIANS;
        ad.name = LocalizableText.getLocalTextAt("achiev2_name");
        ad.description = LocalizableText.getLocalTextAt("achiev2_desc");
        ad.icon = "UI/Version6/achievement_abduct";
        ad.initTiers(new int[2] {75, 150});
        ad.initRewards(new int[2] {100, 250});
        ad.hidden = false;

        _achievements.Add(ad.id, ad);

        ad = new AchievementData();
        ad.id = AchievementManager.ACHIEVEMENT_OBJECTS;
        ad.name = LocalizableText.getLocalTextAt("achiev3_name");
        ad.description = LocalizableText.getLocalTextAt("achiev3_desc");
        ad.icon = "UI/Version6/achievement_destroy";
        ad.initTiers(new int[2] {250, 500});
        ad.initRewards(new int[2] {250, 500});
        ad.hidden = false;
        _achievements.Add(ad.id, ad);

        ad = new AchievementData();
        ad.id = AchievementManager.ACHIEVEMENT_UPGRADES;
        ad.name = LocalizableText.getLocalTextAt("achiev4_name");
        ad.description = LocalizableText.getLocalTextAt("achiev4_desc");
        ad.icon = "UI/Version6/achievement_alienUP";
        ad.initTiers(new int[2] {50, 100});
        ad.initRewards(new int[2] {250, 500});
        ad.hidden = false;
        _achievements.Add(ad.id, ad);

        ad = new AchievementData();
        ad.id = AchievementManager.ACHIEVEMENT_MODS;
        ad.name = LocalizableText.getLocalTextAt("achiev5_name");
        ad.description = LocalizableText.getLocalTextAt("achiev5_desc");
        ad.icon = "UI/Version6/achievement_fire";
        ad.initTiers(new int[2] {50, 100});
        ad.initRewards(new int[2] {250, 500});
        ad.hidden = false;
        _achievements.Add(ad.id, ad);

        ad = new AchievementData();
        ad.id = AchievementManager.ACHIEVEMENT_STAGES;
        ad.name = LocalizableText.getLocalTextAt("achiev6_name");
        ad.description = LocalizableText.getLocalTextAt("achiev6_desc");
        ad.icon = "UI/Version6/achievement_stagecleared";
        ad.initTiers(new int[2] {100, 200});
        ad.initRewards(new int[2] {250, 500});
        ad.hidden = false;
        _achievements.Add(ad.id, ad);

        ad = new AchievementData();
        ad.id = AchievementManager.ACHIEVEMENT_BOSSES;
        ad.name = LocalizableText.getLocalTextAt("achiev7_name");
        ad.description = LocalizableText.getLocalTextAt("achiev7_desc");
        ad.icon = "UI/Version6/achievement_boss";
        ad.initTiers(new int[2] {10, 25});
        ad.initRewards(new int[2] {250, 500});
        ad.hidden = false;
        _achievements.Add(ad.id, ad);
    }

    /// <summary>
    /// Progress is written into copies that go into a new dictionary, which then replaces the old
    /// one, rather than assigning into _achievements while it is being enumerated.
    /// </summary>
    private void loadAchievements()
    {
        Dictionary<string, AchievementData> achievements = new Dictionary<string, AchievementData>();

        foreach(KeyValuePair<string, AchievementData> pair in _achievements)
        {
            AchievementData ad = pair.Value;
            ad.progress = SaveManager.Instance.LoadAchievementProgress(pair.Value.id);
            achievements.Add(pair.Key, ad);
        }

        _achievements = achievements;
    }

    /// <summary>
    /// Writes every achievement's progress, adds the pending coins to the saved total, logs them
    /// for analytics only when there are any, and then clears them so the same coins are not
    /// granted twice.
    /// </summary>
    public void SaveAchievements()
    {
        foreach(KeyValuePair<string, AchievementData> pair in _achievements)
        {
            SaveManager.Instance.SaveAchievementProgress(pair.Value.id, pair.Value.progress);
        }
        SaveManager.Instance.AddCoins(_pendingRewards);
        if(_pendingRewards > 0)
            AnalyticsManager.Instance.LogSessionCoins(_pendingRewards, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
        
        _pendingRewards = 0;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id, because it uses the dictionary indexer.
    /// </summary>
    public void AddAchievementCounter(string id, int amount)
    {
        AchievementData data = _achievements[id];
        
        data.progress += amount;

        // Writes the changed copy back; without this the new progress would be lost.
        _achievements[id] = data;

        bool didAchieve = false;

        for(int i = 0; i < data.tiers.Count; i++)
        {
           // A tier pays out only when progress equals it exactly. Example for CollectCivs:
           // progress 149 plus 1 gives 150, which matches the first tier, so 100 coins are added.
           if(data.progress == data.tiers[i])
            {
                didAchieve = true;
                _pendingRewards += data.rewards[i];
                break;
            }
        }

        // Also notifies on every multiple of 10 below the last tier. Example for BossKill with
        // tiers {10, 25}: progress 20 notifies as progress, 25 notifies as an unlock, and 30
        // notifies nothing.
        bool didProgress = data.progress % 10 == 0 && data.progress < data.tiers[data.tiers.Count-1];

        if(didProgress || didAchieve)

        {
            popNotif(id, didAchieve);
            GamesServicesManager.Instance.IncrementAchievement(id);
        }
    }

    /// <summary>
    /// Needs the children Name, Description, Icon, Coins, CoinsBG, Progress and Bar under pref. It
    /// shows the first tier that progress has not reached yet, or a full green bar once every tier
    /// is reached.
    /// </summary>
    public void UpdatePrefab(GameObject pref, string id)
    {
        AchievementData data = _achievements[id];

        pref.transform.Find("Name").GetComponent<Text>().text = data.name;
        pref.transform.Find("Description").GetComponent<Text>().text = data.description;
        pref.transform.Find("Icon").GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(data.icon);
        pref.transform.Find("Icon").GetComponent<Image>().SetNativeSize();
        GOMacros.SetScale(pref.transform.Find("Icon").gameObject, 0.7f, 0.7f, 0.7f);

        for(int j = 0; j < data.tiers.Count; j++)
        {
            // Example with tiers {150, 300} and progress 200: tier 150 is reached but is not the
            // last, so the loop moves on; at 300 it shows 500 coins, the text "200/300" and a bar
            // scaled to about 0.67.
            if(data.progress < data.tiers[j])
            {
                pref.transform.Find("Coins").GetComponent<Text>().text = data.rewards[j] + "";
                pref.transform.Find("Progress").GetComponent<Text>().text = data.progress + "/" + data.tiers[j];
                GOMacros.SetScale(pref.transform.Find("Bar").gameObject, (float)data.progress / (float)data.tiers[j], 1f, 1f);
                break;
            }
            else if(j == data.tiers.Count-1)
            {
                pref.transform.Find("Coins").GetComponent<Text>().text = "";
                pref.transform.Find("CoinsBG").gameObject.SetActive(false);
                // Caps the shown count at the last tier, so progress 320 reads "300/300".
                int val = Mathf.Min(data.progress, data.tiers[j]);
                pref.transform.Find("Progress").GetComponent<Text>().text = val + "/" + data.tiers[j];
                GOMacros.SetScale(pref.transform.Find("Bar").gameObject, 1f, 1f, 1f);
                GOMacros.SetColor(pref.transform.Find("Bar").gameObject, 0, 255, 0, 255);
            }
        }

    }

    /// <summary>
    /// Slides the shared notification panel down into view and back up, filled with this
    /// achievement's data, and also shows the unlock banner when a tier was hit.
    /// </summary>
    private void popNotif(string id, bool didAchieve)
    {
        GameObject notif = GameObject.Find("CanvasUI").transform.Find("AchievementNotif").gameObject;
        if(notif != null)
        {
            Vector2 pos = notif.GetComponent<RectTransform>().anchoredPosition;
            // The panel is first placed at y 60 so the slide always starts from the same spot.
            pos.y = 60;
            notif.GetComponent<RectTransform>().anchoredPosition = pos;

            LeanTween.move(notif.GetComponent<RectTransform>(), new Vector3(677,-60,0), 0.33f);
            // The return slide waits 3.33 s, so the panel stays in view for about three seconds
            // after its 0.33 s slide in.
            LeanTween.move(notif.GetComponent<RectTransform>(), new Vector3(677,60,0), 0.33f).setDelay(3.33f);

            UpdatePrefab(notif, id);

            notif.SetActive(true);

            if(didAchieve)
            {
                GameObject achieve = GameObject.Find("CanvasUI").transform.Find("AchievementUnlocked").gameObject;
                achieve.SetActive(true);
                LeanTween.delayedCall(3.33f, () => 
                    {
                        achieve.SetActive(false);
                    }
                );
            }
        }
    }
}
