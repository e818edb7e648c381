/*
 * Forwards each purchase call unchanged to the matching method on the IAPManager singleton, adding
 * no checks or state of its own.
 */
using UnityEngine;

public class ProductManager : MonoBehaviour
{
    public void BuyMoney500()
    {
        IAPManager.Instance.BuyMoney500();
    }
    public void BuyMoney5000()
    {
        IAPManager.Instance.BuyMoney5000();
    }
    public void BuyMoney50000()
    {
        IAPManager.Instance.BuyMoney50000();
    }
    public void BuyMoney500000()
    {
        IAPManager.Instance.BuyMoney500000();
    }
    public void BuyNoAds()
    {
        IAPManager.Instance.BuyNoAds();
    }
}
