using UnityEngine;

public class TextureController : MonoBehaviour {

    // One stadium design a pack: 0 new york, 1 istanbul, 2 tokyo, 3 the free stadium, 4 las vegas.
    public GameObject[] sceneDesigns;

    public void setSceneDesign(int packVal)
    {
        for (int i = 0; i < sceneDesigns.Length; i++)
            sceneDesigns[i].SetActive(i == packVal);
    }
}
