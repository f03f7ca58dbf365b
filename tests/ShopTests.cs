/*
 * Drives the character-select screen, the coin-shop popup and the skip-stage popup by calling the
 * handler methods their buttons call. Each scene is a hand-built tree whose nodes are named as the
 * handlers expect. CharacterSelect and Shop seed coins through SaveManager, register popup prefabs
 * through Popups, build the tree and then run Host time so start-up and opening tweens finish.
 * Opened popups are found under CanvasTransition. The tests check both SaveManager state and the
 * texts, colors and positions the handlers write, so renaming a node in a path string breaks a
 * lookup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Slot and Portrait are prefixes: an index is appended, giving names such as Upgrade3 and
    /// Alien7.
    /// </summary>
    const string Slot = "Upgrade Info/Scroll View/Viewport/Content/Upgrade";
    const string Portrait = "Character Scroller/Scroll View/Viewport/Content/Alien";

    // The popups these screens open, the camera and the transitions canvas.
    static void Popups()
    {
        Prefabs.Register();
        Prefabs.RegisterPopupShop();
        Prefabs.RegisterPopupRate();
        // The confirm and notification popups are plain Prefabs.Popup objects registered under
        // their UI/Popup resource paths.
        Host.RegisterAsset("UI/Popup/PopupConfirm", Prefabs.Popup("PopupConfirm"));
        Host.RegisterAsset("UI/Popup/PopupNotif", Prefabs.Popup("PopupNotif"));
        // Shop later calls BuyCoins on this camera's UISceneHandler to open the coin shop.
        new GameObject("Main Camera", typeof(UISceneHandler)).tag = "MainCamera";
        // Opened searches this object, so every popup check depends on it existing.
        new GameObject("CanvasTransition", typeof(RectTransform));
    }

    // The CharacterSelect scene's Canvas: coins, the scroller with 12 portraits, the info and upgrade panels, the skip popup (hidden).
    static void CharacterSelect(int coins)
    {
        // Coins are added before the tree is built.
        SaveManager.Instance.AddCoins(coins);
        Host.SetActiveScene("CharacterSelect");
        Popups();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        // The canvas is inactive while children are added and activated at the end; Unity runs no
        // Awake or OnEnable on inactive objects, so the handlers first see a complete tree.
        canvas.SetActive(false);
        Prefabs.Node(canvas, "UICoins/Coins", typeof(Text));
        foreach (string art in new[] { "Pod", "Glow", "Character Display" }) Prefabs.Node(canvas, "Character Scroller/" + art, typeof(Image));
        Prefabs.Node(canvas, "Character Scroller/PlayButton");
        // Twelve portraits, Alien0 to Alien11, each with an Image child. The same array is handed
        // to the scroller as CharButtons.
        GameObject[] portraits = Enumerable.Range(0, 12).Select(i => Prefabs.Node(canvas, Portrait + i, typeof(Image))).ToArray();
        foreach (GameObject p in portraits) Prefabs.Node(p, "Image", typeof(Image));
        Prefabs.Node(canvas, "Character Scroller/Scroll View/Viewport/Content", typeof(ListPositionCtrl));
        Prefabs.Node(canvas, "Character Scroller/Scroll View", typeof(CharacterScrollerHandler)).GetComponent<CharacterScrollerHandler>().CharButtons = portraits;
        foreach (string text in new[] { "NameBg/Name", "Description", "Image/UnlockButton/Sector", "Image/UnlockButton/Price" })
            Prefabs.Node(canvas, "Character Info/" + text, typeof(Text));
        Prefabs.Node(canvas, "Character Info/Image/UpgradesButton");
        Prefabs.Node(canvas, "Character Info/Image/Soon");
        Prefabs.Node(canvas, "Character Info", typeof(CharInfoHandler));
        // Seven slots, Upgrade0 to Upgrade6. Each has five level pips Levels/Image/1 to 5, a
        // Unique node and a BuyUpgrade button holding a price text and a Max text.
        for (int u = 0; u < 7; u++)
        {
            foreach (string text in new[] { "Name", "Description", "BuyUpgrade/Text", "BuyUpgrade/Max" }) Prefabs.Node(canvas, Slot + u + "/" + text, typeof(Text));
            foreach (string image in new[] { "Image", "BuyUpgrade/Image", "Levels/Image/1", "Levels/Image/2", "Levels/Image/3", "Levels/Image/4", "Levels/Image/5" })
                Prefabs.Node(canvas, Slot + u + "/" + image, typeof(Image));
            Prefabs.Node(canvas, Slot + u + "/Levels/Unique");
            Prefabs.Node(canvas, Slot + u + "/BuyUpgrade", typeof(Image), typeof(Button));
        }
        Prefabs.Node(canvas, "Upgrade Info/Scroll View", typeof(ScrollRect), typeof(ScrollFilmLayer));
        // Two CharInfoHandler panels: Character Info for the chosen alien and Upgrade Info for its
        // slots.
        Prefabs.Node(canvas, "Upgrade Info", typeof(CharInfoHandler));
        foreach (string part in new[] { "Blur", "Dim" }) Prefabs.Node(canvas, "SkipStage/" + part, typeof(Image));
        foreach (string text in new[] { "Level", "Coins" }) Prefabs.Node(canvas, "SkipStage/Image/" + text, typeof(Text));
        // The skip popup starts hidden; OnPopUp opens it.
        Prefabs.Node(canvas, "SkipStage", typeof(SkipStageHandler)).SetActive(false);
        canvas.SetActive(true);
        // 0.2 s of frames lets Start and any opening motion finish before the test acts.
        Host.RunSeconds(0.2f);
    }

    // The coin shop opened by the camera's BuyCoins over a canvas that shows the coins.
    static PopupShopHandler Shop(int coins)
    {
        SaveManager.Instance.AddCoins(coins);
        Popups();
        // A bare canvas holding only the coin text, so a purchase can be seen reaching the scene's
        // UICoins/Coins outside the popup.
        Prefabs.Node(new GameObject("Canvas", typeof(RectTransform)), "UICoins/Coins", typeof(Text));
        GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        Host.RunSeconds(0.2f);
        return Opened<PopupShopHandler>();
    }

    /// <summary>
    /// Returns the first T under CanvasTransition, or null when no such popup is open.
    /// </summary>
    static T Opened<T>() { return GameObject.Find("CanvasTransition").GetComponentInChildren<T>(); }
    static Transform At(string path, Transform from = null)
    {
        // Walks the path one name at a time from the given transform, or from the scene's Canvas.
        // Once a part is missing, the rest yields null instead of throwing, so At returns null for
        // an absent node such as a removed "?".
        Transform t = from ?? GameObject.Find("Canvas").transform;
        foreach (string part in path.Split('/')) t = t == null ? null : t.Find(part);
        return t;
    }
    static string TextAt(string path, Transform from = null) { return At(path, from).GetComponent<Text>().text; }
    /// <summary>
    /// Reads only the node's own active flag, not whether a parent is hidden.
    /// </summary>
    static bool Shown(string path) { return At(path).gameObject.activeSelf; }
    static CharacterScrollerHandler Scroller { get { return At("Character Scroller/Scroll View").GetComponent<CharacterScrollerHandler>(); } }
    static CharInfoHandler Panel(string name) { return At(name).GetComponent<CharInfoHandler>(); }

    /// <summary>
    /// Rows cover an unlocked alien, a locked one priced 500 as the first purchase, and alien 7,
    /// shown as "???" with neither play nor unlock.
    /// </summary>
    [Theory]
    [InlineData(0, "Eddie", true, false)]  // unlocked: play and upgrades
    [InlineData(1, "Rifle", false, true)]  // locked: unlock for 500
    [InlineData(7, "???", false, false)]   // not available
    public void CharacterSelectShowsTheChosenAlien(int index, string name, bool playable, bool buyable)
    {
        CharacterSelect(0);
        Scroller.ButtonSelect(index);

        Assert.Equal(name, TextAt("Character Info/NameBg/Name"));
        Assert.Equal(playable, Shown("Character Scroller/PlayButton"));
        Assert.Equal(playable, Shown("Character Info/Image/UpgradesButton"));
        Assert.Equal(buyable, Shown("Character Info/Image/UnlockButton"));
        if (buyable) Assert.Equal("500", TextAt("Character Info/Image/UnlockButton/Price"));
        // The display is tinted white for a playable alien and black otherwise.
        Assert.Equal(playable ? Color.white : Color.black, At("Character Scroller/Character Display").GetComponent<Image>().color);
        // A "?" child on the portrait marks any alien that is not playable.
        Assert.Equal(!playable, At(Portrait + index + "/?") != null);
        // Only the chosen portrait's image is white; the next one is tinted differently.
        Assert.Equal(Color.white, At(Portrait + index + "/Image").GetComponent<Image>().color);
        Assert.NotEqual(Color.white, At(Portrait + (index + 1) + "/Image").GetComponent<Image>().color);
    }

    [Fact]
    public void ConfirmedUnlockTakesThePriceAndRaisesTheNext()
    {
        // 600 coins: one unlock at 500 leaves 100, shown as 000100.
        CharacterSelect(600);
        Scroller.ButtonSelect(1);
        // DoUnlockWithConfirm only opens the confirm popup; nothing is charged until OnConfirm.
        Panel("Character Info").DoUnlockWithConfirm();
        Host.RunFrame();
        PopupConfirmHandler popup = Opened<PopupConfirmHandler>();
        Assert.Equal("Free Alien", TextAt("Image/Title", popup.transform));
        Assert.Equal("Free this alien for 500 coins?", TextAt("Image/Text", popup.transform));

        popup.OnConfirm();
        // 0.3 s lets the popup close and be destroyed, hence the == null check.
        Host.RunSeconds(0.3f);
        Assert.True(popup == null);
        Assert.True(SaveManager.Instance.GetUnitUnlocked(1));
        Assert.Equal(100, SaveManager.Instance.GetCoins());
        Assert.Equal("000100", TextAt("UICoins/Coins"));
        Assert.Equal(1250, SaveManager.Instance.GetAlienPrice());
        Assert.True(Shown("Character Scroller/PlayButton"));
        Assert.Null(At(Portrait + "1/?"));
        Transform next = At(Portrait + "2");   // still locked, under one "?"
        // Exactly one "?" child, so refreshing the portraits did not add a second one.
        Assert.Single(Enumerable.Range(0, next.childCount), i => next.GetChild(i).name == "?");
    }

    [Fact]
    public void UnlockCancelledOrShortOfCoinsTakesNothing()
    {
        // 400 is below the 500 price.
        CharacterSelect(400);
        Scroller.ButtonSelect(1);
        Panel("Character Info").DoUnlockWithConfirm();
        Host.RunFrame();
        // Cancel closes the popup and opens nothing else.
        Opened<PopupConfirmHandler>().OnCancel();
        Host.RunSeconds(0.3f);
        Assert.Null(Opened<PopupConfirmHandler>());
        Assert.Null(Opened<PopupShopHandler>());

        Panel("Character Info").DoUnlockWithConfirm();
        Host.RunFrame();
        // Confirming without enough coins opens the coin shop instead of unlocking, and the purse
        // stays at 400.
        Opened<PopupConfirmHandler>().OnConfirm();
        Host.RunSeconds(0.3f);
        Assert.NotNull(Opened<PopupShopHandler>());
        Assert.False(SaveManager.Instance.GetUnitUnlocked(1));
        Assert.Equal(400, SaveManager.Instance.GetCoins());
    }

    [Fact]
    public void UpgradesCostTheirPricesAndStopAtTheirCap()
    {
        // Slot 3's five prices, 100+300+700+1500+2500 = 5100, plus slot 0's single 750, leaving
        // exactly 0.
        CharacterSelect(5100 + 750);
        // DoUpgrade slides Character Info out to x 960, brings Upgrade Info to 0 and greys the
        // pod; DoCharSelect at the end reverses all three.
        Scroller.DoUpgrade();
        Host.RunSeconds(0.3f);
        Assert.Equal(new Vector3(960, 0, 0), At("Character Info").GetComponent<RectTransform>().anchoredPosition3D);
        Assert.Equal(Vector3.zero, At("Upgrade Info").GetComponent<RectTransform>().anchoredPosition3D);
        Assert.Equal(Color.grey, At("Character Scroller/Pod").GetComponent<Image>().color);

        CharInfoHandler upgrades = Panel("Upgrade Info");
        int coins = 5850;
        // The price text is read before each buy, and coins drop by that price each time.
        foreach (int price in new[] { 100, 300, 700, 1500, 2500 })
        {
            Assert.Equal(price.ToString(), TextAt(Slot + "3/BuyUpgrade/Text"));
            upgrades.DoUpgradeUnitSlot(3);
            Assert.Equal(coins -= price, SaveManager.Instance.GetCoins());
        }
        Assert.Equal("750", TextAt(Slot + "0/BuyUpgrade/Text"));
        // Slot 0 caps after one level and slot 3 after five. A capped slot shows MAX, and its
        // button stops being interactable.
        upgrades.DoUpgradeUnitSlot(0);
        Assert.Equal(0, SaveManager.Instance.GetCoins());
        foreach (int slot in new[] { 0, 3 })
        {
            Assert.Equal("MAX", TextAt(Slot + slot + "/BuyUpgrade/Max"));
            Assert.True(Shown(Slot + slot + "/BuyUpgrade/Max"));
            Assert.False(At(Slot + slot + "/BuyUpgrade").GetComponent<Button>().interactable);
        }
        Assert.Equal(new[] { 1, 5 }, new[] { 0, 3 }.Select(u => SaveManager.Instance.GetUpgradeForUnit(0, u)));
        // Filled pips use ui_progress_bar and empty ones ui_progress_bar_empty.
        Assert.Equal("ui_progress_bar", At(Slot + "3/Levels/Image/5").GetComponent<Image>().sprite.name);
        Assert.Equal("ui_progress_bar_empty", At(Slot + "4/Levels/Image/1").GetComponent<Image>().sprite.name);

        // With 0 coins the buy leaves the count at 0 and opens the coin shop instead.
        upgrades.DoUpgradeUnitSlot(4);
        Host.RunFrame();
        Assert.Equal(0, SaveManager.Instance.GetUpgradeForUnit(0, 4));
        Assert.NotNull(Opened<PopupShopHandler>());

        Scroller.DoCharSelect();
        Host.RunSeconds(0.3f);
        Assert.Equal(Vector3.zero, At("Character Info").GetComponent<RectTransform>().anchoredPosition3D);
        Assert.Equal(new Vector3(960, 0, 0), At("Upgrade Info").GetComponent<RectTransform>().anchoredPosition3D);
        Assert.Equal(Color.white, At("Character Scroller/Pod").GetComponent<Image>().color);
    }

    [Fact]
    public void ClosedStoreDisablesTheBuyButtonsAndAnUnpaidPurchaseGrantsNothing()
    {
        // IAPManager is not marked Initialized here, unlike the paid tests, so all six slot
        // buttons are disabled, both Button and GenericButton.
        PopupShopHandler shop = Shop(100);
        Assert.Equal("000100", TextAt("Image/Coins", shop.transform));
        Assert.Equal(4, At("Image/Scroll View/Viewport/Content", shop.transform).GetComponent<ListPositionCtrl>().ContentOffset);
        for (int i = 1; i <= 6; i++)
        {
            Transform button = At("Image/Scroll View/Viewport/Content/ShopSlot" + i + "/Button", shop.transform);
            Assert.False(button.GetComponent<Button>().interactable);
            Assert.False(button.GetComponent<GenericButton>().enabled);
        }

        // Calling the handler directly still tries the purchase; it fails, grants nothing, hides
        // the spinner and logs Purchase Fail.
        shop.OnBuyCoinPack1();
        Host.RunSeconds(0.2f);
        Assert.Equal(100, SaveManager.Instance.GetCoins());
        Assert.False(At("Spinner", shop.transform).gameObject.activeSelf);
        Assert.Contains(Host.LogLines, line => line.EndsWith("Purchase Fail"));

        // OnCancel closes the popup, which is destroyed within the following 0.2 s.
        shop.OnCancel();
        Host.RunSeconds(0.2f);
        Assert.True(shop == null);
    }

    [Theory]
    [InlineData("OnBuyCoinPack1", 3000)]
    [InlineData("OnBuyCoinPack2", 12000)]
    [InlineData("OnBuyCoinPack3", 50000)]
    public void PaidCoinPackGrantsItsCoins(string button, int coins)
    {
        // These two flags make the IAP manager report a successful purchase.
        IAPManager.Instance.Initialized = true;
        IAPManager.Instance.PurchasesSucceed = true;
        PopupShopHandler shop = Shop(100);
        // SendMessage calls the handler by its name, so one body covers all three packs.
        shop.gameObject.SendMessage(button);
        Host.RunSeconds(0.2f);
        Assert.Equal(100 + coins, SaveManager.Instance.GetCoins());
        // Both coin texts, the scene's and the popup's, show the new total zero-padded to six
        // digits.
        Assert.Equal((100 + coins).ToString("D6"), TextAt("UICoins/Coins"));
        Assert.Equal((100 + coins).ToString("D6"), TextAt("Image/Coins", shop.transform));
    }

    /// <summary>
    /// Every bundle grants the story and 50000 coins. Bundles 2 to 4 also unlock unit 5, bundles 3
    /// and 4 add five levels to its slot 3, and only bundle 4 unlocks alien 11. A slot of 0 marks a
    /// row whose button text is not checked.
    /// </summary>
    [Theory]
    [InlineData("OnBuyBundle1", "package_story_full_plus_50000_coins", 4, false, 0, false)]
    [InlineData("OnBuyBundle2", "package_unlock_story_plus_base_aliens_plus_50000_coins", 5, true, 0, false)]
    [InlineData("OnBuyBundle3", "package_story_full_plus_upgraded_base_aliens_plus_50000_coins", 6, true, 5, false)]
    [InlineData("OnBuyBundle4", "package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", 0, true, 5, true)]
    public void PaidBundleGrantsItsContentAndIsRestored(string button, string product, int slot, bool baseAliens, int upgrades, bool moreAliens)
    {
        IAPManager.Instance.Initialized = true;
        IAPManager.Instance.PurchasesSucceed = true;
        PopupShopHandler shop = Shop(0);
        shop.gameObject.SendMessage(button);
        // 0.5 s allows for the purchase, the grants and the confirm popup.
        Host.RunSeconds(0.5f);

        Assert.True(SaveManager.Instance.GetStoryPurchased());
        Assert.Equal(50000, SaveManager.Instance.GetCoins());
        Assert.Equal(baseAliens, SaveManager.Instance.GetUnitUnlocked(5));
        Assert.Equal(upgrades, SaveManager.Instance.GetUpgradeForUnit(5, 3));
        Assert.Equal(moreAliens, SaveManager.Instance.GetUnitUnlocked(11));
        // The bought product is afterwards reported as restored.
        Assert.True(IAPManager.Instance.GetProductRestored(product));
        if (slot > 0) Assert.Equal("Already\nPurchased", TextAt("Image/Scroll View/Viewport/Content/ShopSlot" + slot + "/Button/Text", shop.transform));
        Assert.Equal("Story Fully Unlocked!", TextAt("Image/Title", Opened<PopupConfirmHandler>().transform));
    }

    [Fact]
    public void SkippedStagesCostCoinsAndTheEndlessRunStartsThere()
    {
        // Rifle is unlocked first so the skip applies to a playable alien; 90 coins are 10 short
        // of the 100 that level 8 costs.
        SaveManager.Instance.SetUnitUnlocked(1, true);
        CharacterSelect(90);
        Scroller.ButtonSelect(1);
        SkipStageHandler skip = At("SkipStage").GetComponent<SkipStageHandler>();
        skip.OnPopUp();
        Host.RunSeconds(0.3f);
        // A negative skip from the start stays at level 01 for 0 coins; two skips of 4 reach level
        // 08 for 100 coins and set SkippedLevels.
        skip.OnSkip(-4);
        Assert.Equal("01", TextAt("SkipStage/Image/Level"));
        Assert.Equal("0", TextAt("SkipStage/Image/Coins"));
        skip.OnSkip(4);
        skip.OnSkip(4);
        Assert.Equal("08", TextAt("SkipStage/Image/Level"));
        Assert.Equal("100", TextAt("SkipStage/Image/Coins"));
        Assert.Equal(8, GameManager.Instance.SkippedLevels);

        // Short of coins, starting opens the coin shop and stays in CharacterSelect.
        skip.OnStartGame();
        Host.RunFrame();
        Assert.NotNull(Opened<PopupShopHandler>());
        Assert.Equal("CharacterSelect", SceneManager.GetActiveScene().name);

        SaveManager.Instance.AddCoins(10);
        // With 100 coins the start charges them all, loads the game scene at level 8 and logs the
        // alien, mode and level.
        skip.OnStartGame();
        Host.RunFrame();
        Assert.Equal(GameManager.GAME_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal(8, GameManager.Instance.CurrentLevel);
        Assert.Equal(0, SaveManager.Instance.GetCoins());
        Assert.Contains(Host.LogLines, line => line.EndsWith("Start With Alien > Rifle > ENDLESS > 8"));
    }

    /// <summary>
    /// In campaign the skip popup hands over to MapScreen, in boss rush straight to the game scene;
    /// in both cases the mode is left as set.
    /// </summary>
    [Theory]
    [InlineData(GameMode.CAMPAIGN, "MapScreen")]
    [InlineData(GameMode.BOSSRUSH, GameManager.GAME_SCENE)]
    public void SkipPopupIsPassedOutsideEndless(GameMode mode, string scene)
    {
        CharacterSelect(0);
        GameManager.Instance.Mode = mode;
        At("SkipStage").GetComponent<SkipStageHandler>().OnPopUp();
        // 0.6 s covers the popup's opening and the scene change.
        Host.RunSeconds(0.6f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(mode, GameManager.Instance.Mode);
    }

    // Stands for the legacy shop's info panel: keeps what the item scroller sends it.
    class InfoProbe : MonoBehaviour
    {
        /// <summary>
        /// The receiving methods are private, so only a message sent by name reaches them.
        /// </summary>
        public GameObject Item;
        /// <summary>
        /// Stays -1 until a SetUpgrades message arrives.
        /// </summary>
        public int Index = -1;
        void SetInfo(GameObject item) { Item = item; }
        void SetUpgrades(int index) { Index = index; }
    }

    [Fact]
    public void LegacyShopScrollerSelectsTheClickedOrSnappedItem()
    {
        InfoProbe info = new GameObject("Shop Info").AddComponent<InfoProbe>();
        var scroller = new GameObject("Item Scroller", typeof(RectTransform));
        GameObject[] items = Enumerable.Range(0, 3).Select(i => Prefabs.Node(scroller, "Scroll View/Viewport/Content/Item" + i, typeof(Image), typeof(Button), typeof(ShopButtonHandler))).ToArray();
        GameObject film = Prefabs.Node(scroller, "Scroll View", typeof(ScrollRect), typeof(ScrollFilmLayer), typeof(ShopScrollerHandler));
        // One frame lets the scroller start with its three items.
        Host.RunFrame();

        // Clicking item 1 sends it and its index to the info object and shrinks the other items to
        // 0.9 scale.
        items[1].GetComponent<Button>().onClick.Invoke();
        Host.RunSeconds(0.2f);
        Assert.Same(items[1], info.Item);
        Assert.Equal(1, info.Index);
        Assert.Equal(new Vector3(0.9f, 0.9f, 1f), items[0].transform.localScale);

        // A snap selects the item the film rests on, here item 0, and shrinks item 1 in turn.
        film.GetComponent<ShopScrollerHandler>().OnScrollSnap(film.GetComponent<ScrollFilmLayer>());
        Host.RunSeconds(0.2f);
        Assert.Same(items[0], info.Item);
        Assert.Equal(0, info.Index);
        Assert.Equal(new Vector3(0.9f, 0.9f, 1f), items[1].transform.localScale);
    }
}
