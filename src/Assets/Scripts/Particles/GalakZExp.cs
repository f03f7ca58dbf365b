/*
 * Spawns a random number of trail objects at this object's origin when it wakes. Each trail copies
 * this object's scale, gets a random velocity scaled by it, and gets a random sorting order.
 */
using UnityEngine;

public class GalakZExp : MonoBehaviour {
    
    public int MinTrail = 5;
    public int MaxTrail = 8;
    public GameObject _trailPrefab;

    private void Awake()
    {
        // The integer overload of Random.Range excludes the maximum, so the defaults give 5 to 7
        // trails. In the same way, each velocity axis runs from -5 to 4 and the sorting order is 9
        // or 10.
        int trails = Random.Range(MinTrail, MaxTrail);
        for (int i = 0; i < trails; ++i)
        {
            GameObject trail = GameObject.Instantiate(_trailPrefab);
            trail.transform.SetParent(this.gameObject.transform);
            trail.transform.localPosition = Vector3.zero;
            trail.transform.localScale = this.gameObject.transform.localScale;
            trail.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-5, 5) * this.gameObject.transform.localScale.x, Random.Range(-5, 5) * this.gameObject.transform.localScale.y, Random.Range(-5, 5) * this.gameObject.transform.localScale.z));
            trail.GetComponentInChildren<ParticleSystemRenderer>().sortingOrder = Random.Range(9,11);
        }
    }
    // Use this for initialization
    void OnEnable () {
        
    }
    
    
	
	// Update is called once per frame
	void Update () {
	
	}
}
