// Stands in for the game's rewarded-video ad SDK wrapper: no video is ever ready unless a test sets AppAds.VideoReady.
using System;
using UnityEngine;

public class AppAds : MonoBehaviour
{
    // Test switch, false by default: no video.
    public static bool VideoReady;

    public static void Reset() { VideoReady = false; }

    public bool IsVideoReady() { return VideoReady; }

    // placement: 1 = continue, 2 = daily boost.
    public void ShowVideoAd(Action<bool> onDone, int placement)
    {
        if (onDone != null) onDone(VideoReady);
    }
}
