/*
 * A civilian that a player can pick up once the game has started, or at any time on TitleScreen.
 * Awake gives it one of two sprite sets at even odds and loads the coin prefab. A pickup flashes
 * it, plays Death, stops its walk, counts an achievement and destroys it after 1.05 s. After 0.33
 * s coins burst out if the game has started, and OnDestroy leaves an abduction particle.
 */
using UnityEngine;

public class PickUpCivilian : PickUpBase {
	
	private bool _didPickup;
	private Object _particle;
	private Object _coin;

	private bool _willPick;
	private DragonBonesSprite _dragonBones;
	
	void Awake()
	{
		_dragonBones = gameObject.AddComponent<DragonBonesSprite>();
		_dragonBones.OffsetPos = new Vector3(0, 0.05f, 0);
		_dragonBones.Scale = new Vector3(1.0f, 1.0f, 1.0f);
		if(Random.Range(0.0f, 1.0f) < 0.5f)
		{
			_dragonBones.DragonBonesPath = "Sprites/Humans/Civilian2/DragonBones";
		}
		else
		{
			_dragonBones.DragonBonesPath = "Sprites/Humans/Civilian3/DragonBones";
		}

		_coin = AssetManager.Instance.Load("Coins");
	}

	// Use this for initialization
	void Start () 
	{
		_particle = AssetManager.Instance.Load("Particles/abduct/abduct_anim");
		_didPickup = false;
		_radius = 1.5f;

		// On TitleScreen the civilian can be picked up before the game starts, and it walks at
		// 0.5.
		_willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen")
		{
			gameObject.GetComponent<EnemyAIRunaway>().DefaultWalk = 0.5f;
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void FixedUpdate()
	{
		_willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";
		
		if(_willPick)
			base.FixedUpdate();
	}
	
	void OnDestroy()
	{
		
		_willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";
		
		// The particle appears only for civilians that were picked up, 1 unit above them, and
		// after 0.5 s moves to the Animations sorting layer at order 0.
		if(_didPickup && _willPick)
		{
			GameObject particleGO = (GameObject)Instantiate(_particle, gameObject.transform.position + new Vector3(0, 1.0f, 0), new Quaternion());
			particleGO.transform.SetParent(GameObject.Find("GameStage").transform);
			LeanTween.delayedCall(0.5f, () => {
				particleGO.GetComponent<ParticleSystemRenderer>().sortingLayerName = "Animations";
				particleGO.GetComponent<ParticleSystemRenderer>().sortingOrder = 0;
			});
		}
	}
	
	protected override void doPickup(GameObject go) 
	{
		_willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";
		
		// doPickup runs on every overlapping physics step; this flag makes the rest happen once.
		if(!_didPickup)
		{
			_owner = go;
			
			AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 0.5f);
			
			_didPickup = true;
			gameObject.GetComponent<DragonBonesSprite>().HitFlash(Color.white, 1.0f);
			Destroy(gameObject, 1.05f);
			gameObject.GetComponent<AnimatorBase>().Play("Death");
			
			CollisionControl2D col = gameObject.GetComponent<CollisionControl2D>();
			col.setVelocityX(0);
			
			// Achievements
			AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_CIVILIANS, 1);

			// The delayed call is tied to this object, which is still alive because its
			// destruction is 1.05 s away; on TitleScreen GameStarted is false, so no coins spawn.
			LeanTween.delayedCall(gameObject, 0.33f, () => {
			// Coins
				if(GameManager.Instance.GameStarted)
				{
					// Play Coin Sound
					AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/coins"), 1.0f);
					
					// CoinSpawnRate is read on each iteration; each coin is temporary, starts 1
					// unit up and flies with X velocity in -13.5..13.5 and Y in 20..30.
					for(int i = 0; i < GameManager.Instance.CoinSpawnRate(); i ++)
					{
						GameObject temp = (GameObject)Instantiate(_coin);
						temp.GetComponent<PickUpCoin>().Temporary = true;
						temp.transform.SetParent(GameObject.Find("GameStage").transform);
						temp.transform.position = gameObject.transform.position + new Vector3(0, 1.0f, 0);
						temp.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-13.5f, 13.5f), Random.Range(20.0f, 30.0f), 0.0f));
					}
				}
			});
		}
	}
}
