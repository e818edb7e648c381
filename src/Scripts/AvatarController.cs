/*
 * Shows the player's chosen avatar and saves a new choice to a server. Index 0 shows avatar0's
 * sprite on a separate image, and every other index uses a sprite from avatars. setAvatar updates
 * the display, closes the panel and starts updateAvatar, which posts the choice with the user ID
 * and token and then stores it in the shared AllData object. onlyChangeAvatar changes the display
 * only. A server reply of "logout" destroys the shared data objects and reloads scene 0.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class AvatarController : MonoBehaviour
{
    private string setURL;

    public GameObject avatarPanel, avatarBG;
    public GameObject facebookAvatarObject;
    public Image facebookAvatar;
    public Image normalAvatar;
    public Image avatar0;
    public Sprite[] avatars;
    public Sprite[] leagueEmblems;

    private GameObject clickSound, whooshSound;
    private string UserID;
    private int avatarVal;

    private AllData dataObj;
    private AudioController audioCont;

    void Awake()
    {
        // Resolved in Awake, before Start, so the upload coroutine always has its target ready.
        setURL = URLData.GetURL(3);
    }

    // Use this for initialization
    void Start()
    {
        audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();

        clickSound = audioCont.GetAudio(0);
        whooshSound = audioCont.GetAudio(1);
    }

    void checkLogStatus(string val)
    {
        // Only the exact trimmed reply "logout" triggers this branch; any other reply is ignored
        // here.
        if (val == "logout")
        {
            GameObject dataReference = GameObject.FindGameObjectWithTag("AllData");
            GameObject oController = GameObject.FindGameObjectWithTag("OController");

            Destroy(oController);
            Destroy(dataReference);
            Debug.Log("You pushed logged out!");

            Application.LoadLevel(0);
        }
    }

    void playSound(string val)
    {
        if (PlayerPrefs.GetFloat("SFXValue") == 0)
        {
            return;
        }

        GameObject inst = null;

        switch (val)
        {
            case "click":
                inst = clickSound;
                break;
            case "whoosh":
                inst = whooshSound;
                break;
        }

        // Each sound is a temporary clone of the prefab from AudioController, with its volume
        // taken from SFXValue, and it is destroyed after 2 seconds.
        GameObject ins = Instantiate(inst);
        ins.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        Destroy(ins, 2);
    }

    public void setAvatar(int _avatarVal)
    {
        playSound("click");
        playSound("whoosh");

        avatarVal = _avatarVal;

        // Any index other than 0 indexes avatars directly, so it must be below avatars.Length.
        if (_avatarVal == 0)
        {
            facebookAvatar.sprite = avatar0.sprite;
            facebookAvatarObject.SetActive(true);
            normalAvatar.gameObject.SetActive(false);
        }
        else
        {
            normalAvatar.sprite = avatars[_avatarVal];
            facebookAvatarObject.SetActive(false);
            normalAvatar.gameObject.SetActive(true);
        }

        // AllData is looked up on first use and then reused; updateAvatar relies on it being set
        // here.
        if (dataObj == null)
        {
            dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
        }

        // UserID is stored in a field before the coroutine starts because updateAvatar reads the
        // field, not a parameter.
        UserID = dataObj.getUserID();

        StartCoroutine(updateAvatar(8, _avatarVal.ToString()));

        avatarPanel.GetComponent<Animator>().SetTrigger("closePanel");
    }

    public void openAvatarPanel()
    {
        playSound("click");
        playSound("whoosh");

        avatarPanel.GetComponent<Animator>().SetTrigger("openPanel");
    }

    public Sprite getAvatar(int val)
    {
        return avatars[val];
    }

    public Sprite getLeagueEmblem(int val)
    {
        return leagueEmblems[val];
    }

    public void onlyChangeAvatar(int _avatarVal)
    {
        if (_avatarVal == 0)
        {
            facebookAvatar.sprite = avatar0.sprite;
            facebookAvatarObject.SetActive(true);
            normalAvatar.gameObject.SetActive(false);
        }
        else
        {
            normalAvatar.sprite = avatars[_avatarVal];
            facebookAvatarObject.SetActive(false);
            normalAvatar.gameObject.SetActive(true);
        }
    }

    IEnumerator updateAvatar(int chooser, string avatarVal)
    {
        WWWForm Form = new WWWForm();

        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("AvatarData", avatarVal);
        Form.AddField("Token", TokenGenerator.token);

        WWW setData = new WWW(setURL, Form);
        yield return setData;

        // The local AllData copy is updated once the request finishes, whatever the reply text.
        checkLogStatus(setData.text.Trim());

        dataObj.setAvatarID(avatarVal);
    }
}
