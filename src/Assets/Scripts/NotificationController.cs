/*
 * Runs the notification drawer of the main menu: it polls a web endpoint in the background to set
 * a new-items badge, fills three tabs (messages, active matches, finished matches) from the
 * server's text replies, and opens detail panels for match, league, player and message entries.
 * Every network call is a coroutine that posts a WWWForm with a "Selecter" code and the shared
 * token, then parses a reply split on '*', '/', '#', ';' and ':'. Polling stops while the drawer
 * is open and restarts when it closes. The isViewed and isTriggered flags gate the view, accept
 * and decline buttons. Raw reply strings kept in fields (requestData, otherUserID) link a viewed
 * entry to the later accept or decline call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;

public class NotificationController : MonoBehaviour
{
	public GameObject notificationPanel;
	public GameObject messagesPanel;
	public GameObject activeMatchesPanel;
	public GameObject finishedMatchesPanel;
	public GameObject leaguePlayersContent;
	public GameObject NewNotIcon;
	public GameObject loadingPanel;
	public GameObject AvatarControllerObject;
	public GameObject leagueRequestPanel;
	public GameObject leagueRequestLoadingPanel;
	public GameObject matchRequestPanel;
	public GameObject matchRequestLoadingPanel;
	public GameObject playerRequestPanel;
	public GameObject playerRequestLoadingPanel;
	public GameObject messagesLoadingPanel;
	public GameObject updatesLoadingPanel;
	public GameObject tournametsLoadingPanel;
	public GameObject messageTextPanel;
	public GameObject updateTextPanel;
	public GameObject updateTextContent;
	public GameObject updateTextObject;
	public GameObject tournamentTextPanel;
	public GameObject activeMatchesObject;
	public GameObject finishedMatchesObject;
	public GameObject ONController;
	public GameObject liveMatchPlayerProfilePanel;
	public GameObject infoPanel;
	public GameObject liveMatchLoadingPanel;
	
	public Text NewNotText;
	public Text DisplaynameText;
	public Text MoneyText;
	public Text CityText;
	public Text Me_DisplaynameText;
	public Text messageText;
	public Text tournamentInfoText;
	public Text leagueNameText;
	public Text leaguePlayerLevelText;
	public Text leagueScoreText;
	public Text leagueApplyDisplaynameText;
	public Text infoText;
	public Text liveMatchCityText;
	public Text liveMatchPriceText;
	public Text liveMatchPanelUsernameText;

	public Button matchPanelDeclineButton;
	public Button matchPanelAcceptButton;
	public Button leaguePanelDeclineButton;
	public Button leaguePanelAcceptButton;
	public Button playerProfileAcceptButton;
	public Button playerProfileDeclineButton;

	public Color enabledColor;
	public Color disabledColor;

	public Text[] liveMatchPUPTexts;
	public Text[] PUPTexts;
	public Text[] leagueApplyPUPTexts;
	public Text[] leaguePUPTexts;
	public Button[] TopPanelButtons;

	public Sprite[] emblemList;

	public Image liveMatchPanelAvatarImage;
	public Image matchRequestAvatarImage;
	public Image defaultAvatarImage;
	public Image socialAvatarImage;
	public Image leagueEmblem;
	public Image leagueApplyAvatarImage;

	public GameObject[] notificationPanels;
	public GameObject[] notificationPrefabs;
	public GameObject[] leagueUsers;

	public MainMenuController mController;
	public OnlinePanelController oController;

	GameObject whooshSound;
	GameObject clickSound;
	GameObject positiveSound;
	/// <summary>
	/// Raw '*'-split player records from the last league fetch, one per league member.
	/// </summary>
	string[] playerArray;

	/// <summary>
	/// Endpoint for every notification request; set once in Awake. The "Selecter" field picks the
	/// server-side action.
	/// </summary>
	string SetNotificationURL;
	string SetLobbyURL;
	
	string downloadImageUrl;
	string UserID;
	string otherUserID;
	/// <summary>
	/// Latest raw notification list from either a poll or a tab load. Accept and decline split it
	/// again on '*' and send the entry at the clicked index back as "OldVal".
	/// </summary>
	string requestData;
	/// <summary>
	/// Maps each parsed notification index to the sibling index its row took under messagesPanel,
	/// so a handled entry's row can be hidden by index.
	/// </summary>
	int[] childPlaces;
	/// <summary>
	/// PlayerPrefs key, "PlayerData" plus the user id, that holds the last notification list the
	/// user opened. It is set during a poll, so MessagesFunction depends on at least one poll
	/// having run.
	/// </summary>
	string dataKey;
	string thisPlayerTitle;
	string otherPlayerTitle;
	/// <summary>
	/// Requester's stats string from the match-request reply, passed on to the match when the
	/// request is accepted.
	/// </summary>
	string me_StatsVal;
	/// <summary>
	/// Lobby and player ids of the live-match offer now on screen, kept for AcceptLiveMatch and
	/// DeclineLiveMatch.
	/// </summary>
	string lastGatheredLobbyID;
	string lastGatheredLiveMatchPlayerID;

	/// <summary>
	/// Loop condition of RequestListener; clearing it ends the loop at its next 3-second check.
	/// </summary>
	bool isListen;
	/// <summary>
	/// Set while an accept or decline is in flight, so a repeated click on the same panel does
	/// nothing.
	/// </summary>
	bool isTriggered;
	/// <summary>
	/// Set while a detail panel is open, so a click on another notification row is ignored until a
	/// Close method or a decline clears it.
	/// </summary>
	bool isViewed;

	int entryPrice;
	int playerCounter;
	/// <summary>
	/// Tab currently shown; -1 means none, which forces NotificationFunction to reload even tab 0.
	/// </summary>
	int lastPanelID = -1;
	/// <summary>
	/// Running sums of the first three stats over league players; SetLeaguePlayersData turns them
	/// into averages in place.
	/// </summary>
	int[] PUPValuesAverage = new int[3];
	
	/// <summary>
	/// The local player's avatar: the social image if it has a sprite, otherwise the default one.
	/// Refreshed when the drawer opens and before a live match starts.
	/// </summary>
	Sprite avatarSprite;

	/// <summary>
	/// Handles kept so running requests can be stopped when tabs switch or panels close.
	/// </summary>
	Coroutine rListener, matchCor, pProfileCor, activeMatchesCor, finishedMatchesCor, generalMessagesCor, leagueCor;

	AudioController audioCont;
	AllData dataObj;

	/// <summary>
	/// URLs are read in Awake so they are set before Start or any public call can start a request.
	/// </summary>
	void Awake()
	{
		SetLobbyURL = URLData.GetURL(1);
		SetNotificationURL = URLData.GetURL(7);
		downloadImageUrl = URLData.GetURL(6);
    }
    
	/// <summary>
	/// Finds the shared audio controller by tag and keeps three sound prefabs, which playSound
	/// clones for each effect.
	/// </summary>
	void Start()
	{
		audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
		clickSound = audioCont.GetAudio(0);
		whooshSound = audioCont.GetAudio(1);
		positiveSound = audioCont.GetAudio(2);
	}

	/// <summary>
	/// Builds one message row per notification in a '*'-separated list. Each entry is
	/// ':'-separated, with a type code first and then one or two values. An empty or null reply
	/// only hides the loading panel.
	/// </summary>
	void SetAllNotificationValues(string data)
	{
		if (data == string.Empty || data == null)
		{
			loadingPanel.SetActive(false);
			return;
		}

		requestData = data;
		// A list ending in '*' splits with an empty last element, which the loop bound skips. For
		// example "0:12*3:Bob*" gives three parts, of which two are parsed.
		string[] getData = data.Split('*');
		childPlaces = new int[getData.Length];
		RectTransform messageContainer = messagesPanel.GetComponent<RectTransform>();

		// Before the row is created, the current child count is the sibling index the row will
		// get, so childPlaces[i] points at it.
		for (int i = 0; i < getData.Length - 1; i++)
		{
			string[] innerArray = getData[i].Split(':');
			GameObject notificationObj = null;

			// Copied per iteration so each button lambda captures its own index rather than the
			// shared loop variable.
			int placeVal = i;
			childPlaces[i] = messagesPanel.transform.childCount;
			
			// Types 0, 1, 6, 8, 20 and 21 get a button that opens a detail panel through
			// ViewFunction with codes 0 to 5. The other types only show localized text. Types 9
			// and 10 reuse the prefabs of types 4 and 5, and unlisted types create nothing.
			switch (int.Parse(innerArray[0]))
			{
				case 0:
					notificationObj = Instantiate(notificationPrefabs[0]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => ViewFunction(0, innerArray[1], placeVal));
					break;
				case 1:
					notificationObj = Instantiate(notificationPrefabs[1]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => ViewFunction(1, innerArray[1], placeVal));
					break;
				case 2:
					notificationObj = Instantiate(notificationPrefabs[2]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					// For text-only rows the second field is a display name, placed before the
					// localized phrase, so "2:Bob" shows "Bob denied match request" in the
					// matching language.
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[1] + " " + Localization.GetEquivalent("denied match request");
					break;
				case 3: 
					notificationObj = Instantiate(notificationPrefabs[3]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[1] + " " + Localization.GetEquivalent("accepted match request");
					break;
				case 4:
					notificationObj = Instantiate(notificationPrefabs[4]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[1] + " " + Localization.GetEquivalent("denied league request");
					break;
				case 5:
					notificationObj = Instantiate(notificationPrefabs[5]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[1] + " " + Localization.GetEquivalent("accepted league request");
					break;
				case 6:
					// League-member notices are skipped unless the player is in a league (id not
					// "0") and the entry's third field equals that league id. Skipped entries add
					// no row and no height.
					if(dataObj.getLeagueID() == "0" || dataObj.getLeagueID() != innerArray[2])
						continue;
					notificationObj = Instantiate(notificationPrefabs[6]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => ViewFunction(2, innerArray[1], placeVal));
					break;
				case 7:
					notificationObj = Instantiate(notificationPrefabs[7]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					string tempVal = string.Empty;
					// The second field picks the tournament stage message; any value other than
					// "0" to "3" leaves the text empty.
					if(innerArray[1] == "0")
                    {
						tempVal = Localization.GetEquivalent("new tournament has started!");
                    }
					else if(innerArray[1] == "1")
                    {
						tempVal = Localization.GetEquivalent("semi finals have started!");
                    }
					else if(innerArray[1] == "2")
                    {
						tempVal = Localization.GetEquivalent("final match has started!");
                    }
					else if(innerArray[1] == "3")
                    {
						tempVal = Localization.GetEquivalent("tournament is over!");
                    }
					notificationObj.transform.GetChild(1).GetComponent<Text>().text = tempVal;
					break;
				case 8:
					notificationObj = Instantiate(notificationPrefabs[8]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => ViewFunction(3, innerArray[1], placeVal));
					break;
				case 9: 
					notificationObj = Instantiate(notificationPrefabs[4]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[1] + " " + Localization.GetEquivalent("denied league match request");
					break;
				case 10:
					notificationObj = Instantiate(notificationPrefabs[5]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[1] + " " + Localization.GetEquivalent("accepted league match request");
					break;
				case 11:
					notificationObj = Instantiate(notificationPrefabs[9]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Text>().text = Localization.GetEquivalent("league match has started!");
					break;
				case 12:
					notificationObj = Instantiate(notificationPrefabs[10]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					// Subtype "0" reports a disbanded league by name. Subtype "1" is a departure,
					// worded in the first person when the name equals the local display name.
					if (innerArray[1] == "0")
					{
						notificationObj.transform.GetChild(0).GetComponent<Text>().text = "'" + innerArray[2] + "' " + Localization.GetEquivalent("has been disbanded!");
					}
					else if(innerArray[1] == "1")
					{
						if(dataObj.getDisplayName() == innerArray[2])
                        {
							notificationObj.transform.GetChild(0).GetComponent<Text>().text = Localization.GetEquivalent("you left the league!");
						}
						else
                        {
							notificationObj.transform.GetChild(0).GetComponent<Text>().text = innerArray[2] + " " + Localization.GetEquivalent("has left the league!");
						}
					}
					break;
				case 20:
					notificationObj = Instantiate(notificationPrefabs[11]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => ViewFunction(4, innerArray[1], placeVal));
					break;
				case 21:
					notificationObj = Instantiate(notificationPrefabs[12]);
					notificationObj.transform.SetParent(messagesPanel.transform);
					notificationObj.transform.localScale = Vector3.one;
					notificationObj.transform.localPosition = Vector3.zero;
					notificationObj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => ViewFunction(5, innerArray[1], placeVal));
					break;
			}

			// The scroll content grows by each row's height plus 10 spacing and is pinned back to
			// the top. resetPanels restores the base height of 186.5.
			if(notificationObj != null)
			{
				messageContainer.sizeDelta = new Vector2(messageContainer.sizeDelta.x, messageContainer.sizeDelta.y + 
					notificationObj.GetComponent<RectTransform>().sizeDelta.y + 10);
				messageContainer.localPosition = new Vector2(messageContainer.localPosition.x, 0);
			}
		}
		loadingPanel.SetActive(false);
	}

	/// <summary>
	/// Sets the unread badge by comparing a polled list with the one saved when the messages tab
	/// was last opened. The count is the index of the first polled entry already present in the
	/// saved list, so entries ahead of it count as new.
	/// </summary>
	void SaveAndCheckNotificationData(string data)
	{
		requestData = data;

		// Per-user key, so two accounts on one device each keep their own seen list.
		dataKey = "PlayerData" + UserID;

		// With nothing saved, GetString returns an empty string, which splits to one element and
		// sends the code to the else branch.
		string savedData = PlayerPrefs.GetString(dataKey);
		string[] tempData = savedData.Split('*');
		string[] getData = data.Split('*');
		int indexCount = 0;

		// Example: saved "A*B*", polled "C*D*A*B*". "C" and "D" are not found, "A" is found at
		// index 2, so the badge shows 2.
		if (tempData.Length > 1)
		{
			for (int i = 0; i < getData.Length; i++)
			{
				// The shared empty tail of two lists that both end in '*' also matches, so the
				// count never exceeds the number of real polled entries.
				if (System.Array.IndexOf(tempData, getData[i]) >= 0)
				{
					indexCount = i;
					break;
				}
			}
		}
		else
		{
			// No saved list means every polled entry is new; the minus one drops the empty element
			// after the trailing '*'.
			indexCount = getData.Length - 1;
		}

		// A zero count leaves the badge as it is; the badge is hidden in OpenNotificationPanel.
		if (indexCount > 0)
		{
			NewNotIcon.SetActive(true);
			NewNotText.text = "" + indexCount;
		}
	}

	/// <summary>
	/// Fills the match-request panel from a '*' reply: other user id, name, avatar id, image id,
	/// entry price, the requester's visible stats, and the stats passed to the match.
	/// </summary>
	void SetMatchValues(string data)
	{
		string[] getData = data.Split('*');

		otherUserID = getData[0];
		DisplaynameText.text = getData[1];

		setAvatar(getData[2], getData[3], matchRequestAvatarImage);

		// Kept for StartMatchFunc when the request is accepted. MoneyText also holds the price
		// that AcceptRequest later parses.
		me_StatsVal = getData[6];

		MoneyText.text = getData[4];
		// Entry prices 80, 300 and 1000 name a city; any other price leaves CityText as it was.
		switch (int.Parse(getData[4]))
		{
			case 80:
				CityText.text = "tokyo";
				break;
			case 300:
				CityText.text = "istanbul";
				break;
			case 1000:
				CityText.text = "new york";
				break;
			default:
				break;
		}

		// Stats are ';'-separated "value:..." pairs; only the part before ':' of the first three
		// is shown.
		string[] playerStats = getData[5].Split(';');
		for (int i = 0; i < 3; i++)
		{
			string[] innerArray = playerStats[i].Split(':');
			PUPTexts[i].text = innerArray[0];
		}

		matchRequestLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Adds an ActiveMatch row per '/'-separated entry, skipping the empty part after a trailing
	/// '/', and hands each row the player's avatar, name, id and this controller so it can start
	/// its match.
	/// </summary>
	void SetActiveMatchesPanel(string data)
	{
		if (data == string.Empty || data == null)
		{
			loadingPanel.SetActive(false);
			return;
		}

		// An empty or null reply returns early above, so the split always has at least one part.
		string[] getData = data.Split('/');
		RectTransform activeMatchesContainer = activeMatchesPanel.GetComponent<RectTransform>();
		GameObject matchObj = null;

		for (int i = 0; i < getData.Length - 1; i++)
		{
			matchObj = Instantiate(activeMatchesObject);
			matchObj.transform.SetParent(activeMatchesPanel.transform);
			matchObj.transform.localScale = Vector3.one;
			matchObj.transform.localPosition = Vector3.zero;
			activeMatchesContainer.sizeDelta = new Vector2(activeMatchesContainer.sizeDelta.x, activeMatchesContainer.sizeDelta.y + 
				matchObj.GetComponent<RectTransform>().sizeDelta.y + 10);
			activeMatchesContainer.localPosition = new Vector2(activeMatchesContainer.localPosition.x, 0);
			matchObj.GetComponent<ActiveMatch>().SetData(getData[i], avatarSprite, Me_DisplaynameText.text, UserID, this, mController, loadingPanel);
		}
		loadingPanel.SetActive(false);
	}

	/// <summary>
	/// Same row-building pattern as the active matches tab, using FinishedMatches rows that get
	/// only display data.
	/// </summary>
	void SetFinishedMatches(string data)
	{
		if (data == string.Empty || data == null)
		{
			loadingPanel.SetActive(false);
			return;
		}

		string[] getData = data.Split('/');
		RectTransform finishedMatchesContainer = finishedMatchesPanel.GetComponent<RectTransform>();
		GameObject matchObj = null;

		for (int i = 0; i < getData.Length - 1; i++)
		{
			matchObj = Instantiate(finishedMatchesObject);
			matchObj.transform.SetParent(finishedMatchesPanel.transform);
			matchObj.transform.localScale = Vector3.one;
			matchObj.transform.localPosition = Vector3.zero;
			finishedMatchesContainer.sizeDelta = new Vector2(finishedMatchesContainer.sizeDelta.x, finishedMatchesContainer.sizeDelta.y +
				matchObj.GetComponent<RectTransform>().sizeDelta.y + 10);
			finishedMatchesContainer.localPosition = new Vector2(finishedMatchesContainer.localPosition.x, 0);
			matchObj.GetComponent<FinishedMatches>().SetData(getData[i], avatarSprite, Me_DisplaynameText.text);
		}
		loadingPanel.SetActive(false);
	}

	/// <summary>
	/// Parses a '/' league reply: title, emblem id, player level, '*'-separated player records,
	/// score.
	/// </summary>
	void SetLeagueValues(string data)
	{
		string[] getData = data.Split('/');

		string leagueTitle = getData[0];
		int leagueIconID = int.Parse(getData[1]);
		int leaguePlayerLevel = int.Parse(getData[2]);
		leaguePlayerLevelText.text = "" + leaguePlayerLevel;
		leagueScoreText.text = getData[4];

		// The emblem id indexes the AvatarController's league emblems, not emblemList.
		leagueEmblem.sprite = AvatarControllerObject.GetComponent<AvatarController>().getLeagueEmblem(leagueIconID);
		leagueNameText.text = leagueTitle;
		playerArray = getData[3].Split('*');
		SetLeaguePlayersData(playerArray, leagueUsers, leaguePUPTexts);
		leagueRequestLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Fills the pre-placed league user slots from '#' records (id, name, avatar id, image id,
	/// stats) and shows averaged stats for the whole league. The averages use integer division; for
	/// example 10, 20 and 35 with three players give 65 / 3 = 21.
	/// </summary>
	void SetLeaguePlayersData(string[] _playerArray, GameObject[] _leagueUsers, Text[] _pupTexts)
	{
		playerCounter = 0;
		for (int i = 0; i < 3; i++)
		{
			PUPValuesAverage[i] = 0;
		}
		for (int i = 0; i < _playerArray.Length - 1; i++)
		{
			string[] temp = _playerArray[i].Split('#');
			// The first record's id becomes otherUserID, which the league accept and decline calls
			// send as the other user.
			if(i == 0)
            {
				otherUserID = temp[0];
			}
			_leagueUsers[i].transform.GetChild(0).GetComponent<Text>().text = temp[1];
			setAvatar(temp[2], temp[3], _leagueUsers[i].transform.GetChild(1).GetComponent<Image>());
			SetLeaguePUPData(temp[4]);
			_leagueUsers[i].SetActive(true);
			RectTransform leaguePlayersContainer = leaguePlayersContent.GetComponent<RectTransform>();
			// Each shown slot adds 92 units to the scroll content; ResetLeagueRequestPanel puts it
			// back to 114.
			leaguePlayersContainer.sizeDelta = new Vector2(leaguePlayersContainer.sizeDelta.x, leaguePlayersContainer.sizeDelta.y + 92);
			leaguePlayersContainer.localPosition = new Vector2(leaguePlayersContainer.localPosition.x, 0);
		}
		for (int j = 0; j < 3; j++)
		{
			PUPValuesAverage[j] /= playerCounter;
			_pupTexts[j].text = "" + PUPValuesAverage[j];
		}
	}

	/// <summary>
	/// Counts one player and adds the first field of each of that player's three stats to the
	/// running sums.
	/// </summary>
	void SetLeaguePUPData(string data)
	{
		playerCounter++;

		string[] getData = data.Split(';');
		for (int i = 0; i < 3; i++)
		{
			string[] innerArray = getData[i].Split(':');
			PUPValuesAverage[i] += int.Parse(innerArray[0]);
		}
	}

	/// <summary>
	/// Fills the league-application panel from a '*' reply: name, avatar id, image id, stats.
	/// </summary>
	void SetPlayerProfileData(string data)
	{
		string[] getData = data.Split('*');

		leagueApplyDisplaynameText.text = getData[0];

		setAvatar(getData[1], getData[2], leagueApplyAvatarImage);

		string[] playerStats = getData[3].Split(';');
		for (int i = 0; i < 3; i++)
		{
			string[] innerArray = playerStats[i].Split(':');
			leagueApplyPUPTexts[i].text = innerArray[0];
		}

		playerRequestLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Type 2 fills the tournament text panel and type 3 builds the updates list; other types do
	/// nothing. The reply holds two language versions split by '#'.
	/// </summary>
	void SetGeneralMessagesData(int type, string data)
	{
		string[] getData = data.Split('#');
		if (type == 2)
		{
			// The second version is used only when the system language is Turkish; every other
			// language gets the first.
			if(Application.systemLanguage == SystemLanguage.Turkish)
            {
				tournamentInfoText.text = getData[1];
			}
			else
            {
				tournamentInfoText.text = getData[0];
			}
			tournametsLoadingPanel.SetActive(false);
		}
		else if (type == 3)
		{
			string readData = string.Empty;
			if (Application.systemLanguage == SystemLanguage.Turkish)
			{
				readData = getData[1];
			}
			else
			{
				readData = getData[0];
			}

			// Each '*'-separated line becomes its own text object. The container grows by each
			// object's height, with no spacing, from the 155.5 base set in
			// resetGeneralMessagesPanels.
			string[] innerText = readData.Split('*');
			RectTransform textContainer = updateTextContent.GetComponent<RectTransform>();
			GameObject textObj = null;
			for (int i = 0; i < innerText.Length; i++)
			{
				textObj = Instantiate(updateTextObject);
				textObj.transform.SetParent(updateTextContent.transform);
				textObj.transform.localScale = Vector3.one;
				textObj.transform.localPosition = Vector3.zero;
				textObj.GetComponent<Text>().text = innerText[i];
				textContainer.sizeDelta = new Vector2(textContainer.sizeDelta.x, textContainer.sizeDelta.y + 
					textObj.GetComponent<RectTransform>().sizeDelta.y);
				textContainer.localPosition = new Vector2(textContainer.localPosition.x, 0);
			}
			updatesLoadingPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Plays one sound effect by cloning its prefab: "click", "whoosh" or "positiveClick".
	/// </summary>
	void playSound(string val)
	{
		// A stored volume of exactly 0, also the default when the key was never saved, plays
		// nothing.
		if (PlayerPrefs.GetFloat("SFXValue") == 0)
		{
			return;
		}

		GameObject go = null;
		switch (val)
		{
			case "click":
				go = clickSound;
				break;
			case "whoosh":
				go = whooshSound;
				break;
			case "positiveClick":
				go = positiveSound;
				break;
			default:
				break;
		}
		// Each call creates a separate clone, so the click and whoosh pairs used across this class
		// overlap instead of cutting each other off.
		GameObject audioObj = Instantiate(go);
        audioObj.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
		// The clone is removed after 2 seconds, which bounds how long any effect plays.
		Destroy(audioObj, 2);
	}

	/// <summary>
	/// Avatar id "0" means a downloaded image named imageID.png, or built-in avatar 0 when the
	/// image id is "nope". Any other id indexes the built-in avatars.
	/// </summary>
	void setAvatar(string _avatarID, string imageID, Image img)
	{
		// Downloads finish later, so the image keeps its old sprite until the request completes.
		if (_avatarID == "0")
		{
			if(imageID != "nope")
            {
				StartCoroutine(downloadImg((imageID + ".png"), img));
			}
			else
            {
				img.sprite = AvatarControllerObject.GetComponent<AvatarController>().getAvatar(0);
			}
		}
		else
		{
			int avatarID = int.Parse(_avatarID);
			img.sprite = AvatarControllerObject.GetComponent<AvatarController>().getAvatar(avatarID);
		}
	}

	/// <summary>
	/// Clears the three tab lists and restores each scroll content to a height of 186.5 at the top.
	/// </summary>
	void resetPanels()
	{
		RectTransform messageContainer = messagesPanel.GetComponent<RectTransform>();
		RectTransform activeMatchesContainer = activeMatchesPanel.GetComponent<RectTransform>();
		RectTransform finishedMatchesContainer = finishedMatchesPanel.GetComponent<RectTransform>();
		messageContainer.sizeDelta = new Vector2(messageContainer.sizeDelta.x, 186.5f);
		messageContainer.localPosition = new Vector2(messageContainer.localPosition.x, 0);
		activeMatchesContainer.sizeDelta = new Vector2(activeMatchesContainer.sizeDelta.x, 186.5f);
		activeMatchesContainer.localPosition = new Vector2(activeMatchesContainer.localPosition.x, 0);
		finishedMatchesContainer.sizeDelta = new Vector2(finishedMatchesContainer.sizeDelta.x, 186.5f);
		finishedMatchesContainer.localPosition = new Vector2(finishedMatchesContainer.localPosition.x, 0);

		// Destroy removes objects only at the end of the frame, so childCount stays constant and
		// this forward loop reaches every child.
		for (int i = 0; i < messagesPanel.transform.childCount; i++)
		{
			Destroy(messagesPanel.transform.GetChild(i).gameObject);
		}
		for (int i = 0; i < activeMatchesPanel.transform.childCount; i++)
		{
			Destroy(activeMatchesPanel.transform.GetChild(i).gameObject);
		}
		for (int i = 0; i < finishedMatchesPanel.transform.childCount; i++)
		{
			Destroy(finishedMatchesPanel.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Also shows the three loading panels again, so the next general message opens in its loading
	/// state.
	/// </summary>
	void resetGeneralMessagesPanels()
	{
		RectTransform textContainer = updateTextContent.GetComponent<RectTransform>();
		textContainer.sizeDelta = new Vector2(textContainer.sizeDelta.x, 155.5f);
		textContainer.localPosition = new Vector2(textContainer.localPosition.x, 0);

		messagesLoadingPanel.SetActive(true);
		updatesLoadingPanel.SetActive(true);
		tournametsLoadingPanel.SetActive(true);

		for (int i = 0; i < updateTextContent.transform.childCount; i++)
		{
			Destroy(updateTextContent.transform.GetChild(i).gameObject);
		}
		tournamentInfoText.text = "-";
		messageText.text = "-";
	}

	void ResetMatchRequestPanel()
	{
		otherUserID = string.Empty;
		DisplaynameText.text = "-";
		matchRequestAvatarImage.sprite = null;
		MoneyText.text = "-";
		CityText.text = "-";
		for (int i = 0; i < 3; i++)
		{
			PUPTexts[i].text = "-";
		}
	}

	/// <summary>
	/// Only hides the slots and resets the height; the slot texts keep their old values until the
	/// next fill.
	/// </summary>
	void ResetLeagueRequestPanel()
	{
		for (int i = 0; i < leagueUsers.Length; i++)
		{
			leagueUsers[i].SetActive(false);
		}
		RectTransform leaguePlayersContainer = leaguePlayersContent.GetComponent<RectTransform>();
		leaguePlayersContainer.sizeDelta = new Vector2(leaguePlayersContainer.sizeDelta.x, 114);
		leaguePlayersContainer.localPosition = new Vector2(0, 0);
	}

	/// <summary>
	/// Loads the messages list and marks the current list as seen. The saved value is the
	/// requestData held at call time, which is the last polled list, because the new request has
	/// not answered yet.
	/// </summary>
	void MessagesFunction()
	{
		StartCoroutine(SetNotificationCount(1));
		PlayerPrefs.SetString(dataKey, requestData);
	}

	void ActiveMatchesFunction()
	{
		activeMatchesCor = StartCoroutine(GetActiveMatches(6));
	}

	void FinishedMatchesFunction()
	{
		finishedMatchesCor = StartCoroutine(GetFinishedMatches(7));
	}

	/// <summary>
	/// Hands a started match to the lobby data. The pot passed on is twice the entry price, so a
	/// 300 entry gives 600.
	/// </summary>
	public void StartMatchFunc(string _lobbyID, string _userID, string _otherUserID, string _thisPlayerTitle,
		string _otherPlayerTitle, string user1Name, string user2Name, string userStats, int _entryPrice, Sprite me_Avatar, Sprite other_Avatar, bool isTournament, bool isLeagueMatch)
	{
		dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
		dataObj.setAvatars(me_Avatar, other_Avatar);
		dataObj.setPlayerStats(userStats);
		ONController.GetComponent<LobbyData>().SetDisplayNames(user1Name, user2Name);
		ONController.GetComponent<LobbyData>().SetStartedTBValues(_lobbyID, _userID, _otherUserID, _thisPlayerTitle, _otherPlayerTitle, _entryPrice * 2, 1, isTournament, isLeagueMatch);
	}

	/// <summary>
	/// Switches to tab 0, 1 or 2: it colours the top buttons, shows that panel, clears all lists
	/// and starts that tab's load.
	/// </summary>
	public void NotificationFunction(int id)
	{
		// A click on the tab already shown is ignored, so its list is not cleared and fetched
		// again.
		if (lastPanelID == id)
			return;

		playSound("click");
		playSound("whoosh");

		lastPanelID = id;

		resetPanels();
		ResetMatchRequestPanel();

		loadingPanel.SetActive(true);

		// Stops earlier loads so a late reply cannot add rows to a list that was just cleared.
		if (rListener != null)
			StopCoroutine(rListener);
		if (activeMatchesCor != null)
			StopCoroutine(activeMatchesCor);
		if (finishedMatchesCor != null)
			StopCoroutine(finishedMatchesCor);

		for (int i = 0; i < 3; i++)
		{
			if (id != i)
			{
				TopPanelButtons[i].GetComponent<Image>().color = disabledColor;
				notificationPanels[i].SetActive(false);
			}
			else
			{
				TopPanelButtons[i].GetComponent<Image>().color = enabledColor;
				notificationPanels[i].SetActive(true);
			}
		}
		switch (id)
		{
			case 0:
				MessagesFunction();
				break;
			case 1:
				ActiveMatchesFunction();
				break;
			case 2:
				FinishedMatchesFunction();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Opens the drawer and always reloads the messages tab. The poll is stopped while the drawer
	/// is open and the badge is hidden.
	/// </summary>
	public void OpenNotificationPanel()
	{
		playSound("click");
		playSound("whoosh");

		notificationPanel.GetComponent<Animator>().SetTrigger("openPanel");

		dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();

		if(socialAvatarImage.sprite != null)
        {
			avatarSprite = socialAvatarImage.sprite;
		}
		else
        {
			avatarSprite = defaultAvatarImage.sprite;
		}

		StopRequestListener();
		// Reset so NotificationFunction(0) is not skipped when tab 0 was the last tab shown.
		lastPanelID = -1;
		NotificationFunction(0);
		NewNotIcon.SetActive(false);
	}

	/// <summary>
	/// Polling restarts with the user id saved by the last StartRequestListener call.
	/// </summary>
	public void CloseNotificationPanel()
	{
		playSound("click");
		playSound("whoosh");
		notificationPanel.GetComponent<Animator>().SetTrigger("closePanel");
		StartRequestListener(UserID);
	}

	/// <summary>
	/// Stops the match-value request so a late reply cannot refill the panel after it is cleared,
	/// then puts the panel back in its loading state.
	/// </summary>
	public void CloseMatchRequestPanel()
	{
		playSound("click");
		playSound("whoosh");
		StopCoroutine(matchCor);
		ResetMatchRequestPanel();
		matchRequestPanel.SetActive(false);
		matchRequestLoadingPanel.SetActive(true);
		isTriggered = false;
		isViewed = false;
	}

	public void CloseLeagueRequestPanel()
	{
		playSound("click");
		playSound("whoosh");
		leagueRequestPanel.SetActive(false);
		isTriggered = false;
		isViewed = false;
	}

	public void CloseLeagueApplyRequestPanel()
	{
		playSound("click");
		playSound("whoosh");
		playerRequestPanel.SetActive(false);
		isTriggered = false;
		isViewed = false;
	}

	public void CloseGeneralMessagesPanel(GameObject go)
	{
		playSound("click");
		playSound("whoosh");
		StopCoroutine(generalMessagesCor);
		resetGeneralMessagesPanels();
		go.SetActive(false);
		isViewed = false;
	}

	/// <summary>
	/// Must run before any request that sends UserID, because that field is set only here.
	/// </summary>
	public void StartRequestListener(string _userID)
	{
		UserID = _userID;
		isListen = true;
		rListener = StartCoroutine(RequestListener());
	}

	public void StopRequestListener()
	{
		isListen = false;
		StopCoroutine(rListener);
	}

	public void SetNotificationPanels(int panelID)
	{
		switch (panelID)
		{
			case 0:
				break;
			case 1:
				break;
			case 2:
				break;
		}
	}

	/// <summary>
	/// Handles an accept button on a detail panel. The clicked entry's raw text is sent back so the
	/// server can match it, and its row is hidden right away. Only case 0 leaves isTriggered set;
	/// it is cleared when a detail panel is opened or closed.
	/// </summary>
	public void AcceptFunction(int _switch, string id, int place)
	{
		if (isTriggered)
			return;

		playSound("click");
		playSound("whoosh");

		isTriggered = true;

		// Case 0 is a match request, case 1 a league invite, case 2 a player asking to join the
		// player's league, and case 3 a league match request.
		switch (_switch)
		{
			case 0:
				string[] defaultData = requestData.Split('*');
				matchCor = StartCoroutine(AcceptRequest(5, id, defaultData[place]));
				// childPlaces maps the entry index to the row's sibling index; the row is hidden,
				// not destroyed, so later indexes stay valid.
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
                loadingPanel.SetActive(true);
				break;
			case 1:
				string[] leagueData = requestData.Split('*');
				// The invite's league id is sent as ValID and the player's current league id as
				// UserLeagueID. otherUserID comes from the first player in the league reply.
				leagueCor = StartCoroutine(AcceptLeagueRequest(12, id, dataObj.getLeagueID(), otherUserID, leagueData[place]));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				leagueRequestPanel.SetActive(false);
				isTriggered = false;
				isViewed = false;
				break;
			case 2:
				string[] playerData = requestData.Split('*');
				// Here ValID is the player's own league, UserLeagueID is "0", and the applicant's
				// id goes in OtherUserID.
				leagueCor = StartCoroutine(AcceptLeagueRequest(122, dataObj.getLeagueID(), "0", id, playerData[place]));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				playerRequestPanel.SetActive(false);
				isTriggered = false;
				isViewed = false;
				break;
			case 3:
				string[] leagueMatchData = requestData.Split('*');
				leagueCor = StartCoroutine(AcceptLeagueMatchRequest(15, dataObj.getLeagueID(), id, leagueMatchData[place], otherUserID));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				leagueRequestPanel.SetActive(false);
                isTriggered = false;
				isViewed = false;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Opens the detail panel for a notification row and wires its accept and decline buttons to
	/// that entry's id and index. Listeners are cleared first so one click never fires the handlers
	/// of earlier entries.
	/// </summary>
	public void ViewFunction(int _switch, string id, int place)
	{
		if (isViewed)
			return;

		isViewed = true;
		// Clearing isTriggered re-enables accept and decline for the newly opened entry.
		isTriggered = false;

		playSound("click");
		playSound("whoosh");

		switch (_switch)
		{
			case 0:
				matchPanelAcceptButton.onClick.RemoveAllListeners();
				matchPanelDeclineButton.onClick.RemoveAllListeners();
				matchCor = StartCoroutine(GetMatchValues(3, id));
				matchPanelDeclineButton.onClick.AddListener(() => DeclineFunction(0, id, place));
				matchPanelAcceptButton.onClick.AddListener(() => AcceptFunction(0, id, place));
				matchRequestPanel.SetActive(true);
				break;
			case 1:
				ResetLeagueRequestPanel();
				leaguePanelDeclineButton.onClick.RemoveAllListeners();
				leaguePanelAcceptButton.onClick.RemoveAllListeners();
				// The league id from the notification is also handed to the coroutine so a
				// disbanded league can be declined automatically.
				leagueCor = StartCoroutine(GetLeagueValues(10, id, place));
				leaguePanelDeclineButton.onClick.AddListener(() => DeclineFunction(1, id, place));
				leaguePanelAcceptButton.onClick.AddListener(() => AcceptFunction(1, id, place));
				leagueRequestPanel.SetActive(true);
				leagueRequestLoadingPanel.SetActive(true);
				break;
			case 2:
				playerProfileDeclineButton.onClick.RemoveAllListeners();
				playerProfileAcceptButton.onClick.RemoveAllListeners();      
				pProfileCor = StartCoroutine(GetPlayerValues(14, id));
				playerProfileDeclineButton.onClick.AddListener(() => DeclineFunction(2, id, place));
				playerProfileAcceptButton.onClick.AddListener(() => AcceptFunction(2, id, place));
				playerRequestLoadingPanel.SetActive(true);
				playerRequestPanel.SetActive(true);
				break;
			case 3:
				leaguePanelDeclineButton.onClick.RemoveAllListeners();
				leaguePanelAcceptButton.onClick.RemoveAllListeners();
				leagueCor = StartCoroutine(GetLeagueValues(10, id, place));
				leaguePanelDeclineButton.onClick.AddListener(() => DeclineFunction(3, id, place));
				leaguePanelAcceptButton.onClick.AddListener(() => AcceptFunction(3, id, place));
				leagueRequestPanel.SetActive(true);
				leagueRequestLoadingPanel.SetActive(true);
				break;
			case 4:
				// Codes 4 and 5 ask for the same general message request and differ only in how
				// the reply is shown: tournament text (type 2) or an updates list (type 3).
				generalMessagesCor = StartCoroutine(GetGeneralMessages(8, id, 2));
				tournamentTextPanel.SetActive(true);
				break;
			case 5:
				generalMessagesCor = StartCoroutine(GetGeneralMessages(8, id, 3));
				updateTextPanel.SetActive(true);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Handles a decline button; it mirrors AcceptFunction but always closes the panel and clears
	/// both flags. Cases 1 and 2 send the league and user ids in swapped roles.
	/// </summary>
	public void DeclineFunction(int _switch, string id, int place)
	{
		if (isTriggered)
			return;

		playSound("click");
		playSound("whoosh");

		isTriggered = true;

		switch (_switch)
		{
			case 0:
				string[] defaultData = requestData.Split('*');
				matchCor = StartCoroutine(DeclineRequest(4, id, defaultData[place]));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				matchRequestPanel.SetActive(false);
				isTriggered = false;
				isViewed = false;
				break;
			case 1:
				string[] leagueData = requestData.Split('*');
				leagueCor = StartCoroutine(DeclineLeagueRequest(11, id, otherUserID, leagueData[place], 0));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				leagueRequestPanel.SetActive(false);
				isTriggered = false;
				isViewed = false;
				break;
			case 2:
				string[] playerData = requestData.Split('*');
				leagueCor = StartCoroutine(DeclineLeagueRequest(11, dataObj.getLeagueID(), id, playerData[place], 0));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				playerRequestPanel.SetActive(false);
				isTriggered = false;
				isViewed = false;
				break;
			case 3:
				string[] leagueMatch = requestData.Split('*');
				// League match declines use the same server code as league declines and are told
				// apart by a SwitchVal of 1.
				leagueCor = StartCoroutine(DeclineLeagueRequest(11, dataObj.getLeagueID(), otherUserID, leagueMatch[place], 1));
				messagesPanel.transform.GetChild(childPlaces[place]).gameObject.SetActive(false);
				leagueRequestPanel.SetActive(false);
				isTriggered = false;
				isViewed = false;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Hands a fixed app-scheme link to the operating system.
	/// </summary>
	public void FacebookFunction()
	{
        Application.OpenURL("fb://page/000000000000000");
    }

	/// <summary>
	/// Shows a live match offer from a '#' poll field: lobby id, entry price, player id, avatar id,
	/// image id, name, stats. Offers are ignored while a game has started.
	/// </summary>
	public void SetLiveMatchProfileData(string data)
	{
		if (!oController.GetGameStartedVal())
		{
			playSound("click");
			playSound("whoosh");
			liveMatchPlayerProfilePanel.SetActive(true);

			string[] getData = data.Split('#');

			lastGatheredLobbyID = getData[0];
			lastGatheredLiveMatchPlayerID = getData[2];
			entryPrice = int.Parse(getData[1]);
			liveMatchPanelUsernameText.text = getData[5];
			setAvatar(getData[3], getData[4], liveMatchPanelAvatarImage);

			string[] playerStats = getData[6].Split(';');
			for (int i = 0; i < 3; i++)
			{
				string[] innerArray = playerStats[i].Split(':');
				liveMatchPUPTexts[i].text = innerArray[0];
			}
			liveMatchPriceText.text = "" + entryPrice;

			// Any price other than 80 or 300 is shown as "new york", unlike SetMatchValues, which
			// leaves the city unchanged for unknown prices.
			if(entryPrice == 80)
            {
				liveMatchCityText.text = "tokyo";
			}
			else if(entryPrice == 300)
            {
				liveMatchCityText.text = "istanbul";
            }
			else
            {
				liveMatchCityText.text = "new york";
			}
		}
	}

	/// <summary>
	/// Both answers use the lobby endpoint with code 14; SwitchVal 1 accepts and 0 declines.
	/// </summary>
	public void AcceptLiveMatch()
	{
		StartCoroutine(LiveMatchReturnedVal(14, lastGatheredLiveMatchPlayerID, lastGatheredLobbyID, 1));
		liveMatchLoadingPanel.SetActive(true);
	}

	public void DeclineLiveMatch()
	{
		StartCoroutine(LiveMatchReturnedVal(14, lastGatheredLiveMatchPlayerID, lastGatheredLobbyID, 0));
		liveMatchLoadingPanel.SetActive(true);
	}

	/// <summary>
	/// Starts a fresh count poll every 3 seconds. Each poll runs as its own coroutine, so a slow
	/// reply does not delay the next tick.
	/// </summary>
	IEnumerator RequestListener()
	{
		while (isListen)
		{
			yield return new WaitForSeconds(3);
			StartCoroutine(SetNotificationCount(0));
		}
	}

	/// <summary>
	/// With val 0 the reply updates the badge and any live match offer; with any other value it
	/// fills the messages tab.
	/// </summary>
	IEnumerator SetNotificationCount(int val)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", 1);
		Form.AddField("UserID", UserID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();

		// The reply is "notifications/liveMatch". The second part is read by index, so the reply
		// must contain a '/'.
		string[] data = setData.downloadHandler.text.Trim().Split('/');
		if (val == 0)
		{
			SaveAndCheckNotificationData(data[0]);
			if(data[1] != string.Empty)
            {
				SetLiveMatchProfileData(data[1]);
            }
		}
		else
		{
			SetAllNotificationValues(data[0]);
		}
	}

	IEnumerator GetMatchValues(int chooser, string _lobby)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Lobby", _lobby);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();

		SetMatchValues(setData.downloadHandler.text.Trim());
	}

	/// <summary>
	/// A "nope!" reply means the league no longer exists; the invite is then declined through
	/// DeclineFunction and an info message is shown.
	/// </summary>
	IEnumerator GetLeagueValues(int chooser, string _leagueID, int _place)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();

        if(setData.downloadHandler.text.Trim() == "nope!")
        {
			infoText.text = Localization.GetEquivalent("league has been disbanded!");
			infoPanel.SetActive(true);
			playSound("click");
			playSound("whoosh");
			// ViewFunction cleared isTriggered before this request started, so the decline is not
			// blocked by the guard.
			DeclineFunction(1, _leagueID, _place);
		}
		else
        {
			SetLeagueValues(setData.downloadHandler.text.Trim());
		}
	}

	IEnumerator GetPlayerValues(int chooser, string _otherUserID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();

		SetPlayerProfileData(setData.downloadHandler.text.Trim());
	}

	/// <summary>
	/// Fire-and-forget: the reply is not read, and the row was already hidden by DeclineFunction.
	/// </summary>
	IEnumerator DeclineRequest(int chooser, string valID, string oldReq)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Displayname", Me_DisplaynameText.text);
		Form.AddField("UserID", UserID);
		Form.AddField("OldVal", oldReq);
		Form.AddField("ValID", valID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();
	}

	IEnumerator DeclineLeagueRequest(int chooser, string _leagueID, string _otherUserID, string oldReq, int switchVal)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Displayname", Me_DisplaynameText.text);
		Form.AddField("UserID", UserID);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("OldVal", oldReq);
		Form.AddField("SwitchVal", switchVal);
		Form.AddField("ValID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();
	}

	/// <summary>
	/// Accepts a match request. Only a "done!" reply takes the entry price from the player and
	/// starts the match. Any other reply hides the loading panel and returns, and the clicked row
	/// stays hidden.
	/// </summary>
	IEnumerator AcceptRequest(int chooser, string valID, string oldReq)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Displayname", Me_DisplaynameText.text);
		Form.AddField("UserID", UserID);
		Form.AddField("OldVal", oldReq);
		Form.AddField("ValID", valID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();

		if (setData.downloadHandler.text.Trim() != "done!")
		{
			loadingPanel.SetActive(false);
			yield break;
		}

		// The price shown on the request panel is charged as a negative amount, so "300" calls
		// setMoneyAmount(-300, 0).
		mController.setMoneyAmount((int.Parse(MoneyText.text) * -1), 0);

		// The accepting player joins as "Player2" against the requester as "Player1", using the
		// lobby id from the notification.
		StartMatchFunc(valID, UserID, otherUserID, "Player2", "Player1", Me_DisplaynameText.text, DisplaynameText.text, me_StatsVal,
			int.Parse(MoneyText.text), avatarSprite, matchRequestAvatarImage.sprite, false, false);
	}

	/// <summary>
	/// Handles both join flows: code 12 when the player accepts an invite and code 122 when the
	/// player admits an applicant. The reply "done!", "full!" or "exist!" picks the info message;
	/// any other reply shows nothing.
	/// </summary>
	IEnumerator AcceptLeagueRequest(int chooser, string _leagueID, string _userLeagueID, string _otherUserID, string oldReq)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Displayname", Me_DisplaynameText.text);
		Form.AddField("UserID", UserID);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("OldVal", oldReq);
		Form.AddField("UserLeagueID", _userLeagueID);
		Form.AddField("ValID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();


		string setVal = setData.downloadHandler.text.Trim();
		if (setVal == "done!")
		{
			infoPanel.SetActive(true);
			playSound("click");
			playSound("whoosh");
			if(chooser == 12)
			{
				infoText.text = Localization.GetEquivalent("you joined to league!");
			}
			else if (chooser == 122)
			{
				infoText.text = Localization.GetEquivalent("player joined to league!");
			}
			// On success the league id sent as ValID is stored as the player's league. For code
			// 122 that is the player's own league id.
			dataObj.SetLeagueData(_leagueID);
		}
		else if (setVal == "full!")
		{
			infoPanel.SetActive(true);
			infoText.text = Localization.GetEquivalent("league is full!");
			playSound("click");
			playSound("whoosh");
		}
		else if (setVal == "exist!")
		{
			infoPanel.SetActive(true);
			playSound("click");
			playSound("whoosh");
			if (chooser == 12)
			{
				infoText.text = Localization.GetEquivalent("you already in an other league!");
			}
			else if (chooser == 122)
			{
				infoText.text = Localization.GetEquivalent("player already in an other league!");
			}
		}
    }

	/// <summary>
	/// Only sends the acceptance; the reply is not read and no match is started here.
	/// </summary>
	IEnumerator AcceptLeagueMatchRequest(int chooser, string _leagueID, string _otherLeagueID, string oldReq, string _otherUserID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("UserLeagueID", _otherLeagueID);
		Form.AddField("UserID", UserID);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("OldVal", oldReq);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return setData.SendWebRequest();
	}

	/// <summary>
	/// Loads the active matches tab; the coroutine is tracked so switching tabs can stop it before
	/// its reply arrives.
	/// </summary>
	IEnumerator GetActiveMatches(int chooser)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", UserID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest getData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return getData.SendWebRequest();

		SetActiveMatchesPanel(getData.downloadHandler.text.Trim());
	}

	IEnumerator GetFinishedMatches(int chooser)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", UserID);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest getData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return getData.SendWebRequest();

		SetFinishedMatches(getData.downloadHandler.text.Trim());
	}

	/// <summary>
	/// The type only affects how the reply is shown; the request is the same for tournament and
	/// update messages.
	/// </summary>
	IEnumerator GetGeneralMessages(int chooser, string id, int type)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("ValID", id);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest getData = UnityWebRequest.Post(SetNotificationURL, Form);
		yield return getData.SendWebRequest();

		SetGeneralMessagesData(type, getData.downloadHandler.text.Trim());
	}

	/// <summary>
	/// Sends the answer to a live match offer and acts only on a reply whose first '#' field is
	/// "done!". Any other reply just hides the loading panel and leaves the offer open.
	/// </summary>
	IEnumerator LiveMatchReturnedVal(int chooser, string _otherUserID, string _lobby, int _switch)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", UserID);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("Lobby", _lobby);
		Form.AddField("SwitchVal", _switch);
		Form.AddField("Token", TokenGenerator.token);
		UnityWebRequest setData = UnityWebRequest.Post(SetLobbyURL, Form);
		yield return setData.SendWebRequest();

		string gatheredData = setData.downloadHandler.text.Trim();
		string[] gatheredArray = gatheredData.Split('#');

		if (gatheredArray[0] == "done!")
		{
			// On decline the offer panel closes and the stored ids are cleared, so a later accept
			// sends empty ids rather than the old lobby.
			if (_switch == 0)
			{
				playSound("click");
				playSound("whoosh");
				liveMatchPlayerProfilePanel.SetActive(false);
				liveMatchLoadingPanel.SetActive(false);
				lastGatheredLiveMatchPlayerID = string.Empty;
				lastGatheredLobbyID = string.Empty;
			}
			else
			{
				// The avatar is chosen again because the offer can arrive without the drawer ever
				// being opened, which is where it is otherwise set.
				if (socialAvatarImage.sprite != null)
				{
					avatarSprite = socialAvatarImage.sprite;
				}
				else
				{
					avatarSprite = defaultAvatarImage.sprite;
				}
				// The second '#' field of the reply is passed as the stats for the match; the
				// price is the one parsed from the offer.
				oController.StartLeagueLiveMatch(lastGatheredLobbyID, UserID, lastGatheredLiveMatchPlayerID, "Player2", "Player1", Me_DisplaynameText.text, liveMatchPanelUsernameText.text,
					gatheredArray[1], entryPrice, avatarSprite, liveMatchPanelAvatarImage.sprite);
			}
		}
		else
		{
			liveMatchLoadingPanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Downloads a PNG avatar and shows it on the given image once the request completes.
	/// </summary>
	IEnumerator downloadImg(string filename, Image img)
	{
		var dURL = downloadImageUrl + filename;
		// The 1x1 texture is only a placeholder; it is replaced by the downloaded texture.
		Texture2D texture = new Texture2D(1, 1);
		UnityWebRequest www = UnityWebRequestTexture.GetTexture(dURL);
		yield return www.SendWebRequest();
		texture = DownloadHandlerTexture.GetContent(www);
		// The sprite covers the whole texture with a centred pivot, so any image size fits.
		Sprite image = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		img.sprite = image;
	}
}
