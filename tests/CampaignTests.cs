/*
 * Tests the campaign's saga map: saved sector and level progress, the map screen and its level
 * list, and the post-level popup in a campaign game. SagaMapManager.Instance holds the progress.
 * SaveSectors writes it, and after SelfDestruct the next Instance is a new object, so reading it
 * back checks what the save really kept. BuildMapScreen and StartCampaignLevel build named
 * GameObject trees, and the tests read parts back by those names. Host.RunFrame, RunFrames and
 * RunSeconds advance the game loop between each action and the assertions that follow it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CampaignTests : GameTest
{
    [Fact]
    public void ProgressStartsAtSector1AndSurvivesASave()
    {
        SagaMapManager saga = SagaMapManager.Instance;
        // A fresh save holds 5 sectors of 11 levels each, and only sector 1 and its first level
        // are open.
        Assert.Equal(5, saga.Sectors.Count);
        Assert.All(saga.Sectors, s => Assert.Equal(11, s.levels.Count));
        Assert.True(saga.Sectors[0].unlocked && saga.Sectors[0].levels[0].unlocked);
        Assert.False(saga.Sectors[0].levels[1].unlocked || saga.Sectors[1].unlocked);
        Assert.Equal(1, saga.LastSector);

        // Gives three stars to levels 1 to 8 of sector 1, leaving levels 9 to 11 at zero, so the
        // average below rests on the empty levels too.
        for (int j = 0; j < 8; j++) saga.Sectors[0].levels[j].stars = 3;
        saga.Sectors[0].levels[2].score = 420;
        saga.Sectors[0].levels[2].unlocked = true;
        saga.Sectors[0].didDialog = true;
        saga.LastSector = 2;
        saga.SaveSectors();
        // Drops this instance, so that read below is built from what SaveSectors wrote.
        saga.SelfDestruct();

        SagaMapManager read = SagaMapManager.Instance;
        Assert.NotSame(saga, read);
        Assert.Equal(2, read.LastSector);
        Assert.Equal(420, read.Sectors[0].levels[2].score);
        Assert.True(read.Sectors[0].levels[2].unlocked && read.Sectors[0].didDialog);
        Assert.Equal(2, read.SectorAverageStars(0));   // 24 stars / 11 levels, floored
        // Sector 2 has no stars at all, so its average is 0.
        Assert.Equal(0, read.SectorAverageStars(1));
    }

    [Fact]
    public void UnlockSectorsOpensEverythingAndResetSectorsStartsOver()
    {
        SagaMapManager saga = SagaMapManager.Instance;
        // After unlocking, LastSector is the fifth sector and every sector's lastLevel is 11, the
        // level count.
        saga.UnlockSectors();
        Assert.Equal(5, saga.LastSector);
        Assert.All(saga.Sectors, s => Assert.True(s.unlocked && s.lastLevel == 11 && s.levels.TrueForAll(l => l.unlocked)));

        saga.Sectors[0].levels[0].stars = 3;
        saga.SaveSectors();
        // The stars were saved just before the reset, so the reset has to clear saved progress and
        // not only the copy in memory.
        saga.ResetSectors();
        Assert.Equal(1, saga.LastSector);
        Assert.True(saga.Sectors[0].unlocked && saga.Sectors[0].levels[0].unlocked);
        Assert.Equal(0, saga.Sectors[0].levels[0].stars);
        Assert.False(saga.Sectors[0].levels[1].unlocked || saga.Sectors[4].unlocked);
    }

    [Fact]
    public void MapScreenOpensNodesUpToLastSectorAndANodeOpensItsLevels()
    {
        Prefabs.Register();
        SagaMapManager saga = SagaMapManager.Instance;
        // With LastSector 3, the map should open nodes 1 to 3 and mark node 3 as the current one.
        saga.LastSector = 3;
        saga.Sectors[0].didDialog = true;
        saga.Sectors[0].lastLevel = 3;
        // Every level of sector 1 gets 2 stars, so its average is 2 and the node shows two full
        // stars and one empty one.
        saga.Sectors[0].levels.ForEach(l => l.stars = 2);
        SagaMapHandler map = BuildMapScreen(out LevelSelectHandler select);

        Host.RunFrames(2);
        for (int i = 0; i < 5; i++)
        {
            Transform node = map.MapNodes[i].transform;
            // Nodes at index 0 to 2 (sectors 1 to 3) are clickable and show stars; only index 2,
            // which is LastSector, shows the Ring.
            Assert.Equal(i < 3, node.GetComponent<Button>().interactable);
            Assert.Equal(i < 3, node.Find("Stars").gameObject.activeSelf);
            Assert.Equal(i == 2, node.Find("Ring").gameObject.activeSelf);
        }
        Assert.Equal(new[] { "icon_star_sml_full", "icon_star_sml_full", "icon_star_sml_empty" }, StarSprites(map.MapNodes[0].transform.Find("Stars")));
        // Sector 2 has no stars yet, so all three of its small stars are empty.
        Assert.Equal(new[] { "icon_star_sml_empty", "icon_star_sml_empty", "icon_star_sml_empty" }, StarSprites(map.MapNodes[1].transform.Find("Stars")));
        Transform dot = map.MapNodes[1].GetComponent<MapNodeHandler>().NextDots.transform.GetChild(0);
        Assert.NotNull(dot.GetComponent<MapDotHandler>());
        // The first dot of node 2's trail is lit 1.5 s in and dark again a second later.
        Host.RunSeconds(1.5f);
        Assert.Equal("asset_tube_glow_on", dot.GetComponent<Image>().sprite.name);
        Host.RunSeconds(1f);
        Assert.Equal("asset_tube_glow_off", dot.GetComponent<Image>().sprite.name);

        // Clicking node 1 calls PopUpLevels(1) through the listener wired in BuildMapScreen.
        map.MapNodes[0].GetComponent<Button>().onClick.Invoke();
        Host.RunFrame();
        Assert.True(select.gameObject.activeSelf);
        Assert.True(map.MapNodes[0].transform.Find("Ring").gameObject.activeSelf);
        Transform levels = select.transform.Find("Levels");
        // The level list uses the large star sprites; level 3 has 2 stars and no lock because
        // sector 1's lastLevel is 3.
        Assert.Equal(new[] { "asset_star_full", "asset_star_full", "asset_star_empty" }, StarSprites(levels.Find("Level3")));
        Assert.False(levels.Find("Level3").Find("Lock").gameObject.activeSelf);
        // Level 4 is past lastLevel, so it shows its lock and its button is not interactable.
        Assert.True(levels.Find("Level4").Find("Lock").gameObject.activeSelf);
        Assert.False(levels.Find("Level4").GetComponent<Button>().interactable);

        select.PopDown();
        Assert.False(select.gameObject.activeSelf);
    }

    [Fact]
    public void BoughtSectorShowsItsIntroOnceAndALevelButtonStartsTheCampaignGame()
    {
        Prefabs.Register();
        Prefabs.RegisterDialog();
        // Sets the purchase flag so that sector 2 opens its level list instead of asking to buy
        // the story.
        SaveManager.Instance.SetStoryPurchased(true);
        SagaMapManager.Instance.Sectors[0].didDialog = true;
        // Opens levels 1 and 2 of sector 2; the Level2 button clicked below depends on this.
        SagaMapManager.Instance.Sectors[1].lastLevel = 2;
        BuildMapScreen(out LevelSelectHandler select);
        Host.RunFrames(2);

        // Sector 2 has not shown its intro yet, so opening it should put a DialogBoxHandler on
        // Canvas and set didDialog.
        select.PopUpLevels(2);
        Host.RunFrame();
        Assert.True(select.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("Canvas").GetComponentInChildren<DialogBoxHandler>());
        Assert.True(SagaMapManager.Instance.Sectors[1].didDialog);
        select.PopDown();
        // Opening the same sector again must not add a second dialog box, because didDialog is now
        // set.
        select.PopUpLevels(2);
        Assert.Single(GameObject.Find("Canvas").GetComponentsInChildren<DialogBoxHandler>());

        // Goes through LevelSelectHandler.LoadLevel(2) for the sector last popped up, which is 2.
        select.transform.Find("Levels").Find("Level2").GetComponent<Button>().onClick.Invoke();
        Host.RunFrame();
        Assert.Equal(GameMode.CAMPAIGN, GameManager.Instance.Mode);
        Assert.Equal(2, GameManager.Instance.CurrentSector);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        // Level 2 is not the boss level, which the last test shows is level 11.
        Assert.False(GameManager.Instance.IsCampaignBoss());
        Assert.Equal(GameManager.GAME_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void UnpaidSectorAsksToBuyTheStoryAndStaysLocked()
    {
        Prefabs.Register();
        // The confirm popup is loaded from this asset path when the story has not been bought.
        Host.RegisterAsset("UI/Popup/PopupConfirm", Prefabs.Popup("PopupConfirm"));
        SagaMapManager.Instance.Sectors[0].didDialog = true;
        BuildMapScreen(out LevelSelectHandler select);
        Host.RunFrames(2);

        // The purchase flag is left unset here, so sector 2 should ask to buy the story instead of
        // opening its levels.
        select.PopUpLevels(2);
        Host.RunFrame();
        PopupConfirmHandler confirm = GameObject.Find("CanvasTransition").GetComponentInChildren<PopupConfirmHandler>();
        Assert.NotNull(confirm);
        // The level list stays hidden while the confirm popup is up.
        Assert.False(select.gameObject.activeSelf);

        // Confirming in this host leaves the story unbought: the popup is gone after 0.3 s, the
        // list stays closed, the Spinner is hidden again and no coins are added.
        confirm.OnConfirm();
        Host.RunSeconds(0.3f);
        Assert.True(confirm == null);
        Assert.False(SaveManager.Instance.GetStoryPurchased());
        Assert.False(select.gameObject.activeSelf);
        Assert.False(GameObject.Find("Canvas").transform.Find("Spinner").gameObject.activeSelf);
        Assert.Equal(0, SaveManager.Instance.GetCoins());
    }

    [Fact]
    public void ClearingLevel1_3WithThreeStarsPaysBonusUnlocksNextAndEndlessThenNextLoadsIt()
    {
        PostStoryHandler post = StartCampaignLevel(1, 3);
        // 250 points; with no continue and nobody left to rescue, this run should earn three
        // stars.
        GameManager.Instance.AddScore(250);

        // Ends the level through the post-level popup; the two seconds that follow let it finish
        // and save before the save is read back.
        post.OpenPopup(null, true);
        Host.RunSeconds(2f);
        // Reloads the progress from the save, so the asserts below check stored values and not the
        // live instance.
        SagaMapManager.Instance.SelfDestruct();
        SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors[0];
        Assert.Equal(3, sector.levels[2].stars);
        Assert.Equal(250, sector.levels[2].score);
        Assert.Equal(4, sector.lastLevel);
        Assert.True(sector.levels[3].unlocked);
        Assert.True(SaveManager.Instance.GetEndlessUnlocked());
        // Coins are the score plus a 100-coin bonus for the first three-star clear: 250 + 100 =
        // 350.
        Assert.Equal(250 + 100, SaveManager.Instance.GetCoins());
        // The best score is shown padded to six digits, "000250".
        Assert.Equal("250".PadLeft(6, '0'), PopupText("Best/Coins"));
        Assert.True(Popup("Next").activeSelf);

        // Next loads the level after this one, level 4 of the same sector.
        post.OnNextLevel();
        Host.RunFrame();
        Assert.Equal(4, GameManager.Instance.CurrentLevel);
        Assert.Equal(GameManager.GAME_SCENE, SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(0, true, false, 2)]    // a continue used: no second star, no bonus
    [InlineData(0, false, true, 2)]    // someone left to rescue: no third star
    [InlineData(3, false, true, 3)]    // fewer stars than before: the best stays
    [InlineData(3, false, false, 3)]   // three stars again: the bonus is paid only the first time
    public void StarsKeepTheBestAndTheBonusIsPaidOnceThenRestartReloadsTheLevel(int before, bool continued, bool rescueLeft, int stars)
    {
        PostStoryHandler post = StartCampaignLevel(2, 5);
        // The stars earned before this run vary by case, and the best score of 900 is above this
        // run's 300, so the saved score must stay 900 in every case.
        SagaMapManager.Instance.Sectors[1].levels[4].stars = before;
        SagaMapManager.Instance.Sectors[1].levels[4].score = 900;
        GameManager.Instance.AddScore(300);
        // An object tagged "Rescue" still in the scene counts as someone left to rescue.
        if (rescueLeft) new GameObject("Capsule").tag = "Rescue";
        if (continued)
        {
            // Continuing should respawn the alien at LastCheckpoint and make the main camera
            // follow the new alien.
            GameManager.Instance.LastCheckpoint = new Vector3(4f, 0.5f, 0f);
            post.OnContinue(null);
            Host.RunFrame();
            GameObject alien = GameObject.FindWithTag("Player");
            Assert.Equal(new Vector3(4f, 0.5f, 0f), alien.transform.position);
            Assert.Same(alien, GameObject.Find("Main Camera").GetComponent<CameraTarget>().targetObject);
        }

        post.OpenPopup(null, true);
        Host.RunSeconds(2f);
        Assert.Equal(stars, SagaMapManager.Instance.Sectors[1].levels[4].stars);
        Assert.Equal(900, SagaMapManager.Instance.Sectors[1].levels[4].score);
        // No case pays the bonus, so the coins equal the 300 points scored.
        Assert.Equal(300, SaveManager.Instance.GetCoins());
        Assert.False(SaveManager.Instance.GetEndlessUnlocked());

        // Restart reloads the same level, and the score starts over at 0.
        post.OnRestart();
        Host.RunFrame();
        Assert.Equal(5, GameManager.Instance.CurrentLevel);
        Assert.Equal(0, GameManager.Instance.GetCurrentScore());
        Assert.Equal(GameManager.GAME_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClearingTheBossLevelOpensTheNextSectorAndNextGoesToTheMap()
    {
        PostStoryHandler post = StartCampaignLevel(1, 11);
        // Level 11 is the sector's boss level.
        Assert.True(GameManager.Instance.IsCampaignBoss());

        post.OpenPopup(null, true);
        Host.RunSeconds(2f);
        SagaMapManager.Instance.SelfDestruct();
        // Clearing the boss moves LastSector on to 2 and opens sector 2 with its first level.
        Assert.Equal(2, SagaMapManager.Instance.LastSector);
        Assert.True(SagaMapManager.Instance.Sectors[1].unlocked && SagaMapManager.Instance.Sectors[1].levels[0].unlocked);

        post.OnNextLevel();
        Host.RunFrame();
        // After a boss, Next leads back to the map scene instead of another level.
        Assert.Equal("MapScreen", SceneManager.GetActiveScene().name);
    }

    // The map screen: "Canvas" holding the map's nodes (each with its dot trail) and the level list popup,
    // wired as the scene's buttons are, plus the "CanvasTransition" that popups go on.
    static SagaMapHandler BuildMapScreen(out LevelSelectHandler select)
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        // The Spinner starts hidden; the purchase test checks it is hidden again afterwards.
        Prefabs.Node(canvas, "Spinner").SetActive(false);
        new GameObject("CanvasTransition", typeof(RectTransform), typeof(Canvas));
        SagaMapHandler map = Prefabs.Node(canvas, "Map", typeof(SagaMapHandler)).GetComponent<SagaMapHandler>();
        LevelSelectHandler levels = Prefabs.Node(canvas, "LevelSelect", typeof(LevelSelectHandler)).GetComponent<LevelSelectHandler>();
        // One node per sector, 5 in all; only nodes 1 to 4 get a dot trail, since node 5 has no
        // next sector.
        for (int i = 1; i <= 5; i++)
        {
            GameObject node = Prefabs.Node(map.gameObject, "Node" + i, typeof(Image), typeof(Button), typeof(GenericButton), typeof(MapNodeHandler));
            foreach (string part in new[] { "Stars/1", "Stars/2", "Stars/3", "Image" }) Prefabs.Node(node, part, typeof(Image));
            Prefabs.Node(node, "Ring");
            Prefabs.Node(node, "Glow");
            if (i < 5)
            {
                GameObject dots = Prefabs.Node(map.gameObject, "Dots" + i);
                for (int d = 0; d < 3; d++) Prefabs.Node(dots, "Dot" + d, typeof(Image));
                node.GetComponent<MapNodeHandler>().NextDots = dots;
            }
            // Copies the loop variable, because a lambda captures the for variable itself and
            // would see its final value, 6, by the time a click runs.
            int sector = i;
            node.GetComponent<Button>().onClick.AddListener(() => levels.PopUpLevels(sector));
            map.MapNodes.Add(node);
        }
        for (int l = 1; l <= 11; l++)
        {
            // The "Levels/Level" path nests every button under one "Levels" node, which the tests
            // find with Find("Levels").
            GameObject button = Prefabs.Node(levels.gameObject, "Levels/Level" + l, typeof(Image), typeof(Button), typeof(LevelButtonHandler));
            foreach (string part in new[] { "1", "2", "3" }) Prefabs.Node(button, part, typeof(Image));
            Prefabs.Node(button, "Lock");
            // Each button is told its level number, 1 to 11.
            button.GetComponent<LevelButtonHandler>().Level = l;
            int level = l;
            button.GetComponent<Button>().onClick.AddListener(() => levels.LoadLevel(level));
        }
        // The list starts hidden; PopUpLevels shows it and PopDown hides it again.
        levels.gameObject.SetActive(false);
        select = levels;
        return map;
    }

    // The gameplay scene's UI as RandomMissionUI holds it, in a campaign level started from the level list.
    static PostStoryHandler StartCampaignLevel(int sector, int level)
    {
        Prefabs.Register();
        Prefabs.RegisterStarPop();
        Prefabs.RegisterAlien();
        // Starts the campaign game first and runs a frame so the game scene is loaded before its
        // UI is built below.
        GameManager.Instance.StartNewCampaignGame(sector, level);
        Host.RunFrame();

        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget));
        camera.tag = "MainCamera";
        GameObject transition = new GameObject("CanvasTransition", typeof(RectTransform), typeof(Canvas));
        Prefabs.Node(transition, "LoadingFade/Text", typeof(Text));
        GameObject popup = Prefabs.Node(transition, "Popup");
        // Parts of the in-game popups are built to the paths the test reads, such as
        // PostStoryPopup/Best/Coins and PostStoryPopup/Next.
        foreach (string part in new[] { "PowerUpPopup", "GameOverPopup", "PreAchievements", "PausePopup/Image/Sound/Image", "PausePopup/Image/Controls/Image" })
            Prefabs.Node(popup, part, typeof(Image));
        foreach (string part in new[] { "Score/Level", "Score/Coins", "Best/Level", "Best/Coins", "1/Text", "2/Text", "3/Text", "Bonus/Text" })
            Prefabs.Node(popup, "PostStoryPopup/" + part, typeof(Text));
        foreach (string part in new[] { "1", "2", "3", "Quit", "Restart", "Next", "Share" })
            Prefabs.Node(popup, "PostStoryPopup/" + part, typeof(Image));
        // The popup tree starts hidden until the level ends.
        popup.SetActive(false);
        GameObject gamepad = new GameObject("CanvasGamepad", typeof(RectTransform), typeof(Canvas));
        Prefabs.Node(gamepad, "Joy");
        Prefabs.Node(gamepad, "Controls", typeof(VirtualPadHandler));
        GameManager.Instance.GameStarted = true;   // preloaded and built: the room and its floor
        Prefabs.RegisterBullet();
        new GameObject("GameStage");
        new GameObject("AudioManager", typeof(AudioManager));
        // The room box spans y from -1 to 11 and x from -10 to 10; the floor is 1 high with its
        // top at y = 0, on the Obstacles layer.
        foreach (var (name, layer, y, h) in new[] { ("Room", "Rooms", 5f, 12f), ("Floor", "Obstacles", -0.5f, 1f) })
        {
            var box = new GameObject(name, typeof(BoxCollider2D));
            box.layer = LayerMask.NameToLayer(layer);
            box.transform.position = new Vector3(0f, y, 0f);
            box.GetComponent<BoxCollider2D>().size = new Vector2(20f, h);
        }
        // PostStoryHandler sits on CanvasUI beside GamePauseHandler, and the tests drive the
        // level's ending through it.
        GameObject ui = new GameObject("CanvasUI", typeof(RectTransform), typeof(Canvas), typeof(GamePauseHandler), typeof(PostStoryHandler));
        Prefabs.Node(ui, "Power List/Text", typeof(Text));
        Prefabs.Node(ui, "Power List", typeof(PowerListHandler));
        // Runs a frame so the new components start before the tests call them.
        Host.RunFrame();
        return ui.GetComponent<PostStoryHandler>();
    }

    static GameObject Popup(string path)
    {
        Transform t = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PostStoryPopup");
        // Walks each name in turn, so "Best/Coins" reads PostStoryPopup, then Best, then Coins; a
        // missing name leaves t null and the next step throws.
        foreach (string part in path.Split('/')) t = t.Find(part);
        return t.gameObject;
    }

    static string PopupText(string path) { return Popup(path).GetComponent<Text>().text; }

    static string[] StarSprites(Transform stars)
    {
        // Returns the sprite names of children "1", "2" and "3" in that order, so the tests can
        // compare all three stars at once.
        return new[] { "1", "2", "3" }.Select(n => stars.Find(n).GetComponent<Image>().sprite.name).ToArray();
    }
}
