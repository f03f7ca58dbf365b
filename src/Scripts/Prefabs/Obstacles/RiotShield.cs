/*
 * Makes an Entity's shield cut bullet damage. Start raises the shield and, after 0.16 s, sets the
 * SoldierShoot fire rate to 2 and burst to 1.
 */
using UnityEngine;

public class RiotShield : MonoBehaviour, IDamageModifier {

	private Entity _entity;

	private bool _shieldUp = false;

	// Use this for initialization
	void Start () {
		_entity = gameObject.GetComponent<Entity>();
		ShieldUp();
	
		LeanTween.delayedCall(0.16f, () => {
			gameObject.GetComponent<SoldierShoot>().FireRate = 2;
			gameObject.GetComponent<SoldierShoot>().Burst = 1;
		});
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShieldUp()
	{
		_shieldUp = true;
	}
	
	public void ShieldDown()
	{
	}

	public int ModifyDamage(int damage, Bullet bullet)
	{
		if(_shieldUp && bullet != null)
		{		
			bool flip = gameObject.GetComponentInChildren<SpriteRenderer>().flipX;
			
			bool willKill = false;

			// A bullet left of a flipped sprite, or right of an unflipped one, is on the shielded
			// side and deals 1 damage; any other position, or a null bullet, deals the full
			// amount.
			bool side0 = bullet.gameObject.transform.position.x < gameObject.transform.position.x && flip;
			bool side1 = bullet.gameObject.transform.position.x > gameObject.transform.position.x && !flip;

			willKill = side0 || side1;

			if(willKill)
			{
				return 1;
			}
			else
			{
				return damage;
			}
		}
		else
			return damage;
	}
}
