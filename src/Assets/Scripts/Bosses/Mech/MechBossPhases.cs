/*
 * Drives the mech boss fight through six phases tied to remaining health. Each health hit checks
 * the thresholds in order. Crossing one raises the force field, switches off the current weapon
 * and changes movement settings at once, while the next weapons are switched on by a 2 s delayed
 * call. The weapon and movement components it controls are found on the same object in Awake.
 */
using UnityEngine;

public class MechBossPhases : MonoBehaviour
{
    public int Phase;

    private Entity _entity;
    private BossForceField _forcefield;
    private MechBossMovement _movement;
    private MechBossTrackingShot _guns;
    private MechBossRockets _missiles;
    private MechBossVMissiles _vMissiles;


    void Awake()
    {
        Phase = 1;
        _entity = base.gameObject.GetComponent<Entity>();
        _forcefield = base.gameObject.GetComponent<BossForceField>();
        _movement = base.gameObject.GetComponent<MechBossMovement>();
        _guns = base.gameObject.GetComponent<MechBossTrackingShot>();
        _missiles = base.gameObject.GetComponent<MechBossRockets>();
        _vMissiles = base.gameObject.GetComponent<MechBossVMissiles>();

        base.gameObject.AddComponent<BossDeathDrops>();
    }

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void EntityOnHealthDamage(Bullet bullet)
    {
        // Only in phase 1 does a hit turn the sprite toward the side the bullet came from.
        if (Phase == 1)
        {
            float hitAngleRads = 1.0f * Mathf.Deg2Rad * GOMacros.getAngleTo(this.gameObject, bullet.gameObject);
            gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(hitAngleRads)) < 0;
        }

        // The checks are separate ifs in ascending phase order, so one large hit can pass several
        // phases in a single call. Example: at phase 2, dropping to half health passes 11/15 and
        // 8/15 and ends in phase 4.
        if (Phase == 1 && _entity.GetPercHealth() <= 13.0f/15.0f)
        {
            Phase++;
            _forcefield.Activate(true);
            _guns.Activate(false);
            _movement.RunX = true;
            _movement.FollowX = false;
            LeanTween.delayedCall(2, () => {                
                _missiles.Activate(true);
            });
        }
        if (Phase == 2 && _entity.GetPercHealth() <= 11.0f/15.0f)
        {
            Phase++;
            _forcefield.Activate(true);
            _missiles.Activate(false);
            _movement.FollowX = true;
            LeanTween.delayedCall(2, () => {
                _guns.Burst += 1;
                _guns.Activate(true); 
            });
        }
        if (Phase == 3 && _entity.GetPercHealth() <= 8.0f/15.0f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.FollowX = false;
            _movement.Speed += 0.015f;            
            _guns.Activate(false);
            LeanTween.delayedCall(2, () => _vMissiles.Activate(true));
        }
        if (Phase == 4 && _entity.GetPercHealth() <= 5.0f/15.0f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.FollowX = true;
            _vMissiles.Activate(false);
            LeanTween.delayedCall(2, () =>
            {
                // Burst is set outright here, so the earlier +1 from phase 3 no longer counts.
                _guns.Burst = 2;
                _guns.Activate(true);
                _vMissiles.Burst = 1;
                _vMissiles.Activate(true);
            });
        }
        // The last phase changes no weapons. Instead, movement switches to jumping swaps with a 5
        // unit preferred distance and faster steps.
        if (Phase == 5 && _entity.GetPercHealth() <= 3.0f/15.0f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.Jumping = true;
            _movement.RangeToTarget = 5;
            _movement.Speed += 0.02f;
        }
    }

    /// <summary>
    /// Shield hits only turn the sprite, and only in phase 1. They never advance the phase.
    /// </summary>
    void EntityOnShieldDamage(Bullet bullet)
    {
        if (Phase == 1)
        {
            float hitAngleRads = 1.0f * Mathf.Deg2Rad * GOMacros.getAngleTo(this.gameObject, bullet.gameObject);
            gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(hitAngleRads)) < 0;
        }
    }

    public void EntityOnDeath()
    {
        // Lowers the child named Armature to local y 0.9 over 11/24 s, then disables this
        // component.
        LeanTween.moveLocalY(this.gameObject.transform.Find("Armature").gameObject, 0.9f, 11.0f / 24.0f);
        enabled = false;
    }
}
