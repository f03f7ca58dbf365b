/*
 * Drives the character info and upgrade panels of the character screen, reading and writing unit
 * state through SaveManager. The scroller sends SetInfo or SetUpgrades with a character index, and
 * each can store it in _currentIndex. The buy, unlock and reset actions then act on that index, so
 * one of those calls must run before these buttons do anything. Unlocking goes from
 * DoUnlockWithConfirm to a confirm popup and then doBuyUnitUnlock, while buying a level goes
 * through DoUpgradeUnitSlot. After a purchase or reset the coin label and panels are redrawn, and
 * for unlock and reset the scroller's UpdateLocked also refreshes the portraits.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Runtime.CompilerServices;

public class CharInfoHandler : MonoBehaviour
{
	/// <summary>
	/// Character index that purchases and resets act on. SetInfo records it only for a shown
	/// character, and SetUpgrades records it whenever it gets past its guards.
	/// </summary>
	private int _currentIndex;

	void Awake()
	{
	}

	void Start()
	{
		// Fills the coin counter on start. ToString("D6") zero-pads to six digits, so 1500 shows
		// as 001500, and purchases below rewrite the same label the same way.
		GameObject.Find("Canvas").transform.Find("UICoins").Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
	}

	void Update()
	{
	}

	/// <summary>
	/// Fills the name, description and action buttons for a character index. The scroller sends
	/// this by SendMessage to the object named Character Info, and on an object without NameBg and
	/// Description children the call does nothing.
	/// </summary>
	public void SetInfo(int index)
	{
		if (gameObject.transform.Find("NameBg") && gameObject.transform.Find("Description"))
		{
			Text texName = gameObject.transform.Find("NameBg").Find("Name").GetComponent<Text>();
			Text texDesc = gameObject.transform.Find("Description").gameObject.GetComponent<Text>();

			GameObject butUpgrades = gameObject.transform.Find("Image").Find("UpgradesButton").gameObject;
			// The play button sits under the scroller rather than this panel, so it is looked up
			// from the scene root.
			GameObject butPlay = GameObject.Find("Character Scroller").transform.Find("PlayButton").gameObject;
			GameObject upgradeUnlock = gameObject.transform.Find("Image").Find("UnlockButton").gameObject;

			GameObject charSoon = gameObject.transform.Find("Image").Find("Soon").gameObject;

			// && binds tighter than ||, so the branch runs when the index lies inside CharData and
			// the character is available, or when the unit is already unlocked.
			if (index < SaveManager.Instance.CharData.Count && SaveManager.CharacterAvailable(index) || SaveManager.Instance.GetUnitUnlocked(index))
			{
				SaveManager.CharacterData charData = SaveManager.Instance.CharData[index];
				int buyPrice = SaveManager.Instance.GetAlienPrice();
				
				texName.text = charData.name;
				texDesc.text = charData.description;
				// Best fit lets long descriptions shrink to any size between 14 and 24 points
				// instead of overflowing.
				texDesc.resizeTextForBestFit = true;
				texDesc.resizeTextMinSize = 14;
				texDesc.resizeTextMaxSize = 24;
				
				// Three states: an unlocked and available unit shows the upgrade and play buttons,
				// an available but locked one shows the unlock offer with its price, and anything
				// else shows the soon marker.
				if (SaveManager.Instance.GetUnitUnlocked(index) && SaveManager.CharacterAvailable(index))
				{
					butUpgrades.SetActive(true);
					butPlay.SetActive(true);
					upgradeUnlock.SetActive(false);
					charSoon.SetActive(false);
				}
				else
				{
					butUpgrades.SetActive(false);
					butPlay.SetActive(false);

					if (SaveManager.CharacterAvailable(index))
					{
						upgradeUnlock.SetActive(true);
						charSoon.SetActive(false);
						
						// The sector line is the localized char_complete text followed by the raw
						// index, so index 3 gives that text plus "3". This holds only while the
						// index does not exceed the sector count; otherwise the line is blank.
						if(index <= SagaMapManager.Instance.Sectors.Count)
						{
							upgradeUnlock.transform.Find("Sector").GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_complete") + index;
						}
						else
						{
							upgradeUnlock.transform.Find("Sector").GetComponent<Text>().text = "";
						}
						upgradeUnlock.transform.Find("Price").GetComponent<Text>().text = buyPrice + "";
					}
					else
					{
						upgradeUnlock.SetActive(false);
						charSoon.SetActive(true);
					}
				}			

				// Recorded only for a character that passed the check above, so picking a
				// classified character leaves the previous index in place for purchases.
				_currentIndex = index;
			}
			else
			{
				// Classified characters get a placeholder name and all three buttons are hidden.
				// The soon marker keeps whatever state it already had.
				texName.text = "???";
				texDesc.text = LocalizableText.getLocalTextAt("char_classified");

				butUpgrades.SetActive(false);
				butPlay.SetActive(false);
				upgradeUnlock.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clears upgrade slots 0 through 6 and relocks the current unit. SetUpgrades then sees a
	/// locked unit and asks the scroller to slide back to the character panel.
	/// </summary>
	public void ResetUpgrades()
	{
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 0);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 1);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 2);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 3);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 4);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 5);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 6);

		SaveManager.Instance.SetUnitUnlocked(_currentIndex, false);
		SetUpgrades(_currentIndex);

		// In web demo mode the balance is lowered by 999999, then 2000 is added, and the unit is
		// unlocked again at once.
		if (SaveManager.WebDemoMode)
		{
			SaveManager.Instance.AddCoins(-999999);
			SaveManager.Instance.AddCoins(2000);
			SaveManager.Instance.SetUnitUnlocked(_currentIndex, true);
		}

		// Refreshes the portrait colour and lock icons so the relock shows on screen.
		CharacterScrollerHandler characterScroller = GameObject.Find("Canvas").transform.Find("Character Scroller").Find("Scroll View").gameObject.GetComponent<CharacterScrollerHandler>();
		characterScroller.UpdateLocked();
	}

	/// <summary>
	/// Cost of buying the next level of a non-unique upgrade, given the current level. Valid levels
	/// are 0 to 4; for example, level 2 returns 700.
	/// </summary>
	int getUpgradePrice(int level)//start from 0
	{
		int[] prices = new int[]{100,300,700,1500,2500};
		return prices[level];
	}

	/// <summary>
	/// Redraws every upgrade row for a character index, finding rows by the name Upgrade followed
	/// by each upgrade's index. If the character is unavailable or still locked, the scroller is
	/// told to switch back to the character panel instead. An object without a Scroll View child is
	/// left alone.
	/// </summary>
	public void SetUpgrades(int index)//index == char.. not upgrade
	{
		SaveManager.CharacterData charData;

		if (SaveManager.CharacterAvailable(index) == false || SaveManager.Instance.GetUnitUnlocked(index) == false)
		{
			CharacterScrollerHandler characterScroller = GameObject.Find("Canvas").transform.Find("Character Scroller").Find("Scroll View").gameObject.GetComponent<CharacterScrollerHandler>();
			characterScroller.DoCharSelect();
			return;
		}
		
		if (gameObject.transform.Find("Scroll View") == null)
		{
			return;
		}

		// Switching to another character scrolls the upgrade list back to its first entry.
		// Redrawing the same character keeps the scroll position.
		if (_currentIndex != index)
		{
			gameObject.transform.Find("Scroll View").gameObject.GetComponent<ScrollFilmLayer>().SnapToIndex(0);
		}
		_currentIndex = index;
		
		charData = SaveManager.Instance.CharData[_currentIndex];
		
		if (SaveManager.CharacterAvailable(_currentIndex) || SaveManager.Instance.GetUnitUnlocked(_currentIndex))
		{
			foreach (SaveManager.UpgradeData upgrade in charData.upgrades)
			{
				GameObject upgradeItem = gameObject.transform.Find("Scroll View").Find("Viewport").Find("Content").Find("Upgrade" + upgrade.index).gameObject;

				upgradeItem.transform.Find("Name").gameObject.GetComponent<Text>().text = upgrade.name;
				upgradeItem.transform.Find("Description").gameObject.GetComponent<Text>().text = upgrade.description;
				upgradeItem.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(upgrade.icon);
				upgradeItem.transform.Find("Image").gameObject.GetComponent<Image>().SetNativeSize();

				int upgradeIndex = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, upgrade.index);
				// Stored levels above 5 are drawn as 5, matching the five bar segments.
				upgradeIndex = Mathf.Min(upgradeIndex, 5);// lock to 5 levels now

				// Unique upgrades show a single marker instead of the five-segment bar.
				if (upgrade.unique)
				{
					upgradeItem.transform.Find("Levels").Find("Unique").gameObject.SetActive(true);
					upgradeItem.transform.Find("Levels").Find("Image").gameObject.SetActive(false);
				}
				else
				{	
					upgradeItem.transform.Find("Levels").Find("Image").gameObject.SetActive(true);
					upgradeItem.transform.Find("Levels").Find("Image").Find("1").gameObject.SetActive(true);
					upgradeItem.transform.Find("Levels").Find("Image").Find("2").gameObject.SetActive(true);
					upgradeItem.transform.Find("Levels").Find("Image").Find("3").gameObject.SetActive(true);
					upgradeItem.transform.Find("Levels").Find("Image").Find("4").gameObject.SetActive(true);
					upgradeItem.transform.Find("Levels").Find("Image").Find("5").gameObject.SetActive(true);
					
					// Segments 1 up to the level are drawn full and the rest empty. At level 3,
					// segments 1 to 3 get ui_progress_bar and segments 4 and 5 get
					// ui_progress_bar_empty.
					for (int i = 1; i < upgradeIndex + 1; i++)
					{
						upgradeItem.transform.Find("Levels").Find("Image").Find(i.ToString()).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/ui_progress_bar");
					}
					
					for (int i = (upgradeIndex + 1); i < 6; i++)
					{
						upgradeItem.transform.Find("Levels").Find("Image").Find(i.ToString()).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/ui_progress_bar_empty");
					}

					upgradeItem.transform.Find("Levels").Find("Unique").gameObject.SetActive(false);
				}

				int upgradePrice = upgrade.price;
				GameObject butBuy = upgradeItem.transform.Find("BuyUpgrade").gameObject;

				if (SaveManager.Instance.GetUnitUnlocked(_currentIndex))
				{			
					// Unique upgrades keep this upgrade.price label. Non-unique rows overwrite it
					// below with the price from the level table.
					butBuy.transform.Find("Text").gameObject.GetComponent<Text>().text = upgradePrice.ToString();

					// An upgrade is maxed out when it is unique and bought once, or non-unique and
					// at level 5. Its button stays visible but is disabled and shows the char_max
					// label.
					if ((upgrade.unique && upgradeIndex > 0) || (upgrade.unique == false && upgradeIndex > 4))//upgrade max at 5 now
					{
						butBuy.transform.Find("Max").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_max");
						butBuy.SetActive(true);
						butBuy.GetComponent<Button>().interactable = false;
						GOMacros.SetColor(butBuy, 255, 255, 255, 255);
						butBuy.transform.Find("Max").gameObject.SetActive(true);
						butBuy.transform.Find("Text").gameObject.SetActive(false);
						butBuy.transform.Find("Image").gameObject.SetActive(false);
					}
					else
					{
						butBuy.SetActive(true);
						butBuy.GetComponent<Button>().interactable = true;
						GOMacros.SetColor(butBuy, 255, 255, 255, 255);
						butBuy.transform.Find("Max").gameObject.SetActive(false);
						butBuy.transform.Find("Text").gameObject.SetActive(true);
						butBuy.transform.Find("Image").gameObject.SetActive(true);

						// Reached only at levels 0 to 4, which keeps getUpgradePrice inside its
						// table.
						if (upgrade.unique == false)
						{
							Text t = butBuy.transform.Find("Text").gameObject.GetComponent<Text>();
							t.text = getUpgradePrice(upgradeIndex) + "";
						}
					}
				}
				else
				{
					// Rows of a locked unit show the char_unlock label and stay clickable.
					// DoUpgradeUnitSlot sends that click to the unlock confirmation.
					butBuy.transform.Find("Max").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_unlock");
					butBuy.SetActive(true);
					butBuy.GetComponent<Button>().interactable = true;
					GOMacros.SetColor(butBuy, 255, 255, 255, 255);
					butBuy.transform.Find("Max").gameObject.SetActive(true);
					butBuy.transform.Find("Text").gameObject.SetActive(false);
					butBuy.transform.Find("Image").gameObject.SetActive(false);
				}
			}
		}
		else//unavailable
		{
			// Masks every row with the classified text and help icon, and hides the level marker
			// and the buy button.
			foreach (SaveManager.UpgradeData upgrade in charData.upgrades)
			{
				GameObject upgradeItem = gameObject.transform.Find("Scroll View").Find("Viewport").Find("Content").Find("Upgrade" + upgrade.index).gameObject;

				upgradeItem.transform.Find("Name").gameObject.GetComponent<Text>().text = "???";
				upgradeItem.transform.Find("Description").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_classified");
				upgradeItem.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/img_help");
				upgradeItem.transform.Find("Image").gameObject.GetComponent<Image>().SetNativeSize();

				upgradeItem.transform.Find("Levels").Find("Unique").gameObject.SetActive(false);
				upgradeItem.transform.Find("Levels").Find("Image").gameObject.SetActive(false);

				GameObject butBuy = upgradeItem.transform.Find("BuyUpgrade").gameObject;

				butBuy.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Buys one level of the upgrade in slot index for the current character. If the character is
	/// locked, it opens the unlock confirmation instead. With too few coins the coin purchase
	/// screen opens and nothing changes.
	/// </summary>
	public void DoUpgradeUnitSlot(int index)
	{
		if (SaveManager.Instance.GetUnitUnlocked(_currentIndex) == false)
		{
			DoUnlockWithConfirm();
			return;
		}

		int currentIndex = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, index);
		int coins = SaveManager.Instance.GetCoins();

		SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];
		SaveManager.UpgradeData upgradeData = SaveManager.Instance.CharData[_currentIndex].upgrades[index];

		// Non-unique upgrades are priced by their current level from the table, so level 1 costs
		// 300. Unique upgrades use their own price instead.
		int upgradePrice = getUpgradePrice(currentIndex);
		
		if (upgradeData.unique)
		{
			upgradePrice = upgradeData.price;
		}


		if (coins >= upgradePrice)
		{
			// The level is raised before the coins are taken. The analytics call reports the new
			// level, currentIndex + 1.
			SaveManager.Instance.AddUpgradeForUnit(_currentIndex, index);
			SaveManager.Instance.AddCoins(-upgradePrice);
			
			AnalyticsManager.Instance.LogAlienBuy(charData.name, false, upgradeData.name, currentIndex + 1, upgradePrice);
			
			GameObject.Find("Canvas").transform.Find("UICoins").Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
			
			// The redraw shows the new bar segment, the next price or the max label.
			SetUpgrades(_currentIndex);
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}

	/// <summary>
	/// Opens a confirm popup quoting GetAlienPrice. Confirming calls doBuyUnitUnlock, and cancel
	/// has no callback.
	/// </summary>
	public void DoUnlockWithConfirm()
	{
		SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];
		int buyPrice = SaveManager.Instance.GetAlienPrice();

		GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), new Vector3(0, 0, 0), new Quaternion());
		// Passing false to SetParent keeps the prefab's local layout rather than its world
		// position when it is placed under CanvasTransition.
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_alienbuy_title"), "" + (LocalizableText.getLocalTextAt("confirm_alienbuy_mes1") + buyPrice + LocalizableText.getLocalTextAt("confirm_alienbuy_mes2")));
		popup.GetComponent<PopupConfirmHandler>().SetCallBacks(() => doBuyUnitUnlock(), null);	
	}

	public void doBuyUnitUnlock()
	{
		Debug.Log("UNLOCKING " + _currentIndex);
		
		int coins = SaveManager.Instance.GetCoins();

		SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];
		int buyPrice = SaveManager.Instance.GetAlienPrice();
		
		// The unlock goes through BuyAlienUnlock and SetUnitUnlocked only when the coins cover
		// GetAlienPrice; otherwise the coin purchase screen opens.
		if (coins >= buyPrice)
		{
			AnalyticsManager.Instance.LogAlienBuy(charData.name, true, "Unlock", 1, buyPrice);
			
			SaveManager.Instance.BuyAlienUnlock();
			SaveManager.Instance.SetUnitUnlocked(_currentIndex, true);
			
			GameObject.Find("Canvas").transform.Find("UICoins").Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
			
			// Both panels and the scroller refresh, so the buttons, upgrade rows and portrait all
			// show the unit as unlocked.
			SetInfo(_currentIndex);
			SetUpgrades(_currentIndex);

			CharacterScrollerHandler characterScroller = GameObject.Find("Canvas").transform.Find("Character Scroller").Find("Scroll View").gameObject.GetComponent<CharacterScrollerHandler>();
			characterScroller.UpdateLocked();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}	
	}
}
