/*
 * Steers a walking, jumping boss between MinX and MaxX on top of EnemyAIBase. OnEnable starts a
 * coroutine that runs BossAIUpdate every 0.16 s. Each run either launches a forced jump that
 * closes or opens the gap to the target (WillFollow or WillRun around RangeToTarget), or teleports
 * the boss onto an upper platform (WillPlatform). Update reverses the boss at the room bounds.
 * _forcedJump blocks other steering until CCFloorCheck clears it, and _resetTime throttles
 * direction changes. XFemaleBossPhases rewrites the public fields at runtime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameSparks.Core;
using GameSparks.RT;
using System.Linq;

public class XMaleBossAI : EnemyAIBase {
	int _waitCount = 0;
	float _resetTime;
	bool _hasTarget;
	GameObject _lastTarget;
	Object _spawnParticle;
	public float MinX = 12;
	public float MaxX = 40;
	public float RangeToTarget = 5;
	public bool WillRun = false;
	public bool WillFollow = false;
	public bool WillPlatform = false;
	bool _forcedJump = false;
	public float JumpVel = 15;
	float _jumpCounter;
	public Vector3 RoomCenter = new Vector3(28,5);

	void Awake() {
		base.Awake ();
		_aiRange = 12;
	}
	// Use this for initialization
	void Start () {
		base.Start ();
		_control2D.setUseGravity(true);
		_control2D.setVelocityX(_walkSpeed);
		_spawnParticle = AssetManager.Instance.Load("EnemyTeleport");
		_walkSpeed = DefaultWalk;
		_forcedJump = false;

	}

	void OnEnable() {

		StartCoroutine(BossAIRoutine());

	}
	
	// Update is called once per frame
	void Update () {
		_resetTime = Mathf.Max (0, _resetTime - Time.deltaTime);

		if (gameObject.transform.localPosition.x <= MinX && _control2D.GetVelocity().x < 0 && !_forcedJump) {
			reverseWalk();
		}
		else if (gameObject.transform.localPosition.x >= MaxX && _control2D.GetVelocity().x > 0 && !_forcedJump) {
			reverseWalk();
		}
	}

	private IEnumerator BossAIRoutine() {
		while (true) {
			// Disabling the component does not stop the coroutine, so this enabled check is what
			// halts the AI after death.
			if(enabled) {
				BossAIUpdate();
			}

			yield return new WaitForSeconds (0.16f);
		}
	}
		
	void BossAIUpdate() {
		if (_isFiring || _currentTarget == null || _forcedJump) {
			// _jumpCounter counts coroutine ticks during a forced jump. CCFloorCheck clears
			// _forcedJump only after at least 6 ticks, about 1 s.
			if (_forcedJump) _jumpCounter ++;
			return;
		}
		float x = gameObject.transform.localPosition.x;
		float y = gameObject.transform.localPosition.y;
		float x2 = gameObject.transform.parent.InverseTransformPoint(_currentTarget.transform.position).x;
		float y2 = gameObject.transform.parent.InverseTransformPoint(_currentTarget.transform.position).y;
		float angle = Mathf.Atan2(y2 - y, x2 - x);
		float distance = GOMacros.getDistanceTo(gameObject, _currentTarget);
		
		distance = Mathf.Abs(x - x2);
		float roundDistance = distance - RangeToTarget;
		// Because && binds tighter than ||, this reads as running while too close, or following
		// while too far. With RangeToTarget 4, the boss at x 20 and the target at x 27,
		// roundDistance is 3, so a following boss jumps toward the target at 8. A running boss
		// with the target at x 22 gets roundDistance -2 and jumps away at -8.
		if (WillRun && roundDistance < 0 || WillFollow && roundDistance > 0) {
			_forcedJump = true;
				
			float seconds = (_isFiring) ? 0.5F : 0.016F;
				
			LeanTween.delayedCall(seconds, () => {
					
				// If firing began during the delay, no jump happens and after 10 such skips
				// _isFiring is forced off. _forcedJump stays set until CCFloorCheck clears it.
				if (this._isFiring) { //while boss is stuck if getting stuck while shooting
					_waitCount ++;
					if (_waitCount >= 10) {
						_waitCount = 0;
						this._isFiring = false;
					}
					return;
				}
					
				float sign = Mathf.Sign( Mathf.Cos(angle) );
					
				_control2D.setVelocityY(16);
				if (WillRun) {
					sign *= -1;
				}
				_walkSpeed = 8 * sign; 
				_control2D.setVelocityX(_walkSpeed);
				playAnimation ("Jump");
				flipSprite();
				_jumpCounter = 0;
			});
		}
			
		// Fires when the boss is below RoomCenter.y - 3 while a grounded target is above it. With
		// the default center (28, 5), the boss reappears at y 7 and at x 37 or 19: away from the
		// target's side when running, on the same side when following.
		if (WillPlatform && y < RoomCenter.y-3 && y2 > RoomCenter.y-3 && _currentTarget.GetComponent<CollisionControl2D>().FrameCollisions.below && !_isFiring) {
			Vector3 p = new Vector3();
			p.y = RoomCenter.y + 2;
			if (WillRun) {
				if (x2 < RoomCenter.x) {
					p.x = RoomCenter.x + 9;
				}
				else {
					p.x = RoomCenter.x - 9;
				}
			}
			else if (WillFollow){
				if (x2 < RoomCenter.x) {
					p.x = RoomCenter.x - 9;
				}
				else {
					p.x = RoomCenter.x + 9;
				}
			}
			_forcedJump = true;
			_jumpCounter = 0;
			Object.Instantiate(_spawnParticle, p + gameObject.transform.parent.position, Quaternion.identity);

			LeanTween.moveLocal(gameObject, p, 0.016F);
		}
	}

	protected override void resetInRange() {
		if (_resetTime == 0 && _walkSpeed != 0 && !_isFiring && !_forcedJump) {
			_resetTime = 0.1f;
			GOMacros.drawRayTo (gameObject, _currentTarget, Color.blue);
			_walkSpeed = 0;
			_control2D.setVelocityX(_walkSpeed);
			playAnimation ("Walk");
			_hasTarget = true;
			_lastTarget = _currentTarget;
		}
	}
	protected override void resetOutRange() {
		if (_resetTime == 0 && !_isFiring && !_forcedJump) {
			_resetTime = 1f;
			GOMacros.drawRayTo (gameObject, _currentTarget, Color.red);
			float WalkSignal = Mathf.Sign( Mathf.Cos(GOMacros.getAngleTo (gameObject, _currentTarget) * Mathf.Deg2Rad ) );
			// Walks toward the target at DefaultWalk's magnitude but moves at 75% of it, so
			// DefaultWalk 7 gives _walkSpeed ±7 and velocity ±5.25.
			_walkSpeed = Mathf.Abs (DefaultWalk) * WalkSignal;
			_control2D.setVelocityX(_walkSpeed * 0.75f);
			flipSprite();
			playAnimation ("Walk");
		}
	}

	void jumpChase() {
		if (_lastTarget == null) return;
		_resetTime = 0.2f;
		float WalkSignal = Mathf.Sign(_walkSpeed);
		float RunSignal = Mathf.Sign( Mathf.Cos(GOMacros.getAngleTo (gameObject, _lastTarget) * Mathf.Deg2Rad ) );
		if (WalkSignal != RunSignal) {
			reverseWalk();
		}
		if (!IsFlying) {
			_control2D.setVelocityY(16);
			_control2D.setVelocityX(8 * RunSignal);
			playAnimation ("Jump");
			_forcedJump = true;
			_jumpCounter = 0;
		}

	}

	void reverseWalk() {
		if (_isFiring) return;
		_resetTime = 0.2f;
		// A stopped boss restarts from DefaultWalk before negating, so with DefaultWalk 5 it walks
		// at -5.
		if (_walkSpeed == 0) {
			_walkSpeed = DefaultWalk;
		}
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);
		flipSprite();
		playAnimation ("Walk");
	}

	void CCFloorCheck() {
		if (_forcedJump && _jumpCounter > 5) {
			_forcedJump = false;
			_jumpCounter = 0;
		}

	}

	void CCRightEdgeCheck() {
		if (_walkSpeed > 0 && _resetTime == 0) {
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0) {
			jumpChase();
		}
	}

	void CCLeftEdgeCheck() {
		if (_walkSpeed < 0 && _resetTime == 0) {
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0) {
			jumpChase();
		}
	}

	void CCRightWallCheck(object wall) {
		bool isEnemy = ((wall as GameObject).name == "EnemyCollider");

		if (_walkSpeed > 0 && !_hasTarget && _resetTime == 0) {
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0 && !isEnemy) {
			jumpChase();
		}
		else {
			reverseWalk();
		}
	}

	void CCLeftWallCheck(object wall) {
		bool isEnemy = ((wall as GameObject).name == "EnemyCollider");

		if (_walkSpeed < 0 && !_hasTarget && _resetTime == 0) {
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0 && !isEnemy) {
			jumpChase();
		}
		else {
			reverseWalk();
		}
	}



	protected void EntityOnHealthDamage() {
		if (_lastTarget == null) return;
		float WalkSignal = Mathf.Sign(_walkSpeed);
		float RunSignal = Mathf.Sign( Mathf.Cos(GOMacros.getAngleTo (gameObject, _lastTarget) * Mathf.Deg2Rad ) );
		if (WalkSignal != RunSignal) {
			reverseWalk();
		}
	}
	protected void EntityOnShieldDamage() {
		if (_lastTarget == null) return;
		float WalkSignal = Mathf.Sign(_walkSpeed);
		float RunSignal = Mathf.Sign( Mathf.Cos(GOMacros.getAngleTo (gameObject, _lastTarget) * Mathf.Deg2Rad ) );
		if (WalkSignal != RunSignal) {
			reverseWalk();
		}
	}

	public void EntityOnDeath() {
		LeanTween.cancel (gameObject);
		_control2D.setVelocityX(0);
		_control2D.setVelocityY(0);
		// Zeroing DefaultWalk too means a later reverseWalk on the stopped boss gives 0 × -1 = 0
		// instead of restarting movement.
		_walkSpeed = 0;
		_prevWalkSpeed = 0;
		DefaultWalk = 0;
		this.enabled = false;
	}
}
