/*
 * Signs the player in through Google Play Games and sends the resulting identity and avatar to a
 * server. SetLogin activates the platform, opens a loading panel and calls SignIn. On success, two
 * coroutines run independently: LoadImage waits for the avatar texture and hands it to setImage,
 * which shows it and uploads it as a PNG; setLogVal posts the encrypted id and display name and
 * passes the server reply to the LoginController. On failure the panel closes and the login-failed
 * object is shown.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;

public class PlayGameController : MonoBehaviour
{

    public Image avatar0;
    public Image profileImage;
    public GameObject changeSettings;
    public GameObject loadingPanel; 
    public FBScript fbController;
    private GameObject clickSound, whooshSound;
    public Image playgamesButton;
    public Sprite playStore,gameCenter;
    public Text buttontext;
    public LoginController lController;
    private Texture2D myTexture; 
    private Sprite mySprite;
    private AudioController audioCont;
    private AllData dataObj;
    private byte[] myByte;
    private string uploadURL,setValURL,downloadImageUrl;
    /// <summary>
    /// GPGID and DisplayName are filled only by a successful sign-in and are read later by both
    /// upload coroutines.
    /// </summary>
    private string GPGID, UserID, DisplayName;
    /// <summary>
    /// Set to true as soon as SetLogin starts, so getLogStatus reports true while sign-in is still
    /// pending; it returns to false only after a failed attempt.
    /// </summary>
    private bool isLog;
    public void Awake()
    {
        // The URLs are resolved in Awake so they are ready before any UI call can start a request.
        uploadURL = URLData.GetURL(5);
        setValURL = URLData.GetURL(3);
        downloadImageUrl = URLData.GetURL(6);
    }

    // Use this for initialization  
    void Start()
    {

        audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
        clickSound = audioCont.GetAudio(0);
        whooshSound = audioCont.GetAudio(1);
        playgamesButton.sprite = playStore;
        buttontext.text = Localization.GetEquivalent("connect with google");
    }

    void SignIn()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                GPGID = PlayGamesPlatform.Instance.localUser.id;
                DisplayName = Social.localUser.userName;


                // The image upload and the login post run side by side, and neither waits for the
                // other.
                StartCoroutine(LoadImage());
                StartCoroutine(setLogVal(5));

            }
            else
            {
                isLog = false;
                loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
                lController.loginFailed.SetActive(true);
            }
        });
    }


    void setImage()
    {

        // The rect is sized from myTexture, which LoadImage assigned from this same image, so the
        // sprite covers the whole texture with a centred pivot.
        mySprite = Sprite.Create(Social.localUser.image, new Rect(0f, 0, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f));
        profileImage.sprite = mySprite;
        avatar0.sprite = mySprite;
        // The PNG bytes must be stored in myByte before uploadImage starts, because that coroutine
        // reads the field.
        myByte = myTexture.EncodeToPNG();
        StartCoroutine(uploadImage("bb"));

    }




    public void SetLogin()
    {
        // Returns early while the Facebook login reports active, so the two logins never run
        // together.
        if (fbController.getLogStatus()==true) return;
        isLog = true;
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
        loadingPanel.SetActive(true);
        loadingPanel.GetComponent<Animator>().SetTrigger("openPanel");
        SignIn();
    }

    public bool getLogStatus()
    {
        return isLog;
    }

    IEnumerator setLogVal(int chooserVal)
    {

        // Only the encrypted form of the id is sent; DisplayName goes as plain text.
        string GPGIDVal = Rijndael.Encrypt(GPGID);

        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooserVal);
        Form.AddField("DisplayName", DisplayName);
        Form.AddField("SystemLanguage", Application.systemLanguage.ToString());
        // PlayerPrefs.GetString returns an empty string if "Token" was never stored.
        Form.AddField("FB_Token", PlayerPrefs.GetString("Token"));
        Form.AddField("GPGID", GPGIDVal);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setValURL, Form);
        yield return setData;
        changeSettings.SetActive(false);
        // The reply is trimmed of surrounding whitespace before LoginController interprets it.
        lController.checkLogin(setData.text.Trim(), 1);
    }

    IEnumerator uploadImage(string data)
    {

        // The upload file is named after the player id.
        string filename = GPGID + ".png";
        WWWForm Form = new WWWForm();
        Form.AddField("deneme", data);
        Form.AddBinaryData("file", myByte, filename, "image/png");

        WWW setData = new WWW(uploadURL, Form);
        // The upload response is not read.
        yield return setData;
    }

    IEnumerator LoadImage()
    {
        // Polls once per frame and keeps waiting for as long as the avatar image stays null.
        while (Social.localUser.image==null)
        {
            yield return null;
        }
        myTexture = Social.localUser.image;
        setImage();
    }

    // Unlock the specified achievement  
    public void UnlockAchievement(string id)
    {
        // A progress of 100 reports the achievement as fully completed, and the callback ignores
        // the result.
        Social.ReportProgress(id, 100.0, (bool success) => { });
    }

    public void IncrementAchievement(string id, int stepsToIncrement)
    {
    }

}
