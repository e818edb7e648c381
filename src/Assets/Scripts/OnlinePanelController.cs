/*
 * Runs the online-match panel of the main menu. Before a match it checks coins and energy, asks a
 * LobbyData component to create a lobby, and then reads the server's colon-separated replies. A
 * "player1" reply starts polling the lobby every 1.6 seconds until a "start" reply arrives, while
 * a "player2" reply starts the match at once. Either way setStartGame charges the entry price and
 * energy, then passes avatars, stats and the lobby to AllData and LobbyData. Lobby state (lobbyID,
 * playerTitle, isGameStarted, isMatchCancelled) is shared by the polling coroutine, closeMatch and
 * the focus and pause handlers, and resetValues and resetUI put it back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnlinePanelController : MonoBehaviour {
    /// <summary>
    /// Lobby polling, lobby closing, the TB request and the keyword check all post to setLobbyUrl;
    /// Awake fills the three URLs from URLData.
    /// </summary>
    string setLobbyUrl;
    string getUrl;
    string downloadImageUrl;
    string keywordVal;
    public GameObject norveVelStad;
    public GameObject loadingPanel;
    public GameObject profilePanel;
    public GameObject rankPanel;
    public GameObject matchPanel;
    public GameObject AvatarControllerObject;
    public GameObject gamePanel;
    public GameObject ONController;
    public GameObject botPanel;
    public GameObject searchingObject;
    public GameObject rankScoreObject;
    public GameObject playerRank;
    public GameObject facebookAvatarObject;
    public GameObject keywordTool;
    public GameObject normalTool;
    public GameObject player1PUP;
    public GameObject player2PUP;
    public GameObject battleBut;
    public GameObject restartBut;
    public GameObject timeCounterObject;
    public GameObject requestSent;
    public GameObject loadingRankPanel;
    public GameObject energyPanel;
    public GameObject goldShopPanel;


    GameObject clickSound;
    GameObject whooshSound;

    /// <summary>
    /// The panels that changeGameModeFunc cycles through; getNorveVelStatus may append norveVelStad
    /// to this list at runtime.
    /// </summary>
    public List<GameObject>gameModes=new List<GameObject>();
    public Transform rankBG;
    public Image userImage1;
    public Image userImage2;
    public Image lobbyUserImage;
    public Image facebookAvatarImage;
    public Image normalAvatarImage;
    public Image userRankImage;
    public Color greenColor;
    public Color redColor;

    public Text keywordMessage;
    public Text usernameText;
    public Text usernameProfileText;
    public Text user1Text;
    public Text user2Text;
    public Text user1Money;
    public Text user2Money;
    public Text searchInfoText;
    public Text mainMenuLevelText;
    public Text profilePanelLevelText;
    public Text profilePanelUsernameText;
    public Text[] playersPUPTexts;
    public Text[] player1Plus;
    public Text[] statTexts;
    /// <summary>
    /// Index into gameModes, clamped by changeGameModeFunc to the range 0 to Count-1.
    /// </summary>
    int gameModeChooser;
    int moneyAmount;
    int price;
    /// <summary>
    /// Incremented on every lobby poll and sent with it; reset to 0 when a match starts or the
    /// lobby is closed.
    /// </summary>
    int lobbyTimeCounter;
    int energyAmount;
    int EnergyPrice;

    string UserID;
    string OtherUserID;
    string DisplayName;
    string lobbyID;
    string playerTitle;
    string PlayerStatsVal;
    string opponentInfo = "opponent found";

    /// <summary>
    /// Ends the getLobby loop, and while true it stops the focus and pause handlers from closing
    /// the match.
    /// </summary>
    bool isGameStarted;
    /// <summary>
    /// Set by closeMatch so that a poll reply already in flight ignores a "start"; the next poll
    /// reply clears it.
    /// </summary>
    bool isMatchCancelled;

    GetValues gVal;
    SetValues sVal;
    MainMenuController mainController;
    AllData dataObj;
    Coroutine loobyCoroutine;
    AudioController audioCont;
    public Sprite[] timeCounterSprites;
    /// <summary>
    /// Last price string given to startTBGameFunc, kept so RestartTB can repeat the same request.
    /// </summary>
    string TBVAL;

    /// <summary>
    /// Awake runs before Start, so getUrl is already set when Start launches getNorveVelStatus.
    /// </summary>
    void Awake() {
        getUrl= URLData.GetURL(4);
        setLobbyUrl = URLData.GetURL(1);
        downloadImageUrl = URLData.GetURL(6);
    }
	// Use this for initialization
	void Start () {
        // Translated once here, so every later assignment of opponentInfo shows localized text.
        opponentInfo = Localization.GetEquivalent(opponentInfo);
        sVal = Camera.main.GetComponent<SetValues>();
        gVal = Camera.main.GetComponent<GetValues>();
        audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
        clickSound = audioCont.GetAudio(0);
        whooshSound = audioCont.GetAudio(1);
        StartCoroutine(getNorveVelStatus(12));
        // A stored isNorveVel of 1, written by setNorveVelStats after a "done!" reply, swaps the
        // keyword tool for the normal tool.
        if (PlayerPrefs.GetInt("isNorveVel") == 1) {
            keywordTool.SetActive(false);
            normalTool.SetActive(true);
        }
    }

    /// <summary>
    /// Losing focus or pausing while waiting in a lobby runs closeMatch; once the game has started,
    /// the lobby is left open.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        if (!focus && lobbyID != null && !isGameStarted) {
            closeMatch();
        }
    }
    void OnApplicationPause(bool pause) {
        if (pause && lobbyID != null && !isGameStarted) {
            closeMatch();
        }
    }

    /// <summary>
    /// closeOnline waits one second before it disables this panel, which lets the loading animation
    /// play.
    /// </summary>
    public void BackToMenu() {
        loadingPanel.GetComponent<Animator>().SetTrigger("openPanel");
        botPanel.GetComponent<Animator>().SetTrigger("isOpen");
        StartCoroutine(closeOnline());
    }

    /// <summary>
    /// Must run before any match call, because it caches mainController and dataObj. moneyAmount is
    /// read only here, while the start functions re-read energy each time.
    /// </summary>
    public void SetUserData(string _displayName,string _userID) {
        DisplayName = _displayName;
        UserID = _userID;
        usernameText.text = DisplayName;
        usernameProfileText.text = DisplayName;
        loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
        botPanel.GetComponent<Animator>().SetTrigger("isClose");
        mainController = Camera.main.GetComponent<MainMenuController>();
        dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
        moneyAmount = mainController.getMoneyAmount();
        energyAmount = mainController.GetEnergyAmount(); 
        // The avatar shown is taken from whichever avatar object is active.
        if (facebookAvatarObject.activeSelf) {
            lobbyUserImage.sprite =facebookAvatarImage.sprite;
            userImage1.sprite = facebookAvatarImage.sprite;
        } else {
            lobbyUserImage.sprite = normalAvatarImage.sprite;
            userImage1.sprite = normalAvatarImage.sprite;
        }
    }
    public void MatchFunc() {
        playSound("click");
        playSound("whoosh");
        gamePanel.SetActive(true);
    }

    /// <summary>
    /// val is "price:energy"; for example "100:2" needs 100 coins and 2 energy. If both suffice,
    /// the search UI opens and LobbyData creates the lobby. If coins are short the gold shop opens,
    /// and this takes precedence over a shortage of energy. int.Parse throws on non-numeric parts.
    /// </summary>
    public void startGameFunc(string val) {
        string[] splitVal = val.Split(':');
        int _price = int.Parse(splitVal[0]);
        EnergyPrice = int.Parse(splitVal[1]);
        energyAmount = mainController.GetEnergyAmount();
        if (moneyAmount >= _price && energyAmount >= EnergyPrice) {
            playSound("click");
            playSound("whoosh");
            matchPanel.SetActive(true);
            searchingObject.SetActive(true);
            gamePanel.SetActive(false);
            user1Text.text = DisplayName;
            price = _price;
            // Both sides show the same amount, since each player pays the entry price.
            user1Money.text = string.Empty + price;
            user2Money.text = string.Empty + price;
            ONController.GetComponent<LobbyData>().setLobyyData(UserID, _price);
        }
        else if (moneyAmount < _price){
            playSound("click");
            playSound("whoosh");
            goldShopPanel.SetActive(true);
            goldShopPanel.GetComponent<Animator>().SetTrigger("openPanel");
        }
        else if (energyAmount < EnergyPrice) {
            playSound("click");
            playSound("whoosh");
            energyPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Same checks as startGameFunc, but it asks LobbyData for a TB lobby, does not switch the
    /// searching object on, and stores val in TBVAL.
    /// </summary>
    public void startTBGameFunc(string val) {
        string[] splitVal = val.Split(':');
        TBVAL = val;
        int _price = int.Parse(splitVal[0]);
        EnergyPrice = int.Parse(splitVal[1]);
        energyAmount = mainController.GetEnergyAmount();
        if (moneyAmount >= _price && energyAmount >= EnergyPrice) {
            playSound("click");
            playSound("whoosh");
            matchPanel.SetActive(true);
            gamePanel.SetActive(false);
            user1Text.text = DisplayName;
            price = _price;
            user1Money.text = string.Empty + price;
            user2Money.text = string.Empty + price;
            ONController.GetComponent<LobbyData>().setTBLobbyData(UserID, _price);
        }
        else if (moneyAmount < _price) {
            playSound("click");
            playSound("whoosh");
            goldShopPanel.SetActive(true);
            goldShopPanel.GetComponent<Animator>().SetTrigger("openPanel");
        }
        else if (energyAmount < EnergyPrice) {
            playSound("click");
            playSound("whoosh");
            energyPanel.SetActive(true);
        }
    }

    /// <summary>
    /// val is a step such as +1 or -1. At index 0, a step of -1 clamps to 0 and returns without
    /// changing visibility, and the last index behaves the same way with +1. Otherwise every mode
    /// is hidden and the chosen one is shown.
    /// </summary>
    public void changeGameModeFunc(int val) {
        gameModeChooser += val;
        if (gameModeChooser < 0) {
            gameModeChooser = 0;
            return;
        }
        else if (gameModeChooser >= gameModes.Count) {
            gameModeChooser = gameModes.Count - 1;
            return;
        }

        for (int i = 0; i < gameModes.Count; i++) {
            gameModes[i].SetActive(false);
        }
        gameModes[gameModeChooser].SetActive(true);
    }
    /// <summary>
    /// loadingRankPanel stays visible until setRanks hides it; selector 4 is passed here and 44 in
    /// rankWeeklyFunc.
    /// </summary>
    public void rankFunc() {
        loadingRankPanel.SetActive(true);
        playSound("click");
        gVal.getVal(4, UserID);
    } 

    public void rankWeeklyFunc() {
        loadingRankPanel.SetActive(true);
        playSound("click");
        gVal.getVal(44,UserID);
    }

    public void profileFunc() {
        playSound("click");
        gVal.getVal(3, UserID);
    }

    //client reacting for get value request******
    public void setValues(int valChooser,string val) {
        // 0 routes profile stats, 1 routes the rank list, and any other value is ignored.
        switch (valChooser) {
            case 0://for stats(profile)
                setStats(val);
                break;
            case 1://for rangs
                setRanks(val);
                break;
        }
    }

    /// <summary>
    /// "player1:lobbyID" means this user waits, so the lobby is polled.
    /// "player2:lobbyID:otherID:avatarID:imageID:name:pupData:stats" means an opponent is already
    /// there, so the match starts with this user as Player2 and the other side as Player1.
    /// </summary>
    public void setLobbyValues(string val) {
        string[] value = val.Split(':');
        if (value[0] == "player1") {
            lobbyID = value[1];
            playerTitle = "Player1";
            // The handle is kept so closeMatch can stop the polling.
            loobyCoroutine = StartCoroutine(getLobby(2, value[1]));
        }
        else if (value[0] == "player2") {
            user2Text.text = value[5];
            playerTitle = "Player2";
            setAvatar(value[3],value[4],userImage2);
            SetPlayersPUP(value[6]);
            StartCoroutine(setStartGame(value[1], UserID, value[2], playerTitle, "Player1",DisplayName,value[5],value[7]));
        }
    }
    public void setTBLobbyValues(string val) {
        // val is "otherID:avatarID:imageID:name:pupData:stats". It only shows the opponent and the
        // battle and restart buttons, and nothing is sent until SendTBRequest.
        string[] value = val.Split(':');
        OtherUserID = value[0];
        user2Text.text = value[3];
        PlayerStatsVal = value[5];
        setAvatar(value[1], value[2], userImage2);
        SetPlayersPUP(value[4]);
        searchInfoText.text = opponentInfo;
        searchingObject.SetActive(false);
        battleBut.SetActive(true);
        restartBut.SetActive(true);
    }
    public void SendTBRequest() {
        StartCoroutine(SetTBRequest(8));
    }
    public void RestartTB() {
        // Clears the lobby and UI, then re-runs startTBGameFunc with the saved TBVAL, so the coin
        // and energy checks run again.
        resetValues();
        resetUI();
        startTBGameFunc(TBVAL);
    }
    public void closeMatch() {
        // Polling is stopped first so no "start" can be handled. The server is told to close only
        // when a lobby id exists, and because resetValues leaves lobbyID empty, a repeated call
        // sends nothing.
        isMatchCancelled = true;
        if (loobyCoroutine != null) {
            StopCoroutine(loobyCoroutine);
        }
        if (lobbyID != string.Empty && lobbyID != null) {
            lobbyTimeCounter = 0;
            StartCoroutine(closeLobby(5, lobbyID));
            playSound("click");
            playSound("whoosh");
        }
        resetUI();
        resetValues();
        matchPanel.SetActive(false);
    }
    void setAvatar(string _avatarID, string imageID, Image img) {
        // With avatar id "0", an image id other than "nope" downloads imageID.png, while "nope"
        // gives built-in avatar 0. Any other id is parsed as a built-in avatar index, and
        // non-numeric ids throw.
        if (_avatarID == "0") {
            if (imageID != "nope") {
                StartCoroutine(downloadImg(imageID + ".png", img));
            } else {
                img.sprite = AvatarControllerObject.GetComponent<AvatarController>().getAvatar(0);
            }
        }else {
            int avatarVal=int.Parse(_avatarID);
           img.sprite = AvatarControllerObject.GetComponent<AvatarController>().getAvatar(avatarVal);
        }
    }
    void setStats(string val) {
        playSound("whoosh");
        // The values map in order onto statTexts, so more values than texts throws.
        string[] values=val.Split(':');
        for(int i = 0; i < values.Length; i++) {
            statTexts[i].text = values[i];
        }
        profilePanelLevelText.text = mainMenuLevelText.text;
        profilePanelUsernameText.text = DisplayName;
        profilePanel.SetActive(true);
    }
    void setRanks(string val) {
        playSound("whoosh");
        // The first three children of rankBG are fixed rows and are kept; rows cloned by earlier
        // calls are destroyed. Destroy is deferred, so childCount does not shrink during the loop.
        for (int i = 3; i < rankBG.childCount; i++) {
            Destroy(rankBG.GetChild(i).gameObject);
        }
        RectTransform rb = rankBG.GetComponent<RectTransform>();
        rb.sizeDelta = new Vector2(496, 521.7f);
        rb.localPosition = Vector3.up*40.8f;
        // Entries are separated by ';' and fields by ':'. Entry 0 holds this user's two fields,
        // and every other entry holds two text fields, an avatar id and an image id.
        string[] val2 = val.Split(';');
        string[] myRankDatas = val2[0].Split(':');
        Debug.Log(myRankDatas[1]);
        playerRank.transform.GetChild(0).GetComponent<Text>().text = myRankDatas[0];
        playerRank.transform.GetChild(1).GetComponent<Text>().text = DisplayName;
        playerRank.transform.GetChild(2).GetComponent<Text>().text = myRankDatas[1];
        userRankImage.sprite = lobbyUserImage.sprite;
        // Entries 1 to 3 fill fixed row i-1, whose position text is set to i+1; for example, entry
        // 1 fills row 0 with position 2.
        for (int i = 1; i < 4; i++) {
            string[] val3 = val2[i].Split(':');
            rankBG.transform.GetChild(i - 1).transform.GetChild(0).GetComponent<Text>().text = string.Empty + val3[0];
            rankBG.transform.GetChild(i - 1).transform.GetChild(1).GetComponent<Text>().text = string.Empty + val3[1];
            setAvatar(val3[2], val3[3], rankBG.transform.GetChild(i - 1).transform.GetChild(3).GetComponent<Image>());
            rankBG.transform.GetChild(i-1).transform.GetChild(2).GetComponent<Text>().text = string.Empty + (i+1);
            
            }
        // Each entry from index 4 on gets a cloned row, grows the list by 120 and moves it down by
        // 59.5. With k clones the height is 521.7 + 120k.
        for (int i = 4; i < val2.Length; i++) {
            GameObject clone = Instantiate(rankScoreObject);
            clone.transform.SetParent(rankBG);
            clone.transform.localScale = Vector3.one;
            clone.transform.localPosition = Vector3.zero;
            rb.sizeDelta =new Vector2(rb.sizeDelta.x,rb.sizeDelta.y+120);
            rb.localPosition -= Vector3.up * 59.5f;
            string[] val3 = val2[i].Split(':');
            clone.transform.GetChild(0).GetComponent<Text>().text =string.Empty+ val3[0];
            clone.transform.GetChild(1).GetComponent<Text>().text =string.Empty+ val3[1];
            setAvatar(val3[2], val3[3], clone.transform.GetChild(3).GetComponent<Image>());
            clone.transform.GetChild(2).GetComponent<Text>().text = string.Empty + (i);

            
        }
        rankPanel.SetActive(true);
       loadingRankPanel.SetActive(false);
    }
    void resetUI() {
        // Puts the lobby UI back into its searching state with a default opponent avatar.
        userImage2.sprite = AvatarControllerObject.GetComponent<AvatarController>().getAvatar(0);
        user2Text.text = string.Empty;
        player1PUP.SetActive(false);
        player2PUP.SetActive(false);
        battleBut.SetActive(false);
        restartBut.SetActive(false);
        searchingObject.SetActive(true);
        searchInfoText.text = Localization.GetEquivalent("searching competiton...");
        for(int i = 0; i < playersPUPTexts.Length; i++) {
            playersPUPTexts[i].text = string.Empty;
        }
        for(int i = 0; i < player1Plus.Length; i++) {
            player1Plus[i].text = string.Empty;
        }
    }
    void resetValues() {
        // lobbyID becomes empty rather than null, which the focus and pause handlers do not treat
        // as "no lobby".
        lobbyID = string.Empty;
        playerTitle = string.Empty;
        isGameStarted = false;
    }
    void checkLogStatus(string val) {
        // A "logout" reply destroys the AllData and OController objects and reloads scene 0.
        if (val == "logout") {
            GameObject tagObject = GameObject.FindGameObjectWithTag("AllData");
            GameObject onController = GameObject.FindGameObjectWithTag("OController");
            Destroy(onController);
            Destroy(tagObject);
            Debug.Log("You pushed logged out!");
            Application.LoadLevel(0);
        }
    }

    void playSound(string val) {
        // An SFX value of 0 plays nothing. Otherwise the sound prefab is cloned at that volume and
        // destroyed after 2 seconds.
        if (PlayerPrefs.GetFloat("SFXValue") == 0) {
            return;
        }
        GameObject soundClip = null;
        switch (val) {
            case "click":
                soundClip = clickSound;
                break;
            case "whoosh":
                soundClip = whooshSound;
                break;
        }
        GameObject newSound = Instantiate(soundClip);
        newSound.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        Destroy(newSound, 2f);
    }
    void SetPlayersPUP(string pupData) {
        player1PUP.SetActive(true);
        player2PUP.SetActive(true);
        // pupData is "a;b;c*d;e;f", with three values for each player. With "5;3;2*5;4;1", slot 0
        // is equal, so both are white and there is no plus text. Slot 1 is 3<4, so player1 is red
        // and shows "-1", and slot 2 is 2>1, so it shows "+1" in green.
        string[] texts = pupData.Split('*');
        string[] player1Texts = texts[0].Split(';');
        string[] player2Texts = texts[1].Split(';');
        for (int i = 0; i < 3; i++) {
            playersPUPTexts[i].text = player1Texts[i];
            playersPUPTexts[3 + i].text = player2Texts[i];
            if (int.Parse(player1Texts[i]) == int.Parse(player2Texts[i])) {
                playersPUPTexts[i].color = Color.white;
                playersPUPTexts[3 + i].color = Color.white;
            }
            else if (int.Parse(player1Texts[i]) > int.Parse(player2Texts[i])) {
                playersPUPTexts[i].color = greenColor;
                playersPUPTexts[3 + i].color = redColor;
                player1Plus[i].text ="+"+ Mathf.Abs(int.Parse(player1Texts[i]) - int.Parse(player2Texts[i]));
                player1Plus[i].color = greenColor;
            }
            else if (int.Parse(player1Texts[i]) < int.Parse(player2Texts[i])) {
                playersPUPTexts[i].color = redColor;
                playersPUPTexts[3 + i].color = greenColor;
                player1Plus[i].text = "-" + Mathf.Abs(int.Parse(player1Texts[i]) - int.Parse(player2Texts[i]));
                player1Plus[i].color = redColor;
            }
        }
    }
    public bool GetGameStartedVal() {
        return isGameStarted;
    }

    public void StartLeagueLiveMatch(string _lobbyID, string _user1_ID, string _user2_ID, string _thisPlayerTitle, string _otherPlayerTitle,string user1Name,string user2Name,string userStats,int _price,Sprite _user1Sprite,Sprite _user2Sprite) {
       // For league matches whose lobby and opponent are already known, it charges the price but
       // no energy, and the pot is twice the price.
       mainController= Camera.main.GetComponent<MainMenuController>();
       dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
        mainController.setMoneyAmount(-_price,0);
        dataObj.setAvatars(_user1Sprite, _user2Sprite);
        dataObj.setPlayerStats(userStats);
        ONController.GetComponent<LobbyData>().SetDisplayNames(user1Name,user2Name);
        ONController.GetComponent<LobbyData>().setStartedGameValues(_lobbyID, _user1_ID, _user2_ID, _thisPlayerTitle, _otherPlayerTitle, _price * 2,0);
    }
    //////////////couroutines start
   

    IEnumerator setStartGame(string _lobbyID, string _user1_ID, string _user2_ID, string _thisPlayerTitle, string _otherPlayerTitle,string user1Name,string user2Name,string userStats) {
        // The countdown runs alongside. Money and energy are deducted at once, and after three
        // seconds AllData and LobbyData get the avatars, stats and a pot of twice the price.
        StartCoroutine(startTimeCounter());
        mainController.setMoneyAmount(-price, 0);
        mainController.DecreaseEnergy(EnergyPrice);
        searchInfoText.text = opponentInfo;
        searchingObject.SetActive(false);
        yield return new WaitForSeconds(3f);
        dataObj.setAvatars(userImage1.sprite, userImage2.sprite);
        dataObj.setPlayerStats(userStats);
        ONController.GetComponent<LobbyData>().SetDisplayNames(user1Name, user2Name);
        ONController.GetComponent<LobbyData>().setStartedGameValues(_lobbyID, _user1_ID, _user2_ID,_thisPlayerTitle,_otherPlayerTitle,price*2,0);
    }
    IEnumerator SetTBRequest(int chooser) {
        // Selector 8. Whatever the reply, the match UI is closed, requestSent is shown and energy
        // is deducted.
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("OtherUserID", OtherUserID);
        Form.AddField("Displayname", DisplayName);
        Form.AddField("PlayersStats", PlayerStatsVal);
        Form.AddField("EntryPrice", price);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        yield return setData;
        closeMatch();
        requestSent.SetActive(true);
        mainController.DecreaseEnergy(EnergyPrice);
    }
    IEnumerator closeOnline() {
        yield return new WaitForSeconds(1f);
        loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
        gameObject.SetActive(false);
    }

    IEnumerator getLobby(int chooser, string lobbyID) {
        // Every 1.6 seconds this posts the lobby id and counter. A
        // "start:otherID:avatarID:imageID:name:pupData:stats" reply starts the match as Player1,
        // unless it has been cancelled.
        while (!isGameStarted) {
            yield return new WaitForSeconds(1.6f);
            lobbyTimeCounter++;
            WWWForm Form = new WWWForm();
            Form.AddField("Selecter", chooser);
            Form.AddField("Lobby", int.Parse(lobbyID));
            Form.AddField("UserID", UserID);
            Form.AddField("LobbyTimeCounter", lobbyTimeCounter);
            Form.AddField("Token", TokenGenerator.token);
            WWW getData = new WWW(setLobbyUrl, Form);
            yield return getData;
            // The reply is checked for logout before the error check.
            checkLogStatus(getData.text.Trim());
            if (getData.error == null) {
                string status = getData.text.Trim();
                string[] values = status.Split(':');
                if (values[0] == "start" && !isMatchCancelled) {
                    user2Text.text = values[4];
                    setAvatar(values[2], values[3], userImage2);
                    SetPlayersPUP(values[5]);
                    StartCoroutine(setStartGame(lobbyID, UserID, values[1], playerTitle, "Player2",DisplayName,values[4],values[6]));
                    // Setting this flag ends the loop after the current pass.
                    isGameStarted = true;
                    lobbyTimeCounter = 0;
                } else if (isMatchCancelled) {
                    isMatchCancelled = false;
                }
            }
        }
    }
    IEnumerator closeLobby(int chooser, string lobbyID) {
        // Selector 5 closes the lobby; the reply is only logged and checked for logout.
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Lobby", int.Parse(lobbyID));
        Form.AddField("UserID", UserID);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
        Debug.Log(setData.text);
    }
    IEnumerator startTimeCounter() {
        // Shows sprites 2, then 1, then 0, each after 1.3 seconds, so timeCounterSprites needs at
        // least three entries.
        int counter = 2;
        timeCounterObject.SetActive(true);
        while (counter >= 0) {
            yield return new WaitForSeconds(1.3f);
            timeCounterObject.GetComponent<Image>().sprite = timeCounterSprites[counter];
            counter--;
        }
    }
    IEnumerator downloadImg(string filename, Image img) {
        string dURL = downloadImageUrl + filename;
        // The 1x1 texture is replaced in size by LoadImageIntoTexture, and the sprite is pivoted
        // at its centre.
        Texture2D texture = new Texture2D(1, 1);
        WWW www = new WWW(dURL);
        yield return www;
        www.LoadImageIntoTexture(texture);
        Sprite image= Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0.5f,0.5f));
       img.sprite = image;
    }
    public void norveVel_RankFunc() {
        playSound("click");
        gVal.getBestFMRank(4,UserID);
    }
    public void keyWordHolder(string val) {

        keywordVal = val;
    }

    /// <summary>
    /// Keywords shorter than five characters are rejected locally, without a request.
    /// </summary>
    public void keyWordEnter() {
        if (keywordVal != null && keywordVal.Length >= 5) {
            StartCoroutine(setNorveVelStats(6));
        }
        else {
            keywordMessage.gameObject.SetActive(true);
            keywordMessage.text = "Parola hatali!";
        }
    }
    IEnumerator setNorveVelStats(int chooser) {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("Keyword", keywordVal);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
        // A "done!" reply stores isNorveVel in PlayerPrefs, so later Starts unlock without asking
        // again.
        if (setData.text.Trim() == "done!") {
            PlayerPrefs.SetInt("isNorveVel", 1);
            keywordTool.SetActive(false);
            normalTool.SetActive(true);
        }
        else {
            keywordMessage.gameObject.SetActive(true);
            keywordMessage.text = "Parola hatali!";
        }
    }
    IEnumerator getNorveVelStatus(int chooser) {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(getUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
        // Any reply other than "closed!" adds norveVelStad to the selectable modes.
        if (setData.text.Trim() != "closed!") {
            gameModes.Add(norveVelStad);
        }
  
    }
    //////////////couroutines end
}
