/*
 * Keeps one interstitial ad ready. Start requests the first ad, and showAds plays it only once it
 * has loaded. Closing an ad destroys it and requests a new one, so the next showAds finds a fresh
 * ad.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdsController : MonoBehaviour
{
    private InterstitialAd interstitial;

    void Start()
    {
        RequestInterstitial();
    }

    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        this.interstitial = new InterstitialAd(adUnitId);
        // Called when the ad is closed: load the next one.
        this.interstitial.OnAdClosed += HandleInterstitialClosed;
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }

    public void showAds()
    {
        // If the ad has not finished loading, this call shows nothing and nothing retries it.
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        this.interstitial.Destroy();
        RequestInterstitial();
    }
}
