/*
 * Handles a click on one shop item: this item goes to full scale and every other scroller item
 * shrinks to 0.9. The item and its list index are then sent to the info panel by SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShopButtonHandler : MonoBehaviour
{
	private ScrollFilmLayer _shopScroller;
	private GameObject _shopInfo;

	private void Start()
	{
		_shopInfo = GameObject.Find("Shop Info");
		_shopScroller = GameObject.Find("Item Scroller").transform.Find("Scroll View").GetComponent<ScrollFilmLayer>();
	 	gameObject.GetComponent<Button>().onClick.AddListener(clickListener);
 	}

	private void Update()
	{
	}
 	
	private void clickListener()
	{
		foreach(GameObject scal in _shopScroller.GetItems())
		{
			if (scal == gameObject)
			{
				LeanTween.scale(scal, new Vector3(1f,1f,1f), 0.1f);
			}
			else
			{
				LeanTween.scale(scal, new Vector3(0.9f,0.9f,1f), 0.1f);
			}
		}

		// If "Shop Info" was not found at start, "Item Info" is looked up on the first click
		// instead.
		if (_shopInfo == null)
		{
			_shopInfo = GameObject.Find("Item Info");
		}

		_shopInfo.SendMessage("SetInfo", gameObject);
		// The index comes from IndexOf, so it is -1 if this button is not in the scroller's list.
		_shopInfo.SendMessage("SetUpgrades", _shopScroller.GetItems().IndexOf(gameObject));
	}

	public void OnPointerDown()
	{
	}

	private void OnDestroy()
	{
		// Removes the click listener registered in Start when the object is destroyed.
		gameObject.GetComponent<Button>().onClick.RemoveListener(clickListener);
	}
}
