/*
 * Creates a "UI/NotifIcon" instance at the upper right of this UI element and attaches it, and
 * RemoveIcon destroys it again.
 */
using UnityEngine;

public class NotifIconHandler : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	public void AddIcon()
	{
		_icon = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/NotifIcon"));

		_rt = gameObject.GetComponent<RectTransform>();
		_irt = _icon.GetComponent<RectTransform>();

		_irt.transform.SetParent(gameObject.GetComponent<RectTransform>().parent.parent);
		_irt.transform.SetParent(_rt.parent);
		// While the icon shares this element's parent, it is placed half the width right and a
		// third of the height up from the element. It is then reparented onto the element, and
		// SetParent keeps its world position by default.
		_irt.anchoredPosition = (Vector2)_rt.localPosition + new Vector2(_rt.sizeDelta.x*(0.5f), _rt.sizeDelta.y*(0.33f));
		_irt.localScale = new Vector3(1f,1f,1f);

		_irt.transform.SetParent(_rt);
	}

	public void RemoveIcon()
	{
		// Only the most recent icon is tracked, so an icon from an earlier AddIcon call stays in
		// place.
		if (_icon != null) {
			Destroy(_icon);
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	GameObject _icon = null;

	RectTransform _rt;
	RectTransform _irt;
}
