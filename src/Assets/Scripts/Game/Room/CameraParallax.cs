using UnityEngine;

//Shifts the object along x by XFactor of the camera's travel since start
public class CameraParallax : MonoBehaviour {

    public float XFactor;

    private GameObject _camera;
    private Vector3 _startPos;
    private float _cameraStartX;

    void Start()
    {
        _camera = GameObject.FindGameObjectWithTag("MainCamera");
        _startPos = gameObject.transform.localPosition;
        _cameraStartX = _camera.transform.position.x;
    }

    void LateUpdate()
    {
        gameObject.transform.localPosition = _startPos + new Vector3((_camera.transform.position.x - _cameraStartX) * XFactor, 0f, 0f);
    }
}
