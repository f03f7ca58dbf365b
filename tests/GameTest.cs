/*
 * Gives each xunit test class a shared setup: the constructor resets the host and the game's
 * singletons before every test, and Dispose fails the test if errors were logged. Tests run one at
 * a time because they share this static state.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty world, fresh prefs and fresh game singletons.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.Reset();
        GameManager.Instance.SelfDestruct();
        SagaMapManager.Instance.SelfDestruct();
        AchievementManager.Instance.init();
        AssetManager.Instance.init();
        DialogManager.Instance.Destroy();
        SaveManager.Instance.SelfDestruct();
        CharacterScrollerHandler.LastSelectedChar = 0; CharacterScrollerHandler.LastListedChar = 1;
        // Sets the private static _instance field of both types to null by reflection, so no
        // instance carries over from an earlier test.
        foreach (Type t in new[] { typeof(DailyManager), typeof(AnalyticsManager) }) t.GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        // Runs after every test and fails it if Host recorded any error.
        Assert.Empty(Host.Errors);
    }
}
