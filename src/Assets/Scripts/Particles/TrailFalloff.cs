using UnityEngine;

public class TrailFalloff : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Lifetime and size shrink by a fixed amount per frame, so the falloff speed depends on
        // frame rate.
        gameObject.GetComponent<ParticleSystem>().startLifetime = gameObject.GetComponent<ParticleSystem>().startLifetime - .001f;
        gameObject.GetComponent<ParticleSystem>().startSize = gameObject.GetComponent<ParticleSystem>().startSize - 0.016f;
    }
}
