/*
 * Shows rewarded video ads and pays out either money or energy, and enforces an energy cooldown.
 * Start checks the scene index to tell the main menu from other scenes, loads the saved energy
 * count, initialises the ads SDK, subscribes handlers and requests the first ad. showVideoAds and
 * ShowVideoAdsToEnergy wait for a loaded ad and show it, and the rewarded handler grants energy or
 * money depending on isEnergy. A new ad is requested after each failure, close or reward. For
 * energy, server time is fetched and CalculateEnergyDate counts down, once per second, to a finish
 * time eight hours after a reference time; once five energy videos are watched it shows a
 * countdown, and when the time is up it resets the counter.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class RewardAds : MonoBehaviour
{
    private RewardBasedVideoAd rewardBasedVideo;
    public Text usernameText;
    public Text counterText;
    public Text energyTimerText;
    public Button watchButton,endGameWatchButton,energyVideoButton;
    private string setDataURL,getDataURL;
    private int rewardCount;
    private string username;
    private DateTime rewardTime,originTime,intervalTime,energyTime,systemTime;
    /// <summary>
    /// isMainMenu decides which watch button the handlers toggle, and isEnergy marks the next
    /// reward as energy. isWatchClicked blocks repeated showVideoAds calls until the ad fails,
    /// closes or pays out.
    /// </summary>
    private bool isMainMenu = true,isEnergyFull,isEnergy,isWatchClicked;
    /// <summary>
    /// Counts energy videos since the last reset and is saved under "EnergyCounter". Reaching 5
    /// switches on the countdown display.
    /// </summary>
    public int EnergyCounter = 0;
    private Coroutine timeCounter,energyTimeCounter;
    private MainMenuController mainController;

    private void Awake()
    {
        setDataURL = URLData.GetURL(3);
        getDataURL = URLData.GetURL(4);
    }

    // Use this for initialization
    void Start()
    {
        // Scene index 0 is treated as the main menu, and only there is server time fetched at
        // start.
        if (Application.loadedLevel != 0)
        {
            isMainMenu = false;
        }else if (Application.loadedLevel == 0)
        {
            StartCoroutine(getSystemTime(true));
        }
        EnergyCounter = PlayerPrefs.GetInt("EnergyCounter");
        mainController = Camera.main.GetComponent<MainMenuController>();
        string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);

        // Handlers are attached to the shared ad instance here and detached in OnDestroy, so a
        // destroyed component is not called by later ad events.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        this.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        this.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        this.rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        this.rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        this.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        this.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        this.rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        RequestRewardBasedVideo();
    }

    public void OnDestroy()
    {
        rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
    }

    public void CheckGameCount()
    {
        // Every third call shows the end-game watch button. For example, a stored 2 becomes 3, so
        // the button is shown and 0 is saved.
        int gameCount = PlayerPrefs.GetInt("RewardGamesPlayed");
        gameCount++;
        if (gameCount == 3)
        {
            endGameWatchButton.gameObject.SetActive(true);
            gameCount = 0;
        }
        PlayerPrefs.SetInt("RewardGamesPlayed",gameCount);
    }

    private void RequestRewardBasedVideo()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        AdRequest request = new AdRequest.Builder().Build();
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
        // Enables whichever watch button belongs to the current scene, matching what showVideoAds
        // disabled.
        if (isMainMenu == true)
        {
            watchButton.interactable = true;
        }
        else
        {
            endGameWatchButton.interactable = true;
        }
        
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
        // Retries the load right away and clears isWatchClicked so the player can tap again.
        RequestRewardBasedVideo();
        isWatchClicked = false;
    }
    

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");
        // Reloads so the next show has an ad ready. Clearing isEnergy stops an energy ad closed
        // without a reward from turning the next ad into an energy ad.
        RequestRewardBasedVideo();
        isWatchClicked = false;
        isEnergy = false;
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        if (isEnergy == true)
        {
            mainController.SetEnergyAmount(1,1,0);
            EnergyCounter++;
            isEnergy = false;
            PlayerPrefs.SetInt("EnergyCounter",EnergyCounter);
            // Only the first energy reward after a reset starts the cooldown. For example, a
            // reward at server time 10:00 gives a finish time of 18:00, unless one is already
            // stored.
            if (EnergyCounter == 1)
            {
                StartCoroutine(getSystemTime(false));
            }
        }
        else
        {
            if (isMainMenu == true)
            {
                // The main menu pays 150 money directly, while other scenes delegate the payout to
                // GameUI.
                mainController.setMoneyAmount(150, 0);
            }
            else
            {
                Camera.main.GetComponent<GameUI>().SetMoneyFromRewards();
            }
        }
        isWatchClicked = false;
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    public void startCounter()
    {
       
    }

    public void showVideoAds()
    {
        // Ignores taps while an ad request is already in progress.
        if (isWatchClicked == true) return;
        isWatchClicked = true;
        if (isMainMenu == true)
        {
            watchButton.interactable = false;
        }
        else
        {
            endGameWatchButton.interactable = false;
        }
        StartCoroutine(showAds());
        
    }

    public void ShowVideoAdsToEnergy()
    {
        // Unlike showVideoAds, this path neither checks isWatchClicked nor disables a button.
        isEnergy = true;
        StartCoroutine(showAds());
    }

    public void StopEnergyCounter()
    {
        // Only sends the countdown to its hidden branch; the coroutine itself keeps running.
        isEnergyFull = true;
    }
    private void setWatchButton()
    {
        if (isMainMenu == true)
        {
            watchButton.interactable = true;
        }
        else
        {
            endGameWatchButton.interactable = true;
        }
    }

    IEnumerator showAds()
    {
        // Polls once per frame until an ad is loaded, then shows it.
        while (!rewardBasedVideo.IsLoaded())
        {

            
            yield return null;
        }
        rewardBasedVideo.Show();
    }


    IEnumerator getVal()
    {
        WWWForm form = new WWWForm();
        form.AddField("Selecter",9);
        WWW getData = new WWW(getDataURL,form);
        yield return getData;
        // The reply is parsed as a day number, and int.Parse throws on a non-numeric reply. A new
        // day resets the allowance to 50 and enables the button; on the same day the button is
        // enabled only while the stored count is above 0.
        int rewardDay = int.Parse(getData.text.Trim());
        if (PlayerPrefs.GetInt("RewardDay") != rewardDay)
        {
            rewardCount = 50;
            PlayerPrefs.SetInt("RewardDay", rewardDay);
            PlayerPrefs.SetInt("RewardCount", rewardCount);
            PlayerPrefs.Save();
            setWatchButton();
        }else
        {
            rewardCount = PlayerPrefs.GetInt("RewardCount");
            if (rewardCount > 0)
            {
                setWatchButton();
            }
            
        }

        

    }

    IEnumerator CalculateEnergyDate(DateTime curDate, DateTime lastDate)
    {
        DateTime finishTime;
        // finishTime is saved so the cooldown survives restarts. It is created from lastDate plus
        // eight hours only when no saved value exists, and it is written and read with the current
        // culture's date format.
        if (PlayerPrefs.HasKey("finishTime"))
        {
            finishTime = DateTime.Parse(PlayerPrefs.GetString("finishTime"));
        }
        else
        {
            finishTime = lastDate.AddHours(8);
            PlayerPrefs.SetString("finishTime", finishTime.ToString());
        }
        bool isTimer = true;
        while (isTimer)
        {
            // The clock is advanced one second per loop instead of being re-read from the server,
            // so after the first fetch it follows the local wait timer.
            curDate = curDate.AddSeconds(1);
            TimeSpan span = finishTime.Subtract(curDate);
            // With one second or less remaining, the timer hides, the saved finish time is
            // deleted, the counter returns to 0 and the energy button is enabled again.
            if (span.TotalSeconds <= 1)
            {
                energyTimerText.gameObject.SetActive(false);
                isTimer = false;
                if (energyTimeCounter != null)
                {
                    StopCoroutine(energyTimeCounter);
                }
                PlayerPrefs.DeleteKey("finishTime");
                PlayerPrefs.SetInt("EnergyCounter",0);
                EnergyCounter = 0;
                energyVideoButton.interactable = true;
            }
            else if (EnergyCounter >= 5 && isEnergyFull == false)
            {
                energyTimerText.gameObject.SetActive(true);
                energyVideoButton.interactable = false;
                energyTimerText.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
            }
            else
            {
                energyTimerText.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator getSystemTime(bool isStart)
    {
        WWWForm form = new WWWForm();
        form.AddField("Selecter", 14);
        WWW getData = new WWW(getDataURL, form);
        yield return getData;
        // The server reply is parsed as a DateTime in the current culture.
        systemTime = DateTime.Parse(getData.text.Trim());
        // When called after an energy reward, the fetched time becomes the reference, so the
        // window is measured from that moment. The startup call keeps the existing energyTime.
        if (isStart == false)
        {
            energyTime = systemTime;
        }
        // The handle is kept so CalculateEnergyDate can stop this coroutine when the window ends.
        energyTimeCounter = StartCoroutine(CalculateEnergyDate(systemTime, energyTime));
        
    }
}
