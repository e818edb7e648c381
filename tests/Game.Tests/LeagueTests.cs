/*
 * Drives the league screen of scene 0 through its public handlers, while the test posts, as other
 * players' games would, the server calls that register them, create a rival league and answer
 * applications and invites. Start must run first: it starts the server, wires blank rows into the
 * league and notification controllers, and logs in, and every test then reads the fields it set.
 * Rows, Texts, Name and Last build and read those row hierarchies. Run gives each server round
 * trip a tenth of a game second before the asserts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Leagues (LeagueController in scene 0); the other players are the test posting as their games would.
public class LeagueTests : GameTest
{
    MainMenuScene scene;
    LeagueController league;

    // Scene 0 with the league panel's rows as the scene holds them: 8 member rows (name, avatar, -, kick) in their
    // content with the add button as child 8, search result and leaderboard rows; logs in as name.
    AllData Start(string name)
    {
        StartServer();
        scene = new MainMenuScene();
        UnityPlayer.RegisterScene(0, () =>
        {
            // league is assigned only when LoadScene(0) runs this callback, so it stays null until
            // Start reaches that call.
            league = scene.Build().league;
            // The league writes to the menu's own level text rather than to a blank of its own.
            league.levelText = scene.menu.levelText;
            league.leaguePanelPlayersContent = Blank("members", false);
            league.leagueUsers = Rows(league.leaguePanelPlayersContent, 8, 4);
            Blank("addPlayer").transform.SetParent(league.leaguePanelPlayersContent.transform);
            league.searchedLeaguePanelPlayersContent = Blank("profileMembers", false);
            league.leagueProfileLeagueUsers = Rows(league.searchedLeaguePanelPlayersContent, 8, 4);
            league.rankLeagues = Rows(Blank("ranks", false), 3, 5);
            // Each prefab template is the single row, with three children, built under its own
            // content; the search tests later read children 1 and 2 of rows made from these.
            league.searchLeagueObject = UnityPlayer.MakePrefab(Rows(Blank("leagueRows", false), 1, 3)[0]);
            league.searchPlayerObject = UnityPlayer.MakePrefab(Rows(Blank("playerRows", false), 1, 3)[0]);
            // Tabs get one child each; the create and change status rows have none, and the tests
            // read index 0 as name available and index 1 as name taken.
            league.topButtons = Rows(Blank("tabs", false), 3, 1);
            league.createAvailableStatus = Rows(Blank("create", false), 2, 0);
            league.changeAvailableStatus = Rows(Blank("change", false), 2, 0);
            league.PUPTexts = Texts();
            league.playerProfilePUPTexts = Texts();
            league.leagueProfilePUPTexts = Texts();
            NotificationController n = scene.notifications;
            // Thirteen prefabs, note0 to note12, so the clone name of a delivered notification
            // tells which prefab index the controller used.
            n.notificationPrefabs = Enumerable.Range(0, 13).Select(i => UnityPlayer.MakePrefab(Blank("note" + i))).ToArray();
            n.PUPTexts = Texts();
            n.notificationPanels = Rows(Blank("notes", false), 3, 0);
            // Three panels, and the top buttons are each panel's own Button component, in the same
            // order.
            n.TopPanelButtons = n.notificationPanels.Select(p => p.GetComponent<Button>()).ToArray();
        });
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();   // Start: LoginController takes its URLs
        // The returned AllData gives the tests the user and league IDs through getUserID and
        // getLeagueID.
        return scene.LogIn(name);
    }

    /// <summary>
    /// Attaches count rows to content in index order, each holding children blanks; for content
    /// "ranks" with 3 and 5 it makes ranks0 to ranks2, and ranks0 holds ranks0_0 to ranks0_4.
    /// </summary>
    static GameObject[] Rows(GameObject content, int count, int children)
    {
        GameObject[] rows = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            rows[i] = Blank(content.name + i, false);
            rows[i].transform.SetParent(content.transform);
            for (int j = 0; j < children; j++)
                Blank(content.name + i + "_" + j, false).transform.SetParent(rows[i].transform);
        }
        return rows;
    }

    static Text[] Texts()
    {
        // Three Text components from three childless rows under a fresh "texts" object; the tests
        // read only index 0.
        return Rows(Blank("texts", false), 3, 0).Select(t => t.GetComponent<Text>()).ToArray();
    }

    /// <summary>
    /// Treats child 0 of a row as its name text, for member, rank and player rows alike.
    /// </summary>
    static string Name(GameObject row) { return row.transform.GetChild(0).GetComponent<Text>().text; }

    /// <summary>
    /// With no children the index is -1 and GetChild throws, so callers use this only after
    /// something was added.
    /// </summary>
    static GameObject Last(GameObject content) { return content.transform.GetChild(content.transform.childCount - 1).gameObject; }

    static void Run() { UnityPlayer.RunSeconds(0.1f); }

    // Another player: registered (URL 3 S1) and logged in (URL 4 S5) by their own game; returns the userID.
    static string Player(string name)
    {
        Post(3, "Selecter", 1, "Username", name, "Password", Rijndael.Encrypt("secret1"));
        // The answer is split at ':' and its second field kept as the user ID; an answer without
        // ':' throws IndexOutOfRangeException.
        return Post(4, "Selecter", 5, "Username", name, "Password", Rijndael.Encrypt("secret1"), "Token", name + "-token").Split(':')[1];
    }

    static string CreateLeague(string userID, string name)
    {
        // Emblem 2 and minimum level 1; the raw answer serves as the league ID, which the first
        // test passes to ShowSearchedLeague.
        return Post(8, "Selecter", 1, "UserID", userID, "LeagueName", name, "LeagueEmblem", 2, "LeaguePlayerLevel", 1);
    }

    [Fact]
    public void CreateAndViewALeague()
    {
        AllData ann = Start("ann");
        string cat = Player("cat");
        string bulls = CreateLeague(Player("bob"), "Bulls");
        league.OpenLeaguePanel();
        Run();
        // ann has no league yet, so opening the panel shows the create panel.
        Assert.True(league.createLeaguePanel.activeSelf);
        league.ShowSearchedLeague(Blank("Bulls"), bulls);   // another league viewed first: its averages are not carried over
        Run();

        // "bulls" counts as taken despite the case difference with bob's "Bulls": status row 1
        // shows and the create button stays off.
        league.Create_LeagueNameHandler("bulls");
        Run();
        Assert.True(league.createAvailableStatus[1].activeSelf);
        Assert.False(league.createLeagueButton.interactable);
        league.Create_LeagueNameHandler("Aces");
        Run();
        Assert.True(league.createAvailableStatus[0].activeSelf);
        Assert.True(league.createLeagueButton.interactable);
        league.OpenLeagueEmblemPanel();
        league.SetEmblem(3);
        // The minimum level does not go below 1, and three raises from there reach 15.
        league.Create_ChangeMinimumLevel(-1);
        Assert.Equal("1", league.create_LeagueLevelText.text);
        for (int i = 0; i < 3; i++)
            league.Create_ChangeMinimumLevel(1);
        Assert.Equal("15", league.create_LeagueLevelText.text);
        league.CreateLeauge();
        Run();
        // Creating swaps in the exist panel and shows the leader button.
        Assert.True(league.leagueExistPanel.activeSelf);
        Assert.Equal("1", league.PUPTexts[0].text);
        Assert.True(league.leaderPanelButton.activeSelf);

        // Reopening reads the league back: the chosen name, emblem 3, level 15 and a score of
        // 1000, with ann alone in the member rows.
        league.OpenLeaguePanel();
        Run();
        Assert.Equal("Aces", league.leagueNameText.text);
        Assert.Same(scene.avatars.leagueEmblems[3], league.leagueEmblem.sprite);
        Assert.Equal("15", league.thisLeagueLevelText.text);
        Assert.Equal("1000", league.thisLeagueScoreText.text);
        Assert.Equal("ann", Name(league.leagueUsers[0]));
        Assert.False(league.leagueUsers[1].activeSelf);
        Assert.Equal("1", league.PUPTexts[0].text);

        // Tab 1 is the ranking: Bulls above Aces, and the third row hidden with just two leagues
        // created.
        league.SelectPanel(1);
        Run();
        Assert.Equal("Bulls", Name(league.rankLeagues[0]));
        Assert.Equal("Aces", Name(league.rankLeagues[1]));
        Assert.False(league.rankLeagues[2].activeSelf);

        // the leader's notifications list an application to the new league
        Post(7, "Selecter", 13, "LeagueID", Post(8, "Selecter", 2, "UserID", ann.getUserID()).Split('/')[0], "UserID", cat);
        UnityPlayer.RunSeconds(3.1f);   // the notification listener's first round
        scene.notifications.OpenNotificationPanel();
        Run();
        // The newest notification is a clone of prefab 6.
        Assert.Equal("note6(Clone)", Last(scene.notifications.messagesPanel).name);
    }

    [Fact]
    public void ApplyLeaveInviteAndKick()
    {
        AllData ann = Start("ann");
        string bob = Player("bob"), cat = Player("cat");
        string bulls = CreateLeague(bob, "Bulls");
        league.OpenLeaguePanel();
        Run();

        // Tab 2 is the search; with both filters on, "bul" still finds Bulls.
        league.SelectPanel(2);
        league.UnFilledToggle(true);
        league.EqualLevelToggle(true);
        league.LeagueSearchNameHandler("bul");
        league.LeagueSearch();
        Run();
        // Child 1 of a result row holds the league name and child 2 the button that opens the
        // league profile.
        GameObject found = Last(league.searchedLeagueContent);
        Assert.Equal("Bulls", found.transform.GetChild(1).GetComponent<Text>().text);
        found.transform.GetChild(2).GetComponent<Button>().onClick.Invoke();
        Run();
        Assert.True(league.leagueProfilePanel.activeSelf);
        Assert.Equal("Bulls", league.leagueProfileLeagueNameText.text);
        Assert.Equal("bob", Name(league.leagueProfileLeagueUsers[0]));
        // ann is in no league, so the apply button is enabled.
        Assert.True(league.searchedLeagueApplyButton.GetComponent<Button>().interactable);
        league.ApplyToLeague();
        Run();
        Assert.Equal("league apply was sent", league.infoPopUpText.text);

        // bob's game accepts; ann views bob in her league, then leaves
        Post(7, "Selecter", 122, "UserID", bob, "OtherUserID", ann.getUserID(), "OldVal", "6:" + ann.getUserID() + ":" + bulls, "UserLeagueID", 0, "ValID", bulls);
        league.OpenLeaguePanel();
        Run();
        Assert.Equal("Bulls", league.leagueNameText.text);
        // After bob's acceptance ann is in Bulls, listed in row 1 after bob in row 0.
        Assert.Equal("ann", Name(league.leagueUsers[1]));
        league.ViewPlayer(0);
        Assert.Equal("bob", league.playerProfileUsernameText.text);
        // Viewing another member as a non-leader shows the member buttons and the leave button.
        Assert.True(league.MemberViewButtons.activeSelf);
        Assert.True(league.leaveLeagueButton.activeSelf);
        league.LeaveLeague();
        // Leaving is confirmed through the same KickFunction; afterwards her league ID reads "0"
        // and the panel's animator received closeLeaguePanel.
        league.KickFunction();
        Run();
        Assert.Equal("0", ann.getLeagueID());
        Assert.Contains("closeLeaguePanel", UnityPlayer.Triggers(league.leaguePanel.GetComponent<Animator>()));

        // ann leads a league of her own: finds cat, invites her; cat's game accepts; ann views and kicks her
        league.OpenLeaguePanel();
        // Tab 0 brings back the create form before the name is typed.
        league.SelectPanel(0);
        league.Create_LeagueNameHandler("Aces");
        Run();
        league.CreateLeauge();
        Run();
        league.AddPlayer();
        league.PlayerSearch_UsernameHandler("cat");
        league.PlayerSearch_Search();
        Run();
        Assert.Equal("cat", Name(Last(league.searchedPlayersContent)));
        // Child 2 of the player result opens the player view, which here shows the invite buttons.
        Last(league.searchedPlayersContent).transform.GetChild(2).GetComponent<Button>().onClick.Invoke();
        Assert.True(league.InviteViewButtons.activeSelf);
        league.InvitePlayer();
        Run();
        Assert.Equal("invite request was sent", league.infoPopUpText.text);
        // cat's game reads its list: the first '*'-separated entry is the invite, and its second
        // ':' field is passed as ValID.
        string invite = Post(7, "Selecter", 1, "UserID", cat).Split('*')[0];
        Assert.Equal("done!", Post(7, "Selecter", 12, "Displayname", "cat", "UserID", cat, "OtherUserID", ann.getUserID(), "OldVal", invite, "UserLeagueID", 0, "ValID", invite.Split(':')[1]));
        league.OpenLeaguePanel();
        Run();
        Assert.Equal("cat", Name(league.leagueUsers[1]));
        league.ViewPlayer(1);
        Assert.True(league.LeaderViewButtons.activeSelf);
        league.KickPlayer();
        league.KickFunction();
        Run();
        Assert.False(league.leagueUsers[1].activeSelf);
        // The same call that gave ann's league ID answers "nope!" for cat after the kick.
        Assert.Equal("nope!", Post(8, "Selecter", 2, "UserID", cat));
    }

    [Fact]
    public void RenameChangeEmblemCloseRequestsAndDisband()
    {
        AllData ann = Start("ann");
        string cat = Player("cat");
        // bob's Bulls makes "bulls" a taken name for the rename check below.
        CreateLeague(Player("bob"), "Bulls");
        league.OpenLeaguePanel();
        Run();
        league.Create_LeagueNameHandler("Aces");
        Run();
        league.CreateLeauge();
        Run();

        league.LeaderPanelFunc();
        // Settings option 0 leads to the rename and option 1, further down, to the emblem.
        league.ChangeFromSettings(0);
        league.NewLeagueNameListener("bulls");
        Run();
        Assert.True(league.changeAvailableStatus[1].activeSelf);
        Assert.False(league.newLeagueNameButton.interactable);
        league.NewLeagueNameListener("Eagles");
        Run();
        Assert.True(league.newLeagueNameButton.interactable);
        league.ChangneLeaguenameFunction();
        Run();
        Assert.Equal("changed!", league.infoPopUpText.text);
        Assert.Equal("Eagles", league.leagueNameText.text);
        league.ChangeFromSettings(1);
        league.SetEmblem(5);
        Run();
        Assert.Same(scene.avatars.leagueEmblems[5], league.leagueEmblem.sprite);
        league.AllowRequestToggleListener(false);
        Run();
        // Once requests are closed, cat's application, the same call as in the first test, answers
        // "closed!".
        Assert.Equal("closed!", Post(7, "Selecter", 13, "LeagueID", ann.getLeagueID(), "UserID", cat));

        // The new name and emblem are still shown after a fresh open of the panel.
        league.OpenLeaguePanel();
        Run();
        Assert.Equal("Eagles", league.leagueNameText.text);
        Assert.Same(scene.avatars.leagueEmblems[5], league.leagueEmblem.sprite);
        // Disbanding takes two calls, the settings entry and then DisbandFunction; afterwards the
        // create panel shows, her league ID is "0" and Post(8, 3) for the old name answers
        // "false".
        league.DisbandLeagueFromSettings();
        league.DisbandFunction();
        Run();
        Assert.True(league.createLeaguePanel.activeSelf);
        Assert.Equal("0", ann.getLeagueID());
        Assert.Equal("false", Post(8, "Selecter", 3, "LeagueName", "Eagles"));
    }
}
