/*
 * Reacts to scroll-film callbacks by selecting the current item. It does this only the first time,
 * because _scrollFilm is set once and later calls of either callback do nothing. Selecting scales
 * the items and sends the chosen one to the info panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopScrollerHandler : MonoBehaviour
{
	private GameObject _shopInfo;
	private ScrollFilmLayer _scrollFilm;
	
	private void Start()
	{
		_shopInfo = GameObject.Find("Shop Info");
		_scrollFilm = null;
	}
	
	private void Update()
	{
	}

	public void OnScrollSnap(ScrollFilmLayer pSender)
	{
		if (_scrollFilm == null)
		{
			_scrollFilm = pSender;
			// The upgrade index sent here is always 0, not the item's position in the list.
			selectItem(_scrollFilm.GetCurrentItem(), 0);
		}
	}

	public void OnAutoSelect(ScrollFilmLayer pSender)
	{
		if (_scrollFilm == null)
		{
			_scrollFilm = pSender;
			selectItem(_scrollFilm.GetCurrentItem(), 0);
		}
	}

	private void selectItem(GameObject item, int index)
	{
		foreach(GameObject scal in _scrollFilm.GetItems())
		{
			if (scal == item)
			{
				LeanTween.scale(scal, new Vector3(1f,1f,1f), 0.1f);
			}
			else
			{
				LeanTween.scale(scal, new Vector3(0.9f,0.9f,1f), 0.1f);
			}
		}

		// Falls back to "Item Info" when "Shop Info" was not found in Start.
		if (_shopInfo == null)
		{
			_shopInfo = GameObject.Find("Item Info");
		}

		_shopInfo.SendMessage("SetInfo", item);
		_shopInfo.SendMessage("SetUpgrades", index);
	}
}
