// Stand-in for the game's ad service: no ad is ever shown.
using System;
using UnityEngine;

public class AdsManager {
    public static readonly AdsManager i = new AdsManager();

    public void ShowInterstitialAd(Action onDone) {
        Debug.Log("AdsManager: no interstitial ad shown");
        onDone?.Invoke();
    }
}
