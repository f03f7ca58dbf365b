/*
 * Holds one timed stat modifier that is attached to a target GameObject, with each stat summed
 * from a flat part and a part scaled by a source's current value. Apply stores the source, target
 * and duration, registers the buff with the target's BuffList when there is one, then runs the
 * onApply hook. Removal happens through ForceRemove or UpdateDuration, which share the WillRemove
 * flag so onRemove fires at most once. Subclasses supply behaviour by overriding onApply and
 * onRemove.
 */
using UnityEngine;

public class BuffBase
{
    public string DisplayText;
    public string GenericName;
    public int GenericBonus;
    public Sprite DisplayIcon;

    public float Duration;

    /// <summary>
    /// Seconds accumulated by UpdateDuration; nothing in this class resets it.
    /// </summary>
    protected float _curTime;

    protected float _percHealth;
    protected float _flatHealth;
    protected float _percShield;
    protected float _flatShield;
    protected float _percDamage;
    protected float _flatDamage;
    protected float _percCooldown;
    protected float _flatCooldown;
    protected float _percFireRate;
    protected float _flatFireRate;
    protected float _percBulletSpeed;
    protected float _flatBulletSpeed;

    public GameObject Source  { get; set; }
    public GameObject Target { get; set; }
    public bool WillRemove { get; set; }

    public void Destructor()
    {
        Source = null;
        Target = null;
        DisplayIcon = null;
    }

    /// <summary>
    /// Each Add method assigns rather than accumulates. The flat part is replaced, and the percent
    /// part is recomputed from the source's stat only when a source is passed; otherwise the
    /// earlier percent part is kept. Example: AddHealth(5, 0.1f, e) with e at 200 max health gives
    /// Health() = 20 + 5 = 25.
    /// </summary>
    public void AddHealth(float flat, float perc = 0f, Entity src = null)
    {
        _flatHealth = flat;
        if (src == null) return;
        _percHealth = perc * src.GetMaxHealth();
    }

    public float Health()
    {
        return _percHealth + _flatHealth;
    }

    public void AddShield(float flat, float perc = 0f, Entity src = null)
    {
        _flatShield = flat;
        if (src == null) return;
        _percShield = perc * src.GetMaxShield();
    }

    public float Shield()
    {
        return _percShield + _flatShield;
    }

    public void AddDamage(float flat, float perc = 0f, ShootBase src = null)
    {
        _flatDamage = flat;
        if (src == null) return;
        _percDamage = perc * src.Damage;
    }

    public float Damage()
    {
        return _percDamage + _flatDamage;
    }

    public void AddCooldown(float flat, float perc = 0f, ShootBase src = null)
    {
        _flatCooldown = flat;
        if (src == null) return;
        _percCooldown = perc * src.Cooldown;
    }

    public float Cooldown()
    {
        return _percCooldown + _flatCooldown;
    }

    public void AddFireRate(float flat, float perc = 0f, ShootBase src = null)
    {
        _flatFireRate = flat;
        if (src == null) return;
        _percFireRate = perc * src.FireRate;
    }

    public float FireRate()
    {
        return _percFireRate + _flatFireRate;
    }

    public void AddBulletSpeed(float flat, float perc = 0f, ShootBase src = null)
    {
        _flatBulletSpeed = flat;
        if (src == null) return;
        _percBulletSpeed = perc * src.BulletSpeed;
    }

    public float BulletSpeed()
    {
        return _percBulletSpeed + _flatBulletSpeed;
    }

    /// <summary>
    /// Target must be non-null because GetComponent is called on it. Without a BuffList the buff is
    /// not registered, but onApply still runs.
    /// </summary>
    public void Apply(GameObject source, GameObject target, float duration)
    {
        Source = source;
        Target = target;
        Duration = duration;

        BuffList bufflist = Target.GetComponent<BuffList>();
        if (bufflist != null)
        {
            bufflist.AddBuff(this);
        }
        onApply();
    }

    protected virtual void onApply()
    {
    }

    protected virtual void onRemove()
    {
    }

    public void ForceRemove()
    {
        if (!WillRemove)
        {
            onRemove();
            WillRemove = true;
        }
    }

    /// <summary>
    /// A Duration of zero or less never expires by time, only through ForceRemove. Example:
    /// Duration 3 with a deltaTime of 0.05 expires around the 60th call.
    /// </summary>
    public void UpdateDuration()
    {
        _curTime += Time.deltaTime;
        if (Duration > 0f && _curTime >= Duration)
        {
            if (!WillRemove)
            {
                onRemove();
                WillRemove = true;
            }
        }
    }
}
