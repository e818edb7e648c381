/*
 * Logs one account into scene 0 and exercises the main menu's ball and stat shops, energy, account
 * settings, avatar, daily wheel, reward videos and store purchases, checking both the screen and
 * what the server keeps. LogIn must run first: it starts the server, registers the account, lets a
 * test edit it before login, and builds the scene with the status objects, stat colours, product
 * manager and wheel body the menu uses. Saved reads the account back through the game's own
 * request, and LoginAnswer logs in from elsewhere to read the stored name, password or avatar.
 */
using System;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The main menu's jobs, on scene 0 after a login, with the server stand-in answering.
public class MainMenuTests : GameTest
{
    MainMenuScene scene;
    ServerState state;
    AllData data;
    ProductManager products;
    /// <summary>
    /// Price colour for money that is too short; the stats get white and this red, and the tests
    /// compare prices against both.
    /// </summary>
    static readonly Color red = new Color(0.75f, 0.22f, 0.17f, 1.0f);

    // Registers the account, lets the test set its server values, builds scene 0 as its file would and logs in.
    void LogIn(string name, Action<Account> setup = null)
    {
        state = StartServer();
        Post(3, "Selecter", 1, "Username", name, "Password", Rijndael.Encrypt("secret1"));
        setup?.Invoke(state.ByUsername(name));
        UnityPlayer.RegisterScene(0, () =>
        {
            scene = new MainMenuScene().Build();
            // Order matters: index 0 and 1 are the name change's success and failure, and index 2
            // the password change's success.
            scene.menu.statusObjects = new GameObject[] { Blank("nameDone"), Blank("nameFailed"), Blank("passwordDone"), Blank("passwordFailed") };
            foreach (GameObject stat in scene.menu.statObjects)
            {
                stat.GetComponent<StatShop>().greenColor = Color.white;
                stat.GetComponent<StatShop>().redColor = red;
            }
            scene.iap.moneyText = scene.menu.moneyText;
            products = new GameObject("ProductManager").AddComponent<ProductManager>();
            scene.menu.carkRewardButton.interactable = false;
            scene.wheel.gameObject.SetActive(false);
            // The wheel starts hidden and gets its Rigidbody2D here; deger 400 reappears negated
            // as the only torque in the spin test.
            scene.wheel.RG_Wheel = scene.wheel.CenterWheel.gameObject.AddComponent<Rigidbody2D>();
            scene.wheel.deger = 400;
            scene.rewardAds.endGameWatchButton.gameObject.SetActive(false);
        });
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();
        // The AllData kept here gives Saved the user ID.
        data = scene.LogIn(name);
    }

    // What the game's own read (URL 4 S6) now answers for this account.
    string Saved()
    {
        UnityPlayer.RunSeconds(0.1f);
        // Sends the token the game itself holds, so the read goes out as the game's own request.
        return Post(4, "Selecter", 6, "UserID", data.getUserID(), "Token", TokenGenerator.token);
    }

    string LoginAnswer(string name, string password)
    {
        // Callers read fields of the ':'-separated answer: "success:" first and the avatar in
        // field 4.
        return Post(4, "Selecter", 5, "Username", name, "Password", Rijndael.Encrypt(password), "Token", "other");
    }

    [Fact]
    public void BallShopBuysAndAppliesTheNextBall()
    {
        LogIn("ann");
        Text price = scene.menu.ballBuyObj.transform.GetChild(0).GetComponent<Text>();

        scene.menu.ballChangerButton(1);
        Assert.True(scene.menu.ballImages[1].activeSelf);
        // Ball 1 costs 1000, exactly the starting money, so its price is white; ball 2 costs 2000
        // and shows red.
        Assert.Equal(("1000", Color.white), (price.text, price.color));
        scene.menu.ballChangerButton(1);
        Assert.Equal(("2000", red), (price.text, price.color));
        // Buying ball 2 is refused: money stays 1000 and the buy object stays visible.
        scene.menu.buyBallButton();
        Assert.Equal("1000", scene.menu.moneyText.text);
        Assert.True(scene.menu.ballBuyObj.activeSelf);

        scene.menu.ballChangerButton(-1);
        // Back on ball 1 the 1000 is spent, the buy object hides and apply turns on; applying then
        // turns it off.
        scene.menu.buyBallButton();
        Assert.Equal("0", scene.menu.moneyText.text);
        Assert.False(scene.menu.ballBuyObj.activeSelf);
        Assert.True(scene.menu.ballApplyBut.interactable);
        scene.menu.ballApply();

        Assert.False(scene.menu.ballApplyBut.interactable);
        Assert.StartsWith("0*1:0*1:2:0:0:0:0:*", Saved());
    }

