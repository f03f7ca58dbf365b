/*
 * Tints an object's renderer with a color that fades to nothing over a set time, then removes
 * itself. If the current material has no _Tint property, Init swaps in a fill material and keeps
 * the old one, which reset restores when the fade ends.
 */
using UnityEngine;

public class FillSpriteColor : MonoBehaviour
{
    private Color _color = new Color(1,0,0,1f);
    private float _duration = 0f;
    private float _progress = 0f;
    private float _current = 0f;
    private bool _started = false;

	private Renderer _renderer;
    private Material _oldMat;
	private Material _fillMat;

	// Use this for initialization
	void Start () {
	
	}

    public void Init(Color col, float duration)
    {
    	_fillMat = AssetManager.Instance.LoadMaterial("Sprites/Sprites-Fill");
        _color = col;
        _duration = duration;
        _renderer = gameObject.GetComponent<Renderer>();
        _started = true;
        _oldMat = null;


        // A material that already has _Tint is tinted directly and left in place.
        if(!_renderer.material.HasProperty("_Tint"))
        {
        	_oldMat = _renderer.material;
        	_renderer.material = _fillMat;
        }
    }

    void reset()
    {
        if (_oldMat != null)
        {
        	_renderer.material = _oldMat;
        }
    }

	// Update is called once per frame
    void Update()
    {
        if (_current < _duration)
        {
            _current += Time.deltaTime;
            // Strength falls linearly from 1 to 0 across all four channels. With a 0.66-second
            // duration, the tint is at half strength after 0.33 seconds.
            _progress = 1f - Mathf.Min(1f, _current / _duration);

            Color tint = _color;
            tint.r *= _progress;
            tint.g *= _progress;
            tint.b *= _progress;
            tint.a *= _progress;
			_renderer.material.SetColor("_Tint", tint);
        }

        // _started keeps the component alive until Init is called, because before that both the
        // duration and the elapsed time are zero.
        if(_started && _current >= _duration)
        {
            reset();
            Destroy(this);
        }
    }
}
