// Plain stand-ins for the Heyzap and PlayHaven ad services: they show no ad and print what was asked.
using UnityEngine;

public static class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;
    public static void start(int flags) { Debug.Log("Heyzap: start, flags " + flags); }
}

public static class HZInterstitialAd
{
    public static void fetch(string tag) { Debug.Log("Heyzap: fetch interstitial " + tag); }
    public static void show(string tag) { Debug.Log("Heyzap: show interstitial " + tag); }
}

/// <summary>PlayHaven's content request; the placement is its object's name.</summary>
public class PlayHavenContentRequester : MonoBehaviour
{
    void RequestPlayHavenContent() { Debug.Log("PlayHaven: content request for placement " + name); }
}
