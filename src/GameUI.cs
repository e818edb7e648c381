/*
 * Drives the end-of-match screens and the HUD bars for single-player and online basketball games.
 * Start caches sound prefabs, picks the result panels for the system language, and sizes the
 * basket helper bar. At match end, setEndGame (online) or setSingleEnd (offline) reads saved
 * progress through calculateEndData, adds money and experience, and folds any overflow past 100
 * percent into level-ups. Except in a few cases, it then saves the result through AllData and arms
 * the experience-bar animation. Update animates that bar through each level-up using the shared
 * fields percentVal, scalerVal, level and expPercentExstra, so calculateEndData must run before a
 * lerp flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    [Header("Online Text")]
    public Text homeUsernameText;
    public Text guestUsernameText;
    public Text homeScoreText;
    public Text guestScoreText;
    public Text totalMoneyText;
    public Text onlineGameLevelText;
    public Text homeUsernameForTopPanel;
    public Text guestUsernameForTopPanel;
    public Text[] PUPScores;
    public GameObject onlineGameExpBar;
    [Header("SinglePlayer Text")]
    public Text goalText;
    public Text scoreText;
    public Text bonusText;
    public Text moneyText;
    public Text levelText;
    public GameObject expBar;
    public GameObject[] animObjects;
    [Header("Others")]
    public GameObject drawTurkish;
    public GameObject drawEnglish;
    public GameObject winTurkish;
    public GameObject winEnglish;
    public GameObject drawPanel;
    public GameObject notDrawPanel;
    public GameObject endPanel;
    public GameObject offlineEndPanel;
    public GameObject chatPanel;
    public GameObject messagePanel;
    public GameObject iconPanel;
    public GameObject moneyTextBG;
    GameObject clickSound;
    GameObject whooshSound;
    GameObject winnerSound;
    GameObject loserSound;
    GameObject calculationSound;
    GameObject calculateSpawner;
    public Sprite selectSprite;
    public Sprite unSelectSprite;
    public Image homeAvatar;
    public Image guestAvatar;
    public Image basketBar;
    public Image basketHelperBar;
    public Button messageButton;
    public Button iconButton;
    public Color selectColor;
    public Color deSelectColor;
    public RewardAds rewardController;
    AllData dataObj;
    /// <summary>
    /// Percent left over after the last level-up; Update switches the bar to it on the final level
    /// and then subtracts 100, so it goes negative once used.
    /// </summary>
    float expPercentExstra = -1;
    bool isExpBarLerping;
    bool isOnlineGameLerping;
    bool isHomeWin;
    bool isDraw;
    /// <summary>
    /// scalerVal is the bar's current x scale (0 to 1), while percentVal is its target in percent
    /// (0 to 100).
    /// </summary>
    float scalerVal;
    float percentVal;
    float expAmount;
    float expPercent;
    float basketHelperVal;
    float minBasketVal;
    float maxBasketVal;
    int moneyAmount;
    /// <summary>
    /// Level currently shown while the bar animates; Update keeps filling and resetting the bar
    /// until this reaches level.
    /// </summary>
    int levelCountForLerping = 1;
    int priceData;
    int entryPriceData;
    int totalMoney;
    int bonus;
    int level;
    int appliedBallVal;
    /// <summary>
    /// Saved progress as read here: index 0 money, 1 level, 2 experience percent, 3 price of the
    /// match.
    /// </summary>
    int[] gameData;
    Color chatBGColor;
    AudioController audioCont;
    void Start()
    {
        audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
        clickSound = audioCont.GetAudio(0);
        whooshSound = audioCont.GetAudio(1);
        winnerSound = audioCont.GetAudio(6);
        loserSound = audioCont.GetAudio(7);
        calculationSound = audioCont.GetAudio(9);
        // The Turkish or English draw and win panels are chosen once, and every later show or hide
        // goes through drawPanel and notDrawPanel.
        if (Application.systemLanguage == SystemLanguage.Turkish)
        {
            drawPanel = drawTurkish;
            notDrawPanel = winTurkish;
        }
        else
        {
            drawPanel = drawEnglish;
            notDrawPanel = winEnglish;
        }
        // Only scenes 1 and 2 fetch AllData, so dataObj stays unset in any other scene, and the
        // scene-3 paths below avoid it.
        if(Application.loadedLevel == 2)
        {
            chatBGColor = iconButton.GetComponent<Image>().color;
            dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
        }
        if(Application.loadedLevel == 1)
        {
            dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();   
            appliedBallVal = dataObj.getBallVal();
            basketHelperVal = dataObj.getBallHelper();
        }
        else
        {
            // Outside scene 1 the helper is fixed at 6, giving a window of 25.2 to 39.5 and a
            // helper-bar height of (6 - 1) / 6, about 0.83.
            basketHelperVal = 6;
        }
        minBasketVal = 31.2f - basketHelperVal;
        maxBasketVal = 33.5f + basketHelperVal;
        basketHelperBar.transform.localScale = new Vector3(1, (basketHelperVal - 1)/ 6, 1);
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            homeButton();
        }
        if (isExpBarLerping)
        {
            // Moves at most 0.4 of the full bar per second, so a full bar takes about 2.5 seconds.
            scalerVal = Mathf.MoveTowards(scalerVal, percentVal / 100f, Time.deltaTime * 0.4f);
            expBar.transform.localScale = new Vector3(scalerVal, 1, 1);
            // The bar counts as arrived within 0.01 of its target, or once it passes the target.
            if ((percentVal / 100) - scalerVal <= 0.01f)
            {
                // Example: level 3 ending at 230 percent becomes level 5 with 30 left over. Two
                // full bars raise the shown level to 4 and then 5. On reaching 5 the target
                // becomes 30, and the next arrival stops the animation.
                if (levelCountForLerping < level)
                {
                    scalerVal = 0;
                    setLevelUp();
                    if (levelCountForLerping == level)
                    {
                        percentVal = Mathf.Clamp(expPercentExstra, 0f, 100f);
                        expPercentExstra -= 100f;
                    }
                }
                else
                {
                    isExpBarLerping = false;
                    if (calculateSpawner != null)
                    {
                        // The looping calculation sound started with the animation is removed once
                        // the bar settles.
                        Destroy(calculateSpawner);
                    }
                }
            }
        }
        else if(isOnlineGameLerping)
        {
            scalerVal = Mathf.MoveTowards(scalerVal, percentVal / 100f, Time.deltaTime * 0.4f);
            onlineGameExpBar.transform.localScale = new Vector3(scalerVal, 1, 1);
            if ((percentVal / 100) - scalerVal <= 0.01f)
            {
                // The online bar keeps looping while leftover percent is positive; each pass
                // resets the bar, targets at most 100 of what remains, and raises the shown level
                // by one.
                if (expPercentExstra > 0)
                {
                    scalerVal = 0;
                    percentVal = Mathf.Clamp(expPercentExstra, 0f, 100f);
                    expPercentExstra -= 100f;
                    setOnlineLevelUp();
                }
                else
                {
                    isOnlineGameLerping = false;
                    if (calculateSpawner != null)
                    {
                        Destroy(calculateSpawner);
                    }
                }
            }
        }
    }
    void setLevelUp()
    {
        // Reads the level back from the label, so the label must hold a plain integer or int.Parse
        // throws.
        levelCountForLerping = int.Parse(levelText.text);
        levelCountForLerping++;
        levelText.GetComponent<Animator>().SetTrigger("isLevel");
        levelText.text = "" + levelCountForLerping;
    }
    void setOnlineLevelUp()
    {
        int tempVal = int.Parse(onlineGameLevelText.text);
        tempVal++;
        onlineGameLevelText.GetComponent<Animator>().SetTrigger("isLevel");
        onlineGameLevelText.text = "" + tempVal;
    }
    void calculateEndData(bool isGameOnline)
    {
        // Scene 3 uses fixed progress (money 0, level 1, 25 percent, price 150) instead of saved
        // data.
        if(Application.loadedLevel != 3)
        {
            gameData = dataObj.getGameData();
        }
        else
        {
            gameData = new int[]{ 0,1,25,150};
        }
        // Online games use the entry price stored by setEndGame, so entryPriceData must be set
        // before this call.
        priceData = isGameOnline ? entryPriceData : gameData[3];
        // For online games the label and bar fields are redirected to the online versions, so
        // Update and setLevelUp then animate those.
        levelText = isGameOnline ? onlineGameLevelText : levelText;
        expBar = isGameOnline ? onlineGameExpBar : expBar;
        moneyAmount = gameData[0];
        level = gameData[1];
        levelCountForLerping = level;
        expPercent = gameData[2];
        // Half the price, divided by the level, becomes experience: a price of 100 at level 5 adds
        // 50 / 5 = 10 percent. With the scene-3 data, 75 / 1 gives 25 + 75 = 100.
        expAmount = priceData / 2f;
        expPercent += (expAmount / level); 
        percentVal = expPercent;
        levelText.text = "" + level;
    }
    void playSound(string val)
    {
        // An SFX volume of 0 mutes all effects, so nothing is spawned.
        if (PlayerPrefs.GetFloat("SFXValue") == 0)
        {
            return;
        }
        GameObject soundItem = null;
        switch (val)
        {
            case "click":
                soundItem = clickSound;
                break;
            case "whoosh":
                soundItem = whooshSound;
                break;
            case "winner":
                soundItem = winnerSound;
                break;
            case "loser":
                soundItem = loserSound;
                break;
        }
        // Each sound is a fresh copy of a cached prefab set to the saved volume and destroyed
        // after 3.5 seconds. Only the four names above map to a prefab.
        GameObject spawnedSound = Instantiate(soundItem);
        spawnedSound.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        Destroy(spawnedSound, 3.5f);
    }
    void ControlAds()
    {
        // Called through Invoke by its string name, so renaming it silently stops the ads.
        GameObject.FindGameObjectWithTag("AdsController").GetComponent<AdsController>().showAds();
    }
    public void setBasketBar(float val)
    {
        basketBar.transform.localScale = new Vector3(1, val,1);
    }
    public void resetBasketBar()
    {
        basketBar.transform.localScale = new Vector3(1, 0, 1);
    }
    public void RestartGame()
    {
        Application.LoadLevel(1);
    }
    public void homeButton()
    {
        playSound("click");
        // The object tagged OController is destroyed before scene 0 loads.
        GameObject dataController = GameObject.FindGameObjectWithTag("OController");
        Destroy(dataController);
        Application.LoadLevel(0);
    }
    public void setEndGame(string homeUserID,string guestUserID, int homeScore, int guestScore,int entryPrice,string thisPlayerPUP,string otherPlayerPUP, int _gameKindID,string thisPlayerTitle,bool isTournament,bool isLeagueMatch)
    {
        GameObject ballInst = GameObject.FindGameObjectWithTag("Basketball");
        if(ballInst != null)
        {
            Destroy(ballInst);
        }
        Sprite[] avatars = dataObj.getAvatars();
        endPanel.SetActive(true);
        entryPriceData = entryPrice;
        // A draw is detected separately, so equal scores give isHomeWin false and isDraw true.
        isHomeWin = homeScore > guestScore ? true : false;
        isDraw = homeScore == guestScore ? true : false;

        // entryPriceData must be assigned before this call, because calculateEndData reads it as
        // the match price.
        calculateEndData(true);
        homeAvatar.sprite = avatars[0];
        guestAvatar.sprite = avatars[1];
        homeUsernameText.text = homeUsernameForTopPanel.text;
        guestUsernameText.text = guestUsernameForTopPanel.text;
        if (isDraw)
        {
            // A draw refunds half the entry price with integer division, so an entry of 51 gives
            // 25.
            moneyAmount += (entryPrice / 2);
            drawPanel.SetActive(true);
        }
        else
        {
            if (isHomeWin)
            {
                playSound("winner");
                // A win adds the base experience gain a second time, doubling it.
                expPercent += (expAmount / level);
                notDrawPanel.transform.GetChild(1).gameObject.SetActive(true);
                percentVal = expPercent;
                moneyAmount += entryPrice;
            }
            else
            {
                playSound("loser");
                notDrawPanel.transform.GetChild(0).gameObject.SetActive(true);
            }
            notDrawPanel.SetActive(true);
        }
        playSound("whoosh");
        homeScoreText.text = "" + homeScore;
        guestScoreText.text = "" + guestScore;
        totalMoneyText.text = "" + entryPrice;
        // Example: 250 percent at level 2 gives 2 level-ups, level 4, and 50 percent. The bar
        // first targets 100, and the 50 is kept as the leftover for Update.
        if(expPercent >= 100)
        {
            int levelUpValue = (int)expPercent / 100;
            level += levelUpValue;
            expPercent = expPercent % 100;
            percentVal = 100;
            expPercentExstra = expPercent;
            dataObj.SetMaxEnergy(1);
        }
        expPercent = Mathf.Round(expPercent);
        // Progress is saved as "level:percent", for example "4:50".
        string expBarValues = "" + level + ":" + expPercent;
        isExpBarLerping = true;
        if (PlayerPrefs.GetFloat("SFXValue") != 0)
        {
            calculateSpawner = Instantiate(calculationSound);
            calculateSpawner.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        }
        // A value containing '*' holds entries such as "2:3*1:1*0:2" shown as "2 / 3". Otherwise a
        // ';' list such as "3;2;1" is shown as "0 / 3". Each form needs at least three entries.
        string[] thisPlayerPUPTookenValues = thisPlayerPUP.Split('*');
        string[] otherPlayerPUPTookenValues = otherPlayerPUP.Split('*');
        for (int i = 0; i < 3; i++)
        {
            if(thisPlayerPUPTookenValues.Length > 1)
            {
                string[] tempStr = thisPlayerPUPTookenValues[i].Split(':');
                PUPScores[i].text = tempStr[0]+" / "+ tempStr[1];
            }
            else
            {
                string[] tempStr = thisPlayerPUP.Split(';');
                PUPScores[i].text = "0 / " + tempStr[i];
            }

            if (otherPlayerPUPTookenValues.Length > 1)
            {
                string[] tempStr = otherPlayerPUPTookenValues[i].Split(':');
                PUPScores[3 + i].text = tempStr[0] + " / " + tempStr[1];
            }
            else
            {
                string[] tempStr = otherPlayerPUP.Split(';');
                PUPScores[3 + i].text = "0 / " + tempStr[i];
            }
        }
        // For game kind 1 nothing is saved here. Tournament and league matches hide every result
        // panel, and the money background shows only outside leagues.
        if (_gameKindID == 1)
        {
            if (!isTournament && !isLeagueMatch)
            {
                // Outside tournaments and leagues, the player titled "Player2" gets no result
                // panel.
                if (thisPlayerTitle == "Player2")
                {
                    notDrawPanel.SetActive(false);
                    drawPanel.SetActive(false);
                    winEnglish.SetActive(false);
                    winTurkish.SetActive(false);
                }
            }
            else
            {
                notDrawPanel.SetActive(false);
                drawPanel.SetActive(false);
                winEnglish.SetActive(false);
                winTurkish.SetActive(false);
                moneyTextBG.SetActive(!isLeagueMatch);
            }
        }
        else
        {
            dataObj.setGameData(moneyAmount, expBarValues);
        }
        Invoke("ControlAds", 1.25f);
    }
    public void setSingleEnd(int score,int aim)
    {
        calculateEndData(false);
        if (score >= aim)
        {
            // Example: price 150, score 60, aim 50 gives bonus 10 and 150 + 150 * 10 / 50 = 180
            // coins, using integer maths.
            totalMoney += priceData;
            bonus = score - aim;
            totalMoney += totalMoney * bonus / 50;
            expPercent += (expAmount / level);
            percentVal = expPercent;
            playSound("winner");
        }
        else
        {
            playSound("loser");
        }
        // Ball 2 adds half the base experience gain even on a loss; ball 3 adds a quarter of the
        // coins, so 180 becomes 225.
        switch (appliedBallVal)
        {
            case 2:
                expPercent += (expAmount / level)/2;
                break;
            case 3:
                totalMoney += totalMoney / 4;
                break;
        }
        if (expPercent >= 100)
        {
            int levelUpValue = (int)expPercent / 100;
            level += levelUpValue;
            expPercent = expPercent % 100;
            percentVal = 100;
            expPercentExstra = expPercent;
            if (Application.loadedLevel != 3) dataObj.SetMaxEnergy(1);
        }
        moneyAmount += totalMoney;
        goalText.text = "" + aim;
        scoreText.text = "" + score;
        moneyText.text = "" + totalMoney;
        bonusText.text = "" + bonus;
        expPercent = Mathf.Round(expPercent);
        string expBarValues = "" + level + ":" + expPercent;
        if (Application.loadedLevel != 3)
        {
            dataObj.setGameData(moneyAmount, expBarValues);
        }
        offlineEndPanel.SetActive(true);
        playSound("whoosh");
        // Unlike online games, the experience bar starts only after animTrigger has revealed the
        // result rows.
        StartCoroutine(animTrigger());
        Invoke("ControlAds", 1f);
    }
    public void SetMoneyFromRewards()
    {
        // Adds the single-player payout to the saved money a second time, using the level and
        // percent left by setSingleEnd, so it must run after that method.
        string expBarValues = "" + level + ":" + expPercent;
        moneyAmount += totalMoney;
        dataObj.setGameData(moneyAmount, expBarValues);
    }
    IEnumerator animTrigger()
    {
        int counter = 0;
        // Opens the first three animObjects 0.7 seconds apart, about 2.1 seconds in all, before
        // starting the bar and its calculation sound.
        while(counter < 3)
        {
            animObjects[counter].GetComponent<Animator>().SetTrigger("isOpened");
            counter++;
            yield return new WaitForSeconds(0.7f);
        }
        isExpBarLerping = true;
        if (PlayerPrefs.GetFloat("SFXValue") != 0)
        {
            calculateSpawner = Instantiate(calculationSound);
            calculateSpawner.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        }
    }
    public void setTopUsernames(string user1,string user2)
    {
        // setEndGame later copies these names into the end panel.
        homeUsernameForTopPanel.text = user1;
        guestUsernameForTopPanel.text = user2;
    }
    public void openChatPanel()
    {
        chatPanel.SetActive(!chatPanel.activeSelf);
    }

    public void innerChatPanelFunc(int val)
    {
        // 0 shows the message list; any other value shows the icon list and highlights the icon
        // button.
        if (val == 0)
        {
            messagePanel.SetActive(true);
            iconPanel.SetActive(false);
            messageButton.GetComponent<Image>().color = selectColor;
            iconButton.GetComponent<Image>().color = deSelectColor;
        }
        else
        {
            messagePanel.SetActive(false);
            iconPanel.SetActive(true);
            messageButton.GetComponent<Image>().color = deSelectColor;
            iconButton.GetComponent<Image>().color = selectColor;
        }
    }
}
