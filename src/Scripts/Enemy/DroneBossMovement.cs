/*
 * Moves the drone boss back and forth across the room with chained LeanTween moves. Each leg
 * starts the other when it completes, so the loop runs until EntityOnDeath cancels the object's
 * tweens. StartRandom switches to shorter legs with a 2 second rest and random offsets. While
 * DroneBossPhases is in phase 6, every leg switches the all-direction weapon on again.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Random = UnityEngine.Random;

public class DroneBossMovement : MonoBehaviour
{


	public Vector3 RoomCenter = new Vector3(28, 5);

	LTDescr _patrolLeft;
	LTDescr _patrolRight;

	bool _isRandom;

    float _randX;
    float _randY;
	float _rest;
	float _period;
	DroneBossPhases _fsm;
	DroneBossAllDir _allDir;
	// Use this for initialization
	void Start()
	{
		_fsm = gameObject.GetComponent<DroneBossPhases>();
		_allDir = gameObject.GetComponent<DroneBossAllDir>();
		
		_isRandom = false;
		_period = 4f;
		_rest = 0.016f;
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void StartRandom()
	{
		_isRandom = true;
		_period = 2.5f;
		_rest = 2f;
	}

	public void StartPatrol()
	{
		System.Action Left = () => {};
		System.Action Right = () => {};

		Left = () =>
		{
			if(_isRandom)
			{
				// Integer Random.Range excludes its max, so the x offset is -2 to 2 and the y
				// offset -4 to 3. With the default centre, the left leg ends between x 18 and 22
				// and the right leg between 34 and 38.
				_randX = Random.Range(-2, 3);
				_randY = Random.Range(-4, 4);
			}

			if(_fsm.Phase==6)
			{
				_allDir.Activate(true);
			}

			_patrolLeft = 
				LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x-8+_randX, RoomCenter.y+_randY), _period).setEase(LeanTweenType.easeInOutCubic).
					setOnComplete(Right).setDelay(_rest);
		};
		
		Right = () => 
		{
			if(_isRandom)
			{
				_randX = Random.Range(-2, 3);
				_randY = Random.Range(-4, 4);
			}

			if(_fsm.Phase==6)
			{
				_allDir.Activate(true);
			}

			_patrolRight = 
				LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x+8-_randX, RoomCenter.y+_randY), _period).setEase(LeanTweenType.easeInOutCubic).
					setOnComplete(Left).setDelay(_rest);
		};

		Left();
	}

	public void EntityOnDeath()
	{
		LeanTween.cancel(gameObject);
		enabled = false;
	}
}
