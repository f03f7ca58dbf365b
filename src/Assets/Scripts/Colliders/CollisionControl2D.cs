/*
 * A kinematic 2D mover that steps its own stored velocity each FixedUpdate by casting rays from
 * its BoxCollider2D instead of relying on physics responses. Move refreshes the ray origins, adds
 * carry from moving platforms, runs the horizontal pass and then the vertical pass (each clips the
 * step at the nearest box-collider hit), and moves the Rigidbody2D. Results land in
 * FrameCollisions, which each Move resets, and are sent to sibling components by SendMessage.
 * After moving, FixedUpdate applies gravity, ground friction and bounce reflection. Awake must run
 * before any Move, because it sets the ray spacing that every pass reads.
 */
using UnityEngine;

[RequireComponent (typeof (LayerMask))]
[RequireComponent (typeof (BoxCollider2D))]
public class CollisionControl2D : MonoBehaviour
{
    public bool                  UpdateOffCamera = true;

    /// <summary>
    /// Rays start this far inside the collider and are lengthened by it, so a body resting flush
    /// against a surface still gets a hit.
    /// </summary>
    private const float         _skinWidth = 0.015f;
    private float               _hRaySpacing;
    private float               _vRaySpacing;

    private GameObject          _camera;
    
    /// <summary>
    /// CalculateRaySpacing raises any count below 2 except exactly 1 up to 2, so 0 or negative
    /// values become 2.
    /// </summary>
    public int                  HRayCount = 4;
    public int                  VRayCount = 4;

    private BoxCollider2D       _boxCollider;
    public LayerMask            CollisionMask;

    /// <summary>
    /// These two are read only by calculateGravity, so changing them after Awake has no effect
    /// until it is called again.
    /// </summary>
    public float                jumpHeight = 7;
    public float                timeToApex = .5f;

    /// <summary>
    /// Overwritten by calculateGravity in Awake, so Inspector values here are replaced.
    /// </summary>
    public float                gravity;
    public float                jumpVelocity;


    public bool                 isStatic   = false;
    public bool                 UseGravity;
    /// <summary>
    /// Fraction of horizontal velocity removed each fixed step while grounded under gravity.
    /// </summary>
    public float                friction   = 0.0f;
    /// <summary>
    /// Scale of the reflected velocity after a hit; 0 disables bouncing.
    /// </summary>
    public float                bounce     = 0.0f;

    private bool                _didAddJump = false;
    private bool                _didBounceY;
    /// <summary>
    /// Raised by the collision passes and consumed by FixedUpdate in the same step.
    /// </summary>
    private bool                _didBounceX;

    /// <summary>
    /// True while standing on a MovingPlatform; it makes vertical rays start from the bottom edge
    /// and suppresses horizontal platform carry.
    /// </summary>
    private bool                _onPlatformVertical;
    /// <summary>
    /// Grounded state from the previous Move, captured before FrameCollisions is reset.
    /// </summary>
    private bool                _wasBelow;
    private bool                _noLag;

    private float               _delta;
    private float               _dirX;
    private float               _dirY;
    private bool                _didCollide;
    private float               _rayLength;
    private Bounds              _tempBounds;

    /// <summary>
    /// Whether the first (leftmost) and last (rightmost) vertical ray hit in the latest vertical
    /// pass.
    /// </summary>
    private bool[]              _edges = new bool[2];

    /// <summary>
    /// Reset clears only the four direction flags; the object and platform references are cleared
    /// by the collision passes themselves.
    /// </summary>
    public struct CurrentCollisions
    {
        public bool             above;
        public bool             below;
        public bool             left;
        public bool             right;
        public GameObject       objectY;
        public ObstacleMove     platformY;
        public GameObject       objectX;
        public ObstacleMove     platformX;

        public void Reset()
        {
            above = false;
            below = false;
            left  = false;
            right = false;
        }
    }

    /// <summary>
    /// Corners of the collider bounds shrunk by the skin width on every side.
    /// </summary>
    private struct RaycastOrigins
    {
        public Vector2          topLeft;
        public Vector2          topRight;
        public Vector2          botLeft;
        public Vector2          botRight;
    }

