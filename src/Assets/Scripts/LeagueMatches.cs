/*
 * Shows one league-versus-league match card and lets the user enter that league match. SetData
 * runs first. It splits a '#'-separated record and fills in the league names, emblems and scores.
 * A finished match shows its date and the winner label. An active match shows the start button or
 * the info text, and either starts a countdown or ends the match at once. SetEndLeagueMatchLobby
 * posts to the league URL and removes the card when the server replies "done!". MatchFunction
 * relies on the state SetData stored and posts to the lobby URL through SetMatchEnter.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Facebook.Unity;
public class LeagueMatches : MonoBehaviour {
    //LOBBY
    public Image league1Emblem, league2Emblem;
    public Text league1NameText, league2NameText;
    public Text league1ScoreText, league2ScoreText;
    public Text timerText;
    public Text infoText;
    public GameObject league1_WinnerText_Turkish;
    public GameObject league1_WinnerText_English;

    public GameObject league2_WinnerText_Turkish;
    public GameObject league2_WinnerText_English;

    public GameObject startButton;
    //DATA
    string SetLeagueURL,SetLobbyURL;
    string leagueMatchID;
    string matchData;
    string league1ID, league2ID;
    GameObject thisUser;
    GameObject loadingPanel;

    DateTime matchStartTime;
    DateTime systemCurrentTime;
    DateTime finishTime;

    AvatarController aController;
    NotificationController nController;
    void setAvatar(string _avatarID, Image img)
    {
        img.sprite = aController.getLeagueEmblem(int.Parse(_avatarID));
    }
    public void SetData(string data, GameObject _leagueUser, NotificationController _nController,GameObject _loadingPanel)
    {
        aController = GameObject.FindGameObjectWithTag("AvatarController").GetComponent<AvatarController>();
        SetLeagueURL = URLData.GetURL(8);
        SetLobbyURL = URLData.GetURL(1);
        
        thisUser = _leagueUser;
        nController = _nController;
        loadingPanel = _loadingPanel;
        // The record needs at least 13 fields (indices 0 to 12), or the lookups below throw. Index
        // 0 is the match ID, 1 the status, 2 the server's current time, 3 the start time, 4-5 the
        // league IDs, 6-7 the names, 8-9 the emblem indices, 10-11 the scores and 12 the match
        // data.
        string[] gData = data.Split('#');
        int l1S = int.Parse(gData[10]);
        int l2S = int.Parse(gData[11]);

        league1ID = gData[4];
        league2ID = gData[5];

        matchData = gData[12];//gett*user*status*avatarID*startTime *
        string l1Name = gData[6];
        string l2Name = gData[7];
        string l1Emblem = gData[8];
        string l2Emblem = gData[9];
        string statusText = gData[1];//active or finished
        leagueMatchID = gData[0];
            // DateTime.Parse reads the string using the device's current culture.
            matchStartTime = DateTime.Parse(gData[3]);
        
        if (statusText == "2")//finished
        {
            if (Application.systemLanguage==SystemLanguage.Turkish)
            {
                // The Turkish layout is day:month:year, and the other layout is month:day:year.
                // The "00" format still prints all digits, so a year of 2024 shows as "2024".
                timerText.text = matchStartTime.Day.ToString("00") + ":" + matchStartTime.Month.ToString("00") + ":" + matchStartTime.Year.ToString("00");
            }
            else
            {
                timerText.text = matchStartTime.Month.ToString("00") + ":" + matchStartTime.Day.ToString("00") + ":" + matchStartTime.Year.ToString("00");
            }
           
            // Equal scores fall through both branches, so no winner label is shown.
            if (l1S>l2S)//win league 1
            {
                if (Application.systemLanguage == SystemLanguage.Turkish)
                {
                    league1_WinnerText_Turkish.SetActive(true);
                }else
                {
                    league1_WinnerText_English.SetActive(true);
                }
            }else if (l2S>l1S)//win league 2
            {
                if (Application.systemLanguage == SystemLanguage.Turkish)
                {
                    league2_WinnerText_Turkish.SetActive(true);
                }
                else
                {
                    league2_WinnerText_English.SetActive(true);
                }
            }
        }
        else//active
        {
            systemCurrentTime = DateTime.Parse(gData[2]);
            // A match lasts 12 hours from its start time, and TimerCounter counts down to
            // finishTime.
            finishTime = matchStartTime.AddHours(12);

            TimeSpan elapsed = systemCurrentTime.Subtract(matchStartTime);

            // "nope" means there is no game for this user, so the button and the info text keep
            // their default states.
            if (matchData!="nope")
            {
                string[] matchArray = matchData.Split('*');
                // The third '*' part is the game's status. Only "0" shows the start button.
                string matchState = matchArray[2];

                if (matchState=="0")//active
                {
                    startButton.SetActive(true);
                    infoText.gameObject.SetActive(false);
                }
                else
                {
                    startButton.SetActive(false);
                    infoText.gameObject.SetActive(true);
                }
            }
            

            // When the match has run out, the method returns before the names, emblems and scores
            // are filled in.
            if (elapsed.TotalHours >= 12)//finished
            {
                StartCoroutine(SetEndLeagueMatchLobby(10));  
                return;
            }
            else
            {
                //timer
                StartCoroutine(TimerCounter(systemCurrentTime));   
            }                   
        }

        //set text
        league1NameText.text = l1Name;
        league1Emblem.sprite = aController.getLeagueEmblem(int.Parse(l1Emblem));
        league2NameText.text = l2Name;
        league2Emblem.sprite = aController.getLeagueEmblem(int.Parse(l2Emblem));

        league1ScoreText.text = string.Empty + l1S;
        league2ScoreText.text = string.Empty + l2S;
    }
    //startMATCH
    public void MatchFunction()
    {
        // Null, empty and "nope" all mean there is no game to enter, so the button does nothing.
        if (matchData == "")
        {
            return;
        }else if (matchData==null)
        {
            return;
        }else if (matchData == "nope")
        {
            return;
        }

        // The loading panel stays visible until SetMatchEnter either hands off to the game or
        // hides it again.
        loadingPanel.SetActive(true);
        StartCoroutine(SetMatchEnter(10));
    }
    //countDown Timer
    IEnumerator TimerCounter(DateTime timer)
    {
        // The clock starts at server time plus 180 seconds. For example, with a 10:00 start and a
        // 20:00 server time, finishTime is 22:00 and the first display reads 01:57:00.
        timer = timer.AddSeconds(180);
        while (true)
        {
            TimeSpan _diff = finishTime.Subtract(timer);

            if (finishTime>timer)
            {
                // Adding one second per one-second wait keeps the clock based on server time
                // rather than the device clock.
                timer = timer.AddSeconds(1);
                timerText.text = _diff.Hours.ToString("00") + ":" + _diff.Minutes.ToString("00") + ":" + _diff.Seconds.ToString("00");
            }
            else
            {
                timerText.text = "00:00:00";
            }


            // Once time is up, a new end request starts every second until one succeeds.
            // Destroying the GameObject then stops all of its coroutines.
            if (_diff.TotalSeconds <= 0)//finished
            {
                StartCoroutine(SetEndLeagueMatchLobby(10));
            }

            yield return new WaitForSeconds(1f);
        }
    }
    IEnumerator SetEndLeagueMatchLobby(int chooser)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter",chooser);
        Form.AddField("LeagueMatchID", leagueMatchID);

        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(SetLeagueURL, Form);
        yield return setData;
        // Only the exact reply "done!" (after trimming) removes the card. Any other reply leaves
        // it in place.
        if (setData.text.Trim() == "done!")
        {
            Destroy(gameObject);
        }
    }
    IEnumerator SetMatchEnter(int chooser)
    {
        string[] matchArray = matchData.Split('*');//gett*user*status*avatarID*startTime *
        // thisUser must have a Text on child 0 and an Image on child 1.
        string thisDisplayname = thisUser.transform.GetChild(0).GetComponent<Text>().text;
        Sprite thisAvatar = thisUser.transform.GetChild(1).GetComponent<Image>().sprite;
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter",chooser);
        Form.AddField("Lobby", matchArray[0]);
        Form.AddField("SwitchVal",1);

        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(SetLobbyURL, Form);
        yield return setData;
        if (setData.text.Trim()== "done!")
        {
            // League 2's name and emblem are passed as the opponent. The first, second and fourth
            // '*' parts of the match data are passed through as they are.
            nController.StartMatchFunc(matchArray[0], matchArray[1], league2ID, "Player1", "Player2", thisDisplayname, league2NameText.text, matchArray[3], 500, thisAvatar, league2Emblem.sprite, false, true);
        }
        else
        {
            // Hiding the panel on any other reply lets the user press start again.
            loadingPanel.SetActive(false);
        }        
    }
}
