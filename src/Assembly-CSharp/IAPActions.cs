// What each in-app purchase gives
public static class IAPActions
{
    /// <summary>
    /// The base aliens are CharData indices 0 to 5; BuyBundle4 unlocks every index from 6 up to the
    /// end of CharData.
    /// </summary>
    private const int BASE_ALIENS = 6;
    private const int BUNDLE_COINS = 50000;

    public static void BuyCoins(int amount)
    {
        SaveManager.Instance.AddCoins(amount);
    }

    public static void BuyStory()
    {
        SaveManager.Instance.SetStoryPurchased(true);
    }

    // Story + 6 base aliens + 50000 coins
    public static void BuyBundle2()
    {
        BuyStory();
        unlockAliens(0, BASE_ALIENS);
        BuyCoins(BUNDLE_COINS);
    }

    // Story + 6 upgraded base aliens + 50000 coins
    public static void BuyBundle3()
    {
        // Bundle 2 runs first, so the six base aliens are unlocked and the story and coins granted
        // before their upgrades are raised.
        BuyBundle2();
        for (int i = 0; i < BASE_ALIENS; i++)
        {
            foreach (SaveManager.UpgradeData upgrade in SaveManager.Instance.CharData[i].upgrades)
            {
                // Unique upgrades have one level, the others five
                int max = upgrade.unique ? 1 : 5;
                // The loop runs until the reported level reaches the cap, so an upgrade already at
                // its cap gets no call and owned levels are kept.
                while (SaveManager.Instance.GetUpgradeForUnit(i, upgrade.index) < max)
                {
                    SaveManager.Instance.AddUpgradeForUnit(i, upgrade.index);
                }
            }
        }
    }

    // Bundle 3 + the 6 expansion aliens (season pass)
    public static void BuyBundle4()
    {
        BuyBundle3();
        unlockAliens(BASE_ALIENS, SaveManager.Instance.CharData.Count);
    }

    /// <summary>
    /// The range includes from and excludes to, so when from is at least to nothing is unlocked.
    /// </summary>
    private static void unlockAliens(int from, int to)
    {
        for (int i = from; i < to; i++)
        {
            SaveManager.Instance.SetUnitUnlocked(i, true);
        }
    }
}
