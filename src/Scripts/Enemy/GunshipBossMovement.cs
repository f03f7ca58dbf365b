/*
 * Moves the gunship boss around the room centre with chained LeanTween moves. Each leg starts the
 * other on completion, and the loop runs until EntityOnDeath cancels the object's tweens. Start
 * launches the loop before switching to random mode, so the first leg still uses the 4 second
 * period and zero offsets and heads to (RoomCenter.x, 0). Every later leg picks a new random
 * target and takes 2 seconds after a 1 second rest.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Random = UnityEngine.Random;

public class GunshipBossMovement : MonoBehaviour
{


	public Vector3 RoomCenter = new Vector3(28, 5);

	LTDescr _patrolLeft;
	LTDescr _patrolRight;

	bool _isHighGround;
	bool _isRandom;

	float _randX;
	float _randY;
	float _rest;
	float _period;
	// Use this for initialization
	void Start()
	{

		_isRandom = false;
		_period = 4f;
		_rest = 0.016f;

		StartPatrol();
		StartRandom();
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void StartRandom()
	{
		_isRandom = true;
		_period = 2f;
		_rest = 1f;
	}

	public void SetHighGround(bool b)
	{
		_isHighGround = b;
	}

	public void StartPatrol()
	{
		System.Action Left = () => {};
		System.Action Right = () => {};

		Left = () =>
		{
			if(_isRandom)
			{
				if(_isHighGround)
				{
					_randX = Random.Range(-5f, 5f);
					// _randY holds an absolute y, not an offset. The high-ground range has equal
					// bounds, so it always gives RoomCenter.y+4. The normal range spans
					// RoomCenter.y-1 to RoomCenter.y+4.
					_randY = Random.Range(RoomCenter.y+4, RoomCenter.y+4);
				}
				else
				{
					_randX = Random.Range(-5f, 5f);
					_randY = Random.Range(RoomCenter.y-1, RoomCenter.y+4);
				}
			}

			_patrolLeft = 
				LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x+_randX, _randY), _period).setEase(LeanTweenType.easeInOutCubic).
					setOnComplete(Right).setDelay(_rest);
		};
		
		Right = () => 
		{
			if(_isRandom)
			{
				if(_isHighGround)
				{
					_randX = Random.Range(-5f, 5f);
					_randY = Random.Range(RoomCenter.y+4, RoomCenter.y+4);
				}
				else
				{
					_randX = Random.Range(-5f, 5f);
					_randY = Random.Range(RoomCenter.y-1, RoomCenter.y+4);
				}
			}

			_patrolRight = 
				LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x-_randX, _randY), _period).setEase(LeanTweenType.easeInOutCubic).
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
