/*
 * Toggles a timed regenerating shield on its own object, shown by a child sprite created hidden in
 * Start from the preloaded prefab. Activate(true) builds a fresh buff each call, and Update drops
 * the reference and hides the sprite once the buff flags itself for removal after Duration
 * seconds.
 */
using UnityEngine;

/// <summary>
/// Able / disable regen layer shield
/// </summary>
public class BossForceField : MonoBehaviour, IPreloadable 
{
    private BuffBase _buff;
    private Object _field;
    private GameObject _sprite;

    public float Regen = 10000f;
    public float Duration = 20f;

    public void PreloadAssets()
    {
        _field = AssetManager.Instance.Load("Enemies/Bosses/ForcefieldSprite");
    }

    private void Awake()
    {
        _buff = null;
    }

    private void Start()
    {
        PreloadAssets();
        _sprite = (GameObject) Instantiate(_field, Vector3.zero, new Quaternion());
        _sprite.transform.SetParent(gameObject.transform, false);
        _sprite.SetActive(false);
    }

    /// <summary>
    /// Active shield state
    /// </summary>
    /// <param name="activate"></param>
    public void Activate(bool activate)
    {
        if(activate)
        {
            // Removing the old buff first keeps at most one shield applied when Activate(true)
            // repeats.
            if(_buff != null)
            {
                _buff.ForceRemove();
                _buff = null;
            }
            _buff = new BuffBase();
            _buff.AddShield(Regen, 0f, null);
            _buff.Apply(gameObject, gameObject, Duration);
            _sprite.SetActive(true);
        }
        else
        {
            if(_buff != null)
            {
                _buff.ForceRemove();
                _buff = null;
                _sprite.SetActive(false);
            }
        }
    }

    private void Update()
    {
        if(_buff != null && _buff.WillRemove)
        {
            _sprite.SetActive(false);
            _buff = null;
        }
    }
}
