/*
 * Shared enemy logic. Start caches the collision mover and animator, turns MinHeight and MaxHeight
 * from offsets into world heights, and starts a coroutine that runs AIUpdate every 0.16 s while
 * the component is enabled. On each tick a flying enemy bounces between those heights. The enemy
 * then either scans for a target or, once it has one, tests whether that target has left range,
 * and passes the result to the virtual resetInRange and resetOutRange hooks that subclasses fill
 * in. StopAndFire and ResumeAfterFire bracket firing through _isFiring, and EntityOnDeath freezes
 * the enemy and disables the component.
 */
using UnityEngine;
using System.Collections;

public class EnemyAIBase : MonoBehaviour
{
	protected CollisionControl2D _control2D;
	protected Vector2 _spriteOffset;
	protected GameObject _currentTarget;
    protected AnimatorBase _animatorRig;
    protected Vector3 _startPosition;

    /// <summary>
    /// Detection radius in world units. It is used both for the overlap scan and for the
    /// leave-range distance test, and subclasses may change it before Start.
    /// </summary>
    protected float _aiRange = 3f;
    protected float _prevWalkSpeed;

	public float DefaultWalk = 5f;
    protected float _walkSpeed;
    protected bool _isFiring;

    public bool IsFlying = false;
    public float DefaultFlight = 3f;
    protected float _flightSpeed;

    /// <summary>
    /// These are entered as offsets from the spawn height. Start rewrites both to absolute y
    /// values, so after Start they hold world heights.
    /// </summary>
    public float MinHeight = 0f;
    public float MaxHeight = 10f;

	protected void Awake () 
	{

	}

	protected void Start ()
    {
		_control2D = gameObject.GetComponent<CollisionControl2D >();
        _animatorRig = gameObject.GetComponentInChildren<AnimatorBase>();
		_currentTarget = null;
		_spriteOffset = TargetFunctions.getSpriteOffset( gameObject );
        _flightSpeed = DefaultFlight;
        _isFiring = false;

        _startPosition = gameObject.transform.position;

        // Example: spawn y 2, MinHeight 0 and MaxHeight 10 give a flight band from y 2 to y 12.
        MinHeight = _startPosition.y + MinHeight;
        MaxHeight = _startPosition.y + MaxHeight;

        StartCoroutine(AIUpdateRoutine());
	}
    /// <summary>
    /// OnEnable runs before Start on first activation, so _animatorRig is still null then and
    /// playAnimation does nothing. Walk is only requested on later re-enables.
    /// </summary>
    protected void OnEnable()
    {
        playAnimation("Walk");
    }

	
	IEnumerator AIUpdateRoutine()
    {
        while (true)
        {
            // Coroutines keep running on a disabled component, so this check is what stops AI
            // ticks after EntityOnDeath sets enabled to false.
            if (enabled)
            {
                AIUpdate();
            }
            yield return new WaitForSeconds(0.16f);
        }
    }
	
	void AIUpdate()
    {
        // Gravity is switched off on the first flying tick only. Later ticks leave the vertical
        // velocity set by reverseFloat alone.
        if (IsFlying && _control2D.UseGravity)
        {
            _control2D.setUseGravity(false);
            _control2D.setVelocityY(_flightSpeed);
        }

        if (IsFlying)
        {
            // Reversal happens only while moving toward the bound, so staying past it for several
            // ticks does not flip the direction back and forth.
            if(gameObject.transform.position.y <= MinHeight)
            {
                CCFloorCheck();
            }

            if(gameObject.transform.position.y >= MaxHeight)
            {
                CCCeilingCheck();
            }
        }
		

		// Nothing in this class clears _currentTarget, so a subclass that wants to rescan must
		// null it in resetOutRange.
		if( _currentTarget == null)
		{
			checkPlayerInRange();
		}
		else
		{
			checkPlayerOutRange();
		}
		
	}

	void checkPlayerInRange ()
	{
		float tSX = gameObject.transform.position.x + _spriteOffset.x
				  , tSY = gameObject.transform.position.y + _spriteOffset.y;
		
		int targetMask = TargetFunctions.getTargetMask( gameObject );
		float range = _aiRange;
		
		Collider2D[] targets = Physics2D.OverlapCircleAll(new Vector2(tSX, tSY), range, targetMask);
		
		DebugExtension.DebugCircle(new Vector3(tSX, tSY, 0f), Vector3.forward, Color.green, range, 0.16f);
		
		foreach( Collider2D target in targets)
        {
			// Only BoxCollider2D hits count; other collider shapes on the target layers are
			// ignored.
			if( !(target as BoxCollider2D)) continue;
			
			Vector2 tgSO = TargetFunctions.getSpriteOffset( target.gameObject );
			float tgX = target.gameObject.transform.position.x + tgSO.x
				  , tgY = target.gameObject.transform.position.y + tgSO.y;
			
			// Atan2 gives the direction from -180 to 180 degrees, with 0 pointing right. For
			// example, a target 3 units left and 3 units up gives 135.
			float angle = Mathf.Atan2(tgY-tSY, tgX-tSX);
			float degAngle = Mathf.Rad2Deg*angle;
			float distanceTo = Mathf.Sqrt(Mathf.Pow(tgY-tSY,2)+Mathf.Pow(tgX-tSX,2));
			bool hasLOS = TargetFunctions.checkLineOfSight( gameObject, target, new Vector2(tSX, tSY), degAngle, distanceTo);	
			
			// The first collider that passes the target, angle and line-of-sight tests becomes the
			// target and the loop stops, so collider order decides between several candidates.
			if( TargetFunctions.isValidTarget( gameObject, target, false ) &&
			   TargetFunctions.isValidAngle( gameObject, degAngle, 180f ) &&
			    hasLOS)
			{				
				_currentTarget = target.gameObject;
				resetInRange();
				break;
			}
		}
	}
    protected virtual void resetInRange() { }
	
