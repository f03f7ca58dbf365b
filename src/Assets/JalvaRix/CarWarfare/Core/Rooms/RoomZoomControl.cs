/*
 * Eases the main camera's orthographic size and swaps its CameraTarget offset when a player enters
 * or leaves this object's area. A coroutine checks every 0.25 s, but only while the Renderer is
 * visible. On a change it calls doEnter or doExit, and each one arms Update, which tweens the zoom
 * from the current size to the target over 0.33 s.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class RoomZoomControl : MonoBehaviour {
	GameObject _camera;
	public float EnterZoom = 8;
	public float ExitZoom = 8;
	public Vector3 EnterOffset = new Vector3(0, 0);
	public Vector3 ExitOffset = new Vector3(0, 0);
	private Vector3 _prevOffset = new Vector3(0, 0);

	bool _didEnter = false;
	bool _didExit = false;
	bool _hasPlayer = false;
	bool _willUpdate = false;
	float _currentTime = 0f;
	float _prevZoom = 0f;
	float _targetZoom = 0f;
	// Use this for initialization
	void Awake () 
	{

	}
	
	
	// Use this for initialization
	void Start () 
	{
		_didEnter = false;
		_didExit = false;
		_hasPlayer = false;
		_camera = GameObject.Find("Main Camera");
		StartCoroutine(searchLoop());
	}
	
	private IEnumerator searchLoop() {
		while(gameObject != null) {
			if (gameObject.GetComponent<Renderer>().isVisible)
				searchPlayer();
			yield return new WaitForSeconds(0.25f);
		}
	}

	/// <summary>
	/// A SpriteRenderer object uses 60% of its scale as the box; otherwise the BoxCollider2D size
	/// is used without scaling.
	/// </summary>
	private void searchPlayer() {
		Vector2 size;
		if (gameObject.GetComponent<SpriteRenderer>() != null) {
			float width = 0.6f;
			float height = 0.6f;
			size = new Vector2(gameObject.transform.localScale.x*width, gameObject.transform.localScale.y*height);
		} else {
			size = gameObject.GetComponent<BoxCollider2D>().size;
		}
	    Vector2 areaVector = size/2;
	    Collider2D result = Physics2D.OverlapArea (new Vector2(gameObject.transform.position.x - areaVector.x, gameObject.transform.position.y - areaVector.y), new Vector2(gameObject.transform.position.x + areaVector.x, gameObject.transform.position.y + areaVector.y), 1 << LayerMask.NameToLayer("Players"));
	    if (!_hasPlayer && result != null) {
		   doEnter();
		   _hasPlayer = true;
	    } else if (_hasPlayer && result == null) {
		   doExit();
		   _hasPlayer = false;
	    }
	}

	/// <summary>
	/// Resetting _didExit lets the next exit fire, so enter and exit alternate instead of each
	/// running once.
	/// </summary>
	private void doEnter() {
		if (!_didEnter) {
			_willUpdate = true;
			_currentTime = 0f;
			_targetZoom = EnterZoom;
			_prevZoom = _camera.GetComponent<Camera>().orthographicSize;
			_didExit = false;
			_prevOffset = _camera.GetComponent<CameraTarget>().TargetOffset;
			_camera.GetComponent<CameraTarget>().TargetOffset = EnterOffset;
		}
		_didEnter = true;
	}
	
	private void doExit() {
		if (!_didExit) {
			_willUpdate = true;
			_currentTime = 0f;
			_targetZoom = ExitZoom;
			_prevZoom = _camera.GetComponent<Camera>().orthographicSize;
			_didEnter = false;
			_prevOffset = _camera.GetComponent<CameraTarget>().TargetOffset;
			_camera.GetComponent<CameraTarget>().TargetOffset = ExitOffset;
		}
		_didExit = true;
	}

	/// <summary>
	/// Quadratic ease-in-out, with t scaled to 0..2 by half the duration. Going from 8 to 10, t is
	/// 1 at 0.165 s and the second branch gives 9; at 0.33 s t is 2, which gives 10. The check runs
	/// before the increment and t is clamped, so the last frame lands exactly on the target.
	/// </summary>
	void Update () {
		if (_willUpdate && _currentTime <= 0.33f) {
			_currentTime += Time.deltaTime;
			float t = Mathf.Min(_currentTime, 0.33f);
			float d = 0.33f;
			float _zoomDelta = _targetZoom-_prevZoom;
			float _zoomBase = _prevZoom;
			float _zoomOutput = 0f;
			t /= d / 2f;
			if (t < 1f)
			{
			    _zoomOutput = _zoomDelta/2*t*t + _zoomBase;
			}
			else
			{
			    t--;
			    _zoomOutput = -_zoomDelta / 2f * (t * (t - 2f) - 1f) + _zoomBase;
			}
    		GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize = _zoomOutput;
		} else {
			_willUpdate = false;
		}
	}
}
