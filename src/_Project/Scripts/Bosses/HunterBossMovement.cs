/*
 * Moves the boss's rigidbody every physics step to keep RangeToTarget from a target taken from the
 * missiles or else the guns, optionally tracking or fleeing vertically, inside world bounds. When
 * the clamped x hits either bound, a 4 s tween carries the boss to 8 units inside the opposite
 * bound. During that tween both weapons are off and FixedUpdate does nothing. endSwap then
 * re-enables the weapon that matches HunterBossPhases.Phase.
 */
using UnityEngine;

public class HunterBossMovement : MonoBehaviour {
	public float RangeToTarget = 10;
	public float Speed = 0.06f;
	/// <summary>
	/// HunterBossPhases reads RoomCenter to place summoned minihunters.
	/// </summary>
	public Vector3 RoomCenter = new Vector3(28, 5);
	private Vector3 _roomCenter = new Vector3(28, 5);
	
	public bool	FollowX;
	public bool	RunX;
	public bool	BoundX;
	public float BoundMinX;
	public float BoundMaxX;

	public bool	FollowY;
	public bool	RunY;
	public bool	BoundY;
	public float BoundMinY;
	public float BoundMaxY;

	private HunterBossHMissiles _hMissiles;
	private HunterBossGuns _guns;
	private HunterBossPhases _fsm;

	private GameObject _currentTarget;
	private Rigidbody2D _rigidBody;
	private Rigidbody2D _targetBody;
	private SpriteRenderer _sprite;
	private AnimatorBase _animatorRig;

	private Vector2 _currentPos;
	
	private float _angleToTarget;

	private bool _swapping;
	
	// Use this for initialization
	private void Start () {
		_hMissiles = gameObject.GetComponent<HunterBossHMissiles>();
		_guns = gameObject.GetComponent<HunterBossGuns>();
		_fsm = gameObject.GetComponent<HunterBossPhases>();
		_rigidBody = gameObject.GetComponent<Rigidbody2D>();
		_sprite = gameObject.GetComponent<SpriteRenderer>();
		_animatorRig = gameObject.GetComponent<AnimatorBase>();

		_currentTarget = null;
		_targetBody = null;

		_swapping = false;

		// Bounds are authored relative to the parent and converted to world once here; example:
		// parent x 20 and BoundMinX 2 give 22.
		BoundMinX += gameObject.transform.parent.position.x;
		BoundMaxX += gameObject.transform.parent.position.x;
		BoundMinY += gameObject.transform.parent.position.y;
		BoundMaxY += gameObject.transform.parent.position.y;
    }

	// Update is called once per frame
	private void Update () {
		//Update the reference when object is destroyed & recreated (duplicated assets)
		if (_rigidBody == null) {
			_rigidBody = gameObject.GetComponent<Rigidbody2D>();
		}
		
		//Update Target
		if(_currentTarget == null) {
			// Only re-resolved when the target is null, which includes a destroyed target;
			// missiles take priority over guns.
			_currentTarget = _hMissiles.GetCurrentTarget();
			if(_currentTarget == null) {
				_currentTarget = _guns.GetCurrentTarget();
			}
			if(_currentTarget != null) {
				_targetBody = _currentTarget.GetComponent<Rigidbody2D>();
			}
		}
	}

	private void FixedUpdate () {
		if(_currentTarget == null || _swapping)
			return;

		float posX = _rigidBody.position.x;
		float posY = _rigidBody.position.y;
		float targetX = _targetBody.position.x;
		float targetY = _targetBody.position.y;

		float angle = Mathf.Atan2(targetY - posY, targetX - posX);
		float dist = GOMacros.getDistanceTo(gameObject, _currentTarget);
		
		_currentPos = _rigidBody.position;

		// Example: dist 14 with range 10 gives 4; with FollowX the boss moves 4 × 0.06 = 0.24
		// toward the target along the angle. With RunX at dist 6 it moves 0.24 away. Both axes
		// change.
		float rangeDiff = dist - RangeToTarget;
		if((RunX && rangeDiff < 0) || (FollowX && rangeDiff > 0)) {
			_currentPos.x += (rangeDiff * Mathf.Cos(angle)) * Speed;
			_currentPos.y += (rangeDiff * Mathf.Sin(angle)) * Speed;
		}

		// Measured after the range step; FollowY wins if both flags are set.
		float diffY = targetY - _currentPos.y;
		if(FollowY) {
			_currentPos.y += diffY * Speed;
		}
		else if(RunY) {
			_currentPos.y -= diffY * Speed;
		}

		_currentPos.x = Mathf.Clamp(_currentPos.x, BoundMinX, BoundMaxX);
		_currentPos.y = Mathf.Clamp(_currentPos.y, BoundMinY, BoundMaxY);

		//If we are going to bound
		//Stop and move to the boundary opposite of the boss
		if( _currentPos.x == BoundMinX ) {
			_swapping = true;
			_guns.Activate(false);
			_hMissiles.Activate(false);
			
			_animatorRig.Play("Move");
			
			// LeanTween moves the transform directly, while _swapping keeps FixedUpdate from
			// fighting it.
			LeanTween.move(gameObject, 
				new Vector3(BoundMaxX - 8, _currentPos.y),
				4.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
		}
		if( _currentPos.x == BoundMaxX ) {
			_swapping = true;
			_guns.Activate(false);
			_hMissiles.Activate(false);
			
			_animatorRig.Play("Move");
			
			LeanTween.move(gameObject, 
				new Vector3(BoundMinX + 8, _currentPos.y),
				4.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
		}

		//Manual Animation
		_rigidBody.MovePosition(_currentPos);

		_sprite.flipX = Mathf.Cos(angle) < 0;
	}

	/// <summary>
	/// Phases 2, 4 and 5 resume the guns and phase 3 resumes the missiles; in phase 1 neither
	/// weapon is re-enabled here.
	/// </summary>
	private void endSwap() {
		_swapping = false;
		_animatorRig.Play("Idle");

		if(_fsm.Phase == 2 || _fsm.Phase == 4 || _fsm.Phase == 5) {
			_guns.Activate(true);
		}
		else if(_fsm.Phase == 3) {
			_hMissiles.Activate(true);
		}
	}

	public void EntityOnDeath() {
		// Cancelling the tweens on this object means a swap in progress never reaches endSwap.
		LeanTween.cancel(gameObject);
		enabled = false;
	}
}
