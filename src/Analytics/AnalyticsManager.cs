/*
 * Sends gameplay, shop, ad and first-session events to a Google Analytics v4 component, and echoes
 * most of them to Trace.Log. A lazily created singleton holds one GoogleAnalyticsV4 reference,
 * which is found or spawned on every Instance access, plus timers for the current screen and for
 * the shop popup. Public Log methods build event or timing hits with fixed category strings. Many
 * of them also call logWeeklyActivity helpers that tag hits with the day count since install.
 * Session types are indexed 0 Endless, 1 Campaign and 2 Boss, with 3 meaning Ads where a
 * four-entry list is built.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AnalyticsManager
{
	public static string CatScreenDuration = "ScreenDuration";
	public static string CatButtonPress = "ButtonPress";

	public static string CatCoinsFromGame = "Coins From Game Mode";
	public static string CatShopBuy = "Coins Spent";
	public static string CatIAPBuy = "Buy IAP";
	public static string CatPowerups = "Powerups";
	public static string CatRescues = "Rescues";
	public static string CatContinues = "Continues";

	public static string CatAlienStart = "Start With Alien";
	public static string CatAlienDeath = "Dead Alien";
	public static string CatAlienEnd = "End With Alien";

	public static string CatCampaignUnlock = "Campaign Unlocks";

	public static string CatWeekly = "Weekly Activity";
	/// <summary>
	/// Sent exactly as written and concatenated with a day number, so the trailing space yields
	/// categories such as Daily Activity 3.
	/// </summary>
	public static string CatDaily = "Daily Activity ";
	public static string CatButtonAds = "Lobby Ads";
	public static string CatBoostAds = "Boost Ads";
	public static string CatTotalAds = "Total Ads";

	public static string CatFTUE = "First Time User Experience";

	public static string CatFailedAds = "Failed Ads";

	// Actions
	public static string ActUsedAlien = "Used Alien";
	/// <summary>
	/// These action prefixes end in a space because callers append an alien name, sector or level,
	/// so Upgraded plus a name becomes Upgraded name.
	/// </summary>
	public static string ActUpgradeAlien = "Upgraded ";
	public static string ActUnlockAlien = "Unlocked ";
	public static string ActSectorUnlock = "Sector Unlock ";
	public static string ActLevelUnlock = "Level Unlock ";
	public static string ActAds = "Ads";
	public static string ActBoostTime = "Boost Time";

	// Labels
	public static string ShopContinueCoins = "Continue With Coins";
	public static string ShopSkipLevels = "Skip Level With Coins";
	public static string LabelAds = "Ads";
	public static string LabelEndless = "Endless";
	public static string LabelCampaign = "Campaign";
	public static string LabelBoss = "Boss";

	// Coin Labels
	public static string IAPCoinPack1 = "Pack: 3000 Coins";
	public static string IAPCoinPack2 = "Pack: 12000 Coins";
	public static string IAPCoinPack3 = "Pack: 50000 Coins";
	public static string IAPStoryPack = "Pack: Story";
	public static string IAPStoryBundle1 = "Pack: Story + 50000 Coins";
	public static string IAPStoryBundle2 = "Pack: Story + 6 Base Aliens + 50000 Coins";
	public static string IAPStoryBundle3 = "Pack: Story + 6 Upgraded Aliens + 50000 Coins";
	public static string IAPStoryBundle4 = "Pack: Story + 6 Upgraded Aliens + 6 Expansion Aliens + 50000 Coins";

	/// <summary>
	/// The one shared instance, created by the Instance getter. The constructor is public, so any
	/// other instance would keep its own screen and shop timers.
	/// </summary>
	private static AnalyticsManager _instance;

	/// <summary>
	/// Name of the screen being timed. Empty means no screen is open, and LogScreenExit then falls
	/// back to the active scene name.
	/// </summary>
	private string _currentScene = "";
	/// <summary>
	/// Time.time at the last screen-duration hit. It starts at zero, so the first duration covers
	/// the time since the game started.
	/// </summary>
	private float _prevTime;

	/// <summary>
	/// True between LogShopUp and LogShopDown, so a second open can close the earlier popup's
	/// timing.
	/// </summary>
	private bool _shopUp = false;
	private float _shopTime;

	/// <summary>
	/// Set once, when the singleton is first built, from whether INSTALL_TIME is stored. It gates
	/// every LogFTUEGeneric overload.
	/// </summary>
	public static bool FirstTimeUserExp;

	/// <summary>
	/// Assigned only in grabAnalyticsObject. LogScreenEnter re-acquires it itself, while the other
	/// Log methods rely on the Instance getter having set it.
	/// </summary>
	private GoogleAnalyticsV4 _sdk = null;

	public AnalyticsManager()
	{
		Trace.Log("NEW ANALYTICS MANAGER");
	}

	public void grabAnalyticsObject()
	{
		if (_sdk == null)
		{
			// Looks for an existing GAv4 object first so scenes share one tracker. Unity's
			// overloaded null check treats a destroyed component as null, so a lost reference is
			// found or replaced again here.
			if (GameObject.Find("GAv4") != null)
				_sdk = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
			
			if (_sdk == null)
			{
				// With no tracker in the scene, the prefab is loaded from Resources and renamed.
				// Instantiate gives the copy a (Clone) suffix, and without the rename the Find
				// above would miss it next time.
				_sdk = ((GameObject)GameObject.Instantiate(Resources.Load("UI/GAv4"))).GetComponent<GoogleAnalyticsV4>();
				_sdk.name = "GAv4";
			}
		}
	}

	public static AnalyticsManager Instance
	{
		get
		{
			// Creation and init run once. grabAnalyticsObject runs on every access, so the tracker
			// is re-acquired after scene changes.
			if (_instance == null)
			{
				_instance = new AnalyticsManager();
				_instance.init();
			}
			_instance.grabAnalyticsObject();

			return _instance;
		}
	}

	public void init()
	{
		checkFTUE();
	}

	void checkFTUE()
	{
		// A missing value returns the default string null, which marks this as the first session.
		if (DataMaskManager.GetDecryptedString("INSTALL_TIME", "null") == "null")
			FirstTimeUserExp = true;
		else
			FirstTimeUserExp = false;
	}

	string splitName(string name)
	{
		// Keeps only the text after the last slash, so Scenes/Menu/MainMenu gives MainMenu. Names
		// without a slash pass through unchanged.
		if (name.Contains("/"))
		{
			string[] split = name.Split('/');
			return split[(split.Length-1)];
		}
		else
		{
			return name;
		}
	}

	public void LogScreenEnter(string name)
	{
		grabAnalyticsObject();
		// Entering a different screen first closes the current one so its duration is sent.
		// Re-entering the same screen skips that and only logs another screen view.
		if (splitName(name) != _currentScene)
		{
			LogScreenExit(_currentScene);
		}

		_currentScene = splitName(name);
		_sdk.LogScreen(_currentScene);
		Trace.Log("[Analytics] " + _currentScene + " Log");
	}

	public void LogScreenExit(string name)
	{
		// With no screen open, the active scene's trimmed name becomes the timing name, so the
		// duration hit still has a name.
		if (_currentScene == "")
		{
			_currentScene = splitName(SceneManager.GetActiveScene().name);
			name = _currentScene;
		}
		logScreenDuration();
		// Clearing the name marks that no screen is open until the next LogScreenEnter.
		_currentScene = "";
	}

	void logScreenDuration()
	{
		// The interval is sent in whole milliseconds, truncated, so 2.5 s gives 2500. _prevTime is
		// reset so consecutive calls measure back-to-back spans.
		float duration = Time.time - _prevTime;
		_prevTime = Time.time;
		_sdk.LogTiming(new TimingHitBuilder().SetTimingCategory(CatScreenDuration).SetTimingInterval((long)(duration*1000L)).SetTimingName(_currentScene));
		Trace.Log("[Analytics] " + CatScreenDuration + " " + _currentScene + " > " + duration);
	}

	public void LogButtonEvent(string name)
	{
		string fullName = (splitName(SceneManager.GetActiveScene().name) + "_" + name);
		
		// The label carries the full scene name and the action carries the button name. The
		// trimmed-scene fullName goes only to the trace.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatButtonPress).SetEventLabel(SceneManager.GetActiveScene().name).SetEventAction(name));
		Trace.Log("[Analytics] " + CatButtonPress + " > " + fullName);
	}

	public void LogShopUp()
	{
		// A second open without a close first sends the timing of the earlier popup.
		if (_shopUp)
		{
			LogShopDown();
		}
		_sdk.LogScreen("ShopPopup");
		_shopUp = true;
		
		_shopTime = Time.time;
	}


	public void LogShopDown()
	{
		// Counts from the last LogShopUp, or from the previous LogShopDown if called again without
		// reopening. The result is sent in milliseconds under the ShopPopup timing name.
		float duration = Time.time - _shopTime;
		_shopTime = Time.time;
		
		_sdk.LogTiming(new TimingHitBuilder().SetTimingCategory(CatScreenDuration).SetTimingInterval((long)(duration*1000L)).SetTimingName("ShopPopup"));
		Trace.Log("[Analytics] " + CatScreenDuration + " " + _currentScene + " " + duration);
		
		_shopUp = false;

	}

	public void LogSessionCoins(int coins, int sessionType, int level)
	{
		// Index order matches the session types: 0 Endless, 1 Campaign, 2 Boss, 3 Ads. Any other
		// sessionType throws ArgumentOutOfRangeException at types[sessionType].
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		types.Add (AnalyticsManager.LabelAds);
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatCoinsFromGame).SetEventAction(types[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)).SetEventValue((long)coins));
		// The same coins are also recorded under that day's Daily Activity category.
		logWeeklyActivityCoins(sessionType, coins);
		Trace.Log("[Analytics] " + CatCoinsFromGame + " > " + (GameMode)sessionType + " > " + LevelsLabel(level, sessionType) + " > " + coins);
	}

	public void LogShopBuy(string name, string label, int price)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatShopBuy).SetEventAction(name).SetEventLabel(label).SetEventValue((long)price));
		Trace.Log("[Analytics] " + CatShopBuy + " > " + name + " > " + price);
	}

	public void LogAlienBuy(string name, bool unlock, string label, int level, int price)
	{
		// Unlocks are sent without a label. Upgrades use label and level as the label, so label
		// Power with level 3 gives Power 3.
		if (unlock)
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatShopBuy).SetEventAction(ActUnlockAlien + name).SetEventValue((long)price));
			Trace.Log("[Analytics] " + CatShopBuy + " > " + ActUnlockAlien + name + " > " + price);
		}
		else
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatShopBuy).SetEventAction(ActUpgradeAlien + name).SetEventLabel(label + " " + level).SetEventValue((long)price));
			Trace.Log("[Analytics] " + CatShopBuy + " > " + ActUpgradeAlien + name + " > " + label + " " + level + " > " + price);
		}
		logWeeklyActivityAlienBuy(name, unlock, label, level, price);
	}

	public void LogIAPBuy(string name, string label, int price)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatIAPBuy).SetEventAction(name).SetEventLabel(label).SetEventValue((long)price));
		logWeeklyActivityIAPBuy(name);
		Trace.Log("[Analytics] " + CatIAPBuy + " " + name + " > " + price);
	}

	public void LogPowerup(string name, int sessionType, int level)
	{
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		
		// Only the level band from LevelsLabel is sent; the session type itself is not part of the
		// hit.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatPowerups).SetEventAction(name).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log("[Analytics] " + CatPowerups + " > " + name + " > " + LevelsLabel(level, sessionType));
	}

	public void LogPowerupAlien(string name, int sessionType, int level)
	{
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		
		// Same shape as LogPowerup, but filed under the Rescues category.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatRescues).SetEventAction(name).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log("[Analytics] " + CatRescues + " > " + name + " > " + LevelsLabel(level, sessionType));
	}

	public string LevelsLabel(int level, int sessionType)
	{
		// Stays 0 for any sessionType other than 0, 1 or 2.
		string label = "0";
		//Endless (0) = 1,2,3,4; Level 5 = 5,6,7,8...
		if (sessionType == 0)
		{
			int _sectorSize = 4;
			float LEVELS_PER_SECTOR = (float)_sectorSize;
			// Rounds the level up to the end of its block of four. Level 5 gives ceil(1.25) = 2,
			// times 4 is 8, so the label is Endless 5 - 8; level 4 gives Endless 1 - 4.
			int _endlessmin = Mathf.CeilToInt(level / LEVELS_PER_SECTOR) * (int)LEVELS_PER_SECTOR;
			label = "Endless " + (_endlessmin - (_sectorSize - 1)).ToString() + " - " + (_endlessmin).ToString();
		}
		//Campaign (1)
		else if (sessionType == 1)
		{
			label = "Story " + level;
		}
		//Boss (2)
		else if (sessionType == 2)
		{
			label = "Boss " + level;
		}

		return label;


	}

	public void LogContinue(int cost, int sessionType, int level)
	{
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		types.Add (AnalyticsManager.LabelAds);
		// The original mode is kept for the level label while a zero cost switches the action to
		// the Ads entry. A free Campaign continue on level 7 therefore sends action Ads with label
		// Story 7.
		int mode = sessionType;
		if (cost == 0)
			sessionType = 3;
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatContinues).SetEventAction(types[sessionType]).SetEventLabel(LevelsLabel(level, mode)).SetEventValue((long)cost));
		Trace.Log("[Analytics] " + CatContinues + " > " + types[sessionType] + " > " + LevelsLabel(level, mode));
	}

	public void LogAlienStart(string name, int sessionType, int level)
	{
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		
		// Sends two hits. One goes to the shared category with the mode as label and the raw level
		// as value; the other goes to a per-alien category with the level band, so each alien can
		// be broken down on its own.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienStart).SetEventAction(name).SetEventLabel(types[sessionType]).SetEventValue((long)level));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienStart + " " + name).SetEventAction(types[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		
		Trace.Log("[Analytics] " + CatAlienStart + " > " + name + " > " + (GameMode)sessionType + " > " + level);
		Trace.Log("[Analytics] " + CatAlienStart + " " + name + " > " + (GameMode)sessionType + " > " + LevelsLabel(level, sessionType));

		// The daily helper adds a mode-played hit and a used-alien hit for the same day.
		logWeeklyActivityAlienSession(name, sessionType, level);
	}

	public void LogAlienEnd(string name, int sessionType, int level)
	{
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienEnd).SetEventAction(name).SetEventLabel(types[sessionType]).SetEventValue((long)level));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienEnd + " " + name).SetEventAction(types[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		
		Trace.Log("[Analytics] " + CatAlienEnd + " > " + name + " > " + (GameMode)sessionType + " > " + level);
		Trace.Log("[Analytics] " + CatAlienEnd + " " + name + " > " + (GameMode)sessionType + " > " + LevelsLabel(level, sessionType));
	}

	public void LogAlienDeath(string name, string cause, int sessionType, int level)
	{
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		
		// Sends three hits: cause per alien overall, cause per alien by level band, and mode per
		// alien by level band.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienDeath).SetEventAction(name).SetEventLabel(cause));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienDeath + " " + name + " Cause").SetEventAction(cause).SetEventLabel(LevelsLabel(level, sessionType)));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienDeath + " " + name + " Mode").SetEventAction(types[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		
		Trace.Log("[Analytics] " + CatAlienDeath + " > " + name + " > " + cause + " > " + level);
		Trace.Log("[Analytics] " + CatAlienDeath + " " + name + " Cause > " + cause + " > " + LevelsLabel(level, sessionType));
		Trace.Log("[Analytics] " + CatAlienDeath + " " + name + " Mode" + types[sessionType] + " > " + LevelsLabel(level, sessionType));
	}

	public void LogCampaignUnlock(int sector, int level)
	{
		// Sector and level are appended to the action prefixes, so sector 2 and level 5 give
		// Sector Unlock 2 and Level Unlock 5.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatCampaignUnlock).SetEventAction(ActSectorUnlock  + sector).SetEventLabel(ActLevelUnlock + level));
		logWeeklyActivityCampaignUnlock(sector, level);
		Trace.Log("[Analytics] " + CatCampaignUnlock + " > " + ActSectorUnlock + sector + " > " + ActLevelUnlock + level);
	}

	int dayDifference()
	{
		System.DateTime installDay = SaveManager.Instance.GetInstallTime();
		System.DateTime currentDay = System.DateTime.Today;
		System.TimeSpan difference = currentDay - installDay;
		// Whole days between the stored install time and today's midnight, plus one. The install
		// day counts as day 1 and three days later as day 4; TimeSpan.Days drops partial days.
		return difference.Days + 1;
	}

	void logWeeklyActivity()
	{
		int daysSinceInstall = dayDifference();
		// Records one Daily Activity N action under Weekly Activity. The detailed daily helpers
		// call this first, then send their own hit with Daily Activity N as the category.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatWeekly).SetEventAction(CatDaily + daysSinceInstall));
		Trace.Log("[Analytics] " + CatWeekly + " > " + CatDaily + daysSinceInstall);
	}

	void logWeeklyActivityAlienSession(string name, int sessionType, int level)
	{
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();

		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		// Sends two hits for the same day: the mode played with its level band, then the alien
		// used.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction("Played " + types[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log("[Analytics] " + CatDaily + daysSinceInstall + " > Played " + types[sessionType] + " > " + LevelsLabel(level, sessionType));

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(ActUsedAlien).SetEventLabel(name));
		Trace.Log("[Analytics] " + CatDaily + daysSinceInstall + " > " + ActUsedAlien + " > " + name);
	}

	void logWeeklyActivityAlienBuy(string name, bool unlock, string label, int level, int price)
	{
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();

		if (unlock)
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(ActUnlockAlien + name).SetEventValue((long)price));
			Trace.Log("[Analytics] " + CatDaily + daysSinceInstall + " > " + ActUnlockAlien + name + " > " + price);
		}
		else
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(ActUpgradeAlien + name).SetEventLabel(label + " " + level).SetEventValue((long)price));
			Trace.Log("[Analytics] " + CatDaily + daysSinceInstall + " > " + ActUpgradeAlien + name + " > " + label + " " + level + " > " + price);
		}
	}

	void logWeeklyActivityCampaignUnlock(int sector, int level)
	{
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();
		
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(ActSectorUnlock  + sector).SetEventLabel(ActLevelUnlock + level));
		Trace.Log("[Analytics] " + CatDaily + daysSinceInstall + " > " + ActSectorUnlock + sector + " > " + ActLevelUnlock + level);
	}

	void logTotalAds(string provider)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatTotalAds).SetEventAction(ActAds).SetEventLabel(provider));
	}

	void logWeeklyActivityAds(string provider)
	{
		// Ad views are counted three ways: total ads by provider, a daily activity hit, and a
		// per-day Ads hit. Callers then add their own category on top.
		logTotalAds(provider);
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();
		
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(ActAds).SetEventLabel(provider));
	}

	public void LogContinueAds(string provider)
	{
		logWeeklyActivityAds(provider);
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatContinues).SetEventAction(ActAds).SetEventLabel(provider));
	}

	public void LogButtonAds(string provider)
	{
		logWeeklyActivityAds(provider);
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatButtonAds).SetEventAction(ActAds).SetEventLabel(provider));
	}

	void logWeeklyActivityIAPBuy(string label)
	{
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();
		
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(CatIAPBuy).SetEventLabel(label));
	}

	void logWeeklyActivityCoins(int sessionType, int coins)
	{
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();
		List<string> types = new List<string>();
		types.Add (AnalyticsManager.LabelEndless);
		types.Add (AnalyticsManager.LabelCampaign);
		types.Add (AnalyticsManager.LabelBoss);
		types.Add (AnalyticsManager.LabelAds);
		// Uses the same four-entry index as LogSessionCoins, so sessionType 3 reports Ads.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(CatCoinsFromGame).SetEventLabel(types[sessionType]).SetEventValue((long)coins));
	}

	public void LogFTUEGeneric(string action)
	{
		// Dropped outside the first session, as decided when the singleton was created.
		if (FirstTimeUserExp)
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatFTUE).SetEventAction(action));
			Trace.Log("[Analytics] [FTUE] " + CatFTUE + " > " + action);
		}
	}
	
	public void LogFTUEGeneric(string action, string label)
	{
		if (FirstTimeUserExp)
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatFTUE).SetEventAction(action).SetEventLabel(label));
			Trace.Log("[Analytics] [FTUE] " + CatFTUE + " > " + action + " > " + label);
		}
	}
	
	public void LogFTUEGeneric(string action, int value)
	{
		if (FirstTimeUserExp)
		{
			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatFTUE).SetEventAction(action).SetEventValue((long)value));
			Trace.Log("[Analytics] [FTUE] " + CatFTUE + " > " + action + " > " + value);
		}
	}

	public void LogBoostAds(string provider)
	{
		logWeeklyActivityAds(provider);
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatBoostAds).SetEventAction(ActAds).SetEventLabel(provider));
	}

	void logWeeklyActivityBoost(int time)
	{
		logWeeklyActivity();
		int daysSinceInstall = dayDifference();
		
		// The boost hour is sent as a string label, not as an event value.
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + daysSinceInstall).SetEventAction(ActBoostTime).SetEventLabel(time.ToString()));
	}

	public void LogBoostTime(int time)
	{
		logWeeklyActivityBoost(time);
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatBoostAds).SetEventAction(ActBoostTime).SetEventLabel(time.ToString()));
	}

	/// <summary>
	/// Logged directly, without the daily-activity hits that successful ad views get.
	/// </summary>
	public void LogFailedAds(string location, string provider)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatFailedAds).SetEventAction(location).SetEventLabel(provider));
		Trace.Log("[Analytics] " + CatFailedAds + " > " + location + " > " + provider);
	}
}
