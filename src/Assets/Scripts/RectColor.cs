/*
 * Animates an Image's colour and fires effector Animator triggers. startAnim fires the triggers
 * and launches ColorAnim, which sets a new target colour every second and reloads the current
 * channels from the image. Update then steps each channel toward that target and writes it back as
 * an opaque Color32. StartOnlyEffectorAnim fires one effector's trigger, chosen by index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RectColor : MonoBehaviour
{
    public GameObject x2Effector;
    public GameObject luckyEffector;
    public GameObject energyEffector;
    public Image colorSprite;
    private float color_R,color_G,color_B;
    private float current_Color_R,current_Color_G,current_Color_B;
    private bool isAnimStarted;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (isAnimStarted == true)
        {
            
            // The step is 2 per frame and is not scaled by deltaTime, so a channel 254 away needs
            // 127 frames and may not arrive before the next target replaces it.
            current_Color_R = Mathf.MoveTowards(current_Color_R, color_R, 2f);
            current_Color_G = Mathf.MoveTowards(current_Color_G, color_G, 2f);
            current_Color_B = Mathf.MoveTowards(current_Color_B, color_B, 2f);
            colorSprite.color = new Color32((byte)current_Color_R, (byte)current_Color_G, (byte)current_Color_B, 255);
        }
	}

    public void startAnim()
    {
        colorSprite.GetComponent<Animator>().SetTrigger("isRun");
        energyEffector.GetComponent<Animator>().SetTrigger("isRun");
        StartCoroutine(ColorAnim());
    }

    public void StartOnlyEffectorAnim(int val)
    {
        switch (val)
        {
            // Value 1 fires nothing, and values outside 0–2 are ignored.
            case 0:
                x2Effector.GetComponent<Animator>().SetTrigger("isRun");
                break;
            case 1:
                break;
            case 2:
                luckyEffector.GetComponent<Animator>().SetTrigger("isRun");
                break;
        }
    }

    IEnumerator ColorAnim()
    {
        yield return new WaitForSeconds(0.3f);
        
        int counter = 0;
        // Counters 0 to 5 pick random targets and 6 settles on pure red, giving seven one-second
        // steps.
        while (counter <= 6)
        {
            if (counter != 6)
            {
                // Integer Random.Range excludes its upper bound, so each channel falls in 0–255
                // and fits the byte casts in Update.
                color_R = Random.Range(0, 256);
                color_G = Random.Range(0, 256);
                color_B = Random.Range(0, 256);
            }
            else
            {
                color_R = 255;
                color_G = 0;
                color_B = 0;
            }
           
            Color32 thisColor = colorSprite.color;
            current_Color_R = thisColor.r;
            current_Color_G = thisColor.g;
            current_Color_B = thisColor.b;
            isAnimStarted = true;
            yield return new WaitForSeconds(1f);
            counter++;
        }
        colorSprite.GetComponent<Animator>().SetTrigger("isRun");
        yield return new WaitForSeconds(1f);
        // Colour steps continue for one second after the final trigger and then stop.
        isAnimStarted = false;
    }
   
}
