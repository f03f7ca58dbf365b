/*
 * Drives whole runs from the menu's UISceneHandler and GameManager: starting each game mode,
 * building the gameplay scene, taking the exit to the next level, and the continue popup after the
 * alien dies. Menu registers the prefabs and hooks Host.SceneLoaded so GameScene rebuilds the
 * gameplay objects every time that scene loads, including a restart or the next level. Tests then
 * advance simulated time and check the active scene, GameManager state, saved values and UI.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RunTests : GameTest
{
    // The gameplay scene as it holds its objects: the camera's handlers, the UI loader, the backgrounds, and the stage
    // with its preloader and a level plan without enemies, alarms, reactors or rescue
    static void GameScene()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioManager), typeof(CameraTarget), typeof(UISceneHandler), typeof(PreloaderFinished));
        camera.tag = "MainCamera";
        new GameObject("UILoader", typeof(RandomMissionUILoader));
        Prefabs.Node(new GameObject("CanvasBackground"), "Image", typeof(Image));
        Prefabs.Node(new GameObject("Backgrounds"), "roomQuad", typeof(MeshRenderer));
        var stage = new GameObject("GameStage", typeof(RoomManager), typeof(PreloadManager));
        RoomManager rooms = stage.GetComponent<RoomManager>();
        // With all biases at zero and no minimum of enemies, nothing spawns that could hurt or
        // divert the alien while the tests advance several seconds.
        rooms.EnemyBias = rooms.SensorBias = rooms.ReactorBias = rooms.RescueBias = 0f;
        rooms.EnemiesMin = 0;
    }

    // A run whose gameplay scene is built each time it loads, started from the menu camera's handler
    static UISceneHandler Menu()
    {
        Prefabs.Register();
        Prefabs.RegisterRandomMissionUI();
        Prefabs.RegisterAlien();
        Prefabs.RegisterBullet();
        Prefabs.RegisterLevel();
        Prefabs.RegisterPopupContinue();
        Prefabs.RegisterPopupShop();
        // This runs on every load of the gameplay scene, not just the first, which the exit and
        // restart tests depend on.
        Host.SceneLoaded += name => { if (name == GameManager.GAME_SCENE) GameScene(); };
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(UISceneHandler));
        camera.tag = "MainCamera";
        Host.SetActiveScene("MainMenu");
        return camera.GetComponent<UISceneHandler>();
    }

    // An endless run at its first level, played until the doors open
    static GameObject Playing()
    {
        Menu().StartEndlessGameManager();
        // Two seconds covers the preload and the opening doors, after which GameStarted is true.
        Host.RunSeconds(2f);
        return Leader();
    }

    static GameObject Leader()
    {
        // Single throws unless exactly one Player-tagged object takes input, so this also checks
        // that there is only one leader.
        return GameObject.FindGameObjectsWithTag("Player").Single(p => p.GetComponent<CharControl>().ReceivePlayerInput);
    }

    static Transform Child(string root, params string[] path)
    {
        Transform at = GameObject.Find(root).transform;
        // A wrong name makes Find return null, and the next step or the caller then throws.
        foreach (string name in path) at = at.Find(name);
        return at;
    }

    [Theory]
    [InlineData(GameMode.ENDLESS, 5, 1, 5, 2)]
    [InlineData(GameMode.BOSSRUSH, 5, 1, 1, 0)]
    [InlineData(GameMode.CAMPAIGN, 0, 2, 3, 1)]
    public void StartingARunSetsItUpAndLoadsTheGameplayScene(GameMode mode, int skipped, int sector, int level, int soldierLevel)
    {
        UISceneHandler menu = Menu();
        // Endless with 5 skipped levels starts at level 5 with soldier level 2. Boss rush starts
        // at level 1 with soldier level 0 despite the skip. A campaign uses its given sector 2 and
        // level 3, with soldier level 1.
        GameManager.Instance.SkippedLevels = skipped;
        if (mode == GameMode.ENDLESS) menu.StartEndlessGameManager();
        else if (mode == GameMode.BOSSRUSH) menu.StartBossGameManager();
        else GameManager.Instance.StartNewCampaignGame(sector, level);
        Host.RunFrame();

        GameManager run = GameManager.Instance;
        Assert.Equal(GameManager.GAME_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal((mode, sector, level, soldierLevel, 0), (run.Mode, run.CurrentSector, run.CurrentLevel, run.SoldierLevel, run.GetCurrentScore()));
        // The scene has loaded but the run has not started; that waits for the level build.
        Assert.False(run.GameStarted);
    }

    [Fact]
    public void BossRushCharacterSelectLoadsAfterTheDoorsClose()
    {
        UISceneHandler menu = Menu();
        menu.StartBossCharSelect();
        // At 0.4 seconds the menu is still active while the doors close. By 0.6 seconds
        // CharacterSelect has loaded with boss rush mode already set.
        Host.RunSeconds(0.4f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Host.RunSeconds(0.2f);
        Assert.Equal(("CharacterSelect", GameMode.BOSSRUSH), (SceneManager.GetActiveScene().name, GameManager.Instance.Mode));
    }

    [Fact]
    public void TheGameplaySceneBuildsTheLevelAndPutsTheStarterAtTheEntrance()
    {
        Menu().StartEndlessGameManager();
        Host.RunSeconds(0.1f);
        Assert.False(GameManager.Instance.GameStarted);
        // At 0.1 seconds the loading bar is still at zero.
        Assert.Equal(0f, Child("CanvasTransition", "LoadingFade", "Bar").localScale.x);

        Host.RunSeconds(2f);
        GameObject stage = GameObject.Find("GameStage");
        Assert.True(GameManager.Instance.GameStarted);
        // The room count varies between builds, hence a range rather than an exact number.
        Assert.InRange(stage.GetComponent<RoomManager>().RoomList.Count, 6, 11);
        Assert.Equal(stage.GetComponent<RoomManager>().EntrancePos, GameManager.Instance.LastCheckpoint);
        GameObject leader = Leader();
        Assert.Equal("Eddie", leader.name);
        Assert.Equal(GameManager.Instance.LastCheckpoint.x, leader.transform.position.x, 3);
        // The alien spawns at the checkpoint's x and no more than 3 units below it.
        Assert.InRange(GameManager.Instance.LastCheckpoint.y - leader.transform.position.y, 0f, 3f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.True(leader.GetComponent<CharControl>().enabled);
        Assert.Contains("PRELOAD END", Host.LogLines);
        Assert.False(Child("CanvasTransition", "LoadingFade").gameObject.activeSelf);
    }

    // Also on a stage without a transition canvas
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheExitLoadsTheNextLevelWithTheRunKept(bool transitionCanvas)
    {
        GameObject leader = Playing();
        // A score of 30 added here must still be there after the next level builds.
        GameManager.Instance.AddScore(30);
        GameObject exit = GameObject.Find("Exit");
        leader.transform.position = exit.transform.position;
        Host.RunFrames(2);
        // When this is false, the test covers doExit on a stage with the transition canvas hidden.
        GameObject.Find("CanvasTransition").SetActive(transitionCanvas);
        Assert.True(exit.GetComponent<PickUpExit>().doExit());

        Host.RunSeconds(1.4f);
        // After 1.4 seconds the run is on level 2 and the stages achievement counts one cleared
        // level. Two more seconds rebuild the scene and restart play.
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        Assert.Equal(1, SaveManager.Instance.LoadAchievementProgress(AchievementManager.ACHIEVEMENT_STAGES));
        Host.RunSeconds(2f);
        Assert.True(GameManager.Instance.GameStarted);
        Assert.Equal(30, GameManager.Instance.GetCurrentScore());
        Assert.Equal("Eddie", Leader().name);
    }

    [Theory]
    [InlineData("pay", 150, 50)]
    [InlineData("watch", 150, 150)]
    [InlineData("Tutorial", 0, 0)]
    public void AContinueBringsTheAlienBackAtTheLastCheckpoint(string how, int coins, int coinsLeft)
    {
        GameObject leader = Playing();
        // Traced: pay spends 100 of 150 and leaves 50. Watch uses a ready video and keeps all 150.
        // In the Tutorial no popup appears and the coins stay at 0.
        SaveManager.Instance.AddCoins(coins);
        AppAds.VideoReady = how == "watch";
        if (how == "Tutorial") Host.SetActiveScene("Tutorial");
        // The checkpoint is shifted so the x check compares against a position the test set
        // itself.
        GameManager.Instance.LastCheckpoint += new Vector3(1f, 0f, 0f);
        leader.GetComponent<Entity>().TakeDamage(1000, null, new GameObject("Soldier"));
        // 2.6 seconds lets the death play out and the continue popup appear.
        Host.RunSeconds(2.6f);

        GameObject popup = GameObject.Find("PopupContinue(Clone)");
        Assert.Equal(how == "Tutorial", popup == null);
        if (how == "pay") popup.GetComponent<PopupContinueHandler>().OnPay();
        if (how == "watch") popup.GetComponent<PopupContinueHandler>().OnWatch();
        Host.RunSeconds(0.3f);

        Assert.Null(GameObject.Find("PopupContinue(Clone)"));
        Assert.Equal(coinsLeft, SaveManager.Instance.GetCoins());
        Assert.Equal(GameManager.Instance.LastCheckpoint.x, Leader().transform.position.x, 3);
        // One continue is counted, and time scale is back to normal after the popup closes.
        Assert.Equal(1, GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().GetContinues());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void WithoutCoinsOrAdOnlyCancelIsLeftAndEndsTheRun()
    {
        GameObject leader = Playing();
        GameManager.Instance.AddScore(40);
        leader.GetComponent<Entity>().TakeDamage(1000, null, new GameObject("Soldier"));
        Host.RunSeconds(2.6f);
        PopupContinueHandler popup = GameObject.Find("PopupContinue(Clone)").GetComponent<PopupContinueHandler>();
        // With no coins and no ready video, the Ads button is disabled.
        Assert.False(popup.transform.Find("Image").Find("Ads").GetComponent<Button>().interactable);

        // Paying without enough coins opens the shop on top while the continue popup stays open.
        popup.OnPay();
        Host.RunSeconds(0.3f);
        Assert.NotNull(GameObject.Find("PopupShop(Clone)"));
        Assert.NotNull(GameObject.Find("PopupContinue(Clone)"));

        popup.OnCancel();
        Host.RunSeconds(0.3f);
        Assert.True(Child("CanvasTransition", "Popup", "GameOverPopup").gameObject.activeInHierarchy);
        // Cancelling ends the run. A score of 40 is shown padded to six digits and is saved as
        // last score, endless high score and coins.
        Assert.Equal("000040", Child("CanvasTransition", "Popup", "GameOverPopup", "Score", "Coins").GetComponent<Text>().text);
        Assert.Equal((40, 1, 40, 40), (SaveManager.Instance.GetLastScore(), SaveManager.Instance.GetLastLvl(), SaveManager.Instance.GetHighScoreEndless(), SaveManager.Instance.GetCoins()));

        // Restart reloads the gameplay scene, which the SceneLoaded hook rebuilds, starting a
        // fresh endless run at level 1 with score 0.
        GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().OnRestart();
        Host.RunSeconds(2f);
        Assert.Equal((GameMode.ENDLESS, 1, 0, true), (GameManager.Instance.Mode, GameManager.Instance.CurrentLevel, GameManager.Instance.GetCurrentScore(), GameManager.Instance.GameStarted));
    }
}
