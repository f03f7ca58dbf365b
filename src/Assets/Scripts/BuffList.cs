/*
 * Holds the buffs applied to a unit and drops each expired one once a frame, calling its
 * Destructor. Each Total method sums one per-buff value through total over the buffs still held,
 * so with no buffs every total is 0.
 */
using System.Collections.Generic;
using UnityEngine;

// The buffs on a unit: their sums feed ShootBase and Entity; each frame expired buffs are dropped
public class BuffList : MonoBehaviour
{
    public List<BuffBase> _list = new List<BuffBase>();

    void Update()
    {
        // The loop runs over a copy because expired buffs are removed from _list inside it;
        // removing from the list being enumerated would throw.
        foreach (BuffBase buff in _list.ToArray())
        {
            buff.UpdateDuration();
            if (buff.WillRemove)
            {
                _list.Remove(buff);
                buff.Destructor();
            }
        }
    }

    public void AddBuff(BuffBase buff)
    {
        _list.Add(buff);
    }

    public BuffBase GetBuffWithGenericName(string name)
    {
        // Returns the first buff with that GenericName, or null when none has it.
        return _list.Find(buff => buff.GenericName == name);
    }

    public float TotalFireRate()
    {
        return total(buff => buff.FireRate());
    }

    public float TotalCooldown()
    {
        return total(buff => buff.Cooldown());
    }

    public float TotalBulletSpeed()
    {
        return total(buff => buff.BulletSpeed());
    }

    public float TotalDamage()
    {
        return total(buff => buff.Damage());
    }

    public float TotalHealth()
    {
        return total(buff => buff.Health());
    }

    public float TotalShield()
    {
        return total(buff => buff.Shield());
    }

    private float total(System.Func<BuffBase, float> part)
    {
        float sum = 0;
        foreach (BuffBase buff in _list)
        {
            sum += part(buff);
        }
        return sum;
    }
}
