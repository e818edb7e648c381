using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using Facebook.Unity;
public class LoadingRotater : MonoBehaviour {
    /// <summary>
    /// Degrees turned about local Z each frame, so speed follows frame rate.
    /// </summary>
    public float rotateVal = 4f;
    // Use this for initialization
    void Start () {
		
	}
	// Update is called once per frame
	void Update () {
        this.transform.Rotate(Vector3.forward * rotateVal);
	}
}
