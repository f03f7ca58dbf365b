/*
 * Drives a projector that opens a speech text box when a player comes near and closes it when they
 * move away. FixedUpdate detects a player within DetectRadius and releases them beyond
 * LeaveRadius. animateVisible unfolds or folds the text box along one axis and moves the portrait
 * head between the box and its idle spot. Start must run first: it caches the TextBox and Body
 * children, records the box's scale, hides the box and builds the head sprite. The box and the
 * head both bob endlessly through paired LeanTween callbacks.
 */
using UnityEngine;

public class ProjectorBehaviour : MonoBehaviour {
	public bool IsVertical = true;
	public float DetectRadius = 2f;
	public float LeaveRadius = 5f;
	public bool IdleHeadDisplay = true;
	public string Portrait = "UI/Dialog/alienguy_proj_ex3";
	[Multiline]
	public string AltText = "";
	
	private GameObject _textBox;
	private GameObject _body;
	private GameObject _player;
	private GameObject _head;
	
	private bool _didDetect;
	private bool _didOpenOnce;
	
	/// <summary>
	/// Scale of the text box as authored; the open and close tweens scale toward it, since Start
	/// sets the box to zero scale.
	/// </summary>
	private Vector3 _finalScale;
	
	// Use this for initialization
	void Start () {
		_didDetect = false;
		_didOpenOnce = false;
		
		_textBox = gameObject.transform.Find("TextBox").gameObject;
		_body = gameObject.transform.Find("Body").gameObject;
		
		_finalScale = _textBox.transform.localScale;
		
		// Shifts the box 1.5 to the right; the idle bob in projectionIdle also keeps x at 1.5.
		_textBox.transform.localPosition = _textBox.transform.localPosition + new Vector3(1.5f, 0, 0);
		
		GOMacros.SetScale(_textBox, 0, 0, 0);
		
		_player = null;
		
		projectionIdle();
		
		// Without a gamepad, the localized AltText replaces the box text.
		if(!SaveManager.Instance.GetGamepad()) {
			SwitchText();
		}
		
		_head = new GameObject();
		_head.name = "Portrait";
		_head.AddComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite(Portrait);
		// Copies Body's sorting settings so the portrait draws on the same layer and order.
		_head.GetComponent<SpriteRenderer>().sortingOrder = _body.GetComponent<SpriteRenderer>().sortingOrder;
		_head.GetComponent<SpriteRenderer>().sortingLayerName = _body.GetComponent<SpriteRenderer>().sortingLayerName;
		_head.GetComponent<SpriteRenderer>().sortingLayerID = _body.GetComponent<SpriteRenderer>().sortingLayerID;
		
		returnHead();
	}
	
