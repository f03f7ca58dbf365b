/*
 * Scout that flees and calls for help. It has an 8-unit detection range and scales its health and
 * shield with the level. Once activated by seeing a target, losing it or taking damage, it counts
 * down 5 seconds on a Warning text child and then has EnemyScoutSpawn summon enemies. Its movement
 * follows the same pattern as the fleeing walker: freeze on sight, run away when the target leaves
 * range, turn at edges and walls, and leap away through jumpRun, all throttled by _resetTime. None
 * of its methods consult _isFiring.
 */
using UnityEngine;

public class EnemyAIScoutRun : EnemyAIBase
{
    float _resetTime;

    bool _hasTarget;
    GameObject _lastTarget;

    /// <summary>
    /// _didActivate starts the countdown, and _didSpawn ends it after the single summon.
    /// </summary>
    bool _didActivate;
    bool _didSpawn;
    float _countdown;
    int _prevCount;

    TextMesh _text;
	
	private void Awake()
	{
		base.Awake();

        // These values replace any set on the component before base.Start and Start read them.
        _aiRange = 8f;
        DefaultWalk = 5f;

        _didActivate = false;
        _didSpawn = false;
        _countdown = 5f;
	}
	
	private void Start()
	{
		base.Start();
		
		_control2D.setUseGravity(true);
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX( _walkSpeed);

        _text = gameObject.transform.Find("Warning").GetComponent<TextMesh>();

        // The bonus is floor(LevelScale / 3) * 2 for each stat. For example, LevelScale 7 gives +4
        // health and +4 shield.
        gameObject.GetComponent<Entity>().health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 2);
        gameObject.GetComponent<Entity>().shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 2);
        gameObject.GetComponent<Entity>().ResetEntity();
        // This seeds the whole-second tracker, so the first pulse fires when the display drops
        // from 5 to 4.
        _prevCount = (int)_countdown;
	}
	
	private void Update()
	{
		_resetTime = Mathf.Max( 0f, _resetTime - Time.deltaTime);

        if (_didActivate && !_didSpawn)
        {
            // The clamp at zero lets the equality test below be reached exactly. The display
            // truncates, so 4.7 s shows 4.
            _countdown = Mathf.Max(0f, _countdown - Time.deltaTime);
            _text.text = "" + (int)(_countdown);

            // This runs once: spawnNewEnemies sets _didSpawn, which skips this block on later
            // frames.
            if (_countdown == 0f)
            {
                _text.gameObject.SetActive(false);
                _text.text = "";

                spawnNewEnemies();
            }

            // Each time the shown whole number falls, the text grows to 1.5 times its size and
            // shrinks back, 0.25 s each way.
            if ((int)_countdown < _prevCount)
            {
                LeanTween.scale(_text.gameObject, new Vector3(1.5f, 1.5f, 1.5f), .25f)
                         .setOnComplete(() =>
                         {
                             LeanTween.scale(_text.gameObject, new Vector3(1f, 1f, 1f), .25f);
                         });
            }

            _prevCount = (int)_countdown;           
        }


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
        // Stopping here also starts the summon countdown.
        if (_resetTime == 0f && _walkSpeed != 0f)
        {
            _resetTime = 0.1f;

            GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);

            _walkSpeed = 0f;
            _control2D.setVelocityX(_walkSpeed);
            playAnimation("Idle");

            _hasTarget = true;
            _lastTarget = _currentTarget;

            _didActivate = true;
        }
	}
	
	protected override void resetOutRange()
    {
        if (_resetTime == 0f)
        {
            _resetTime = 0.1f;

            GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);

            // It runs directly away from the target. The jump impulse needs ground contact, but
            // the Jump animation is requested either way.
            _walkSpeed = Mathf.Abs(DefaultWalk) * -1f * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
            _control2D.setVelocityX(_walkSpeed);
            if (_control2D.GetVelocity().y < 1f && !IsFlying && _control2D.FrameCollisions.below)
            {
                _control2D.setVelocityY(15f);
            }

            flipSprite();
            playAnimation("Jump");
            
			
			// Clearing the target returns the next tick to scanning.
			_currentTarget = null;

            _didActivate = true;
        }
	}
	
	void reverseWalk ()
    {
        // Only the cooldown gates turning here.
        if (_resetTime > 0f) return;
        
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
	
	void CCRightEdgeCheck ()
    {
		if( _walkSpeed > 0f && _resetTime == 0f)
        {
            reverseWalk();
        }
		if( _hasTarget && _resetTime == 0f)
        {
            jumpRun();
        }
	}
	
	void CCLeftEdgeCheck ()
    {
		if( _walkSpeed < 0f && _resetTime == 0f)
        {
            reverseWalk();
        }
		if( _hasTarget && _resetTime == 0f)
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
		if(_lastTarget == null) return;
        
        if( !IsFlying )
        {
            _control2D.setVelocityY(15f);
            playAnimation("Jump");
        }
		
		float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

        if (currentMx == targetMx)
        {
            reverseWalk();
        }

        _resetTime = 0.2f;
    }

    protected void EntityOnHealthDamage()
    {
        playAnimation("Hit");
        // Any hit activates the countdown, even without a remembered target.
        _didActivate = true;
        if (_lastTarget == null) return;

        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

        if (currentMx == targetMx)
        {
            reverseWalk();
        }
    }

    protected void EntityOnShieldDamage()
    {
        _didActivate = true;
        if (_lastTarget == null) return;

        float currentMx = Mathf.Sign(_walkSpeed);
        float targetMx = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

        if (currentMx == targetMx)
        {
            reverseWalk();
        }
    }

    void spawnNewEnemies()
    {
        _didSpawn = true;
        // This passes _currentTarget as it stands when the countdown ends; resetOutRange may
        // already have cleared it.
        gameObject.GetComponent<EnemyScoutSpawn>().Summon(_currentTarget);
    }

    public void EntityOnDeath()
    {
        // The warning text is destroyed before the shared death handling runs.
        Destroy(_text.gameObject);
        base.EntityOnDeath();
    }
}
