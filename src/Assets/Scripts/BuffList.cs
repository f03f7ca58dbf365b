using System.Collections.Generic;
using UnityEngine;

// The buffs on a unit: their sums feed ShootBase and Entity; each frame expired buffs are dropped
public class BuffList : MonoBehaviour
{
    public List<BuffBase> _list = new List<BuffBase>();

    void Update()
    {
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
        return _list.Find(buff => buff.GenericName == name);
    }

    public float TotalFireRate()
    {
        float total = 0;
        foreach (BuffBase buff in _list)
        {
            total += buff.FireRate();
        }
        return total;
    }

    public float TotalCooldown()
    {
        float total = 0;
        foreach (BuffBase buff in _list)
        {
            total += buff.Cooldown();
        }
        return total;
    }

    public float TotalBulletSpeed()
    {
        float total = 0;
        foreach (BuffBase buff in _list)
        {
            total += buff.BulletSpeed();
        }
        return total;
    }

    public float TotalDamage()
    {
        float total = 0;
        foreach (BuffBase buff in _list)
        {
            total += buff.Damage();
        }
        return total;
    }

    public float TotalHealth()
    {
        float total = 0;
        foreach (BuffBase buff in _list)
        {
            total += buff.Health();
        }
        return total;
    }

    public float TotalShield()
    {
        float total = 0;
        foreach (BuffBase buff in _list)
        {
            total += buff.Shield();
        }
        return total;
    }
}
