/*
 * Draws an on-screen joystick. Each frame it maps the static StartPos and CurrentPos from screen
 * pixels into this rect's size and places the Start and End children there, keeping End within 40
 * units of Start.
 */
using UnityEngine;

public class JoyPadTracking : MonoBehaviour {
	/// <summary>
	/// Public statics, so code outside this class can move the pad; Awake seeds them from the
	/// children's anchored positions.
	/// </summary>
	public static Vector2 StartPos;
	public static Vector2 CurrentPos;

	private GameObject _start;
	private GameObject _end;
	private RectTransform _startRect;
	private RectTransform _endRect;
	private RectTransform _rect;
	
	private Vector2 _percPos;
	private float _angle;
	private float _dist;

	// Use this for initialization
	void Awake(){
		_start = gameObject.transform.Find ("Start").gameObject;
		_end = gameObject.transform.Find ("End").gameObject;
		_startRect = _start.GetComponent<RectTransform> ();
		_endRect = _end.GetComponent<RectTransform> ();
		_rect = gameObject.GetComponent<RectTransform> ();
		StartPos = _startRect.anchoredPosition;
		CurrentPos = _endRect.anchoredPosition;
		_percPos = new Vector2 ();
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Screen pixels are scaled by rect size over screen size. With a 1920-wide screen and a
		// 960-wide rect, x = 480 becomes 240.
		_percPos.x = StartPos.x / Screen.width * _rect.rect.width;
		_percPos.y = StartPos.y / Screen.height * _rect.rect.height;
		_startRect.anchoredPosition = _percPos;

		_percPos.x = CurrentPos.x / Screen.width * _rect.rect.width;
		_percPos.y = CurrentPos.y / Screen.height * _rect.rect.height;

		_dist = Vector2.Distance(_startRect.anchoredPosition,_percPos);
		// Clamps the knob to a 40-unit radius along the same direction. Start (0,0) and current
		// (60,80) give a distance of 100, so End is placed at (24,32).
		if(_dist >= 40){
			_angle = Mathf.Atan2 (_percPos.y-_startRect.anchoredPosition.y, _percPos.x-_startRect.anchoredPosition.x);
			_percPos.x = _startRect.anchoredPosition.x + Mathf.Cos (_angle) * 40;
			_percPos.y = _startRect.anchoredPosition.y + Mathf.Sin (_angle) * 40;
		}	

		_endRect.anchoredPosition = _percPos;
	}
}
