/*
 * Loads scene 0 against a fresh server for each test and drives the login controller, the Facebook
 * and Play Games controllers and the main menu through sign-up, sign-in, account linking and
 * logout. Load registers the scene builder with the update panel switched on, so the start-up
 * check must be what hides it, and then gives that check a tenth of a second. Data finds the
 * tagged AllData object, and the tests read its absence as no login having gone through. The tests
 * change ServerState values between loads, and the test users set on FB and PlayGamesPlatform
 * decide what each sign-in returns.
 */
using Facebook.Unity;
using GameServer;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// The server's checks at the start, create account, log in, Facebook, Google Play Games, forced logout.
public class LoginTests : GameTest
{
    /// <summary>
    /// Kept for the whole test; each Load rebuilds it through the registered callback, so its
    /// fields point at the latest scene.
    /// </summary>
    readonly MainMenuScene scene = new MainMenuScene();

    MainMenuScene Load()
    {
        UnityPlayer.RegisterScene(0, () => scene.Build().login.updatePanel.SetActive(true));
        UnityPlayer.LoadScene(0);
        UnityPlayer.RunSeconds(0.1f);
        return scene;
    }

    static AllData Data()
    {
        GameObject g = GameObject.FindGameObjectWithTag("AllData");
        // Null when no AllData-tagged object exists.
        return g == null ? null : g.GetComponent<AllData>();
    }

    [Fact]
    public void VersionAnswerHidesOrShowsTheUpdatePanel()
    {
        ServerState state = StartServer();
        // With the default server version and no maintenance, the check hides the panel the scene
        // was loaded with.
        Assert.False(Load().login.updatePanel.activeSelf);
        Assert.False(scene.login.updateObjects.activeSelf);
        state.Version = "1.1";
        // A different server version shows the update objects; maintenance then shows its own
        // objects.
        Assert.True(Load().login.updateObjects.activeSelf);
        state.Maintenance = true;
        Assert.True(Load().login.maintanceObjects.activeSelf);
        state.Maintenance = false;
        state.Version = "1.0";
        // Without a network the no-internet objects show and the update panel stays as loaded.
        UnityPlayer.Reachability = NetworkReachability.NotReachable;
        Load();
        Assert.True(scene.login.noInternetObjects.activeSelf);
        Assert.True(scene.login.updatePanel.activeSelf);
    }

    [Fact]
    public void CreateAccountRegistersSavesAndLogsIn()
    {
        StartServer();
        Post(3, "Selecter", 1, "Username", "taken", "Password", Rijndael.Encrypt("secret1"));
        LoginController login = Load().login;
        // After a frame, "Taken" collides with the registered "taken".
        login.Create_UsernameHandler("Taken");
        UnityPlayer.Frame();
        Assert.True(login.existText.activeSelf);
        login.Create_UsernameHandler("NewGuy");
        UnityPlayer.Frame();
        // The field text is rewritten in lower case, so "NewGuy" becomes newguy.
        Assert.Equal("newguy", login.createUsernameField.text);
        Assert.True(login.availableText.activeSelf);
        // Three matching letters still show the error, as does a mismatch; the button turns on
        // only when both fields hold the same six-letter password.
        login.Create_PasswordHandler("abc");
        login.Create_ConfirmPasswordHandler("abc");
        Assert.True(login.pwErrorText.activeSelf);
        Assert.False(login.Create_AccountButton.interactable);
        login.Create_PasswordHandler("secret1");
        login.Create_ConfirmPasswordHandler("secret2");
        Assert.True(login.pwErrorText.activeSelf);
        Assert.False(login.Create_AccountButton.interactable);
        login.Create_ConfirmPasswordHandler("secret1");
        Assert.False(login.pwErrorText.activeSelf);
        Assert.True(login.Create_AccountButton.interactable);

        login.Create_Account();
        Assert.True(login.Create_DeviceQuestionPanel.activeSelf);
        Post(3, "Selecter", 1, "Username", "newguy", "Password", Rijndael.Encrypt("secret1"));   // another player takes the name first
        login.Create_DeviceAnswer(true);
        UnityPlayer.RunSeconds(0.5f);
        // The device answer sends the registration, which the server now refuses, so no AllData
        // appears.
        Assert.Null(Data());
        login.Create_UsernameHandler("NewGal");
        UnityPlayer.Frame();
        login.Create_DeviceAnswer(true);
        UnityPlayer.RunSeconds(0.5f);
        // The username is stored locally; the password key is not.
        Assert.Equal("newgal", PlayerPrefs.GetString("Username"));
        Assert.False(PlayerPrefs.HasKey("Password"));
        Assert.Equal("newgal", scene.menu.usernameText.text);
        // A new account starts with 1000 money.
        Assert.Equal("1000", scene.menu.moneyText.text);
    }

