/*
 * Handles Facebook sign-in for two cases chosen in setLogin: 1 links Facebook to the current user
 * and 2 logs in with it. After login, three Graph requests run side by side for the first name,
 * the id and a 128-pixel picture. GetEmail then branches to setConnection or setLogVal, which wait
 * on flags set by the other callbacks before using the name or the picture. When a picture
 * arrives, it becomes the profile and avatar sprites and is uploaded as "<facebookID>.png".
 */
using Facebook.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class FBScript : MonoBehaviour 
{
	public Image profileImage;
	public Image avatar0;
	public GameObject changeSettings;
	public GameObject facebookQuestionPanel;
	public GameObject loadingPanel;
	public LoginController lController;
	public PlayGameController pgController;

	private GameObject clickSound, whooshSound;


	private Texture2D myTexture;
	private Sprite mySprite;
	private AllData dataObj;
	private byte[] myByte;
	private string uploadURL;
	private string getValURL, setValURL;
	private string downloadImageUrl;
	private string facebookID;
	private string facebookName;
	private string UserID;
	private int chooser;

	/// <summary>
	/// isPictureDone is set by the picture callback even on error, so WaitForImage does not wait
	/// forever on a failed request.
	/// </summary>
	private bool isAccountLoggedIn,isFacebookProgress,isPictureDone;
	private AudioController audioCont;

	public void Awake (){
		// SetInit logs out any saved session once the SDK has initialised.
		FB.Init(SetInit, OnHideUnity);
		uploadURL = URLData.GetURL (5);
		getValURL = URLData.GetURL(4);
		setValURL = URLData.GetURL(3);
		downloadImageUrl = URLData.GetURL(6);
	}

	// Use this for initialization
	void Start () {
		audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
		clickSound = audioCont.GetAudio(0);
		whooshSound = audioCont.GetAudio(1);
	}

	/// <summary>
	/// Returns whether a Facebook login is under way, not whether one succeeded.
	/// </summary>
	public bool getLogStatus(){
		return isFacebookProgress;
	}

	//Facebook ile giriş yapmak istediğimizde açılan panel
	public void FBLogin () {
		playSound ("click");
		playSound ("whoosh");
		facebookQuestionPanel.SetActive(true);
	}

	public void setLogin (int chooserVal) {
		// Ignored while a Facebook login or the other login controller's flow is running.
		if(isFacebookProgress){return;}
		if(pgController.getLogStatus()){return;}
		isFacebookProgress = true;
		loadingPanel.SetActive(true);
		loadingPanel.GetComponent<Animator>().SetTrigger("openPanel");
		playSound ("click");
		chooser = chooserVal;
		// Only the linking case closes the question panel and needs the current user id.
		if(chooser == 1){
			facebookQuestionPanel.SetActive(false);
			dataObj = GameObject.FindGameObjectWithTag ("AllData").GetComponent<AllData>();
			UserID = dataObj.getUserID();
		 }
			var perms = new List<string>(){"public_profile", "email"};
			FB.LogInWithReadPermissions(perms,AuthCallBack);
		
	}

	public void downloadImages(string fID, int val){
		string fileName = fID+".png";
		StartCoroutine(downloadImg(fileName,val));
	}

	public void setFacebookProgress (bool val) {
		isFacebookProgress = val;
	}

	private void SetInit(){
		FB.LogOut();
		if(FB.IsLoggedIn){
			Debug.Log ("isLoggedin");
		}
	}

	private void OnHideUnity(bool isGameShown){
	}

	/// <summary>
	/// A cancelled or failed login clears the progress flag and closes the loading panel.
	/// </summary>
	private void AuthCallBack(IResult result){
		if (FB.IsLoggedIn) {
			DealWithMenu(FB.IsLoggedIn);
		} else {
			isFacebookProgress = false;
			loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
		}
	}

	private void DealWithMenu(bool isLoggedIn){
		if (isLoggedIn) {
			FB.API("/me?fields=first_name", HttpMethod.GET, DisplayUsername);
			FB.API("/me?fields=id,name,email", HttpMethod.GET, GetEmail);
			FB.API("/me/picture?type=square&height=128&width=128", HttpMethod.GET, DisplayProfilePicture);
		}	
	}

	private void DisplayUsername (IResult result) 
	{
			if(result.Error == null){
				// On error the name becomes empty instead of staying null, which lets the wait in
				// setLogVal end.
				facebookName = result.ResultDictionary["first_name"].ToString();
			}else{
				Debug.Log(result.Error);
				facebookName = string.Empty;
			}
	}

	private void GetEmail(IResult result){
		if(result.Error != null){
			isFacebookProgress = false;
			loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
			return;
		}
		facebookID = string.Empty + result.ResultDictionary["id"];
		// Values of chooser other than 1 and 2 send no request.
		if(chooser == 1){
			StartCoroutine(setConnection(6,UserID)); 
		}else if(chooser == 2){
			StartCoroutine(setLogVal(8));
		}
	}

	private void DisplayProfilePicture (IGraphResult result) 
	{
		if(result.Error == null){
			myTexture = result.Texture;
		}
		isPictureDone = true;
	}

	private void setImage(){
		// The rect matches the 128 by 128 picture requested in DealWithMenu, with the pivot at the
		// bottom-left corner.
		mySprite = Sprite.Create(myTexture, new Rect (0, 0, 128, 128), new Vector2 ());
		profileImage.sprite = mySprite;
		avatar0.sprite = mySprite;
		myByte = myTexture.EncodeToPNG();
		StartCoroutine(uploadImage("bb"));
	}

	private void checkLogStatus(string val){
		if(val == "logout"){
		GameObject dataObj = GameObject.FindGameObjectWithTag("AllData");
		GameObject oController = GameObject.FindGameObjectWithTag("OController");
		Destroy(oController);
		Destroy(dataObj);
		Debug.Log("You pushed logged out!");
		Application.LoadLevel(0);
		}
	}

	private void playSound(string val){
		if(PlayerPrefs.GetFloat("SFXValue") == 0){return;}
		GameObject go = null;
		switch(val){
			case "click":
				go = clickSound;
				break;
			case "whoosh":
				go = whooshSound;
				break;
		}
		GameObject goTemp = Instantiate(go);
		goTemp.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
		Destroy(goTemp,2);
	}

	IEnumerator uploadImage(string data)
	{
		WWWForm Form = new WWWForm ();
		string filename = facebookID+".png";
		Form.AddField ("deneme", data);
		Form.AddBinaryData("file",myByte, filename, "image/png");
		WWW setData = new WWW(uploadURL, Form);
		yield return setData;
	}

	IEnumerator setConnection(int chooserVal,string UserID){
		// A server reply of "exist!" ends the flow. Any other reply waits for the picture without
		// calling checkLogin, then stores the Facebook id in AllData.
		string facebookIDVal = Rijndael.Encrypt(facebookID);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter",chooserVal);
		Form.AddField("UserID",UserID);
		Form.AddField("FacebookID",facebookIDVal);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(setValURL,Form);
		yield return setData;
		checkLogStatus(setData.text.Trim());
		if(setData.text.Trim() == "exist!"){
			Debug.Log ("bu hesap var");
			isFacebookProgress = false;
			loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");
		}else{
		StartCoroutine(WaitForImage(string.Empty,1));
		loadingPanel.GetComponent<Animator>().SetTrigger("closePanel");

		dataObj.setFacebookData(facebookID);
		}

	}

	IEnumerator setLogVal(int chooserVal){
		// Waits for DisplayUsername, because the three Graph requests can return in any order.
		while (facebookName == null) {
			yield return null;
		}
		string facebookIDVal = Rijndael.Encrypt(facebookID);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter",chooserVal);
		Form.AddField("DisplayName",facebookName);
		Form.AddField("FacebookID", facebookIDVal);
		Form.AddField("SystemLanguage", Application.systemLanguage.ToString());
		Form.AddField("FB_Token", PlayerPrefs.GetString("Token"));
		Form.AddField("Version", Application.version);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(getValURL,Form);
		yield return setData;
		// The reply is split on ':', and "success" in the first field marks the account as logged
		// in. Either way, checkLogin receives the full reply; on success it does so only after the
		// picture is handled.
		string[] dataVal = setData.text.Trim().Split(':');
		if(dataVal[0] == "success"){
			isAccountLoggedIn = true;
			changeSettings.SetActive(false);
		StartCoroutine(WaitForImage(setData.text.Trim(),0));
		}
		else lController.checkLogin(setData.text.Trim(), 1);
	}
	
		IEnumerator downloadImg(string filename, int val) {
		string dURL = downloadImageUrl+filename;
        // LoadImageIntoTexture resizes the 1x1 texture to the downloaded image. avatar0 is always
        // updated, while profileImage is updated only when val is 0.
        Texture2D texture = new Texture2D(1, 1); 
        WWW www = new WWW(dURL);
         yield return www;
            www.LoadImageIntoTexture(texture);
			Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f) );
			avatar0.sprite = image; 
			if(val == 0){profileImage.sprite = image;}
    }

	IEnumerator WaitForImage(string data, int _switch){
		while(!isPictureDone){
			yield return null;
		}
		// Without a texture, setImage is skipped, so no sprite change or upload happens.
		if(myTexture != null) setImage();
		if(_switch == 0){
			lController.checkLogin(data,1);
		}
	}
}
