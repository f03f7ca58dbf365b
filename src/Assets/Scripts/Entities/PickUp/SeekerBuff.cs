using UnityEngine;

// Power-up: for a while the unit's bullets home on their target
public class SeekerBuff : MonoBehaviour
{
    public float Duration = 10f;
    public float Homing = 3f;

    private BuffBase _buff;
    private ShootBase _shoot;
    private float _homing;

    void Start()
    {
        // picked again while active: the running one goes on
        if (GetComponents<SeekerBuff>().Length > 1)
        {
            Destroy(this);
            return;
        }
        _shoot = GetComponent<ShootBase>();
        _homing = _shoot.BulletHoming;
        _shoot.BulletHoming = Homing;

        _buff = new BuffBase();
        _buff.DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_seeker");
        _buff.DisplayText = "";
        _buff.Apply(gameObject, gameObject, Duration);
    }

    void Update()
    {
        if (_buff != null && _buff.WillRemove)
        {
            _shoot.BulletHoming = _homing;
            Destroy(this);
        }
    }
}
