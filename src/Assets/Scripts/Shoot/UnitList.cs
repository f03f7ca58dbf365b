// Alien indices in SaveManager.CharData, for the upgrade lookups of the weapons
public static class UnitList
{
    public const int Rocketeer = 2;
    public const int Ghost = 8;
}
