/*
 * Runs a timed sequence. At 0.6 s the "decal" child fades in over 0.5 s, then fades out over 5 s
 * after a 3 s delay, and this object is destroyed when that ends. At 0.68 s the "GalakZ" child is
 * switched on.
 */
using UnityEngine;

public class WeldBehaviourTP : MonoBehaviour {

	// Use this for initialization
	void Start () {
        LeanTween.delayedCall(0.6f, () =>
        {
            GameObject decal = gameObject.transform.Find("decal").gameObject;
            decal.SetColor(255,255,255,0);
            LeanTween.alpha(decal, 1.0f, 0.5f);
            decal.SetActive(true);

            

            LeanTween.alpha(decal, 0.0f, 5.0f).setDelay(3.0f).setOnComplete(() => {
                Destroy(this.gameObject);
            });
            
        });
        LeanTween.delayedCall(gameObject, 0.68f, () =>
        {
            gameObject.transform.Find("GalakZ").gameObject.SetActive(true);
        });

        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
