using UnityEngine;

// Power-up: for a while the unit aims at enemy bullets and its bullets collide with them
public class InterceptorBuff : MonoBehaviour
{
    public float Duration = 10f;

    private BuffBase _buff;
    private ShootBase _shoot;
    private bool _intercept;
    private bool _deflect;

    void Start()
    {
        // picked again while active: the running one goes on
        if (GetComponents<InterceptorBuff>().Length > 1)
        {
            Destroy(this);
            return;
        }
        _shoot = GetComponent<ShootBase>();
        _intercept = _shoot.BulletIntercept;
        _deflect = _shoot.BulletDeflect;
        _shoot.BulletIntercept = true;
        _shoot.BulletDeflect = true;

        _buff = new BuffBase();
        _buff.DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_interceptor");
        _buff.DisplayText = "";
        _buff.Apply(gameObject, gameObject, Duration);
    }

    void Update()
    {
        if (_buff != null && _buff.WillRemove)
        {
            _shoot.BulletIntercept = _intercept;
            _shoot.BulletDeflect = _deflect;
            Destroy(this);
        }
    }
}
