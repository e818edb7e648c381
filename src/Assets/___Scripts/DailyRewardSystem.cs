/*
 * Runs a daily reward wheel. StartRotate posts the user id with Selecter 9, and only a "done!"
 * reply spins the wheel: the start button hides and a torque of -deger is applied. After a random
 * 1.1 to 3.1 seconds, StopWhell raises the angular drag so the wheel slows down, and it sets
 * isCheck back to true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DailyRewardSystem : MonoBehaviour {

    public static DailyRewardSystem instance = null;

    void Awake()
    {
        // Only the first instance is stored; later instances leave the static field unchanged.
        if (instance == null)
        {
            instance = this;
        }
    }

    public bool isCheck;
    public Transform CenterWheel;
    public Rigidbody2D RG_Wheel;
    public List<string> itemList = new List<string>();
    public float deger;
    public GameObject StartButton;
    public GameObject rewardTitleEnglish;
    public GameObject rewardTitleTurkish;

    private string setDataURL;

    // Use this for initialization
    void Start()
    {
        setDataURL = URLData.GetURL(3);
		if(Application.systemLanguage == SystemLanguage.Turkish){
				rewardTitleEnglish.SetActive(false);
				rewardTitleTurkish.SetActive(true);
		}
    }

    public void SetCarkData(string data)
    {
        // Appends the first 14 '*'-separated fields to itemList, so data needs at least 14 fields.
        // The list is not cleared, so repeated calls keep adding to it.
        string[] tempString = data.Split('*');
        for (int i = 0; i < 14; i++)
        {
            itemList.Add(tempString[i]);
        }

    }

    public void StartRotate()
    {
        AllData dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
        string UID = dataObj.getUserID();
        StartCoroutine(SetRewardDate(9, UID));
    }

    void StopWhell()
    {
        // Both the drag (0.5 to 0.75) and the stop delay are random, so the final angle differs
        // from spin to spin.
        RG_Wheel.angularDrag = Random.Range(0.5f, 0.75f);
        isCheck = true;
    }

    public void BackButton()
    {
        SceneManager.LoadScene(0);
    }

    IEnumerator SetRewardDate(int chooser, string UserID)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Selecter", chooser);
        Form.AddField("UserID", UserID);
        Form.AddField("Token", TokenGenerator.token);
        WWW getData = new WWW(setDataURL, Form);
        yield return getData;
        if (getData.text.Trim() == "done!")
        {
            isCheck = false;
            StartButton.SetActive(false);
            CenterWheel.GetComponent<Rigidbody2D>().AddTorque(-deger);
            float stopDelay = Random.Range(1.1f, 3.1f);
            Invoke("StopWhell", stopDelay);
        }
    }

}
