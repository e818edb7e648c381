/*
 * Holds the player's data across scene loads and keeps it in sync with a server. When scene 0
 * loads, it finds the menu controllers, asks for avatar images and fetches the player's data. When
 * level 1 loads, it picks a scene design from the single-mode price. Setters change local fields,
 * and some also post the new values to setDataURL from a coroutine. Each post carries a Selecter
 * code, the UserID and TokenGenerator.token. Each reply is checked for "logout", which tears the
 * session down and reloads scene 0.
 */
using UnityEngine;
using System.Collections;

public class AllData : MonoBehaviour
{
    private GameObject loadingPanel;

    /// <summary>
    /// getVal reads from this endpoint, and every set coroutine posts to setDataURL.
    /// </summary>
    private string getDataURL;
    private string setDataURL;

    /// <summary>
    /// avatarID is stored as text and run through int.Parse on each scene 0 load, so it must hold a
    /// number by then.
    /// </summary>
    private string facebookID, GPGID, avatarID;
    private string UserID, DisplayName, playerStats, leagueID;
    /// <summary>
    /// singleModPrice also picks the level 1 scene design and is the last entry of getGameData.
    /// </summary>
    private int moneyAmount, singleModChooser, singleModPrice;
    private int expLevel, expPercent;

    private int appliedBall;

    private int currentEnergyAmount, maxEnergyAmount;

    private float ballHelper;

    private Sprite homeAvatar, guestAvatar;

    private MainMenuController mainController;
    private GameController gController;
    private FBScript fbController;
    private AvatarController aController;
    private TextureController tController;
    private NotificationController nController;

    void Awake()
    {
        getDataURL = URLData.GetURL(4);
        setDataURL = URLData.GetURL(3);

        // The object survives scene changes, so OnLevelWasLoaded runs on every later load. Only
        // checkLogStatus destroys it.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Unity does not send this message for the first scene, so Start covers the initial load of
    /// scene 0.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        //0. level load callback
        if (level == 0)
        {
            mainController = Camera.main.GetComponent<MainMenuController>();

            aController = GameObject.FindGameObjectWithTag("AvatarController").GetComponent<AvatarController>();
            nController = GameObject.FindGameObjectWithTag("NotificationController").GetComponent<NotificationController>();

            // A Facebook id takes priority over a GPG id. A null id is not equal to string.Empty,
            // so only an empty string skips this branch.
            if (facebookID != string.Empty)
            {
                fbController = GameObject.FindGameObjectWithTag("FBController").GetComponent<FBScript>();
                fbController.downloadImages(facebookID, int.Parse(avatarID));
            }
            else if (GPGID != string.Empty)
            {
                fbController = GameObject.FindGameObjectWithTag("FBController").GetComponent<FBScript>();
                fbController.downloadImages(GPGID, int.Parse(avatarID));
            }

            // The player's data is fetched again each time the menu scene is reloaded.
            getAllData(UserID);
            aController.onlyChangeAvatar(int.Parse(avatarID));
        }
            //game level load callback
        else
        {
            //1. level is fired.
            gController = Camera.main.GetComponent<GameController>();

            //2. check the current single modes' package id and give scene design texture
            if (level == 1)
            {
                // Example: a price of 350 gives pack 1. A price that is not listed, such as 0,
                // keeps pack 0, the same as 1000.
                int packVal = 0;

                switch (singleModPrice)
                {
                    case 50: packVal = 2; break;
                    case 350: packVal = 1; break;
                    case 500: packVal = 4; break;
                    case 1000: packVal = 0; break;
                }

                tController = Camera.main.GetComponent<TextureController>();
                tController.setSceneDesign(packVal);
            }
        }
    }

    void Start()
    {
        // Unlike the scene 0 branch of OnLevelWasLoaded, this only wires the controllers and sets
        // the avatar. It fetches no data.
        if (Application.loadedLevel == 0)
        {
            mainController = Camera.main.GetComponent<MainMenuController>();

            fbController = GameObject.FindGameObjectWithTag("FBController").GetComponent<FBScript>();

            aController = GameObject.FindGameObjectWithTag("AvatarController").GetComponent<AvatarController>();
            nController = GameObject.FindGameObjectWithTag("NotificationController").GetComponent<NotificationController>();

            // GetInt returns 0 for a missing key, so this marks the first launch once.
            if (PlayerPrefs.GetInt("isFirstLog") == 0)
            {
                PlayerPrefs.SetInt("isFirstLog", 1);
            }

            aController.onlyChangeAvatar(int.Parse(avatarID));
        }
    }