    [Fact]
    public void LoginAsksTheDeviceQuestionThenOpensTheAccount()
    {
        ServerState state = StartServer();
        Post(3, "Selecter", 1, "Username", "bob", "Password", Rijndael.Encrypt("secret1"));
        // The record is edited directly so the test can see avatar and league come back with the
        // login.
        Account bob = state.ByUsername("bob");
        bob.Avatar = "3";
        bob.LeagueId = 7;
        LoginController login = Load().login;
        // Typed with a capital, the name still finds bob.
        login.Login_UsernameHandler("Bob");
        login.Login_PasswordHandler("wrong1");
        login.LoginFunc();
        UnityPlayer.Frame();
        Assert.True(login.loginFailed.activeSelf);
        Assert.Null(Data());

        login.Login_PasswordHandler("secret1");
        login.LoginFunc();
        UnityPlayer.Frame();
        // A correct password first shows the device question; the account opens only after
        // AssociateDeviceFunc.
        Assert.True(login.Login_DeviceQuestionPanel.activeSelf);
        login.AssociateDeviceFunc(true);
        UnityPlayer.RunSeconds(0.5f);
        AllData data = Data();
        Assert.Equal(bob.Id.ToString(), data.getUserID());
        Assert.Equal("bob", scene.menu.usernameText.text);
        Assert.Equal("7", data.getLeagueID());
        // Avatar "3" selects avatars[3] as the menu sprite.
        Assert.Same(scene.avatars.avatars[3], scene.avatars.normalAvatar.sprite);
        Assert.False(login.LoginMethodsPanel.activeSelf);
        Assert.False(login.OnlineLoginPanel.activeSelf);
        Assert.Equal("bob", PlayerPrefs.GetString("Username"));
        Assert.False(PlayerPrefs.HasKey("Password"));
    }

    [Fact]
    public void FacebookLinksTheIdThenLogsInTheLinkedAccount()
    {
        ServerState state = StartServer();
        Texture2D picture = new Texture2D(64, 64);
        FB.SetTestUser("fb100", "Carol Smith", picture);
        Load().LogIn("carol");
        // With carol logged in, setLogin(1) links this Facebook id and shows its picture.
        scene.facebook.setLogin(1);
        UnityPlayer.RunSeconds(0.5f);
        Assert.Same(picture, scene.facebook.profileImage.sprite.texture);

        UnityPlayer.KeyDown(KeyCode.Escape);
        UnityPlayer.RunSeconds(0.1f);
        scene.LogIn("dave");
        scene.facebook.setLogin(1);
        UnityPlayer.RunSeconds(0.5f);
        // The Facebook id already linked to carol leaves the profile image empty for dave.
        Assert.Null(scene.facebook.profileImage.sprite);
        FB.SetTestUser("fb200", "Dave Jones", picture);   // he may try again with another account
        scene.facebook.setLogin(1);
        UnityPlayer.RunSeconds(0.5f);
        Assert.Same(picture, scene.facebook.profileImage.sprite.texture);

        UnityPlayer.KeyDown(KeyCode.Escape);
        UnityPlayer.RunSeconds(0.1f);
        // FBLogin asks first; setLogin(2) then signs in with the Facebook id and opens the linked
        // account.
        scene.facebook.FBLogin();
        Assert.True(scene.facebook.facebookQuestionPanel.activeSelf);
        FB.SetTestUser("fb100", "Carol Smith", null);   // her picture does not load this time
        scene.facebook.setLogin(2);
        UnityPlayer.RunSeconds(0.5f);
        Assert.Equal(state.ByUsername("carol").Id.ToString(), Data().getUserID());
        Assert.Equal("carol", scene.menu.usernameText.text);
        UnityPlayer.LoadScene(0);
        UnityPlayer.RunSeconds(0.1f);
        // After a reload avatar0 holds a 64-pixel-wide texture, although this sign-in supplied no
        // picture.
        Assert.Equal(64, scene.facebook.avatar0.sprite.texture.width);
    }

