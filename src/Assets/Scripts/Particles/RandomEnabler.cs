using UnityEngine;

public class RandomEnabler : MonoBehaviour {

    public float EnableChance = 0.5f;

	// Use this for initialization
	void Awake () {
        // An EnableChance of 0.5 keeps the object active about half the time.
        if (Random.Range(0.0f, 1.0f) > EnableChance)
        {
            gameObject.SetActive(false);
        }
	}

    void Start()
    {
    }

    // Update is called once per frame
    void Update () {
	
	}
}
