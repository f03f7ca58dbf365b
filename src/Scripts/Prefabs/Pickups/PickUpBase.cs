/*
 * While the Renderer is visible, checks each physics step for a player within _radius whose
 * CharControl takes input, and passes that player to doPickup. doPickup is called on every step
 * the player stays inside, so subclasses must guard against repeats; a Renderer on the same object
 * is required.
 */
using UnityEngine;

// Base class for a pick up
public class PickUpBase : MonoBehaviour {

	// Protected
	protected GameObject _owner;
	protected float _radius = 1.0f;
	protected Renderer _targetRenderer = null;

	// Use this for initialization
	void Start () 
	{
	}

	protected void FixedUpdate () 
	{
		if(_targetRenderer == null)
		{
			_targetRenderer = gameObject.GetComponent<Renderer>();
		}

		if(_targetRenderer.isVisible)
		{
			Collider2D playerHit = Physics2D.OverlapCircle(gameObject.getGlobalPos(), _radius, 1 << LayerMask.NameToLayer("Players"));
			
			if(playerHit != null && playerHit.gameObject.GetComponent<CharControl>() && playerHit.gameObject.GetComponent<CharControl>().ReceivePlayerInput)
			{
				doPickup(playerHit.gameObject);
			}			
		}
	}
	
	protected virtual void doPickup(GameObject go) {}
}
