/*
 * Runs the game-over flow. OpenPopup releases the last unit's input, saves score and level to the
 * endless or boss slots chosen by GameManager.Mode, fills GameOverPopup with current and best
 * results, pauses game time and scales the popup in. OnContinue resumes time, resets the camera
 * and continues the unit through GameManager, counting continues. OnRestart reloads or starts a
 * new game, and OnShare briefly rearranges the popup for ShareScreenHandler. Start must run first,
 * since every other method uses the popup and pause handler it finds by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverHandler : MonoBehaviour
{
    private GameObject _lastUnit;
    private GameObject _popup;

    private GamePauseHandler _pauseHandler;

    /// <summary>
    /// Set only in OpenPopup and cleared only in Start, so OpenPopup does its work once per
    /// component lifetime.
    /// </summary>
    private bool _didPopup;
    /// <summary>
    /// Number of OnContinue calls, read through GetContinues.
    /// </summary>
    private int _continues;

    private AppAds _ads;

    // Use this for initialization
    void Start()
    {
        // GameObject.Find returns null when CanvasTransition or CanvasUI is missing, and the
        // chained access then throws, so both objects must exist in the scene.
        _popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();

        _didPopup = false;
        _continues = 0;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenPopup(GameObject lastAlien)
    {
        // Later calls return at once, so repeated game-over triggers cannot save scores or pause a
        // second time.
        if (_didPopup)
        {
            return;
        }

        _didPopup = true;

        _lastUnit = lastAlien;

        if (_lastUnit != null)
        {
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }

        // Of these five child panels, only GameOverPopup is left active.
        _popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
        _popup.transform.Find("PausePopup").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").gameObject.SetActive(true);
        _popup.transform.Find("PostStoryPopup").gameObject.SetActive(false);
        _popup.transform.Find("PreAchievements").gameObject.SetActive(false);

        // Endless runs store both a last score and an endless high score; any other mode stores
        // only the boss high score.
        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            SaveManager.Instance.SetLastScore(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
            SaveManager.Instance.SetHighScoreEndless(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
        }
        else
        {
            SaveManager.Instance.SetHighScoreBoss(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
        }

        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            _popup.transform.Find("GameOverPopup").Find("Score").Find("Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_lvl") + " " + GameManager.Instance.CurrentLevel;
        }
        else
        {
            _popup.transform.Find("GameOverPopup").Find("Score").Find("Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_boss") + " " + GameManager.Instance.CurrentLevel;
        }

        string bonusText = "";
        // D6 zero-pads to six digits, e.g. 1234 becomes 001234; bonusText is empty, so nothing is
        // appended.
        _popup.transform.Find("GameOverPopup").Find("Score").Find("Coins").gameObject.GetComponent<Text>().text = GameManager.Instance.GetCurrentScore().ToString("D6") + bonusText;

        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            // Best level and score are read from SaveManager for the current mode, after the save
            // above.
            _popup.transform.Find("GameOverPopup").Find("Best").Find("Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_lvl") + " " + SaveManager.Instance.GetHighLvlEndless();
            _popup.transform.Find("GameOverPopup").Find("Best").Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetHighScoreEndless().ToString("D6") ?? "";
        }
        else
        {
            _popup.transform.Find("GameOverPopup").Find("Best").Find("Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_boss") + " " + SaveManager.Instance.GetHighLvlBoss();
            _popup.transform.Find("GameOverPopup").Find("Best").Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetHighScoreBoss().ToString("D6") ?? "";
        }


        if (GameManager.Instance.CoinMultiplier > 0.0f)
        {
        }

        // Web demo layout: hides the loading text, the title and the best panel, shows the Demo
        // panel and moves Score, Quit and Restart to fixed anchored positions.
        if (SaveManager.WebDemoMode)
        {
            GameObject.Find("RandomMissionUI").transform.Find("CanvasTransition").Find("LoadingFade").transform.Find("Text").gameObject.SetActive(false);

            _popup.transform.Find("GameOverPopup").Find("TitleImg").gameObject.SetActive(false);
            _popup.transform.Find("GameOverPopup").Find("Best").gameObject.SetActive(false);
            _popup.transform.Find("GameOverPopup").Find("Demo").gameObject.SetActive(true);

            _popup.transform.Find("GameOverPopup").Find("Score").GetComponent<RectTransform>().anchoredPosition = new Vector2(190.0f, -30.0f);

            _popup.transform.Find("GameOverPopup").Find("Quit").GetComponent<RectTransform>().anchoredPosition = new Vector2(130.0f, -185.0f);
            _popup.transform.Find("GameOverPopup").Find("Restart").GetComponent<RectTransform>().anchoredPosition = new Vector2(250.0f, -185.0f);
        }

        // Game time is paused before the popup appears; OnContinue is the call that resumes it.
        _pauseHandler.PauseGameTime(true);
        _popup.SetActive(true);

        // Scaling from zero to one over 0.15 s pops the panel in.
        GOMacros.SetScale(_popup.transform.Find("GameOverPopup").gameObject, 0.0f, 0.0f, 0.0f);
        LeanTween.scale(_popup.transform.Find("GameOverPopup").gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.15f);
    }

    public void OnContinue(GameObject lastAlien)
    {
        _lastUnit = lastAlien;
        if (_lastUnit != null)
        {
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }

        _pauseHandler.PauseGameTime(false);
        // The camera is reset to GameManager.LastCheckpoint before the unit is continued.
        GameObject.Find("Main Camera").GetComponent<CameraTarget>().ResetCamera(GameManager.Instance.LastCheckpoint);

        GameManager.Instance.ContinueAlien();

        ++_continues;
    }

    public void OnRestart()
    {
        // Scenes whose name contains Boss are just reloaded. Other scenes call OnGameOver first
        // and then restart by mode: the Tutorial scene reloads, other endless scenes start a new
        // endless game, BOSSRUSH starts a new boss game, and any other mode does nothing more.
        if (SceneManager.GetActiveScene().name.Contains("Boss"))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            GameManager.Instance.OnGameOver();

            if (GameManager.Instance.Mode == GameMode.ENDLESS)
            {
                if (SceneManager.GetActiveScene().name == "Tutorial")
                {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                }
                else
                {
                    GameManager.Instance.StartNewEndlessGame();
                }
            }
            else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
            {
                GameManager.Instance.StartNewBossGame();
            }
        }
    }

    public int GetContinues()
    {
        return _continues;
    }

    public void OnShare()
    {
        // Shows Ehdi and Links, shifts both popups 120 units right and hides Quit and Restart
        // before ShareScreenHandler.OnShare is called.
        GameObject ehdi = _popup.transform.Find("Ehdi").gameObject;
        GameObject links = _popup.transform.Find("Links").gameObject;

        ehdi.SetActive(true);
        links.SetActive(true);

        GOMacros.translateLocal(_popup.transform.Find("GameOverPopup").gameObject, 120.0f, 0.0f, 0.0f);
        GOMacros.translateLocal(_popup.transform.Find("PostStoryPopup").gameObject, 120.0f, 0.0f, 0.0f);

        _popup.transform.Find("GameOverPopup").Find("Quit").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").Find("Restart").gameObject.SetActive(false);

        _popup.transform.Find("GameOverPopup").gameObject.GetComponent<ShareScreenHandler>().OnShare();

        // After one second the lambda reverses each change: buttons back on, extras hidden and
        // both popups shifted back 120 units, for a net offset of zero.
        LeanTween.delayedCall(1.0f, () =>
        {
            _popup.transform.Find("GameOverPopup").Find("Quit").gameObject.SetActive(true);
            _popup.transform.Find("GameOverPopup").Find("Restart").gameObject.SetActive(true);

            links.SetActive(false);
            ehdi.SetActive(false);

            GOMacros.translateLocal(_popup.transform.Find("GameOverPopup").gameObject, -120.0f, 0.0f, 0.0f);
            GOMacros.translateLocal(_popup.transform.Find("PostStoryPopup").gameObject, -120.0f, 0.0f, 0.0f);
        });
    }
}
