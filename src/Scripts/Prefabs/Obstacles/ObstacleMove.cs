/*
 * Moves a kinematic Rigidbody2D back and forth, in physics steps, between its starting local
 * position and that position plus EndPoint. Each leg waits out Delay, eases over Period and rests
 * for RestTime, then the endpoints swap. After the return leg, an optional GroupDelay pause runs
 * and Delay is rearmed. Positions are local offsets added to the parent's world position, so the
 * object needs a parent. DeltaPos reports each step's displacement.
 */
using UnityEngine;

public class ObstacleMove : MonoBehaviour 
{
	// Publics
	public float Delay 		= 0.0f;
	public float GroupDelay = -1;
	public float Period		= 0.0f;

	public Vector3 EndPoint = Vector3.zero;
	public float RestTime = 0.0f;

	public bool ParentedMovement = false;

	public Vector2 DeltaPos;

	// Privates
	private float _curDelay;
	private float _currentTime;
	private float _curRest;
	private float _curGroup;

	private Vector3 _startPos;
	private Vector3 _endPos;
	private Transform _parent;

	private Vector3 _targetPos;
	private Vector3 _prevPos;
	private Vector3 _curPos;
	
	private Vector2 _preDeltaPos;
	
	private Rigidbody2D _rigidBody;

	private bool _reverse;


	// Use this for initialization
	void Start () 
	{
		_rigidBody = gameObject.GetComponent<Rigidbody2D>();
		
		// A body is added only when none exists; it is kinematic so that MovePosition alone drives
		// it.
		if(_rigidBody == null)
		{
			_rigidBody = gameObject.AddComponent<Rigidbody2D>();
			
			_rigidBody.useAutoMass = false;
			_rigidBody.mass = 1.0f;
			_rigidBody.drag = 0.0f;
			_rigidBody.angularDrag = 0.0f;
			_rigidBody.gravityScale = 1.0f;
			_rigidBody.isKinematic = true;
			_rigidBody.interpolation = RigidbodyInterpolation2D.None;
			_rigidBody.sleepMode = RigidbodySleepMode2D.StartAwake;
			_rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
			_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
		}

		_parent = gameObject.transform.parent;
		_startPos = gameObject.transform.localPosition;
		_endPos = gameObject.transform.localPosition + EndPoint;

		_prevPos = _startPos;
		_targetPos = _endPos;

		_curDelay = 0;
		_currentTime = 0;
		_curRest = 0;
		_curGroup = 0;

		_reverse = false;
		ObstacleMove[] list = gameObject.GetComponentsInChildren<ObstacleMove>();

		foreach(ObstacleMove obstacle in list)
		{
			// GetComponentsInChildren includes this object, so the check keeps only descendants;
			// they are flagged to also write their localPosition.
			if(obstacle.gameObject != gameObject)
			{
				obstacle.ParentedMovement = true;
			}
		}
	}

	void FixedUpdate()
	{
		if(EndPoint != Vector3.zero)
		{
			if(_curDelay < Delay)
			{
				_curDelay += Time.fixedDeltaTime;
			}
			else if(_currentTime <= Period)
			{
				if(_rigidBody.IsSleeping())
				{
					_rigidBody.WakeUp();
				}
				
				float t = _currentTime,
					  d = Period;

				Vector3 v = _targetPos - _prevPos;
				Vector3 s = _prevPos;
				
				// Quadratic ease in-out with t rescaled to 0..2. With s.x = 0 and v.x = 4, halfway
				// (t = 1) gives 2, and the end (t = 2, then 1 after the decrement) gives -2 * (-1
				// - 1) = 4.
				if((t /= d/2) < 1) 
				{
					_curPos.x = v.x/2 * t * t + s.x;
					_curPos.y = v.y/2 * t * t + s.y;
				}
				else 
				{
					t--;
					_curPos.x = -v.x/2 * (t*(t-2) - 1) + s.x;
					_curPos.y = -v.y/2 * (t*(t-2) - 1) + s.y;
				}

				_rigidBody.MovePosition(_parent.position + _curPos);
				
				if(ParentedMovement)
				{
					gameObject.transform.localPosition = _curPos;
				}

				_currentTime += Time.fixedDeltaTime;
			}
			else if(_curRest < RestTime)
			{
				if(_rigidBody.IsAwake())
				{
					_rigidBody.Sleep();
				}

				_curRest += Time.fixedDeltaTime;
				
				if(gameObject.tag == "MovingPlatform")
				{
					// Rounds Y to one decimal while resting, so 3.47 becomes 3.5.
					_curPos.y = Mathf.Round(_curPos.y * 10.0f) / 10.0f;

					_rigidBody.MovePosition(_parent.position + _curPos);

					if(ParentedMovement)
					{
						gameObject.transform.localPosition = _curPos;
					}
				}
			}
			else if(!_reverse)
			{
				_curRest = 0;
				_currentTime = 0;
				_curPos = _targetPos;
				_targetPos = _prevPos;
				_prevPos = _curPos;
				_reverse = true;
			}
			else if(GroupDelay != -1 && _curGroup < GroupDelay)
			{
				_curGroup += Time.deltaTime;
			}
			else 
			{
				// With GroupDelay -1 the delay timer is never reset, so Delay applies only before
				// the first leg.
				if(GroupDelay != -1)
				{
					_curDelay = 0;
					_curGroup = 0;
				}

				_curRest = 0;
				_currentTime = 0;
				_curPos = _targetPos;
				_targetPos = _prevPos;
				_prevPos = _curPos;
				_reverse = false;	
			}
		}
		
		// _preDeltaPos starts at zero, so the first step's DeltaPos is the whole position.
		DeltaPos = _rigidBody.position - _preDeltaPos;
		_preDeltaPos = _rigidBody.position;
	}
}
