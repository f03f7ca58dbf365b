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
        SaveManager.Instance.SelfDestruct();
    }

    public void Dispose()
    {
        Assert.Empty(Host.Errors);
    }
}
