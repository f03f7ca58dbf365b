// A component that changes the damage its entity takes (Entity.TakeDamage asks every one in its children)
public interface IDamageModifier
{
    int ModifyDamage(int damage, Bullet bullet);
}
