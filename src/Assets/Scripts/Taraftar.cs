using UnityEngine;

public class Taraftar : MonoBehaviour {

    // A fan in the stands cheers each basket.
    public void Applause()
    {
        // Needs an Animator on this object whose controller has an "Applause" trigger.
        GetComponent<Animator>().SetTrigger("Applause");
    }
}
