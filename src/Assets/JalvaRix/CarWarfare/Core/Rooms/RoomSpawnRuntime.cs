/*
 * Spawns enemies into a room when a player crosses it. A coroutine started in Start checks the
 * room's area every 0.25 s for colliders on the Players layer, and calls doEnter when a player
 * arrives and doExit when they leave. Each spawn plays a teleport particle. About 0.6 s later it
 * instantiates a randomly rolled enemy inside the room, aims the enemy at the detected player,
 * adds a locator pointer and knocks nearby players aside. RoomBehaviour on the same object
 * supplies the room size, spawn spots and the enemy table.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public class RoomSpawnRuntime : MonoBehaviour {
	RoomBehaviour _behaviour;
	public bool SpawnOnEnter = false;
	public bool SpawnOnExit = false;
	bool _didEnter = false;
	bool _didExit = false;
	bool _hasPlayer = false;
	UnityEngine.Object _spawnParticle;

	GameObject _player;
	/// <summary>
	/// Holds the most recently rolled enemy, and each spawn overwrites it, so code that runs later
	/// must keep its own reference.
	/// </summary>
	GameObject _enemy;

	
	// Use this for initialization
	void Awake() 
	{
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
	}
	
	// Use this for initialization
	void Start () 
	{		
		_behaviour = gameObject.GetComponent<RoomBehaviour>();
		_didEnter = false;
		_didExit = false;
		_hasPlayer = false;
		StartCoroutine(searchLoop());
	}

	/// <summary>
	/// Picks a prefab by cumulative chance. With chances 0.5, 0.3 and 0.2 and a roll of 0.65, the
	/// running sum is 0.5 at the first entry and 0.8 at the second, so the second is chosen. The
	/// instance starts inactive.
	/// </summary>
	private void rollEnemy() {
		string enemyPath = "";
		float roll = UnityEngine.Random.Range(0f, 1f);
		float rollSave = 0f;
		foreach (RoomManager.EnemySpawn spawn in _behaviour.Manager.EnemyList) {
			rollSave += spawn.chance;
			if (roll < rollSave) {
				enemyPath = spawn.path;
				break;
			}
		}
		_enemy = GameObject.Instantiate(AssetManager.Instance.Load(enemyPath)) as GameObject;
		_enemy.SetActive(false);
	}

	private IEnumerator searchLoop() {
		while(gameObject != null) {
			searchPlayer();
			yield return new WaitForSeconds(0.25f);
		}
	}
	
    /// <summary>
    /// Acts only when the result differs from the previous check. With SpawnOnExit the box keeps
    /// its height but uses a fifth of its half-width, so the player counts as gone once they leave
    /// a narrow central strip.
    /// </summary>
    private void searchPlayer() {
	    Vector2 size = _behaviour.Size/2;
		if (SpawnOnExit) size.x = size.x*0.2f;
	    Collider2D[] results = Physics2D.OverlapAreaAll (new Vector2(gameObject.transform.position.x - size.x, gameObject.transform.position.y - size.y), new Vector2(gameObject.transform.position.x + size.x, gameObject.transform.position.y + size.y), 1 << LayerMask.NameToLayer("Players"));
	    if (!_hasPlayer && results.Length > 0) {
		   doEnter();
		   _player = results[0].gameObject;
		   _hasPlayer = true;
	    } else if (_hasPlayer && results.Length == 0) {
		   doExit();
		   _hasPlayer = false;
	    }
	}

	private int enemyCount() {
		Vector2 size = _behaviour.Size/2;
	    Collider2D[] results = Physics2D.OverlapAreaAll (new Vector2(gameObject.transform.position.x - size.x, gameObject.transform.position.y - size.y), new Vector2(gameObject.transform.position.x + size.x, gameObject.transform.position.y + size.y), 1 << LayerMask.NameToLayer("Enemies"));
		return results.Length;
	}
	
	private void doEnter() {
	    // _didEnter is never reset, so this batch spawns at most once, and it is skipped when 3 or
	    // more enemy colliders are inside. Int Random.Range excludes its upper bound, hence the
	    // +1: with 2 and 4 the batch is 2, 3 or 4.
	    if (!_didEnter && SpawnOnEnter && enemyCount() < 3) {
		    int spawnAmount = UnityEngine.Random.Range(_behaviour.Manager.SpawnMin, _behaviour.Manager.SpawnMax+1);
			for (int i = 0; i < spawnAmount; i++)
			   teleportEnemy();
		}
		_didEnter = true;
	}
		
	private void doExit() {
	    if (!_didExit && SpawnOnExit && enemyCount() < 3) {
			int spawnAmount = UnityEngine.Random.Range(_behaviour.Manager.SpawnMin, _behaviour.Manager.SpawnMax+1);
			for (int i = 0; i < spawnAmount; i++)
			   teleportEnemy();
		}
		_didExit = true;
	}

	private void teleportEnemy() {
		// The spot is an offset from the room; Vector3.zero means no spot was found, and this
		// spawn is dropped.
		Vector3 spawnPos = _behaviour.MakeObjectiveLoc(0.5f);
		if (spawnPos == Vector3.zero)
			return;

		spawnPos.y += 0.35f;
		
		// A crate on the Cover layer within 1 unit lifts the spawn 2 more units, so the enemy
		// drops in above it.
		Collider2D[] results = Physics2D.OverlapCircleAll(spawnPos+gameObject.transform.position, 1f, 1 << LayerMask.NameToLayer("Cover"));
		foreach (Collider2D col in results) {
			if (col.gameObject.name.Contains("Crate")) {
				spawnPos.y += 2f;
				break;
			}
		}

		LeanTween.delayedCall(0.016f, () => {
			if (gameObject != null) {
				GameObject particle = GameObject.Instantiate(_spawnParticle, spawnPos+gameObject.transform.position, new Quaternion()) as GameObject;
				particle.transform.SetParent(GameObject.Find("GameStage").transform);
			}
		});
		LeanTween.delayedCall(0.6f, () => {
			if (gameObject != null) {
				rollEnemy();
				_enemy.SetActive(true);
				_enemy.GetComponent<Entity>().timeOut = -1;
				_enemy.transform.SetParent(gameObject.transform);
				_enemy.transform.localPosition = spawnPos;
				_enemy.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0));
				if (_enemy.GetComponent<ShootBase>()) _enemy.GetComponent<ShootBase>().enabled = false;
				EnemyAIBase ai = _enemy.GetComponent<EnemyAIBase>();
				if (ai != null)
					ai.SetCurrentTarget(_player);
				// Copied because _enemy may hold a later spawn by the time the 1 s timer turns
				// shooting back on.
				GameObject spawnedEnemy = _enemy;
				LeanTween.delayedCall(1f, () => {
					if (spawnedEnemy != null && spawnedEnemy.GetComponent<ShootBase>() != null) spawnedEnemy.GetComponent<ShootBase>().enabled = true;
				});

				GameObject pointer = GameObject.Instantiate(AssetManager.Instance.Load("UI/InGame/EnemyPointer")) as GameObject;
				pointer.transform.SetParent(GameObject.Find("CanvasUI").transform.Find("Locators").transform);
				GOMacros.SetScale(pointer, 0.7f, 0.7f, 1.0f);
				pointer.GetComponent<EnemyLocator>().AutoUpdate = false;
				pointer.GetComponent<EnemyLocator>().Target = _enemy;


				// 0.0174532925 converts degrees to radians. The sign of the cosine sets the push
				// direction: at 120° the cosine is below zero, so the player gets x velocity -4, 6
				// upward and a knockback.
				Collider2D[] nearPlayers = Physics2D.OverlapCircleAll(_enemy.transform.position, 2f, 1 << LayerMask.NameToLayer("Players"));
				foreach (Collider2D col in nearPlayers) {
					float angle = GOMacros.getAngleTo(_enemy, col.gameObject);
					float dirX = Mathf.Sign(Mathf.Cos(0.0174532925f*angle));
					col.gameObject.GetComponent<CollisionControl2D>().setVelocityX(dirX*4f);
					col.gameObject.GetComponent<CollisionControl2D>().setVelocityY(6f);
					col.gameObject.GetComponent<CharControl>().AddKnockback(0.5f);
				}
			}
		});
	}
}
