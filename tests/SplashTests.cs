/*
 * Runs the splash on a bare SplashScreen object with its three children. After 1.2 s nothing has
 * changed yet; by 1.6 s the handler has set ENDLESS mode, loaded MainMenu and logged First Open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SplashTests : GameTest
{
    [Fact]
    public void SplashSetsEndlessModeAndLoadsMainMenu()
    {
        Prefabs.Register();
        // Set to campaign first so the switch to ENDLESS shows.
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        var splash = new GameObject("SplashScreen", typeof(RectTransform));
        foreach (string child in new[] { "Background", "Version", "Gaming" })
            new GameObject(child, typeof(RectTransform), child == "Version" ? typeof(Text) : typeof(Image)).transform.SetParent(splash.transform, false);
        splash.AddComponent<SplashScreenHandler>();

        Host.RunSeconds(1.2f);
        Assert.Equal(GameMode.CAMPAIGN, GameManager.Instance.Mode);
        Assert.NotEqual("MainMenu", SceneManager.GetActiveScene().name);

        Host.RunSeconds(0.4f);
        Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Contains(Host.LogLines, line => line.EndsWith("> First Open"));
    }
}
