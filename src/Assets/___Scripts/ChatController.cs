/*
 * Runs the in-match chat between two players in a lobby. Start reads the lobby id, both player ids
 * and the username from LobbyData, then polls the server every 2.5 seconds for the other player's
 * messages, which setGuestMessage turns into guest bubbles. A local pick goes through the public
 * setMessage, which shows a home bubble and posts the pick. Every bubble runs startAnim, which
 * also decides when the next message may be sent. Both network coroutines pass the trimmed reply
 * to checkLogStatus, which loads scene 0 on "logout".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ChatController : MonoBehaviour {

	private string setChatURL;
	private string thisPlayerID;
	private string otherPlayerID;
	private string username;
	private int lobbyID;
	/// <summary>
	/// Filled from LobbyData in Start: index 0 is the lobby id, 1 and 2 are the ids of this player
	/// and the other player, and 3 is the username.
	/// </summary>
	private string[] chatData;

	public GameObject chatPanel;
	public GameObject messagesPanel;
	public GameObject homeText;
	public GameObject guestText;
	public GameObject homeIcon;
	public GameObject guestIcon;
	public string[] chatMessages;
	public Sprite[] chatIcons;


	private LobbyData LData;
	/// <summary>
	/// Gates sending: setMessage clears it after a send, and startAnim sets it again two seconds
	/// after any bubble appears.
	/// </summary>
	private bool isMessage = true;

	/*****************
	AWAKE FUNCTION
	******************/	

	void Awake () {
		setChatURL = URLData.GetURL(2);

	}
	
	/*****************
	START FUNCTION
	******************/		

	// Use this for initialization
	void Start () {
		LData = GameObject.FindGameObjectWithTag("OController").GetComponent<LobbyData>();
		chatData = LData.getChatData();
		lobbyID = int.Parse(chatData[0]);
		// The "_Messages" suffix turns the player ids into the message ids sent to the server; our
		// own id is used for posting and the other player's for polling.
		thisPlayerID = chatData[1]+"_Messages";
		otherPlayerID = chatData[2]+"_Messages";
		username = chatData[3];
		if(Application.systemLanguage == SystemLanguage.Turkish){
			for(int i=0;i<chatMessages.Length;i++){
				chatMessages[i] = Localization.GetEquivalent(chatMessages[i]);
			}
		}
		StartCoroutine(getMessage(2,lobbyID,otherPlayerID));
	}
	
	/*****************
	OTHER FUNCTIONS
	******************/	


	private void setGuestMessage(string val){
		// The reply is a '*'-separated list whose first field is skipped; each later field has the
		// form "kind:index", where kind 0 is a text and kind 1 is an icon. For "x*0:3*1:1" this
		// shows the text chatMessages[3], then the icon chatIcons[1].
		string[] splittedMessage = val.Split('*');
		for(int i=1;i<splittedMessage.Length;i++){
			string[] intString = splittedMessage[i].Split(':');
			int intVal;
			// A field is dropped without showing anything if it has no colon, a non-numeric or
			// negative index, or, in the checks below, an index past the end of its array.
			if(intString.Length < 2 || !int.TryParse(intString[1], out intVal) || intVal < 0){
				continue;
			}
				if(intString[0] == "0" && intVal < chatMessages.Length){
					GameObject messageObj = Instantiate(guestText);
					messageObj.transform.GetChild(0).GetComponent<Text>().text = chatMessages[intVal];
					messageObj.transform.SetParent(messagesPanel.transform);
					messageObj.transform.localScale = Vector3.one;
					messageObj.transform.localPosition = Vector3.zero;
					StartCoroutine(startAnim(messageObj));
				
				}
				if(intString[0] == "1" && intVal < chatIcons.Length){
					GameObject iconObj = Instantiate(guestIcon);
					iconObj.transform.GetChild(0).GetComponent<Image>().sprite = chatIcons[intVal];
					iconObj.transform.SetParent(messagesPanel.transform);
					iconObj.transform.localScale = Vector3.one;
					iconObj.transform.localPosition = Vector3.zero;
					StartCoroutine(startAnim(iconObj));

				}
		}
	}

	private void checkLogStatus(string val){
		if(val == "logout"){
		GameObject dataObj = GameObject.FindGameObjectWithTag("AllData");
		GameObject oController = GameObject.FindGameObjectWithTag("OController");
		Destroy(oController);
		Destroy(dataObj);
		Debug.Log("You pushed logged out!");
		SceneManager.LoadScene(0);
		}
	}

	/// <summary>
	/// Takes the same "kind:index" form as incoming messages. For example, "0:2" shows
	/// chatMessages[2] in a home bubble and posts "0:2" unchanged. Calls are ignored while
	/// isMessage is false.
	/// </summary>
	public void setMessage(string val){
		if(!isMessage){return;}
		string[] intString = val.Split(':');
		int intVal = int.Parse(intString[1]);
			if(intString[0] == "0"){
					GameObject messageObj = Instantiate(homeText);
					messageObj.transform.GetChild(0).GetComponent<Text>().text = chatMessages[intVal];
					messageObj.transform.SetParent(messagesPanel.transform);
					messageObj.transform.localScale = Vector3.one;
					messageObj.transform.localPosition = Vector3.zero;
					StartCoroutine(startAnim(messageObj));
				
				}
				if(intString[0] == "1"){
					GameObject iconObj = Instantiate(homeIcon);
					iconObj.transform.GetChild(0).GetComponent<Image>().sprite = chatIcons[intVal];
					iconObj.transform.SetParent(messagesPanel.transform);
					iconObj.transform.localScale = Vector3.one;
					iconObj.transform.localPosition = Vector3.zero;
					StartCoroutine(startAnim(iconObj));

				}
				// Resolves to the coroutine overload, posting with Selecter 1 under this player's
				// message id.
				StartCoroutine(setMessage(1,lobbyID,thisPlayerID,val));
				isMessage = false;
	}

	/// <summary>
	/// Hides the chat panel at once, allows sending again after 2 seconds, fires the Animator's
	/// "isDisable" trigger at 6 seconds and destroys the bubble at 7.
	/// </summary>
	IEnumerator startAnim(GameObject animatedObj){
				chatPanel.SetActive(false);
				yield return new WaitForSeconds(2f);
				isMessage = true;
				yield return new WaitForSeconds(4f);
				animatedObj.GetComponent<Animator>().SetTrigger("isDisable");
				yield return new WaitForSeconds(1f);
				Destroy(animatedObj);				
	}

	/*****************
	MESSAGE FUNCTIONS
	******************/	

	IEnumerator setMessage(int chooser, int lobbyID, string messageID, string message){
		WWWForm Form = new WWWForm ();
		Form.AddField("Selecter", chooser);
		Form.AddField("lobbyID", lobbyID);
		Form.AddField("messageID", messageID);
		Form.AddField("message",message);
		Form.AddField("Username", username);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW (setChatURL, Form);
		yield return setData;
		checkLogStatus(setData.text.Trim());
	}

	/// <summary>
	/// Loops until the behaviour stops. The logout check runs on every reply, but bubbles are
	/// parsed only when the request reported no error.
	/// </summary>
	IEnumerator getMessage(int chooser, int lobbyID, string messageID){
		while (true) {
			yield return new WaitForSeconds(2.5f);
	    	WWWForm Form = new WWWForm ();
			Form.AddField("Selecter", chooser);
			Form.AddField("lobbyID", lobbyID);
			Form.AddField("messageID", messageID);
			Form.AddField("Username", username);
			Form.AddField("Token", TokenGenerator.token);
			WWW getData = new WWW (setChatURL, Form);
			yield return getData;
			checkLogStatus(getData.text.Trim());
			if(getData.error == null){
				setGuestMessage(getData.text.Trim());
			}	
		}

	}


}
