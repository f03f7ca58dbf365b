/*
 * Moves the mech boss within a box around its parent, holding a set distance from its target and
 * crossing the room whenever it reaches a horizontal bound. Update finds a target through the
 * three weapon components and caches its Rigidbody2D. FixedUpdate then steps toward or away from
 * the target and starts a swap at a bound; stepping pauses during the swap until endSwap clears
 * _swapping. MechBossPhases changes the public flags, Speed and RangeToTarget as the fight
 * advances.
 */
using UnityEngine;

public class MechBossMovement: MonoBehaviour
{
    /// <summary>
    /// FollowX and RunX approach or retreat along the straight line to the target, which moves both
    /// axes.
    /// </summary>
    public bool FollowX;
    public bool RunX;
    public bool BoundX;
    public float BoundMinX;
    public float BoundMaxX;

    public bool FollowY;
    public bool RunY;
    public bool BoundY;
    public float BoundMinY;
    public float BoundMaxY;

    /// <summary>
    /// This is the preferred distance to the target. FixedUpdate steps by the difference from it.
    /// </summary>
    public float RangeToTarget = 10;
    public float Speed = 0.06f;
    public bool Jumping = false;
    public Vector3 RoomCenter = new Vector3(28, 0.8f);


    private MechBossRockets _hMissiles;
    private MechBossTrackingShot _guns;
    private MechBossVMissiles _vMissiles;
    private MechBossPhases _fsm;
    private GameObject _currentTarget;
    private Rigidbody2D _rigidBody;
    private Rigidbody2D _targetBody;
    private SpriteRenderer _sprite;
    private AnimatorBase _animatorRig;
    private Vector2 _currentPos;
    private float _angleToTarget;
    private bool _swapping;

    // Use this for initialization
    void Start()
    {
        _hMissiles = base.gameObject.GetComponent<MechBossRockets>();
        _vMissiles = base.gameObject.GetComponent<MechBossVMissiles>();
        _guns = base.gameObject.GetComponent<MechBossTrackingShot>();
        _fsm = base.gameObject.GetComponent<MechBossPhases>();
        _rigidBody = base.gameObject.GetComponent<Rigidbody2D>();
        _sprite = base.gameObject.GetComponent<SpriteRenderer>();
        _animatorRig = base.gameObject.GetComponent<AnimatorBase>();
        _currentTarget = null;
        _targetBody = null;
        _swapping = false;


        // Bounds and RoomCenter are given relative to the parent and are turned into world values
        // here. The object must have a parent for this to work.
        BoundMinX += base.gameObject.transform.parent.position.x;
        BoundMaxX += base.gameObject.transform.parent.position.x;
        BoundMinY += base.gameObject.transform.parent.position.y;
        BoundMaxY += base.gameObject.transform.parent.position.y;
        RoomCenter += base.gameObject.transform.parent.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (_rigidBody == null)
        {
            _rigidBody = base.gameObject.GetComponent<Rigidbody2D>();
        }

        // The weapons are asked in order: rockets, tracking guns, vertical missiles. The first one
        // with a target wins, and a found target is kept until it becomes null.
        if (_currentTarget == null)
        {
            _currentTarget = _hMissiles.GetCurrentTarget();
        }

        if (_currentTarget == null)
        {
            _currentTarget = _guns.GetCurrentTarget();
        }

        if (_currentTarget == null)
        {
            _currentTarget = _vMissiles.GetCurrentTarget();
        }

        if (_currentTarget != null)
        {
            _targetBody = _currentTarget.GetComponent<Rigidbody2D>();
        }
    }

    void FixedUpdate()
    {  
        // Nothing moves without a target, or while a swap jump or tween is in progress.
        if (_currentTarget == null || _swapping)
        {
            return;
        }

        float x1 = _rigidBody.position.x;
        float y1 = _rigidBody.position.y;
        float x2 = _targetBody.position.x;
        float y2 = _targetBody.position.y;

        float angle = Mathf.Atan2(y2 - y1, x2 - x1);
        float distance = GOMacros.getDistanceTo(this.gameObject, _currentTarget);

        _currentPos = _rigidBody.position;

        // range is positive when the boss is too far and negative when too close. Example:
        // distance 14, RangeToTarget 10 and Speed 0.06 give a 0.24 unit step toward the target.
        // With RunX at distance 6, range is -4, giving a 0.24 unit step away.
        float range = distance - RangeToTarget;
        if ((RunX && range < 0.0f) ||
            (FollowX && range > 0.0f))
        {
            _currentPos.x += range * Mathf.Cos(angle) * Speed;
            _currentPos.y += range * Mathf.Sin(angle) * Speed;
        }

        // FollowY closes a Speed fraction of the vertical gap each step, and RunY widens it by the
        // same amount. If both are set, FollowY wins.
        float rangey = y2 - _currentPos.y;
        if (FollowY)
        {
            _currentPos.y += rangey * Speed;
        }
        else if (RunY)
        {
            _currentPos.y -= rangey * Speed;
        }      

        // Clamping makes exact equality with a bound possible, which is how the swaps below are
        // detected.
        _currentPos.x = Mathf.Clamp(_currentPos.x, BoundMinX, BoundMaxX);
        _currentPos.y = Mathf.Clamp(_currentPos.y, BoundMinY, BoundMaxY);

        // Reaching the left bound starts a swap to the right. With Jumping, this is a jump with
        // velocity (24, 16) that ends after 0.6 s. Otherwise it is a 3 s eased tween to 8 units
        // inside the right bound, at room-centre height and z 10. The current step is still
        // applied below.
        if (_currentPos.x == BoundMinX)
        {            
            _swapping = true;
            if (Jumping)
            {
                CollisionControl2D ccontrol = this.gameObject.GetComponent<CollisionControl2D>();
                ccontrol.setVelocityY(16);
                ccontrol.setVelocityX(24.0f);
                LeanTween.delayedCall(0.6f, endSwap);
            }
            else
            {
                if(!_animatorRig.IsCurrentStateName("ChargeIdle"))
                {
                    _animatorRig.Play("IdleCharge");
                }

                LeanTween.move(gameObject, new Vector3(BoundMaxX - 8f, RoomCenter.y, 10), 3.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
            }            
        }
        // This mirrors the left-bound case: it jumps or tweens back toward the left bound.
        if (_currentPos.x == BoundMaxX)
        {
            _swapping = true;
            if (Jumping)
            {
                CollisionControl2D ccontrol = this.gameObject.GetComponent<CollisionControl2D>();
                ccontrol.setVelocityY(16);
                ccontrol.setVelocityX(-24.0f);
                LeanTween.delayedCall(0.6f, endSwap);
            }
            else
            {
                if (!_animatorRig.IsCurrentStateName("ChargeIdle"))
                {
                    _animatorRig.Play("IdleCharge");
                }

                LeanTween.move(gameObject, new Vector3(BoundMinX + 8f, RoomCenter.y, 10), 3.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
            }
        }

        _rigidBody.MovePosition(_currentPos);
        // The sprite is flipped when the target lies to the left, so the boss faces the target's
        // side.
        _sprite.flipX = Mathf.Cos(angle) < 0;
    }

    /// <summary>
    /// Called by the jump's delayed call or at the end of the move tween. Stepping resumes on the
    /// next FixedUpdate.
    /// </summary>
    void endSwap()
    {
        _animatorRig.Play("ChargeIdle");
        _swapping = false;
    }

    public void EntityOnDeath()
    {
        // Cancels tweens on the boss and disables the component, so FixedUpdate no longer moves
        // it.
        LeanTween.cancel(gameObject);
        enabled = false;
    }
}
