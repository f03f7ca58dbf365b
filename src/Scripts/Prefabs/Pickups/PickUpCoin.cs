/*
 * A coin that slows down for 0.5 s, then floats without gravity and hovers, and can be collected
 * for Value points once the game has started. Temporary coins flash for 1 s after 7 s and are then
 * destroyed.
 */
using UnityEngine;

public class PickUpCoin : PickUpBase {
	
	public int Value = 1;
	public bool Ready = false;
	public bool Temporary = false;
	
	private float _delay = 0.0f;
	private float _timeOut = 0.0f;
	private bool _fade = false;

	private bool _didGet = false;

	private Vector3 _startPos = Vector3.zero;
	private CollisionControl2D _cc;

	// Use this for initialization
	void Start ()
	{
		_radius = 1.0f;
		// Scale grows with Value: 1 gives 0.8 and 4 gives 1.55.
		gameObject.SetScale(0.55f + Value /4.0f, 0.55f + Value /4.0f, 1);
		
		_cc = gameObject.GetComponent<CollisionControl2D>();
	}

	void Update()
	{
		if(Temporary)
		{
			_timeOut += Time.deltaTime;
			
			if(_timeOut > 7.0f && !_fade)
			{
				_fade = true;
				gameObject.AddComponent<FlashSprite>().SetDuration(1.0f);
				Destroy(gameObject, 1.0f);
			}
		}
	}
	
	void FixedUpdate ()
	{
		// For the first 0.5 s velocity drops by 8% per step under gravity, and no pickup can
		// occur, since the base check runs only in the other branch.
		if(_delay < 0.5f)
		{
			_delay += Time.fixedDeltaTime;
			
			_cc.setVelocityX(_cc.GetVelocity().x * 0.92f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.92f);
		}
		else
		{
			Ready = true;
			_cc.setUseGravity(false);
			
			_cc.setVelocityX(_cc.GetVelocity().x * 0.9f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.9f);
			
			// If I set the position on _delay 0.5f it will add problems for the checkpoint
			if(_startPos == Vector3.zero)
			{
				// A zero start position means the hover is not yet scheduled; the position is read
				// again after 0.33 s, so the hover centres on where the coin has drifted.
				_startPos = gameObject.transform.position;
				LeanTween.delayedCall(gameObject, 0.33f, () => {
					if(gameObject != null)
					{ 
						_startPos = gameObject.transform.position;
						addHover();
					}
				});
			}
			
			base.FixedUpdate();

		}
	}
	
	void addHover()
	{
		// The empty starting actions satisfy definite assignment so that each closure can call the
		// other. up and down then chain 1.5 s tweens without end, between 0.33 above the start and
		// level with it, each with a fresh random X offset of up to 0.15.
		System.Action up = ()=>{ };
		System.Action down = ()=>{ };
		
		up = () => {
			LeanTween.move(gameObject, _startPos + new Vector3(Random.Range(-0.15f, 0.15f), 0.33f), 1.5f).setOnComplete(down);
		};
		
		down = () => {
			LeanTween.move(gameObject, _startPos + new Vector3(Random.Range(-0.15f, 0.15f), 0), 1.5f).setOnComplete(up);
		};

		up();
	}


	protected override void doPickup(GameObject go) 
	{
		if(GameManager.Instance.GameStarted && !_didGet)
		{
			_didGet = true;
			// Play Pickup Sounds
			GameObject particleGO = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/CoinGet"));
			particleGO.transform.SetParent(GameObject.Find("GameStage").transform);
			particleGO.transform.position = gameObject.transform.position;
			Destroy(particleGO, 1.0f);
			
			AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/coins"), 0.125f);
			GameManager.Instance.AddScore(Value);
			
			Destroy(gameObject);
		}
	}
}
