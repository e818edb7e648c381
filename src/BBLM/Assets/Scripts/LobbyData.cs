/*
 * Carries the data for one online match across scenes and exchanges it with the lobby and stats
 * servers through WWW form posts. The menu side calls setLobyyData or setTBLobbyData to open a
 * lobby, and the reply goes to OnlinePanelController. It then calls setStartedGameValues or
 * SetStartedTBValues, which store the match and load scene 2 one second later; OnLevelWasLoaded
 * there wires up the camera's controllers and picks a scene design from the entry price. During
 * play, setScore posts this player's score while getScore polls the opponent's. setEndGame stops
 * the polling, reports the result and stats, and hands everything to GameUI; every reply is first
 * checked for a logout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyData : MonoBehaviour {

    private string setLobbyUrl;
    private string setStatsUrl;
    private string user1_ID;
    private string user2_ID;
    /// <summary>
    /// Titles are sent as ScoredPlayer; setEndGame compares thisPlayerTitle with "Player1" to
    /// decide who sends the lobby end.
    /// </summary>
    private string thisPlayerTitle;
    private string otherPlayerTitle;
    private string thisPlayerPUP;
    private string otherPlayerPUP;
    private string user1DisplayName;
    private string user2DisplayName;
    private bool isUser1Won;
    private bool isDraw;
    private bool isTournament;
    private bool isLeagueMatch;
    /// <summary>
    /// Loop condition for getValue; it starts true, stopCoroutines clears it and resetValues sets
    /// it back to true.
    /// </summary>
    private bool isGetScoreWorking = true;
    private int lobbyID;
    private int price;
    private int u1Score;
    private int u2Score;
    private int gameKindID;
    private GameController gController;
    private TextureController tController;
    /// <summary>
    /// Handle of the polling loop started by getScore, kept so that stopCoroutines and resetValues
    /// can stop it.
    /// </summary>
    private Coroutine getCoroutine;
    private GameUI uiController;

    private void Awake()
    {
        // Keeps this object alive across LoadLevel, so match values stored in the lobby scene are
        // still present when scene 2 loads.
        DontDestroyOnLoad(gameObject);
    }

    void Start () {
        // Cleared at startup; OnLevelWasLoaded sets it to 1 only for the lowest price band and
        // clears it again when scene 0 loads.
        PlayerPrefs.SetInt("bestfmball", 0);
        // setLobbyUrl serves the lobby, score and lobby-end requests, and setStatsUrl serves the
        // end-of-match and stats requests.
        setLobbyUrl = URLData.GetURL(1);
        setStatsUrl = URLData.GetURL(0);
	}

    void OnLevelWasLoaded(int level){
        if (level == 2)
        {
            
            // The controllers are looked up on the main camera each time scene 2 loads, because
            // the previous scene's instances are gone.
            gController = Camera.main.GetComponent<GameController>();
            tController = Camera.main.GetComponent<TextureController>();
            uiController = Camera.main.GetComponent<GameUI>();
            
            uiController.setTopUsernames(user1DisplayName, user2DisplayName);

            int packVal = 0;
            // Integer division groups entry prices in pairs: a price of 0 or 1 gives 0 and pack 3,
            // 160 or 161 gives 80 and pack 2, and 600 gives 300 and pack 1. A price that matches
            // no case keeps packVal 0, the same design as 2000.
            switch (price / 2)
            {
                case 0:
                    packVal = 3;
                    PlayerPrefs.SetInt("bestfmball", 1);
                    break;
                case 80:
                    packVal = 2;
                    break;
                case 300:
                    packVal = 1;
                    break;
                case 500:
                    packVal = 4;
                    break;
                case 1000:
                    packVal = 0;
                    break;
            }

            tController.setSceneDesign(packVal);
        }else if(level == 0)
        {
            PlayerPrefs.SetInt("bestfmball", 0);
        }
    }

    void startGame()
    {
        // Scene 2 is the match scene that OnLevelWasLoaded prepares.
        Application.LoadLevel(2);
    }

    private void checkLogStatus(string val)
    {
        // A logout reply destroys the objects tagged AllData and OController and loads scene 0;
        // the calling coroutine still runs its remaining lines afterwards.
        if (val == "logout")
        {
            GameObject g= GameObject.FindGameObjectWithTag("AllData");
            GameObject o = GameObject.FindGameObjectWithTag("OController");
            Destroy(o);
            Destroy(g);
            Debug.Log("You pushed logged out!");
            Application.LoadLevel(0);
        }
    }

    public string[] getChatData()
    {
        // Callers rely on this order: lobby id, this player's title, the other title, then
        // user1_ID.
        return new string[] { lobbyID.ToString(), thisPlayerTitle, otherPlayerTitle, user1_ID };
    }

    public void SetDisplayNames(string user1Name, string user2Name)
    {
        user1DisplayName = user1Name;
        user2DisplayName = user2Name;
    }

    public void setLobyyData(string UserID, int entryPrice)
    {
        // Posts with Selecter 1, and the reply is handed unparsed to
        // OnlinePanelController.setLobbyValues.
        StartCoroutine(SetLobby(1, UserID, entryPrice));
    }

    public void setTBLobbyData(string UserID, int entryPrice)
    {
        print("setTBLobbyData");

        // Posts with Selecter 7 to the same lobby URL, and the reply goes to setTBLobbyValues
        // instead.
        StartCoroutine(SetTBLobby(7, UserID, entryPrice));
    }

    public void setStartedGameValues(string _lobbyID, string _user1_ID, string _user2_ID, string _thisPlayerTitle, string _otherPlayerTitle, int entryPrice, int _gameKindID)
    {
        //  Set Values
        lobbyID = int.Parse(_lobbyID);
        user1_ID = _user1_ID;
        user2_ID = _user2_ID;
        price = entryPrice;
        gameKindID = _gameKindID;
        thisPlayerTitle = _thisPlayerTitle;
        otherPlayerTitle = _otherPlayerTitle;

        // The int.Parse above throws on a non-numeric lobby id, so startGame is scheduled only
        // after every field is stored; isTournament and isLeagueMatch keep whatever values they
        // already had.
        Invoke("startGame", 1);

    }

    public void SetStartedTBValues(string _lobbyID, string _user1_ID, string _user2_ID, string _thisPlayerTitle, string _otherPlayerTitle, int entryPrice, int _gameKindID, bool _isTournament,bool _isLeagueMatch)
    {
        //  Set Values
        lobbyID = int.Parse(_lobbyID);
        user1_ID = _user1_ID;
        user2_ID = _user2_ID;
        price = entryPrice;
        gameKindID = _gameKindID;
        isTournament = _isTournament;
        isLeagueMatch = _isLeagueMatch;
        thisPlayerTitle = _thisPlayerTitle;
        otherPlayerTitle = _otherPlayerTitle;

        // Unlike setStartedGameValues, this also stores the tournament and league flags, which
        // setEndGame checks before sending a lobby end.
        Invoke("startGame", 1);

    }

    public void setController(GameController _controller)
    {
        gController = _controller;
    }

    public void setScore(int score,string _pointsPUP)
    {
        //  Set Score
        string scoredTitle = thisPlayerTitle;
        // The score is posted under this player's title while getScore reads the other title, so
        // each client writes its own side and polls the opponent's.
        StartCoroutine(setValue(3, score, lobbyID, scoredTitle,_pointsPUP));
    }

    public void getScore()
    {
        //  Get Score
        string scoredTitle = otherPlayerTitle;
        getCoroutine = StartCoroutine(getValue(4, lobbyID, scoredTitle));
    }

    public void stopCoroutines()
    {
        // Clearing the flag also ends getValue's while loop at its next check; getCoroutine is
        // only assigned by getScore.
        isGetScoreWorking = false;
        StopCoroutine(getCoroutine);
    }

    public void resetValues()
    {
        //  Set Values
        lobbyID = 0;
        user1_ID = string.Empty;
        user2_ID = string.Empty;
        thisPlayerTitle = string.Empty;
        otherPlayerTitle = string.Empty;

        user1DisplayName = string.Empty;
        user2DisplayName = string.Empty;

        // Re-arms the polling loop for the next match; price, gameKindID and the tournament and
        // league flags are not cleared here.
        isGetScoreWorking = true;

        // getCoroutine is null until getScore first runs, hence the check.
        if (getCoroutine != null)
            StopCoroutine(getCoroutine);

    }

    public void setEndGame(int user1Score,int user2Score,int fireShotCounter,int perfectShotCounter,string _thisPlayerPUP,string _otherPlayerPUP)
    {
        // Polling stops before the result is sent, so no further opponent score reaches
        // GameController.
        stopCoroutines();

        u1Score= user1Score;
        u2Score = user2Score;
        // Scores of 3 and 2 set isUser1Won; 2 and 2 set isDraw and leave isUser1Won false.
        isUser1Won = user1Score > user2Score;
        isDraw = user1Score == user2Score;
        thisPlayerPUP = _thisPlayerPUP;
        otherPlayerPUP = _otherPlayerPUP;

        string winnerID= string.Empty;
        string loserID = string.Empty;
        // For game kind 0 the end request goes out only when user 1 won, so a draw or a user 2 win
        // sends none; stats are posted in every case below.
        if (gameKindID == 0)
        {
            if (isUser1Won)
            {
                winnerID = user1_ID;
                loserID = user2_ID;
                StartCoroutine(setEnd(1, winnerID, loserID));
            }
        }
        else if(gameKindID == 1 && !isTournament && !isLeagueMatch && thisPlayerTitle == "Player1")
        {
            // For game kind 1, only the client titled Player1 in a match that is neither
            // tournament nor league sends the lobby end.
            winnerID = user1_ID;
            loserID = user2_ID;
            StartCoroutine(setTBLobbyEnd(9, lobbyID));
        }
        
        //  Set Stats
        StartCoroutine(setStats(2, user1_ID, user1Score,fireShotCounter,perfectShotCounter));
    }

    IEnumerator SetLobby(int chooser, string UserID, int entryPrice)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("EntryPrice", entryPrice);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        // The yield waits for the POST to finish before the reply text is read.
        yield return setData;
        checkLogStatus(setData.text.Trim());

        if (setData.error == null)
        {
            string val = setData.text.Trim();
            // On a request error nothing is passed to the panel tagged OPanel.
            GameObject.FindGameObjectWithTag("OPanel").GetComponent<OnlinePanelController>().setLobbyValues(val);

        }

    }

    IEnumerator SetTBLobby(int chooser, string UserID, int entryPrice)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("EntryPrice", entryPrice);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());

        if (setData.error == null)
        {
            string val = setData.text.Trim();
            GameObject.FindGameObjectWithTag("OPanel").GetComponent<OnlinePanelController>().setTBLobbyValues(val);
        }

    }

    IEnumerator setValue(int chooser, int score, int lobbyID, string scoredPlayerTitle,string _pointsPUP)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("PlayerScore", score);
        Form.AddField("ScoredPlayer", scoredPlayerTitle);
        Form.AddField("GameKindID", gameKindID);
        Form.AddField("Lobby", lobbyID);
        Form.AddField("PointsPUP", _pointsPUP);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
    }

    IEnumerator getValue(int chooser, int lobbyID, string otherPlayerTitle)
    {
        // The first poll comes three seconds after getScore, and each later one three seconds
        // after the previous reply arrives.
        while (isGetScoreWorking)
        {
            yield return new WaitForSeconds(3);
            WWWForm Form = new WWWForm();
            Form.AddField("Selecter", chooser);
            Form.AddField("ScoredPlayer", otherPlayerTitle);
            Form.AddField("GameKindID", gameKindID);
            Form.AddField("Lobby", lobbyID);
            Form.AddField("Token", TokenGenerator.token);
            WWW getData = new WWW(setLobbyUrl, Form);
            yield return getData;
            checkLogStatus(getData.text.Trim());

            // A failed poll forwards nothing and simply waits for the next round.
            if (getData.error == null)
                gController.setOtherScoreAndPUP(getData.text.Trim());
        }
    }

    IEnumerator setTBLobbyEnd(int chooser, int lobbyID)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Lobby", lobbyID);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setLobbyUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
        
    }

    IEnumerator setEnd(int chooser, string winnerID, string loserID)
    {
        WWWForm Form = new WWWForm();
        // BestFMStatus is 1 only for an entry price of exactly 0.
        int bestFMStatus=(price == 0) ? 1 : 0;
        Form.AddField("Selecter", chooser);
        Form.AddField("Winner", winnerID);
        Form.AddField("Loser", loserID);
        Form.AddField("BestFMStatus", bestFMStatus);
        Form.AddField("Token", TokenGenerator.token);
        // This goes to setStatsUrl, not the lobby URL.
        WWW getData = new WWW(setStatsUrl, Form);
        yield return getData;
        checkLogStatus(getData.text.Trim());
    }

    IEnumerator setStats(int chooser, string UserID, int score,int fireShotCounter,int perfectShotCounter)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        // Only user 1's id and score are posted, whichever title this client has.
        Form.AddField("UserID", UserID);
        Form.AddField("Score", score);
        Form.AddField("PerfectShot", perfectShotCounter);
        Form.AddField("FireShot", fireShotCounter);
        Form.AddField("Token", TokenGenerator.token);
        WWW getData = new WWW(setStatsUrl, Form);
        yield return getData;
        checkLogStatus(getData.text.Trim());
        // The end screen is skipped on a logout reply, because checkLogStatus above has already
        // started loading scene 0.
        if (getData.text.Trim() != "logout")
        {
            uiController.setEndGame(user1_ID, user2_ID, u1Score, u2Score, price,thisPlayerPUP,otherPlayerPUP,gameKindID,thisPlayerTitle,isTournament,isLeagueMatch);
        }
    }

}