    [Fact]
    public void StatUpgradesRaiseLevelAndPriceUntilTheMoneyRunsOut()
    {
        LogIn("ann");
        StatShop stat = scene.menu.statObjects[0].GetComponent<StatShop>();

        // Five buys take the stat from level 1 at price 100 to level 6 at price 350; with 50 added
        // each time they cost 100+150+200+250+300 = 1000, all the money, so the sixth call is
        // refused.
        for (int i = 0; i < 6; i++)
            scene.menu.buyStatButton(0);

        Assert.Equal("0", scene.menu.moneyText.text);
        Assert.Equal(("6", "350", red), (stat.levelText.text, stat.priceText.text, stat.priceText.color));
        Assert.Equal(0.06f, stat.levelBar.fillAmount, 3);
        // The ball helper grows by 8/300 for each of the five levels above 1.
        Assert.Equal(1 + 8f / 300 * 5, data.getBallHelper(), 3);
        Assert.StartsWith("0*1:0*2:0:0:0:0:0:*6:6:350;1:0:100;1:0:100;*", Saved());
    }

    [Fact]
    public void EnergyGrowsWithTimeAndIsBoughtAtItsShownPrice()
    {
        LogIn("ann", a => { a.Money = 250; a.EnergyCur = 1; a.EnergyDate = ServerState.Date(state.Now.AddSeconds(-1790)); });
        // One stored point and a date 1790 seconds back already show 2/5.
        Assert.Equal("2/5", scene.menu.energyText.text);

        scene.menu.startButton("0:0:0:3");
        // Starting a game here opens the energy panel.
        Assert.True(scene.menu.energyPanel.activeSelf);
        scene.menu.BuyEnergy(0);   // 300 for three: more than there is
        Assert.Equal(("2/5", "250"), (scene.menu.energyText.text, scene.menu.moneyText.text));
        // Ten more seconds make it 1800 seconds since the stored date, and 3/5 shows.
        UnityPlayer.RunSeconds(10);
        Assert.Equal("3/5", scene.menu.energyText.text);

        Assert.Equal("100", scene.menu.energyPanelPriceText.text);
        // Option 0 fills up, at 100 a point (300 for three, 100 for one), while option 1 buys a
        // single point for 100.
        scene.menu.BuyEnergy(1);
        Assert.Equal(("4/5", "150"), (scene.menu.energyText.text, scene.menu.moneyText.text));
        Assert.Equal("100", scene.menu.energyPanelFillEnergyText.text);
        scene.menu.BuyEnergy(0);
        Assert.Equal(("5/5", "50"), (scene.menu.energyText.text, scene.menu.moneyText.text));
        string saved = Saved();
        // Money 50 and energy 5 of 5 are kept by the server.
        Assert.StartsWith("50*", saved);
        Assert.Contains("*5:5*0*", saved);
    }