    [Fact]
    public void UnknownFacebookIdShowsTheErrorPanelAndMayTryAgain()
    {
        StartServer();
        FB.SetTestUser(null, null, null);   // the sign-in is cancelled: the player may try again
        Load().facebook.setLogin(2);
        // No time is run after the cancelled attempt; the next one uses an id that no account has
        // linked.
        FB.SetTestUser("fb404", "Nobody", new Texture2D(64, 64));
        scene.facebook.setLogin(2);
        UnityPlayer.RunSeconds(0.5f);
        Assert.True(scene.login.Login_FacebookErrorPanel.activeSelf);
        Assert.Null(Data());
        scene.login.Login_FacebookErrorPanel.SetActive(false);
        // Hiding the panel and trying again shows it again, so a failed attempt does not block the
        // next.
        scene.facebook.setLogin(2);
        UnityPlayer.RunSeconds(0.5f);
        Assert.True(scene.login.Login_FacebookErrorPanel.activeSelf);
    }

    [Fact]
    public void GooglePlayGamesLogsInThePlayersAccount()
    {
        StartServer();
        PlayGamesPlatform.SetTestUser(null, null, null);
        Load().playGames.SetLogin();
        // With no Play Games user the failure shows at once, before any game time passes.
        Assert.True(scene.login.loginFailed.activeSelf);
        PlayGamesPlatform.SetTestUser("g42", "Gina", new Texture2D(64, 64));
        scene.playGames.SetLogin();
        UnityPlayer.RunSeconds(0.5f);
        string id = Data().getUserID();
        // The display name becomes the username as given, capital letter included.
        Assert.Equal("Gina", scene.menu.usernameText.text);
        UnityPlayer.KeyDown(KeyCode.Escape);
        UnityPlayer.RunSeconds(0.1f);
        scene.playGames.SetLogin();
        UnityPlayer.RunSeconds(0.5f);
        // A second sign-in after Escape returns the same user ID, so no second account is made.
        Assert.Equal(id, Data().getUserID());
        UnityPlayer.LoadScene(0);
        UnityPlayer.RunSeconds(0.1f);
        Assert.Equal(64, scene.facebook.avatar0.sprite.texture.width);
        scene.playGames.UnlockAchievement("firstWin");
        // The unlock records 100 under a key made of the player id and the achievement name.
        Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["g42:firstWin"]);
    }

    [Fact]
    public void LoginElsewhereLogsThisGameOut()
    {
        StartServer();
        AllData data = Load().LogIn("erin");
        LobbyData lobby = scene.lobby;
        MainMenuController menu = scene.menu;
        // After a login with another token, the next request from this game, sent by ballApply,
        // ends the session.
        Post(4, "Selecter", 5, "Username", "erin", "Password", Rijndael.Encrypt("secret1"), "Token", "another");
        menu.ballApply();
        UnityPlayer.RunSeconds(0.1f);
        // The old data, lobby and menu references compare equal to null, while the scene object
        // holds a menu again.
        Assert.True(data == null && lobby == null && menu == null);
        Assert.Null(Data());
        Assert.True(scene.menu != null);

        // a Facebook link (URL 3 S6) answered "logout" leaves one online controller too
        scene.LogIn("erin");
        // Logged in again, erin is once more pushed out from elsewhere before the Facebook link is
        // tried.
        Post(4, "Selecter", 5, "Username", "erin", "Password", Rijndael.Encrypt("secret1"), "Token", "another");
        FB.SetTestUser("fb7", "Erin", new Texture2D(64, 64));
        scene.facebook.setLogin(1);
        UnityPlayer.RunSeconds(0.5f);
        Assert.Single(GameObject.FindGameObjectsWithTag("OController"));
    }
}
