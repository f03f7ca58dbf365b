/*
 * Runs the character selection scroller: a row of portrait buttons, an animated large character
 * display, and the sliding character and upgrade panels. ButtonSelect highlights one portrait and,
 * through selectItem, sends SetInfo and SetUpgrades by SendMessage to the Character Info and
 * Upgrade Info objects. DoUpgrade and DoCharSelect slide those two panels by 960 units to swap
 * which one is on screen, and tint the pod art. The selection is stored in static fields on
 * destroy and restored in Start, so it survives scene reloads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using System.Runtime.CompilerServices;

public class CharacterScrollerHandler : MonoBehaviour
{
	/// <summary>
	/// Static so the selection outlives this object. Written in OnDestroy and read in Start.
	/// </summary>
	public static int LastSelectedChar = 0;
	public static int LastListedChar = 1;

	/// <summary>
	/// Portrait buttons in character index order. A button's position in this array is the index
	/// passed to ButtonSelect and checked against the locked indices.
	/// </summary>
	public GameObject[] CharButtons;

	private GameObject _charInfo;
	private GameObject _upgradeInfo;
	private GameObject _charDisplay;
	private GameObject _content;

	private Vector3 _charStartPos;
	private Vector3 _upgradeStartPos;

	private int _lastSelected;
	private int _lastListed;

	/// <summary>
	/// Tint for an unlocked display: white on the character panel and grey while the upgrade panel
	/// is shown.
	/// </summary>
	private Color _displayColor = Color.white;
	private Sprite _selectSprite;
	private Sprite _deselectSprite;

	/// <summary>
	/// Large character sprites listed by character index. updateDisplay reads entry _lastSelected,
	/// so this order must match CharButtons.
	/// </summary>
	private List<Sprite> _displays;
	void Awake()
	{
		_selectSprite = Resources.Load<Sprite>("UI/Version6/btn_portrait_select");
		_deselectSprite = Resources.Load<Sprite>("UI/Version6/btn_portrait_unselected");

		_displays = new List<Sprite>();
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Eddie/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Rifle/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Missile/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Tank/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Sniper/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Energy/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Bomb/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Buzz/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Geist/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Razor/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Fire/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Tron/Character"));

		initIcons();
		demoButtons();
	}

	/// <summary>
	/// Shows the portrait of each unlocked character and replaces each locked one with a ? help
	/// icon. A locked image is hidden by scaling it to zero. The ? child is created only if it is
	/// absent, so repeated calls from UpdateLocked add no duplicates.
	/// </summary>
	private void initIcons()
	{

		GameObject content = gameObject.transform.Find("Viewport").Find("Content").gameObject;

		for (int index = 0; index < CharButtons.Length; index++)
		{
			GameObject g = CharButtons[index];
			GameObject i = g.transform.Find("Image").gameObject;

			if (GameManager.Instance.LockedAlienIndices().Contains(index) == false){
				GOMacros.SetScale(i, 1f, 1f, 1f);

				if (i.transform.parent.Find("?"))
				{
					Destroy(i.transform.parent.Find("?").gameObject);
				}
				Debug.Log("UNLOCKED " + index + " " + i.transform.parent.gameObject.name);
			}
			else
			{
				GOMacros.SetScale(i, 0f, 0f, 0f);
				if (i.transform.parent.Find("?")) continue;

				GameObject q = new GameObject();
				q.transform.SetParent(i.transform.parent);
				q.AddComponent<Image>();
				q.name = "?";

				q.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				GOMacros.SetScale(q, 1f, 1f, 1f);
				q.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/img_help");
				q.GetComponent<Image>().SetNativeSize();
			}
		}
	}

	/// <summary>
	/// Web demo only. In the CharacterSelect scene it hides the back button and shows the tutorial.
	/// In any scene it hides the coin purchase button and moves the coin panel to x = -152.
	/// </summary>
	private void demoButtons()
	{
		if (SaveManager.WebDemoMode)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "CharacterSelect")
			{
				GameObject.Find("Canvas").transform.Find("UIBackButton").gameObject.SetActive(false);
				GameObject.Find("Canvas").transform.Find("UITutorial").gameObject.SetActive(true);
			}
			
			GameObject uiCoins = GameObject.Find("UICoins");
			uiCoins.transform.Find("BuyCoins").gameObject.SetActive(false);

			Vector2 p = uiCoins.GetComponent<RectTransform>().anchoredPosition;
			p.x = -152;
			uiCoins.GetComponent<RectTransform>().anchoredPosition = p;
		}
	}

	void Start()
	{
		_content = gameObject.transform.Find("Viewport").Find("Content").gameObject;

		_charInfo = GameObject.Find("Character Info");
		_upgradeInfo = GameObject.Find("Upgrade Info");

		_charStartPos = _charInfo.GetComponent<RectTransform>().anchoredPosition3D;
		_upgradeStartPos = _upgradeInfo.GetComponent<RectTransform>().anchoredPosition3D;

		// Parks the upgrade panel 960 units to the right of its layout position. DoUpgrade and
		// DoCharSelect slide the panels between these two recorded start positions.
		_upgradeInfo.GetComponent<RectTransform>().anchoredPosition3D = _upgradeStartPos + new Vector3(960, 0, 0);

		// The display starts bobbing after 0.1 s.
		LeanTween.delayedCall(0.1f, () =>
		{
			initCharDisplay();
		});

		if (gameObject.GetComponent<ScrollFilmLayer>() != null)
		{
			gameObject.GetComponent<ScrollFilmLayer>().SnapToIndex(LastSelectedChar);
		}
		if (gameObject.GetComponent<CarouselFilmLayer>() != null)
		{
			gameObject.GetComponent<CarouselFilmLayer>().SnapToIndex(LastSelectedChar);
		}

		// With a ListPositionCtrl, the saved character is selected and, after 0.1 s, the list
		// moves by 4 - LastListedChar. The initial value 1 gives a move of 3. selectItem resets
		// _lastListed to 0, so once a selection has been saved the next start moves by 4.
		if (_content.GetComponent<ListPositionCtrl>())
		{
			ButtonSelect(LastSelectedChar);
			
			LeanTween.delayedCall(0.1f, () =>
			{
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "CharacterSelect")
				{
					_content.GetComponent<ListPositionCtrl>().moveContentBy (4 - LastListedChar);
				}
				else
				{
					_content.GetComponent<ListPositionCtrl>().moveContentBy (4 - LastListedChar);
				}
			});
		}

		// The rating popup opens on every start of the CharacterSelect scene outside web demo
		// mode.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "CharacterSelect" && SaveManager.WebDemoMode == false)
		{
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupRate"), new Vector3(0, 0, 0), new Quaternion());
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		}
	}

	private void initCharDisplay()
	{
		_charDisplay = GameObject.Find("Character Display");

		if (_charDisplay != null)
		{

			// The two actions call each other through setOnComplete. Because the closures capture
			// the variables, up sees down's final value. The display therefore keeps moving
			// between y 290 and y 270, taking 2 s each way.
			System.Action up = () =>{};
			System.Action down = () =>{};

			up = () =>
			{
				LeanTween.move(_charDisplay.GetComponent<RectTransform>(), new Vector3(0, 290, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(down);
			};
			
			down = () =>
			{
				LeanTween.move(_charDisplay.GetComponent<RectTransform>(), new Vector3(0, 270, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(up);
			};

			up();

		}
	}

	void Update()
	{
	}

	/// <summary>
	/// Records the choice, tells GameManager the starter and sends the index to both panels. The
	/// panels are looked up again if they are not cached yet. DontRequireReceiver lets a panel
	/// without SetInfo or SetUpgrades ignore the message.
	/// </summary>
	private void selectItem(GameObject item, int index)
	{
		_lastSelected = index;
		_lastListed = 0;

		GameManager.Instance.SetStarter(index);

		if (_charInfo == null)
		{
			_charInfo = GameObject.Find("Character Info");
		}

		if (_charInfo != null)
		{
			_charInfo.SendMessage("SetInfo", index, SendMessageOptions.DontRequireReceiver);
		}

		if (_upgradeInfo == null)
		{
			_upgradeInfo = GameObject.Find("Upgrade Info");
		}

		if (_upgradeInfo != null)
		{
			_upgradeInfo.SendMessage("SetUpgrades", index, SendMessageOptions.DontRequireReceiver);
		}

		if (_charDisplay == null)
		{
			_charDisplay = GameObject.Find("Character Display");
		}

		if (_charDisplay != null)
		{
			updateDisplay();
		}
	}

	/// <summary>
	/// Gives the button at index the select sprite and full colour, dims every other button to grey
	/// 64, then applies the selection.
	/// </summary>
	public void ButtonSelect(int index)
	{
		List<GameObject> items = new List<GameObject>();
		items.AddRange(CharButtons);

		GameObject targetItem = items[index];
		int i = 0;
		int item_i = 0;

		foreach (GameObject g in items)
		{
			if (g == targetItem)
			{
				g.GetComponent<Image>().sprite = _selectSprite;
				GOMacros.SetColor(g.transform.Find("Image").gameObject, 255, 255, 255, 255);
				item_i = i;
			}
			else
			{
				g.GetComponent<Image>().sprite = _deselectSprite;
				GOMacros.SetColor(g.transform.Find("Image").gameObject, 64, 64, 64, 255);
			}

			i++;
		}

		selectItem(targetItem, index);
	}

	/// <summary>
	/// Shows the selected character's sprite at native size. It is drawn black when the character
	/// is unavailable or locked in GameManager and also not unlocked in the save; otherwise it
	/// takes _displayColor.
	/// </summary>
	private void updateDisplay()
	{
		if (_charDisplay == null)
		{
			return;
		}
		_charDisplay.GetComponent<Image>().sprite = _displays[_lastSelected];
		_charDisplay.GetComponent<Image>().SetNativeSize();
		
		if ((SaveManager.CharacterAvailable(_lastSelected) == false || GameManager.Instance.LockedAlienIndices().Contains(_lastSelected)))
		{
			if (SaveManager.Instance.GetUnitUnlocked(_lastSelected) == true)
			{
				_charDisplay.GetComponent<Image>().color = _displayColor;
			}
			else
			{
				_charDisplay.GetComponent<Image>().color = Color.black;
			}
		}
		else
		{
			_charDisplay.GetComponent<Image>().color = _displayColor;
		}
	}

	/// <summary>
	/// SetUpgrades is sent first and, for a locked or unavailable character, calls DoCharSelect
	/// itself. Pod, glow and display are greyed only for a character that is available and not
	/// locked in GameManager.
	/// </summary>
	public void DoUpgrade()
	{
		_upgradeInfo.SendMessage("SetUpgrades", _lastSelected, SendMessageOptions.DontRequireReceiver);
		LeanTween.move(_charInfo.GetComponent<RectTransform>(), _charStartPos + new Vector3(960, 0, 0), 0.2f);
		LeanTween.move(_upgradeInfo.GetComponent<RectTransform>(), _upgradeStartPos, 0.2f);
		_displayColor = Color.grey;
		
		if (SaveManager.CharacterAvailable(_lastSelected) == false || GameManager.Instance.LockedAlienIndices().Contains(_lastSelected))
		{
		}
		else
		{
			LeanTween.color(gameObject.transform.parent.Find("Pod").GetComponent<RectTransform>(), _displayColor, 0.2f);
			LeanTween.color(gameObject.transform.parent.Find("Glow").GetComponent<RectTransform>(), _displayColor, 0.2f);
			LeanTween.color(gameObject.transform.parent.Find("Character Display").GetComponent<RectTransform>(), _displayColor, 0.2f);
		}
	}

	/// <summary>
	/// Reverses DoUpgrade. It refreshes the info panel, slides it back, parks the upgrade panel 960
	/// units to the right and restores the white tint for a selectable character.
	/// </summary>
	public void DoCharSelect()
	{
		_charInfo.SendMessage("SetInfo", _lastSelected, SendMessageOptions.DontRequireReceiver);
		LeanTween.move(_charInfo.GetComponent<RectTransform>(), _charStartPos, 0.2f);
		LeanTween.move(_upgradeInfo.GetComponent<RectTransform>(), _upgradeStartPos + new Vector3(960, 0, 0), 0.2f);
		_displayColor = Color.white;

		if (SaveManager.CharacterAvailable(_lastSelected) == false || GameManager.Instance.LockedAlienIndices().Contains(_lastSelected))
		{
		}
		else
		{
			LeanTween.color(gameObject.transform.parent.Find("Pod").GetComponent<RectTransform>(), _displayColor, 0.2f);
			LeanTween.color(gameObject.transform.parent.Find("Glow").GetComponent<RectTransform>(), _displayColor, 0.2f);
			LeanTween.color(gameObject.transform.parent.Find("Character Display").GetComponent<RectTransform>(), _displayColor, 0.2f);
		}
	}

	/// <summary>
	/// Saves the selection for the next Start.
	/// </summary>
	void OnDestroy()
	{
		LastSelectedChar = _lastSelected;
		LastListedChar = _lastListed;
	}

	/// <summary>
	/// Called after an unlock or a reset so that the display colour and the ? icons match the saved
	/// state.
	/// </summary>
	public void UpdateLocked()
	{
		updateDisplay();
		initIcons();
	}
}
