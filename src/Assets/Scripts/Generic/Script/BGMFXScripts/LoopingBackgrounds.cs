/*
 * Keeps a background tile near the camera by jumping it a whole tile width or height whenever the
 * camera drifts half a tile away, so a grid of tiles appears endless. Tile spacing is 128 by 72
 * units, multiplied by the parent's scale read once in Start.
 */
using UnityEngine;

public class LoopingBackgrounds : MonoBehaviour {

    GameObject _camera;
    private float _scaleX = 1, _scaleY = 1;

    // Use this for initialization
    void Start () {
        _camera = GameObject.FindGameObjectWithTag("MainCamera");

        // Scale stays 1 when the tile has no parent.
        if (gameObject.transform.parent != null)
        {
            _scaleX = gameObject.transform.parent.localScale.x;
            _scaleY = gameObject.transform.parent.localScale.y;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        Vector3 pos = gameObject.transform.position;

        float diffOfTwoXPos = _camera.transform.position.x - gameObject.transform.position.x;
        // Example with scale 1: camera x 70, tile x 0 gives a difference of 70, which is at least
        // 64, so the tile moves to x 128. At most one jump per axis happens each frame.
        if(diffOfTwoXPos >= 64 * _scaleX)
        {
            pos.x += 128 * _scaleX;
        }else if(diffOfTwoXPos <= -64 * _scaleX)
        {
            pos.x -= 128 * _scaleX;
        }

        float diffOfTwoYPos = _camera.transform.position.y - gameObject.transform.position.y;
        // Same rule vertically, with a 36-unit threshold and a 72-unit jump.
        if (diffOfTwoYPos >= (36 * _scaleY))
        {
            pos.y += 72 * _scaleY;
        }else if(diffOfTwoYPos <= (-36 * _scaleY))
        {
            pos.y -= 72 * _scaleY;
        }
        gameObject.transform.position = pos;
    }
}
