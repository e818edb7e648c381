/*
 * Drives the login scene: it checks install mode, connectivity and app version, then handles
 * account creation and username and password login against two server URLs. During registration,
 * the username availability check and the password handlers together enable the create button.
 * Create_SetVal then posts the account and reuses Login_GetVal to sign in. Every login reply goes
 * through checkLogin, which parses it, may ask whether to remember the username on this device,
 * and ends in setLogin. setLogin creates the AllData prefab, hands it the profile fields and calls
 * getAllData, with the login panels hidden behind the loading panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginController : MonoBehaviour {

    public Button Create_AccountButton;
    
    public InputField usernameField;
    public InputField createUsernameField;
    public InputField passwordField;

    public GameObject loadingPanel;

    public GameObject LoginMethodsPanel;
    public GameObject updatePanel;
	public GameObject updateObjects;
	public GameObject maintanceObjects;
	public GameObject noInternetObjects;
    public GameObject availableText;
    public GameObject existText;
    public GameObject pwErrorText;
    public GameObject loginFailed;
    public GameObject Create_DeviceQuestionPanel;
    public GameObject Create_AccountPanel;
    public GameObject Login_DeviceQuestionPanel;
    public GameObject Login_DeviceErrorPanel;
    public GameObject Login_FacebookErrorPanel;
    public GameObject OnlineLoginPanel;
    public GameObject allDataPrefab;

    private string avatar_ID = string.Empty;
    private string deviceID = string.Empty;
    private string username = string.Empty;
    private string password = string.Empty;
    private string facebookID = string.Empty;
    private string GPGID = string.Empty;
    private string League_ID = string.Empty;

    private GameObject clickSound;
    private GameObject whooshSound;
    private GameObject allDataObject;
    private string Create_UsernameVal;
    private string Create_PasswordVal;
    private string Create_ConfirmPasswordVal;
    private string Login_UsernameVal;
    private string Login_PasswordVal;
    private string UserID;
    private string DisplayName;
    
    private bool isPasswordCorrectLength;
    private bool isConfirmPasswordCorrectLength;
    private bool isPasswordMatch;
    /// <summary>
    /// True only after the server reports the chosen username as free; each username edit resets
    /// it.
    /// </summary>
    private bool isUsernameCheck;
    private bool isContainsTurkishChar;
    /// <summary>
    /// False when login follows registration, which makes checkLogin skip the device question.
    /// </summary>
    private bool isLogin;
    /// <summary>
    /// Blocks repeated LoginFunc calls; only a failed reply in checkLogin clears it.
    /// </summary>
    private bool isLoginProgress;
    /// <summary>
    /// Blocks repeated Create_DeviceAnswer calls; it is cleared only when Create_SetVal gets a
    /// reply other than "done".
    /// </summary>
    private bool isRegisterProgress;

    /// <summary>
    /// getUrl serves the availability check, login and version check, while setUrl is used only for
    /// account creation.
    /// </summary>
    private string getUrl;
    private string setUrl;

    public FBScript fbController;
    private AllData dataObj;
    private AudioController audioCont;

    private string[] turkishCharacters = { "ç", "ı", "ğ", "ö", "ş", "ü", "Ç", "I", "Ğ", "Ö", "Ş", "Ü" };

    private System.DateTime rewardTime;
    private System.DateTime originTime;
    private System.DateTime intervalTime;

    void Start()
    {
        // A mismatching install mode asks the application to quit, but the rest of Start still
        // runs in this call.
        if (Application.installMode != SecurityInformation.installMode)
        {
            Debug.Log("Store'dan yüklenmemiş uygulamalara izin verilmemektedir!");
            Application.Quit();
        }

        // Without connectivity, Start returns before the URLs, version check, sounds and token are
        // set up.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            noInternetObjects.SetActive(true);
            return;
        }
        getUrl = URLData.GetURL(4);
        setUrl = URLData.GetURL(3);
        
        StartCoroutine(getVersion(11));

        audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
        clickSound = audioCont.GetAudio(0);
        whooshSound = audioCont.GetAudio(1);

        // A stored username prefills both fields; GetString returns an empty string when the
        // password key has been deleted.
        if (PlayerPrefs.GetString("Username") != string.Empty)
        {
            usernameField.text= PlayerPrefs.GetString("Username");
            passwordField.text= PlayerPrefs.GetString("Password");
        }

        GameObject g = GameObject.FindGameObjectWithTag("AllData");
        // An AllData object is still present when this scene is reached without a logout, since
        // checkLogStatus destroys it on logout; in that case the login panels stay hidden behind
        // the loading panel, and otherwise a fresh token is created.
        if (g != null)
        {
            loadingPanel.SetActive(true);
            loadingPanel.GetComponent<Animator>().SetTrigger("openPanel");
            updatePanel.SetActive(false);
            LoginMethodsPanel.SetActive(false);
            OnlineLoginPanel.SetActive(false);
            
        }
        else
        {
            TokenGenerator.CreateToken();
        }

    }

    void Update()
    {
        // Escape first restores the login-method panel, and quits only if it is already showing.
        if (Input.GetKeyDown(KeyCode.Escape) && OnlineLoginPanel.activeSelf)
        {
            if (!LoginMethodsPanel.activeSelf)
                LoginMethodsPanel.SetActive(true);
            else
                Application.Quit();
        }
    }

    void playClickSound(string val)
    {
        // Silent when the SFX volume is 0; otherwise a copy of the cached prefab plays at that
        // volume and is destroyed after two seconds.
        if (PlayerPrefs.GetFloat("SFXValue") == 0)
            return;

        GameObject tempObj = null;
        switch (val)
        {
            case "click":
                tempObj = clickSound;
                break;
            case "whoosh":
                tempObj = whooshSound;
                break;
        }

        GameObject g = Instantiate(tempObj);
        g.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        Destroy(g, 2);
    }

    public void Create_UsernameHandler(string val)
    {
        isUsernameCheck = false;
        // Any edit invalidates the previous availability result until the server answers again.
        Create_AccountButton.interactable = false;

        createUsernameField.text = val.ToLower();
        Create_UsernameVal = val.ToLower();

        // Names of three characters or fewer are never checked, so the button stays disabled:
        // "abc" returns here, while "abcd" sends the check.
        if (val.Length <= 3)
            return;

        StartCoroutine(Create_GetVal(2));
    }

    public void Create_PasswordHandler(string val)
    {
        // More than four characters are required, so "abcd" fails and "abcde" passes; a match
        // needs both values equal and the field just edited long enough.
        isPasswordCorrectLength = val.Length > 4 ? true : false;
        Create_PasswordVal = val;
        isPasswordMatch = (Create_ConfirmPasswordVal == Create_PasswordVal) && isPasswordCorrectLength;
        Create_AccountButton.interactable = isPasswordMatch && isUsernameCheck;
        pwErrorText.SetActive(!isPasswordMatch);
    }

    public void Create_ConfirmPasswordHandler(string val)
    {
        isConfirmPasswordCorrectLength = val.Length > 4 ? true : false;
        Create_ConfirmPasswordVal = val;
        isPasswordMatch = (Create_ConfirmPasswordVal == Create_PasswordVal) && isConfirmPasswordCorrectLength;
        Create_AccountButton.interactable = isPasswordMatch && isUsernameCheck;
        pwErrorText.SetActive(!isPasswordMatch);
    }

    public void Create_CheckFunc()
    {
        StartCoroutine(Create_GetVal(2));
    }

    public void Create_Account()
    {
        playClickSound("click");
        playClickSound("whoosh");
        Create_DeviceQuestionPanel.SetActive(true);
    }

    public void Create_DeviceAnswer(bool status)
    {
        // Ignores further answers while a registration request is pending.
        if (isRegisterProgress)
        {
            return;
        }
        else
        {
            playClickSound("click");
            isRegisterProgress = true;
            StartCoroutine(Create_SetVal(1, status));
        }
        
    }

    void Create_SetCheckStatus(string val)
    {
        // "true" means the name is taken; any other reply besides "false" leaves isUsernameCheck
        // as the last username edit set it.
        if (val == "true")
        {
            availableText.SetActive(false);
            existText.SetActive(true);
            isUsernameCheck = false;
        }
        else if (val == "false")
        {
            availableText.SetActive(true);
            existText.SetActive(false);
            isUsernameCheck = true;
        }
        Create_AccountButton.interactable = isPasswordMatch && isUsernameCheck;
    }

    IEnumerator Create_GetVal(int chooser)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Username", Create_UsernameVal);
        WWW getData = new WWW(getUrl, Form);
        yield return getData;

        Create_SetCheckStatus(getData.text.Trim());
    }

    IEnumerator Create_SetVal(int chooser, bool status)
    {
        // The password goes through Rijndael.Encrypt before posting, while Create_PasswordVal
        // keeps the plain value for the login that follows.
        string passwordVal = Rijndael.Encrypt(Create_PasswordVal);
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Username", Create_UsernameVal);
        Form.AddField("Password", passwordVal);
        WWW set = new WWW(setUrl, Form);
        yield return set;
        // On "done" the new credentials sign in at once through Login_GetVal with isLogin false;
        // status true remembers only the username.
        if (set.text.Trim() == "done")
        {
            Create_AccountPanel.SetActive(false);
            username = Create_UsernameVal;
            password = Create_PasswordVal;
            if (status)
            {
                PlayerPrefs.SetString("Username",username);
                PlayerPrefs.DeleteKey("Password");
            }
            isLogin = false;
            StartCoroutine(Login_GetVal(5));
        }
        else
        {
            isRegisterProgress = false;
        }
    }

    public void Login_UsernameHandler(string val)
    {
        usernameField.text= val.ToLower();
        Login_UsernameVal = val.ToLower();
    }

    public void Login_PasswordHandler(string val)
    {
        Login_PasswordVal=val;
    }

    public void LoginFunc()
    {
        // Nothing happens until both login handlers have fired at least once, or while a login is
        // pending.
        if(isLoginProgress || Login_UsernameVal==null || Login_PasswordVal==null)
        {
            return;
        }
        else
        {
            isLoginProgress = true;
            playClickSound("click");
            username = Login_UsernameVal;
            password = Login_PasswordVal;
            isLogin = true;
            StartCoroutine(Login_GetVal(5));
        }
        
    }

    IEnumerator Login_GetVal(int chooser)
    {
        string passwordVal = Rijndael.Encrypt(password);
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Username", username);
        Form.AddField("Password", passwordVal);
        // Besides the credentials, the request carries the system language, the PlayerPrefs
        // "Token" value, the app version and TokenGenerator's token.
        Form.AddField("SystemLanguage", Application.systemLanguage.ToString());
        Form.AddField("FB_Token", PlayerPrefs.GetString("Token"));
        Form.AddField("Version", Application.version);
        Form.AddField("Token", TokenGenerator.token);
        WWW getData = new WWW(getUrl, Form);
        yield return getData;

        checkLogin(getData.text.Trim(), 0);
    }

    public void checkLogin(string val,int chooser)
    {
        // A success reply has colon-separated fields: 1 is the user id, 3 the Facebook id, 4 the
        // avatar, 5 the GPG id, 6 the display name and 7 the league id, with "nope" marking an
        // absent id.
        string[] tempVal = val.Split(':');
        if (tempVal[0] == "success")
        {
            UserID = tempVal[1];
            avatar_ID = tempVal[4];
            DisplayName = tempVal[6];
            League_ID = tempVal[7];
            // A Facebook id takes precedence, and the GPG id is read only when the Facebook field
            // is "nope".
            if (tempVal[3] != "nope")
            {
                facebookID = tempVal[3];
            }else if(tempVal[5] != "nope")
            {
                GPGID = tempVal[5];
            }

            // The device question is skipped when this username is already remembered, when login
            // follows registration, or when chooser is 1; Login_GetVal passes 0.
            if (PlayerPrefs.GetString("Username") == username || !isLogin || chooser == 1)
            {
                setLogin();
            }
            else
            {
                Login_DeviceQuestionPanel.SetActive(true);
                playClickSound("whoosh");
            }

        }else if(val == "facebookfail")
        {
            Login_FacebookErrorPanel.SetActive(true);
            // This branch resets the Facebook progress flag instead of isLoginProgress.
            fbController.setFacebookProgress(false);
        }
        else
        {
            // Any other reply, including empty text, counts as a failed login and allows another
            // attempt.
            loginFailed.SetActive(true);
            isLoginProgress = false;
        }
    }

    public void setLogin()
    {

        // The loading panel is opened only if Start has not already opened it.
        if (!loadingPanel.activeSelf)
        {
            loadingPanel.SetActive(true);
            loadingPanel.GetComponent<Animator>().SetTrigger("openPanel");
        }

        // Each login creates a new AllData object, and getAllData runs last, after the profile
        // fields have been handed over.
        allDataObject = Instantiate(allDataPrefab);
        dataObj = allDataObject.GetComponent<AllData>();
        
        dataObj.setFacebookData(facebookID);
        dataObj.setGPGData(GPGID);

        dataObj.setAvatarID(avatar_ID);
        dataObj.setDisplayName(DisplayName);
        dataObj.SetLeagueData(League_ID);

        dataObj.getAllData(UserID);

        LoginMethodsPanel.SetActive(false);
        OnlineLoginPanel.SetActive(false);
    }

    public void RegisterPanelFunc()
    {
        playClickSound("click");
        playClickSound("whoosh");
        Create_AccountPanel.SetActive(true);
    }

    public void AssociateDeviceFunc(bool status)
    {
        // True remembers the username for later prefills and deletes any stored password.
        if (status)
        {
            PlayerPrefs.SetString("Username",username);
            PlayerPrefs.DeleteKey("Password");
        }
        playClickSound("click");
        setLogin();
    }

    public void updateButton()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.solvevo.basketballlivemobile");
    }

    public void openOfflineGame()
    {
        // Scene 3 is loaded without any login.
        Application.LoadLevel(3);
    }

    public void OpenRegisterPanel()
    {
        LoginMethodsPanel.SetActive(false);
    }

    IEnumerator getVersion(int chooser)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter",chooser);
        Form.AddField("Version", chooser);
        WWW getData = new WWW(getUrl, Form);
        yield return getData;

        // A reply of "0:" followed by a version hides the update panel when that version equals
        // Application.version and shows the update objects otherwise; "1" shows the maintenance
        // objects, and any other first field changes nothing.
        string[] gatheredData = getData.text.Trim().Split(':');
        if (gatheredData[0] == "0")
        {
            if (gatheredData[1] == Application.version)
            {
                updatePanel.SetActive(false);
            }
            else
            {
                updateObjects.SetActive(true);
            }
        }else if(gatheredData[0] == "1")
        {
            maintanceObjects.SetActive(true);
        }
    }

}
