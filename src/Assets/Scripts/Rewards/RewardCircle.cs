using UnityEngine;

public class RewardCircle : MonoBehaviour
{
    private RectTransform rt;
    private Vector2 defaultScale = new Vector2(43f,43f);
	// Use this for initialization
	void Start () {
        rt = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        transform.localScale += Vector3.one * Time.deltaTime*transform.localScale.y/2;
	}

    public void ResetPositions()
    {
        transform.localScale = Vector3.one; 
    }
}
