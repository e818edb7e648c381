/*
 * Drives the main menu scene. It takes the player's saved profile through setStartData and shows
 * money, level, experience, energy, the ball shop and the stat shop. Each purchase or setting
 * change is written back through the AllData component. UI buttons call the public methods, which
 * play a sound and then open a panel with an Animator trigger or spend money and energy. Server
 * requests are form posts to two endpoints read in Awake, plus the GetValues and SetValues
 * components, whose results come back through setUsernameStatus and setChangedStatus. Three
 * coroutines count down the wheel reward, the weekly ranking reset and the next energy point, each
 * starting from a server-supplied time that it advances one second per tick.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first instance to wake; a later instance leaves it pointing at the earlier
    /// one.
    /// </summary>
    public static MainMenuController instance = null;

    private bool isSound = true;
    private bool isMusic = true;

    private bool isUsernameCheck = false;
    private bool isPasswordMatch = false;

    /// <summary>
    /// Set once a game start is accepted; it blocks further starts and makes Update fade out the
    /// menu music.
    /// </summary>
    private bool isSceneChange = false;

    /// <summary>
    /// Per-ball state: 0 means not bought, 1 means bought, 2 means applied. ballApply leaves
    /// exactly one entry at 2.
    /// </summary>
    private int[] boughtBallA = new int[6];
    /// <summary>
    /// ballImages and the saved ball string must each hold at least this many entries, because both
    /// are indexed up to it.
    /// </summary>
    private int ballCount = 6;

    private string getUrl;
    private string setUrl;

    private string UserID = string.Empty;
    private string DisplayName = string.Empty;
    private string newUsername = string.Empty;

    private string webLink;

    private string password = string.Empty;
    private string newPassword = string.Empty;
    private string confirmNewPassword = string.Empty;


    public GameObject turnuvaButtonPanel;
    public GameObject videoAdsButtonPanel;
    public GameObject turnuvaPanel;
    public GameObject singlePlayerPanel;
    public GameObject multiPlayerPanel;
    public GameObject goldShopPanel;
    public GameObject shopPanel;
    public GameObject optPanel;
    public GameObject loadingPanel;
    public GameObject onlinePanel;
    public GameObject mainPanel;
    public GameObject onlineScaler;
    public GameObject ballsParent;
    public GameObject expBar;
    public GameObject botPanel;
    public GameObject ballBuyObj;
    public GameObject topPanel;

    public GameObject availableText;
    public GameObject existText;

    public GameObject changeUsernamePanel;
    public GameObject changePasswordPanel;

    public GameObject DailyRewardSystem;
    public GameObject reminderVideoAds;

    public GameObject[] tournamentCities;
    public GameObject[] ballImages;
    public GameObject[] statObjects;
    public GameObject[] statusObjects;

    public GameObject energyPanel;
    public GameObject energyBar;
    public GameObject energyBarLiquidTop;
    /// <summary>
    /// Ranges that SetEnergyPanel maps linearly from the energy ratio: the local Y of the liquid
    /// top sprite and the fill amount of the liquid background.
    /// </summary>
    private float energyLiquidTopMaxY = 126f;
    private float energyLiquidTopMinY = -130f;
    private float energyLiquidBarMaxRate = 0.9f;
    private float energyLiquidBarMinRate = 0.13f;

    public InputField newUsernameField;
    public GameObject WeeklyAwardsPanel;

    public Button ballApplyBut;
    public Button changeUsernameButton;
    public Button changePasswordButton;
    public Button carkRewardButton;
    public Button leagueButton;
    public Button upgradeButton;
    public Button[] buyButtons;
    public Button[] energyPanelButtons;

    public GameObject energyCounterText;

    public Text usernameText;
    public Text moneyText;
    public Text levelText;
    public Text carkRewardText;
    public Text coinText1;
    public Text coinText2;
    public Text coinText3;
    public Text coinText4;
    public Text WeeklyRankResetTimeText;
    public Text energyText;
    public Text energyTimerText;
    public Text energyPanelEnergyText;
    public Text energyPanelTimerText;
    public Text energyPanelFillEnergyText;
    public Text energyPanelPriceText;

    /// <summary>
    /// SetEnergyAmount clamps the current value to the maximum; both are parsed from the saved
    /// "current:max" string.
    /// </summary>
    public int currentEnergyCounter;
    public int maxEnergyCounter;
    private int energyPrice;


    public Image energyBarLiquidBG;

    public Slider gfxSlider;
    public Slider sfxSlider;
    public RewardAds rewardAds;
    public DailyRewardSystem DRSystem;

    private float screenScalerVal = 0.85f;


    private int appliedBallVal;
    private int timerCounter;
    private int ballImageVal;
    private int cityCounter;
    private int moneyCounter;
    private int levelCounter;
    private int ballPrice;

    private float expPercent;

    private string[] expA;
    private string[] ballA;
    private string[] statA;

    private GameObject allDataObj;
    private GameObject whooshSound;
    private GameObject clickSound;
    private GameObject positiveSound;
    private GameObject negativeSound;

    private GetValues gVal;
    private SetValues sVal;
    private LobbyData LData;
    private AllData dataObj;

    private Coroutine timerCor;
    private Coroutine weeklyTimerCor;
    /// <summary>
    /// Null means no energy countdown is running; SetEnergyAmount starts a new one only when it is
    /// null.
    /// </summary>
    private Coroutine energyTimerCor;

    private Color redColor;
    private Color greenColor;

    private AudioSource camAudio;
    private AudioController audioCont;


    private System.DateTime systemCurrentTime;
    private System.DateTime lastRewardTime;

    void Awake()
    {
        if (instance == null)
            instance = this;

        // getUrl receives the read requests (web link, reward data) and setUrl the write requests
        // (purchase, notification setting).
        getUrl = URLData.GetURL(4);
        setUrl = URLData.GetURL(3);
    }


    void Start()
    {
        // When the system language is Turkish, the four coin pack labels show fixed lira prices;
        // for any other language they keep the text set in the scene.
        if (Application.systemLanguage == SystemLanguage.Turkish)
        {
            coinText1.text = "2.39 ₺";
            coinText2.text = "9.39 ₺";
            coinText3.text = "34.99 ₺";
            coinText4.text = "169.99 ₺";
        }

        //UI ların ekran a göre ayarlanması
        float screenHeightRate = (float)Screen.height / Screen.width;


        // Height divided by width: a 768x1024 portrait screen gives 1.33 and shrinks these
        // buttons, while 1080x1920 gives 1.78 and leaves them unchanged.
        if(screenHeightRate < 1.56f)
        {
            leagueButton.transform.localScale = Vector3.one * 0.85f;
            carkRewardButton.transform.localScale = Vector3.one * 0.9f;
            upgradeButton.transform.localScale = Vector3.one * 0.9f;
        }

        //Video tekrar gösterme
        int _reminderCounter = PlayerPrefs.GetInt("ReminderCount");

        // The stored count rises on each menu start, so the video reminder appears on every third
        // start, after which the count goes back to 0.
        _reminderCounter++;

        if(_reminderCounter >= 3)
        {
            reminderVideoAds.SetActive(true);
            // The reminder is removed four seconds after it appears.
            Destroy(reminderVideoAds,4f);
            PlayerPrefs.SetInt("ReminderCount", 0);
        }
        else
            PlayerPrefs.SetInt("ReminderCount", _reminderCounter);


        //Oyununa max fps oranını belirlendiği yer
        Application.targetFrameRate = 300;


        //Efekt sesinin alındigi
        audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();

        // AudioController slots 0 to 3 must hold the click, whoosh, positive and negative sound
        // prefabs, in that order, because playSound maps names to these fields.
        clickSound = audioCont.GetAudio(0);
        whooshSound = audioCont.GetAudio(1);
        positiveSound = audioCont.GetAudio(2);
        negativeSound = audioCont.GetAudio(3);


        camAudio = GetComponent<AudioSource>();
        


        //Fiyatların renk degerlerini tuttugu değişkenlerin atanması

        redColor = new Color(0.75f, 0.22f, 0.17f, 1.0f);
        // White marks an affordable price and the red color marks one the player cannot afford
        // (see setPriceColors).
        greenColor = Color.white;


        // Online girişten lobiye giriş ıslemlerini ayarlayan fonksiyonların cagrıldıgı yer ve degerlerin atandıgı alan

        LData = GameObject.FindGameObjectWithTag("OController").GetComponent<LobbyData>();
        // Lobby values are reset before the settings are read, so coming back from an online
        // session starts clean.
        LData.resetValues();

        // This must run here, because it also fetches gVal and sVal, which the username handlers
        // use.
        setStartSettings();
    }


    void Update()
    {
        // UserID is only filled by setStartData, so Escape does nothing until the profile is
        // loaded. After that it destroys both persistent objects and reloads scene 0.
        if (Input.GetKeyDown(KeyCode.Escape) && UserID != string.Empty)
        {
            GameObject allDataObj = GameObject.FindGameObjectWithTag("AllData");
            GameObject oController = GameObject.FindGameObjectWithTag("OController");

            Destroy(oController);
            Destroy(allDataObj);
            Application.LoadLevel(0);
        }

        // At full volume 1.0 the music reaches 0 after 2.5 seconds. Since startGame waits only 1.4
        // seconds, the volume has dropped by about 0.56 when scene 1 loads.
        if (isSceneChange && camAudio.volume > 0)
        {
            camAudio.volume -= Time.deltaTime / 2.5f;
        }
    }


    public void openFacebookPage()
    {
        Application.OpenURL("https://www.facebook.com/SampleStudioPage/");
    }


    public void turnuvaButton()
    {
        playSound("click");
        playSound("whoosh");
        turnuvaPanel.GetComponent<Animator>().SetTrigger("openPanel");
    }


    public void playButton()
    {
        playSound("click");
        playSound("whoosh");
        singlePlayerPanel.GetComponent<Animator>().SetTrigger("openPanel");
        botPanel.GetComponent<Animator>().SetTrigger("isClose");
    }


    public void startButton(string val)
    {
        playSound("click");

        // A start that is already accepted still plays the click but does nothing else.
        if (isSceneChange)
            return;

        // The expected format is "chooser:entry:top:energy". For example, "1:250:500:2" needs 250
        // coins and 2 energy. A non-numeric or missing field makes int.Parse throw.
        string[] dataArray = val.Split(':');
        int singleChooser = int.Parse(dataArray[0]);
        int entryPrice = int.Parse(dataArray[1]);
        int topPrice = int.Parse(dataArray[2]);
        int neededEnergyPrice = int.Parse(dataArray[3]);


        if (moneyCounter >= entryPrice && currentEnergyCounter >= neededEnergyPrice)
        {
            // Money and energy are only deducted inside startGame after its delay, not here.
            isSceneChange = true;
            StartCoroutine(startGame(singleChooser, entryPrice, topPrice,neededEnergyPrice));
        }

        else
        {
            Debug.Log("para ya da enerji yetmiiii");

            // Money is checked first, so when both money and energy are short the gold shop opens,
            // not the energy panel.
            if (moneyCounter < entryPrice)
            {
                Debug.Log("para yetmii");
                goldShopPanel.SetActive(true);
                goldShopButton();
            }

            else if (currentEnergyCounter < neededEnergyPrice)
            {
                Debug.Log("enerji yetmii");
                OpenEnergyPanel();
            }
        }
    }


    public void onlineButton()
    {
        playSound("click");
        playSound("whoosh");
        multiPlayerPanel.GetComponent<Animator>().SetTrigger("openPanel");
        onlinePanel.GetComponent<OnlinePanelController>().SetUserData(DisplayName, UserID);
    }


    public void shopButton()
    {
        playSound("click");
        playSound("whoosh");
        shopPanel.GetComponent<Animator>().SetTrigger("openPanel");
    }

    public void OpenEnergyPanel()
    {
        playSound("click");
        playSound("whoosh");

        energyPanel.SetActive(true);
        energyPanel.GetComponent<Animator>().SetTrigger("openPanel");
    }


    public void optionsButton()
    {
        playSound("click");
        playSound("whoosh");
        optPanel.GetComponent<Animator>().SetTrigger("openPanel");
    }


    public void rateButton()
    {
        playSound("click");
        if (webLink != string.Empty)
            Application.OpenURL(webLink);
    }


    public void goldShopButton()
    {
        playSound("click");
        playSound("whoosh");
        goldShopPanel.GetComponent<Animator>().SetTrigger("openPanel");
    }


    public void changeCityButton(int val)
    {
        playSound("click");
        // A step past either end is clamped and returns without changing which city is shown; a
        // value of 0 just redraws the current city.
        cityCounter += val;

        if (cityCounter < 0)
        {
            cityCounter = 0;
            return;
        }
        else if (cityCounter > tournamentCities.Length - 1)
        {
            cityCounter = tournamentCities.Length - 1;
            return;
        }


        // Every city is hidden before the selected one is shown, so exactly one stays active.
        for (int i = 0; i < tournamentCities.Length; i++)
            tournamentCities[i].SetActive(false);

        tournamentCities[cityCounter].SetActive(true);
    }


    public void videoButton()
    {
        playSound("click");
    }



    //Stat butonları
    public void buyStatButton(int chooser)
    {
        playSound("click");

        // The price comes from the StatShop itself. A price above the current money plays the
        // negative sound and changes nothing.
        int statPrice = statObjects[chooser].GetComponent<StatShop>().getPrice();

        if (statPrice > moneyCounter)
        {
            playSound("negativeClick");
            return;
        }

        playSound("positiveClick");

        // The stat entry is replaced with the StatShop's new status string before setMoneyAmount,
        // so the save triggered by setMoneyAmount already includes the upgrade.
        statA[chooser] = statObjects[chooser].GetComponent<StatShop>().BoughtStatus();

        setMoneyAmount(-statPrice, 0);
        setPriceColors();

        // Stat levels changed, so the helper multiplier in AllData is recomputed.
        calculateHelperVal();
    }


    //Top butonları
    public void ballChangerButton(int _val)
    {
        // A value of 0 redraws the current ball without a sound; setStartData relies on this.
        if (_val != 0)
            playSound("click");

        ballImageVal += _val;

        // Stepping past either end clamps the index and returns without redrawing.
        if (ballImageVal < 0)
        {
            ballImageVal = 0;
            return;
        }

        else if (ballImageVal >= ballCount)
        {
            ballImageVal = ballCount - 1;
            return;
        }


        // A ball that is not bought shows the buy panel with its price. A bought ball shows the
        // apply button, which is disabled when that ball is already applied (state 2).
        int boughtVal = boughtBallA[ballImageVal];
        ballPrice = ballImages[ballImageVal].GetComponent<BallShop>().getPrice();

        if (boughtVal == 0)
        {
            ballApplyBut.gameObject.SetActive(false);
            ballBuyObj.SetActive(true);
            ballBuyObj.transform.GetChild(0).GetComponent<Text>().text = string.Empty + ballPrice;
            setPriceColors();
        }

        else
        {
            ballApplyBut.gameObject.SetActive(true);
            ballBuyObj.SetActive(false);

            if (boughtVal == 2)
                ballApplyBut.interactable = false;
            else
                ballApplyBut.interactable = true;
        }


        for (int i = 0; i < ballImages.Length; i++)
            ballImages[i].SetActive(false);

        ballImages[ballImageVal].SetActive(true);
    }


    public void ballApply()
    {
        playSound("click");

        // The previously applied ball is demoted to bought before the current one becomes 2, so
        // only one ball stays applied.
        for (int i = 0; i < boughtBallA.Length; i++)
        {
            if (boughtBallA[i] == 2)
                boughtBallA[i] = 1;
        }

        boughtBallA[ballImageVal] = 2;

        appliedBallVal = ballImageVal;
        // AllData gets the applied ball at once, and updateData(0) saves the new ball string.
        dataObj.setAppliedBall(appliedBallVal);

        ballApplyBut.GetComponent<Button>().interactable = false;
        updateData(0);
    }


    public void buyBallButton()
    {
        // This uses ballPrice as cached by the last ballChangerButton call for the ball shown.
        if (moneyCounter < ballPrice)
        {
            playSound("negativeClick");
            return;
        }

        playSound("positiveClick");

        // The ball is marked bought before setMoneyAmount, whose save then writes the new ball
        // string. The ball is not applied until ballApply runs.
        boughtBallA[ballImageVal] = 1;
        setMoneyAmount(-ballPrice, 0);
        ballApplyBut.gameObject.SetActive(true);
        ballApplyBut.interactable = true;
        ballBuyObj.SetActive(false);
        setPriceColors();
    }


    public void SetSFX(Slider slider)
    {
        PlayerPrefs.SetFloat("SFXValue", slider.value);

        // The music source plays at half the slider value. The stored value is reused by playSound
        // as the effect volume, and a value of 0 mutes effects.
        GetComponent<AudioSource>().volume = slider.value / 2f;


    }

    public void setGFX(Slider slider)
    {
        PlayerPrefs.SetInt("GFXValue", (int)slider.value);
    }


    //Telefon bildiri ıslemı
    public void SetNotificationStatus(bool val)
    {
        // The toggle is sent to the server as 1 or 0.
        StartCoroutine(SetNotificationVal(11, val ? 1 : 0));
    }

    public void setOrderSettings(string transactionID, string orderReceipt)
    {
        StartCoroutine(setPurchaseData(10, UserID, transactionID, orderReceipt));
    }


    /// <summary>
    /// amount may be negative for spending. moneyMode is only forwarded to AllData, and every call
    /// in this class passes 0.
    /// </summary>
    public void setMoneyAmount(int amount, int moneyMode)
    {
        moneyCounter += amount;
        moneyText.text = string.Empty + moneyCounter;

        updateData(moneyMode);
    }


    //USERNAME VE PASSWORD IŞLEMLERİ
    public void changeUsernameFunc()
    {
        playSound("click");
        playSound("whoosh");

        changeUsernamePanel.SetActive(true);
    }


    public void changePasswordFunc()
    {
        playSound("click");
        playSound("whoosh");

        changePasswordPanel.SetActive(true);
    }


    public void newUsernameHandler(string _username)
    {
        // Each edit clears the availability flag and disables the button until the server answers
        // for the new text. The name is lowercased both in the stored value and in the field.
        isUsernameCheck = false;
        newUsername = _username.ToLower();
        newUsernameField.text = _username.ToLower();

        changeUsernameButton.interactable = false;

        // Names of three characters or fewer are not queried, so the button stays disabled: "abc"
        // is skipped, "abcd" is sent.
        if (newUsername.Length <= 3)
            return;

        // The answer comes back through setUsernameStatus.
        gVal.getVal(2, newUsername);


    }


    /// <summary>
    /// Stores the password typed in the username panel for changeForUsername; unlike
    /// passwordHandler, it does not touch the password button.
    /// </summary>
    public void passwordForUsernameHandler(string _password)
    {
        password = _password;
    }
    

    public void passwordHandler(string _password)
    {
        password = _password;
        setPasswordChangerButtonStatus();
    }


    public void newPasswordHandler(string _password)
    {
        newPassword = _password;
        setPasswordChangerButtonStatus();
    }


    public void confirmNewPasswordHandler(string _password)
    {
        confirmNewPassword = _password;
        setPasswordChangerButtonStatus();
    }



    //HTTP REQUEST DATALAR

    public void setUsernameStatus(string status)
    {
        // "true" means the name is taken and "false" means it is free. Any other status leaves
        // both texts as they were and keeps the button disabled, because the handler already reset
        // the flag.
        if (status == "true")
        {
            existText.SetActive(true);
            availableText.SetActive(false);
            isUsernameCheck = false;
        }

        if (status == "false")
        {
            existText.SetActive(false);
            availableText.SetActive(true);
            isUsernameCheck = true;
        }

        changeUsernameButton.interactable = isUsernameCheck;
    }


    public void changeForUsername()
    {
        playSound("click");
        // Sends the lowercased new name together with the password from the username panel.
        sVal.UpdateUsername(newUsername, UserID, password);
    }


    public void changeForPassword()
    {
        playSound("click");
        sVal.UpdatePassword(UserID, password, newPassword);
    }


    /// <summary>
    /// chooser 1 handles username results and any other value handles password results. Statuses
    /// other than "success" and "failed" change nothing.
    /// </summary>
    public void setChangedStatus(string status, int chooser)
    {
        if (chooser == 1)
        {
            if (status == "success")
            {
                statusObjects[0].SetActive(true);
                statusObjects[1].SetActive(false);

                // The shown name and AllData only change on success, taking the value that was
                // last checked.
                DisplayName = newUsername;
                usernameText.text = DisplayName;

                dataObj.setDisplayName(DisplayName);
            }

            else if (status == "failed")
            {
                statusObjects[0].SetActive(false);
                statusObjects[1].SetActive(true);
            }
        }

        else
        {
            if (status == "success")
            {
                statusObjects[2].SetActive(true);
                statusObjects[3].SetActive(false);
            }

            else if (status == "failed")
            {
                statusObjects[2].SetActive(false);
                statusObjects[3].SetActive(true);
            }
        }
    }


    //DİGER IŞLEMLER

    public void OpenDailyReward()
    {
        // The wheel button is disabled on open, and GetRewardData or StartRewardTimer re-enables
        // it. The panel itself is toggled.
        carkRewardButton.interactable = false;
        DailyRewardSystem.SetActive(!DailyRewardSystem.activeSelf);
    }


    public int getMoneyAmount()
    {
        return moneyCounter;
    }


    public string[] getStatData()
    {
        return statA;
    }


    /// <summary>
    /// Every string here comes from the server; a missing field or a malformed number makes Parse
    /// throw before the UI is shown.
    /// </summary>
    public void setStartData(GameObject _allDataObject,string UserIDData, string moneyData, string expData, string ballData, string statData, string energyData, string lastEnegyDate, string energyPriceVal, string currentDate)
    {
        allDataObj = _allDataObject;
        dataObj = allDataObj.GetComponent<AllData>();

        UserID = UserIDData;
        DisplayName = dataObj.getDisplayName();
        usernameText.text = DisplayName;


        // Experience is "level:percent", balls are colon-separated states, and stats are
        // semicolon-separated entries, each with its own colon-separated parts.
        expA = expData.Split(':');
        ballA = ballData.Split(':');
        statA = statData.Split(';');

        string[] energyA = energyData.Split(':');

        // Energy is "current:max", and energyPriceVal is the price of a single point.
        currentEnergyCounter = int.Parse(energyA[0]);
        maxEnergyCounter = int.Parse(energyA[1]);
        energyPrice = int.Parse(energyPriceVal);


        // Only the first ballCount entries are read, so the empty entry after the trailing colon
        // that updateData writes is ignored.
        for (int i = 0; i < ballCount; i++)
        {
            boughtBallA[i] = int.Parse(ballA[i]);

            // If the saved string holds several 2s, the last one becomes the applied ball.
            if(boughtBallA[i] == 2)
            {
                appliedBallVal = i;
                dataObj.setAppliedBall(appliedBallVal);
            }
        }

        // Redraws the ball shop at the current index without a sound.
        ballChangerButton(0);
        moneyCounter = int.Parse(moneyData);

        levelCounter = int.Parse(expA[0]);
        expPercent = float.Parse(expA[1]);

        setMainUI();
        setShopPanelSettings(statA);

        loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
        topPanel.GetComponent<Animator>().SetTrigger("isOpen");


        rewardAds.startCounter();


        StartCoroutine(getWebLink(10));
        StartCoroutine(GetRewardData(1, UserID));

        // The energy countdown starts from the last energy date and the server's current date, so
        // points earned while away are added first.
        energyTimerCor = StartCoroutine(SetEnergyTimer(lastEnegyDate,currentDate));
    }


    public void SetEnergyAmount(int amount, int _updateChooser, int _leftSeconds)
    {
        // amount may be negative for spending; only the upper bound is clamped here.
        currentEnergyCounter += amount;

        // At or above the maximum, the timers are hidden, the energy panel buttons are disabled,
        // the reward ads energy counter is stopped and any running countdown is ended.
        if (currentEnergyCounter >= maxEnergyCounter)
        {
            currentEnergyCounter = maxEnergyCounter;

            energyTimerText.gameObject.SetActive(false);
            energyPanelTimerText.gameObject.SetActive(false);

            for (int i = 0; i < 3; i++)
            {
                energyPanelButtons[i].interactable = false;
                energyCounterText.SetActive(false);
                rewardAds.StopEnergyCounter();
            }

            if (energyTimerCor != null)
            {
                StopCoroutine(energyTimerCor);
                energyTimerCor = null;
            }
        }

        energyText.text = currentEnergyCounter + "/" + maxEnergyCounter ;
        energyPanelEnergyText.text = energyText.text;
        // The chooser and leftover seconds are only forwarded to AllData: 1 comes from purchases
        // and gains, 2 from a finished countdown or spending at full energy, and 3 from offline
        // catch-up.
        dataObj.SetEnergyData(currentEnergyCounter, maxEnergyCounter, _updateChooser,_leftSeconds);

        // Passing the current time as both dates makes zero seconds elapse, so the new countdown
        // waits the full 900 seconds for the next point.
        if (currentEnergyCounter < maxEnergyCounter && energyTimerCor == null)
        {
            systemCurrentTime = System.DateTime.Parse(System.DateTime.Now.ToString());
            energyTimerCor = StartCoroutine(SetEnergyTimer(System.DateTime.Now.ToString(), System.DateTime.Now.ToString()));
        }
        
        SetEnergyPanel();
    }


    public void IncreaseEnergy(int amount)
    {
        SetEnergyAmount(amount, 1,0);
    }


    public void DecreaseEnergy(int amount)
    {
        // Nothing happens without enough energy. It passes 2 when energy was full before spending
        // and 1 otherwise.
        if (CheckEnergyStatus(amount))
        {
            if (currentEnergyCounter < maxEnergyCounter)
                SetEnergyAmount(amount * -1, 1,0);

            else
                SetEnergyAmount(amount * -1, 2,0);
        }
    }


    public bool CheckEnergyStatus(int _energyPrice)
    {
        return currentEnergyCounter >= _energyPrice;
    }


    private void setPasswordChangerButtonStatus()
    {
        // Both passwords need at least five characters and the new one must match its
        // confirmation; for example, "abcd" keeps the button disabled.
        if(password.Length > 4 && newPassword.Length > 4 && newPassword == confirmNewPassword)
        {
            changePasswordButton.interactable = true;
        }
        
        else
        {
            changePasswordButton.interactable = false;
        }
    }


    private void setStartSettings()
    {
        // On first run the defaults are graphics 2 and effect volume 0.7, and a flag is stored so
        // these are written only once.
        if (PlayerPrefs.GetInt("startSettings") == 0)
        {
            PlayerPrefs.SetInt("startSettings", 1);

            PlayerPrefs.SetInt("GFXValue", 2);

            PlayerPrefs.SetFloat("SFXValue", 0.7f);

            PlayerPrefs.Save();
        }

        gfxSlider.value = PlayerPrefs.GetInt("GFXValue");
        sfxSlider.value = PlayerPrefs.GetFloat("SFXValue");


        // The request components live on this same GameObject.
        gVal = GetComponent<GetValues>();
        sVal = GetComponent<SetValues>();
    }


    private void setMainUI()
    {
        moneyText.text = string.Empty + moneyCounter;
        levelText.text = string.Empty + levelCounter;
        energyText.text = currentEnergyCounter + "/" + maxEnergyCounter;


        // The percentage is turned into the bar's X scale: 45 gives 0.45.
        expBar.transform.localScale = new Vector3(expPercent / 100, 1, 1);

        SetEnergyPanel();
    }


    private void setShopPanelSettings(string[] statA)
    {
        for(int i=0; i<3; i++)
        {
            // Each of the first three stat entries splits on ':' into an int and a float for
            // setBar and an int for setMoney. statA therefore needs at least three entries.
            string[] statData = statA[i].Split(':');

            statObjects[i].GetComponent<StatShop>().setBar(int.Parse(statData[0]), float.Parse(statData[1]));
            statObjects[i].GetComponent<StatShop>().setMoney(moneyCounter, int.Parse(statData[2]));
        }

        calculateHelperVal();
    }


    private void setPriceColors()
    {
        // The price is read again from the BallShop for the ball shown, and a price equal to the
        // money counts as affordable.
        int ballPriceVal = ballImages[ballImageVal].GetComponent<BallShop>().getPrice();

        if (ballPriceVal <= moneyCounter)
            ballBuyObj.transform.GetChild(0).GetComponent<Text>().color = greenColor;

        else
            ballBuyObj.transform.GetChild(0).GetComponent<Text>().color = redColor;


        // Each StatShop gets the new money amount along with its stored third field so it can
        // redraw its own price.
        for (int i = 0; i < 3; i++)
        {
            string[] statData = statA[i].Split(':');
            statObjects[i].GetComponent<StatShop>().setMoney(moneyCounter, int.Parse(statData[2]));
        }
    }



    public void setWeeklyRankTimer(string timeVal)
    {
        // Any earlier weekly countdown is stopped first, so only one updates the text.
        if (weeklyTimerCor != null)
        {
            StopCoroutine(weeklyTimerCor);
            weeklyTimerCor = null;
        }

        weeklyTimerCor = StartCoroutine(setWeeklyTimer(timeVal));


    }


    private void SetEnergyPanel()
    {
        // With 5 of 10 energy the ratio is 0.5, which gives posY -130 + 256 * 0.5 = -2 and a fill
        // of 0.13 + 0.77 * 0.5 = 0.515.
        float _energyRate = (float)currentEnergyCounter / (float)maxEnergyCounter;

        float _posY = energyLiquidTopMinY + (energyLiquidTopMaxY - energyLiquidTopMinY) * _energyRate;

        energyBarLiquidBG.fillAmount = energyLiquidBarMinRate + (energyLiquidBarMaxRate - energyLiquidBarMinRate) * _energyRate;

        energyBarLiquidTop.transform.localPosition = Vector3.up * _posY;

        energyPanelEnergyText.text = energyText.text;
        energyPanelPriceText.text = energyPrice.ToString();

        CalculateFillEnergy();

    }


    private int CalculateFillEnergy()
    {

        // Missing points times the unit price, less 15% (integer math) from 1000 up. For example,
        // 10 missing at 120 gives 1200 - 180 = 1020, while 5 missing gives 600 with no discount.
        int chargeEnergyCount = maxEnergyCounter - currentEnergyCounter;
        int amount = chargeEnergyCount * energyPrice;

        if(amount >= 1000)
            amount -= (amount * 15) / 100;


        energyPanelFillEnergyText.text = string.Empty + amount;

        return amount;
    }

    public void BuyEnergy(int _chooser)
    {
        // Chooser 0 refills to the maximum at the discounted total; any other value buys one point
        // at the unit price.
        int _amount = _chooser == 0 ? CalculateFillEnergy() : energyPrice;
        int _energyAmount = _chooser == 0 ? maxEnergyCounter - currentEnergyCounter : 1;

        if (_amount > moneyCounter)
        {
            playSound("negativeClick");
            return;
        }

        SetEnergyBoughtStatus(_energyAmount, _amount);
    }


    public void SetEnergyBoughtStatus(int _amount, int _price)
    {
        // Money is deducted and saved before the energy is added. SetEnergyAmount clamps any
        // excess to the maximum.
        setMoneyAmount(-_price, 0);
        SetEnergyAmount(_amount, 1,0);
    }


    public int GetEnergyAmount()
    {
        return currentEnergyCounter;
    }


    private void updateData(int moneyMode)
    {
        // Both strings end with a separator. For example, balls {1,2,0,0,0,0} give "1:2:0:0:0:0:"
        // and the stats give "s0;s1;s2;"; setStartData's parsing tolerates this.
        string ballChangerData = string.Empty;

        for (int i = 0; i < boughtBallA.Length; i++)
            ballChangerData += string.Empty + boughtBallA[i] + ":";

        
        string statChangerData = string.Empty;

        for (int i = 0; i < 3; i++)
            statChangerData += statA[i] + ";";


        dataObj.setMainMenuData(moneyCounter, ballChangerData, statChangerData, moneyMode);
    }


    private void calculateHelperVal()
    {
        int _helperVal = 0;

        for(int i=0; i<3; i++)
            _helperVal += statObjects[i].GetComponent<StatShop>().getLevel();

        // Float math over the three stat levels: a total of 60 gives 1 + 60 / 300 * 5 = 2.0, and a
        // total of 0 gives 1.0.
        float finalHelp = 1 + (float)_helperVal / 300 * 5;

        dataObj.setHelperVal(finalHelp);
    }



    //Ses ayarları
    private void playSound(string val)
    {
        // The stored effect volume both mutes sounds at 0 and sets the volume of each copy.
        if (PlayerPrefs.GetFloat("SFXValue") == 0f)
            return;


        GameObject soundObj = null;

        switch (val)
        {
            case "click":
                soundObj = clickSound;
                break;

            case "whoosh":
                soundObj = whooshSound;
                break;

            case "positiveClick":
                soundObj = positiveSound;
                break;

            case "negativeClick":
                soundObj = negativeSound;
                break;
        }

        // A fresh copy of the prefab plays each sound and is destroyed after two seconds, so
        // overlapping clicks do not cut each other off.
        GameObject obj = Instantiate(soundObj);

        obj.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");

        Destroy(obj, 2f);
    }


    //Oyun açılmadan önce
    private IEnumerator startGame(int chooser,int entryPrice,int topPrice, int neededEnergyPrice)
    {
        // The delay lets the fade in Update and the panel animations run before any money or
        // energy is taken.
        yield return new WaitForSeconds(1.4f);

        setMoneyAmount(-entryPrice, 0);

        // DecreaseEnergy checks the amount again and takes energy only if enough remains.
        DecreaseEnergy(neededEnergyPrice);

        // The chosen mode and the third field from startButton are handed to AllData before scene
        // 1 loads.
        dataObj.setSingleData(chooser, topPrice);

        Application.LoadLevel(1);
    }


    private IEnumerator getWebLink(int chooser)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", chooser);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(getUrl, Form);



        yield return setData;

        // The trimmed response becomes the link that rateButton opens.
        webLink = setData.text.Trim();
    }


    private IEnumerator setPurchaseData(int chooser, string UserID, string transactionID, string orderReceipt)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("TransactionID", transactionID);
        Form.AddField("ReceiptID", orderReceipt);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setUrl, Form);



        // The response is not read; the request is only sent.
        yield return setData;
    }

    private IEnumerator GetRewardData(int chooser, string UserID)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("Token", TokenGenerator.token);

        WWW getData = new WWW(getUrl, Form);


        yield return getData;
  
        // The response is "last/current/wheel" split on '/'. The third part goes to the daily
        // reward system before any time check.
        if (getData.text.Trim() != null && getData.text.Trim() != string.Empty)
        {
            string[] arr = getData.text.Trim().Split('/');

            DRSystem.SetCarkData(arr[2]);

            // "00" in the first part means there is no earlier reward, so the wheel is available
            // at once.
            if (arr[0] != "00")
            {
                lastRewardTime = System.DateTime.Parse(arr[0]);
                systemCurrentTime = System.DateTime.Parse(arr[1]);

                // The cooldown is eight hours. For example, a last reward at 10:00 and a current
                // time of 15:30 is 5.5 hours, so a countdown to 18:00 starts.
                if (systemCurrentTime.Subtract(lastRewardTime).TotalHours >= 8)
                {
                    carkRewardButton.interactable = true;
                    carkRewardText.text = "00:00:00";
                }
                else
                {
                    timerCor = StartCoroutine(StartRewardTimer(systemCurrentTime, lastRewardTime));
                }
            }
            else
            {
                carkRewardButton.interactable = true;
                carkRewardText.text = "00:00:00";
            }


        }
    }


    private IEnumerator StartRewardTimer(System.DateTime timer, System.DateTime _lastRewardTime)
    {
        // The countdown never reads the device clock: it advances its own copy of the server time
        // by one second per loop.
        System.DateTime finishTime = _lastRewardTime.AddHours(8);

        bool isTimer = true;

        while (isTimer)
        {
            timer = timer.AddSeconds(1);

            System.TimeSpan span = finishTime.Subtract(timer);

            // The wheel unlocks once two seconds or less remain.
            if (span.TotalSeconds <= 2)
            {
                carkRewardButton.interactable = true;
                carkRewardText.text = "00:00:00";

                isTimer = false;
                StopCoroutine(timerCor);
            }


            carkRewardText.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
            yield return new WaitForSeconds(1f);
        }
    }


    private IEnumerator SetNotificationVal(int chooser, int val)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("NotificationVal", val);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setUrl, Form);


        yield return setData;

        
    }


    private IEnumerator setWeeklyTimer(string timeValue)
    {
        // Waiting one frame lets setWeeklyRankTimer store the coroutine handle before it is used
        // below.
        yield return null;

        // The expected format is "reset;current", both parsed as dates.
        string[] timeValues = timeValue.Split(';');
        int dayVal;

        //Eger ilk günse weekly ranklist odülünü göster
        if (PlayerPrefs.GetString("WeeklyResetTime") != timeValues[0])
        {
            // The comparison is on the raw reset string, so the awards panel shows once for each
            // new reset value sent by the server.
            WeeklyAwardsPanel.SetActive(true);
            PlayerPrefs.SetString("WeeklyResetTime", timeValues[0]);
        }


        System.DateTime _currentTime = System.DateTime.Parse(timeValues[1]);
        System.DateTime _resetTime = System.DateTime.Parse(timeValues[0]);


        System.TimeSpan daySpan = _resetTime.Subtract(_currentTime);


        // Whole days are truncated: 2 days and 5 hours shows 2.
        if (daySpan.TotalHours >= 24)
        {
            dayVal = (int)daySpan.TotalDays;
            WeeklyRankResetTimeText.text = dayVal.ToString() + Localization.GetEquivalent(" days to reset");
        }
        else
        {

            bool isTimer = true;
            // Under 24 hours, the text counts down each second from the server's current time and
            // shows 00:00:00 once the reset has passed.
            while (isTimer)
            {
                yield return new WaitForSeconds(1f);
                _currentTime = _currentTime.AddSeconds(1);

                System.TimeSpan span = _resetTime.Subtract(_currentTime);

                if (span.TotalSeconds <= 0)
                {
                    WeeklyRankResetTimeText.text = "00:00:00" + Localization.GetEquivalent(" left to reset");
                }

                else
                    WeeklyRankResetTimeText.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00") + Localization.GetEquivalent(" left to reset");

                // The loop ends once fewer than two seconds remain.
                if (span.TotalSeconds < 2)
                {
                    isTimer = false;
                    StopCoroutine(weeklyTimerCor);
                }
            }
        }

    }


    private IEnumerator SetEnergyTimer(string _lastEnergyDate,string CurrentTime)
    {
        // Waiting one frame lets the caller store energyTimerCor before this body reads it.
        yield return null;

        energyTimerText.gameObject.SetActive(true);
        energyPanelTimerText.gameObject.SetActive(true);

        // The first two energy panel buttons are enabled while the countdown runs.
        for (int i = 0; i < 2; i++)
        {
            energyPanelButtons[i].interactable = true;
        }

     
        // A last date of "0", or energy that is already full, goes to the branch that hides the
        // timers and disables buying.
        if (_lastEnergyDate != "0" && currentEnergyCounter < maxEnergyCounter)
        {

            System.DateTime _lastEnergyTime = System.DateTime.Parse(_lastEnergyDate);
            System.DateTime _currentSystemTime = System.DateTime.Parse(CurrentTime);


            System.TimeSpan controlDiff = _currentSystemTime.Subtract(_lastEnergyTime);
            double secondDifference = controlDiff.TotalSeconds;
            // Offline time is capped at 90000 seconds, which is 100 points at 900 seconds each.
            secondDifference = secondDifference > 90000 ? 90000 : secondDifference;
            // For example, 2000 elapsed seconds give 2 points with 200 seconds left over, so the
            // next point comes 700 seconds later.
            int _gatheredEnergyAmount = (int)(secondDifference / 900);

            int _leftSeconds = (int)(secondDifference % 900);

            if(_gatheredEnergyAmount > 0)
            {
                SetEnergyAmount(_gatheredEnergyAmount, 3, _leftSeconds);
            }


            if (currentEnergyCounter < maxEnergyCounter)
            {
                // The next point is due at the remainder of the current 900-second period.
                System.DateTime _newEnergyTime = _currentSystemTime.AddSeconds(900 - _leftSeconds);

                bool isTimerCont = true;
                while (isTimerCont)
                {
                    yield return new WaitForSeconds(1);
                    _currentSystemTime = _currentSystemTime.AddSeconds(1);

                    System.TimeSpan difSpan = _newEnergyTime.Subtract(_currentSystemTime);
                    int secDiff = (int)difSpan.TotalSeconds;

                    float _diffRate = (900 - secDiff) / 900f;

                    energyTimerText.text = difSpan.Minutes.ToString("00") + ":" + difSpan.Seconds.ToString("00");
                    energyPanelTimerText.text = energyTimerText.text;

                    // The handle is cleared before SetEnergyAmount, so that call can start a new
                    // 900-second countdown while energy is still below the maximum.
                    if (difSpan.TotalSeconds <= 1)
                    {
                        isTimerCont = false;
                        StopCoroutine(energyTimerCor);
                        energyTimerCor = null;
                        SetEnergyAmount(1, 2,0);
                    }

                }
            }
        }
        else
        {
            // The timers are hidden, any countdown is stopped, and the energy panel buttons and
            // the reward ads energy counter are turned off.
            energyTimerText.gameObject.SetActive(false);
            energyPanelTimerText.gameObject.SetActive(false);

            if (energyTimerCor != null)
            {
                StopCoroutine(energyTimerCor);
                energyTimerCor = null;
            }

            for (int i = 0; i < 3; i++)
            {
                energyPanelButtons[i].interactable = false;
                energyCounterText.SetActive(false);
                rewardAds.StopEnergyCounter();
            }
        }
    }
}
