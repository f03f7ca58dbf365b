/*
 * Copies the sprite of the first SpriteRenderer under the parent onto this object, then gives that
 * parent sprite a mask material; it does nothing if there is no parent.
 */
using UnityEngine;

public class DisintegrateAnim : MonoBehaviour {

    // Use this for initialization
    void Start () {
        if (gameObject.transform.parent == null)
        {
            return;
        }

        SpriteRenderer fromSprite = gameObject.transform.parent.gameObject.GetComponentInChildren<SpriteRenderer>();

        gameObject.GetComponent<SpriteRenderer>().sprite = fromSprite.sprite;
        fromSprite.material = AssetManager.Instance.LoadMaterial("Particles/disintegrate/disInMask");
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
