// Stands in for the game's games-services SDK wrapper (platform achievements): nothing is signed in or sent; the increments are kept.
using System.Collections.Generic;

public class GamesServicesManager
{
    static GamesServicesManager _instance;
    public static GamesServicesManager Instance { get { return _instance ?? (_instance = new GamesServicesManager()); } }

    // Achievement ids in the order they were incremented.
    public readonly List<string> Increments = new List<string>();

    public static void Reset() { _instance = null; }

    public void IncrementAchievement(string id) { Increments.Add(id); }
}
