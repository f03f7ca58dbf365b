/*
 * Fleeing walker. It patrols at DefaultWalk, freezes when it spots a target, and when that target
 * leaves range runs the opposite way, hopping if grounded. It then clears the target so the base
 * scan can pick it up again. _resetTime, counted down each frame in Update, throttles turns and
 * jumps. Edge and wall callbacks turn the walker around and, once a target has been seen, call
 * jumpRun to leap away from the last known target.
 */
using UnityEngine;

public class EnemyAIRunaway : EnemyAIBase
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
	}

	protected override void resetInRange()
    {
        if (_resetTime == 0f && _walkSpeed != 0f && !_isFiring)
        {
            _resetTime = 0.1f;

            GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);

            _walkSpeed = 0f;
            _control2D.setVelocityX(_walkSpeed);
            playAnimation("Walk");
            flipSprite();

            _hasTarget = true;
            _lastTarget = _currentTarget;
        }
	}
	
	protected override void resetOutRange ()
    {
        if (_resetTime == 0f && !_isFiring)
        {
            _resetTime = 1f;

            GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);

            // The extra -1 reverses the chase direction: a target to the right (cos > 0) gives
            // -DefaultWalk.
            _walkSpeed = Mathf.Abs(DefaultWalk) * -1f * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
            _control2D.setVelocityX(_walkSpeed);
            if (_control2D.GetVelocity().y < 1f && !IsFlying && _control2D.FrameCollisions.below)
            {
                _control2D.setVelocityY(15f);
                playAnimation("Jump");
            }

            flipSprite();
            playAnimation("Walk");

			
			// Clearing the target sends the next AI tick back to scanning instead of repeating
			// this hook.
			_currentTarget = null;
        }
	}
	
	void reverseWalk ()
    {
        if (_isFiring || _resetTime > 0f) return;
        
        _resetTime = 0.5f;

        if (_walkSpeed == 0f)
        {
            _walkSpeed = DefaultWalk;
        }
        _walkSpeed *= -1f;

        _control2D.setVelocityX( _walkSpeed);
        flipSprite();

        playAnimation("Walk");
    }

    void CCRightEdgeCheck()
    {
        // reverseWalk restarts the cooldown at 0.5 s, so when it runs here the jumpRun test below
        // fails. jumpRun only happens when no turn was made.
        if (_walkSpeed > 0f && _resetTime == 0f)
        {
            reverseWalk();
        }
        if (_hasTarget && _resetTime == 0f)
        {
            jumpRun();
        }
    }

    void CCLeftEdgeCheck()
    {
        if (_walkSpeed < 0f && _resetTime == 0f)
        {
            reverseWalk();
        }
        if (_hasTarget && _resetTime == 0f)
        {
            jumpRun();
        }
    }

    void CCRightWallCheck(object wall)
    {
        bool onEnemyCollider = (wall as GameObject).name == "EnemyCollider";

        if (_walkSpeed > 0f)
        {
            reverseWalk();
        }
        // If the first reverseWalk ran, the one in the else branch returns early on the fresh
        // cooldown.
        if (_hasTarget && _resetTime == 0f && !onEnemyCollider)
        {
            jumpRun();
        }
        else
        {
            reverseWalk();
        }
    }

    void CCLeftWallCheck(object wall)
    {
        bool onEnemyCollider = (wall as GameObject).name == "EnemyCollider";

        if (_walkSpeed < 0f)
        {
            reverseWalk();
        }
        if (_hasTarget && _resetTime == 0f && !onEnemyCollider)
        {
            jumpRun();
        }
        else
        {
            reverseWalk();
        }
    }
	
	void jumpRun()
    {
		if( _lastTarget == null) return;

        if (!IsFlying)
        {
            _control2D.setVelocityY(15f);
            playAnimation("Jump");
        }

        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

        // It turns when already facing the target, so the leap carries it away.
        if (currentMx == targetMx)
        {
            reverseWalk();
        }

        _resetTime = 0.2f;
    }

    protected void EntityOnHealthDamage()
    {
        playAnimation("Hit");

		// With no remembered target, any hit turns the walker around; otherwise it turns only if
		// it was facing the target.
		if(_lastTarget == null)
        {
            reverseWalk();
        }
        else
        {
            float currentMx = Mathf.Sign(_walkSpeed);
            float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

            if (currentMx == targetMx)
            {
                reverseWalk();
            }
        }

    }

    protected void EntityOnShieldDamage()
    {
        if (_lastTarget == null)
        {
            reverseWalk();
        }
        else
        {
            float currentMx = Mathf.Sign(_walkSpeed);
            float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

            if (currentMx == targetMx)
            {
                reverseWalk();
            }
        }
    }
}
