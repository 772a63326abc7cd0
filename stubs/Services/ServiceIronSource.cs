// Stand-in for the game's wrapper of the IronSource ads SDK (ServiceIronSource, a MonoBehaviour singleton kept
// across scenes). No ads exist here: a rewarded video is ready (unless FOOTBALL_NO_VIDEO is set at start) and is
// reported as watched to the end; interstitials and banners show nothing. A test may set AdsAvailable = false to have
// no video ready (the "loading" callbacks are told), and back to true (the "loaded" callbacks are told).
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServiceIronSource : MonoBehaviour
{
    public static ServiceIronSource Instance { get; private set; }

    private static bool adsAvailable = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FOOTBALL_NO_VIDEO"));

    // Whether a rewarded video is ready to show (true unless the setting or a test says otherwise).
    public static bool AdsAvailable
    {
        get => adsAvailable;
        set
        {
            if (adsAvailable == value) return;
            adsAvailable = value;
            if (Instance != null) Instance.Tell(value ? Instance.loadedCallbacks : Instance.loadingCallbacks);
        }
    }

    private readonly List<Action> loadedCallbacks = new List<Action>();
    private readonly List<Action> loadingCallbacks = new List<Action>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void AddRewardedVideoLoadedCallback(Action callback) { if (callback != null) loadedCallbacks.Add(callback); }

    public void RemoveRewardedVideoLoadedCallback(Action callback) => loadedCallbacks.Remove(callback);

    public void AddRewardedVideoLoadingCallback(Action callback) { if (callback != null) loadingCallbacks.Add(callback); }

    public void RemoveRewardedVideoLoadingCallback(Action callback) => loadingCallbacks.Remove(callback);

    public bool CheckRewardBasedVideo() => adsAvailable;

    // Shows a rewarded video if one is ready: the callback hears it was watched to the end. Answers whether
    // one was shown.
    public bool CallShowRewardedVideo(Action<bool> callback)
    {
        if (!adsAvailable) return false;
        callback?.Invoke(true);
        return true;
    }

    public void CallShowInterstitial() { }

    public void CallDisplayBanner() { }

    public void CallDestroyBanner() { }

    private void Tell(List<Action> callbacks)
    {
        foreach (var callback in callbacks.ToArray()) callback();
    }
}
