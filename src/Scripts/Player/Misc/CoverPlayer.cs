/*
 * Cover that loses one health per OnHit and restarts an orange tint flash; at exactly zero it
 * spawns the disintegrate effect as a child at its origin and destroys itself after 0.8 s.
 */
using System;
using UnityEngine;

public class CoverPlayer : MonoBehaviour {

    public int          Health = 5;
    private UnityEngine.Object  _disintegrateAnim;

    void Awake () 
    {
        _disintegrateAnim = AssetManager.Instance.Load("Particles/disintegrate/Disintegrate");
    }
    
    void Start () 
    {
    }
    
    void Update () 
    {
    }

    public
    void OnHit()
    {
        Health--;

        // remove the previous flashing sprite and add a new one
        if (this.gameObject.GetComponent<FillSpriteColor>() != null)
        {
            UnityEngine.Object.Destroy(this.gameObject.GetComponent<FillSpriteColor>());
        }
        this.gameObject.AddComponent<FillSpriteColor>().Init(new Color(1.0f,0.33f,0.0f,0.15f), 0.33f);

        // Only the exact-zero test spawns the effect, so hits landing during the 0.8 s delay push
        // Health negative without spawning it again.
        if (Health == 0)
        {
            GameObject o = UnityEngine.Object.Instantiate(_disintegrateAnim) as GameObject;
            o.transform.SetParent(gameObject.transform);
            o.transform.localPosition = Vector3.zero;

            UnityEngine.Object.Destroy(this.gameObject, 0.8f);
        }
    }

}
