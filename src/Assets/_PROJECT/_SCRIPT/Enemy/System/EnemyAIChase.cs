/*
 * Chasing walker. It patrols at DefaultWalk, stops when it spots a target, and when the target
 * leaves range heads toward it at three-quarter speed, hopping if grounded. Update counts down
 * _resetTime, the cooldown that throttles turns and jumps, and keeps flying chasers within 15
 * units of spawn while they have no target. Edge and wall callbacks turn a patrolling chaser
 * around, but once it has a target they call jumpChase, a leap toward the last known target.
 */
using UnityEngine;

public class EnemyAIChase : EnemyAIBase
{
    public float JumpVel = 15f;

    /// <summary>
    /// Cooldown in seconds. Most actions require it to be zero and then restart it.
    /// </summary>
    float _resetTime;

    bool _hasTarget;
    GameObject _lastTarget;

    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        base.Start();

        _control2D.setUseGravity(true);
        _walkSpeed = DefaultWalk;
        _control2D.setVelocityX(_walkSpeed);
    }

    void Update()
    {
        _resetTime = Mathf.Max(0f, _resetTime - Time.deltaTime);

        if (IsFlying && !_hasTarget)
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

	protected override void resetInRange ()
    {
        // The _walkSpeed test means a chaser that is already stopped is not stopped again.
        if (_resetTime == 0f && _walkSpeed != 0f && !_isFiring)
        {
            _resetTime = 0.1f;

			GOMacros.drawRayTo( gameObject, _currentTarget, Color.blue);

            _walkSpeed = 0f;
			_control2D.setVelocityX( _walkSpeed);
            playAnimation("Walk");

            _hasTarget = true;
            _lastTarget = _currentTarget;
        }
	}
	
	protected override void resetOutRange ()
    {
        if (_resetTime == 0f && !_isFiring)
        {
            _resetTime = 1f;

			GOMacros.drawRayTo( gameObject, _currentTarget, Color.red);

			// mx is +1 when the target lies to the right (cos > 0) and -1 otherwise. For example,
			// DefaultWalk 5 and a target at 180 degrees give _walkSpeed -5 and a velocity of
			// -3.75.
			float mx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo( gameObject, _currentTarget)*Mathf.Deg2Rad));
            _walkSpeed = Mathf.Abs(DefaultWalk)*mx;
            
			
			_control2D.setVelocityX( _walkSpeed*.75f);
            // The jump needs ground contact below, no flight, and a vertical velocity under 1.
            if (_control2D.GetVelocity().y < 1f && !IsFlying && _control2D.FrameCollisions.below)
            {
                _control2D.setVelocityY(JumpVel);
                playAnimation("Jump");
            }
            
            flipSprite();
            playAnimation("Walk");

            
        }
	}
	
	void reverseWalk ()
    {
        if (_isFiring || _resetTime > 0f) return;
        
        _resetTime = 0.5f;

        // A stopped chaser restarts at DefaultWalk before negating, so from rest it turns to
        // -DefaultWalk.
        if (_walkSpeed == 0f)
        {
            _walkSpeed = DefaultWalk;
        }

        _walkSpeed *= -1f;
        _control2D.setVelocityX( _walkSpeed);
        flipSprite();

        playAnimation("Walk");
		
		DebugExtension.DebugCircle( gameObject.transform.position, Vector3.forward, Color.yellow, .33f, 0.16f);
    }
	
	void CCRightEdgeCheck ()
    {
        if (_walkSpeed > 0f && !_hasTarget && _resetTime == 0f)
        {
            reverseWalk();
        }
        else if (_hasTarget && _resetTime == 0f)
        {
            jumpChase();
        }
	}
	
	void CCLeftEdgeCheck ()
    {
        if (_walkSpeed < 0f && !_hasTarget && _resetTime == 0f)
        {
            reverseWalk();
        }
        else if (_hasTarget && _resetTime == 0f)
        {
            jumpChase();
        }
	}
	
	void CCRightWallCheck (object wall)
    {
        // A wall that is the object named EnemyCollider is always turned away from, never jumped
        // over.
        bool onEnemyCollider = (wall as GameObject).name == "EnemyCollider";

        if (_walkSpeed > 0f && !_hasTarget)
        {
            reverseWalk();
        }
        else if (_hasTarget && _resetTime == 0f && !onEnemyCollider)
        {
            jumpChase();
        }
        else
        {
            reverseWalk();
        }
	}
	
	void CCLeftWallCheck (object wall)
    {
        bool onEnemyCollider = (wall as GameObject).name == "EnemyCollider";

        if (_walkSpeed < 0f && !_hasTarget)
        {
            reverseWalk();
        }
        else if (_hasTarget && _resetTime == 0f && !onEnemyCollider)
        {
            jumpChase();
        }
        else
        {
            reverseWalk();
        }
	}

    void jumpChase()
    {
		if( _lastTarget == null) return;

        // Mathf.Sign returns 1 for zero, so a stopped chaser counts as facing right.
        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
        
        if (currentMx != targetMx)
        {
            reverseWalk();
            DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.cyan, .33f, 0.16f);
        }
        // This is set after reverseWalk, so the cooldown ends up at 0.2 s whether or not the turn
        // happened.
        _resetTime = 0.2f;
		
		if( !IsFlying )
        {
            _control2D.setVelocityY(JumpVel);

            // Example: DefaultWalk 5 and a target on the left give a leap speed of -7.5.
            _walkSpeed = DefaultWalk*1.5f*targetMx;
			_control2D.setVelocityX( _walkSpeed);
            flipSprite();

            playAnimation("Jump");

            DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.gray, .33f, 0.16f);
        }
    }

    protected override void EntityOnHealthDamage(Bullet bullet)
    {
        playAnimation("Hit");

		// When the chaser was facing away from the remembered target, a hit turns it around; with
		// no remembered target it only requests the animation.
		if(_lastTarget == null) return;

        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
        
        if (currentMx != targetMx)
        {
            reverseWalk();
        }
    }

    protected void EntityOnShieldDamage()
    {
		if(_lastTarget == null) return;
		
        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
        
        if (currentMx != targetMx)
        {
            reverseWalk();
        }
    }
    
}
