/*
 * Every ten seconds, starting from Start and for as long as this object lives, calls setAnimation
 * on the Audience component of each object in audienceList.
 */
using UnityEngine;
using System.Collections;

public class AnimatorDeneme : MonoBehaviour {

    public GameObject[] audienceList;

	// Use this for initialization
	void Start () {
        StartCoroutine(anim());
	}

    IEnumerator anim()
    {
        while (true)
        {

            for (int i = 0; i < audienceList.Length; i++)
            {
                audienceList[i].GetComponent<Audience>().setAnimation();
            }

            yield return new WaitForSeconds(10.0f);
        }
    }
}
