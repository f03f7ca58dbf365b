/*
 * Keeps a textured quad on the camera at every fixed step and scrolls its main texture by the
 * camera's movement, so the background seems to drift. Vertical movement scrolls the texture twice
 * as fast as horizontal.
 */
using UnityEngine;

public class QuadTextureParallax : MonoBehaviour {

    CameraTarget _camTarget;
    Material _material;
    Vector2 _offset;
    Vector3 _prevPos;
    Vector3 _delta;

	void Start () {
        _camTarget = GameObject.Find("Main Camera").GetComponent<CameraTarget>();
        _material = gameObject.GetComponent<Renderer>().material;
        _prevPos = gameObject.transform.localPosition;
    }
	
	void Update () {
	
	}

    void FixedUpdate()
    {
        gameObject.transform.localPosition = _camTarget.gameObject.transform.position;

        _delta = gameObject.transform.localPosition - _prevPos;
        _prevPos = gameObject.transform.localPosition;

        // Inside FixedUpdate, Time.deltaTime returns the fixed step. For example, a move of 0.1 on
        // x with a 0.02 s step adds 0.006 to the offset.
        _offset.x += _delta.x * Time.deltaTime * 3;
        _offset.y += _delta.y * Time.deltaTime *6;

        _material.SetTextureOffset("_MainTex", _offset);
        
    }
}
