/*
 * Patrolling walker that turns at edges and walls; flying walkers also turn 15 units either side
 * of spawn. Spotting a target stops it in Idle. When the target leaves range it walks away from
 * the target and clears it so scanning resumes. Damage turns it to face the remembered target, and
 * _resetTime, decremented each frame, throttles turns and reacquisition.
 */
using UnityEngine;

public class EnemyAIWalk : EnemyAIBase
{
	float _resetTime;

    bool _hasTarget;
    GameObject _lastTarget;
	
	private void Awake()
	{
		base.Awake();
	}
	
	private void Start()
	{
		base.Start();
		
		_control2D.setUseGravity(true);
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX( _walkSpeed);
	}
	
	private void Update()
	{
		_resetTime = Mathf.Max( 0f, _resetTime - Time.deltaTime);

        if (IsFlying)
        {
            if (gameObject.transform.position.x <= _startPosition.x - 15f && _walkSpeed < 0f)
            {
                reverseWalk();
            }

            if (gameObject.transform.position.x >= _startPosition.x + 15f && _walkSpeed > 0f)
            {
                reverseWalk();
            }
        }
	}

	protected override void resetInRange()
    {
        if (_resetTime == 0f && _walkSpeed != 0f && !_isFiring)
        {
            _resetTime = 0.1f;

            GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);

            _walkSpeed = 0f;
            _control2D.setVelocityX(_walkSpeed);
            playAnimation("Idle");
            flipSprite();

            _hasTarget = true;
            _lastTarget = _currentTarget;
        }
	}
	
	protected override void resetOutRange()
    {
        if (_resetTime == 0f && !_isFiring)
        {
            _resetTime = 1f;

            GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);

            // The direction is opposite to the target: a target on the left (cos < 0) gives
            // +DefaultWalk.
            _walkSpeed = Mathf.Abs(DefaultWalk) * -1f * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));

            _control2D.setVelocityX(_walkSpeed);
            flipSprite();
            playAnimation("Walk");

			
			_currentTarget = null;
        }
	}
	
	void reverseWalk ()
    {
        if (_isFiring || _resetTime > 0f) return;
        
        _resetTime = 0.5f;

        // From a stop the walker resumes at DefaultWalk and then negates, so 5 becomes -5.
        if (_walkSpeed == 0f)
        {
            _walkSpeed = DefaultWalk;
        }

        _walkSpeed *= -1f;
        _control2D.setVelocityX( _walkSpeed);
        flipSprite();
        playAnimation("Walk");
    }
	
	void CCRightEdgeCheck ()
    {
		if( _walkSpeed > 0f && _resetTime == 0f)
        {
            reverseWalk();
        }
       
	}
	
	void CCLeftEdgeCheck ()
    {
		if( _walkSpeed < 0f && _resetTime == 0f)
        {
            reverseWalk();
        }
        
	}
	
	void CCRightWallCheck ()
    {
		// The wall callbacks skip the cooldown test, but reverseWalk still applies it.
		if( _walkSpeed > 0f)
        {
            reverseWalk();
        }
	}
	
	void CCLeftWallCheck ()
    {
		if( _walkSpeed < 0f)
        {
            reverseWalk();
        }
	}
	
	protected void EntityOnHealthDamage()
    {
        playAnimation("Hit");
        if (_lastTarget == null) return;

        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

        // It turns only when facing away from the target. Mathf.Sign(0) is 1, so a stopped walker
        // counts as facing right.
        if (currentMx != targetMx)
        {
            reverseWalk();
        }
    }

    protected void EntityOnShieldDamage()
    {
        if (_lastTarget == null) return;
        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

        if (currentMx != targetMx)
        {
            reverseWalk();
        }
    }
	
}