	void checkPlayerOutRange ()
	{
		float tSX = gameObject.transform.position.x + _spriteOffset.x
				  , tSY = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 tgSO = TargetFunctions.getSpriteOffset( _currentTarget.gameObject );
		float tgX = _currentTarget.gameObject.transform.position.x + tgSO.x
			  , tgY = _currentTarget.gameObject.transform.position.y + tgSO.y;
		
		float angle = Mathf.Atan2(tgY-tSY, tgX-tSX);
		float degAngle = Mathf.Rad2Deg*angle;
		float distanceTo = Mathf.Sqrt(Mathf.Pow(tgY-tSY,2)+Mathf.Pow(tgX-tSX,2));

		Color dbgColor = Color.red;
		// Loss is judged by distance and angle only, not line of sight. The hook runs on every
		// tick the target stays outside, so overrides need their own cooldown or must clear the
		// target.
		if( distanceTo > _aiRange || !TargetFunctions.isValidAngle( gameObject, degAngle, 180f ))
        {
			resetOutRange();
			dbgColor = Color.blue;
		}
		
		DebugExtension.DebugCircle(new Vector3(tSX, tSY, 0f), Vector3.forward, dbgColor, distanceTo, 0.16f);
	}
    protected virtual void resetOutRange() { }

	void reverseFloat()
    {
        // A zero speed is first restored to DefaultFlight, so a stopped flier resumes moving. For
        // example, DefaultFlight 3 and speed 0 give -3.
        if (_flightSpeed == 0f)
            _flightSpeed = DefaultFlight;

        _flightSpeed *= -1f;

        _control2D.setVelocityY(_flightSpeed);
	}
    void CCCeilingCheck()
    {
        if (IsFlying && _flightSpeed > 0f)
        {
            reverseFloat();
        }
    }

    void CCFloorCheck()
    {
        if (IsFlying && _flightSpeed < 0f)
        {
            reverseFloat();
        }
    }

    /// <summary>
    /// _isFiring makes the subclass hooks and AfterKnockback leave the enemy still until
    /// ResumeAfterFire.
    /// </summary>
    public void StopAndFire()
    {
        _isFiring = true;
        _control2D.setVelocityX(0f);
        playAnimation("Idle");
    }

    public void SetCurrentTarget(GameObject go)
    {
        _currentTarget = go;
    }

    public void ResumeAfterFire()
    {
        _isFiring = false;
        _control2D.setVelocityX(_walkSpeed);

        if (_animatorRig)
        {
            if (_walkSpeed != 0f)
            {
                playAnimation("Walk");
            }
            else
            {
                playAnimation("Idle");
            }
        }

        flipSprite();
    }


    /// <summary>
    /// DefaultWalk and DefaultFlight are zeroed as well, so reverse methods that restart from
    /// defaults cannot resume movement after death.
    /// </summary>
    protected void EntityOnDeath()
    {
        playAnimation("Death");

        LeanTween.cancel(gameObject);

        _control2D.setVelocityX(0f);
        _control2D.setVelocityY(0f);

        _walkSpeed = 0f;
        _prevWalkSpeed = 0f;
        DefaultWalk = 0f;
        DefaultFlight = 0f;
        IsFlying = false;
        this.enabled = false;
    }

    protected virtual void EntityOnHealthDamage(Bullet bullet)
    {
        playAnimation("Hit");
    }

    /// <summary>
    /// A dead Entity only plays Death, and Hit never reaches the animator. While the animator is in
    /// Jump or Death, no new state starts except Death. Example: a dead enemy asked for Walk plays
    /// nothing, but Death plays even in the middle of Jump.
    /// </summary>
    protected void playAnimation(string anim)
    {
        bool condition1 = anim != "Death";
        condition1 = condition1 && (gameObject.GetComponent<Entity>() && gameObject.GetComponent<Entity>().IsDead());

        if(condition1)
        {

        }
        else if (_animatorRig && anim != "Hit")
        {
            bool condition2 = !_animatorRig.IsCurrentStateName("Jump") 
                            && !_animatorRig.IsCurrentStateName("Death");
            condition2 = condition2 || anim == "Death";

            if (condition2)
            {
                _animatorRig.Play(anim);
            }
        }
    }

    protected void flipSprite()
    {
        // A zero speed keeps the last facing; a negative speed faces left through flipX.
        if (gameObject.GetComponent<SpriteRenderer>() &&
            _walkSpeed != 0f)
        {
            gameObject.GetComponent<SpriteRenderer>().flipX = _walkSpeed < 0f;
        }
    }

    public void AfterKnockback()
    {
        // Without an Entity component, or while firing or dead, the enemy is held still on both
        // axes instead of resuming its walk.
        if (!_isFiring && (gameObject.GetComponent<Entity>() &&
            !gameObject.GetComponent<Entity>().IsDead()))
        {
            _control2D.setVelocityX(_walkSpeed);
        }
        else
        {
            _control2D.setVelocityX(0f);
            _control2D.setVelocityY(0f);
        }
    }
}