    [Fact]
    public void AccountSettingsChangeNameAndPasswordAndKeepOptions()
    {
        LogIn("ann");
        Post(3, "Selecter", 1, "Username", "taken", "Password", Rijndael.Encrypt("secret1"));
        MainMenuController menu = scene.menu;
        menu.changeUsernameFunc();
        // After a frame, "Taken" clashes with the account registered above, which turns the change
        // button off.
        menu.newUsernameHandler("Taken");
        UnityPlayer.Frame();
        Assert.True(menu.existText.activeSelf);
        Assert.False(menu.changeUsernameButton.interactable);
        menu.newUsernameHandler("Anna");
        UnityPlayer.Frame();
        Assert.True(menu.availableText.activeSelf && menu.changeUsernameButton.interactable);

        menu.passwordForUsernameHandler("wrong12");
        // The name change asks for the current password: a wrong one shows status 1, the right one
        // status 0 and the lowered name.
        menu.changeForUsername();
        UnityPlayer.Frame();
        Assert.True(menu.statusObjects[1].activeSelf);
        menu.passwordForUsernameHandler("secret1");
        menu.changeForUsername();
        UnityPlayer.Frame();
        Assert.True(menu.statusObjects[0].activeSelf);
        Assert.Equal("anna", menu.usernameText.text);

        menu.changePasswordFunc();
        menu.passwordHandler("secret1");
        menu.newPasswordHandler("newpass1");
        menu.confirmNewPasswordHandler("newpass2");
        // Mismatched new passwords keep the button off.
        Assert.False(menu.changePasswordButton.interactable);
        menu.confirmNewPasswordHandler("newpass1");
        Assert.True(menu.changePasswordButton.interactable);
        menu.changeForPassword();
        UnityPlayer.Frame();
        Assert.True(menu.statusObjects[2].activeSelf);

        menu.sfxSlider.value = 0.3f;
        menu.SetSFX(menu.sfxSlider);
        menu.gfxSlider.value = 1;
        menu.setGFX(menu.gfxSlider);
        menu.SetNotificationStatus(false);
        menu.rateButton();
        // Rate opens the server's web link, and the notification choice reaches the account under
        // its new name.
        Assert.Equal(state.WebLink, UnityPlayer.LastOpenedURL);
        Assert.False(state.ByUsername("anna").NotificationsOn);

        UnityPlayer.LoadScene(0);
        UnityPlayer.RunSeconds(0.5f);
        // After a reload the slider values come back, and the new password logs in from elsewhere.
        Assert.Equal((0.3f, 1f), (scene.menu.sfxSlider.value, scene.menu.gfxSlider.value));
        Assert.Equal("anna", scene.menu.usernameText.text);
        Assert.StartsWith("success:", LoginAnswer("anna", "newpass1"));
    }

    [Fact]
    public void AvatarIsShownAndSaved()
    {
        LogIn("ann");
        scene.avatars.openAvatarPanel();
        Assert.Contains("openPanel", UnityPlayer.Triggers(scene.avatars.avatarPanel.GetComponent<Animator>()));

        scene.avatars.setAvatar(3);
        UnityPlayer.Frame();

        Assert.Same(scene.avatars.avatars[3], scene.avatars.normalAvatar.sprite);
        Assert.True(scene.avatars.normalAvatar.gameObject.activeSelf);
        // The stored avatar is field 4 of a login answer.
        Assert.Equal("3", LoginAnswer("ann", "secret1").Split(':')[4]);
    }

    [Fact]
    public void DailyWheelSpinsOnceThenCountsDown()
    {
        LogIn("ann");
        Assert.True(scene.menu.carkRewardButton.interactable);
        // A fresh account can spin at once, so the countdown reads zero.
        Assert.Equal("00:00:00", scene.menu.carkRewardText.text);

        scene.menu.OpenDailyReward();
        UnityPlayer.Frame();
        scene.wheel.StartRotate();
        UnityPlayer.Frame();
        Assert.False(scene.wheel.StartButton.activeSelf);
        Assert.Equal(new[] { -400f }, UnityPlayer.Torques(scene.wheel.RG_Wheel));
        UnityPlayer.RunSeconds(3.2f);
        // After 3.2 seconds isCheck is set and the drag has risen to at least 0.5.
        Assert.True(scene.wheel.isCheck && scene.wheel.RG_Wheel.angularDrag >= 0.5f);

        UnityPlayer.LoadScene(0);
        UnityPlayer.RunSeconds(1.5f);
        Assert.False(scene.menu.carkRewardButton.interactable);
        // After a reload the spin counts as used: the button is off and just under eight hours
        // remain, one minute less after 60 seconds.
        Assert.StartsWith("07:59:5", scene.menu.carkRewardText.text);
        UnityPlayer.RunSeconds(60);
        Assert.StartsWith("07:58:5", scene.menu.carkRewardText.text);
    }

