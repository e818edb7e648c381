/*
 * Turns this object to 90 degrees about the Y axis and fires one of seven Animator triggers,
 * Victory0 to Victory6, picked at random because the integer Random.Range excludes its upper bound
 * of 7.
 */
using UnityEngine;

public class Audience : MonoBehaviour {

    Animator audAnim;

	// Use this for initialization
	void Awake () {
        audAnim = GetComponent<Animator>();
	}

    public void setAnimation()
    {
        Debug.Log(this.gameObject.name);
        Quaternion newRotation = Quaternion.Euler(new Vector3(0, 90, 0));
        transform.rotation = newRotation;

        int randomNum = Random.Range(0, 7);
        string triggerName = "Victory" + randomNum;

        audAnim.SetTrigger(triggerName);
    }
}
