/*
 * Fills one finished-match card from a '#'-separated record, placing the local player on the side
 * the record names and the opponent on the other side. The scores decide the background, the
 * winner label and the money shown, and the stake picks a city name. Opponent avatars come either
 * from the avatar controller or, for Facebook pictures, from a download.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class FinishedMatches : MonoBehaviour {

	public Image player1Avatar;
	public Image player2Avatar;
	public Image thisBG;

	public Text player1DisplaynameText;
	public Text player2DisplaynameText;
	public Text player1ScoreText;
	public Text player2ScoreText;
	public Text player1MoneyText;
	public Text player2MoneyText;
	public Text cityText;

	public GameObject pLayer1_WinnerText_Turkish,
					  player1_WinnerText_English,
					  pLayer2_WinnerText_Turkish,
					  player2_WinnerText_English;

	public GameObject tournamentMatchVS;
	public GameObject normalMatchVS;

	public Sprite winnerBackground, loserBackground, drawBackground;

	//Avatar download
	private string downloadImageUrl;

	private AvatarController aController;
	private Sprite defaultAvatar;

	/*****************
	AWAKE FUNCTION
	******************/
	private void Awake () {
		downloadImageUrl = URLData.GetURL(6);
	}
	
	// Use this for initialization
	void Start () {
		defaultAvatar = aController.getAvatar(0);
	}

	/// <summary>
	/// Avatar id "0" means a Facebook picture: an imageID of "nope" falls back to avatar 0, and any
	/// other value downloads "&lt;imageID&gt;.png". Every other avatar id is parsed as an index
	/// into the avatar controller.
	/// </summary>
	private void setAvatar(string _avatarID, string imageID, Image img){
		aController = GameObject.FindGameObjectWithTag("AvatarController").GetComponent<AvatarController>();
		if(_avatarID == "0"){
			if(imageID != "nope"){
				StartCoroutine(downloadImg(imageID+".png",img));
			}else{
				img.sprite = aController.getAvatar(0);
			}
		}else{
			int _avatar = int.Parse(_avatarID);
			img.sprite = aController.getAvatar(_avatar);
		}	
	}

	public void SetData(string data, Sprite _me_Avatar, string _me_Displayname){
		// Fields: 0 is the side flag, 1 and 2 are the scores of player 1 and player 2, and 3 is
		// the stake. Fields 4 to 6 are the opponent's name, avatar id and Facebook id, and 7 is
		// the match type ("0" for normal, anything else for tournament).
		string[] sData =  data.Split('#');
		int _player1_Score = int.Parse(sData[1]);
		int _player2_Score = int.Parse(sData[2]);
		int _point = int.Parse(sData[3]);
		string _other_Displayname = sData[4];
		string _other_AvatarVal = sData[5];
		string _other_FBID = sData[6];
		if(sData[7] == "0"){
			normalMatchVS.SetActive(true);
		}else{
			tournamentMatchVS.SetActive(true);
		}


		// Flag "0" puts the local player on the player 2 side. The background is then judged from
		// that side, and equal scores leave it unchanged.
		if(sData[0] == "0"){
			player2DisplaynameText.text = _me_Displayname;
			player2Avatar.sprite = _me_Avatar;
			player1DisplaynameText.text = _other_Displayname;
			setAvatar(_other_AvatarVal,_other_FBID,player1Avatar);
			
			if(_player2_Score > _player1_Score){
				thisBG.sprite = winnerBackground;
			}else if(_player1_Score > _player2_Score){
				thisBG.sprite = loserBackground;
			}

		}else{
			player1DisplaynameText.text = _me_Displayname;
			player1Avatar.sprite = _me_Avatar;
			player2DisplaynameText.text = _other_Displayname;
			setAvatar(_other_AvatarVal,_other_FBID,player2Avatar);
			
			if(_player1_Score > _player2_Score){
				thisBG.sprite = winnerBackground;
			}else if(_player2_Score > _player1_Score){
				thisBG.sprite = loserBackground;
			}
		}

		player1ScoreText.text = string.Empty + _player1_Score;
		player2ScoreText.text = string.Empty + _player2_Score;
		// A draw gives each side the stake; otherwise the winner shows twice the stake and the
		// loser shows 0. For scores 5 and 3 with a stake of 300, player 1 shows "600", player 2
		// shows "0", and the city reads "istanbul".
		if(_player1_Score == _player2_Score){
			player1MoneyText.text = string.Empty + _point;
			player2MoneyText.text = string.Empty + _point;
		}else if(_player1_Score > _player2_Score){
			player1MoneyText.text = string.Empty + (_point*2);
			player2MoneyText.text = "0"; 
			if(Application.systemLanguage == SystemLanguage.Turkish){
				pLayer1_WinnerText_Turkish.SetActive(true);
			}else{
				player1_WinnerText_English.SetActive(true);
			}
		}else{
			player2MoneyText.text = string.Empty + (_point*2);
			player1MoneyText.text = "0"; 
			if(Application.systemLanguage == SystemLanguage.Turkish){
				pLayer2_WinnerText_Turkish.SetActive(true);
			}else{
				player2_WinnerText_English.SetActive(true);
			}
		}

		// Stakes other than these four leave cityText as it was.
		switch(_point){
			case 80:
				cityText.text = "tokyo";
			break;
			case 300:
				cityText.text = "istanbul";
			break;
			case 500:
				cityText.text = "las vegas";
			break;
			case 1000:
				cityText.text = "new york";
			break;
		}
	}
	
		IEnumerator downloadImg(string filename, Image img) {
		string dURL = downloadImageUrl+filename;
        // LoadImageIntoTexture resizes the 1x1 texture to the downloaded image, and the sprite's
        // pivot is its centre.
        Texture2D texture = new Texture2D(1, 1); 
        WWW www = new WWW(dURL);
        yield return www;
            www.LoadImageIntoTexture(texture);
			Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f) );
			img.sprite = image; 
    }
	
}
