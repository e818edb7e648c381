/*
 * At Start, all 36 child rays of maskObject are set moving. Every three seconds after that, each
 * ray snaps back to its spawn point and moves on from there.
 */
using UnityEngine;
using System.Collections;

public class RewardPiyangoController : MonoBehaviour {
    public GameObject rayObject;
    public GameObject maskObject;
    public GameObject pivotObject;
	// Use this for initialization
	void Start () {
        // Needs at least 36 children, each with a RayController.
        for (int i = 0; i < 36; i++)
        {
           maskObject.transform.GetChild(i).GetComponent<RayController>().SetTransform();
        }
        StartCoroutine(Spawner());
	}

    IEnumerator Spawner()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);
            for (int i = 0; i < 36; i++)
            {
                maskObject.transform.GetChild(i).GetComponent<RayController>().ResetTransform();
            }
        }
    }
}
