/*
 * Drives the game's menus, pause, dialogs, cut scenes, rating and sharing inside a simulated Unity
 * host, moved forward with Host frame and time calls. The builders Common, MainMenu and GameScene
 * lay out the named objects the game's components look up, and they must run before the first Host
 * frame. Small helpers find objects by slash paths, read the camera's audio sources and press
 * Escape across two frames. Each test then calls public handler methods and advances simulated
 * time past animations. It then asserts on save data, the active scene, which objects are active,
 * and the recorded audio, URL and Android calls.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Shared by every test: Bgm() picks out the music source by comparing its clip to this exact
    /// instance, so each UIPlayBGM built here is given this object.
    /// </summary>
    static readonly AudioClip Music = new AudioClip { name = "bgm" };

    // What every screen holds: the analytics object, the popups it may open, "Main Camera" (UISceneHandler, AudioManager)
    // and CanvasTransition with the loading doors (LoadingTransition: DoorLeft, DoorRight, FadeLoad/{Dim, Text, Bar, BarBG}).
    static GameObject Common(string scene)
    {
        // The active scene is named first, so later SceneManager asserts can tell a load away from
        // it from staying put.
        Host.SetActiveScene(scene);
        Prefabs.Register();
        Prefabs.RegisterPopupShop();
        // Confirm and notification popups are served from these resource paths, and their
        // instances are later found under CanvasTransition as "PopupConfirm(Clone)" and
        // "PopupNotif(Clone)".
        Host.RegisterAsset("UI/Popup/PopupConfirm", Prefabs.Popup("PopupConfirm"));
        Host.RegisterAsset("UI/Popup/PopupNotif", Prefabs.Popup("PopupNotif"));
        // Bgm and OneShots look the camera up by the name "Main Camera", so both the name and the
        // tag matter here.
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(UISceneHandler), typeof(AudioManager)) { tag = "MainCamera" };
        var canvas = new GameObject("CanvasTransition", typeof(RectTransform));
        var doors = canvas.AddComponent<LoadingTransition>();
        doors.DoorLeft = Prefabs.Node(canvas, "DoorLeft", typeof(Image));
        doors.DoorRight = Prefabs.Node(canvas, "DoorRight", typeof(Image));
        doors.FadeLoad = Prefabs.Node(canvas, "FadeLoad", typeof(Image));
        // These children are set on no field of LoadingTransition; they exist only by name under
        // FadeLoad.
        foreach (string part in new[] { "Dim", "Bar", "BarBG" }) Prefabs.Node(doors.FadeLoad, part, typeof(Image));
        Prefabs.Node(doors.FadeLoad, "Text", typeof(Text));
        // The camera is returned so GameScene can add CameraTarget to it last, once the alien
        // prefab is registered.
        return cam;
    }

    // The MainMenu canvas: the panes and characters MainMenuAnimator moves (Endless and Boss with their Lock),
    // the best score (MainMenuScores, "High"), the coins and the music (UIPlayBGM).
    static MainMenuAnimator MainMenu()
    {
        Common("MainMenu");
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        // As in Unity, components under an inactive object are not woken until it is activated.
        // Keeping the canvas off delays MainMenuAnimator, MainMenuScores and UIPlayBGM until every
        // pane, lock and text below exists.
        canvas.SetActive(false);
        foreach (string part in new[] { "Left/Story", "Left/Endless", "Left/Boss", "Right/Tutorial", "Right/Achievements", "Right/About",
                                        "Center/Ehdi", "Center/Raffa", "Center/Queen", "Center/Lucy", "Center/Matta", "Center/Ballsy", "Center/Title", "Center/Boost" })
            Prefabs.Node(canvas, "Menu/" + part, typeof(Image));
        // Node is called again on paths that already exist ("Scores", "Menu"), and the asserts
        // find Left under the returned menu's transform. The builders therefore rely on Node
        // reusing existing path segments.
        foreach (string mode in new[] { "Endless", "Boss" }) Prefabs.Node(canvas, "Menu/Left/" + mode + "/Lock");
        Prefabs.Node(canvas, "Scores/High", typeof(Text));
        Prefabs.Node(canvas, "UICoins/Coins", typeof(Text));
        // MainMenuScores goes on Scores only after its High text child is in place.
        Prefabs.Node(canvas, "Scores", typeof(MainMenuScores));
        Prefabs.Node(canvas, "Music", typeof(UIPlayBGM)).GetComponent<UIPlayBGM>().Clip = Music;
        MainMenuAnimator menu = Prefabs.Node(canvas, "Menu", typeof(MainMenuAnimator)).GetComponent<MainMenuAnimator>();
        canvas.SetActive(true);
        return menu;
    }

    // The gameplay scene as the pause, the pad and the dialogs find it: the camera following the alien, the music,
    // CanvasUI (GamePauseHandler, Power List), the pause popup (hidden) with its Sound and Controls icons, CanvasGamepad with
    // the pad (Controls) and the joystick (Joy), GameStage holding the room and its floor, and the starter alien 6 (unarmed)
    // spawned by the game at (0, 0.5). Returns the alien.
    static GameObject GameScene()
    {
        // The game scene starts from the shared camera, doors and popup assets, and the gameplay
        // objects are added onto them.
        GameObject cam = Common(GameManager.GAME_SCENE);
        GameObject popup = Prefabs.Node(GameObject.Find("CanvasTransition"), "Popup");
        foreach (string part in new[] { "PowerUpPopup", "GameOverPopup", "PostStoryPopup", "PreAchievements" }) Prefabs.Node(popup, part);
        Prefabs.Node(popup, "PausePopup/Image/Sound/Image", typeof(Image));
        Prefabs.Node(popup, "PausePopup/Image/Controls/Image", typeof(Image));
        // The whole Popup container starts hidden; At still reaches its children because it uses
        // Transform.Find below the active CanvasTransition root.
        popup.SetActive(false);
        var pad = new GameObject("CanvasGamepad", typeof(RectTransform));
        foreach (string side in new[] { "Left", "Right" }) Prefabs.Node(pad, "Controls/" + side, typeof(EventTrigger));
        Prefabs.Node(pad, "Controls", typeof(VirtualPadHandler));
        Prefabs.Node(pad, "Joy");
        new GameObject("Music", typeof(UIPlayBGM)).GetComponent<UIPlayBGM>().Clip = Music;
        var canvasUI = new GameObject("CanvasUI", typeof(RectTransform), typeof(GamePauseHandler));
        Prefabs.Node(Prefabs.Node(canvasUI, "Power List", typeof(PowerListHandler)), "Text");
        var stage = new GameObject("GameStage");
        Box(stage, "Room", "Rooms", new Vector2(0f, 5f), new Vector2(20f, 12f));
        Box(stage, "Floor", "Obstacles", new Vector2(0f, -0.5f), new Vector2(20f, 1f));
        Prefabs.RegisterAlien();
        GameManager.Instance.GameStarted = true;
        cam.AddComponent<CameraTarget>();
        // The floor box is centred at y -0.5 and is 1 high, so its top is at y 0, half a unit
        // under the alien. The room spans x -10..10 and y -1..11, so it contains the spawn point.
        return Prefabs.Leader(6, new Vector3(0f, 0.5f, 0f));
    }

    static void Box(GameObject parent, string name, string layer, Vector2 position, Vector2 size)
    {
        // The layer comes from its name. Size is set on the collider, and position is set after
        // parenting, which makes it a world position.
        var box = new GameObject(name, typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer(layer) };
        box.GetComponent<BoxCollider2D>().size = size;
        box.transform.SetParent(parent.transform);
        box.transform.position = position;
    }

    /// <summary>
    /// Single throws unless exactly one camera source holds the Music clip, so every call also
    /// checks that the music is not duplicated.
    /// </summary>
    static AudioSource Bgm() { return GameObject.Find("Main Camera").GetComponents<AudioSource>().Single(s => s.clip == Music); }
    /// <summary>
    /// The recorded one-shot plays are summed over all camera sources, so a muted PlayOneShot shows
    /// up as no increase.
    /// </summary>
    static int OneShots() { return GameObject.Find("Main Camera").GetComponents<AudioSource>().Sum(s => s.OneShots.Count); }
    /// <summary>
    /// Throws if the Image has no sprite, so the icon asserts also check that a sprite was set.
    /// </summary>
    static string Icon(string path) { return At(path).GetComponent<Image>().sprite.name; }
    static GameObject At(string path)
    {
        // The first segment uses GameObject.Find, which sees only active objects. The rest use
        // Transform.Find, which also finds inactive children but only one level at a time. A
        // missing segment makes the next step throw.
        string[] parts = path.Split('/');
        Transform t = GameObject.Find(parts[0]).transform;
        foreach (string part in parts.Skip(1)) t = t.Find(part);
        return t.gameObject;
    }

    /// <summary>
    /// The key is held for one frame and released for one, so code reading a key-down sees exactly
    /// one press per call.
    /// </summary>
    static void Escape()
    {
        Host.SetKey(KeyCode.Escape, true);
        Host.RunFrame();
        Host.SetKey(KeyCode.Escape, false);
        Host.RunFrame();
    }

    [Fact]
    public void MainMenuShowsTheSaveGreysLockedModesAndStartsAnOpenEndlessBehindTheDoors()
    {
        // Score 1234 at level 9 is expected back as "LVL 9 - 001234", with the score zero-padded
        // to six digits.
        SaveManager.Instance.SetHighScoreEndless(1234, 9);
        SaveManager.Instance.SetEndlessUnlocked(true);
        // Mode starts as CAMPAIGN so the later assert shows that DoCheckEndlessUnlock switched it
        // to ENDLESS.
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        var loading = new Sprite("loading1", new Vector2(1f, 1f));
        // The loading art for stage 1 is expected on DoorRight once the doors close.
        Host.RegisterAsset("Sprites/Stages/Stage1/loading", loading);
        Transform panes = MainMenu().transform;
        // A second of simulated time lets the menu's entrance run before anything is read.
        Host.RunSeconds(1f);

        Assert.Equal("BEST SCORE:\nLVL 9 - 001234", GameObject.Find("High").GetComponent<Text>().text);
        Assert.Equal(1f, panes.Find("Left").Find("Endless").GetComponent<Image>().color.r);
        Assert.False(panes.Find("Left").Find("Endless").Find("Lock").gameObject.activeSelf);
        // The locked Boss pane is tinted to red 64/255 (about 0.251), checked to three decimals,
        // while the unlocked Endless pane keeps full red 1.
        Assert.Equal(64f / 255f, panes.Find("Left").Find("Boss").GetComponent<Image>().color.r, 3);
        Assert.True(panes.Find("Left").Find("Boss").Find("Lock").gameObject.activeSelf);
        Assert.True(Bgm().isPlaying && Bgm().loop);
        Assert.Equal(0.33f, Bgm().volume, 3);
        // The doors stay inactive until a mode is started.
        Assert.False(At("CanvasTransition/DoorLeft").activeSelf);

        panes.GetComponent<MainMenuAnimator>().DoCheckEndlessUnlock();
        // After 0.4 s the doors have closed: DoorLeft sits at x -448 (precision 0 compares whole
        // units), and the fade with its loading bar is up.
        Host.RunSeconds(0.4f);
        Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);
        Assert.Equal(-448f, At("CanvasTransition/DoorLeft").GetComponent<RectTransform>().anchoredPosition.x, 0);
        Assert.Same(loading, At("CanvasTransition/DoorRight").GetComponent<Image>().sprite);
        Assert.True(At("CanvasTransition/FadeLoad").activeSelf);
        // At 0.6 s in total, the next scene has been loaded.
        Host.RunSeconds(0.2f);
        Assert.Equal("CharacterSelect", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Endless goes from 5000 coins to 0, so it costs exactly 5000. Boss rush with 11999 keeps
    /// every coin.
    /// </summary>
    [Theory]
    [InlineData(false, 5000, 0, "CharacterSelect")]   // endless, enough coins: pays, unlocks and starts
    [InlineData(true, 11999, 11999, "MainMenu")]      // boss rush, short of 12000: the coin shop opens
    public void ALockedModeAsksToPayThenUnlocksOrOpensTheCoinShop(bool boss, int coins, int coinsLeft, string scene)
    {
        SaveManager.Instance.AddCoins(coins);
        MainMenuAnimator menu = MainMenu();
        // One frame lets the menu set itself up before the unlock check runs.
        Host.RunFrame();
        if (boss) menu.DoCheckBossRushUnlock(); else menu.DoCheckEndlessUnlock();
        // The confirm popup is instantiated during this frame.
        Host.RunFrame();
        GameObject confirm = At("CanvasTransition/PopupConfirm(Clone)");
        Assert.Equal(LocalizableText.getLocalTextAt(boss ? "confirm_bossbuy_title" : "confirm_endlessbuy_title"),
                     confirm.transform.Find("Image").Find("Title").GetComponent<Text>().text);

        // Confirming either buys (coins to 0 and the mode unlocked) or, when short, leaves coins
        // and lock as they were and opens PopupShop.
        confirm.GetComponent<PopupConfirmHandler>().OnConfirm();
        Host.RunSeconds(0.3f);
        Assert.Equal(coinsLeft, SaveManager.Instance.GetCoins());
        Assert.Equal(coinsLeft == 0, boss ? SaveManager.Instance.GetBossRushUnlocked() : SaveManager.Instance.GetEndlessUnlocked());
        Assert.Equal(coinsLeft != 0, GameObject.Find("PopupShop(Clone)") != null);
        // At 0.7 s in total, the bought Endless has loaded CharacterSelect, and the boss case is
        // still on MainMenu.
        Host.RunSeconds(0.4f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TitleScreenBuildsItsRoomsResetsTheWebDemoAndLoadsTheMainMenu()
    {
        Prefabs.Register();
        // Sixteen "dest_00" names (d 1..4, s 0..3) plus three light names make an atlas of 19
        // sprites for the title rooms.
        string[] art = Enumerable.Range(1, 4).SelectMany(d => Enumerable.Range(0, 4).Select(s => "dest_00" + d + s))
            .Concat(new[] { "light_0001", "light_0002", "light_flare" }).ToArray();
        Host.RegisterAsset("Atlases/Stage1Tiles", new Atlas { Items = art.Select(n => new Sprite(n, new Vector2(1f, 1f))).ToArray() });
        Host.RegisterAsset("Civilian", new GameObject("Civilian"));
        Host.RegisterAsset("Destructible", new GameObject("Destructible", typeof(SpriteRenderer), typeof(DestructibleLife), typeof(CameraParallax)));
        Host.RegisterAsset("LightFlare", new GameObject("LightFlare", typeof(SpriteRenderer)));
        Host.SetActiveScene("TitleScreen");
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var stage = new GameObject("GameStage");
        foreach (string part in new[] { "Room1", "Room2", "Room3", "4", "5", "6" }) new GameObject(part).transform.SetParent(stage.transform);
        new GameObject("Title", typeof(TitleLooper));
        // Coins and an upgrade keyed (3, 4) are planted so the web demo reset has something to
        // wipe.
        SaveManager.Instance.AddCoins(50000);
        SaveManager.Instance.AddUpgradeForUnit(3, 4);
        // WebDemoMode is static, so it is turned off in finally; otherwise a failing frame would
        // leave it on for later tests.
        SaveManager.WebDemoMode = true;
        try { Host.RunFrame(); }
        finally { SaveManager.WebDemoMode = false; }

        // A single frame is enough for the title to reset the save and load MainMenu: coins become
        // 2000, the upgrade goes to 0 and unit 11 is unlocked.
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(2000, SaveManager.Instance.GetCoins());
        Assert.Equal(0, SaveManager.Instance.GetUpgradeForUnit(3, 4));
        Assert.True(SaveManager.Instance.GetUnitUnlocked(11));
    }

    [Fact]
    public void SoundTogglesMuteAndUnmuteTheMusicAndEffectsAndPersist()
    {
        GameScene();
        // A separate settings toggle (SettingsAudio with its Image) is built beside the pause
        // popup, so both sound switches can be exercised.
        GameObject settings = Prefabs.Node(new GameObject("Canvas", typeof(RectTransform)), "Audio");
        Prefabs.Node(settings, "Image", typeof(Image));
        settings.AddComponent<SettingsAudio>();
        Host.RunFrame();
        Assert.True(Bgm().isPlaying);

        // Muting through the pause handler silences the listener, stops the music, drops new
        // one-shots, saves audio off and swaps the pause icon.
        GamePauseHandler.Instance.ToggleSound();
        AudioManager.Instance.PlayOneShot(new AudioClip());
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Bgm().isPlaying);
        Assert.Equal(0, OneShots());
        Assert.False(SaveManager.Instance.GetAudioOn());
        Assert.Equal("img_audio_off", Icon("CanvasTransition/Popup/PausePopup/Image/Sound/Image"));
        // The two presses open and close the pause.
        Escape();
        Escape();
        Assert.False(Bgm().isPlaying); // resuming from the pause keeps the music off

        // Unmuting through the other toggle shows that both switches act on the same saved state
        // and the same music.
        settings.GetComponent<SettingsAudio>().DoToggleSound();
        AudioManager.Instance.PlayOneShot(new AudioClip());
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(Bgm().isPlaying);
        Assert.Equal(1, OneShots());
        Assert.True(SaveManager.Instance.GetAudioOn());
        Assert.Equal("img_audio_on", Icon("Canvas/Audio/Image"));
    }

    [Fact]
    public void PadShowsAsGamepadSaysAndTogglesBetweenButtonsAndJoystick()
    {
        // Gamepad 0 saved means the joystick shows, the button pad is hidden and the pause icon
        // shows touch.
        SaveManager.Instance.SetGamepad(0);
        GameObject alien = GameScene();
        Host.RunFrame();
        Assert.False(At("CanvasGamepad/Controls").activeSelf);
        Assert.True(At("CanvasGamepad/Joy").activeSelf);
        Assert.Equal("img_touch_screen", Icon("CanvasTransition/Popup/PausePopup/Image/Controls/Image"));

        // TogglePad flips everything at once: pad shown, joystick hidden, the alien takes button
        // input, the choice is saved and the icon changes.
        At("CanvasGamepad/Controls").GetComponent<VirtualPadHandler>().TogglePad();
        Assert.True(At("CanvasGamepad/Controls").activeSelf);
        Assert.False(At("CanvasGamepad/Joy").activeSelf);
        Assert.True(alien.GetComponent<CharControl>().ReceiveButtonInput);
        Assert.True(SaveManager.Instance.GetGamepad());
        Assert.Equal("img_on_screen", Icon("CanvasTransition/Popup/PausePopup/Image/Controls/Image"));
    }

    [Fact]
    public void FirstRunAsksForTheControlsStoresTheChoiceAndGoesToTheTutorial()
    {
        // The menu is built only for its camera, doors and assets; the controls popup is built
        // alongside it.
        MainMenu();
        var menuSettings = new GameObject("Settings", typeof(RectTransform));
        // PopupControls starts hidden; with a fresh save, ControlInit has to show it on the first
        // frame.
        Prefabs.Node(menuSettings, "PopupControls").SetActive(false);
        Prefabs.Node(menuSettings, "Controls/Image", typeof(Image));
        Prefabs.Node(menuSettings, "Controls", typeof(SettingsControls));
        ControlInit init = menuSettings.AddComponent<ControlInit>();
        Host.RunFrame();
        Assert.True(At("Settings/PopupControls").activeSelf);

        // The toggle saves false and shows the touch icon before the popup is confirmed.
        At("Settings/Controls").GetComponent<SettingsControls>().DoToggleControls();
        Assert.False(SaveManager.Instance.GetGamepad());
        Assert.Equal("img_touch_screen", Icon("Settings/Controls/Image"));

        // DoKey saves gamepad true again and hides the popup, and the Tutorial scene follows 0.6 s
        // later.
        init.DoKey();
        Assert.True(SaveManager.Instance.GetGamepad());
        Assert.False(At("Settings/PopupControls").activeSelf);
        Host.RunSeconds(0.6f);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapePausesTheStageAndEscapeAgainResumesIt()
    {
        GameObject alien = GameScene();
        // A playing particle system and a 10 s LeanTween move under GameStage should both freeze
        // while paused.
        var sparks = new GameObject("Sparks", typeof(ParticleSystem));
        sparks.transform.SetParent(GameObject.Find("GameStage").transform);
        sparks.GetComponent<ParticleSystem>().Play();
        LeanTween.moveLocal(sparks, new Vector3(10f, 0f, 0f), 10f);
        Host.RunFrame();

        Escape();
        // The position is taken right after the pause, so any tween movement during the next 0.3 s
        // would fail the equality below.
        Vector3 at = sparks.transform.localPosition;
        Host.RunSeconds(0.3f);
        Assert.True(At("CanvasTransition/Popup/PausePopup").activeInHierarchy);
        // Scale (1, 1, 1) after 0.3 s means the popup's opening animation has finished.
        Assert.Equal(new Vector3(1f, 1f, 1f), At("CanvasTransition/Popup/PausePopup").transform.localScale);
        Assert.False(alien.GetComponent<CharControl>().enabled || alien.GetComponent<Entity>().enabled);
        Assert.False(alien.GetComponent<Animator>().enabled);
        Assert.False(sparks.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(at, sparks.transform.localPosition);
        Assert.False(Bgm().isPlaying);

        Escape();
        Host.RunSeconds(0.3f);
        // Resuming hides the whole Popup container, not only PausePopup.
        Assert.False(At("CanvasTransition/Popup").activeSelf);
        Assert.True(alien.GetComponent<CharControl>().enabled && alien.GetComponent<Entity>().enabled);
        Assert.True(alien.GetComponent<Animator>().enabled);
        Assert.True(sparks.GetComponent<ParticleSystem>().isPlaying);
        Assert.NotEqual(at, sparks.transform.localPosition);
        Assert.True(Bgm().isPlaying);
    }

    [Theory]
    [InlineData(GameMode.CAMPAIGN, "MapScreen")]
    [InlineData(GameMode.ENDLESS, "MainMenu")]
    public void QuittingCountsAPlayEndsTheRunAndLeaves(GameMode mode, string scene)
    {
        GameObject alien = GameScene();
        // The mode is set after the scene is built, and GameStarted is set again, so quitting
        // clearly clears it.
        GameManager.Instance.Mode = mode;
        GameManager.Instance.GameStarted = true;
        SaveManager.Instance.SetRatingPlays(3);
        Host.RunFrame();
        GamePauseHandler.Instance.OpenPopup();
        GamePauseHandler.Instance.QuitConfirm();
        Host.RunFrame();

        // Confirming quit counts a play (3 becomes 4) and ends the run at once. The alien's
        // controls stay enabled, and the scene for the mode is loaded after 0.7 s in total.
        At("CanvasTransition/PopupConfirm(Clone)").GetComponent<PopupConfirmHandler>().OnConfirm();
        Host.RunSeconds(0.2f);
        Assert.Equal(4, SaveManager.Instance.GetRatingPlays());
        Assert.False(GameManager.Instance.GameStarted);
        Assert.True(alien.GetComponent<CharControl>().enabled);
        Host.RunSeconds(0.5f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DialogsStackPauseTheGameAndTurnPagesOfThreeShortLines()
    {
        Prefabs.RegisterDialog();
        GameObject alien = GameScene();
        Host.RunFrame();
        GameObject canvas = GameObject.Find("CanvasUI");
        // Ten 9-character words, "word00001" to "word00010", joined by spaces.
        string text = string.Join(" ", Enumerable.Range(1, 10).Select(i => "word" + i.ToString("D5")));
        bool closed = false;
        DialogBoxHandler first = DialogManager.Instance.CreateDialog(canvas, "UI/Dialog/alienguy_ex1", text);
        first.AddCallback(() => closed = true);
        DialogBoxHandler second = DialogManager.Instance.CreateDialog(canvas, "UI/Dialog/alienguy_ex1", "Go!");
        Host.RunFrame();
        Text shown = first.transform.Find("Box").Find("Text").GetComponent<Text>();
        // The first page holds three lines of three words, each word preceded by a space; the
        // tenth word is left for the next page.
        Assert.Equal(" word00001 word00002 word00003\n word00004 word00005 word00006\n word00007 word00008 word00009", shown.text);
        // The second dialog is queued inactive while the first is shown, and the alien's controls
        // are off.
        Assert.False(second.gameObject.activeSelf);
        Assert.False(alien.GetComponent<CharControl>().enabled);

        first.AdvanceText();
        // The last page holds only the tenth word, still ending in a line break.
        Assert.Equal(" word00010\n", shown.text);
        first.AdvanceText();
        Host.RunSeconds(0.2f);
        // The comparison with null uses Unity's equality, which is true once the dialog object has
        // been destroyed; the callback has also run.
        Assert.True(closed && first == null);
        Assert.True(second.gameObject.activeSelf);
        // Controls stay off while the queued dialog is up and come back only after the last dialog
        // closes.
        Assert.False(alien.GetComponent<CharControl>().enabled);

        second.AdvanceText();
        Host.RunSeconds(0.2f);
        Assert.True(second == null);
        Assert.True(alien.GetComponent<CharControl>().enabled);
    }

    // A word as long as a line (a web address) takes a line of its own.
    [Fact]
    public void ADialogWordAsLongAsALineTakesALineOfItsOwn()
    {
        Prefabs.RegisterDialog();
        GameScene();
        Host.RunFrame();
        string address = "https://play.google.com/store/apps/details";
        DialogBoxHandler dialog = DialogManager.Instance.CreateDialog(GameObject.Find("CanvasUI"), "UI/Dialog/alienguy_ex1", "Visit " + address + " now");
        Host.RunFrame();
        // Every word keeps its leading space, and the breaks fall both before and after the long
        // word.
        Assert.Equal(" Visit\n " + address + "\n now", dialog.transform.Find("Box").Find("Text").GetComponent<Text>().text);
    }

    // A GAF clip of frames at 30 fps, with the sounds of its frames (PopupMovieSounds).
    static GameObject Clip(string name, uint frames, params MovieSounds[] sounds)
    {
        var clip = new GameObject(name, typeof(GAF.Core.GAFMovieClip));
        // The frame count sets how long the clip runs; MovieSounds entries tie a sound to a frame
        // number.
        clip.GetComponent<GAF.Core.GAFMovieClip>().framesCount = frames;
        clip.AddComponent<PopupMovieSounds>().SoundList = sounds;
        return clip;
    }

    [Fact]
    public void CutSceneClipsPlayInOrderWithTheirSoundsThenTheDialogShowsThenThePopupCloses()
    {
        Common("MapScreen");
        Prefabs.RegisterDialog();
        Host.RegisterAsset("UI/Dialog/CanvasDialog", new GameObject("CanvasDialog", typeof(RectTransform), typeof(Canvas)));
        AudioClip beep = new AudioClip { name = "beep" }, boom = new AudioClip { name = "boom" };
        Host.RegisterAsset("Movies/a", Clip("a", 6, new MovieSounds { Frame = 2, Sound = beep }));
        Host.RegisterAsset("Movies/b", Clip("b", 12, new MovieSounds { Frame = 1, Sound = boom }));
        var prefab = new GameObject("1_Test", typeof(RectTransform));
        Prefabs.Node(prefab, "Image");
        Prefabs.Node(prefab, "Dim", typeof(Image), typeof(Button));
        Host.RegisterAsset("UI/Popup/PopupMovie/1_Test", prefab);
        PopupMovieHandler handler = prefab.AddComponent<PopupMovieHandler>();
        handler.MoviePaths = new[] { "Movies/a", "Movies/b" };
        // The two movie entries are empty; the dialog key sits in the third place, after both
        // clips.
        handler.MovieDialog = new[] { "", "", "sector1_intro" };
        // The handler was added to the registered prefab, so the instance loaded through
        // AssetManager carries it with these settings.
        var movie = (GameObject)Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/1_Test"));
        movie.transform.SetParent(new GameObject("Canvas", typeof(RectTransform)).transform);

        // Times add up: at 0.6 s clip a plays and b waits inactive; at 0.85 s a is destroyed and b
        // plays.
        Host.RunSeconds(0.6f);
        Transform image = movie.transform.Find("Image");
        Assert.True(image.Find("a(Clone)").GetComponent<GAF.Core.GAFMovieClip>().isPlaying());
        Assert.False(image.Find("b(Clone)").gameObject.activeSelf);
        Host.RunSeconds(0.25f);
        Assert.Null(image.Find("a(Clone)"));
        Assert.True(image.Find("b(Clone)").GetComponent<GAF.Core.GAFMovieClip>().isPlaying());
        // Across all camera sources, the one-shots are beep then boom, in clip order.
        Assert.Equal(new[] { beep, boom }, GameObject.Find("Main Camera").GetComponents<AudioSource>().SelectMany(s => s.OneShots).Select(s => s.clip));

        Host.RunSeconds(0.4f);
        DialogBoxHandler dialog = GameObject.Find("CanvasDialog").GetComponentInChildren<DialogBoxHandler>();
        // The dialog text starts with a space and then the first word of the localized intro.
        Assert.StartsWith(" " + LocalizableText.getLocalTextAt("sector1_intro").Split(' ')[0], dialog.transform.Find("Box").Find("Text").GetComponent<Text>().text);
        // The dialog is paged until it is destroyed. The movie popup outlives it and closes on its
        // own within the next 1.2 s.
        while (dialog != null) { dialog.AdvanceText(); Host.RunSeconds(0.2f); }
        Assert.True(movie != null);
        Host.RunSeconds(1.2f);
        Assert.True(movie == null);
    }

    /// <summary>
    /// One frame after instantiation, Unity's null check on the returned object tells whether the
    /// popup removed itself as not due.
    /// </summary>
    static GameObject OpenRate()
    {
        var popup = (GameObject)Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupRate"));
        popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        Host.RunFrame();
        return popup;
    }

    [Fact]
    public void RateOpensTheStorePageAndNeverAsksAgain()
    {
        Common("CharacterSelect");
        Prefabs.RegisterPopupRate();
        SaveManager.Instance.SetRatingPlays(15);
        GameObject popup = OpenRate();
        popup.GetComponent<PopupRateHandler>().OnRate();
        Host.RunSeconds(0.2f);
        // Rating records the store URL that was opened and closes the popup.
        Assert.Equal("http://play.google.com/store/apps/details?id=com.vallalor.agentaliens", Application.OpenedURL);
        Assert.True(popup == null);

        SaveManager.Instance.SetRatingPlays(100);
        // Even with 100 plays, a popup that was rated removes itself right away.
        Assert.True(OpenRate() == null);
    }

    [Theory]
    [InlineData(15, 0, true)]
    [InlineData(14, 0, false)]
    [InlineData(7, 1, true)]     // asked again after "later"
    public void RatePopupShowsOnlyAfterEnoughPlays(int plays, int pending, bool shown)
    {
        Common("CharacterSelect");
        Prefabs.RegisterPopupRate();
        SaveManager.Instance.SetRatingPlays(plays);
        SaveManager.Instance.SetRatingPending(pending);
        // Fifteen plays are enough with nothing pending; fourteen are not; with one pending
        // request, seven plays suffice.
        Assert.Equal(shown, OpenRate() != null);
    }

    [Fact]
    public void ShareWritesTheScreenshotAndSharesItAndTheScoreThroughAndroid()
    {
        // A fresh temporary folder holds the screenshot, so the file check cannot see an earlier
        // run's file.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        GameScene();
        GameObject gameOver = At("CanvasTransition/Popup/GameOverPopup");
        gameOver.AddComponent<ShareScreenHandler>();
        var shareScore = new GameObject("ShareScore", typeof(ShareScoreHandler));
        Host.RunFrame();

        gameOver.GetComponent<ShareScreenHandler>().OnShare();
        // Three frames let the capture be written before the Android share intent is sent.
        Host.RunFrames(3);
        Assert.True(File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "lastScreenshot.png")));
        Assert.Contains(Host.AndroidCalls, c => c.method == "setType" && (string)c.args[0] == "image/png");
        Assert.Equal("startActivity", Host.AndroidCalls.Last().method);

        Host.AndroidCalls.Clear();
        shareScore.GetComponent<ShareScoreHandler>().OnShare();
        // The score share puts text containing the store host into an extra and ends with
        // startActivity.
        Assert.Contains(Host.AndroidCalls, c => c.method == "putExtra" && ((string)c.args[1]).Contains("play.google.com"));
        Assert.Equal("startActivity", Host.AndroidCalls.Last().method);
    }

    [Fact]
    public void ARefusedStoragePermissionShowsItsPopupAndSharesNothing()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // Refused makes the simulated permission request fail.
        UniAndroidPermission.Refused = true;
        Common(GameManager.GAME_SCENE);
        var share = new GameObject("GameOverPopup", typeof(ShareScreenHandler));
        Host.RunFrame();

        share.GetComponent<ShareScreenHandler>().OnShare();
        // Within 0.8 s a notification titled "Permission Denied" is shown, and no activity is
        // started.
        Host.RunSeconds(0.8f);
        GameObject notif = At("CanvasTransition/PopupNotif(Clone)");
        Assert.Equal("Permission Denied", notif.transform.Find("Image").Find("Title").GetComponent<Text>().text);
        Assert.DoesNotContain(Host.AndroidCalls, c => c.method == "startActivity");
    }

    // The user takes a while to grant the permission: the share goes out then, with no refusal shown.
    [Fact]
    public void AStoragePermissionGrantedAfterAWhileShares()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // Waits holds the answer back until Answer is called, so the refusal flag alone does not
        // decide the outcome.
        UniAndroidPermission.Refused = UniAndroidPermission.Waits = true;
        Common(GameManager.GAME_SCENE);
        var share = new GameObject("GameOverPopup", typeof(ShareScreenHandler));
        Host.RunFrame();

        share.GetComponent<ShareScreenHandler>().OnShare();
        Host.RunSeconds(2f);
        // The grant arrives after 2 s, and one more frame lets the share go out.
        UniAndroidPermission.Answer(true);
        Host.RunFrame();
        Assert.Null(GameObject.Find("PopupNotif(Clone)"));
        Assert.Equal("startActivity", Host.AndroidCalls.Last().method);
    }

    [Fact]
    public void TutorialProjectorOpensItsHintWhenThePlayerComesNearAndClosesWhenHeLeaves()
    {
        Prefabs.Register();
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        // The projector is built inactive and only switched on once its TextBox, Body and
        // behaviour are in place.
        var projector = new GameObject("Step1");
        projector.SetActive(false);
        var textBox = new GameObject("TextBox");
        textBox.transform.SetParent(projector.transform);
        textBox.transform.localScale = new Vector3(2f, 2f, 1f);
        var body = new GameObject("Body", typeof(SpriteRenderer), typeof(Animator));
        body.transform.SetParent(projector.transform);
        body.GetComponent<Animator>().enabled = false;
        projector.AddComponent<ProjectorBehaviour>();
        projector.SetActive(true);
        // The player is found through its "Players" layer; at x 1 it is near, and at x 6 it is
        // far.
        var player = new GameObject("Alien", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Players") };
        player.transform.position = new Vector3(1f, 0f, 0f);

        Host.RunSeconds(0.3f);
        // Coming near enables the body's Animator, plays proj_open, keeps the text box at its 2x
        // scale and puts a Portrait under TextBox.
        Assert.True(body.GetComponent<Animator>().enabled);
        Assert.Equal("proj_open", body.GetComponent<Animator>().PlayedState);
        Assert.Equal(new Vector3(2f, 2f, 1f), textBox.transform.localScale);
        Assert.Same(textBox.transform, GameObject.Find("Portrait").transform.parent);

        player.transform.position = new Vector3(6f, 0f, 0f);
        Host.RunSeconds(0.3f);
        // Leaving plays proj_close and collapses the text box to x scale 0. Transform.Find
        // searches direct children only, so the Portrait is now a direct child of the projector.
        Assert.Equal("proj_close", body.GetComponent<Animator>().PlayedState);
        Assert.Equal(0f, textBox.transform.localScale.x);
        Assert.NotNull(projector.transform.Find("Portrait"));
    }

    [Fact]
    public void BackButtonClosesTheOpenPopupFirstThenLeavesTheSceneOrAsksToQuitTheGame()
    {
        Common("MapScreen");
        Prefabs.RegisterPopupRate();
        ((GameObject)Resources.Load("UI/Popup/PopupRate")).AddComponent<AndroidBackButtonPopup>();
        // The back handler is added to the rate prefab, so each rate popup opened here closes on
        // Escape.
        SaveManager.Instance.SetRatingPlays(15);
        int clicks = 0;
        var back = new GameObject("Back", typeof(RectTransform), typeof(Button), typeof(AndroidBackButtonScene));
        back.GetComponent<Button>().onClick.AddListener(() => clicks++);
        GameObject rate = OpenRate();

        // The first back press closes the rate popup instead of clicking Back. It sets one pending
        // request and resets plays to 0.
        Escape();
        Host.RunSeconds(0.2f);
        Assert.True(rate == null);
        Assert.Equal(0, clicks);
        Assert.Equal(1, SaveManager.Instance.GetRatingPending());
        Assert.Equal(0, SaveManager.Instance.GetRatingPlays());

        // With no popup left, the next press clicks the scene's Back button.
        Escape();
        Assert.Equal(1, clicks);

        Host.SetActiveScene("MainMenu");
        Host.RunFrames(60);
        // On MainMenu, back asks to quit through a confirm popup; confirming requests the quit and
        // leaves the Back click count at 1.
        Escape();
        At("CanvasTransition/PopupConfirm(Clone)").GetComponent<PopupConfirmHandler>().OnConfirm();
        Host.RunSeconds(0.2f);
        Assert.True(Application.QuitRequested);
        Assert.Equal(1, clicks);
    }
}
