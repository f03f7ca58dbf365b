/*
 * Plays the main menu's intro animations and gates the two paid modes. Awake moves, hides or adds
 * objects and schedules LeanTween tweens to bring them back. Start shows the end-credits popup
 * when it is flagged, greys out locked mode buttons, and initialises services. The Endless and
 * Boss Rush handlers either start the mode or show a confirm popup whose yes-callback charges
 * coins, or opens the coin purchase when the player has too few.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuAnimator : MonoBehaviour
{

    void Awake()
    {
        moveChars();
        movePanes();
        buttonGlows();
    }

	// Use this for initialization
	void Start ()
    {
        // Show the end credits when they have been triggered
        if (SagaMapManager.Instance.TriggerPostCredits)
        {
            // SetParent keeps the world transform by default, which changes the local scale, so
            // the scale is reset to 1 afterwards.
            GameObject temp = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/7_EndCreds"));
            temp.transform.SetParent(GameObject.Find("Canvas").transform);
            GOMacros.SetScale(temp, 1.0f, 1.0f, 1.0f);
        }

        checkEndless();

        checkBoss();

        // Camera.main only finds a camera tagged MainCamera, and that camera must carry a
        // UISceneHandler.
        Camera.main.gameObject.GetComponent<UISceneHandler>().InitializeServices();
    }


    void buttonGlows()
    {
        // Each listed button gets a child "Glow" image that copies its sprite, uses the
        // buttonHexes material, and starts fully transparent.
        List<GameObject> _buttons = new List<GameObject>();
        _buttons.Add(gameObject.transform.Find("Left").Find("Story").gameObject);
        _buttons.Add(gameObject.transform.Find("Left").Find("Endless").gameObject);
        _buttons.Add(gameObject.transform.Find("Left").Find("Boss").gameObject);
        _buttons.Add(gameObject.transform.Find("Right").Find("Tutorial").gameObject);
        _buttons.Add(gameObject.transform.Find("Right").Find("Achievements").gameObject);
        _buttons.Add(gameObject.transform.Find("Right").Find("About").gameObject);

        foreach(GameObject button in _buttons)
        {
            GameObject glow = new GameObject();
            glow.transform.SetParent(button.gameObject.transform);
            glow.AddComponent<UnityEngine.UI.Image>();
            glow.name = "Glow";
            glow.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            glow.GetComponent<UnityEngine.UI.Image>().sprite = button.GetComponent<UnityEngine.UI.Image>().sprite;
            GOMacros.SetScale(glow, 1.0f, 1.0f, 1.0f);
            glow.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            glow.GetComponent<UnityEngine.UI.Image>().material = AssetManager.Instance.LoadMaterial("Particles/buttonHexes");
            glow.GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            // Both delegates are declared before either is given its real body, so each lambda can
            // capture the other variable; because closures capture variables rather than values,
            // the reassigned versions are what run.
            System.Action up = () =>
            {
            };

            System.Action down = () =>
            {
            };

            up = () =>
            {
                LeanTween.alpha(glow.GetComponent<RectTransform>(), 0.5f, 2.0f).setOnComplete(down);
            };

            down = () =>
            {
                LeanTween.alpha(glow.GetComponent<RectTransform>(), 0.0f, 2.0f).setOnComplete(up);
            };

            // Starts an endless 4-second cycle: fade to alpha 0.5 over 2 s, then back to 0 over 2
            // s.
            up();
        }
    }

    void movePanes()
    {
        Transform left = gameObject.transform.Find("Left");
        Vector2 transLeft = left.GetComponent<RectTransform>().anchoredPosition;
        // Each pane starts 500 units outside its resting spot (left pane left, right pane right)
        // and slides back over 0.5 s after a 0.3 s delay.
        left.GetComponent<RectTransform>().anchoredPosition = transLeft + new Vector2(-500.0f, 0.0f);
        LeanTween.move(left.GetComponent<RectTransform>(), transLeft, 0.5f).setDelay(0.3f);
        
        Transform right = gameObject.transform.Find("Right");
        Vector2 transRight = right.GetComponent<RectTransform>().anchoredPosition;
        right.GetComponent<RectTransform>().anchoredPosition = transRight + new Vector2(500.0f, 0.0f);
        LeanTween.move(right.GetComponent<RectTransform>(), transRight, 0.5f).setDelay(0.3f);
    }

    void moveChars()
    {
        List<GameObject> _chars = new List<GameObject>();
        _chars.Add(gameObject.transform.Find("Center").Find("Ehdi").gameObject);
        _chars.Add(gameObject.transform.Find("Center").Find("Raffa").gameObject);
        _chars.Add(gameObject.transform.Find("Center").Find("Queen").gameObject);
        _chars.Add(gameObject.transform.Find("Center").Find("Lucy").gameObject);
        _chars.Add(gameObject.transform.Find("Center").Find("Matta").gameObject);
        _chars.Add(gameObject.transform.Find("Center").Find("Ballsy").gameObject);

        List<Vector3> _ts = new List<Vector3>();

        foreach(GameObject character in _chars)
        {
            // Each character's authored position is remembered before it collapses to the centre,
            // so the tween can return it there.
            Vector2 pos = character.GetComponent<RectTransform>().anchoredPosition;
            _ts.Add(pos);
            character.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // Random.Range with floats includes both ends, so the delay falls between 0.6 and 1.2
            // s.
            float delay = Random.Range(0.3f, 0.9f) + 0.3f;
            character.GetComponent<UnityEngine.UI.Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            // The character fades from transparent to black, then to white 0.2 s later, while it
            // springs back elastically over 0.8 s.
            LeanTween.color(character.GetComponent<RectTransform>(), Color.black, 0.2f).setDelay(delay);
            LeanTween.color(character.GetComponent<RectTransform>(), Color.white, 0.2f).setDelay(delay + 0.2f);
            LeanTween.move(character.GetComponent<RectTransform>(), pos, 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(delay).setOnComplete(
                () =>
                {
                    // Adds hover behaviour only after the move finishes, so hovering cannot
                    // disturb the intro tween.
                    character.AddComponent<UIHover>();
                }
            );
        }

        GameObject title = gameObject.transform.Find("Center").Find("Title").gameObject;
        GOMacros.SetScale(title, 0.0f, 0.0f, 0.0f);
        // The title pops in at 0.3 s; the boost graphic follows at 0.9 s with the same elastic
        // scale.
        LeanTween.scale(title.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.3f);

        GameObject boost = gameObject.transform.Find("Center").Find("Boost").gameObject;
        GOMacros.SetScale(boost, 0.0f, 0.0f, 0.0f);
        LeanTween.scale(boost.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.9f);

    }

    // Called when the player selects endless mode
    public void DoCheckEndlessUnlock()
    {
        // If the endless mode has not been unlocked pay coins to unlock
        if(!SaveManager.Instance.GetEndlessUnlocked())
        {
            GameObject popupConfirm = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
            // Passing false keeps the prefab's local layout under CanvasTransition; the dialog is
            // then widened to 870.
            popupConfirm.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
            Vector2 sizeDelta = popupConfirm.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
            sizeDelta.x = 870;
            popupConfirm.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sizeDelta;
            popupConfirm.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_endlessbuy_title"), LocalizableText.getLocalTextAt("confirm_endlessbuy_mes"));
            // Only the yes-callback is given; the second callback is null.
            popupConfirm.GetComponent<PopupConfirmHandler>().SetCallBacks(payEndlessUnlock, null);
        }
        // Otherwise just start endless
        else
        {
            GameManager.Instance.Mode = GameMode.ENDLESS;
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("CharacterSelect");
        }
    }

    // Call back of the pop up
    void payEndlessUnlock()
    {
        int coins = SaveManager.Instance.GetCoins();
        // If you're too poor to pay
        if(coins < 5000)
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
        else
        {
            SaveManager.Instance.SetEndlessUnlocked(true);
            // A negative amount is used to deduct the price.
            SaveManager.Instance.AddCoins(-5000);
            GameManager.Instance.Mode = GameMode.ENDLESS;
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("CharacterSelect");
        }
    }

    void checkEndless()
    {
        // Get Endless button
        GameObject endless = gameObject.transform.Find("Left").Find("Endless").gameObject;
        
        // If unlocked, show it normally
        if(SaveManager.Instance.GetEndlessUnlocked())
        {
            GOMacros.SetColor(endless, 255, 255, 255, 255);
            endless.transform.Find("Lock").gameObject.SetActive(false);
        }
        // Otherwise make it greyed out
        else
        {
            // Locked buttons are tinted to 64 out of 255 on the colour channels, with full alpha,
            // and show their lock icon.
            GOMacros.SetColor(endless, 64, 64, 64, 255);
            endless.transform.Find("Lock").gameObject.SetActive(true);
        }
    }

    public void DoCheckBossRushUnlock()
    {
        // If the Boss Rush has not been unlocked pay coins to unlock
        if (!SaveManager.Instance.GetBossRushUnlocked())
        {
            GameObject popupConfirm = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
            popupConfirm.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
            Vector2 sizeDelta = popupConfirm.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
            sizeDelta.x = 870;
            popupConfirm.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sizeDelta;
            popupConfirm.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_bossbuy_title"), LocalizableText.getLocalTextAt("confirm_bossbuy_mes"));
            popupConfirm.GetComponent<PopupConfirmHandler>().SetCallBacks(payBossRushUnlock, null);
        }
        // Otherwise just start boss rush
        else
        {
            // Boss Rush does not set GameManager's Mode here and goes straight to character
            // selection.
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossCharSelect();
        }
    }

    // Call back of the pop up
    void payBossRushUnlock()
    {
        int coins = SaveManager.Instance.GetCoins();
        // If you're too poor to pay
        if (coins < 12000)
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
        else
        {
            SaveManager.Instance.SetBossRushUnlocked(true);
            SaveManager.Instance.AddCoins(-12000);
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossCharSelect();
        }
    }

    void checkBoss()
    {
        // Get Boss button
        GameObject boss = gameObject.transform.Find("Left").Find("Boss").gameObject;

        // If unlocked, show it normally
        if (SaveManager.Instance.GetBossRushUnlocked())
        {
            GOMacros.SetColor(boss, 255, 255, 255, 255);
            boss.transform.Find("Lock").gameObject.SetActive(false);
        }
        // Otherwise make it greyed out
        else
        {
            // Uses the same grey tint and lock icon as the Endless button when Boss Rush is not
            // unlocked.
            GOMacros.SetColor(boss, 64, 64, 64, 255);
            boss.transform.Find("Lock").gameObject.SetActive(true);
        }
    }

	// Update is called once per frame
	void Update ()
    {
	
	}
}
