/*
 * Translates each assigned UI text once at startup, using its current content as the lookup key.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchRequest : MonoBehaviour
{ 
    public Text[] notificationTexts;

    private void Start()
    {
        for (int i = 0; i < notificationTexts.Length; ++i)
            notificationTexts[i].text = Localization.GetEquivalent(notificationTexts[i].text);
    }
}
