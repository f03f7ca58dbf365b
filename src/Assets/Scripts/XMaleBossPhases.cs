/*
 * Advances the boss through four phases as its health fraction falls, switching which weapon is
 * active and how the movement AI behaves. It also shows the boss life bar on the first shield or
 * health damage.
 */
using UnityEngine;

public class XMaleBossPhases : MonoBehaviour
{
    public int Phase;

    Entity _entity;
    BossForceField _forcefield;
    XMaleBossAI _movement;
    XMaleBossSMG _guns;
    XMaleBossShotgun _shots;
    XMaleBossMissile _missiles;
    GameObject _bossLife;

	void Awake ()
    {
        Phase = 1;
        _entity = gameObject.GetComponent<Entity>();
        _forcefield = gameObject.GetComponent<BossForceField>();
        _movement = gameObject.GetComponent<XMaleBossAI>();
        _guns = gameObject.GetComponent<XMaleBossSMG>();
        _shots = gameObject.GetComponent<XMaleBossShotgun>();
        _missiles = gameObject.GetComponent<XMaleBossMissile>();

        gameObject.AddComponent<BossDeathDrops>();
	}

    void Start()
    {
        // Requires a CanvasUI object with a BossLife child; the bar stays hidden until damage
        // arrives.
        _bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
        _bossLife.SetActive(false);
    }

    void Update()
    {
    }

    public void EntityOnShieldDamage(Bullet bullet)
    {
        _bossLife.SetActive(true);
        _bossLife.GetComponent<BossLifeHandler>().SetTarget(gameObject);
    }

    public void EntityOnHealthDamage(Bullet bullet)
    {
        _bossLife.SetActive(true);
        _bossLife.GetComponent<BossLifeHandler>().SetTarget(gameObject);

        // The three checks run in sequence, so one large hit can pass several thresholds in a
        // single call. Example: health falling from 0.9 to 0.5 runs both the phase 1 and phase 2
        // blocks, ending in phase 3.
        if (Phase == 1 && _entity.GetPercHealth() <= 0.8f)
        {
            Phase++;
            _forcefield.Activate(true);
            _guns.Activate(false);
            _movement.WillFollow = true;
            _movement.WillRun = false;
            // The delayed activation rechecks Phase, so if a later phase has started within the 2
            // seconds, the older weapon stays off.
            LeanTween.delayedCall(gameObject, 2f, () =>
            {
                if (Phase == 2) _shots.Activate(true);
            });
        }
        if (Phase == 2 && _entity.GetPercHealth() <= 0.6f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.WillPlatform = true;
            _shots.Activate(false);
            LeanTween.delayedCall(gameObject, 2f, () =>
            {
                if (Phase == 3) _guns.Activate(true);
            });
        }
        if (Phase == 3 && _entity.GetPercHealth() <= 1.0f / 3.0f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.RangeToTarget = 5f;
            _movement.WillRun = true;
            _movement.WillFollow = false;
            _guns.Activate(false);
            LeanTween.delayedCall(gameObject, 2f, () =>
            {
                _missiles.Activate(true);
            });
        }
    }

    public void EntityOnDeath()
    {
        // Cancels pending delayed weapon activations on this object so no weapon turns on after
        // death.
        LeanTween.cancel(gameObject);
        enabled = false;
    }

}
