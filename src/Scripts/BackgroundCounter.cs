/*
 * Measures how long the app spends out of focus and reports it to the GameController on the same
 * object. Losing focus stamps lastMinimize. Gaining focus calls GoToMaximize, which passes the
 * whole seconds since that stamp to setSeconds. Each focus change also goes to setFocusStatus.
 */
using UnityEngine;
using System.Collections;

public class BackgroundCounter : MonoBehaviour 
{
    private int counterValue = 0, focusCounter = 0, pauseCounter = 0;
    /// <summary>
    /// Starts at creation time, so gaining focus before any loss reports the seconds since
    /// creation.
    /// </summary>
    private System.DateTime lastMinimize = System.DateTime.Now;
    private double minimizedSeconds;

    private GameController controller;

    void OnApplicationPause(bool isGamePause)
    {
    }

    void OnApplicationFocus(bool isGameFocus)
    {
        if (isGameFocus)
        {
            GoToMaximize();
        }
        else
        {
            lastMinimize = System.DateTime.Now;
        }

        controller.setFocusStatus(isGameFocus);
    }

    void Awake()
    {
        controller = GetComponent<GameController>();
    }

    /// <summary>
    /// Adds one to counterValue each second and starts itself again by name, so once started it
    /// keeps counting.
    /// </summary>
    IEnumerator StartCounter()
    {
        yield return new WaitForSeconds(1.0f);
        counterValue++;

        StartCoroutine("StartCounter");
    }

    public void GoToMinimize()
    {
        lastMinimize = System.DateTime.Now;
    }

    public void GoToMaximize()
    {
        minimizedSeconds = (System.DateTime.Now - lastMinimize).TotalSeconds;

        if (controller != null)
        {
            // The cast drops the fraction, so 4.9 seconds are reported as 4.
            controller.setSeconds((int)minimizedSeconds);
        }
    }
}
