using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CharControl : MonoBehaviour, IPreloadable
{
	private Vector3 _touchStart;
	private Vector3 _touchMoving;
	private Vector3 _touchEnd;
	private bool _didRelease;
	private int _moveId;
	private float _touchTime;
	private float _touchOffTime;
	private float _walkSpeed;
	private float _walkAccel;
	private float _touchThreshold;
	private bool _jumping;
	private bool _nextWallJump;
	private bool _turnWallJump;
	private bool _didWallJump;
	private bool _didWallGrab;
	private int _wallFrames;
	private LTDescr _flipTween;
	private string _prevAnimState;
	private int _fallCounter;
	private float _knockbackCounter;
	private float _jumpHoldTime;
	private bool _didSwap;
	private Entity _entity;
	private GameObject _currentTarget;
	private AudioClip _jumpAudio;
	//cloning
	public GameObject PrefabBullet;
	public LayerMask TargetMask;
	public bool ReceivePlayerInput;
	public bool ReceiveButtonInput;
	public GameObject CloneParent;
	public List<GameObject> CloneList;
	public int CloneNumber;
	//MaxJumps - 1 is aquired by pickup items
	public int MaxJumps;
	public int CurrentJumps;
	public bool WallStick;
	public int DataIndex;
	//Prefabs
	private Object _jetParticle;
	private GameObject _glideTrail;
	private GameObject _wallIndicator;
	private Object _jumpParticle;
	private Object _alienDeathEffect;
	
	[HideInInspector]
	public AnimatorBase AlienRig;
	
	private CollisionControl2D _collider2d;
	
	private float _maxSpeed = 8f;
	private bool _canMove = true;
	
	//Preload all assets this object uses
	public void PreloadAssets()
	{
		//Save  load references to prefabs and audio
		_jetParticle = AssetManager.Instance.Load("Jetpack");
		_jumpParticle = AssetManager.Instance.Load("Particles/JumpDust/JumpDust");
		_jumpAudio = AssetManager.Instance.Load("Audio/jump") as AudioClip;
		_alienDeathEffect = AssetManager.Instance.Load("Particles/GalakZ/AlienDeath");
		
		//Instantiate the wall jump indicator
		if(_wallIndicator == null)
		{
			_wallIndicator = (GameObject)Instantiate(AssetManager.Instance.Load("WallJumpIndicator"));
			_wallIndicator.transform.SetParent(gameObject.transform);
			_wallIndicator.transform.localPosition = Vector3.zero;
			_wallIndicator.SetActive(false);
		}
		
		//Force to render this animation in the loader. Otherwise it won't play the first time since its unloded.
		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PreloaderScene")
		{
			Destroy( (GameObject)Instantiate(_jetParticle), .016f);
			Destroy( (GameObject)Instantiate(_jumpParticle), .016f);
			Destroy( (GameObject)Instantiate(_alienDeathEffect), .016f);
		}
	}
	
	// Use this for initialization
	private void Awake()
	{
		_touchTime = -1;
		// Starts above 0.06 so the first touch or click is accepted.
		_touchOffTime = 1;
		_walkSpeed = 0;
		// A drag must pass 0.8% of the screen width to count as walking, e.g. 15.36 px on a 1920
		// px screen.
		_touchThreshold = Screen.width * 0.008f;
		_jumping = false;
		_nextWallJump = false;
		_turnWallJump = false;
		_didWallJump = false;
		_didWallGrab = false;
		CurrentJumps = 0;
		_flipTween = null;
		_prevAnimState = "";
		_entity = gameObject.GetComponent<Entity>();
		_currentTarget = null;
		_glideTrail = null;
		
		_collider2d = gameObject.GetComponent<CollisionControl2D>();
		_collider2d.setUseGravity(true);
		
		_fallCounter = 0; //This is so you can't wall jump falling like an idiot off a cliff
		_knockbackCounter = 0f;
		
	}
	
	// Use this for when your objects are preloaded
	private void Start()
	{
		PreloadAssets();
		cloneInit();
	}
	
	private void OnDestroy()
	{
	}
	
	public void OnDeath()
	{
		if(CloneParent != null)
		{
			// A clone marks itself -1 so its leader's cloneInit drops it. A leader hands the lead
			// to its first clone.
			CloneNumber = -1;
			CloneParent.GetComponent<CharControl>().cloneInit();
		}
		else
		{
			cloneInherit(true);
		}
		
		_collider2d.setVelocityY(18f);
		
		//Anim boom
		Sequence deathSequence = new Sequence();
		deathSequence.PushBack(LeanTween.scale(gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.4f));
		deathSequence.PushBack(LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), 0.1f));
		deathSequence.Run();
			
		GameObject head = AlienRig.PivotObject;
		// Mathf.Sign(0) is 1, so a standing character spins the positive way.
		LeanTween.rotateAround(head, Vector3.forward, 360.0f*Mathf.Sign(_walkSpeed), 0.4f);
		
		LeanTween.delayedCall(0.5f, delegate() {
			//Add explosion
			GameObject newDeath = (GameObject)Instantiate(_alienDeathEffect);
			newDeath.transform.SetParent(GameObject.Find("GameStage").transform);
			newDeath.transform.localPosition = gameObject.transform.localPosition + (Vector3)TargetFunctions.getSpriteOffset(gameObject); 
		});
	}
	
	public void setTouchTime(float delta)
	{
		_touchTime = delta;
	}
	
	public void setWalkSpeed(float speed)
	{
		_walkSpeed = speed;
	}
	
	public float getWalkSpeed()
	{
		if(WallStick || _entity.IsDead())
		{
			return 0f;
		}
		else
		{
			return _walkSpeed;
		}
	}
	
	public void stopWalkSpeed()
	{
		float targetSpeed = 0;
		
		_walkSpeed = Mathf.SmoothDamp(_walkSpeed, targetSpeed, ref _walkAccel, 0.1f);
		if(_knockbackCounter <= 0)
		{
			if(!_jumping || CloneNumber != -1) //Clones can't factor in walk speed midair unless they are a chain
			{ 
				_collider2d.setVelocityX(_walkSpeed);
			}
		}

		if(ReceivePlayerInput)
		{
			if(!_jumping)
			{
				AnimateSpriteState("Idle");
			}
			else if(_wallIndicator.activeSelf && !_turnWallJump)
			{
				AnimateSpriteState("Wall");
			}
			else if(_jumping && !_turnWallJump)
			{
				AnimateSpriteState("Jump");
			}
		}
		
		WallStick = false;
	}
	
	public void AnimateSpriteState(string name)
	{
		if (!_canMove)
		{
			return;
		}
		
		//Only animate if its a different state
		if (!AlienRig.IsCurrentStateName(name) && !AlienRig.IsCurrentStateName("Shoot") && !AlienRig.IsCurrentStateName("ShootWall"))
		{
			if(WallStick && name == "Shoot")
			{
				_prevAnimState = name;
				AlienRig.Play("ShootWall");
				return;
			}
			
			if(name == "Roll" && _prevAnimState == "Jump")
			{
				AlienRig.Play("Roll");				
			}
			
			if(name == "Jump" && _prevAnimState == "Roll")
			{
				return;
			}
			
			if(name == "Wall" && !(_wallFrames >= 6 || _collider2d.GetVelocity().y < 0))
			{
				return;
			}
			
			_prevAnimState = name;
			AlienRig.Play(name);
		}
	}
	
	private void animateSpriteFlip()
	{
		if (_walkSpeed == 0)
		{
			//Do not set any sprite properties since it will mess up the previous walk direction
			return;
		}
		
		bool flipX = (Mathf.Sign(_walkSpeed) < 0);
		
		//Hold Left Hand towards wall when wall stick with gun
		if(WallStick && AlienRig.IsCurrentStateName("Shoot"))
		{
			flipX = !flipX;		
		}
		
		AlienRig.SprRenderer.flipX = flipX;
		StartCoroutine(cloneFlip());
	}
	
	private void initSprites()
	{
		AlienRig = gameObject.GetComponent<AnimatorBase>();
	}
	
	public void cloneInit()
	{
		initSprites();
		
		//Cleanup only for null values
		List<GameObject> cleanUp = new List<GameObject>(CloneList);
		// The index only advances when nothing is removed, because removal shifts the next item
		// into place i.
		for(int i = 0; i < cleanUp.Count; )
		{
			if(cleanUp[i] == null || cleanUp[i].GetComponent<CharControl>().CloneNumber == -1)
			{
				cleanUp.Remove(cleanUp[i]);
				cleanUp.TrimExcess();
			}
			else
			{
				i++;
			}
		}
		CloneList = cleanUp;
		
		//And do the rest
		int sortIndex = 1;
		foreach(GameObject clone in CloneList)
		{
			clone.GetComponent<CharControl>().CloneParent = gameObject; //this must be called first
			clone.GetComponent<CharControl>().CloneNumber = sortIndex;
			
			// Clones get sort orders -1, -2, ... so each draws behind the one before it and the
			// leader (0).
			clone.GetComponent<CharControl>().AlienRig.SprRenderer.sortingOrder = -sortIndex; //Make sure the color arent to bright for lighter chracter
			sortIndex++;
		}
		
		if(CloneNumber == -1)
		{
			AlienRig.SprRenderer.sortingOrder = 0;
		}
	}
	
	//This function handles when power src is removed
	private void cloneInherit(bool up = true)
	{	
		if(CloneList.Count == 0)
		{
			return;
		}
		
		GameObject newParent;
		List<GameObject> newCloneList = new List<GameObject>();
		if(up)
		{
			// Up: the first clone leads and the rest keep their order. Down: the last clone leads.
			// DidSwap keeps every clone from chain movement and from swapping for 0.2 s.
			newParent = CloneList[0];
			CloneList[0].GetComponent<CharControl>().DidSwap();
			CloneList[0].GetComponent<CollisionControl2D>().setVelocityX(0f);
			for(int i = 1; i < CloneList.Count; i++)
			{
				CloneList[i].GetComponent<CharControl>().DidSwap();
				CloneList[i].GetComponent<CollisionControl2D>().setVelocityX(0f);
				newCloneList.Add(CloneList[i]);
			}
		}
		else
		{
			newParent = CloneList[CloneList.Count-1];
			CloneList[CloneList.Count-1].GetComponent<CharControl>().DidSwap();
			CloneList[CloneList.Count-1].GetComponent<CollisionControl2D>().setVelocityX(0f);
			for(int i = 0; i < CloneList.Count-1; i++)
			{
				CloneList[i].GetComponent<CharControl>().DidSwap();
				CloneList[i].GetComponent<CollisionControl2D>().setVelocityX(0f);
				newCloneList.Add(CloneList[i]);
			}
		}
		
		newParent.GetComponent<CharControl>().CloneParent = null;
		newParent.GetComponent<CharControl>().CloneList = newCloneList;
		newParent.GetComponent<CharControl>().CloneNumber = -1;
		newParent.GetComponent<CharControl>().cloneInit();
		newParent.GetComponent<CharControl>().ReceivePlayerInput = true;
		newParent.GetComponent<CharControl>().ReceiveButtonInput = ReceiveButtonInput;
		
		GameObject cameraObj = GameObject.FindWithTag("MainCamera");
		CameraTarget camTarget = cameraObj.GetComponent<CameraTarget>();
		if(camTarget != null)
		{
			camTarget.targetObject = newParent;
		}
		
		//Toggle Style
		Sequence inheritSequence = new Sequence();
		inheritSequence.PushBack(LeanTween.scale(newParent.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.2f, 1.2f, 1.0f), 0.2f));
		inheritSequence.PushBack(LeanTween.scale(newParent.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
		inheritSequence.Run();
		
		GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(newParent);
	}
	
	public void CloneAdd(GameObject newClone)
	{
		// The new clone's own list is cleaned first; the leader then renumbers, and the new clone
		// comes last.
		newClone.GetComponent<CharControl>().cloneInit();
		CloneList.Add(newClone);
	    cloneInit();
	}
	
	private IEnumerator cloneJumpCoroutine(GameObject crC, float crDelay)
	{
		yield return new WaitForSeconds(crDelay);
		crC.GetComponent<CharControl>().doJump(true);
	}
	
	private void cloneJump()
	{
		// Clones jump 0.05 s apart in chain order: 0.05, 0.10, 0.15 s and so on. doJump(true)
		// skips the jump limit.
		float delay = 0.05f;
		
		foreach(GameObject clone in CloneList)
		{
			if(clone == null)
			{
				continue;
			}
			
			//Update myself before jump
			clone.GetComponent<CharControl>().MaxJumps = MaxJumps;
			clone.GetComponent<CharControl>().CurrentJumps = CurrentJumps;
			
			//Do the jump
			StartCoroutine(cloneJumpCoroutine(clone, delay));
			delay += 0.05f;
		}
	}
	
	private void cloneJumpHold()
	{
		foreach(GameObject clone in CloneList)
		{
			if(clone == null)
			{
				continue;
			}
			
			clone.GetComponent<CharControl>().doJumpHold();
		}
	}
	
	private void cloneDetachGlide()
	{
		foreach(GameObject clone in CloneList)
		{
			if(clone == null)
			{
				continue;
			}
			
			clone.GetComponent<CharControl>().detachGlideParticle();
		}
	}
	
	private IEnumerator cloneFlip()
	{
		yield return new WaitForSeconds(0.1f);
		foreach(GameObject clone in CloneList)
		{
			if(clone == null)
			{
				continue;
			}
			
			clone.GetComponent<CharControl>().AlienRig.SprRenderer.flipX = AlienRig.SprRenderer.flipX;
		}
	}
	
	private void cloneWallJump()
	{
		foreach(GameObject clone in CloneList)
		{
			if(clone == null)
			{
				continue;
			}
			
			clone.GetComponent<CharControl>().CCWallJump();
		}
	}
	
	public void CCFloorCheck() //CCFloorCheck
	{
		if(_jumping)
		{
			_jumping = false;
			if(ReceivePlayerInput)
			{
				if(_walkSpeed == 0)
				{
					AnimateSpriteState("Idle");
				}
				else
				{
					AnimateSpriteState("Walk");
				}
			}
			_nextWallJump = false;
			_didWallJump = false;
			_didWallGrab = false;
			animateSpriteFlip();
			detachGlideParticle();
			cloneDetachGlide();
			CurrentJumps = 0;
			_wallIndicator.SetActive(false);
			WallStick = false;
		}
	}
	
	public void CCWallJump() //As clone
	{
		//If pickup is on, turn on wall indicator if we aren't on floor and we touched a wall
		if(ReceivePlayerInput && !_collider2d.FrameCollisions.below && towardWall() && _jumping)
		{
			_didWallJump = false;
			_wallIndicator.SetActive(true);
			if(_collider2d.FrameCollisions.left)
			{	
				_wallIndicator.transform.localPosition = new Vector3(-0.85f, 0.75f, 0f);
				_wallIndicator.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			}
			else if(_collider2d.FrameCollisions.right)
			{
				_wallIndicator.transform.localPosition = new Vector3(0.85f, 0.75f, 0f);
				_wallIndicator.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			}
			
			if(_jumping) //Count wall frames for animation
			{
				_wallFrames++;
				AnimateSpriteState("Wall");
			}
		}
		
		// The first wall contact of a jump arms the next wall jump and passes it to the clones
		// once. Landing resets it.
		if(!_nextWallJump) //Initial case for clone
		{
			_nextWallJump = true;
			animateSpriteFlip();
			StartCoroutine(cloneFlip());
			cloneWallJump();
		}
	}
	
	private void CCLeftWallCheck(object wall) //CCLeftWall
	{
		// Hitting a wall ends knockback early and hands X velocity back to the walk smoothing.
		if(_knockbackCounter > 0.0f)
		{
			_knockbackCounter = 0.0f;
			stopWalkSpeed();
		}
	}
	private void CCRightWallCheck(object wall) //CCRightWall
	{
		if(_knockbackCounter > 0.0f)
		{
			_knockbackCounter = 0.0f;
			stopWalkSpeed();
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
		if(_knockbackCounter > 0f)
		{
			// Knockback counts down even while dead.
			_knockbackCounter -= Time.deltaTime;
		}
		
		if(_entity.IsDead())
		{
			return;
		}
		
		if(ReceivePlayerInput)
		{
			//Special case where you are in the air since you did not jump, and you are not wall sticking
			//Start this case only if it's at least 0.3sec since you fell off
			if(!_jumping && !_collider2d.FrameCollisions.below && !WallStick && _collider2d.GetVelocity().y < -3)
			{
				_fallCounter++;
				if(_fallCounter >= 5 && !_turnWallJump)
				{
					_jumping = true;
					CurrentJumps = 1;
				}
			}
			
			if(Input.touchCount > 0) //Handle input here
			{
				bool buttonTouched = false;
				foreach(Touch touch in Input.touches)
				{
					// The left 66% of the screen, or the finger already steering, is movement. The
					// right third below 85% height is the jump button; only the first button touch
					// per frame is handled.
					if((touch.position.x < Screen.width*0.66f || touch.fingerId == _moveId) && !ReceiveButtonInput)
					{
						//0 - began
						//1 - moved
						//2 - stationary
						//3 - end
						//4 - cancelled
						
						//Lock the start to a new touch since you can slide and other stuffs
						if(_touchOffTime > 0.06f && touch.phase == TouchPhase.Began)
						{
							_didRelease = false;
							_touchStart = (Vector3)touch.position;
							JoyPadTracking.StartPos = (Vector2)_touchStart;
							JoyPadTracking.CurrentPos = (Vector2)_touchStart;
							_touchTime = 0;
							
							_moveId = touch.fingerId;
						}
						else if(_touchOffTime > 0.06f && (touch.phase == TouchPhase.Ended || _didRelease || touch.position.x >= Screen.width*0.66f))
						{
							_didRelease = true;
							_touchEnd = (Vector3)touch.position;
							JoyPadTracking.CurrentPos = (Vector2)_touchStart;
							_touchTime = -1;
							_touchOffTime = 0;
							_moveId = -1;
							
							//UP
							if((_touchEnd.y - _touchStart.y) > 50 && Mathf.Abs(_touchEnd.x - _touchStart.x) < 50 && touch.deltaTime < 0.3f)
							{
								cloneSwap(true);
							}
							
							//DOWN
							else if((_touchEnd.y - _touchStart.y) < -50 && Mathf.Abs(_touchEnd.x - _touchStart.x) < 50 && touch.deltaTime < 0.3f)
							{
								cloneSwap(false);
							}
						}
						else if(!_didRelease)
						{
							_touchMoving = (Vector3)touch.position;
							JoyPadTracking.CurrentPos = (Vector2)_touchMoving;
						}
					}
					else if(touch.position.x >= Screen.width*0.66f && touch.position.y <= Screen.height*0.85f && !buttonTouched) //Do another check even if you already touched
					{
						buttonTouched = true;
						 
						 //Begin allow you to press
						 //Moved can be held still and the state is diff
						 //0 - began
						 //1 - moved
						 //2 - stationary
						 //3 - end
						 //4 - cancelled
						 
						 if(touch.phase == TouchPhase.Began)
						 {
						 	doJump(false);
						 }
						 else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
						 {
						 	if(_jumping)
							{
						 		doJumpHold();
							}
						 }
						 else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
						 {
						 	detachGlideParticle(); //UN-Glide; end of hold
						 	cloneDetachGlide();
						 }
					}
				}				
			}
			else
			{
				if(!ReceiveButtonInput)
				{
					//Check if we are within range; 0.1sec should be fine
					if(_touchOffTime > 0.06f && 
						Input.GetMouseButtonDown(0))
					{
						_didRelease = false;
						_touchStart = Input.mousePosition;
						JoyPadTracking.StartPos = (Vector2)_touchStart;
						JoyPadTracking.CurrentPos = (Vector2)_touchStart;
						_touchTime = 0;
					}
					else if(_touchOffTime > 0.06f && 
						(Input.GetMouseButtonUp(0) || _didRelease))
					{
						// _didRelease keeps this branch running every frame, so the off time is
						// reset only on the first release frame.
						if(!_didRelease)
						{
							_touchOffTime = 0;
						}
						_didRelease = true;
						_touchEnd = Input.mousePosition;
						JoyPadTracking.CurrentPos = (Vector2)_touchStart;
						_touchTime = -1;
					}
					else if(Input.GetMouseButton(0) && !_didRelease)
					{
						_touchMoving = Input.mousePosition;
						JoyPadTracking.CurrentPos = (Vector2)_touchMoving;
					}
	
					if(Input.GetMouseButtonDown(1))
					{
						doJump(false);
					}
					else if(Input.GetMouseButton(1))
					{
						doJumpHold();
					}
					
					//SWAP
					if(Input.GetMouseButtonDown(2))
					{
						cloneSwap(false);
					}
				}
				
				if(Input.GetKeyDown(KeyCode.Space))
				{
					doJump(false);
				}
				else if(Input.GetKey(KeyCode.Space))
				{
					doJumpHold();
				}
				else if(Input.GetKeyUp(KeyCode.Space))
				{
					detachGlideParticle();
					cloneDetachGlide();
				}
			}
		
		}
		
		if(!ReceiveButtonInput)
		{
			// -1 means no movement touch. Walking is driven only while a touch is held; otherwise
			// the off time counts up.
			if(_touchTime > -1)
			{
				_touchTime += Time.deltaTime;
				doCheckWalkDir();
				doWalk();
			}
			else
			{
				stopWalkSpeed();
				if(_touchOffTime > -1)
				{
					_touchOffTime += Time.deltaTime;
				}
			}
		}
		
		//Clones cannot recieve input and need to use chaining for movement because they have their own worlds
		if(!ReceivePlayerInput)
		{
			cloneChainMovement();
		}
	}
	
	private void LateUpdate()
	{
		// The indicator stays only while touching a wall and off the floor.
		if(!(_collider2d.FrameCollisions.left || _collider2d.FrameCollisions.right) || _collider2d.FrameCollisions.below)
		{
			_wallIndicator.SetActive(false);
		}
	}
	
	public void DidSwap()
	{
		_didSwap = true;
		// For 0.2 s this character neither swaps again nor follows in the chain.
		LeanTween.delayedCall(0.2f, delegate() {
			_didSwap = false;
		});
	}
	
	private void cloneChainMovement()
	{
		if(_knockbackCounter > 0f || _didSwap)
		{
			return;
		}
		
		//Get angle
		float angle = Mathf.Atan2(gameObject.transform.position.y - CloneParent.transform.position.y, 
									gameObject.transform.position.x - CloneParent.transform.position.x);
		
		//Get distance from clone
		float distance = Mathf.Sqrt(Mathf.Pow(CloneParent.transform.position.y - gameObject.transform.position.y, 2) + Mathf.Pow(CloneParent.transform.position.x - gameObject.transform.position.x, 2));
		
		//Angles we need
		float cos = Mathf.Cos(angle); //Horizontal angle, only if on floor
		float sin = Mathf.Sin(angle); //Vertical angle, only if mid air
		
		//Did i wallstick
		CollisionControl2D myController = CloneParent.GetComponent<CollisionControl2D>();
		// The leader counts as wall stuck only while it slides faster than 1.5 units/s.
		bool isWallStick = CloneParent.GetComponent<CharControl>().WallStick && Mathf.Abs(myController.GetVelocity().y) > 1.5f;
		
		//Check if we are touching a wall, then dont follow parent in y
		bool didTouchWall = myController.FrameCollisions.left || myController.FrameCollisions.right;
		if(!didTouchWall)
		{
			sin = 0;
		}
		else
		{
			_collider2d.setVelocityY(0f);
		}
		
		//Do not multiply follow speed by cos, since we will not get correct physics x movement
		//The catch up speed is divided
		float threshold = _jumping ? (1.0f*CloneNumber) : (1.75f*CloneNumber);
		if(didTouchWall)
		{
			threshold = 0.2f;
		}
		// Only objects tagged Player are pulled.
		float climbSpeed = _jumping || didTouchWall ? 15 : 30;
		
		if(distance > threshold && gameObject.tag == "Player")
		{
			Debug.DrawLine(CloneParent.transform.position, gameObject.transform.position);
			
			// (threshold - distance) is negative when too far, so the velocity points toward the
			// leader. Clone 2 on the ground 4.5 right of it: (3.5-4.5)*1*30 = -30, capped below to
			// -12.
			float newXVelocity = (threshold-distance)*cos*climbSpeed;
			float newYVelocity = (threshold-distance)*sin*climbSpeed;
			
			//If we are falling...
			if(Mathf.Abs(newXVelocity) > 16.0f && _collider2d.GetVelocity().y < 0 && !isWallStick)
			{
				// A strong sideways pull while falling becomes a hop at jump velocity.
				newYVelocity = _collider2d.jumpVelocity;
			}
			
			//Vertical
			float yManualSign = Mathf.Sign(Mathf.Sin(angle));
			//Protect from jumping too fast; make sure walk frames dont mess state
			newYVelocity = Mathf.Min(Mathf.Abs(newYVelocity), 16.0f);
			newYVelocity *= yManualSign*-1;
			
			//Horizontal
			float xManualSign = Mathf.Sign(newXVelocity);
			//Protect from jumping too fast; make sure walk frames dont mess state
			newXVelocity = Mathf.Min(Mathf.Abs(newXVelocity), 12.0f);
			newXVelocity *= xManualSign;
			
			//Distribute velocities
			_collider2d.AddVelocity(new Vector3(newXVelocity, newYVelocity, 0));
			if(!isWallStick)
			{
				if(!_jumping)
				{
					AnimateSpriteState("Walk");
				}
				else
				{
					AnimateSpriteState("Jump");
				}
			}
			
			// -cos lies in -1..1 and points toward the leader. It is used only for facing.
			setWalkSpeed(-1.0f*cos);
			animateSpriteFlip();
		}
		else
		{
			if(!isWallStick)
			{
				Debug.Log("idle3");
				AnimateSpriteState("Idle");
			}
		}
		
		// A wall-stuck clone close to its leader snaps to the leader's x, copies its facing and
		// slides down no faster than 2.
		if(isWallStick && GOMacros.getDistanceTo(CloneParent, gameObject) < 0.4f)
		{
			Vector3 newPos = gameObject.transform.position;
			newPos.x = CloneParent.transform.position.x;
			gameObject.transform.position = newPos;
			
			AlienRig.SprRenderer.flipX = CloneParent.GetComponent<CharControl>().AlienRig.SprRenderer.flipX;
			AnimateSpriteState("Wall");
			_collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
		}
	}
	
	
	private void doCheckWalkDir()
	{
		float distance = Mathf.Sqrt(Mathf.Pow(_touchMoving.y - _touchStart.y, 2) + Mathf.Pow(_touchMoving.x - _touchStart.x, 2));
		if(distance > _touchThreshold && !ReceiveButtonInput)
		{
			// Only the horizontal direction of the drag is used, through the sign of cos.
			float angle = Mathf.Atan2(_touchMoving.y - _touchStart.y, _touchMoving.x - _touchStart.x);
			float cos = Mathf.Cos(angle);
			
			doButtonWalk(cos);
		}
	}
	
	public void doButtonWalk(float x)
	{
		if(!_canMove)
		{
			return;
		}
		
		//Adjust walkspeed
		float _targetSpeed = _maxSpeed * Mathf.Sign(x);
		_walkSpeed = Mathf.SmoothDamp(_walkSpeed, _targetSpeed, ref _walkAccel, 0.02f);
		
		//Set wall stick to true if we are in wall indicator, pressing towards the walls, and previous wall jumping
		if(_wallIndicator.activeSelf && _nextWallJump && towardWall())
		{
			WallStick = true;
			_didWallGrab = true;
			_fallCounter = 0;
			_collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
		}
		
		if(WallStick && _jumping && towardWall())
		{
			AnimateSpriteState("Wall");
		}
		else if(!_jumping)
		{
			WallStick = false;
			if(_wallIndicator.activeSelf)
			{
				AnimateSpriteState("Wall");
			}
			else
			{
				AnimateSpriteState("Walk");
			}
		}
		else
		{
			if(_wallIndicator.activeSelf)
			{
				// Pushing away from the wall opens a 0.16 s window for a wall jump off a wall no
				// longer touched. After it closes, _fallCounter 5 lets the fall check mark the
				// jump at once.
				_turnWallJump = true;
				CurrentJumps = 1; //prevents double jump
				LeanTween.delayedCall(0.16f, delegate() {
					if(_turnWallJump)
					{
						_turnWallJump = false;
						_fallCounter = 5; //Not protect from you are a noob
					}
				});
			}
			WallStick = false;
			AnimateSpriteState("Jump");
		}
		
		animateSpriteFlip();
	}

	private bool towardWall()
	{
		// A walk speed of 0 counts as toward either wall.
		return (_walkSpeed <= 0 && _collider2d.FrameCollisions.left) || (_walkSpeed >= 0 && _collider2d.FrameCollisions.right);
	}

	public void doWalk()
	{
		if(!_canMove)
		{
			//This gradually brings you to a stand still 
			if(!_jumping)
			{
				_walkSpeed = Mathf.SmoothDamp(_walkSpeed, 0, ref _walkAccel, 0.16f); //We want a wider range to come to a stop)
				_collider2d.setVelocityX(_walkSpeed);
			}
			return;
		}
		
		// X velocity is not driven for 0.25 s after a wall jump, nor during knockback.
		if(!_didWallJump && _knockbackCounter <= 0)
		{
			_collider2d.setVelocityX(_walkSpeed);
		}
		
		//Set wall stick to true if we are in wall indicator, pressing towards the walls, and previous wall jumping
		if(_wallIndicator.activeSelf && _nextWallJump && towardWall())
		{
			WallStick = true;
			_didWallGrab = true;
			_fallCounter = 0;
			_collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
		}	
		
		//Animation changes
		if(_walkSpeed != 0 && !_jumping)
		{
			if(_wallIndicator.activeSelf)
			{
				AnimateSpriteState("Wall");
			}
			else
			{
				AnimateSpriteState("Walk");
			}
		}
	}
	
	//function which uses cloning to pass on the jump to all clones
	public void doJump(bool fromClone = false)
	{
		//if within the CurrentJumps is less than MaxJumps, try to jump
		bool wallJump = gameObject.GetComponent<CollisionControl2D>().FrameCollisions.left ||
						gameObject.GetComponent<CollisionControl2D>().FrameCollisions.right;
		
		// The limit is skipped for clone jumps and while touching a wall.
		if(CurrentJumps >= MaxJumps && !fromClone && !wallJump)
		{
			return;
		}
		
		_jumpHoldTime = 0;
		_wallFrames = 0;
		
		//Wall jump conditions
		wallJump = wallJump || _turnWallJump;
		// A wall jump needs the armed wall jump and being airborne, plus wall contact or the
		// turn-away window.
		wallJump = wallJump && _nextWallJump && _jumping;
		
		if(wallJump) //Do wall jump
		{
			//How to jump off wall
			CurrentJumps = 0;
			
			if(!_turnWallJump)
			{
				// Walking is reversed to push off the wall, except after a turn-away, when it
				// already points away.
				_walkSpeed *= -1;
			}
			
			if(WallStick)
			{
				// Stuck to the wall, the push off is only 0.5; otherwise it is full walk speed.
				_collider2d.setVelocityX(Mathf.Sign(_walkSpeed)*0.5f);
			}
			else
			{
				_didWallGrab = false;
				_collider2d.setVelocityX(Mathf.Sign(_walkSpeed)*_maxSpeed);
			}
			
			_didWallJump = true;
			
			SendMessage("OnWallJump", null, SendMessageOptions.DontRequireReceiver);
			LeanTween.delayedCall(0.25f, delegate() {
				_didWallJump = false;
			});
		}
		
		//Make jump particles
		if(ReceivePlayerInput)
		{
			if(wallJump)
			{
				makeWallJumpParticle();
			}
			else if(CurrentJumps >= 0)
			{
				makeJumpParticle();
			}
			
			_turnWallJump = false;
		}
		
		if(CurrentJumps < MaxJumps || wallJump || fromClone)
		{
			GameObject head = AlienRig.PivotObject;

			// With MaxJumps 2 the first jump scales 1.0 and the second 0.725, before the 0.8
			// factor.
			float jumpScale = 1.0f - ( ((float)CurrentJumps/(float)(MaxJumps)) * 0.55f );
			bool didExit = false;
			
			// Doors are checked only on the first jump; a successful exit replaces the jump
			// velocity.
			if(CurrentJumps == 0)
			{
				//Check if next to door, then loop through list and check if it has component exit
				//then do exit
				Collider2D[] checkPickups = Physics2D.OverlapCircleAll(GOMacros.getGlobalPos(gameObject), 1f, 1 << LayerMask.NameToLayer("Destructibles"));
				foreach(Collider2D pickup in checkPickups)
				{
					//Check single models
					if(pickup != null && pickup.gameObject.GetComponent<PickUpExit>() != null)
					{
						if(pickup.gameObject.GetComponent<PickUpExit>().doExit())
						{
							didExit = true;
						}
					}
				}
				
				SendMessage("OnJump", null, SendMessageOptions.DontRequireReceiver);
			}
			else
			{				
				_didWallGrab = false;
				SendMessage("OnDoubleJump", null, SendMessageOptions.DontRequireReceiver);
			}
			
			if(!didExit)
			{
				_collider2d.setVelocityY(_collider2d.jumpVelocity*jumpScale*0.8f);	
			}
			
			//Dont recieve gravity for the current frame since wall jump was called before,
			//therefore acceleartions go incorrect
			if(_didWallJump)
			{
				LeanTween.delayedCall(0.032f, delegate() {
					animateSpriteFlip();
				});
				
				_wallIndicator.SetActive(false);
			}
			
			//Fix rotation
			if(_flipTween != null && _flipTween.trans == head.transform)
			{
				LeanTween.cancel(_flipTween.id, true);
				_flipTween = null;
			}
			
			_flipTween = LeanTween.rotateZ(head, 0.0f, 0.016f).setOnComplete(delegate()
			{
				// CurrentJumps is read when the tween completes.
				bool doingWallJump = CurrentJumps > 0 || wallJump;
				
				if(_didWallGrab)
				{
					WallStick = false;
				}
				else if(!didExit && doingWallJump)
				{
					_didWallGrab = false;
					LeanTween.rotateAround(head, Vector3.forward, -360.0f*Mathf.Sign(_walkSpeed), 0.5f);
				}
			});
			
			//Animation
			Sequence jumpSequence = new Sequence();
			jumpSequence.PushBack(new LTDescr[]{ LeanTween.scale(head, new Vector3(1.0f, 1.0f, 1.0f), 0.016f), _flipTween });
			jumpSequence.PushBack(delegate() {
				//Set our jumping state and count the amount of jumps
				_jumping = true;
				
				_fallCounter = 0; //Protect frames before fall
				CurrentJumps++;
			});
			jumpSequence.Run();		
			
			AudioManager.Instance.PlayOneShot(_jumpAudio, 0.5f);
			
			cloneJump();
		}
	}
				
	private void makeJumpParticle()
	{
		GameObject newJumpEffect = Instantiate(_jumpParticle, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
		ParticleSystem newJumpEffectParticle = newJumpEffect.GetComponent<ParticleSystem>();
		
		// Double jumps hide the ground dust sprite and its emission.
		if(CurrentJumps > 0)
		{
			newJumpEffect.transform.Find("SpriteBot").gameObject.SetActive(false);
			
			//quickly disable emission for double jump
			ParticleSystem.EmissionModule em = newJumpEffect.GetComponent<ParticleSystem>().emission;
			em.enabled = false;
		}
		
		if(_walkSpeed > 0)
		{
			newJumpEffect.transform.Find("Direction").eulerAngles = new Vector3(0, 0, -45);
			GOMacros.SetScale(newJumpEffect.transform.Find("SpriteBot").gameObject, -1.7f, 1.0f, 1.0f);
			newJumpEffect.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(-0.15f, 1.25f, 0);
			
			GOMacros.SetScale(newJumpEffect.transform.Find("SpriteDirection").gameObject, 1.0f, 1.0f, 1.0f);
			newJumpEffect.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0, 1.25f, 0);
		}
		else
		{
			newJumpEffect.transform.Find("Direction").eulerAngles = new Vector3(0, 0, 45);
			GOMacros.SetScale(newJumpEffect.transform.Find("SpriteBot").gameObject, 1.7f, 1.0f, 1.0f);
			newJumpEffect.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.15f, 1.25f, 0);
			
			GOMacros.SetScale(newJumpEffect.transform.Find("SpriteDirection").gameObject, -1.0f, 1.0f, 1.0f);
			newJumpEffect.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0, 1.25f, 0);
		}
		
		newJumpEffect.transform.SetParent(GameObject.Find("GameStage").transform);
		newJumpEffectParticle.Play();
		Destroy(newJumpEffect, 2);
	}
	
	private void makeWallJumpParticle()
	{																					
		//Do the same functionality as a normal jump for my character
		GameObject newWallJumpEffect;
		Vector3 offsetPos = Vector3.zero;
		Vector3 offsetRot = Vector3.zero;
		
		//Check if player is using wall indicator
		bool wasLeft = _collider2d.FrameCollisions.left;
		if(_turnWallJump)
		{
			// For a turn-away jump, walking right means the wall was on the left.
			wasLeft = _walkSpeed > 0;
		}
		
		//Create and position
		if(wasLeft)
		{
			offsetPos.x = 0.2f;
			offsetRot.z = 300;
		}
		else
		{
			offsetPos.x = -0.2f;
			offsetRot.z = 30;
		}
		
		newWallJumpEffect = Instantiate(_jumpParticle, _wallIndicator.transform.position + offsetPos, gameObject.transform.rotation) as GameObject;
		newWallJumpEffect.transform.eulerAngles = new Vector3(0, 0, 90);
		ParticleSystem newWallJumpEffectParticle = newWallJumpEffect.GetComponent<ParticleSystem>();
		newWallJumpEffect.transform.Find("Direction").eulerAngles = offsetRot;
		
		if(wasLeft)
		{
			newWallJumpEffect.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startRotation = 90 * Mathf.Deg2Rad;
			newWallJumpEffect.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startSize = 3.0f;
			GOMacros.SetScale(newWallJumpEffect.transform.Find("SpriteBot").gameObject, 0.5f, 1.0f, 1.0f);
			newWallJumpEffect.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0, -1.25f, 0);
			
			newWallJumpEffect.transform.Find("SpriteDirection").gameObject.GetComponent<ParticleSystem>().startRotation = 90 * Mathf.Deg2Rad;
			GOMacros.SetScale(newWallJumpEffect.transform.Find("SpriteDirection").gameObject, -1.0f, 1.0f, 1.0f);
			newWallJumpEffect.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0, -0.15f, 0);
		}
		else
		{
			newWallJumpEffect.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startRotation = 90 * Mathf.Deg2Rad;
			newWallJumpEffect.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startSize = 3.0f;
			GOMacros.SetScale(newWallJumpEffect.transform.Find("SpriteBot").gameObject, -0.5f, 1.0f, 1.0f);
			newWallJumpEffect.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0, 1.25f, 0);
			
			newWallJumpEffect.transform.Find("SpriteDirection").gameObject.GetComponent<ParticleSystem>().startRotation = 90 * Mathf.Deg2Rad;
			GOMacros.SetScale(newWallJumpEffect.transform.Find("SpriteDirection").gameObject, 1.0f, 1.0f, 1.0f);
			newWallJumpEffect.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0, 0.15f, 0);
		}
		
		newWallJumpEffect.transform.SetParent(GameObject.Find("GameStage").transform);
		newWallJumpEffectParticle.Play();
		Destroy(newWallJumpEffect, 2);
	}
	
	public void doJumpHold()
	{
		if(!_collider2d.FrameCollisions.above && !_collider2d.FrameCollisions.below)
		{
			//Because we are adding to the jump, scale by the time to make our moves healthy
			//35 is the jump power added on hold
			float jumpImpulseYVelocity = 35 * Time.deltaTime;
			
			_collider2d.AddVelocity(new Vector3(0, jumpImpulseYVelocity, 0));
		}
		
		_jumpHoldTime += Time.deltaTime;
		// The jet trail appears only after 0.1 s of holding and only once per hold.
		if(_glideTrail == null && _jumpHoldTime > 0.1f)
		{
			GameObject glideTrailCopy = Instantiate(_jetParticle, gameObject.transform.position, gameObject.transform.rotation)as GameObject;
			glideTrailCopy.name = "PlayerJetTrail";
			glideTrailCopy.transform.SetParent(gameObject.transform);
			Vector3 rPos = glideTrailCopy.transform.localPosition;
			rPos.y = 0.7f;
			glideTrailCopy.transform.localPosition = rPos;
			ParticleSystem trailParticle = glideTrailCopy.GetComponent<ParticleSystem>();
			trailParticle.Play();
			trailParticle.GetComponent<Renderer>().sortingLayerName = "Characters";
			trailParticle.GetComponent<Renderer>().sortingOrder = -10;

			_glideTrail = glideTrailCopy;
		}
		
		//CloneJump if possible
		cloneJumpHold();
	}
	
	public void detachGlideParticle()
	{
		if(_glideTrail != null)
		{	
			ParticleSystem trailParticle = _glideTrail.GetComponentInChildren<ParticleSystem>();
			// Unparented so the trail stays in place; emission stops and it is destroyed after 1
			// s.
			_glideTrail.transform.SetParent(null);
			
			ParticleSystem.EmissionModule em = trailParticle.emission;
			em.enabled = false;
			em.rate = new ParticleSystem.MinMaxCurve(0);
			
			//Garbage collection
			Destroy(_glideTrail, 1.0f);
			_glideTrail = null;
		}
	}
	
	public void AddKnockback(float f)
	{
		// Knockback counts as airborne with one jump used. For f seconds walking does not set X
		// velocity, and hitting a wall ends it early.
		_jumping = true;
		CurrentJumps = 1;
		_knockbackCounter = f;
	}
	
	public void ReleaseInput()
	{
		_didRelease = true;
	}
	
	//Animator will killl your velocities and is considered a way for other characters to interact. So they have a def move move lock.
	//Animated sprites control params while they are active. So Move will never happen.
	public void SetCanMove(bool b)
	{
		_canMove = b;
	}
	
	public bool GetCanMove()
	{
		return _canMove;
	}
}
