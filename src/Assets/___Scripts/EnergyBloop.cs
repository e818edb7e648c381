/*
 * Sends an object up from a fixed start point toward the height of topBar, growing and swaying
 * sideways on the way, then hides it when it arrives. SetMovement must be called first to reset it
 * and start the motion.
 */
using UnityEngine;

public class EnergyBloop : MonoBehaviour {

    public GameObject topBar;

    private Vector3 defaultPos = new Vector3(0f,-153f,0f);
    private Vector3 defaultScale = new Vector3(0.08f,0.08f,0.08f);
	private int originX;
    private bool isMove, isGoingRight;

    void Update(){

        if(isMove){
            transform.localPosition += Vector3.up * Time.deltaTime * 45f;
            transform.localScale += Vector3.one * Time.deltaTime * 0.04f;

            // The object stops and is hidden once it comes within 10 units of topBar's height.
            if(Mathf.Abs(transform.localPosition.y - topBar.transform.localPosition.y) <= 10f){
                isMove = false;
                this.gameObject.SetActive(false);
            }
		// Sways between originX - 8 and originX + 8 at 5 units per second.
		if(isGoingRight){
            transform.localPosition += Vector3.right * Time.deltaTime * 5f;
			if(transform.localPosition.x - (originX + 8) > 0){
				isGoingRight = false;
			}
		}else{
            transform.localPosition -= Vector3.right * Time.deltaTime * 5f;
			if(transform.localPosition.x - (originX - 8) < 0){
				isGoingRight = true;
			}
		}
        }

    }

	public void SetMovement () {
		// The integer overload excludes the upper bound, so originX falls in -40 to 39.
		originX = Random.Range(-40,40);
        this.transform.localPosition = defaultPos + (Vector3.right * originX );
        this.transform.localScale = defaultScale;
        isMove = true;
	}

}
