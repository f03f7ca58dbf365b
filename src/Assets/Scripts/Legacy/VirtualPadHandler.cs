/*
 * Drives the first living, non-clone player character from keyboard keys and on-screen buttons.
 * Init reads the saved gamepad setting to choose between the "Controls" and "Joy" objects under
 * CanvasGamepad, sets the matching pause-popup image, and scales the pad to the screen's physical
 * size. Update and the button methods share _isMoving and _sign, and Update turns them into walk
 * or stop calls on the character's CharControl every frame. Most actions call findAlien first to
 * re-resolve the target, and Init must run before TogglePad because only Init assigns
 * _controlImage.
 */
using UnityEngine;

public class VirtualPadHandler : MonoBehaviour
{
    /// <summary>
    /// Cached target, replaced by findAlien whenever it is null, dead, or a clone (CloneNumber
    /// other than -1).
    /// </summary>
    GameObject FirstAlien = null;
    // Use this for initialization
    void Start ()
    {
        FirstAlien = null;
    }

    public void Init()
    {
        _controlImage = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PausePopup").Find("Image").Find("Controls").Find("Image").gameObject.GetComponent<UnityEngine.UI.Image>();
        _controls = GameObject.Find("CanvasGamepad").transform.Find("Controls").gameObject;
        _joy = GameObject.Find("CanvasGamepad").transform.Find("Joy").gameObject;

        // Exactly one of the two input objects is active, chosen by the saved setting.
        _controls.SetActive(SaveManager.Instance.GetGamepad());
        _joy.SetActive(!SaveManager.Instance.GetGamepad());

        if (_controls.activeSelf)
        {
            _controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_on_screen");
        }
        else
        {
            _controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_touch_screen");
        }

        if (!UnityEngine.Application.isMobilePlatform && !UnityEngine.Application.isEditor)
        {
            _controls.transform.localScale = Vector3.zero;
        }

        // Change the scale of the pad based on screen resolution/dpi
        float width = Screen.width;
        // Divides the diagonal in pixels by dpi to get the diagonal in inches, then scales the pad
        // by 3 inches over that diagonal.
        float height = Screen.height;
        float diag = Mathf.Sqrt(width * width + height * height);
        diag /= Screen.dpi;
        // Example: a 1280x720 screen at 367 dpi gives a diagonal of about 1469 px, or 4.0 inches,
        // so scl is 0.75; anything 5 inches or larger clamps to 0.6. If dpi is 0, diag becomes
        // infinite, scl becomes 0, and the clamp gives 0.6.
        float scl = 3.0f / diag;
        scl = Mathf.Max(0.6f, scl);
        scl = Mathf.Min(1.0f, scl);
        GOMacros.SetScale(_controls, scl, scl, 1.0f);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // http://docs.unity3d.com/ScriptReference/KeyCode.html
        bool KEYLeft = Input.GetKey("a") || Input.GetKey(KeyCode.LeftArrow);
        // Walking uses GetKey and so continues while the key is held, whereas switching uses
        // GetKeyDown and fires once per press.
        bool KEYRight = Input.GetKey("d") || Input.GetKey(KeyCode.RightArrow);
        bool KEYUp = Input.GetKeyDown("w") || Input.GetKeyDown(KeyCode.UpArrow); 
        bool KEYDown= Input.GetKeyDown("s") || Input.GetKeyDown(KeyCode.DownArrow);
        
        
        // Left wins when both directions are held in the same frame.
        if (KEYLeft)
        {
            findAlien();
            _isMoving = true;
            _sign = -1.0f;
        }
        else if (KEYRight)
        {
            findAlien();
            _isMoving = true;
            _sign = 1.0f;
        }

        if (KEYUp)
        {
            DoSwitchUp();
        }
        else if (KEYDown)
        {
            DoSwitchDown();
        }


        if (FirstAlien)
        {
            // Stop Walking
            if ((Input.GetKeyUp("a") || Input.GetKeyUp(KeyCode.LeftArrow)) && !KEYRight)
            {
                _isMoving = false;
            }
            else if ((Input.GetKeyUp("d") || Input.GetKeyUp(KeyCode.RightArrow)) && !KEYLeft)
            {
                _isMoving = false;
            }

            // Also applies moves started by DoLeft and DoRight, because all of them share
            // _isMoving and _sign.
            if (_isMoving)
            {
                FirstAlien.GetComponent<CharControl>().doButtonWalk(_sign);
                FirstAlien.GetComponent<CharControl>().doWalk();
            }
            else
            {
                FirstAlien.GetComponent<CharControl>().stopWalkSpeed();
            }

            if (FirstAlien.GetComponent<CharControl>().ReceiveButtonInput == false)
            {
                FirstAlien.GetComponent<CharControl>().ReceiveButtonInput = true;
            }
        }
        else
        {
            findAlien();
        }

        // Builds both PointerEnter entries once, the first time this runs; they are not attached
        // here, because DoLeft, DoRight and StopMove add and remove them.
        if(_leftSwipe == null && _rightSwipe == null)
        {
            _leftSwipe = new UnityEngine.EventSystems.EventTrigger.Entry();
            _leftSwipe.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
            _leftSwipe.callback.AddListener((eventData) => { DoLeft(); });
            _rightSwipe = new UnityEngine.EventSystems.EventTrigger.Entry();
            _rightSwipe.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
            _rightSwipe.callback.AddListener((eventData) => { DoRight(); });
        }
    }
    void findAlien()
    {
        // When the cached target is still usable it is kept; if no tagged object qualifies,
        // FirstAlien also stays unchanged.
        if (((FirstAlien == null)
            || (FirstAlien.GetComponent<Entity>().IsDead()))
            || (FirstAlien.GetComponent<CharControl>().CloneNumber != -1))
        {
            //  Find by tag Player, order by index, and take the first one that is alive and not a clone
            GameObject[] tempArray = GameObject.FindGameObjectsWithTag("Player");
            foreach(GameObject go in tempArray)
            {
                if (go.GetComponent<CharControl>() != null &&
                    !go.GetComponent<Entity>().IsDead()
                    && go.GetComponent<CharControl>().CloneNumber == -1)
                {
                    FirstAlien = go;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Swaps which input object is active, saves 1 for Controls or 0 for Joy, and makes the
    /// character's ReceiveButtonInput match.
    /// </summary>
    public void TogglePad()
    {
        findAlien();
        _controls = GameObject.Find("CanvasGamepad").transform.Find("Controls").gameObject;
        _joy = GameObject.Find("CanvasGamepad").transform.Find("Joy").gameObject;

        if (_controls.activeSelf)
        {
            _controls.SetActive(false);
            _joy.SetActive(true);
            FirstAlien.GetComponent<CharControl>().ReceiveButtonInput = false;
            SaveManager.Instance.SetGamepad(0);
        }
        else
        {
            _controls.SetActive(true);
            _joy.SetActive(false);
            FirstAlien.GetComponent<CharControl>().ReceiveButtonInput = true;
            SaveManager.Instance.SetGamepad(1);
        }

        if (_controls.activeSelf)
        {
            _controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_on_screen");
        }
        else
        {
            _controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_touch_screen");
        }
    }
    /// <summary>
    /// These entries move between the "Left" and "Right" children's EventTriggers to track which
    /// direction is current.
    /// </summary>
    UnityEngine.EventSystems.EventTrigger.Entry _leftSwipe = null;
    UnityEngine.EventSystems.EventTrigger.Entry _rightSwipe = null;
    public void StopMove()
    {
        findAlien();
        _isMoving = false;

        this.gameObject.transform.Find("Left").gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Remove(_leftSwipe);
        this.gameObject.transform.Find("Right").gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Remove(_rightSwipe);
    }
    
    /// <summary>
    /// Attaches the right entry so that sliding the pointer onto "Right" calls DoRight, and
    /// detaches the left one; DoRight mirrors this.
    /// </summary>
    public void DoLeft()
    {
        findAlien();
        _sign = -1.0f;
        _isMoving = true;

        this.gameObject.transform.Find("Left").gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Remove(_leftSwipe);
        this.gameObject.transform.Find("Right").gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(_rightSwipe);
    }

    public void DoRight()
    {
        findAlien();
        _sign = 1.0f;
        _isMoving = true;

        this.gameObject.transform.Find("Left").gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(_leftSwipe);
        this.gameObject.transform.Find("Right").gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Remove(_rightSwipe);
    }

    public void DoJump()
    {
        findAlien();
        FirstAlien.GetComponent<CharControl>().doJump(false);
    }

    public void DoSwitchUp()
    {
        findAlien();
        // After the swap the old target may be a clone, so the second findAlien picks up whichever
        // character now qualifies.
        if (FirstAlien) FirstAlien.GetComponent<CharControl>().cloneSwap(true);
        // Update the first alien since the player changed
        findAlien();
    }

    public void DoSwitchDown()
    {
        findAlien();
        if (FirstAlien) FirstAlien.GetComponent<CharControl>().cloneSwap(false);
        // Update the first alien since the player changed
        findAlien();
    }

    /// <summary>
    /// Shared by keyboard and button input; _sign is -1 for left and +1 for right.
    /// </summary>
    private bool _isMoving;
    private float _sign;

    private GameObject _controls;
    private GameObject _joy;
    private UnityEngine.UI.Image _controlImage;
}