    /// <summary>
    /// The reply must be '*'-separated with at least eight parts, and part 1 must be
    /// "level:percent". Example: "1200*3:45*..." gives money 1200, level 3 and 45 percent. Fewer
    /// parts or non-numeric values throw. mainController must already be set from scene 0.
    /// </summary>
    void setStartData(string data)
    {
        string[] splittedData = data.Split('*');
        string[] expData = splittedData[1].Split(':');

        moneyAmount = int.Parse(splittedData[0]);
        expLevel = int.Parse(expData[0]);
        expPercent = int.Parse(expData[1]);

        mainController.setStartData(this.gameObject, UserID, 
                                    splittedData[0], splittedData[1], splittedData[2], 
                                    splittedData[3], splittedData[4], splittedData[5], 
                                    splittedData[6], splittedData[7]);
    }

    void checkLogStatus(string val)
    {
        if (val == "logout")
        {
            // The object tagged AllData and OController are destroyed before the reload. Otherwise
            // DontDestroyOnLoad objects would be carried into the new scene 0.
            GameObject dataReference = GameObject.FindGameObjectWithTag("AllData");
            GameObject oController = GameObject.FindGameObjectWithTag("OController");

            Destroy(oController);
            Destroy(dataReference);
            Debug.Log("You pushed logged out!");

            Application.LoadLevel(0);
        }
    }

    /// <summary>
    /// On the first run the SFX value defaults to 0.7. The camera audio plays at half the stored
    /// value, so 0.7 gives 0.35, and nothing plays when the value is 0. The notification listener
    /// then starts for this UserID, and the data request goes out with selector 6.
    /// </summary>
    public void getAllData(string _UserID)
    {
        if (PlayerPrefs.GetInt("AudioFirstTime") == 0)
        {
            PlayerPrefs.SetFloat("SFXValue", 0.7f);
            PlayerPrefs.SetInt("AudioFirstTime", 1);
        }

        if (PlayerPrefs.GetFloat("SFXValue") != 0)
        {
            Camera.main.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue") / 2;
            Camera.main.GetComponent<AudioSource>().Play();
        }

        // nController is found again here in case this runs before Start or the level load has
        // wired it.
        if (nController == null)
        {
            nController = GameObject.FindGameObjectWithTag("NotificationController").GetComponent<NotificationController>();
        }

        UserID = _UserID;
        nController.StartRequestListener(UserID);

        StartCoroutine(getVal(6, UserID));
    }

    //********Get Methods********//
    //getAvatars
    public Sprite[] getAvatars()
    {
        return new Sprite[] { homeAvatar, guestAvatar };
    }
    //getUserID
    public string getUserID()
    {
        return UserID;
    }
    //getDisplayName
    public string getDisplayName()
    {
        return DisplayName;
    }
    //getPlayerStats
    public string getPlayerStats()
    {
        return playerStats;
    }
    //getLeagueID
    public string getLeagueID()
    {
        return leagueID;
    }
    //getSingleModData
    public int[] getSingleData()
    {
        // Callers read these arrays by position, so the order of the entries must not change.
        return new int[] { singleModChooser, singleModPrice };
    }
    //getGameData
    public int[] getGameData()
    {
        return new int[] { moneyAmount, expLevel, expPercent, singleModPrice };
    }
    //getBallValue
    public int getBallVal()
    {
        return appliedBall;
    }
    //getBallHelperVal
    public float getBallHelper()
    {
        if (appliedBall == 4)//if captain ball and in game mode
        {
            if (Application.loadedLevel == 1)
            {
                // The captain ball gets a quarter more help in level 1. Example: 2.0 becomes 2.5.
                return ballHelper + ballHelper / 4;
            }
        }
       
        return ballHelper;
    }

