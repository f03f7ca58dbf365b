/*
 * Runs a laser through a repeating timed cycle each frame. It waits Delay, grows the Beam child
 * over Period, holds for ActiveTime, stays off for GroupDelay, then resets all four timers and
 * starts again. OnLaserCharge, OnLaserFire and OnLaserEnd go to this object and its parents, and
 * the three flags make each message and animation fire once per cycle.
 */
using UnityEngine;

public class ObstacleLaser : MonoBehaviour {
	// Public
	public float Delay;
	public float Period;
	public float ActiveTime;
	public float GroupDelay;

	// Protected
	private float _curDelay;
	private float _currentTime;
	private float _curRest;
	private float _curGroup;

	private Vector3 _finalScale;
	private Vector3 _prevScale;
	private Vector3 _curScale;

	private GameObject _beam;
	private GameObject _end;

	private DragonBonesSprite _animator;

	private bool _charging;
	private bool _firing;
	private bool _idle;
	
	// Function
	void Awake()
	{
		_animator = gameObject.GetComponent<DragonBonesSprite>();

		_beam = gameObject.transform.Find("Beam").gameObject;;
		
		if(_beam.transform.Find("End"))
		{
			_end = _beam.transform.Find("End").gameObject;
		}
	}
	
	void Start() 
	{
		_curDelay = 0;
		_currentTime = 0;
		_curRest = 0;
		_curGroup = 0;
		
		_charging = false;
		_firing = false;
		_idle = false;
		
		// The authored beam scale is kept as the full size before it is zeroed, so the beam starts
		// hidden.
		_finalScale = _beam.transform.localScale;
		_beam.transform.localScale = Vector3.zero;

		if(_end != null)
		{
			// End's X scale is the reciprocal of a quarter of the beam's full X scale: a full X of
			// 8 gives 0.5.
			_end.transform.localScale = new Vector3(1.0f/(_finalScale.x * 0.25f), 1.5f, 1.5f);
		}
	}
	
	void Update () 
	{
		if(_curDelay < Delay)
		{
			_curDelay += Time.deltaTime;

			// With Delay 2 this fires once _curDelay passes 1.5; with Delay 0 the whole branch is
			// skipped and no charge is announced.
			if(!_charging && Delay - _curDelay < 0.5f)
			{
				gameObject.SendMessageUpwards("OnLaserCharge", null, SendMessageOptions.DontRequireReceiver);
				_animator.PlayAnimation("charging");
				_charging = true;
			}

			if(_beam.activeSelf)
			{
				_beam.SetActive(false);
			}
		}
		else if(_currentTime <= Period)
		{
			_curScale = (_finalScale * 2.0f - _beam.transform.localScale) * _currentTime/Period + _prevScale;
			_curScale.z = 1;
			_beam.transform.localScale = _curScale;
			_currentTime += Time.deltaTime;

			if(!_firing)
			{
				gameObject.SendMessageUpwards("OnLaserFire", null, SendMessageOptions.DontRequireReceiver);
				_animator.PlayAnimation("fire");
				_firing = true;
				_idle = false;
				_beam.SetActive(true);
			}
		}
		else if(_curRest < ActiveTime)
		{
			_curRest += Time.deltaTime;
		}
		else if(_curGroup < GroupDelay && GroupDelay != -1)
		{
			_curGroup += Time.deltaTime;
			_beam.transform.localScale = Vector3.zero;
			
			if(!_idle)
			{
				_animator.PlayAnimation("idle");

				gameObject.SendMessageUpwards("OnLaserEnd", null, SendMessageOptions.DontRequireReceiver);
				_idle = true;
				_charging = false;
				_firing = false;
			}

			if(_beam.activeSelf)
			{
				_beam.SetActive(false);
			}
		}
		else
		{
			_curDelay = 0;
			_currentTime = 0;
			_curRest = 0;
			_curGroup = 0;
			_beam.transform.localScale = Vector3.zero;
			
			if(!_idle)
			{
				_animator.PlayAnimation("idle");

				gameObject.SendMessageUpwards("OnLaserEnd", null, SendMessageOptions.DontRequireReceiver);
				_idle = true;
				_charging = false;
				_firing = false;
			}

			if(_beam.activeSelf)
			{
				_beam.SetActive(false);
			}
		}
	}
}
