/*
 * Exposes a ball price that is set in the Inspector.
 */
using UnityEngine;

public class BallShop : MonoBehaviour {
    [SerializeField]
    private int ballPrice;

    public int getPrice()
    {
        return ballPrice;
    }
}
