/*
 * Builds a pool of Summoned inactive enemies at Start, each picked at random from Enemies, and
 * brings them in when Summon is called. If Enemies is empty and a room collider is found, the
 * room's RoomBehaviour does the spawning instead. Otherwise summonList starts one summonOne every
 * 0.33 s. Each summonOne shows a teleport effect at a random offset and records that position in
 * _pos. After 0.6 s it activates the pooled enemy with the same index there, aims it at the target
 * and knocks back nearby players. OnDestroy removes pooled enemies that were never activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScoutSpawn : MonoBehaviour
{
	public int Summoned = 1;
	public List<string> Enemies = new List<string>();

	private Object _spawnParticle;

	private GameObject _target;

	private int _index;
	private bool _didSpawn;

	private List<GameObject> _summons = new List<GameObject>();
	private List<Vector3> _pos = new List<Vector3>();

	private void Awake()
	{
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		_didSpawn = false;
	}

	// Use this for initialization
	void Start()
	{
		// Pooled enemies are created only once the game has started or when this entity is not a
		// preloader.
		if(GameManager.Instance.GameStarted || !gameObject.GetComponent<Entity>().IsPreloader) {
			initSummons();
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void OnDestroy()
	{
		// Activated summons are left in the scene; only the unused ones are destroyed with the
		// spawner.
		foreach(var summon in _summons)
		{
			if(!summon.activeSelf)
				Destroy(summon);
		}
	}

	public void Summon(GameObject target, Collider2D room = null)
	{
		_didSpawn = true;

		_target = target;

		// A room passed in overrides the one found at this object's position on the "Rooms" layer.
		Collider2D roomBounds = Physics2D.OverlapPoint(transform.gameObject.transform.position, 1 << LayerMask.NameToLayer("Rooms"));
		if(room != null)
			roomBounds = room;

		if(roomBounds != null && Enemies.Count == 0)
		{
			roomBounds.GetComponent<RoomBehaviour>().Player = _target;
			roomBounds.GetComponent<RoomBehaviour>().RemoveScouts();

			for(int i = 0; i < Summoned; i++)
				roomBounds.GetComponent<RoomBehaviour>().SpawnEnemy();
		}
		else
		{
			StartCoroutine(summonList());
		}
	}

	private void initSummons()
	{
		if(Enemies.Count > 0)
			for(int i = 0; i < Summoned; i++)
			{
				GameObject summon = (GameObject)Instantiate(AssetManager.Instance.Load(Enemies[Random.Range(0, Enemies.Count)]));
				summon.GetComponent<Entity>().timeOut = -1;
				summon.transform.SetParent(GameObject.Find("GameStage").transform);
				// Stays inactive until summonOne activates it by its index.
				summon.SetActive(false);

				_summons.Add(summon);
			}
	}

	private IEnumerator summonList()
	{
		_index = 0;
		yield return new WaitForSeconds(0.33f);

		while(!enabled)
			yield return new WaitForSeconds(0.1f);

		for(int i = 0; i < Summoned; i++)
		{
			// _index counts up from 0, so the k-th summonOne uses _summons[k] and the k-th
			// position appended to _pos.
			StartCoroutine(summonOne(_index++));
			yield return new WaitForSeconds(0.33f);
		}
	}

	private IEnumerator summonOne(int index)
	{
		#region Random Pos
		Vector3 pos = Vector3.zero;
		// The offset is random in x within [-1, 1] and 0.35 up, for example (0.4, 0.35) from the
		// spawner.
		pos.x += Random.Range(-1f, 1f);
		pos.y += 0.35f;
		#endregion Random Pos

		while(!enabled)
			yield return new WaitForSeconds(0.1f);
		// Unity's null check on this skips the effect if the spawner was destroyed during the
		// waits.
		if(this != null && gameObject != null) {
			GameObject teleport = (GameObject)Instantiate(_spawnParticle, pos + transform.gameObject.transform.position, new Quaternion(0,0,0,0));
			_pos.Add(pos + transform.gameObject.transform.position);
			teleport.transform.SetParent(GameObject.Find("GameStage").transform);

			teleport = null;
		}

		yield return new WaitForSeconds(0.6f);

		while(!enabled)
			yield return new WaitForSeconds(0.1f);

		if(this != null && gameObject != null) {
			// The pooled enemy at this index appears where its teleport effect was placed.
			GameObject summon = _summons[index];
			summon.SetActive(true);
			summon.transform.position = _pos[index];

			EnemyAIBase ai = summon.GetComponent<EnemyAIBase>();
			if(ai != null) {
				ai.SetCurrentTarget(_target);
			}

			// Players within 2 units are pushed away with the same throw as
			// EnemyLateSpawn.enableEntity.
			Collider2D[] enemies = Physics2D.OverlapCircleAll(summon.transform.position, 2f, 1 << LayerMask.NameToLayer("Players"));
			foreach(Collider2D p in enemies) {
				float a = GOMacros.getAngleTo(summon, p.gameObject);
				float sign = Mathf.Sign(Mathf.Cos(Mathf.Deg2Rad * a));
				p.gameObject.GetComponent<CollisionControl2D>().setVelocityX(sign * 4);
				p.gameObject.GetComponent<CollisionControl2D>().setVelocityY(6);
				p.gameObject.GetComponent<CharControl>().AddKnockback(0.5f);
			}
		}
	}
}