    public CurrentCollisions    FrameCollisions;
    private RaycastOrigins      _raycastOrigins;
    private Vector3             _velocity;
    /// <summary>
    /// Extra displacement from moving platforms, zeroed at the start of each Move and added to the
    /// step alongside velocity.
    /// </summary>
    private Vector3             _platformDiffs;
    private Rigidbody2D         _rigidBody;
    private bool                _badFrameSkip;
    private float               _prevDelta;
    private float               _smoothX;
    private float               _smoothY;
    private float               _smoothZ;

    /// <summary>
    /// The collider is fetched first because the origins and spacing read its bounds; the spacing
    /// is computed only here, so later collider resizes do not change it.
    /// </summary>
    void Awake ()
    {
        _boxCollider = gameObject.GetComponent<BoxCollider2D>();

        UpdateRaycastOrigins();
        CalculateRaySpacing();
        calculateGravity();

        FrameCollisions = new CurrentCollisions();
        _velocity       = new Vector3();
        _platformDiffs  = new Vector3();
        _badFrameSkip   = false;
    }

    void Start ()
    {
        // When no Rigidbody2D exists, a kinematic one is added so that forces do not move it and
        // motion comes from MovePosition in Move.
        _rigidBody = gameObject.GetComponent<Rigidbody2D>();
        if (_rigidBody == null)
        {
            _rigidBody = gameObject.AddComponent<Rigidbody2D>();

            _rigidBody.useAutoMass  = false;
            _rigidBody.mass         = 1.0f;
            _rigidBody.drag         = 0.0f;
            _rigidBody.angularDrag  = 0.0f;
            _rigidBody.gravityScale = 1.0f;
            _rigidBody.isKinematic  = true;

            _rigidBody.interpolation            = RigidbodyInterpolation2D.None;
            _rigidBody.sleepMode                = RigidbodySleepMode2D.NotSleeping;
            _rigidBody.collisionDetectionMode   = CollisionDetectionMode2D.Discrete;
            _rigidBody.constraints              = RigidbodyConstraints2D.FreezePositionX |
                                                  RigidbodyConstraints2D.FreezePositionY;
        }
        // Looked up by tag; FixedUpdate retries the lookup while it is null.
        _camera = GameObject.FindGameObjectWithTag("MainCamera");
    }

    //  calculate gravity and jump power based on input time
    public
    void calculateGravity ()
    {
        // Derived from h = ½·g·t²: jumpHeight 7 and timeToApex 0.5 give gravity = -14/0.25 = -56
        // and jumpVelocity = 56·0.5 = 28.
        this.gravity    = -(2 * jumpHeight) / Mathf.Pow(timeToApex, 2);
        this.jumpVelocity = Mathf.Abs(gravity) * timeToApex;
    }

