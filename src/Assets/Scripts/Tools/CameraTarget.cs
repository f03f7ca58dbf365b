/*
 * Moves the camera each LateUpdate. It eases toward the zoom focus or targetObject, runs a zoom of
 * the orthographic size, adds a fading random shake and fades the red flash colour. Each frame the
 * shake added the frame before is subtracted first, so following works on the unshaken position
 * and offsets never build up. ZoomCamera, ShakeCamera, FlashRed and ResetCamera only set state
 * that LateUpdate then plays out.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour {

    public GameObject targetObject;
    public Vector3 TargetOffset;

    //Red overlay of FlashRed, fading out (alpha 0 when none)
    public Color FlashColor { get; private set; }

    private const float FLASH_TIME = 0.3f;
    private const float FOLLOW_SPEED = 8f;

    private Camera _camera;
    private Vector3 _shake;
    private GameObject _focusObject;

    private float _zoomFrom;
    private float _zoomTo;
    private float _zoomTime;
    private float _zoomDuration;

    private float _shakeX;
    private float _shakeY;
    private float _shakeTime;
    private float _shakeDuration;

    private float _flashTime;

    void Awake()
    {
        _camera = gameObject.GetComponent<Camera>();
        _shake = Vector3.zero;
        FlashColor = new Color(1f, 0f, 0f, 0f);
    }

    void LateUpdate()
    {
        Vector3 position = gameObject.transform.position - _shake;

        //Follow the zoom focus while zooming, else the target
        GameObject follow = _focusObject != null ? _focusObject : targetObject;
        if (follow != null)
        {
            Vector3 goal = follow.transform.position + TargetOffset;
            // Only x and y follow; the camera keeps its depth.
            goal.z = position.z;
            // A fixed share of the gap is closed each frame: at 60 fps that is 8/60, about 0.13.
            // Frames longer than 1/8 s snap straight to the goal.
            position += (goal - position) * Mathf.Min(1f, FOLLOW_SPEED * Time.deltaTime);
        }

        if (_zoomTime < _zoomDuration)
        {
            _zoomTime += Time.deltaTime;
            // Lerp clamps its fraction at 1, so the frame that passes the duration lands exactly
            // on _zoomTo; the follow then returns to targetObject.
            _camera.orthographicSize = Mathf.Lerp(_zoomFrom, _zoomTo, _zoomTime / _zoomDuration);
            if (_zoomTime >= _zoomDuration)
            {
                _focusObject = null;
            }
        }

        _shake = Vector3.zero;
        if (_shakeTime > 0f)
        {
            _shakeTime -= Time.deltaTime;
            // The amplitude falls linearly to 0. E.g. with duration 0.5 and 0.25 left, offsets lie
            // within half of amountX and amountY.
            float fade = Mathf.Max(0f, _shakeTime) / _shakeDuration;
            _shake = new Vector3(Random.Range(-_shakeX, _shakeX) * fade, Random.Range(-_shakeY, _shakeY) * fade, 0f);
        }

        if (_flashTime > 0f)
        {
            _flashTime = Mathf.Max(0f, _flashTime - Time.deltaTime);
            // Alpha falls from 0.5 to 0 over FLASH_TIME; with 0.15 s left it is 0.25.
            FlashColor = new Color(1f, 0f, 0f, 0.5f * _flashTime / FLASH_TIME);
        }

        gameObject.transform.position = position + _shake;
    }

    public void ZoomCamera(float size, float duration, GameObject focus)
    {
        _zoomFrom = _camera.orthographicSize;
        _zoomTo = size;
        _zoomTime = 0f;
        _zoomDuration = duration;
        _focusObject = focus;
    }

    public void ShakeCamera(float amountX, float amountY, float duration)
    {
        _shakeX = amountX;
        _shakeY = amountY;
        _shakeTime = duration;
        _shakeDuration = duration;
    }

    public void FlashRed()
    {
        _flashTime = FLASH_TIME;
        FlashColor = new Color(1f, 0f, 0f, 0.5f);
    }

    //Snap to a position (the checkpoint on continue)
    public void ResetCamera(Vector3 position)
    {
        // Dropping the focus and the shake keeps the snap from being pulled or offset on the next
        // frame. The offset matches the follow goal, and z is kept.
        _focusObject = null;
        _shakeTime = 0f;
        _shake = Vector3.zero;
        gameObject.transform.position = new Vector3(position.x + TargetOffset.x, position.y + TargetOffset.y, gameObject.transform.position.z);
    }
}
