using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class DenemeSc : MonoBehaviour {


	public Text fpsTEXT;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	IEnumerator fpsCount(){
		while(true){
			yield return new WaitForSeconds(1f);
			float fps = 1/ Time.deltaTime;
			fpsTEXT.text = Mathf.Ceil(fps).ToString();
		}
	}
}
