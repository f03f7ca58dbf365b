using UnityEngine;

// Upgraded tanks absorb half the energy of every hit they take
public class AbsorbEnergy : MonoBehaviour, IDamageModifier
{
    public int ModifyDamage(int damage, Bullet bullet)
    {
        return Mathf.CeilToInt(damage * 0.5f);
    }
}
