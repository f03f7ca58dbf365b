/*
 * Keeps an enemy hidden and inert until a player comes near, then teleports it in once. searchLoop
 * disables the enemy at the end of its first frame and then calls searchPlayer every 0.25 s.
 * searchPlayer reports only when a "Players" collider comes into or leaves Radius, through doEnter
 * and doExit. OnEnter picks which of these two starts spawn, which runs at most once. spawn shows
 * the teleport effect, sets the AI target, waits, and then calls enableEntity(true).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyLateSpawn : MonoBehaviour
{
	public float Radius = 4f;
	public bool OnEnter = true;

	private bool _didEnter;
	private bool _didExit;
	private bool _hasPlayer;

	private bool _willUpdate;

	private float _currentTime;
	private float _prevZoom;
	private float _targetZoom;

	private GameObject _player;

	private Object _spawnParticle;

	private AnimatorBase _animatorRig;

	private void Awake()
	{
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		_animatorRig = transform.gameObject.GetComponent<AnimatorBase>();
	}

	// Use this for initialization
	void Start()
	{
		_didEnter = false;
		_didExit = false;
		_hasPlayer = false;

		StartCoroutine(searchLoop());
	}

	/// <summary>
	/// Toggles each listed component that is present, then visibility; when b is true it also
	/// throws players within 2 units away from the enemy.
	/// </summary>
	private void enableEntity(bool b)
	{
		_animatorRig.Resume(b);

		if(transform.gameObject.GetComponent<ShootBase>() != null)
			transform.gameObject.GetComponent<ShootBase>().enabled = b;

		if(transform.gameObject.GetComponent<CollisionControl2D>() != null)
			transform.gameObject.GetComponent<CollisionControl2D>().enabled = b;
		if(transform.gameObject.GetComponent<Entity>() != null)
			transform.gameObject.GetComponent<Entity>().enabled = b;
		if(transform.gameObject.GetComponent<BoxCollider2D>() != null)
			transform.gameObject.GetComponent<BoxCollider2D>().enabled = b;
		if(transform.gameObject.GetComponent<EnemyAIBase>() != null) {
			transform.gameObject.GetComponent<EnemyAIBase>().enabled = b;
			transform.gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}

		if(b) {
			Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.gameObject.transform.position, 2f, 1 << LayerMask.NameToLayer("Players"));
			foreach(Collider2D p in enemies) {
				float a = GOMacros.getAngleTo(transform.gameObject, p.gameObject);
				// The sign of the cosine picks the horizontal push direction: an angle of 150°
				// gives a negative cosine, so the player gets velocity (-4, 6).
				float sign = Mathf.Sign(Mathf.Cos(Mathf.Deg2Rad * a));
				p.gameObject.GetComponent<CollisionControl2D>().setVelocityX(sign * 4);
				p.gameObject.GetComponent<CollisionControl2D>().setVelocityY(6);
				p.gameObject.GetComponent<CharControl>().AddKnockback(0.5f);
			}
		}

		GOMacros.SetVisible(transform.gameObject, b);
	}

	private IEnumerator searchLoop()
	{
		// Hiding waits until the end of the frame in which Start ran.
		yield return new WaitForEndOfFrame();

		enableEntity(false);

		while(gameObject != null)
		{
			searchPlayer();

			yield return new WaitForSeconds(0.25f);
		}
	}

	private void searchPlayer() 
	{
		Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.gameObject.transform.position, Radius, 1 << LayerMask.NameToLayer("Players"));

		// Only changes count, so a player who stays in range triggers nothing more; the first
		// collider found becomes the target.
		if(!_hasPlayer && enemies.Length > 0) {
			doEnter();
			_hasPlayer = true;

			// _player is set after doEnter, but spawn reads it only after its end-of-frame wait,
			// so the target is already set by then.
			_player = enemies[0].gameObject;
		}
		else if(_hasPlayer && enemies.Length == 0) {
			doExit();
			_hasPlayer = false;
		}
	}

	private void doEnter()
	{
		// The flag is set even when OnEnter is false, so a second entry never spawns.
		if(!_didEnter && OnEnter) {
			StartCoroutine(spawn());
		}

		_didEnter = true;
	}

	private void doExit()
	{
		// An exit can happen only after an entry, because _hasPlayer must already be true.
		if(!_didExit && !OnEnter) {
			StartCoroutine(spawn());
		}

		_didExit = true;
	}

	private IEnumerator spawn()
	{
		yield return new WaitForEndOfFrame();

		GameObject teleport = (GameObject) Instantiate(_spawnParticle, gameObject.transform.position, Quaternion.identity);
		teleport.transform.SetParent(GameObject.Find("GameStage").transform);

		EnemyAIBase ai = gameObject.GetComponent<EnemyAIBase>();
		if(ai != null) {
			ai.SetCurrentTarget(_player);
		}

		yield return new WaitForSeconds(0.7f);

		// While this component is disabled, the reveal is held back, checked every 0.35 s.
		while(!enabled)
			yield return new WaitForSeconds(0.35f);

		enableEntity(true);
	}
}
