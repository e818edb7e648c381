/*
 * Moves a ray along its own up axis and grows its scale every frame once SetTransform turns motion
 * on; ResetTransform snaps it back to where Start found it.
 */
using UnityEngine;

public class RayController : MonoBehaviour {
    private bool ismove;
    private Vector3 spawnpos;
	// Use this for initialization
	void Start () {
        spawnpos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        if (ismove==true)
        {
            transform.position += transform.up * Time.deltaTime;
            transform.localScale += Vector3.one * Time.deltaTime / 2;
        }
          
	}

    public void SetTransform()
    {
        ismove = true;
    }

    public void ResetTransform()
    {
        transform.position = spawnpos;
        // The reset scale is a fixed 0.35, not the scale saved at Start, and motion stays on after
        // a reset.
        transform.localScale = Vector3.one * 0.35f;
    }
}
