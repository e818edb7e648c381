/*
 * Shows one stat's level, fill bar and upgrade price, and colours the price green when the
 * player's money covers it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatShop : MonoBehaviour {

    public Text levelText;
    public Text priceText;
    public Image levelBar;
    public Color greenColor;
    public Color redColor;

    // Each stat's helper share (MainMenuController.calculateHelperVal) is full at this level.
    private const int maxLevel = 100;
    private const int priceIncrease = 50;

    private int level;
    private float barPercent;
    private int price;

    public void setBar(int _level, float _barPercent)
    {
        level = _level;
        barPercent = _barPercent;
        levelText.text = string.Empty + level;
        levelBar.fillAmount = barPercent / 100;
    }

    public void setMoney(int money, int _price)
    {
        price = _price;
        priceText.text = string.Empty + price;
        priceText.color = (price <= money) ? greenColor : redColor;
    }

    public int getPrice()
    {
        return price;
    }

    public int getLevel()
    {
        return level;
    }

    /// <summary>
    /// Raises the level by one, sets the bar to level*100/maxLevel percent and adds 50 to the
    /// price, then reports all three. For example, level 9 at price 200 becomes "10:10:250".
    /// </summary>
    public string BoughtStatus()
    {
        setBar(level + 1, (level + 1) * 100 / maxLevel);
        price += priceIncrease;

        return level + ":" + barPercent + ":" + price;
    }
}
