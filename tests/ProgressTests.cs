/*
 * Exercises the daily coin boost button, achievement tiers and the achievements list, and the
 * analytics hits for screens and button presses. Each test builds only the objects it needs
 * through Host and Prefabs, advances simulated time, and then checks UI text, active flags, saved
 * values and the recorded analytics events. BoostButton, CrateInStage and AchievementList build
 * these setups, and Sdk, Logged, PopupTitle, TextOf and SlotNames read the results back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Daily boost, achievements and analytics.
public class ProgressTests : GameTest
{
    /// <summary>
    /// Looked up by the GAv4 object's name on every access, so after a scene load it returns the
    /// new scene's component. A test that needs the earlier instance must capture it first, as
    /// ScreensAndButtonsReachAnalytics does.
    /// </summary>
    static GoogleAnalyticsV4 Sdk { get { return GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>(); } }

    /// <summary>
    /// Matches category, action and label exactly and ignores the event value. Pass sdk to search
    /// an instance captured before a scene change.
    /// </summary>
    static bool Logged(string category, string action, string label, GoogleAnalyticsV4 sdk = null)
    {
        return (sdk ?? Sdk).Events.Any(e => e.GetEventCategory() == category && e.GetEventAction() == action && e.GetEventLabel() == label);
    }

    static string PopupTitle()
    {
        // Reads Image/Title under the first child of CanvasTransition. A missing child or node
        // throws here, which fails the test.
        return GameObject.Find("CanvasTransition").transform.GetChild(0).Find("Image").Find("Title").GetComponent<Text>().text;
    }

    // The main menu's boost button, wired to DoActivateBoost as the scene wires it.
    static Button BoostButton()
    {
        // The scene name matters because the button press is logged with the active scene as its
        // label, which is MainMenu in these tests.
        Host.SetActiveScene("MainMenu");
        Prefabs.Register();
        Host.RegisterAsset("UI/Popup/PopupNotif", Prefabs.Popup("PopupNotif"));
        Prefabs.RegisterNotifIcon();
        // CanvasTransition starts empty, so the first popup shown after a press becomes its first
        // child, which is the one PopupTitle reads.
        new GameObject("CanvasTransition", typeof(RectTransform));
        GameObject boost = Prefabs.Node(new GameObject("Canvas", typeof(RectTransform)), "Boost",
            typeof(Button), typeof(EventTrigger), typeof(GenericButton), typeof(AppAds), typeof(NotifIconHandler), typeof(DailyBoostHandler));
        // The handler writes the games-left message into this child Text, and the tests read it
        // back through GetComponentInChildren.
        Prefabs.Node(boost, "Text", typeof(Text));
        boost.GetComponent<Button>().onClick.AddListener(boost.GetComponent<DailyBoostHandler>().DoActivateBoost);
        return boost.GetComponent<Button>();
    }

    [Fact]
    public void BoostWithoutVideoSaysNoAdsAndGrantsNothing()
    {
        Button boost = BoostButton();
        // With no video ready, no NotifIcon clone has been added to the button by the time three
        // seconds have passed.
        Host.RunSeconds(3f);
        Assert.Null(boost.transform.Find("NotifIcon(Clone)"));

        boost.onClick.Invoke();
        Host.RunFrame();

        Assert.Equal("No Video", PopupTitle());
        // The boost still reports that it will reset, which means nothing was granted.
        Assert.True(DailyManager.Instance.GetGameBoostWillReset());
        Assert.True(Logged("Failed Ads", "Boost Ads", "Unity"));
        Assert.True(Logged("ButtonPress", "Boost", "MainMenu"));
    }

    [Fact]
    public void WatchedVideoGrantsThreeBoostedGamesAndAGameUsesOne()
    {
        // This is set before the button is built so the icon check during the next three seconds
        // sees a ready video.
        AppAds.VideoReady = true;
        Button boost = BoostButton();
        Host.RunSeconds(3f);
        Assert.NotNull(boost.transform.Find("NotifIcon(Clone)"));

        boost.onClick.Invoke();
        Host.RunSeconds(0.1f);

        Assert.Equal("Coin Boost!", PopupTitle());
        Assert.Null(boost.transform.Find("NotifIcon(Clone)"));
        // Watching grants three games. The notif icon is removed and the button is disabled while
        // the boost lasts.
        Assert.Equal("Coin Boost Active\nFor the next 3 Games", boost.GetComponentInChildren<Text>().text);
        Assert.False(boost.interactable);
        // The label is the current hour as a string, compared with DateTime.Now right after the
        // press.
        Assert.True(Logged("Boost Ads", "Boost Time", System.DateTime.Now.Hour.ToString()));

        GameManager.Instance.StartNewEndlessGame();
        Assert.Equal(1f, GameManager.Instance.CoinMultiplier);
        Assert.Contains(Sdk.Events, e => e.GetEventCategory() == "Start With Alien" && e.GetEventLabel() == "Endless" && e.GetEventValue() == 1);
        // Starting one endless game uses up one boost: 3 becomes 2 remaining, and the boost no
        // longer reports that it will reset.
        Assert.False(DailyManager.Instance.GetGameBoostWillReset());
        Assert.Equal(2, DailyManager.Instance.GetRemainingGameBoosts());
    }

    [Theory]
    [InlineData(1, "Coin Boost Active\nFor the next 2 Games", false)]
    [InlineData(2, "Coin Boost Active\nFor the next 1 Game", false)]
    [InlineData(3, "", true)]
    public void BoostButtonReadsTheGamesLeft(int played, string text, bool interactable)
    {
        // Resetting first gives the full three boosts, so playing 1, 2 or 3 games leaves 2, 1 or
        // 0. The count of 1 uses the singular "Game", and at 0 the text is empty and the button is
        // interactable again.
        DailyManager.Instance.ResetGameBoost();
        for (int i = 0; i < played; i++) DailyManager.Instance.ConsumeGameBoost();
        Button boost = BoostButton();
        Host.RunSeconds(0.1f);

        Assert.Equal(text, boost.GetComponentInChildren<Text>().text);
        Assert.Equal(interactable, boost.interactable);
    }

    static string TextOf(Transform slot, string child) { return slot.Find(child).GetComponent<Text>().text; }

    // A crate in the game stage, with CanvasUI's achievement notification; progress is read from the save at start.
    static GameObject CrateInStage(int objectsDestroyed)
    {
        // The progress is saved before init so that AchievementManager starts from
        // objectsDestroyed rather than from earlier progress.
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_OBJECTS, objectsDestroyed);
        AchievementManager.Instance.init();
        Host.SetActiveScene(GameManager.GAME_SCENE);
        Prefabs.Register();
        Prefabs.RegisterDrops();
        new GameObject("Main Camera", typeof(AudioManager)) { tag = "MainCamera" };
        var canvas = new GameObject("CanvasUI", typeof(RectTransform));
        // The notification slot and the AchievementUnlocked banner start inactive, so activeSelf
        // afterwards shows whether the hit raised them.
        GameObject notif = Prefabs.AchievementSlot();
        notif.name = "AchievementNotif";
        notif.transform.SetParent(canvas.transform, false);
        notif.SetActive(false);
        Prefabs.Node(canvas, "AchievementUnlocked").SetActive(false);
        var crate = new GameObject("Crate", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DestructibleLife));
        crate.transform.SetParent(new GameObject("GameStage").transform, false);
        // A health of 1 means a single OnHit destroys the crate, adding exactly one destroyed
        // object.
        crate.GetComponent<DestructibleLife>().Health = 1;
        Host.RunFrame();
        return crate;
    }

    [Fact]
    public void ReachingATierShowsItAndTheRunsEndPaysIt()
    {
        // 249 saved plus this crate gives 250, the first tier. The notification shows it against
        // the next goal as 250/500.
        CrateInStage(249).SendMessage("OnHit");
        Host.RunSeconds(0.5f);

        Transform canvas = GameObject.Find("CanvasUI").transform;
        Transform notif = canvas.Find("AchievementNotif");
        Assert.True(notif.gameObject.activeSelf);
        Assert.Equal("Wrecking Crew", TextOf(notif, "Name"));
        Assert.Equal("250/500", TextOf(notif, "Progress"));
        Assert.True(canvas.Find("AchievementUnlocked").gameObject.activeSelf);
        Assert.Equal(new[] { "DestroyObjects" }, GamesServicesManager.Instance.Increments);
        // The banner hides itself again before these extra 3.5 seconds run out.
        Host.RunSeconds(3.5f);
        Assert.False(canvas.Find("AchievementUnlocked").gameObject.activeSelf);

        // The tier's 250 coins and the stored progress of 250 are both checked after game over.
        GameManager.Instance.OnGameOver();
        Assert.Equal(250, SaveManager.Instance.GetCoins());
        Assert.Equal(250, SaveManager.Instance.LoadAchievementProgress(AchievementManager.ACHIEVEMENT_OBJECTS));
        Assert.Contains(Sdk.Events, e => e.GetEventCategory() == "Coins From Game Mode" && e.GetEventLabel() == "Endless 1 - 4" && e.GetEventValue() == 250);
    }

    [Theory]
    [InlineData(248, false, false, 0, 250)]
    [InlineData(19, true, false, 0, 250)]
    [InlineData(499, true, true, 500, 500)]
    [InlineData(509, false, false, 0, 500)]
    public void OnlyTiersAndEveryTenthStepBeforeTheLastTierNotify(int before, bool notified, bool unlocked, int coins, int nextGoal)
    {
        // Traced with one destroyed crate added: 248→249 is neither a tier nor a tenth step, so
        // nothing happens. 19→20 is a tenth step below the last tier, so it notifies without
        // unlocking or paying. 499→500 reaches the 500 tier, which unlocks and pays 500. 509→510
        // is a tenth step past 500, so it does not notify, and the nearest tier stays 500.
        CrateInStage(before).SendMessage("OnHit");
        Host.RunFrame();
        GameManager.Instance.OnGameOver();

        Transform canvas = GameObject.Find("CanvasUI").transform;
        Assert.Equal(notified, canvas.Find("AchievementNotif").gameObject.activeSelf);
        Assert.Equal(unlocked, canvas.Find("AchievementUnlocked").gameObject.activeSelf);
        // Each notification sends exactly one increment to the games services; a silent step sends
        // none.
        Assert.Equal(notified ? 1 : 0, GamesServicesManager.Instance.Increments.Count);
        Assert.Equal(coins, SaveManager.Instance.GetCoins());
        Assert.Equal(nextGoal, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_OBJECTS].nearestTier());
    }

    // The achievements list (UI/AchievementSlot under Viewport/Content), with some progress saved.
    static GameObject AchievementList(int sorting, GameObject parent = null)
    {
        // Civilians at 60, upgrades at 25 and bosses at 30 are saved before init. The other
        // achievements keep whatever the save already holds.
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_CIVILIANS, 60);
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_UPGRADES, 25);
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_BOSSES, 30);
        AchievementManager.Instance.init();
        Host.RegisterAsset("UI/AchievementSlot", Prefabs.AchievementSlot());
        var list = new GameObject("Achievements", typeof(RectTransform), typeof(ScrollRect), typeof(ScrollFilmLayer));
        if (parent != null) list.transform.SetParent(parent.transform, false);
        list.GetComponent<ScrollFilmLayer>().DrawImmediately = false;
        Prefabs.Node(list, "Viewport/Content");
        // The tests expect sorting 0 to list every achievement in a fixed order, 1 to list the
        // three closest to their goals, and 2 to list a random pick of unmet goals.
        list.AddComponent<AchievementLoader>().SortingType = sorting;
        return list;
    }

    static string[] SlotNames(GameObject list)
    {
        Transform content = list.transform.Find("Viewport").Find("Content");
        return Enumerable.Range(0, content.childCount).Select(i => TextOf(content.GetChild(i), "Name")).ToArray();
    }

    [Fact]
    public void ListShowsEveryAchievementInOrderWithItsProgress()
    {
        GameObject list = AchievementList(0);
        Host.RunSeconds(0.1f);

        Assert.Equal(new[] { "Exterminator", "Abductor", "Wrecking Crew", "Power Hungry", "Mod Collector", "Stage Master", "Boss Slayer" }, SlotNames(list));
        Transform content = list.transform.Find("Viewport").Find("Content");
        Transform civilians = content.GetChild(1), bosses = content.GetChild(6);
        // Civilians at 60 against a goal of 75 shows the 100-coin reward and a bar scale of 60/75
        // = 0.8.
        Assert.Equal("100", TextOf(civilians, "Coins"));
        Assert.Equal("60/75", TextOf(civilians, "Progress"));
        Assert.Equal(0.8f, civilians.Find("Bar").localScale.x, 3);
        // Bosses saved at 30 display as 25/25. The coin reward is blank with its background
        // hidden, and the bar turns green.
        Assert.Equal("", TextOf(bosses, "Coins"));
        Assert.False(bosses.Find("CoinsBG").gameObject.activeSelf);
        Assert.Equal("25/25", TextOf(bosses, "Progress"));
        Assert.Equal(Color.green, bosses.Find("Bar").GetComponent<Image>().color);
    }

    [Fact]
    public void ListByProgressShowsTheThreeClosest()
    {
        GameObject list = AchievementList(1);
        Host.RunSeconds(0.1f);

        Assert.Equal(new[] { "Boss Slayer", "Abductor", "Power Hungry" }, SlotNames(list));
    }

    [Fact]
    public void PreAchievementsPopupShowsRandomGoalsNotYetMet()
    {
        Host.SetActiveScene(GameManager.GAME_SCENE);
        var popup = Prefabs.Node(new GameObject("CanvasTransition", typeof(RectTransform)), "Popup");
        // The sibling popups exist so the test can check that opening this popup leaves PausePopup
        // inactive.
        foreach (string name in new[] { "PowerUpPopup", "PausePopup", "GameOverPopup" }) Prefabs.Node(popup, name);
        GameObject pre = Prefabs.Node(popup, "PreAchievements");
        // Together with bosses at 30 from AchievementList, these values leave civilians, upgrades
        // and the Mod Collector goal as the three expected unmet goals. Sorting the names removes
        // the random order before comparing.
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_ELIMINATE, 300);
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_OBJECTS, 500);
        SaveManager.Instance.SaveAchievementProgress(AchievementManager.ACHIEVEMENT_STAGES, 200);
        GameObject list = AchievementList(2, pre);
        // Both start inactive so that OpenPopup's activation and its scale-in can be observed.
        pre.SetActive(false);
        popup.SetActive(false);
        var handler = new GameObject("CanvasUI", typeof(RectTransform), typeof(PreAchievementsHandler)).GetComponent<PreAchievementsHandler>();
        Host.RunFrame();

        handler.OpenPopup();
        Host.RunSeconds(0.2f);

        Assert.True(popup.activeSelf);
        Assert.False(popup.transform.Find("PausePopup").gameObject.activeSelf);
        // After 0.2 seconds the popup has scaled up to full size.
        Assert.Equal(new Vector3(1f, 1f, 1f), pre.transform.localScale);
        Assert.Equal(new[] { "Abductor", "Mod Collector", "Power Hungry" }, SlotNames(list).OrderBy(n => n));
    }

    [Fact]
    public void ScreensAndButtonsReachAnalytics()
    {
        Host.SetActiveScene("MainMenu");
        Prefabs.Register();
        // Every loaded scene gets its own tagged camera with a UISceneHandler, so MapScreen has a
        // handler once the transition loads it.
        Host.SceneLoaded += scene => new GameObject("Main Camera", typeof(UISceneHandler)) { tag = "MainCamera" };
        var camera = new GameObject("Main Camera", typeof(UISceneHandler)) { tag = "MainCamera" };
        GameObject story = Prefabs.Node(new GameObject("Canvas", typeof(RectTransform)), "Story", typeof(Button), typeof(EventTrigger), typeof(GenericButton));
        story.GetComponent<Button>().onClick.AddListener(() => camera.GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen"));
        Host.RunFrame();
        // Captured now because Sdk resolves to MapScreen's component after the load.
        GoogleAnalyticsV4 menuSdk = Sdk;

        story.GetComponent<Button>().onClick.Invoke();
        Host.RunSeconds(0.6f);

        Assert.Equal(new[] { "MainMenu" }, menuSdk.Screens);
        Assert.True(Logged("ButtonPress", "Story", "MainMenu", menuSdk));
        Assert.Equal(new[] { "MapScreen" }, Sdk.Screens);
        TimingHitBuilder menuTime = Sdk.Timings.Last();
        Assert.Equal("ScreenDuration", menuTime.GetTimingCategory());
        Assert.Equal("MainMenu", menuTime.GetTimingName());
        // The menu's ScreenDuration is in milliseconds and falls within the 0.6 seconds advanced
        // after the press.
        Assert.InRange(menuTime.GetTimingInterval(), 500, 600);
    }
}
