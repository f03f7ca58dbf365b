// The start: does the Unity player's part for the first scene, the splash (the scene itself is a Unity asset that is
// not in the source), then runs the player loop until the splash loads MainMenu.
using System;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static int Main()
    {
        Host.Reset();
        Host.RegisterAsset("UI/GAv4", new GameObject("GAv4", typeof(GoogleAnalyticsV4)));
        Host.SetActiveScene("Splash");
        new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget), typeof(UISceneHandler)).tag = "MainCamera";
        var splash = new GameObject("SplashScreen", typeof(RectTransform));
        foreach (string child in new[] { "Background", "Version", "Gaming" })
            new GameObject(child, typeof(RectTransform), child == "Version" ? typeof(Text) : typeof(Image)).transform.SetParent(splash.transform, false);
        splash.AddComponent<SplashScreenHandler>();

        string loaded = null;
        Host.SceneLoaded += scene => loaded = scene;
        while (loaded == null && Time.time < 10f) Host.RunFrame();
        Console.WriteLine(loaded == null ? "No scene was loaded." : string.Format("{0} loaded at {1:0.00} s of game time.", loaded, Time.time));
        return loaded == "MainMenu" && Host.Errors.Count == 0 ? 0 : 1;
    }
}