    //  is the time where movement doesn't work properly?
    private
    bool lagCheck ()
    {
        // True when this frame's vertical displacement is at most 0.7 units and the frame time is
        // at most 0.32 s.
        return Mathf.Abs(this._velocity.y * Time.deltaTime) <= 0.7f && 
               Time.deltaTime <= 0.32f;
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        if (_camera == null)
        {
            _camera = GameObject.FindGameObjectWithTag("MainCamera");
        }
        
        // Simulates only within 30 units of the camera, as measured by GOMacros.getDistanceTo,
        // unless UpdateOffCamera is set; otherwise the body is put to sleep.
        if (GOMacros.getDistanceTo(gameObject, _camera) <= 30.0f ||
            UpdateOffCamera == true)
        {
            if (_rigidBody.IsSleeping())
            {
                _rigidBody.WakeUp();
            }

            // Gravity is added after the move, so it affects the next step, and only when this
            // Move found no floor.
            Move(_velocity * Time.fixedDeltaTime);
            //  gravity tick
            if (UseGravity && !FrameCollisions.below)
            {
                _velocity.y += gravity * Time.fixedDeltaTime;
            }
        } 
        else
        {
            if (_rigidBody.IsAwake())
            {
                _rigidBody.Sleep();
            }
        }

        // Friction and bounce run even when the body is out of range. Example: friction 0.1 turns
        // vx 10 into 9, and so on, until |vx| drops below 1 and snaps to 0; speeds at or below 1
        // are left untouched.
        if (UseGravity && FrameCollisions.below && friction > 0.0f)
        {
            if (Mathf.Abs(_velocity.x) > 1)
            {
                _velocity.x -= _velocity.x * this.friction;
                if (Mathf.Abs(_velocity.x) < 1)
                {
                    _velocity.x = 0;
                }
            }
        }
       
        // After a floor hit off a platform, VerticalCollisions has already replaced _velocity.y
        // with the clipped landing speed, so the rebound scales that speed rather than the
        // incoming one.
        if (_didBounceY && bounce > 0.0f)
        {
            _didBounceY = false;
            _velocity.y = _velocity.y * -1.0f * bounce;
            gameObject.SendMessage("CCBounceCheck", null, SendMessageOptions.DontRequireReceiver);
        }

        if (_didBounceX && bounce > 0.0f)
        {
            _didBounceX = false;
            _velocity.x = _velocity.x * -1.0f * bounce;
            gameObject.SendMessage("CCBounceCheck", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void setUseGravity (bool b)
    {
        this.UseGravity = b;
    }

    public void setVelocityX (float x)
    {
        _velocity.x = x;
    }

    public void setVelocityY (float y)
    {
        _velocity.y = y;
    }

    public Vector3 GetVelocity()
    {
        return _velocity;
    }

    /// <summary>
    /// A positive y marks a jump, and clearing platformY and _onPlatformVertical stops the next
    /// Move from carrying the body with the platform it is leaving.
    /// </summary>
    public void AddVelocity (Vector3 velocity)
    {
        if (velocity.y > 0.0f)
        {
            _didAddJump = true;
        }
        float dx = _velocity.x += velocity.x;
        _velocity.x = Mathf.SmoothDamp(_velocity.x, dx, ref _smoothX, 0.1f);

        _velocity.y += velocity.y;
        _velocity.z += velocity.z;

        FrameCollisions.platformY = null;
        _onPlatformVertical = false;
    }

    /// <summary>
    /// True when the facing edges of the two boxes in direction dirY are within 0.5 units.
    /// </summary>
    bool approximateVertical (Bounds boxA, Bounds boxB, float dirY)
    {
        if (dirY > 0.0f)
        {
            return Mathf.Abs(boxB.min.y - boxA.max.y) < 0.5f;
        } 
        else 
        {
            return Mathf.Abs(boxB.max.y - boxA.min.y) < 0.5f;

        }
    }

    /// <summary>
    /// Horizontal counterpart of approximateVertical, comparing x edges in direction dirX.
    /// </summary>
    bool approximateHorizontal (Bounds boxA, Bounds boxB, float dirX)
    {
        if (dirX > 0.0f)
        {
            return Mathf.Abs(boxB.min.x - boxA.max.x) < 0.5f;
        } 
        else 
        {
            return Mathf.Abs(boxB.max.x - boxA.min.x) < 0.5f;
        }
    }

    /// <summary>
    /// Each hit clips velocity.y to stop the skin width short and shortens _rayLength, so later
    /// rays register only closer hits and the nearest one wins. Example: velocity.y -0.5 gives a
    /// ray length of 0.515; a hit at 0.3 sets velocity.y to -0.285 and the ray length to 0.3.
    /// </summary>
    void VerticalCollisions (ref Vector3 velocity)
    {
        _dirY               = Mathf.Sign(velocity.y);
        _rayLength          = Mathf.Abs(velocity.y) + _skinWidth;
        _didCollide         = false;

        FrameCollisions.objectY     = null;
        FrameCollisions.platformY   = null;

        _edges[0] = false;
        _edges[1] = false;

        for (int i = 0; i < VRayCount; ++i)
        {
            // Mathf.Sign(0) is 1, so a zero step casts upward from the top edge unless the body is
            // on a platform, in which case the rays start from the bottom edge.
            Vector2 rayOffset = _dirY == -1.0f || _onPlatformVertical ?  _raycastOrigins.botLeft :
                                                                         _raycastOrigins.topLeft;

            // Offset by velocity.x because the horizontal pass has already run, so the rays start
            // where the body will be.
            rayOffset += Vector2.right * (_vRaySpacing * i + velocity.x);

            // The own collider is disabled for the cast so the ray cannot hit the body itself.
            _boxCollider.enabled = false;
            RaycastHit2D hit        = Physics2D.Raycast(rayOffset, 
                                                        Vector2.up * _dirY, 
                                                        _rayLength, 
                                                        (int)CollisionMask);
            _boxCollider.enabled = true;

            Debug.DrawRay(rayOffset,
                          Vector2.up * _rayLength * _dirY,
                          Color.red);

            if (hit.collider == null)
            {
                continue;
            }
            
            if (hit.collider.gameObject == gameObject)
            {
                continue;
            }
          
            // Hits on colliders other than BoxCollider2D are ignored.
            if (hit.collider as BoxCollider2D)
            {
                velocity.y = (hit.distance - _skinWidth) * _dirY;
                _rayLength = hit.distance;

                _didCollide                 = true;
                FrameCollisions.objectY     = hit.collider.gameObject;

                if (FrameCollisions.objectY.tag == "MovingPlatform")
                {
                    // Can be null if the tagged object has no ObstacleMove.
                    FrameCollisions.platformY   = hit.collider.gameObject.GetComponent<ObstacleMove>();
                    _onPlatformVertical         = true;
                }

                if (i == 0)
                {
                    _edges[0] = true;
                } else if (i == VRayCount - 1)
                {
                    _edges[1] = true;
                }
                _didBounceY = true;
            }
        }
        // Called on every pass; with no hits both flags are false and no message is sent.
        onEdgeCheck(_edges);
        if (_didCollide)
        {
            if (_dirY == -1.0f)
            {
                FrameCollisions.below   = true;
                if (!_onPlatformVertical)
                {
                    // Converts the clipped step back to per-second speed, capped at 0: -0.285 at
                    // dt 0.02 gives -14.25. On a platform the speed is instead one gravity step,
                    // so the body keeps pressing down.
                    _velocity.y = Mathf.Min(0.0f, (velocity.y / Time.fixedDeltaTime));
                } else
                {
                    _velocity.y = gravity * Time.fixedDeltaTime;
                }
                onFloorCollide();
            } 
            else
            {
                FrameCollisions.above   = true;
                onCeilingCollide();
            }
        }
    }

    void onFloorCollide ()
    {
        this._didAddJump = false;
        gameObject.SendMessage("CCFloorCheck", 
                               null, SendMessageOptions.DontRequireReceiver);
    }

    void onCeilingCollide ()
    {
        gameObject.SendMessage("CCCeilingCheck", 
                               null, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only the middle rays are ignored. If only the leftmost ray hits, CCRightEdgeCheck is sent;
    /// if only the rightmost hits, CCLeftEdgeCheck is sent; if both or neither hit, nothing is
    /// sent.
    /// </summary>
    void onEdgeCheck (bool[] e)
    {
        if (e[0] && !e[1])
        {
            gameObject.SendMessage("CCRightEdgeCheck", 
                                   null, SendMessageOptions.DontRequireReceiver);
            return;
        } 
        else if (!e[0] && e[1])
        {
            gameObject.SendMessage("CCLeftEdgeCheck", 
                                   null, SendMessageOptions.DontRequireReceiver);
            return;
        }
        return;
    }

    /// <summary>
    /// Runs before the vertical pass, so its ray origins are not shifted by velocity.y; rays stack
    /// upward from a bottom corner.
    /// </summary>
    void HorizontalCollisions (ref Vector3 velocity)
    {
        _dirX = Mathf.Sign(velocity.x);
        _rayLength = Mathf.Abs(velocity.x) + _skinWidth;
        _didCollide = false;
        
        FrameCollisions.objectX   = null;
        FrameCollisions.platformX = null;

        for (int i = 0; i < HRayCount; ++i)
        {
            // Because Mathf.Sign(0) is 1, a zero x step (reached only when gravity is off) casts
            // right.
            Vector2 rayOffset = _dirX == -1.0f ? _raycastOrigins.botLeft : _raycastOrigins.botRight;
            rayOffset += Vector2.up * (_hRaySpacing * i);

            _boxCollider.enabled = false;
            RaycastHit2D hit        = Physics2D.Raycast(rayOffset, 
                                                        Vector2.right * _dirX, 
                                                        _rayLength, 
                                                        (int)CollisionMask);
            _boxCollider.enabled = true;

            Debug.DrawRay(rayOffset,
                          Vector2.right * _rayLength * _dirX,
                          Color.red);

            if (hit.collider == null)
            {
                continue;
            }
            
            if (hit.collider.gameObject == gameObject)
            {
                continue;
            }
          
            if (hit.collider as BoxCollider2D)
            {
                velocity.x = (hit.distance - _skinWidth) * _dirX;
                _rayLength = hit.distance;

                _didCollide                 = true;
                FrameCollisions.objectX = hit.collider.gameObject;

                if (FrameCollisions.objectX.tag == "MovingPlatform")
                {
                    FrameCollisions.platformX = hit.collider.gameObject.GetComponent<ObstacleMove>();
                }
                _didBounceX = true;
              
            }
        }

        if (_didCollide)
        {
            if (_dirX == -1.0f)
            {
                FrameCollisions.left = true;
            } 
            else
            {
                FrameCollisions.right = true;
            }
            onWallCollide();
        }
    }

    /// <summary>
    /// CCWallJump fires only when the body was not grounded at the previous Move; both wall
    /// messages pass the hit object.
    /// </summary>
    void onWallCollide ()
    {
        this._didAddJump = false;

        if (!_wasBelow)
        {
            gameObject.SendMessage("CCWallJump", 
                                   null, SendMessageOptions.DontRequireReceiver);
        }

        if (FrameCollisions.left)
        {
            gameObject.SendMessage("CCLeftWallCheck", 
                                           FrameCollisions.objectX, SendMessageOptions.DontRequireReceiver);
        } 
        if (FrameCollisions.right)
        {
            gameObject.SendMessage("CCRightWallCheck", 
                                   FrameCollisions.objectX, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Runs before the collision passes, using the platform references left by the previous Move.
    /// </summary>
    void MovingPlatforms (ref Vector3 velocity)
    {
        _onPlatformVertical = false;

        float diff = 0.0f;

        if (FrameCollisions.platformY != null)
        {
            BoxCollider2D boxCollider = FrameCollisions.platformY.GetComponent<BoxCollider2D>();

            // Pushes the body up by the overlap when its bottom has sunk below the platform top
            // while its centre is still above the platform centre.
            if (_boxCollider.bounds.min.y < boxCollider.bounds.max.y &&
                _boxCollider.bounds.center.y > boxCollider.bounds.center.y)
            {
                diff = boxCollider.bounds.max.y - _boxCollider.bounds.min.y;
                _platformDiffs.y += diff;
            }

            _platformDiffs.y += FrameCollisions.platformY.DeltaPos.y; 
            velocity.x += (FrameCollisions.platformY.DeltaPos.x); 

            float dir = Mathf.Sign(velocity.x);

            velocity.x = Mathf.Abs(velocity.x);
            
            // The cast truncates toward zero, so own speeds between -1 and 1 count as standing.
            // Example: at dt 0.02, own speed 10 gives a step of 0.2; with platform DeltaPos.x 0.05
            // the combined step is 0.25, and min keeps 0.2. Standing still gives max(0, 0.05) =
            // 0.05, so the body rides the platform.
            if ((int)_velocity.x != 0)
            {
                velocity.x = Mathf.Min(Mathf.Abs(_velocity.x * Time.fixedDeltaTime), velocity.x);
            } else
            {
                velocity.x = Mathf.Max(Mathf.Abs(_velocity.x * Time.fixedDeltaTime), velocity.x);
            }

            velocity.x = velocity.x * dir;
            _onPlatformVertical = true;
        }
        // Side contact with a platform is used only when not riding one; the overlap correction
        // uses the direction from the previous horizontal pass.
        if (FrameCollisions.platformX != null && !_onPlatformVertical)
        {
            BoxCollider2D boxCollider = FrameCollisions.platformX.GetComponent<BoxCollider2D>();

            if (_dirX == 1)
            {
                if (_boxCollider.bounds.max.x > boxCollider.bounds.min.x)
                {
                    diff = boxCollider.bounds.min.x - _boxCollider.bounds.max.x;
                    _platformDiffs.x += diff;
                }
            } else if (_dirX == -1)
            {
                if (_boxCollider.bounds.min.x < boxCollider.bounds.max.x)
                {
                    diff = boxCollider.bounds.max.x - _boxCollider.bounds.min.x;
                    _platformDiffs.x += diff;
                }
            }
            _platformDiffs.x += FrameCollisions.platformX.DeltaPos.x; 
            _platformDiffs.y += FrameCollisions.platformX.DeltaPos.y; 
        }
    }

    /// <summary>
    /// Re-casts down 1 unit from the bottom edge, without a velocity offset. A later ray's hit
    /// overwrites an earlier one, and if no ray hits, both references stay null.
    /// </summary>
    void MovingPlatformRecheck ()
    {
        FrameCollisions.objectY     = null;
        FrameCollisions.platformY   = null;

        for (int i = 0; i < VRayCount; ++i)
        {
            Vector2 rayOffset = _raycastOrigins.botLeft;
            rayOffset        += Vector2.right * (_vRaySpacing * i);
            _boxCollider.enabled = false;
            RaycastHit2D hit = Physics2D.Raycast(rayOffset, 
                                        Vector2.up * -1.0f, 
                                        1.0f, // the ray skin length
                                        (int)CollisionMask);
            _boxCollider.enabled = true;

            if (hit.collider != null && hit.collider.gameObject == gameObject)
            {
                continue;
            }
            else if (hit.collider as BoxCollider2D)
            {
                FrameCollisions.objectY = hit.collider.gameObject;

                if (FrameCollisions.objectY.tag == "MovingPlatform")
                {
                    FrameCollisions.platformY = hit.collider.gameObject.GetComponent<ObstacleMove>();
                }
            }
        }
    }

    public
    void Move (Vector3 velocity)
    {
        UpdateRaycastOrigins();
        // Captured before Reset so onWallCollide can see the previous grounded state.
        _wasBelow = FrameCollisions.below;
        FrameCollisions.Reset();
        _didBounceY = false;
        _didBounceX = false;
        
        _platformDiffs.x = 0.0f;
        _platformDiffs.y = 0.0f;

        MovingPlatforms(ref velocity);

        // With gravity on, a zero component skips its pass; a skipped vertical pass leaves below
        // false, so gravity resumes next step.
        if (velocity.x != 0 || !UseGravity)
        {
            HorizontalCollisions(ref velocity);
        }

        if (velocity.y != 0 || !UseGravity)
        {
            VerticalCollisions(ref velocity);
        }

        if (FrameCollisions.objectY != null && FrameCollisions.platformY != null)
        {
            MovingPlatformRecheck();
        }

        // The z components are dropped by the Vector2 casts.
        _rigidBody.MovePosition(_rigidBody.position + (Vector2)velocity + (Vector2)_platformDiffs);
    }

    void UpdateRaycastOrigins ()
    {
        _tempBounds = _boxCollider.bounds;
        // Expand changes the total size, so -2·skin moves each side inward by one skin width.
        _tempBounds.Expand(-_skinWidth * 2);

        _raycastOrigins.botLeft.x = _tempBounds.min.x;
        _raycastOrigins.botLeft.y = _tempBounds.min.y; 

        _raycastOrigins.botRight.x = _tempBounds.max.x;
        _raycastOrigins.botRight.y = _tempBounds.min.y; 

        _raycastOrigins.topLeft.x = _tempBounds.min.x;
        _raycastOrigins.topLeft.y = _tempBounds.max.y;

        _raycastOrigins.topRight.x = _tempBounds.max.x;
        _raycastOrigins.topRight.y = _tempBounds.max.y;
    }

    /// <summary>
    /// Example: collider width 1 shrinks to 0.97, and with VRayCount 4 the spacing is 0.97/3 ≈
    /// 0.323, putting rays at 0, 0.323, 0.647 and 0.97 from the left.
    /// </summary>
    void CalculateRaySpacing()
    {
        Bounds bounds = _boxCollider.bounds;
        bounds.Expand(-_skinWidth * 2);

        //  rays have to be at least 2, if there is only 1, start it in the middle
        if (HRayCount != 1)
        {
            HRayCount = Mathf.Clamp(HRayCount, 2, int.MaxValue);
            _hRaySpacing = bounds.size.y / (HRayCount - 1);
        } else
        {
            _hRaySpacing = bounds.size.y * 0.5f;
        }

        if (VRayCount != 1)
        {
            VRayCount = Mathf.Clamp(VRayCount, 2, int.MaxValue);
            _vRaySpacing = bounds.size.x / (VRayCount - 1);
        } else
        {
            _vRaySpacing = bounds.size.x * 0.5f;
        }
    }
}