    [Fact]
    public void RewardedVideosGiveMoneyAndEnergyUntilTheTimer()
    {
        LogIn("ann", a => { a.EnergyCur = 0; a.EnergyMax = 10; a.EnergyDate = ServerState.Date(state.Now); });
        RewardAds ads = scene.rewardAds;

        ads.showVideoAds();
        // One money video adds 150 to the 1000.
        Assert.Equal("1150", scene.menu.moneyText.text);
        state.ClockOffset = TimeSpan.FromHours(1);   // the timer starts from the server's time of the first energy video
        for (int i = 0; i < 5; i++)
            ads.ShowVideoAdsToEnergy();
        UnityPlayer.RunSeconds(1.1f);

        // Five energy videos give 5/10 and then turn the button off and show the timer.
        Assert.Equal("5/10", scene.menu.energyText.text);
        Assert.False(ads.energyVideoButton.interactable);
        Assert.True(ads.energyTimerText.gameObject.activeSelf);
        Assert.StartsWith("07:59:5", ads.energyTimerText.text);

        // The end-game watch button appears on the third counted game, not before.
        ads.CheckGameCount();
        ads.CheckGameCount();
        Assert.False(ads.endGameWatchButton.gameObject.activeSelf);
        ads.CheckGameCount();
        Assert.True(ads.endGameWatchButton.gameObject.activeSelf);
        UnityPlayer.LoadScene(0);
        UnityPlayer.RunSeconds(1.1f);
        // After a reload the timer still counts from the stored time.
        Assert.StartsWith("07:59:5", scene.rewardAds.energyTimerText.text);
    }

    [Fact]
    public void CoinShopAddsOnlyCompletedStorePurchases()
    {
        LogIn("ann");
        products.BuyMoney500();
        // A purchase the store fails logs OnPurchaseFailed and adds no money.
        Assert.Contains(UnityPlayer.Log, l => l.StartsWith("OnPurchaseFailed"));
        Assert.Equal("1000", scene.menu.moneyText.text);

        UnityPurchasing.CompletePurchase("newmoney5000", "T1", "{\"orderId\":\"GPA.1\"}");
        // The completed 5000 pack adds to the 1000.
        Assert.Equal("6000", scene.menu.moneyText.text);
        // The store check asked Quit at Start already: what differs is that this pack's branch ran and added nothing.
        UnityPlayer.Log.Clear();
        UnityPurchasing.CompletePurchase("newmoney25000", "T2", "{\"orderId\":\"fake GPA.2\"}");
        Assert.Equal(new[] { "You've purchased 25000 money!" }, UnityPlayer.Log);
        // Money stays at 6000 on screen and on the server, yet the server records both
        // transactions with their receipts joined by '#'.
        Assert.Equal("6000", scene.menu.moneyText.text);
        Assert.StartsWith("6000*", Saved());
        Assert.Equal(new[] { "T1#{\"orderId\":\"GPA.1\"}", "T2#{\"orderId\":\"fake GPA.2\"}" }, state.ByUsername("ann").Purchases);

        for (int i = 0; i < 4; i++)
            UnityPurchasing.CompletePurchase("newmoney500000", "T3", "GPA.3");
        UnityPlayer.Log.Clear();
        products.BuyMoney500();
        Assert.Equal("2006000", scene.menu.moneyText.text);
        // The substring matches both "Purchase" and "purchase", so this second BuyMoney500 must
        // leave no purchase log at all.
        Assert.DoesNotContain(UnityPlayer.Log, l => l.Contains("urchas"));
    }
}
