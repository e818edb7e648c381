/*
 * Sets one account's money, level, experience, balls, stats and energy on the server, logs it into
 * scene 0, and checks that each value reaches the main menu, that each menu button opens its panel
 * and that Escape logs out. Opened checks whether an Animator's recorded triggers include
 * openPanel.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The main menu shows the logged-in account's data; its panels open from their buttons; Escape logs out.
public class MainMenuDataTests : GameTest
{
    static bool Opened(GameObject panel)
    {
        return UnityPlayer.Triggers(panel.GetComponent<Animator>()).Contains("openPanel");
    }

    [Fact]
    public void MenuShowsTheAccountsDataAndOpensItsPanels()
    {
        ServerState state = StartServer();
        Post(3, "Selecter", 1, "Username", "fay", "Password", Rijndael.Encrypt("secret1"));
        Account fay = state.ByUsername("fay");
        fay.Money = 2500;
        fay.Level = 3;
        fay.Percent = 40;
        fay.Balls = "1:2:0:0:0:0:";
        // Each stat's first field becomes its shown level, which gives 4, 2 and 1 here.
        fay.Stats = "4:40:300;2:20:150;1:0:100;";
        fay.EnergyCur = 3;
        fay.EnergyMax = 6;
        // An energy date of now means no energy has grown, so 3/6 shows as stored.
        fay.EnergyDate = ServerState.Date(state.Now);
        MainMenuScene scene = new MainMenuScene();
        UnityPlayer.RegisterScene(0, () => scene.Build().menu.tournamentCities = new GameObject[] { Blank("istanbul"), Blank("ankara") });
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();
        AllData data = scene.LogIn("fay");
        MainMenuController menu = scene.menu;

        Assert.Equal("2500", menu.moneyText.text);
        Assert.Equal("3", menu.levelText.text);
        // Percent 40 becomes an experience bar scaled to 0.4.
        Assert.Equal(0.4f, menu.expBar.transform.localScale.x, 3);
        Assert.Equal("3/6", menu.energyText.text);
        Assert.True(menu.ballImages[0].activeSelf && menu.ballApplyBut.interactable);
        menu.ballChangerButton(1);
        Assert.True(menu.ballImages[1].activeSelf && !menu.ballApplyBut.interactable);
        Assert.Equal(new[] { "4", "2", "1" }, menu.statObjects.Select(o => o.GetComponent<StatShop>().levelText.text));
        state.PostMessage(21, "new version", "yeni sürüm");
        // The server message shows the new-notification icon with a count of 1 after the
        // listener's 3.1 seconds.
        UnityPlayer.RunSeconds(3.1f);
        Assert.True(scene.notifications.NewNotIcon.activeSelf);
        Assert.Equal("1", scene.notifications.NewNotText.text);

        menu.playButton();
        menu.onlineButton();
        menu.shopButton();
        menu.optionsButton();
        menu.goldShopButton();
        menu.turnuvaButton();
        menu.OpenEnergyPanel();
        menu.changeCityButton(1);
        Assert.True(new[] { menu.singlePlayerPanel, menu.multiPlayerPanel, menu.shopPanel, menu.optPanel, menu.goldShopPanel, menu.turnuvaPanel, menu.energyPanel }.All(Opened));
        // The city button with 1 shows the second city and hides the first.
        Assert.True(menu.energyPanel.activeSelf && menu.tournamentCities[1].activeSelf && !menu.tournamentCities[0].activeSelf);

        UnityPlayer.KeyDown(KeyCode.Escape);
        UnityPlayer.RunSeconds(0.1f);
        // Escape destroys the logged-in data and menu, while the scene object gets a new menu.
        Assert.True(data == null && menu == null);
        Assert.Null(GameObject.FindGameObjectWithTag("AllData"));
        Assert.True(scene.menu != null);
    }
}
