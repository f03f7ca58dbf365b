/*
 * Moves a UI element by Speed each frame, regardless of frame time, and wraps its anchored
 * position: dropping below a minimum jumps to the matching maximum, passing a maximum jumps to the
 * minimum.
 */
using UnityEngine;

public class DoodadMoveScreen : MonoBehaviour
{
    public Vector2 Speed;

    public float MinX;
    public float MaxX;
    public float MinY;
    public float MaxY;

    private RectTransform _rTrans;
    private Vector2 _pos;

	void Start ()
	{
        _rTrans = gameObject.GetComponent<RectTransform>();
	}
	
	void Update ()
	{
        _pos = _rTrans.anchoredPosition;
        _pos += Speed;

        if(_pos.x < MinX)
        {
            _pos.x = MaxX;
        }
        if(_pos.x > MaxX)
        {
            _pos.x = MinX;
        }

        if (_pos.y < MinY)
        {
            _pos.y = MaxY;
        }
        if (_pos.y > MaxY)
        {
            _pos.y = MinY;
        }

        _rTrans.anchoredPosition = _pos;
    }
}
