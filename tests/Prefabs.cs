using UnityEngine;

// The prefab objects the tests register at their Resources paths (prefabs are Unity assets, not in the source):
// built from the game's own components with just the children the code looks up.
public static class Prefabs
{
    public static void Register()
    {
        Host.RegisterAsset("UI/GAv4", new GameObject("GAv4", typeof(GoogleAnalyticsV4)));
    }
}