    //********Set Methods********//
    //setAvatarID
    public void setAvatarID(string avatar_ID)
    {
        avatarID = avatar_ID;
    }
    //setDisplayName
    public void setDisplayName(string _displayname)
    {
        DisplayName = _displayname;
    }
    //SetMainMenuData
    public void setMainMenuData(int moneyCounter, string ballData, string statData, int moneyMode)
    {
        // The local amount changes at once and does not depend on the server's reply.
        moneyAmount = moneyCounter;
        StartCoroutine(setMainMenuVal(3, moneyCounter, ballData, statData, moneyMode));
    }
    //setGameVals
    public void setGameData(int money, string expData)
    {
        moneyAmount = money;
        // expData must be "level:percent". Example: "5:80" gives level 5 and 80 percent. The same
        // string is also posted to the server.
        expLevel = int.Parse(expData.Split(':')[0]);
        expPercent = int.Parse(expData.Split(':')[1]);
        StartCoroutine(setGameVal(4, money, expData));
    }
    //setSingleModData
    public void setSingleData(int chooser, int price)
    {
        singleModChooser = chooser;
        singleModPrice = price;
    }
    //setFacebookID
    public void setFacebookData(string _facebookID)
    {
        facebookID = _facebookID;
    }
    //setGPGID
    public void setGPGData(string _gpgid)
    {
        GPGID = _gpgid;
    }
    //setLeagueID
    public void SetLeagueData(string _leagueID)
    {
        leagueID = _leagueID;
    }
    //setAvatars
    public void setAvatars(Sprite homeA, Sprite guestA)
    {
        homeAvatar = homeA;
        guestAvatar = guestA;
    }
    //setPlayerStats
    public void setPlayerStats(string statsVal)
    {
        Debug.Log(statsVal + "       gelen pup değerler");
        playerStats = statsVal;
    }
    //setAppliedBallVal
    public void setAppliedBall(int ballVal)
    {
        appliedBall = ballVal;
    }
    //setBallHelper
    public void setHelperVal(float val)
    {
        ballHelper = val;
    }

    /// <summary>
    /// The logout check runs on the raw reply before the error check. The reply is parsed only when
    /// the request had no error.
    /// </summary>
    IEnumerator getVal(int chooser, string _UserID)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", _UserID);
        Form.AddField("Token", TokenGenerator.token);

        WWW getData = new WWW(getDataURL, Form);
        yield return getData;

        checkLogStatus(getData.text.Trim());

        if (getData.error == null)
        {
            setStartData(getData.text.Trim());
        }
    }

    IEnumerator setMainMenuVal(int chooser, int moneyCounter, string ballData, string statData, int moneyMode)
    {
        WWWForm Form = new WWWForm();

        // The MoneyMode field is sent only when the mode is 1 and is left out otherwise.
        if (moneyMode == 1)
        {
            Form.AddField("MoneyMode", moneyMode);
        }

        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("MoneyData", moneyCounter);
        Form.AddField("BallData", ballData);
        Form.AddField("StatData", statData);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setDataURL, Form);
        yield return setData;

        checkLogStatus(setData.text.Trim());
    }

    IEnumerator setGameVal(int chooser, int moneyCounter, string expData)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("MoneyData", moneyCounter);
        Form.AddField("ExpData", expData);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setDataURL, Form);
        yield return setData;

        checkLogStatus(setData.text.Trim());
    }
    //SetGameVal ends

    //SetEnergyData
    public void SetEnergyData(int _currentEnergyVal, int _maxEnergyVal, int _chooser, int _leftSeconds)
    {
        currentEnergyAmount = _currentEnergyVal;
        maxEnergyAmount = _maxEnergyVal;
        // Example: current 3 and max 10 are sent as "3:10" under selector 14.
        string data = currentEnergyAmount + ":" + maxEnergyAmount;

        StartCoroutine(SetEnergyVal(14, _chooser, data, _leftSeconds));
    }

    //SetMaxEnergy
    public void SetMaxEnergy(int amount)
    {
        int _chooser = -1;

        // The chooser is picked before max grows. Example: current 5, max 5 and amount 2 give
        // chooser 2, max 7, and "5:7" is sent with 0 left seconds.
        if (currentEnergyAmount < maxEnergyAmount)
            _chooser = 1;
        else
            _chooser = 2;

        maxEnergyAmount += amount;
        SetEnergyData(currentEnergyAmount, maxEnergyAmount, _chooser, 0);
    }

    /// <summary>
    /// Posts the energy string, the remaining seconds and the chooser, then checks the reply for
    /// logout.
    /// </summary>
    IEnumerator SetEnergyVal(int _selecter, int chooser, string _energyData, int _leftSeconds)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", _selecter);
        Form.AddField("UserID", UserID);
        Form.AddField("EnergyData", _energyData);
        Form.AddField("LeftSeconds", _leftSeconds);
        Form.AddField("Chooser", chooser);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setDataURL, Form);
        yield return setData;

        checkLogStatus(setData.text.Trim());
    }
}
