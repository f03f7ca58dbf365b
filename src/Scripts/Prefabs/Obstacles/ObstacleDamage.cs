/*
 * Damages and knocks back player colliders that enter this object's trigger. Each hit calls the
 * player's Entity.TakeDamage and records the player in _damaged for 0.16 s, so repeated entries in
 * that window are ignored. It also spawns a hit particle under GameStage that lasts 2 s and sets
 * the player's velocity to 4 up and 4 sideways.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleDamage : MonoBehaviour {

	// Publics
	public int Damage = 50;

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

		_particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// The cast yields null for any collider that is not a BoxCollider2D, so only box colliders
		// can be hit.
		_playerHit = other as BoxCollider2D;
		
		Collider2D playerHit = _playerHit;
		
		if (playerHit != null && playerHit.gameObject.layer == LayerMask.NameToLayer("Players") && !_damaged.Contains(playerHit.gameObject))
		{
			Entity controller = playerHit.gameObject.GetComponent<Entity>();
			controller.TakeDamage(Damage, null, gameObject);

			_damaged.Add(playerHit.gameObject);
			LeanTween.delayedCall(0.16f, () => {
				_damaged.Remove(playerHit.gameObject);
			});

			// Add spark effect
			GameObject hitEffect = Instantiate(_particleHit, gameObject.getPointOfContact(playerHit.gameObject), new Quaternion()) as GameObject;
			hitEffect.transform.SetParent(GameObject.Find("GameStage").transform);
			hitEffect.name = "ObstacleDamageParticle";
			Destroy(hitEffect, 2.0f);
			
			// The cosine of the angle, converted from degrees, picks the push side: 30 gives 0.87
			// and an X velocity of +4, and 150 gives -0.87 and -4; Mathf.Sign returns 1 for zero.
			float sign = Mathf.Sign(Mathf.Cos(gameObject.getAngleTo(playerHit.gameObject) * Mathf.Deg2Rad));
			CollisionControl2D col = playerHit.gameObject.GetComponent<CollisionControl2D>();
			col.setVelocityY(4.0f);
			col.setVelocityX(4.0f * sign);
		}
	}
}
