using UnityEngine;

// Power-up: the unit's gun fires and recovers twice as fast for a while
public class RapidFireBuff : MonoBehaviour
{
    public float Duration = 10f;

    private BuffBase _buff;

    void Start()
    {
        ShootBase shoot = GetComponent<ShootBase>();
        _buff = new BuffBase();
        _buff.AddFireRate(0, 0.5f, shoot);
        _buff.AddCooldown(0, -0.5f, shoot);
        _buff.DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_rapid");
        _buff.DisplayText = "";
        _buff.Apply(gameObject, gameObject, Duration);
    }

    void Update()
    {
        if (_buff.WillRemove)
        {
            Destroy(this);
        }
    }
}
