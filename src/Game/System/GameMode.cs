/// <summary>
/// Run modes; SURVIVAL is an alias with ENDLESS's value 0, equal to it.
/// </summary>
public enum GameMode
{
    ENDLESS = 0,
    CAMPAIGN = 1,
    BOSSRUSH = 2,
    SURVIVAL = ENDLESS
}