	/// <summary>
	/// When AltText is set, shows its localized text in the box's TextMesh, then stores the text's
	/// LocalizableText LocationKey in AltText.
	/// </summary>
	public void SwitchText() {
		string key = "";
		
		if(AltText.Length > 0) {
			TextMesh text = _textBox.transform.Find("Text").GetComponent<TextMesh>();
			key = text.text;
			text.text = LocalizableText.getLocalTextAt(AltText);
			AltText = text.gameObject.GetComponent<LocalizableText>().LocationKey;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate () {
		if(!_didDetect) {
			// Checks only the Players layer, and only while no player is tracked.
			Collider2D hit = Physics2D.OverlapCircle(gameObject.transform.position, DetectRadius, 1 << LayerMask.NameToLayer("Players"));
			if(hit != null) {
				_player = hit.gameObject;
				_didDetect = true;
				_body.GetComponent<Animator>().enabled = true;
				animateVisible(true);
			}
		}
		
		// Leaving takes a distance above LeaveRadius, not DetectRadius, so with the defaults 2 and
		// 5 a player between them keeps the box open.
		if(_didDetect && _player != null) {
			float dist = GOMacros.getDistanceTo(gameObject, _player);
			if(dist > LeaveRadius) {
				_didDetect = false;
				_player = null;
				animateVisible(false);
			}
		}
	}
	
	
	/// <summary>
	/// Each delegate starts the other on completion, so the box bobs between y 3 and 3.2, 2 s each
	/// way, without end. Both are declared first so each closure can refer to the other.
	/// </summary>
	private void projectionIdle() {
		System.Action up = delegate() {};
		System.Action down = delegate() {};
		up = delegate() {
			LeanTween.moveLocal(_textBox, new Vector3(1.5f, 3.2f, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(down);
		};
		down = delegate() {
			LeanTween.moveLocal(_textBox, new Vector3(1.5f, 3f, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(up);
		};
		up();
	}
	
	private void headIdle() {
		System.Action up = delegate() {};
		System.Action down = delegate() {};
		
		// Same x values as returnHead, so the bob runs at the spot where the head was put.
		float xpos = IsVertical ? 0 : 4.5f;
		
		up = delegate() {
			LeanTween.moveLocal(_head, new Vector3(xpos, 3.2f, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(down);
		};
		down = delegate() {
			LeanTween.moveLocal(_head, new Vector3(xpos, 3f, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(up);
		};
		up();
		
		GOMacros.SetVisible(_head, IdleHeadDisplay);
	}
	
	/// <summary>
	/// Opening squashes the box flat on x (vertical) or y (horizontal) and scales it to full in
	/// 0.15 s; the head stops bobbing and rides inside the box. Closing squashes the box on the
	/// same axis, and returnHead runs when that tween ends.
	/// </summary>
	private void animateVisible(bool b) {
		
		if(b) {
			_body.GetComponent<Animator>().Play("proj_open");
			Vector3 finalScale = new Vector3(1 * _finalScale.x, 1 * _finalScale.y, 1 * _finalScale.z);
			if(IsVertical) {
				GOMacros.SetScale(_textBox, 0, 1 * _finalScale.y, 1 * _finalScale.z);
			}
			else {
				GOMacros.SetScale(_textBox, 1 * _finalScale.x, 0, 1 * _finalScale.z);
			}
			
			LeanTween.cancel(_head);	//remove idle animations
			GOMacros.SetVisible(_head, true);
			_head.transform.SetParent(_textBox.transform);
			_head.transform.localPosition = new Vector3(-5.5f, 0, 1);
			_head.transform.localScale = new Vector3(1, 1, 1);
			
			LeanTween.scale(_textBox, finalScale, 0.15f);
			
			// Analytics are logged on the first open of a projector whose name contains Step, once
			// per instance.
			if(!_didOpenOnce && gameObject.name.Contains("Step")) {
				_didOpenOnce = true;
				AnalyticsManager.Instance.LogFTUEGeneric("Tutorial", gameObject.name);
			}
		}
		else {
			_body.GetComponent<Animator>().Play("proj_close");
			GOMacros.SetScale(_textBox, 1 * _finalScale.x, 1 * _finalScale.y, 1 * _finalScale.z);
			if(IsVertical) {
				LeanTween.scale(_textBox, new Vector3(0 * _finalScale.x, 1 * _finalScale.y, 1 * _finalScale.z), 0.15f).setOnComplete(returnHead);
			}
			else {
				LeanTween.scale(_textBox, new Vector3(1 * _finalScale.x, 0 * _finalScale.y, 1 * _finalScale.z), 0.15f).setOnComplete(returnHead);
			}
		}
	}
	
	/// <summary>
	/// Puts the head back under the projector at its idle spot, with 0.75 scale and the box's
	/// rotation, and restarts its bob.
	/// </summary>
	private void returnHead() {
		_head.transform.SetParent(gameObject.transform);
		if(!IsVertical) {
			_head.transform.localPosition = new Vector3(4.5f, 3, 0);
		}
		else {
			_head.transform.localPosition = new Vector3(0, 3, 0);
		}
		_head.transform.localRotation = _textBox.transform.localRotation;
		_head.transform.localScale = new Vector3(0.75f, 0.75f, 1);
		
		headIdle();
	}
}
