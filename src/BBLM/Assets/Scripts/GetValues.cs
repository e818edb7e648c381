/*
 * Sends form posts to one server URL and routes the replies to the menu and online-panel
 * controllers. Each request is a coroutine that posts a "Selecter" code plus user fields, waits
 * for the response, then passes the text on. Start caches the URL and both controllers, so calls
 * made before it runs find them unset. Stats and rank replies are first checked for "logout",
 * which destroys tagged objects and reloads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetValues : MonoBehaviour {

    public GameObject onlinePanel;
    public GameObject loadingPanel;

    private string getUrl;
    private MainMenuController controller;
    private OnlinePanelController ONcontroller;

    private void Start()
    {
        getUrl = URLData.GetURL(4);
        controller = GetComponent<MainMenuController>();
        ONcontroller = onlinePanel.GetComponent<OnlinePanelController>();
    }

    /// <summary>
    /// Chooser is both the switch key and the Selecter value posted; codes other than 2, 3, 4 and
    /// 44 do nothing.
    /// </summary>
    public void getVal(int chooser,string UserID)
    {
        switch (chooser)
        {
            case 2:
                StartCoroutine(getUsernameStatus(chooser, UserID));
                break;
            case 3:
                StartCoroutine(getStats(chooser, UserID));
                break;
            case 4:
                StartCoroutine(getRanks(chooser, UserID, 0));
                break;
            case 44:
                StartCoroutine(getWeeklyRanks(chooser, UserID, 0));
                break;
        }
    }

    /// <summary>
    /// Runs the same rank request as chooser 4, but with BestFMStatus set to 1 and the caller's
    /// chooser posted as given.
    /// </summary>
    public void getBestFMRank(int chooser, string UserID)
    {
        StartCoroutine(getRanks(chooser, UserID, 1));
    }

    private void checkLogStatus(string val)
    {
        // Compares the trimmed reply exactly, so any other text, including an empty one, leaves
        // the scene as it is.
        if (val == "logout")
        {
            GameObject g = GameObject.FindGameObjectWithTag("AllData");
            GameObject o = GameObject.FindGameObjectWithTag("OController");
            Destroy(o);
            Destroy(g);
            Debug.Log("You pushed logged out!");
            Application.LoadLevel(0);
        }
    }

    IEnumerator getStats(int chooser,string UserID)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("Token", TokenGenerator.token);
        WWW getStatsData = new WWW(getUrl, Form);
        yield return getStatsData;
        checkLogStatus(getStatsData.text.Trim());

        // The pause runs before the panel update whatever the reply was.
        yield return new WaitForSeconds(.6f);
        ONcontroller.setValues(0, getStatsData.text);

    }

    IEnumerator getUsernameStatus(int chooser, string usernameVal)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("Username", usernameVal);
        WWW getStatusData = new WWW(getUrl, Form);
        yield return getStatusData;

        // The username check posts no token and skips the logout check.
        controller.setUsernameStatus(getStatusData.text.Trim());
    }

    IEnumerator getRanks(int chooser, string UserID, int bestFMStatus)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("BestFMStatus", bestFMStatus);
        Form.AddField("Token", TokenGenerator.token);
        WWW getRanksData = new WWW(getUrl, Form);
        yield return getRanksData;
        
        Debug.Log(getRanksData.text.Trim());
        checkLogStatus(getRanksData.text.Trim());
        yield return new WaitForSeconds(.6f);
        ONcontroller.setValues(1, getRanksData.text);

    }

    IEnumerator getWeeklyRanks(int chooser, string UserID, int bestFMStatus)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("BestFMStatus", bestFMStatus);
        Form.AddField("Token", TokenGenerator.token);
        WWW getRanksData = new WWW(getUrl, Form);
        yield return getRanksData;
        checkLogStatus(getRanksData.text.Trim());
        yield return new WaitForSeconds(.6f);
        // A reply such as "12/3600" gives "12" to the panel and "3600" to the timer; a reply
        // without a slash leaves index 1 out of range.
        string[] splitedVal = getRanksData.text.Trim().Split('/');
        ONcontroller.setValues(1, splitedVal[0]);
        controller.setWeeklyRankTimer(splitedVal[1]);

    }
}
