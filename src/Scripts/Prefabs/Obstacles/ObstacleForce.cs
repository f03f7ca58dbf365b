/*
 * While visible, checks every frame for a player collider overlapping this object's box and
 * launches it: knockback stun on CharControl, velocity set to Force, and a 2 s particle under
 * GameStage. The player stays in _damaged for Stun + 0.16 s, so with the default 0.5 it cannot be
 * launched again for 0.66 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleForce : MonoBehaviour {

	// Publics
	public float Stun = 0.5f;
	public Vector2 Force = new Vector2(0.0f, 32.0f);

	// Privates
	private Collider2D _playerHit;
	private List<GameObject> _damaged;

	private Renderer _renderer;
	private BoxCollider2D _box;
	
	private Object _particleHit;
	
	// Use this for initialization
	void Start () {
		_damaged = new List<GameObject>();

		_renderer = gameObject.GetComponentInChildren<SpriteRenderer>();
		_box = gameObject.GetComponent<BoxCollider2D>();

		_particleHit = AssetManager.Instance.Load("JumpTrapParticle");
	}
	
	// Update is called once per frame
	void Update () {
		// A missing sprite renderer turns the check off entirely; OverlapArea returns at most one
		// collider, so one player is handled per frame.
		if (_renderer != null && _renderer.isVisible)
		{
			_playerHit = Physics2D.OverlapArea(_box.bounds.min, _box.bounds.max, 1 << LayerMask.NameToLayer("Players"));
			
			Collider2D playerHit = _playerHit;
			
			if (playerHit != null && !_damaged.Contains(playerHit.gameObject))
			{
				playerHit.gameObject.GetComponent<CharControl>().AddKnockback(Stun);
				playerHit.gameObject.GetComponent<CollisionControl2D>().setVelocityX(Force.x);
				playerHit.gameObject.GetComponent<CollisionControl2D>().setVelocityY(Force.y);
				
				_damaged.Add(playerHit.gameObject);
				LeanTween.delayedCall(Stun + 0.16f, () => {
					_damaged.Remove(playerHit.gameObject);
				});
				
				// Add spark effect
				GameObject hitEffect = Instantiate(_particleHit, gameObject.getPointOfContact(playerHit.gameObject), new Quaternion()) as GameObject;
				hitEffect.transform.SetParent(GameObject.Find("GameStage").transform);
				hitEffect.name = "ObstacleDamageParticle";
				Destroy(hitEffect, 2.0f);
			}
		}
	}
}
