/*
 * One entry in the match list. SetData splits a '#'-separated lobby record and shows both players'
 * names and avatars, the entry price and the city. It also keeps the ids, titles and controllers
 * it is given. MatchFunction must come after SetData: it shows the loading panel, takes the entry
 * price off the player's money through the menu controller, and passes everything to the
 * notification controller to start the match.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class ActiveMatch : MonoBehaviour {

	public Image player1Avatar;
	public Image player2Avatar;

	public Text player1DisplaynameText;
	public Text player2DisplaynameText;
	public Text moneyText;
	public Text cityText;

	//DATA: lobbyID#otherUserID#displayName#avatarID#imageID#entryPrice#ownTitle#userStats
	private string lobbyID;
	private string userID;
	private string otherUserID;
	private string thisPlayerTitle;
	private string otherPlayerTitle;
	private string userStats;
	private int entryPrice;

	private NotificationController nController;
	private MainMenuController mController;
	private GameObject loadingPanel;

	//Avatar download
	private string downloadImageUrl;

	/// <summary>
	/// The base address for uploaded avatar images is the server address plus "images/";
	/// downloadImg appends "&lt;imageID&gt;.png".
	/// </summary>
	private void Awake () {
		downloadImageUrl = URLData.GetURL(6);
	}

	/// <summary>
	/// Avatar id "0" means an uploaded picture: imageID "nope" falls back to built-in avatar 0, and
	/// any other imageID is downloaded. A non-zero id such as "3" picks built-in avatar 3, and a
	/// non-numeric id makes int.Parse throw.
	/// </summary>
	private void setAvatar(string _avatarID, string imageID, Image img){
		AvatarController aController = GameObject.FindGameObjectWithTag("AvatarController").GetComponent<AvatarController>();
		if(_avatarID == "0"){
			if(imageID != "nope"){
				StartCoroutine(downloadImg(imageID+".png",img));
			}else{
				img.sprite = aController.getAvatar(0);
			}
		}else{
			img.sprite = aController.getAvatar(int.Parse(_avatarID));
		}
	}

	public void SetData(string data, Sprite _me_Avatar, string _me_Displayname, string _userID,
		NotificationController _nController, MainMenuController _mController, GameObject _loadingPanel){
		string[] sData = data.Split('#');
		lobbyID = sData[0];
		otherUserID = sData[1];
		entryPrice = int.Parse(sData[5]);
		thisPlayerTitle = sData[6];
		otherPlayerTitle = (thisPlayerTitle == "Player1") ? "Player2" : "Player1";
		userStats = sData[7];
		userID = _userID;
		nController = _nController;
		mController = _mController;
		loadingPanel = _loadingPanel;

		player1DisplaynameText.text = _me_Displayname;
		player1Avatar.sprite = _me_Avatar;
		player2DisplaynameText.text = sData[2];
		setAvatar(sData[3], sData[4], player2Avatar);
		moneyText.text = string.Empty + entryPrice;

		// Only the three entry prices 80, 300 and 1000 name a city; any other price leaves
		// cityText as it was.
		switch(entryPrice){
			case 80:
				cityText.text = "tokyo";
			break;
			case 300:
				cityText.text = "istanbul";
			break;
			case 1000:
				cityText.text = "new york";
			break;
		}
	}

	//startMATCH
	public void MatchFunction(){
		loadingPanel.SetActive(true);
		mController.setMoneyAmount(entryPrice * -1, 0);

		nController.StartMatchFunc(lobbyID, userID, otherUserID, thisPlayerTitle, otherPlayerTitle, player1DisplaynameText.text,
			player2DisplaynameText.text, userStats, entryPrice, player1Avatar.sprite, player2Avatar.sprite, false, false);
	}

	IEnumerator downloadImg(string filename, Image img) {
		string dURL = downloadImageUrl+filename;
		Texture2D texture = new Texture2D(1, 1);
		WWW www = new WWW(dURL);
		yield return www;
		www.LoadImageIntoTexture(texture);
		img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f) );
	}
}
