/*
 * Sends account changes to the server. Username and password updates are posted as forms to
 * setUrl, with the password fields passed through Rijndael.Encrypt. The trimmed reply then goes to
 * MainMenuController.setChangedStatus, tagged 1 for username and 2 for password. A "logout" reply
 * first destroys the shared objects and reloads scene 0.
 */
using UnityEngine;
using System.Collections;
using System;

public class SetValues : MonoBehaviour {
    public GameObject onlinePanel;
    string setUrl;
    MainMenuController controller;
    OnlinePanelController ONcontroller;

	void Awake(){
        setUrl = URLData.GetURL(3);
    }

    void Start () {
        controller = GetComponent<MainMenuController>();
        // onlinePanel must be assigned and carry an OnlinePanelController.
        ONcontroller = onlinePanel.GetComponent<OnlinePanelController>();
    }

    void checkLogStatus(string val){
        // The same logout handling as the online panel uses: destroy AllData and OController, then
        // reload scene 0.
        if(val =="logout"){
            GameObject tagObject =GameObject.FindGameObjectWithTag("AllData");
            GameObject onController = GameObject.FindGameObjectWithTag("OController");            
            Destroy(onController);
            Destroy(tagObject);
            Debug.Log("You pushed logged out!");
            Application.LoadLevel(0);
        }
    }

    public void UpdateUsername(string newUsername, string UserID, string password) {
        StartCoroutine(updateUName(2, newUsername, UserID, password));
    }

    public void UpdatePassword(string UserID, string currentPassword, string newPassword) {
        StartCoroutine(updatePWord(7, UserID, currentPassword, newPassword));
    }

    /// <summary>
    /// Selector 2; the current password travels with the new username.
    /// </summary>
    IEnumerator updateUName(int chooser, string newUsername, string UserID, string password) {
        string passwordVal = Rijndael.Encrypt(password);
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter",chooser);
        Form.AddField("UserID",UserID);
        Form.AddField("NewUsername",newUsername);
        Form.AddField("Password",passwordVal);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
        controller.setChangedStatus(setData.text.Trim(),1);
    }

    /// <summary>
    /// Selector 7; password is the current password, and both values are passed through
    /// Rijndael.Encrypt before sending.
    /// </summary>
    IEnumerator updatePWord(int chooser, string UserID, string password, string newPassword) {
        string passwordVal = Rijndael.Encrypt(password);
        string newPasswordVal = Rijndael.Encrypt(newPassword);
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("Password", passwordVal);
        Form.AddField("NewPassword", newPasswordVal);
        Form.AddField("Token", TokenGenerator.token);
        WWW setData = new WWW(setUrl, Form);
        yield return setData;
        checkLogStatus(setData.text.Trim());
        controller.setChangedStatus(setData.text.Trim(),2);
    }
}
