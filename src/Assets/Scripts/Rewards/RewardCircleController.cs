/*
 * Every two seconds after enabling, resets one RewardCircle's scale, cycling through indices 2, 1,
 * 0 and then repeating.
 */
using UnityEngine;
using System.Collections;

public class RewardCircleController : MonoBehaviour {
    public GameObject[] rewardCircleObjects;
    private int counter = 2;
    private void OnEnable()
    {
        StartCoroutine(ResetCircles());
    }

    IEnumerator ResetCircles()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            // At least three entries must be present.
            rewardCircleObjects[counter].GetComponent<RewardCircle>().ResetPositions();
            counter--;
            if (counter < 0)
            {
                counter = 2;
            }
        }
    }
}
