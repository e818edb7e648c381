/*
 * Runs the league screens of a Unity menu: creating a league, showing your own league and its
 * members, searching players and leagues, the leaderboard, league-versus-league matches, an
 * eight-slot tournament bracket and one-on-one live match requests. Most coroutines post a form
 * with a "Selecter" code and a token to one of four server endpoints, then hand the trimmed text
 * reply to a private parser that splits it on '/', '*', '#', ':' or ';' and fills rows, texts and
 * buttons. OpenLeaguePanel has to run first, because it looks up dataObj, leagueID, userID and
 * myLevel, and later lookups need the member IDs and rows that SetLeagueData fills. Tournament,
 * match-result, kick and live-match code finds people by searching thisLeaguePlayerIDs and reading
 * the leagueUsers row at the same index, so those two arrays must stay in the same order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Public methods are UI callbacks that check input and start a coroutine; the private set/parse
/// methods run when a reply arrives and rebuild the matching panel.
/// </summary>
public class LeagueController : MonoBehaviour
{
	public GameObject leaguePanel;
	public GameObject yourLeaguePanel;
	public GameObject createLeaguePanel;
	public GameObject leagueExistPanel;
	public GameObject leagueLeaderboardPanel;
	public GameObject searchLeaguePanel;
	public GameObject leagueEmblemPanel;
	public GameObject leagueProfilePanel;
	public GameObject addPlayerPanel;
	public GameObject playerProfilePanel;
	public GameObject leaderPanelButton;
	public GameObject leaveLeagueButton;
	public GameObject create_AvailableText;
	public GameObject create_ExistText;
	public GameObject addPlayerButton;
	public GameObject startTournamentButton;
	public GameObject searchPlayerObject;
	public GameObject searchLeagueObject;
	public GameObject playerSearchButton;
	public GameObject leagueSearchButton;
	public GameObject searchErrorText;
	public GameObject leagueSearchErrorText;
	public GameObject InviteViewButtons;
	public GameObject LeaderViewButtons;
	public GameObject MemberViewButtons;
	public GameObject searchedLeagueApplyButton;
	public GameObject searchedLeagueMatchButton;
	public GameObject searchedLeagueFromMatchesButtons;
	public GameObject GamePanel;
	public GameObject tournamentPanel;
	public GameObject leagueMatchesPanel;
	public GameObject liveMatchPlayerProfile;
	public GameObject leagueMatchResultsPanel;
	public GameObject changeLeaguenamePanel;
	public GameObject disbandLeaguePanel;
	public GameObject kickPlayerPanel;
	public GameObject leagueSettingsPanel;
	public GameObject infoPopUp;
	public GameObject enterTournamentMatchButton;
	public GameObject findMatchPanel;
	public GameObject matchesPanel;

	[Space(15)]
	[Header("LoadingPanels")]
	public GameObject leagueMainLoadingPanel;
	public GameObject searchLeagueLoadingPanel;
	public GameObject searchedLeagueProfileLoadingPanel;
	public GameObject searchPlayersLoadingPanel;
	public GameObject searchedPlayerProfileLoadingPanel;
	public GameObject leagueMatchesLoadingPanel;
	public GameObject leagueMatchResultsLoadingPanel;
	public GameObject leagueRanksLoadingPanel;
	public GameObject tournamentPanelLoadingPanel;

	[Space(15)]
	[Space(15)]
	[Header("ScrollContents")]
	public GameObject leaguePanelPlayersContent;
	public GameObject searchedLeaguePanelPlayersContent;
	public GameObject searchedPlayersContent;
	public GameObject searchedLeagueContent;
	public GameObject leagueMatchesContent;
	public GameObject matchResultsPlayersContent;
	public GameObject leagueRankContent;

	[Space(15)]
	public Button createLeagueButton;
	public Button newLeagueNameButton;
	public Button avatarButton;
	public Button findMatchButton;
	public Button matchesButton;
	public Text infoPopUpText;
	public Text playerProfileUsernameText;
	public Text liveMatchUsernameText;
	public Text leagueNameText;
	public Text create_LeagueLevelText;
	public Text leagueProfileRequiredLevelText;
	public Text leagueProfileScoreText;
	public Text leagueProfileLeagueNameText;
	public Text levelText;
	public Text matchResultLeagueNameText;
	public Text matchResultScoreText;
	public Text kickPlayerPanelText;
	public Text thisLeagueLevelText;
	public Text thisLeagueScoreText;
	public Image socialAvatarImage;
	public Image defaultAvatarImage;
	public Image leagueEmblem;
	public Image playerProfileAvatarImage;
	public Image liveMatchAvatarImage;
	public Image leagueProfileEmblemImage; 
	public Image matchResultEmblem;
	public Sprite selectSprite;
	public Sprite unSelectSprite;
	public Color deSelectTextColor;
	public Color enabledColor;
	public Color disabledColor;
	/// <summary>
	/// Member rows of your own league, in the same order as thisLeaguePlayerIDs and playerArray;
	/// child 0 holds the name Text, child 1 the avatar Image, and child 3 is hidden on the current
	/// user's row.
	/// </summary>
	public GameObject[] leagueUsers;
	/// <summary>
	/// Member rows of a league opened from search or from a match search, with the same child
	/// layout as leagueUsers.
	/// </summary>
	public GameObject[] leagueProfileLeagueUsers;
	public GameObject[] gameModes;
	/// <summary>
	/// Bracket slots: slot 2*i+j holds player j of bracket pair i, so pairs 0-3 fill slots 0-7,
	/// pairs 4 and 5 fill slots 8-11, and pair 6 fills slots 12 and 13.
	/// </summary>
	public GameObject[] tournamentAvatars;
	public GameObject[] matchResultUsers;
	/// <summary>
	/// Match row prefabs: index 0 for a match whose status field is "1", 1 when the other league's
	/// total is higher, 2 when your league's total is higher, and 3 for equal totals.
	/// </summary>
	public GameObject[] matchPrefabs;
	/// <summary>
	/// Leaderboard rows, filled in reply order; a reply with more entries than this array has slots
	/// would run past its end.
	/// </summary>
	public GameObject[] rankLeagues;
	/// <summary>
	/// Pair of status markers for the name check in the create form: [0] is shown with the button
	/// enabled when the server answers "false", and [1] is shown on "true" or on a reply for an
	/// outdated name.
	/// </summary>
	public GameObject[] createAvailableStatus;
	/// <summary>
	/// Same two markers as createAvailableStatus, used by the rename form in league settings.
	/// </summary>
	public GameObject[] changeAvailableStatus;
	/// <summary>
	/// The three top tab buttons; SelectPanel gives the chosen one selectSprite and white text and
	/// the others unSelectSprite and deSelectTextColor.
	/// </summary>
	public GameObject[] topButtons;
	public Sprite[] emblemList;
	public Text[] PUPTexts;
	public Text[] playerProfilePUPTexts;
	public Text[] leagueProfilePUPTexts;
	/// <summary>
	/// Shared game data found by tag in OpenLeaguePanel; it stays null until that method has run.
	/// </summary>
	AllData dataObj;
	public MainMenuController mController;
	public OnlinePanelController oController;
	public NotificationController nController;
	public AudioController aController;
	public AvatarController avatarController;
	GameObject lastViewedLeagueObject;
	/// <summary>
	/// The four endpoint URLs are resolved once in Awake and reused by every request below.
	/// </summary>
	string SetLobbyURL;
	string SetNotificationURL;
	string downloadImageUrl;
	string SetLeagueURL;
	/// <summary>
	/// "0" means the player belongs to no league; SelectPanel, setLeagueProfileData and the
	/// disband, leave and not-found paths all test or set this value.
	/// </summary>
	string leagueID;
	string leagueName;
	string newLeagueName;
	string userID;
	string searchUsername;
	string searchLeagueName;
	string invitedUserID;
	string appliedLeagueID;
	string matchUserID;
	string lastOpenedPlayerID;
	string liveMatchLobbyID;
	string readyToKickPlayerID;
	string lobMatchData;
	/// <summary>
	/// Raw '*'-split member entries of your own league. A trailing '*' leaves an empty last
	/// element, and ViewPlayer reads entries by the same index as leagueUsers.
	/// </summary>
	string[] playerArray;
	/// <summary>
	/// Member IDs of your own league; index 0 is treated throughout as the leader when choosing
	/// buttons, views and kick rules.
	/// </summary>
	string[] thisLeaguePlayerIDs;
	string[] searchedLeaguePlayerIDs;
	/// <summary>
	/// Running sums of the first three stat values over the members, then divided by the member
	/// count to give whole-number averages.
	/// </summary>
	int[] PUPValuesAverage = new int[3];
	/// <summary>
	/// Minimum level of the league being created, changed in steps of five and clamped to 1..70;
	/// the player search also sends it.
	/// </summary>
	int leaguePlayerLevel = 1;
	int myLevel;
	int leagueEmblemID;
	/// <summary>
	/// Counts parsed members so the stat sums can be averaged; SetLeaguePUPData increments it once
	/// per member.
	/// </summary>
	int playerCounter;
	/// <summary>
	/// Index of the last tab. It starts at 0, so SelectPanel(0) does nothing until it changes;
	/// CloseLeagueMatches and KickFromLeague set it to 1 first to force tab 0 to reload.
	/// </summary>
	int lastOpenedPanel;
	/// <summary>
	/// Search filters kept as 0/1 ints so they can be posted as form fields.
	/// </summary>
	int isUnFilled;
	int isEqualLevel;
	/// <summary>
	/// Index of the visible game mode, kept within gameModes by ChangeGameModeFunc.
	/// </summary>
	int gameModeChooser;
	/// <summary>
	/// Row index of the member opened last in ViewPlayer; the live-match listener uses it to read
	/// the opponent's name and avatar.
	/// </summary>
	int lastOpenedPlayerIndis;
	int leagueScore;
	/// <summary>
	/// Last sub-tab of the league matches panel; it also starts at 0, so the first call with 0
	/// returns early.
	/// </summary>
	int lastOpenedMatchPanel;
	/// <summary>
	/// True when the emblem picker was opened from settings, where a pick is sent to the server;
	/// false in the create form, where a pick only updates the preview button.
	/// </summary>
	bool isAvatarChangePanel;
	/// <summary>
	/// Set by GetTournamentData when the finished-tour condition holds; it stops setTournamentPanel
	/// from showing the enter-match button.
	/// </summary>
	bool isTournamentTourEnd;
	/// <summary>
	/// Tells setLeagueProfileData whether the league name and emblem come from the clicked search
	/// row (false) or from the server reply (true).
	/// </summary>
	bool isSearchedFromMatches;
	/// <summary>
	/// Handle of the running live-match poll, kept so CloseLiveMatch can stop it.
	/// </summary>
	Coroutine liveMatchListenerCor;

	/// <summary>
	/// Resolves the endpoints before any button can start a request.
	/// </summary>
	private void Awake()
	{
		SetLobbyURL = URLData.GetURL(1);
		SetNotificationURL = URLData.GetURL(7);
		downloadImageUrl = URLData.GetURL(6);
		SetLeagueURL = URLData.GetURL(8);
	}

	/// <summary>
	/// Parses a '/'-separated league record: 0 ID, 1 name, 2 emblem, 3 minimum level, 4
	/// '*'-separated members, 5 status flag, 6 and 7 date strings, 8 score. The league ID is also
	/// stored in dataObj, so dataObj must already be set.
	/// </summary>
	void SetLeagueData(string data)
	{
		createLeaguePanel.SetActive(false);
		leagueExistPanel.SetActive(true);
		string[] innerArrays = data.Split('/');
		leagueID = innerArrays[0];
		dataObj.SetLeagueData(leagueID);
		leagueName = innerArrays[1];
		leagueEmblemID = int.Parse(innerArrays[2]);
		leaguePlayerLevel = int.Parse(innerArrays[3]);
		// Records with more than five fields carry the score at index 8. The five-field record
		// built by CreateLeagueData (ID/name/emblem/level/userID) gets the default 1000.
		if (innerArrays.Length > 5)
		{
			leagueScore = int.Parse(innerArrays[8]);
		}
		else
		{
			leagueScore = 1000;
		}
		thisLeagueLevelText.text = string.Empty + leaguePlayerLevel;
		thisLeagueScoreText.text = string.Empty + leagueScore;
		leagueEmblem.sprite = avatarController.getLeagueEmblem(leagueEmblemID);
		leagueNameText.text = leagueName;
		// For the five-field record, field 4 is just the creator's user ID, so this split yields
		// one element and SetLeaguePlayersData takes its single-member branch.
		playerArray = innerArrays[4].Split('*');
		SetLeaguePlayersData(playerArray, true, leagueUsers, PUPTexts, leaguePanelPlayersContent);
		if (thisLeaguePlayerIDs == null)
		{
			leaderPanelButton.SetActive(true);
			startTournamentButton.SetActive(true);
			startTournamentButton.GetComponent<Button>().interactable = false;
		}
		else
		{
			// The first member ID is the leader. The leader gets the settings and tournament
			// buttons, and every other member gets the leave button.
			if (thisLeaguePlayerIDs[0] == userID)
			{
				leaderPanelButton.SetActive(true);
				startTournamentButton.SetActive(true);
				// A tournament needs at least two members.
				if (thisLeaguePlayerIDs.Length < 2)
				{
					startTournamentButton.GetComponent<Button>().interactable = false;
				}
				else
				{
					// Status "1" disables the start button. Under status "2" with a second date,
					// field 6 minus field 7 is measured in hours: for example 14:00 minus 12:00 is
					// 2 hours, which is 3 or less, so the button is disabled. No branch here makes
					// the button interactable again, so it otherwise keeps its current state.
					if (innerArrays[5] == "1")
					{
						startTournamentButton.GetComponent<Button>().interactable = false;
					}
					else if (innerArrays[5] == "2" && innerArrays[7] != string.Empty)
					{
						DateTime firstDate = DateTime.Parse(innerArrays[6]);
						DateTime secondDate = DateTime.Parse(innerArrays[7]);
						var timeSpan = firstDate.Subtract(secondDate);
						if (timeSpan.TotalHours <= 3)
						{
							startTournamentButton.GetComponent<Button>().interactable = false;
						}
					}
				}
			}
			else
			{
				leaveLeagueButton.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Fills either your own league's rows or a searched league's rows from '*'-separated
	/// "id#name#avatarID#imageID#pupData" entries. A trailing '*' makes the member count Length-1,
	/// and contentObj grows with each row.
	/// </summary>
	void SetLeaguePlayersData(string[] _playerArray, bool isThisLeague, GameObject[] _leagueUsers, Text[] _pupTexts, GameObject contentObj)
	{
		// Both member panels are cleared and shrunk to their base heights before either one is
		// refilled.
		ResetLeaguePlayersPanel();
		// One element or fewer means no '*' was present, as in the freshly created league. The row
		// then shows the local player, using the social avatar if one is loaded and the default
		// avatar otherwise, and stats from the main menu.
		if (_playerArray.Length <= 1)
		{
			playerCounter = 1;
			leagueUsers[0].SetActive(true);
			_leagueUsers[0].transform.GetChild(0).GetComponent<Text>().text = dataObj.getDisplayName();
			if (socialAvatarImage.sprite != null)
			{
				_leagueUsers[0].transform.GetChild(1).GetComponent<Image>().sprite = socialAvatarImage.sprite;
			}
			else
			{
				_leagueUsers[0].transform.GetChild(1).GetComponent<Image>().sprite = defaultAvatarImage.sprite;
			}
			thisLeaguePlayerIDs = new string[1];
			thisLeaguePlayerIDs[0] = _playerArray[0];
			// Each of the first three stat strings is "value:..."; only the part before ':' is
			// shown. No averaging is needed for a single member.
			string[] statArray = mController.getStatData();
			for (int i = 0; i < 3; i++)
			{
				string[] innerStatArray = statArray[i].Split(':');
				PUPValuesAverage[i] = int.Parse(innerStatArray[0]);
				_pupTexts[i].text = string.Empty + PUPValuesAverage[i];
			}
			// Child 8 sits past the eight member rows and is shown for the lone creator.
			leaguePanelPlayersContent.transform.GetChild(8).gameObject.SetActive(true);
		}
		else
		{
			// Starts from zero because SetLeaguePUPData adds one per member; after the loop the
			// counter equals the member count used as the divisor below.
			playerCounter = 0;
			string[] innerIDs = new string[_playerArray.Length - 1];
			if (isThisLeague)
			{
				// Only the ID array for the panel being filled is replaced, so your own league's
				// IDs survive while a searched league is displayed.
				thisLeaguePlayerIDs = new string[_playerArray.Length - 1];
			}
			else
			{
				searchedLeaguePlayerIDs = new string[_playerArray.Length - 1];
			}
			for (int i = 0; i < 3; i++)
			{
				PUPValuesAverage[i] = 0;
			}
			for (int i = 0; i < _playerArray.Length - 1; i++)
			{
				string[] innerArray = _playerArray[i].Split('#');
				innerIDs[i] = innerArray[0];
				if (isThisLeague)
				{
					thisLeaguePlayerIDs[i] = innerArray[0];
				}
				else
				{
					searchedLeaguePlayerIDs[i] = innerArray[0];
				}
				_leagueUsers[i].transform.GetChild(0).GetComponent<Text>().text = innerArray[1];
				// Avatar fields 2 and 3 go to setAvatarImage, which may download the picture and
				// set it later.
				setAvatarImage(innerArray[2], innerArray[3], _leagueUsers[i].transform.GetChild(1).GetComponent<Image>());
				SetLeaguePUPData(innerArray[4]);
				_leagueUsers[i].SetActive(true);
				// The current user's row hides child 3.
				if (innerArray[0] == userID)
				{
					_leagueUsers[i].transform.GetChild(3).gameObject.SetActive(false);
				}
				// Each member adds 92 to the content height, and y is reset to 0 so the list shows
				// from the top. For example, three members in your own panel give 121 + 3*92 =
				// 397.
				RectTransform leaguePanelPlayersSize = contentObj.GetComponent<RectTransform>();
				leaguePanelPlayersSize.sizeDelta = new Vector2(leaguePanelPlayersSize.sizeDelta.x, leaguePanelPlayersSize.sizeDelta.y + 92f);
				leaguePanelPlayersSize.localPosition = new Vector2(leaguePanelPlayersSize.localPosition.x,0f);
			}
			// Integer division truncates: stat values 5, 6 and 8 sum to 19, and 19 / 3 shows 6.
			for (int i = 0; i < 3; i++)
			{
				PUPValuesAverage[i] /= playerCounter;
				_pupTexts[i].text = string.Empty + PUPValuesAverage[i];
			}
			// Child 8 appears only when fewer than eight members are listed and the first entry,
			// the leader, is the current user.
			if (_playerArray.Length - 1 < 8 && innerIDs[0] == userID)
			{
				leaguePanelPlayersContent.transform.GetChild(8).gameObject.SetActive(true);
			}

		}
	}

	/// <summary>
	/// Adds the first number of each of three ';'-separated "value:..." parts to the running sums
	/// and counts one more member. For "4:x;7:y;2:z" it adds 4, 7 and 2.
	/// </summary>
	void SetLeaguePUPData(string data)
	{
		playerCounter++;
		string[] innerArrays = data.Split(';');
		for (int i = 0; i < 3; i++)
		{
			string[] statArray = innerArrays[i].Split(':');
			PUPValuesAverage[i] += int.Parse(statArray[0]);
		}
	}

	/// <summary>
	/// A reply of "0" means no player matched. Otherwise rows are built from '*'-separated entries,
	/// and the trailing empty element is skipped by the Length-1 bound.
	/// </summary>
	void SetSearchPlayers(string data)
	{
		if (data == "0")
		{
			searchErrorText.SetActive(true);
		}
		else
		{
			string[] outerArray = data.Split('*');
			RectTransform panelTransform = searchedPlayersContent.GetComponent<RectTransform>();
			for (int i = 0; i < outerArray.Length - 1; i++)
			{
				string[] innerArray = outerArray[i].Split('#'); //0=id 1=name 2=avatarID 3=imageID 4=pupData
				GameObject go = Instantiate(searchPlayerObject);
				// SetParent keeps world position by default, so local position and scale are reset
				// to place the row cleanly in the layout group.
				go.transform.SetParent(searchedPlayersContent.transform);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				setAvatarImage(innerArray[2], innerArray[3], go.transform.GetChild(1).GetComponent<Image>());
				go.transform.GetChild(0).GetComponent<Text>().text = innerArray[1];
				// The content grows by the row's own height plus 10 of spacing for each result.
				panelTransform.sizeDelta = new Vector2(panelTransform.sizeDelta.x, panelTransform.sizeDelta.y + go.GetComponent<RectTransform>().sizeDelta.y + 10f);
				panelTransform.localPosition = new Vector2(panelTransform.localPosition.x,0f);
				// go and innerArray are declared inside the loop body, so each button's lambda
				// captures its own row's values. Switch 2 opens the invite view for that player.
				go.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => ShowSearchedPlayer(go, innerArray[4], innerArray[0], 2));
			}

		}
	}

	/// <summary>
	/// A reply of "0" means no league matched; entries are '#'-separated "id:name:emblemID"
	/// records, ending with a trailing empty element.
	/// </summary>
	void SetSearchLeagues(string data)
	{
		if (data == "0")
		{
			leagueSearchErrorText.SetActive(true);
		}
		else
		{
			string[] outerArray = data.Split('#');
			RectTransform panelTransform = searchedLeagueContent.GetComponent<RectTransform>();
			for (int i = 0; i < outerArray.Length - 1; i++)
			{
				string[] innerArray = outerArray[i].Split(':'); //0=id 1=name 2=avatarID
				GameObject go = Instantiate(searchLeagueObject);
				go.transform.SetParent(searchedLeagueContent.transform);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				// The emblem number is parsed from the reply and turned into a sprite by the
				// avatar controller.
				go.transform.GetChild(0).GetComponent<Image>().sprite = avatarController.getLeagueEmblem(int.Parse(innerArray[2]));
				go.transform.GetChild(1).GetComponent<Text>().text = innerArray[1];
				panelTransform.sizeDelta = new Vector2(panelTransform.sizeDelta.x, panelTransform.sizeDelta.y + go.GetComponent<RectTransform>().sizeDelta.y + 10f);
				panelTransform.localPosition = new Vector2(panelTransform.localPosition.x,0f);
				// The clicked row is remembered by ShowSearchedLeague so the profile can copy its
				// emblem and name.
				go.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => ShowSearchedLeague(go, innerArray[0]));
			}
		}
	}

	/// <summary>
	/// Parses a '/'-separated league profile: 0 required level, 1 '*' member list, 2 member count,
	/// 3 score, and, when opened from a match search, 4 name and 5 emblem ID. It then picks which
	/// action buttons the viewer gets.
	/// </summary>
	void setLeagueProfileData(string data)
	{
		string[] innerData = data.Split('/');
		leagueProfileRequiredLevelText.text = innerData[0];
		leagueProfileScoreText.text = innerData[3];
		int profileMemberCount = int.Parse(innerData[2]);
		string[] _playerArray = innerData[1].Split('*');
		SetLeaguePlayersData(_playerArray, false, leagueProfileLeagueUsers, leagueProfilePUPTexts, searchedLeaguePanelPlayersContent);
		// A league opened from the search list has a row to copy from. A league found through
		// SearchLeagueMatch has none, so its name and emblem come from fields 4 and 5.
		if (!isSearchedFromMatches)
		{
			leagueProfileEmblemImage.sprite = lastViewedLeagueObject.transform.GetChild(0).GetComponent<Image>().sprite;
			leagueProfileLeagueNameText.text = lastViewedLeagueObject.transform.GetChild(1).GetComponent<Text>().text;
		}
		else
		{
			leagueProfileLeagueNameText.text = innerData[4];
			leagueProfileEmblemImage.sprite = avatarController.getLeagueEmblem(int.Parse(innerData[5]));
		}
		// A viewer without a league may apply. Apply is disabled when the list has more than eight
		// raw entries (eight members plus the trailing empty one make nine), when the required
		// level is above myLevel (20 required against level 15, say), or when the reported member
		// count is 8 or more.
		if (leagueID == "0")
		{
			searchedLeagueApplyButton.SetActive(true);
			searchedLeagueApplyButton.GetComponent<Button>().interactable = true;
			searchedLeagueMatchButton.SetActive(false);
			searchedLeagueFromMatchesButtons.SetActive(false);
			if (_playerArray.Length > 8)
			{
				searchedLeagueApplyButton.GetComponent<Button>().interactable = false;
			}
			else
			{
				if (int.Parse(innerData[0]) > myLevel)
				{
					searchedLeagueApplyButton.GetComponent<Button>().interactable = false;
				}
			}
			if (profileMemberCount >= 8)
			{
				searchedLeagueApplyButton.GetComponent<Button>().interactable = false;
			}
		}
		else
		{
			// A member who is the leader of your own league gets match buttons. Which set appears
			// depends on how the profile was opened; other members get no action buttons.
			if (thisLeaguePlayerIDs[0] == userID)
			{
				if (isSearchedFromMatches)
				{
					searchedLeagueFromMatchesButtons.SetActive(true);
					searchedLeagueMatchButton.SetActive(false);
				}
				else
				{
					searchedLeagueFromMatchesButtons.SetActive(false);
					searchedLeagueMatchButton.SetActive(true);
				}
				searchedLeagueApplyButton.SetActive(false);
				searchedLeagueApplyButton.GetComponent<Button>().interactable = false;
			}
			else
			{
				searchedLeagueMatchButton.SetActive(false);
				searchedLeagueApplyButton.SetActive(false);
				searchedLeagueApplyButton.GetComponent<Button>().interactable = false;
			}
		}
		leagueProfilePanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	/// <summary>
	/// Avatar ID "0" means a picture stored on the server: imageID + ".png" is downloaded unless
	/// imageID is "nope", which falls back to built-in avatar 0. Any other ID is parsed and used as
	/// a built-in avatar index, so non-numeric IDs would throw.
	/// </summary>
	void setAvatarImage(string _avatarID, string imageID, Image img)
	{
		if (_avatarID == "0")
		{
			if (imageID != "nope")
			{
				StartCoroutine(downloadImg(imageID + ".png", img));
			}
			else
			{
				img.sprite = avatarController.getAvatar(0);
			}
		}
		else
		{
			int id = int.Parse(_avatarID);
			img.sprite = avatarController.getAvatar(id);
		}
	}

	/// <summary>
	/// Draws the bracket from the '#'-split tournament reply. Fields 3-9 are seven "idA*idB" pairs,
	/// field 9 also being the final pair, field 10 is the final winner or "0", and field 12 is the
	/// pending lobby match or "nope". Names and avatars are copied from leagueUsers, so your own
	/// league must be loaded.
	/// </summary>
	void setTournamentPanel(string[] tournamentData)
	{
		// Every slot is reset first, so empty or unknown first-round entries stay blank.
		for (int i = 0; i < tournamentAvatars.Length; i++)
		{
			tournamentAvatars[i].GetComponent<TournamentAvatars>().ResetAvatar();
		}
		for (int i = 0; i < 7; i++)
		{
			string[] innerArray = tournamentData[i + 3].Split('*');
			// Pairs 0-3 are the first round. "0" marks an empty seat, and IDs no longer in the
			// league are skipped here.
			if (i < 4)
			{
				for (int j = 0; j < 2; j++)
				{
					if (innerArray[j] != "0")
					{
						int myIndis = Array.IndexOf(thisLeaguePlayerIDs, innerArray[j]);
						if (myIndis != -1)
						{
							GameObject myGO = leagueUsers[myIndis];
							Sprite mySprite = myGO.transform.GetChild(1).GetComponent<Image>().sprite;
							string myName = myGO.transform.GetChild(0).GetComponent<Text>().text;
							tournamentAvatars[2 * i + j].GetComponent<TournamentAvatars>().SetStatus(mySprite, myName);
						}
					}
				}
			}
			else
			{
				for (int j = 0; j < 2; j++)
				{
					if (innerArray[j] != "0")
					{
						GameObject myGO = null;
						int myIndis = Array.IndexOf(thisLeaguePlayerIDs, innerArray[j]);
						if (myIndis != -1)
						{
							myGO = leagueUsers[myIndis];
							Sprite mySprite = myGO.transform.GetChild(1).GetComponent<Image>().sprite;
							string myName = myGO.transform.GetChild(0).GetComponent<Text>().text;
							tournamentAvatars[2 * i + j].GetComponent<TournamentAvatars>().SetStatus(mySprite, myName);
						}
						else
						{
							tournamentAvatars[2 * i + j].GetComponent<TournamentAvatars>().SetStatus(defaultAvatarImage.sprite,Localization.GetEquivalent("old member"));
						}
						// Checks the two earlier slots that feed this slot and marks the one the
						// advancing player came from. With remainder = i % 4, pair 4 looks at
						// slots 0-3, pair 5 at 4-7 and pair 6 at 8-11; for example slot 9 (i=4,
						// j=1) checks slots 2 and 3.
						for (int a = 0; a < 2; a++)
						{
							int remainder = (i % 4);
							int myAppendIndis = (remainder * 4) + (2 * j) + a;
							// A departed player can't be matched by name, so any feeding slot
							// still showing "-" is marked and relabelled as an old member.
							// Otherwise the slot whose text equals the player's row name is
							// marked.
							if (myGO == null)
							{
								if (tournamentAvatars[myAppendIndis].GetComponent<TournamentAvatars>().GetText() == "-")
								{
									tournamentAvatars[myAppendIndis].GetComponent<TournamentAvatars>().SetColors();
									tournamentAvatars[myAppendIndis].GetComponent<TournamentAvatars>().SetStatus(defaultAvatarImage.sprite, Localization.GetEquivalent("old member"));
								}
							}
							else
							{
								if (tournamentAvatars[myAppendIndis].GetComponent<TournamentAvatars>().GetText() == myGO.transform.GetChild(0).GetComponent<Text>().text)
								{
									tournamentAvatars[myAppendIndis].GetComponent<TournamentAvatars>().SetColors();
								}
							}
						}
					}
				}
			}
		}
		// When a winner is set, whichever final slot (12 or 13) holds that ID is flagged as the
		// winner and marked. If the ID matches neither side of field 9, slot 12 is used.
		if (tournamentData[10] != "0")
		{
			int myIndis = Array.IndexOf(thisLeaguePlayerIDs, tournamentData[10]);
			int finalPlayerIndis = 0;
			string[] finalPlayerIDs = tournamentData[9].Split('*');
			if (finalPlayerIDs[0] == tournamentData[10])
			{
				tournamentAvatars[12].GetComponent<TournamentAvatars>().SetColors();
				tournamentAvatars[12].GetComponent<TournamentAvatars>().SetFinalStatus(true);
				tournamentAvatars[13].GetComponent<TournamentAvatars>().SetFinalStatus(false);
				finalPlayerIndis = 12;
			}
			else if (finalPlayerIDs[1] == tournamentData[10])
			{
				tournamentAvatars[12].GetComponent<TournamentAvatars>().SetFinalStatus(false);
				tournamentAvatars[13].GetComponent<TournamentAvatars>().SetFinalStatus(true);
				tournamentAvatars[13].GetComponent<TournamentAvatars>().SetColors();
				finalPlayerIndis = 13;
			}
			else
			{
				tournamentAvatars[12].GetComponent<TournamentAvatars>().SetFinalStatus(true);
				tournamentAvatars[13].GetComponent<TournamentAvatars>().SetFinalStatus(false);
				tournamentAvatars[12].GetComponent<TournamentAvatars>().SetColors();
				finalPlayerIndis = 12;
			}
			// The winner's slot then shows that member's row, or the default avatar and "old
			// member" if they have left.
			if (myIndis != -1)
			{
				GameObject myGO = leagueUsers[myIndis];
				Sprite mySprite = myGO.transform.GetChild(1).GetComponent<Image>().sprite;
				string myName = myGO.transform.GetChild(0).GetComponent<Text>().text;
				tournamentAvatars[finalPlayerIndis].GetComponent<TournamentAvatars>().SetStatus(mySprite, myName);
			}
			else
			{
				tournamentAvatars[finalPlayerIndis].GetComponent<TournamentAvatars>().SetStatus(defaultAvatarImage.sprite, Localization.GetEquivalent("old member"));
			}
		}
		// Field 12 is '/'-separated lobby data: 1 and 2 are the two players' IDs, and 3 and 4 are
		// their values. The enter button shows only when the current user's value is "0".
		// GetTournamentData hides it before this runs, so it stays hidden after the tour ends or
		// for non-participants.
		string[] tournamentEnterData = tournamentData[12].Split('/');
		if (!isTournamentTourEnd && tournamentData[12] != "nope")
		{
			if (userID == tournamentEnterData[1])
			{
				if (tournamentEnterData[3] != "0")
				{
					enterTournamentMatchButton.SetActive(false);
				}
				else
				{
					enterTournamentMatchButton.SetActive(true);
				}
			}
			else if (userID == tournamentEnterData[2])
			{
				if (tournamentEnterData[4] != "0")
				{
					enterTournamentMatchButton.SetActive(false);
				}
				else
				{
					enterTournamentMatchButton.SetActive(true);
				}
			}
		}
		tournamentPanel.SetActive(true);
		aController.PlaySound("whoosh");
	}

	/// <summary>
	/// Rebuilds the league match list from '/'-separated entries. Each entry is '#'-separated: 0
	/// match ID, 1 status, 4 and 5 the two league IDs, 10 and 11 their total scores.
	/// </summary>
	void setLeagueMatches(string data)
	{
		// Destroy takes effect at the end of the frame, so childCount and the child indices stay
		// stable while this loop runs.
		for (int i = 0; i < leagueMatchesContent.transform.childCount; i++)
		{
			Destroy(leagueMatchesContent.transform.GetChild(i).gameObject);
		}
		RectTransform rTransform = leagueMatchesContent.GetComponent<RectTransform>();
		rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, 186f);
		rTransform.localPosition = new Vector2(rTransform.localPosition.x,0f);
		GameObject go = null;
		string[] dataArray = data.Split('/');
		for (int i = 0; i < dataArray.Length - 1; i++)
		{
			string[] innerArray = dataArray[i].Split('#');
			string league1ID = innerArray[4];
			string league2ID = innerArray[5];
			// A match with status "1" gets prefab 0 and no results button; only scored matches are
			// clickable.
			if (innerArray[1] == "1")
			{
				go = Instantiate(matchPrefabs[0]);
			}
			else
			{
				int league1TotalScore = int.Parse(innerArray[10]);
				int league2TotalScore = int.Parse(innerArray[11]);
				// The totals pick the prefab from your league's side. For example, with league1
				// being yours at 12 to 9 the row uses prefab 2; if yours is league2 with the same
				// totals, it uses prefab 1.
				if (league1TotalScore == league2TotalScore)
				{
					go = Instantiate(matchPrefabs[3]);
				}
				else if (league1TotalScore > league2TotalScore)
				{
					if (league1ID == leagueID)
					{
						go = Instantiate(matchPrefabs[2]);
					}
					else
					{
						go = Instantiate(matchPrefabs[1]);
					}
				}
				else
				{
					if (league2ID == leagueID)
					{
						go = Instantiate(matchPrefabs[2]);
					}
					else
					{
						go = Instantiate(matchPrefabs[1]);
					}
				}
				// innerArray is local to the loop body, so each results button keeps its own match
				// ID.
				go.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => viewMatchResults(innerArray[0]));
			}
			go.transform.SetParent(leagueMatchesContent.transform);
			// Rows are shrunk to 0.965 scale, and the content height grows by each row's height on
			// top of the 186 base.
			go.transform.localScale = Vector3.one * 0.965f;
			go.transform.localPosition = Vector3.zero;
			rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, rTransform.sizeDelta.y + go.GetComponent<RectTransform>().sizeDelta.y);
			rTransform.localPosition = new Vector2(rTransform.localPosition.x,0f);
			// Passes the current user's member row to each match row, so the user must appear in
			// thisLeaguePlayerIDs.
			int myIndis = Array.IndexOf(thisLeaguePlayerIDs, userID);
			GameObject myGO = leagueUsers[myIndis];
			LeagueMatches lMatch = go.GetComponent<LeagueMatches>();
			lMatch.SetData(dataArray[i],myGO, nController, leagueMatchesLoadingPanel);
		}
		leagueMatchesLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Lists per-member scores for one league match from '/'-separated "userID#score" entries and
	/// shows their sum beside your league's name and emblem. For example, "5#30/7#12/" gives two
	/// rows and a total of 42.
	/// </summary>
	void setMatchResults(string data)
	{
		// At most eight result rows exist; all are hidden before refilling.
		for (int i = 0; i < 8; i++)
		{
			matchResultUsers[i].SetActive(false);
		}
		RectTransform rTransform = matchResultsPlayersContent.GetComponent<RectTransform>();
		rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, 65f);
		rTransform.localPosition = new Vector2(rTransform.localPosition.x,0f);
		string[] dataArray = data.Split('/');
		int totalScore = 0;
		for (int i = 0; i < dataArray.Length - 1; i++)
		{
			string[] innerArray = dataArray[i].Split('#'); //0=otherUserID 1=score
			string otherUserID = innerArray[0];
			string resultScore = innerArray[1];
			totalScore += int.Parse(resultScore);
			int myIndis = Array.IndexOf(thisLeaguePlayerIDs, otherUserID);
			matchResultUsers[i].SetActive(true);
			// Scorers who have left the league show as "old member" with built-in avatar 0;
			// current members reuse their row's name and sprite.
			if (myIndis == -1)
			{
				matchResultUsers[i].transform.GetChild(0).GetComponent<Text>().text = Localization.GetEquivalent("old member");
				matchResultUsers[i].transform.GetChild(1).GetComponent<Image>().sprite = avatarController.getAvatar(0);
				matchResultUsers[i].transform.GetChild(2).GetComponent<Text>().text = resultScore;
			}
			else
			{
				matchResultUsers[i].transform.GetChild(0).GetComponent<Text>().text = leagueUsers[myIndis].transform.GetChild(0).GetComponent<Text>().text;
				matchResultUsers[i].transform.GetChild(1).GetComponent<Image>().sprite = leagueUsers[myIndis].transform.GetChild(1).GetComponent<Image>().sprite;
				matchResultUsers[i].transform.GetChild(2).GetComponent<Text>().text = resultScore;
			}
			// The height starts at 65 and grows by 70 per row.
			rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, rTransform.sizeDelta.y + 70f);
			rTransform.localPosition = new Vector2(rTransform.localPosition.x,0f);
		}
		matchResultLeagueNameText.text = leagueName;
		matchResultEmblem.sprite = leagueEmblem.sprite;
		matchResultScoreText.text = string.Empty + totalScore;
		leagueMatchResultsLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Fills the league leaderboard from '/'-separated "name#emblemID#score" entries in reply
	/// order.
	/// </summary>
	void setLeagueLeaderboard(string data)
	{
		for (int i = 0; i < rankLeagues.Length; i++)
		{
			rankLeagues[i].SetActive(false);
		}
		RectTransform rTransform = leagueRankContent.GetComponent<RectTransform>();
		rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, 94f);
		rTransform.localPosition = new Vector2(rTransform.localPosition.x,0f);
		string[] dataArray = data.Split('/');
		for (int i = 0; i < dataArray.Length - 1; i++)
		{
			string[] innerArray = dataArray[i].Split('#'); //0=leagueName 1=emblemID 2=scoreVal
			rankLeagues[i].SetActive(true);
			rankLeagues[i].transform.GetChild(0).GetComponent<Text>().text = innerArray[0];
			rankLeagues[i].transform.GetChild(1).GetComponent<Image>().sprite = avatarController.getLeagueEmblem(int.Parse(innerArray[1]));
			rankLeagues[i].transform.GetChild(4).GetComponent<Text>().text = innerArray[2];
			// Only rows from the fourth on get a numeric rank label (i + 1); the first three keep
			// what their prefab shows.
			if (i >= 3)
			{
				rankLeagues[i].transform.GetChild(3).GetComponent<Text>().text = string.Empty + (i + 1);
			}
			// The height starts at 94 and grows by each row's height plus 10.
			rTransform.sizeDelta = new Vector2(rTransform.sizeDelta.x, rankLeagues[i].GetComponent<RectTransform>().sizeDelta.y + rTransform.sizeDelta.y + 10f);
			rTransform.localPosition = new Vector2(rTransform.localPosition.x,0f);
		}
		leagueRanksLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Builds a random first round from the '*'-separated member IDs. Up to eight are drawn without
	/// repeats into four pairs, written as "a*b;", and "0" fills empty seats. For example, three
	/// members A, B and C could give "C*A;B*0;0*0;0*0;".
	/// </summary>
	void CreateTournament(string data)
	{
		string[] outerArray = data.Split('*');
		List<int> listVal = new List<int>();
		for (int i = 0; i < outerArray.Length - 1; i++)
		{
			listVal.Add(i);
		}
		string leagueArranged = string.Empty;
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				if (listVal.Count > 0)
				{
					// Random.Range with int arguments excludes the upper bound, and RemoveAt keeps
					// a drawn index from being picked again.
					int index = UnityEngine.Random.Range(0, listVal.Count);
					int listIndis = listVal[index];
					listVal.RemoveAt(index);
					leagueArranged += outerArray[listIndis];
					if (j != 1)
					{
						leagueArranged += "*";
					}
				}
				else
				{
					leagueArranged += "0";
					if (j != 1)
					{
						leagueArranged += "*";
					}
				}
			}
			leagueArranged += ";";
		}
		StartCoroutine(CreateTournament(7, leagueArranged, leagueID));
	}

	/// <summary>
	/// Child 0 of the results list is kept but hidden, and every instantiated result after it is
	/// destroyed. The content is reset to width 0, height 106 and the top position.
	/// </summary>
	void ResetLeagueSearchPanel()
	{
		searchedLeagueContent.transform.GetChild(0).gameObject.SetActive(false);
		for (int i = 1; i < searchedLeagueContent.transform.childCount; i++)
		{
			Destroy(searchedLeagueContent.transform.GetChild(i).gameObject);
		}
		RectTransform rTransform = searchedLeagueContent.GetComponent<RectTransform>();
		rTransform.sizeDelta = new Vector2(0f, 106f);
		rTransform.localPosition = new Vector2(0f, 0f);
	}

	/// <summary>
	/// Same reset as the league search, applied to the player search results.
	/// </summary>
	void ResetPlayerSearchPanel()
	{
		searchedPlayersContent.transform.GetChild(0).gameObject.SetActive(false);
		for (int i = 1; i < searchedPlayersContent.transform.childCount; i++)
		{
			Destroy(searchedPlayersContent.transform.GetChild(i).gameObject);
		}
		RectTransform rTransform = searchedPlayersContent.GetComponent<RectTransform>();
		rTransform.sizeDelta = new Vector2(0f, 106f);
		rTransform.localPosition = new Vector2(0f, 0f);
	}

	/// <summary>
	/// Hides the nine children of your own member list (eight rows plus the extra child 8) and the
	/// eight rows of the searched list, then restores base heights of 121 and 120.
	/// </summary>
	void ResetLeaguePlayersPanel()
	{
		for (int i = 0; i < 9; i++)
		{
			leaguePanelPlayersContent.transform.GetChild(i).gameObject.SetActive(false);
		}
		for (int i = 0; i < 8; i++)
		{
			searchedLeaguePanelPlayersContent.transform.GetChild(i).gameObject.SetActive(false);
		}
		RectTransform leaguePanelPlayersSize = leaguePanelPlayersContent.GetComponent<RectTransform>();
		leaguePanelPlayersSize.sizeDelta = new Vector2(leaguePanelPlayersSize.sizeDelta.x, 121f);
		leaguePanelPlayersSize.localPosition = new Vector2(0f, 0f);
		RectTransform leaguePanelPlayersSize2 = searchedLeaguePanelPlayersContent.GetComponent<RectTransform>();
		leaguePanelPlayersSize2.sizeDelta = new Vector2(leaguePanelPlayersSize2.sizeDelta.x, 120f);
		leaguePanelPlayersSize2.localPosition = new Vector2(0f, 0f);
	}

	/// <summary>
	/// Entry point of the league UI. It collects the shared IDs, reads the player's level from
	/// levelText (which must hold an integer), shows the loader and requests the league record;
	/// both league sub-panels stay hidden until the reply picks one.
	/// </summary>
	public void OpenLeaguePanel()
	{
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
		createLeaguePanel.SetActive(false);
		leagueExistPanel.SetActive(false);
		leaguePanel.GetComponent<Animator>().SetTrigger("openLeaguePanel");
		dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
		leagueID = dataObj.getLeagueID();
		userID = dataObj.getUserID();
		myLevel = int.Parse(levelText.text);
		leagueMainLoadingPanel.SetActive(true);
		StartCoroutine(GetLeagueData(2, leagueID));

	}

	public void CloseLeaguePanel()
	{
		leaguePanel.GetComponent<Animator>().SetTrigger("closeLeaguePanel");
	}

	/// <summary>
	/// Switches between the three top tabs; choosing the tab already open does nothing. Tab 0 shows
	/// the create form when there is no league and otherwise reloads the league, tab 1 loads the
	/// leaderboard, and any other value opens a cleared league search.
	/// </summary>
	public void SelectPanel(int val)
	{
		if (lastOpenedPanel == val)
		{
			return;
		}
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
		for (int i = 0; i < 3; i++)
		{
			if (i == val)
			{
				topButtons[i].GetComponent<Image>().sprite = selectSprite;
				topButtons[i].transform.GetChild(0).GetComponent<Text>().color = Color.white;
			}
			else
			{
				topButtons[i].GetComponent<Image>().sprite = unSelectSprite;
				topButtons[i].transform.GetChild(0).GetComponent<Text>().color = deSelectTextColor;
			}
		}
		lastOpenedPanel = val;
		yourLeaguePanel.SetActive(false);
		leagueLeaderboardPanel.SetActive(false);
		searchLeaguePanel.SetActive(false);
		if (val == 0)
		{
			yourLeaguePanel.SetActive(true);
			if (leagueID == "0")
			{
				createLeaguePanel.SetActive(true);
			}
			else
			{
				StartCoroutine(GetLeagueData(2, leagueID));
			}
		}
		else if (val == 1)
		{
			StartCoroutine(GetLeagueLeaderboards(13));
			leagueLeaderboardPanel.SetActive(true);
		}
		else
		{
			ResetLeagueSearchPanel();
			searchLeaguePanel.SetActive(true);
		}
	}

	/// <summary>
	/// Toggles between the find-match and matches views and tints their buttons; repeating the
	/// current value leaves everything as it is.
	/// </summary>
	public void SelectLeagueMatchesPanel(int val)
	{
		if (lastOpenedMatchPanel == val)
		{
			return;
		}
		lastOpenedMatchPanel = val;
		if (val == 0)
		{
			findMatchPanel.SetActive(true);
			matchesPanel.SetActive(false);
			findMatchButton.GetComponent<Image>().color = enabledColor;
			matchesButton.GetComponent<Image>().color = disabledColor;
		}
		else if (val == 1)
		{
			findMatchPanel.SetActive(false);
			matchesPanel.SetActive(true);
			findMatchButton.GetComponent<Image>().color = disabledColor;
			matchesButton.GetComponent<Image>().color = enabledColor;
		}
	}

	/// <summary>
	/// Stores the chosen emblem. From settings the change is posted, and the league emblem image is
	/// updated only when the server answers "done!". In the create form only the preview button
	/// changes.
	/// </summary>
	public void SetEmblem(int id)
	{
		leagueEmblemID = id;
		leagueEmblemPanel.SetActive(false);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
		if (isAvatarChangePanel)
		{
			StartCoroutine(SetLeagueSettings(15, 1, string.Empty, leagueEmblemID, 0));
		}
		else
		{
			avatarButton.GetComponent<Image>().sprite = avatarController.getLeagueEmblem(id);
		}
	}

	public void OpenLeagueEmblemPanel()
	{
		isAvatarChangePanel = false;
		leagueEmblemPanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	/// <summary>
	/// Each edit disables the create button, and names of three or more characters are checked.
	/// Only CheckLeagueName turns the button on again, and only for the name still in the field.
	/// </summary>
	public void Create_LeagueNameHandler(string val)
	{
		createLeagueButton.interactable = false;
		leagueName = val;
		if (val.Length >= 3)
		{
			StartCoroutine(CheckLeagueName(3, val, createLeagueButton, createAvailableStatus, 0));
		}
	}

	/// <summary>
	/// Steps the minimum level by five and rounds down to a multiple of five, clamped to 1..70.
	/// From 1, +1 gives 6, then 5; from 5, -1 gives 0, clamped to 1; from 70, +1 gives 75, clamped
	/// to 70.
	/// </summary>
	public void Create_ChangeMinimumLevel(int val)
	{
		leaguePlayerLevel += (val * 5);
		leaguePlayerLevel -= (leaguePlayerLevel % 5);
		leaguePlayerLevel = Mathf.Clamp(leaguePlayerLevel, 1,70);
		aController.PlaySound("click");
		create_LeagueLevelText.text = string.Empty + leaguePlayerLevel;
	}

	/// <summary>
	/// Names shorter than three characters are ignored; the rest are sent with the chosen emblem
	/// and minimum level.
	/// </summary>
	public void CreateLeauge()
	{
		if (leagueName.Length < 3)
		{
			return;
		}
		aController.PlaySound("click");
		StartCoroutine(CreateLeagueData(1, userID, leagueEmblemID, leagueName, leaguePlayerLevel));
	}

	/// <summary>
	/// Both leagues need at least two members. The request targets the searched league's first ID,
	/// its leader, and the confirmation popup appears without waiting for the server.
	/// </summary>
	public void LeagueMatchFunction()
	{
		if (thisLeaguePlayerIDs.Length < 2 || searchedLeaguePlayerIDs.Length < 2)
		{
			infoPopUp.SetActive(true);
			infoPopUpText.text = Localization.GetEquivalent("both teams must have 2 or more players!");
		}
		else
		{
			StartCoroutine(SendLeagueMatchRequest(9, leagueID, searchedLeaguePlayerIDs[0]));
			infoPopUp.SetActive(true);
			infoPopUpText.text = Localization.GetEquivalent("match request was sent");
			leagueProfilePanel.SetActive(false);
		}
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void PlayerMatchFunction()
	{
		GamePanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void LeaderPanelFunc()
	{
		leagueSettingsPanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void ChangeFromSettings(int _switch)
	{
		if (_switch == 0)
		{
			changeLeaguenamePanel.SetActive(true);
		}
		else
		{
			isAvatarChangePanel = true;
			leagueEmblemPanel.SetActive(true);
		}
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void NewLeagueNameListener(string val)
	{
		newLeagueNameButton.interactable = false;
		newLeagueName = val;
		if (val.Length >= 3)
		{
			StartCoroutine(CheckLeagueName(3, val, newLeagueNameButton, changeAvailableStatus, 1));
		}
	}

	public void ChangneLeaguenameFunction()
	{
		StartCoroutine(SetLeagueSettings(15, 0, newLeagueName, 0,0));
	}

	public void AllowRequestToggleListener(bool status)
	{
		int allowStatus = status ? 1 : 0;
		StartCoroutine(SetLeagueSettings(15, 2, string.Empty, 0, allowStatus));
	}

	public void DisbandLeagueFromSettings()
	{
		disbandLeaguePanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void DisbandFunction()
	{
		StartCoroutine(DisbandLeagueCor(16, leagueID));
	}

	/// <summary>
	/// The button is disabled at once to block repeat presses. The member list is then fetched so
	/// the bracket is drawn from the server's current roster.
	/// </summary>
	public void StartTournament()
	{
		startTournamentButton.GetComponent<Button>().interactable = false;
		aController.PlaySound("click");
		if (thisLeaguePlayerIDs.Length < 2)
		{
			return;
		}
		StartCoroutine(GetOnlyPlayers(17, leagueID));
	}

	public void TournamentResults()
	{
		aController.PlaySound("click");
		StartCoroutine(GetTournamentData(8, leagueID));
	}

	/// <summary>
	/// Only the leader may use find-match; every member sees the matches list, which is loaded from
	/// the server.
	/// </summary>
	public void LeagueMatches()
	{
		if(thisLeaguePlayerIDs[0] == userID)
		{
			SelectLeagueMatchesPanel(1);
			findMatchButton.interactable = true;
		}
		else
		{
			SelectLeagueMatchesPanel(1);
			findMatchButton.interactable = false;
		}
		StartCoroutine(GetLeagueMatches(11, leagueID));
		leagueMatchesLoadingPanel.SetActive(true);
		leagueMatchesPanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	/// <summary>
	/// id indexes playerArray and leagueUsers alike. The leader gets the leader view (switch 0) and
	/// everyone else the member view (switch 1).
	/// </summary>
	public void ViewPlayer(int id)
	{
		string data = playerArray[id];
		string[] innerArray = data.Split('#'); //0=id 1=displayname 2=avatarID 3=imageID 4=pupData
		lastOpenedPlayerID = innerArray[0];
		lastOpenedPlayerIndis = id;
		int switcher = 0;
		if (userID == thisLeaguePlayerIDs[0])
		{
			switcher = 0;
		}
		else
		{
			switcher = 1;
		}
		ShowSearchedPlayer(leagueUsers[id], innerArray[4], lastOpenedPlayerID, switcher);
		playerProfilePanel.SetActive(true);
		aController.PlaySound("click");
	}

	/// <summary>
	/// Leaving and kicking share one confirmation panel and KickFunction; readyToKickPlayerID
	/// decides who is removed.
	/// </summary>
	public void LeaveLeague()
	{
		readyToKickPlayerID = userID;
		kickPlayerPanelText.text = Localization.GetEquivalent("do you really want to leave the league?");
		kickPlayerPanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void KickFunction()
	{
		StartCoroutine(KickFromLeague(14, leagueID, readyToKickPlayerID));
	}

	public void KickPlayer()
	{
		readyToKickPlayerID = lastOpenedPlayerID;
		kickPlayerPanelText.text = Localization.GetEquivalent("do you really want to kick this player?");
		kickPlayerPanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void LeagueSearchNameHandler(string val)
	{
		if (val.Length >= 3)
		{
			searchLeagueName = val;
			leagueSearchButton.SetActive(true);
		}
		else
		{
			leagueSearchButton.SetActive(false);
		}
	}

	/// <summary>
	/// Setting lastOpenedPanel to 1 keeps SelectPanel(0) from returning early, so your league is
	/// reloaded.
	/// </summary>
	public void CloseLeagueMatches()
	{
		leagueMatchesPanel.SetActive(false);
		lastOpenedPanel = 1;
		SelectPanel(0);
	}

	public void UnFilledToggle(bool val)
	{
		isUnFilled = val ? 1 : 0;
	}

	public void EqualLevelToggle(bool val)
	{
		isEqualLevel = val ? 1 : 0;
	}

	/// <summary>
	/// isSearchedFromMatches is cleared so profiles opened from these results take their name and
	/// emblem from the clicked row.
	/// </summary>
	public void LeagueSearch()
	{
		if (searchLeagueName.Length < 3)
		{
			return;
		}
		isSearchedFromMatches = false;
		ResetLeagueSearchPanel();
		aController.PlaySound("click");
		StartCoroutine(GetSearchLeagueData(5,searchLeagueName, leagueID));
	}

	public void InvitePlayer()
	{
		aController.PlaySound("click");
		StartCoroutine(SendLeagueInvite(9,invitedUserID, leagueID));
	}

	public void ApplyToLeague()
	{
		StartCoroutine(ApplyLeagueCor(13, userID, appliedLeagueID));
	}

	public void AddPlayer()
	{
		ResetPlayerSearchPanel();
		addPlayerPanel.SetActive(true);
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
	}

	public void PlayerSearch_UsernameHandler(string val)
	{
		if (val.Length >= 3)
		{
			searchUsername = val;
			playerSearchButton.GetComponent<Button>().interactable = true;
		}
		else
		{
			playerSearchButton.GetComponent<Button>().interactable = false;
		}
	}

	public void PlayerSearch_Search()
	{
		if (searchUsername.Length < 3)
		{
			return;
		}
		ResetPlayerSearchPanel();
		aController.PlaySound("click");
		StartCoroutine(GetSearchPlayerData(4, searchUsername));
	}

	/// <summary>
	/// Fills the player profile from the clicked row's name and avatar and from ';'-separated
	/// "value:..." stats. Switch 0 shows leader buttons, 1 member buttons, and any other value the
	/// invite buttons, also recording whom to invite.
	/// </summary>
	public void ShowSearchedPlayer(GameObject go, string pupData,string _playerID, int _switch)
	{
		playerProfileAvatarImage.sprite = go.transform.GetChild(1).GetComponent<Image>().sprite;
		playerProfileUsernameText.text = go.transform.GetChild(0).GetComponent<Text>().text;
		string[] innerArray = pupData.Split(';');
		for (int i = 0; i < 3; i++)
		{
			string[] invidualData = innerArray[i].Split(':');
			playerProfilePUPTexts[i].text = invidualData[0];
		}
		if (_switch == 0)
		{
			InviteViewButtons.SetActive(false);
			MemberViewButtons.SetActive(false);
			LeaderViewButtons.SetActive(true);
		}
		else if (_switch == 1)
		{
			InviteViewButtons.SetActive(false);
			LeaderViewButtons.SetActive(false);
			MemberViewButtons.SetActive(true);
		}
		else
		{
			invitedUserID = _playerID;
			MemberViewButtons.SetActive(false);
			LeaderViewButtons.SetActive(false);
			InviteViewButtons.SetActive(true);
		}
		playerProfilePanel.SetActive(true);
		aController.PlaySound("whoosh");
	}

	public void ShowSearchedLeague(GameObject go, string _leagueID)
	{
		lastViewedLeagueObject = go;
		StartCoroutine(GetLeagueProfile(6, _leagueID));
	}

	/// <summary>
	/// Moves through game modes by val. Out-of-range results are clamped without redrawing or
	/// sound: with three modes, pressing +1 at index 2 gives 3, which is clamped back to 2.
	/// </summary>
	public void ChangeGameModeFunc(int val)
	{
		gameModeChooser += (val);
		if (gameModeChooser < 0)
		{
			gameModeChooser = 0;
		}
		else if (gameModeChooser >= gameModes.Length)
		{
			gameModeChooser = gameModes.Length - 1;
		}
		else
		{
			for (int i = 0; i < gameModes.Length; i++)
			{
				gameModes[i].SetActive(false);
			}
			gameModes[gameModeChooser].SetActive(true);
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
		}
	}

	/// <summary>
	/// The request is sent only when the player has enough money, and the confirmation shows before
	/// the lobby server replies.
	/// </summary>
	public void SendTBRequest(int entryPrice)
	{
		int myMoney = mController.getMoneyAmount();
		if (myMoney >= entryPrice)
		{
			GamePanel.SetActive(false);
			infoPopUp.SetActive(true);
			infoPopUpText.text = Localization.GetEquivalent("match request was sent");
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
			StartCoroutine(SetTBRequest(88, lastOpenedPlayerID, entryPrice));
		}
	}

	/// <summary>
	/// Without enough money nothing happens; otherwise SendLiveRequest shows the waiting profile
	/// after the server accepts.
	/// </summary>
	public void SendLiveMatchRequest(int entryPrice)
	{
		int myMoney = mController.getMoneyAmount();
		if (myMoney >= entryPrice)
		{
			StartCoroutine(SendLiveRequest(11, lastOpenedPlayerID, entryPrice));
		}
	}

	public void CloseLiveMatch()
	{
		StartCoroutine(CloseLiveMatch(13, lastOpenedPlayerID, liveMatchLobbyID));
	}

	public void viewMatchResults(string _leagueMatchID)
	{
		aController.PlaySound("click");
		aController.PlaySound("whoosh");
		leagueMatchResultsLoadingPanel.SetActive(true);
		leagueMatchResultsPanel.SetActive(true);
		StartCoroutine(GetMatchResults(12, _leagueMatchID));
	}

	/// <summary>
	/// Nothing starts unless GetTournamentData stored real lobby data.
	/// </summary>
	public void StartTournamentMatch()
	{
		if (lobMatchData == string.Empty || lobMatchData == null || lobMatchData == "nope")
		{
			return;
		}
		tournamentPanelLoadingPanel.SetActive(true);
		StartCoroutine(SetTournamentEnter(10));
	}

	/// <summary>
	/// The flag makes the profile use the server's league name and emblem, since no search row
	/// exists.
	/// </summary>
	public void SearchLeagueMatch()
	{
		isSearchedFromMatches = true;
		StartCoroutine(GetSearchedLeagueMatch(18));
	}

	/// <summary>
	/// Asks the server to create the league. "exist!" means the player is already in another
	/// league. Any other reply is taken as the new league ID and joined with the local values into
	/// a five-field record for SetLeagueData.
	/// </summary>
	IEnumerator CreateLeagueData(int chooser, string _userID, int _emblemID, string _leagueName, int _playerLevel)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", _userID);
		Form.AddField("LeagueName", _leagueName);
		Form.AddField("LeagueEmblem", _emblemID);
		Form.AddField("LeaguePlayerLevel", _playerLevel);
		Form.AddField("Token", TokenGenerator.token);
		WWW SetData = new WWW(SetLeagueURL, Form);
		yield return SetData;
		if (SetData.text.Trim() == "exist!")
		{
			infoPopUpText.text = Localization.GetEquivalent("you already in an other league!");
			infoPopUp.SetActive(true);
		}
		else if (SetData.text != null)
		{
			string data = SetData.text.Trim() + "/" + _leagueName + "/" + _emblemID + "/" + _playerLevel + "/" + _userID;
			SetLeagueData(data);
		}
	}

	/// <summary>
	/// "nope!" means the player has no league, so the stored league becomes "0" and the create form
	/// appears. Any non-empty reply is parsed as a league record, and the loader is hidden in every
	/// case.
	/// </summary>
	IEnumerator GetLeagueData(int chooser, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("UserID", userID);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
		if (getData.text.Trim() == "nope!")
		{
			dataObj.SetLeagueData("0");
			leagueID = "0";
			createLeaguePanel.SetActive(true);
			leagueExistPanel.SetActive(false);
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
		}
		else if (getData.text.Trim() != string.Empty)
		{
			SetLeagueData(getData.text.Trim());
		}
		leagueMainLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Posts the user ID; the reply is not read.
	/// </summary>
	IEnumerator CheckLeagueData(int chooser)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", userID);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
	}

	/// <summary>
	/// The loader is hidden by setLeagueLeaderboard once rows are built, so an empty reply leaves
	/// it shown.
	/// </summary>
	IEnumerator GetLeagueLeaderboards(int chooser)
	{
		leagueRanksLoadingPanel.SetActive(true);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() != string.Empty)
		{
			setLeagueLeaderboard(setData.text.Trim());
		}
	}

	/// <summary>
	/// The reply is ignored if the field changed while waiting, by comparing against leagueName
	/// (switch 0) or newLeagueName (switch 1). Otherwise "true" marks the name as taken and "false"
	/// as free; any other reply leaves the status unchanged.
	/// </summary>
	IEnumerator CheckLeagueName(int chooser,string _leagueName, Button _functionButton, GameObject[] _availableStatusObjects, int _switchVal)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueName", _leagueName);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
		if ((_switchVal == 0 && _leagueName != leagueName) || (_switchVal == 1 && _leagueName != newLeagueName))
		{
			_functionButton.interactable = false;
			_availableStatusObjects[1].SetActive(true);
			_availableStatusObjects[0].SetActive(false);
		}
		else if (getData.text.Trim() == "true")
		{
			_functionButton.interactable = false;
			_availableStatusObjects[1].SetActive(true);
			_availableStatusObjects[0].SetActive(false);
		}
		else if (getData.text.Trim() == "false")
		{
			_availableStatusObjects[1].SetActive(false);
			_availableStatusObjects[0].SetActive(true);
			_functionButton.interactable = true;
		}
	}

	/// <summary>
	/// Sends the typed name along with leaguePlayerLevel.
	/// </summary>
	IEnumerator GetSearchPlayerData(int chooser, string _playerName)
	{
		searchPlayersLoadingPanel.SetActive(true);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("SearchDisplayname", _playerName);
		Form.AddField("LeaguePlayerLevel", leaguePlayerLevel);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
		if (getData.text != null)
		{
			SetSearchPlayers(getData.text.Trim());
		}
		searchPlayersLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// Sends the name with the unfilled and equal-level filters, your own league ID and myLevel.
	/// </summary>
	IEnumerator GetSearchLeagueData(int chooser, string _leagueName, string _leagueID)
	{
		searchLeagueLoadingPanel.SetActive(true);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("SearchLeagueName", _leagueName);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("IsUnFilled", isUnFilled);
		Form.AddField("IsEqualLevel", isEqualLevel);
		Form.AddField("MyLevel", myLevel);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
		if (getData.text != null)
		{
			SetSearchLeagues(getData.text.Trim());
		}
		searchLeagueLoadingPanel.SetActive(false);
	}

	/// <summary>
	/// The fetched league's ID is kept for ApplyToLeague before the profile is drawn.
	/// </summary>
	IEnumerator GetLeagueProfile(int chooser, string _leagueID)
	{
		searchedLeagueProfileLoadingPanel.SetActive(true);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
		if (getData.text != null)
		{
			appliedLeagueID = _leagueID;
			setLeagueProfileData(getData.text.Trim());
		}
		searchedLeagueProfileLoadingPanel.SetActive(false);

	}

	/// <summary>
	/// Invites are posted to the notification endpoint; only a "done!" reply confirms and closes
	/// the profile.
	/// </summary>
	IEnumerator SendLeagueInvite(int chooser, string _invitedUserID, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("OtherUserID", _invitedUserID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetNotificationURL, Form);
		yield return setData;
		if (setData.text.Trim() == "done!")
		{
			aController.PlaySound("whoosh");
			infoPopUp.SetActive(true);
			infoPopUpText.text = Localization.GetEquivalent("invite request was sent");
			playerProfilePanel.SetActive(false);
		}
	}

	IEnumerator ApplyLeagueCor(int chooser, string _userID, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("UserID", _userID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetNotificationURL, Form);
		yield return setData;
		if (setData.text.Trim() == "done!")
		{
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
			infoPopUp.SetActive(true);
			infoPopUpText.text = Localization.GetEquivalent("league apply was sent");
			leagueProfilePanel.SetActive(false);
		}
	}

	IEnumerator SetTBRequest(int chooser, string _otherUserID, int _entryPrice)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", userID);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("EntryPrice", _entryPrice);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLobbyURL, Form);
		yield return setData;
	}

	/// <summary>
	/// The reply is "status:title:lobbyID". The lobby ID is stored before the status check so
	/// CloseLiveMatch can cancel it, and the listener handle is kept so it can be stopped.
	/// </summary>
	IEnumerator SendLiveRequest(int chooser, string _otherUserID, int _entryPrice)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", userID);
		Form.AddField("OtherUserID", _otherUserID);
		Form.AddField("EntryPrice", _entryPrice);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLobbyURL, Form);
		yield return setData;
		string[] gatheredData = setData.text.Trim().Split(':');
		liveMatchLobbyID = gatheredData[2];
		if (gatheredData[0] == "done!")
		{
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
			GamePanel.SetActive(false);
			playerProfilePanel.SetActive(false);
			liveMatchAvatarImage.sprite = playerProfileAvatarImage.sprite;
			liveMatchUsernameText.text = playerProfileUsernameText.text;
			liveMatchPlayerProfile.SetActive(true);
			liveMatchListenerCor = StartCoroutine(StartLiveMatchListener(12, gatheredData[1], gatheredData[2], _entryPrice));
		}
	}

	/// <summary>
	/// Polls the lobby every 2.5 seconds. A '#'-split reply of "2" means accepted and starts the
	/// match with field 1, "3" keeps waiting, and anything else closes the waiting profile with a
	/// denial popup.
	/// </summary>
	IEnumerator StartLiveMatchListener(int chooser, string thisPlayerTitle, string lobbyID, int _entryPrice)
	{
		bool isMatchListener = true;
		while (isMatchListener)
		{
			yield return new WaitForSeconds(2.5f);
			WWWForm Form = new WWWForm();
			Form.AddField("Selecter", chooser);
			Form.AddField("Lobby", lobbyID);
			Form.AddField("Token", TokenGenerator.token);
			WWW setData = new WWW(SetLobbyURL, Form);
			yield return setData;
			string[] gatheredArray = setData.text.Trim().Split('#');
			if (gatheredArray[0] == "2")
			{
				// Both names and avatars come from your own member rows, so the opponent must be
				// the member opened by ViewPlayer. If the current user is not listed, polling ends
				// without starting a match.
				int indexVal = Array.IndexOf(thisLeaguePlayerIDs, userID);
				if (indexVal == -1)
				{
					yield return null;
				}
				else
				{
					string myDisp = leagueUsers[indexVal].transform.GetChild(0).GetComponent<Text>().text;
					string otherDisp = leagueUsers[lastOpenedPlayerIndis].transform.GetChild(0).GetComponent<Text>().text;
					Sprite mySpr = leagueUsers[indexVal].transform.GetChild(1).GetComponent<Image>().sprite;
					Sprite otherSpr = leagueUsers[lastOpenedPlayerIndis].transform.GetChild(1).GetComponent<Image>().sprite;
					oController.StartLeagueLiveMatch(lobbyID, userID, lastOpenedPlayerID, "Player1", "Player2", myDisp, otherDisp, gatheredArray[1], _entryPrice, mySpr, otherSpr);
				}
				isMatchListener = false;
			}
			else if (gatheredArray[0] == "3")
			{
				continue;
			}
			else
			{
				liveMatchPlayerProfile.SetActive(false);
				infoPopUpText.text = Localization.GetEquivalent("player denied match request!");
				infoPopUp.SetActive(true);
				aController.PlaySound("click");
				aController.PlaySound("whoosh");
				isMatchListener = false;
			}
		}
	}

	/// <summary>
	/// Waits 2.5 seconds, then cancels the lobby; the listener is stopped only when the server
	/// answers "done!".
	/// </summary>
	IEnumerator CloseLiveMatch(int chooser, string _otherPlayerID, string lobbyID)
	{
		yield return new WaitForSeconds(2.5f);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Lobby", lobbyID);
		Form.AddField("OtherUserID", _otherPlayerID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLobbyURL, Form);
		yield return setData;
		if (setData.text.Trim() == "done!")
		{
			StopCoroutine(liveMatchListenerCor);
			liveMatchPlayerProfile.SetActive(false);
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
		}
	}

	IEnumerator CreateTournament(int chooser, string _leaguePlayers, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("LeaguePlayers", _leaguePlayers);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() == "done!")
		{
			aController.PlaySound("whoosh");
			infoPopUpText.text = Localization.GetEquivalent("tournament has started!");
			infoPopUp.SetActive(true);
		}
	}

	/// <summary>
	/// "nope!" means no tournament. Otherwise the '#' fields are 0 and 1 dates, 2 tournament ID, 11
	/// a flag and 12 lobby data. With the flag "1" and at least 8 hours between the dates (20:00
	/// minus 11:00 is 9, for example), the tour is marked ended and the lobby is told to close it.
	/// </summary>
	IEnumerator GetTournamentData(int chooser, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("UserID", userID);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() == "nope!")
		{
			yield return null;
		}
		else
		{
			string[] liveData = setData.text.Trim().Split('#');
			DateTime date1 = DateTime.Parse(liveData[0]);
			DateTime date2 = DateTime.Parse(liveData[1]);
			var timeSpan = date1.Subtract(date2);
			lobMatchData = liveData[12];
			isTournamentTourEnd = false;
			enterTournamentMatchButton.SetActive(false);
			if (liveData[11] == "1" && timeSpan.TotalHours >= 8)
			{
				isTournamentTourEnd = true;
				StartCoroutine(SetEndTournamentLobby(99,liveData[2]));
			}
			setTournamentPanel(liveData);
		}
	}

	IEnumerator SetEndTournamentLobby(int chooser, string _tournamentID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("SwitchVal", 1);
		Form.AddField("TournamentID", _tournamentID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLobbyURL, Form);
		yield return setData;
	}

	IEnumerator SendLeagueMatchRequest(int chooser, string _leagueID, string _otherLeagueLeaderID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("OtherLeagueLeaderID", _otherLeagueLeaderID);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
	}

	IEnumerator GetLeagueMatches(int chooser, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("UserID", userID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() == "nope!")
		{
			leagueMatchesLoadingPanel.SetActive(false);
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
		}
		else
		{
			setLeagueMatches(setData.text.Trim());
		}
	}

	IEnumerator GetMatchResults(int chooser, string _leagueMatchID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueMatchID", _leagueMatchID);
		Form.AddField("LeagueID", leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() != string.Empty)
		{
			setMatchResults(setData.text.Trim());
		}
	}

	/// <summary>
	/// Switch 0 renames, 1 changes the emblem to leagueEmblemID (already set by SetEmblem) and 2
	/// posts the allow-requests toggle without any feedback. Local names and images change only
	/// after "done!".
	/// </summary>
	IEnumerator SetLeagueSettings(int chooser, int _switch, string _newLeagueName, int _newEmblemID, int _allowStatus)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("NewLeagueName", _newLeagueName);
		Form.AddField("NewEmblemID", _newEmblemID);
		Form.AddField("AllowStatus", _allowStatus);
		Form.AddField("SwitchVal", _switch);
		Form.AddField("LeagueID", leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (_switch == 2)
		{
			yield return null;
		}
		else if (setData.text.Trim() == "done!")
		{
			infoPopUpText.text = Localization.GetEquivalent("changed!");
			infoPopUp.SetActive(true);
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
			if (_switch == 0)
			{
				leagueName = _newLeagueName;
				leagueNameText.text = leagueName;
				changeAvailableStatus[0].SetActive(false);
				changeAvailableStatus[1].SetActive(false);
				changeLeaguenamePanel.SetActive(false);
			}
			else if (_switch == 1)
			{
				leagueEmblem.sprite = avatarController.getLeagueEmblem(leagueEmblemID);
			}
		}
	}

	/// <summary>
	/// Posts the current leagueID and leagueName fields. On "done!" the league is cleared locally,
	/// the create form is prepared and the league panel closes.
	/// </summary>
	IEnumerator DisbandLeagueCor(int chooser, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", leagueID);
		Form.AddField("LeagueName", leagueName);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() == "done!")
		{
			dataObj.SetLeagueData("0");
			leagueID = "0";
			createLeaguePanel.SetActive(true);
			leagueExistPanel.SetActive(false);
			disbandLeaguePanel.SetActive(false);
			leagueSettingsPanel.SetActive(false);
			leaguePanel.GetComponent<Animator>().SetTrigger("closeLeaguePanel");
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
		}
	}

	/// <summary>
	/// The name sent is resolved first: the kicked member's row name when the leader kicks, or your
	/// own display name when leaving. The leader ID is always the first member ID.
	/// </summary>
	IEnumerator KickFromLeague(int chooser, string _leagueID, string _playerID)
	{
		string displaynameVal = string.Empty;
		if (userID == thisLeaguePlayerIDs[0])
		{
			int indis = Array.IndexOf(thisLeaguePlayerIDs, _playerID);
			displaynameVal = leagueUsers[indis].transform.GetChild(0).GetComponent<Text>().text;
		}
		else
		{
			displaynameVal = dataObj.getDisplayName();
		}
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("OtherUserID", _playerID);
		Form.AddField("LeagueName", leagueName);
		Form.AddField("Displayname", displaynameVal);
		Form.AddField("LeaderID", thisLeaguePlayerIDs[0]);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if (setData.text.Trim() == "done!")
		{
			// The leader stays and forces tab 0 to reload. A member who left clears the stored
			// league and closes the panel.
			if (userID == thisLeaguePlayerIDs[0])
			{
				lastOpenedPanel = 1;
				playerProfilePanel.SetActive(false);
				kickPlayerPanel.SetActive(false);
				SelectPanel(0);
			}
			else
			{
				dataObj.SetLeagueData("0");
				leagueExistPanel.SetActive(false);
				kickPlayerPanel.SetActive(false);
				leaguePanel.GetComponent<Animator>().SetTrigger("closeLeaguePanel");
			}
			aController.PlaySound("click");
			aController.PlaySound("whoosh");
		}
	}

	/// <summary>
	/// The trimmed member list is passed to the string overload of CreateTournament, which draws
	/// the pairs.
	/// </summary>
	IEnumerator GetOnlyPlayers(int chooser, string _leagueID)
	{
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", _leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLeagueURL, Form);
		yield return setData;
		if(setData.text.Trim() != string.Empty)
		{
			CreateTournament(setData.text.Trim());
		}
	}

	/// <summary>
	/// Works out which side of the lobby the current user is on from lobMatchData, then asks the
	/// server to enter. Player 2 swaps the titles, stats and SwitchVal 2. An opponent who has left
	/// keeps the "-" name and a null sprite.
	/// </summary>
	IEnumerator SetTournamentEnter(int chooser)
	{
		string[] lobMatchValues = lobMatchData.Split('/'); //0:lobbyID 1:player1UserID 2:player2UserID 5:player1MatchData 6:player2MatchData 7:moneyVal
		string lobbyID = lobMatchValues[0];
		string thisPlayerTitle = "Player1";
		string otherPlayerTitle = "Player2";
		string otherUserID = string.Empty;
		string meStats = string.Empty;
		string thisPlayerDisplayname = "-";
		string otherPlayerDisplayname = "-";
		Image thisPlayerAvatarImage = null;
		Image otherPlayerAvatarImage = null;
		int moneyVal = int.Parse(lobMatchValues[7]);
		int switchVal = 1;
		GameObject thisPlayerObject = null;
		GameObject otherPlayerObject = null;
		if (userID == lobMatchValues[1])
		{
			meStats = lobMatchValues[5];
			otherUserID = lobMatchValues[2];
			int myIndis = Array.IndexOf(thisLeaguePlayerIDs, lobMatchValues[1]);
			int otherIndis = Array.IndexOf(thisLeaguePlayerIDs, lobMatchValues[2]);
			thisPlayerObject = leagueUsers[myIndis];
			if(otherIndis != -1)
			{ 
				otherPlayerObject = leagueUsers[otherIndis];
			}
		}
		else if (userID == lobMatchValues[2])
		{
			meStats = lobMatchValues[6];
			otherUserID = lobMatchValues[1];
			thisPlayerTitle = "Player2";
			otherPlayerTitle = "Player1";
			switchVal = 2;
			int myIndis = Array.IndexOf(thisLeaguePlayerIDs, lobMatchValues[2]);
			int otherIndis = Array.IndexOf(thisLeaguePlayerIDs, lobMatchValues[1]);
			thisPlayerObject = leagueUsers[myIndis];
			if (otherIndis != -1)
			{
				otherPlayerObject = leagueUsers[otherIndis];
			}
		}
		thisPlayerDisplayname = thisPlayerObject.transform.GetChild(0).GetComponent<Text>().text;
		thisPlayerAvatarImage = thisPlayerObject.transform.GetChild(1).GetComponent<Image>();
		if(otherPlayerObject != null)
		{
			otherPlayerDisplayname = otherPlayerObject.transform.GetChild(0).GetComponent<Text>().text;
			otherPlayerAvatarImage = otherPlayerObject.transform.GetChild(1).GetComponent<Image>();
		}
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("Lobby", lobbyID);
		Form.AddField("SwitchVal", switchVal);
		Form.AddField("Token", TokenGenerator.token);
		WWW setData = new WWW(SetLobbyURL, Form);
		yield return setData;
		// On "done!" control passes to the notification controller's match start; on any other
		// reply the loader is hidden so the user can retry.
		if(setData.text.Trim() == "done!")
		{
			nController.StartMatchFunc(lobbyID,userID,otherUserID,thisPlayerTitle,otherPlayerTitle,thisPlayerDisplayname,otherPlayerDisplayname,meStats,moneyVal, thisPlayerAvatarImage.sprite,otherPlayerAvatarImage == null ? null : otherPlayerAvatarImage.sprite,true,false);
		}
		else
		{
			tournamentPanelLoadingPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Asks the server for a league to play against; "nope!" shows a popup and any other reply
	/// opens that league's profile.
	/// </summary>
	IEnumerator GetSearchedLeagueMatch(int chooser)
	{
		searchedLeagueProfileLoadingPanel.SetActive(true);
		WWWForm Form = new WWWForm();
		Form.AddField("Selecter", chooser);
		Form.AddField("LeagueID", leagueID);
		Form.AddField("Token", TokenGenerator.token);
		WWW getData = new WWW(SetLeagueURL, Form);
		yield return getData;
		searchedLeagueProfileLoadingPanel.SetActive(false);
		if(getData.text.Trim() == "nope!")
		{
			infoPopUpText.text = Localization.GetEquivalent("no match found!");
			infoPopUp.SetActive(true);
		}
		else
		{
			setLeagueProfileData(getData.text.Trim());
		}
	}

	/// <summary>
	/// The 1x1 texture is only a container; LoadImageIntoTexture resizes it to the downloaded
	/// image. The sprite covers the whole texture with a centred pivot and is applied when the
	/// download finishes.
	/// </summary>
	IEnumerator downloadImg(string filename, Image img)
	{
		string dURL = downloadImageUrl + filename;
		Texture2D texture = new Texture2D(1, 1);
		WWW www = new WWW(dURL);
		yield return www;
		www.LoadImageIntoTexture(texture);
		Sprite image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		img.sprite = image;
	}
}
