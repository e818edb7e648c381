/*
 * Closes UI panels with click and whoosh sounds taken from the tagged AudioController. closePanel
 * fires the panel's "closePanel" animator trigger, disablePanel hides the panel at once, and
 * getPanel hides a given panel 0.7 seconds later.
 */
using UnityEngine;

public class CloseBut : MonoBehaviour {

	public GameObject panelObj;
	private GameObject whooshSound;
	private GameObject clickSound;
	private AudioController audioCont;
	private GameObject panelToClose;

	// Use this for initialization
	public void Start () {
		audioCont = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioController>();
		clickSound = audioCont.GetAudio(0);
		whooshSound = audioCont.GetAudio(1);
	}

	public void closePanel () {
		playSound ("click");
		playSound ("whoosh");
		panelObj.GetComponent<Animator>().SetTrigger("closePanel");
	}

	public void getPanel(GameObject panel){
		this.panelToClose = panel;
		// Only one panel is held, so a second call within 0.7 seconds makes both scheduled calls
		// hide the newer panel.
		Invoke("closePanel2", 0.7f);
	}

	private void closePanel2 (){
		panelToClose.SetActive(false);
	}

	public void disablePanel () {
		playSound ("click");
		playSound ("whoosh");
		panelObj.SetActive (false);
	}

	public void playSound(string val){
		// PlayerPrefs.GetFloat returns 0 for a missing key, so sounds stay silent until "SFXValue"
		// is above zero. Each sound is a copy of the prefab, removed after 2 seconds.
		if(PlayerPrefs.GetFloat("SFXValue") == 0){return;}
		GameObject go = null;
		switch(val){
			case "click":
				go = clickSound;
				break;
			case "whoosh":
				go = whooshSound;
				break;
		}
		GameObject goTemp = Instantiate(go);
		goTemp.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
		Destroy(goTemp,2);
	}

}
