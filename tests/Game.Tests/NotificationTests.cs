using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The listener and live-match invitations, messages and their answers, active and finished matches.
public class NotificationTests : GameTest
{
    ServerState state;
    MainMenuScene scene;
    NotificationController n;
    GameUI gameUI;
    EventSystem events;
    string alice;

    // Unity runs a tap's handler inside a frame (its event system's Update): what it destroys goes at the frame's end.
    class EventSystem : MonoBehaviour
    {
        public System.Action tap;
        void Update() { System.Action a = tap; tap = null; a?.Invoke(); }
    }

    void Tap(System.Action handler)
    {
        events.tap = handler;
        UnityPlayer.RunSeconds(0.1f);
    }

    // Scene 0 with the panel's rows, tabs, stat texts and member rows, logged in as "alice"; scene 2 as far as a started
    // match shows (GameUI's top names).
    void Start()
    {
        state = state ?? StartServer();
        UnityPlayer.RegisterScene(0, () =>
        {
            n = (scene = new MainMenuScene().Build()).notifications;
            events = new GameObject("EventSystem").AddComponent<EventSystem>();
            n.Me_DisplaynameText = scene.menu.usernameText;
            n.liveMatchPUPTexts = n.PUPTexts = n.leagueApplyPUPTexts = n.leaguePUPTexts = Texts(3);
            n.TopPanelButtons = Texts(3).Select(t => t.GetComponent<Button>()).ToArray();
            n.notificationPanels = new[] { n.messagesPanel, n.activeMatchesPanel, n.finishedMatchesPanel };
            n.leagueUsers = Texts(8).Select(t => t.gameObject).ToArray();
            n.notificationPrefabs = Enumerable.Range(0, 13).Select(i => Prefab(Blank("kind" + i))).ToArray();
            string[] labels = { "you were invited to a match", "you were invited to a league", "a player wants to join your league",
                "your league was invited to a match" };
            for (int i = 0; i < 4; i++)
            {
                GameObject row = n.notificationPrefabs[new[] { 0, 1, 6, 8 }[i]];
                Text label = row.transform.GetChild(1).GetComponent<Text>();
                label.text = labels[i];
                row.AddComponent<MatchRequest>().notificationTexts = new[] { label };
            }
            n.activeMatchesObject = Row<ActiveMatch>("active");
            n.finishedMatchesObject = Row<FinishedMatches>("finished");
            n.updateTextObject = Prefab(Blank("line"));
        });
        UnityPlayer.RegisterScene(2, () =>
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            gameUI = Fill(camera.AddComponent<GameUI>());
            Fill(camera.AddComponent<TextureController>()).sceneDesigns = Texts(5).Select(t => t.gameObject).ToArray();
            GameObject audio = new GameObject("AudioController");
            audio.tag = "AudioController";
            audio.AddComponent<AudioController>().AudioPackage = Enumerable.Range(0, 10).Select(i => MainMenuScene.Sound("sound" + i)).ToArray();
        });
        UnityPlayer.LoadScene(0);
        alice = scene.LogIn("alice").getUserID();
        UnityPlayer.RunSeconds(3.1f);   // the listener's first look (the panel keeps what it saw under a key that this sets)
    }

    static Text[] Texts(int count)
    {
        return Enumerable.Range(0, count).Select(i => Blank("text" + i).GetComponent<Text>()).ToArray();
    }

    static GameObject Prefab(GameObject g)
    {
        UnityPlayer.MakePrefab(g).SetActive(true);
        return g;
    }

    // A list row prefab whose behaviour's texts and images are its own children.
    static GameObject Row<T>(string name) where T : MonoBehaviour
    {
        GameObject row = Blank(name);
        T b = Fill(row.AddComponent<T>());
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.GetValue(b) is Component c)
                c.transform.SetParent(row.transform);
            else if (f.GetValue(b) is GameObject g)
                g.transform.SetParent(row.transform);
        return Prefab(row);
    }

    // Another player's account, logged in as its game would: its userID.
    static string Player(string name)
    {
        Post(3, "Selecter", 1, "Username", name, "Password", Rijndael.Encrypt("secret1"));
        return Post(4, "Selecter", 5, "Username", name, "Password", Rijndael.Encrypt("secret1"), "Token", "t" + name).Split(':')[1];
    }

    static string League(string leader, string name)
    {
        return Post(8, "Selecter", 1, "UserID", leader, "LeagueName", name, "LeagueEmblem", 2, "LeaguePlayerLevel", 1);
    }

    // The player's notification entries as the server lists them (URL 7 S1), newest first.
    static string Notes(string user)
    {
        return Post(7, "Selecter", 1, "UserID", user).Split('/')[0];
    }

    // A turn-based request from p1 to p2 (URL 1 S88), accepted by p2 (URL 7 S5); with scores both play and p1 ends it
    // (URL 1 S3, S9). Returns the lobby.
    static string Match(string p1, string p2, int price, int score1 = -1, int score2 = 0)
    {
        Post(1, "Selecter", 88, "UserID", p1, "OtherUserID", p2, "EntryPrice", price);
        string lobby = Notes(p2).Split('*')[0].Split(':')[1];
        Post(7, "Selecter", 5, "UserID", p2, "OldVal", "0:" + lobby, "ValID", lobby);
        if (score1 >= 0)
        {
            Post(1, "Selecter", 3, "Lobby", lobby, "ScoredPlayer", "Player2", "PlayerScore", score2);
            Post(1, "Selecter", 3, "Lobby", lobby, "ScoredPlayer", "Player1", "PlayerScore", score1);
            Post(1, "Selecter", 9, "Lobby", lobby);
        }
        return lobby;
    }

    Transform[] Rows(GameObject panel)
    {
        return Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i)).ToArray();
    }

    // Taps the view button of the row made from prefab kind (the nth such row).
    void View(int kind, int nth = 0)
    {
        Tap(Rows(n.messagesPanel).Where(r => r.gameObject.name == "kind" + kind + "(Clone)").ElementAt(nth).GetChild(0).GetComponent<Button>().onClick.Invoke);
    }

    // The match started in scene 2: the lobby as LobbyData holds it, the names on top, and the entry paid on the server.
    void AssertMatchStarted(string lobby, string title, string otherName, int money)
    {
        UnityPlayer.RunSeconds(1.5f);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(new[] { lobby, title, title == "Player1" ? "Player2" : "Player1", alice }, scene.lobby.getChatData());
        Assert.Equal("alice", gameUI.homeUsernameForTopPanel.text);
        Assert.Equal(otherName, gameUI.guestUsernameForTopPanel.text);
        Assert.StartsWith(money + "*", Post(4, "Selecter", 6, "UserID", alice, "Token", TokenGenerator.token));
    }

    [Fact]
    public void ListenerCountsNewEntriesAndAnswersLiveMatchInvitations()
    {
        Start();
        string bob = Player("bob"), carol = Player("carol");
        Post(1, "Selecter", 88, "UserID", bob, "OtherUserID", alice, "EntryPrice", 80);
        Post(1, "Selecter", 88, "UserID", carol, "OtherUserID", alice, "EntryPrice", 80);
        UnityPlayer.RunSeconds(3.1f);
        Assert.True(n.NewNotIcon.activeSelf);
        Assert.Equal("2", n.NewNotText.text);

        Tap(n.OpenNotificationPanel);
        Assert.False(n.NewNotIcon.activeSelf);
        Tap(n.CloseNotificationPanel);
        Post(1, "Selecter", 88, "UserID", bob, "OtherUserID", alice, "EntryPrice", 300);
        string lobby = Post(1, "Selecter", 11, "UserID", bob, "OtherUserID", alice, "EntryPrice", 300).Split(':')[2];
        UnityPlayer.RunSeconds(3.1f);
        Assert.Equal("1", n.NewNotText.text);
        Assert.True(n.liveMatchPlayerProfilePanel.activeSelf);
        Assert.Equal("bob", n.liveMatchPanelUsernameText.text);
        Assert.Equal("istanbul", n.liveMatchCityText.text);

        Tap(n.DeclineLiveMatch);
        Assert.False(n.liveMatchPlayerProfilePanel.activeSelf);
        Assert.Equal("0", Post(1, "Selecter", 12, "Lobby", lobby));
        Tap(n.OpenNotificationPanel);
        Assert.Equal(3, Rows(n.messagesPanel).Length);   // opened again, the panel lists the new entry too
        View(0);
        Tap(n.matchPanelDeclineButton.onClick.Invoke);   // the newest entry, answered, is gone from the next list
        Tap(n.CloseNotificationPanel);
        Post(1, "Selecter", 88, "UserID", carol, "OtherUserID", alice, "EntryPrice", 300);
        Post(1, "Selecter", 88, "UserID", bob, "OtherUserID", alice, "EntryPrice", 80);
        UnityPlayer.RunSeconds(3.1f);
        Assert.Equal("2", n.NewNotText.text);

        lobby = Post(1, "Selecter", 11, "UserID", carol, "OtherUserID", alice, "EntryPrice", 80).Split(':')[2];
        UnityPlayer.RunSeconds(3);
        Assert.Equal("carol", n.liveMatchPanelUsernameText.text);
        Tap(n.AcceptLiveMatch);
        Assert.StartsWith("2#", Post(1, "Selecter", 12, "Lobby", lobby));
        AssertMatchStarted(lobby, "Player2", "carol", 920);
    }

    [Fact]
    public void MessagesListEveryKindOfEntryAndViewThem()
    {
        state = StartServer();
        alice = Player("alice");
        string bob = Player("bob"), carol = Player("carol"), dan = Player("dan"), erin = Player("erin"), frank = Player("frank");
        string fox = League(frank, "fox");
        Post(7, "Selecter", 9, "LeagueID", fox, "OtherUserID", alice);
        Post(7, "Selecter", 12, "UserID", alice, "OldVal", "1:" + fox, "UserLeagueID", 0, "ValID", fox);
        Post(8, "Selecter", 16, "LeagueID", fox);
        string aces = League(alice, "aces"), cats = League(carol, "cats");
        Start();

        state.PostMessage(21, "new ball*new city", "yeni top*yeni şehir");
        state.PostMessage(20, "cup final", "kupa finali");
        Post(7, "Selecter", 9, "LeagueID", cats, "OtherUserID", alice);
        Post(1, "Selecter", 88, "UserID", bob, "OtherUserID", alice, "EntryPrice", 300);
        Post(1, "Selecter", 88, "UserID", alice, "OtherUserID", bob, "EntryPrice", 80);
        Post(7, "Selecter", 4, "UserID", bob, "ValID", Notes(bob).Split('*')[0].Split(':')[1]);
        Match(alice, bob, 80);
        Post(7, "Selecter", 9, "LeagueID", aces, "OtherUserID", dan);
        Post(7, "Selecter", 11, "UserID", dan, "OtherUserID", alice, "SwitchVal", 0, "ValID", aces);
        Post(7, "Selecter", 9, "LeagueID", aces, "OtherUserID", erin);
        Post(7, "Selecter", 12, "UserID", erin, "UserLeagueID", 0, "ValID", aces);
        Post(7, "Selecter", 13, "UserID", dan, "LeagueID", aces);
        Post(8, "Selecter", 7, "LeagueID", aces, "LeaguePlayers", alice + "*" + erin + ";0*0;0*0;0*0;");
        Post(8, "Selecter", 9, "OtherLeagueLeaderID", alice, "LeagueID", cats);
        Post(8, "Selecter", 9, "OtherLeagueLeaderID", carol, "LeagueID", aces);
        Post(7, "Selecter", 11, "UserID", carol, "OtherUserID", alice, "SwitchVal", 1, "ValID", cats);
        Post(8, "Selecter", 9, "OtherLeagueLeaderID", carol, "LeagueID", aces);
        Post(7, "Selecter", 15, "UserID", carol, "LeagueID", cats, "UserLeagueID", aces, "OtherUserID", alice);
        Post(8, "Selecter", 14, "LeagueID", aces, "OtherUserID", erin, "Displayname", "erin");

        Tap(n.OpenNotificationPanel);
        Assert.Equal(new[] {
            "kind10: erin has left the league!", "kind5: carol accepted league match request", "kind9: league match has started!",
            "kind4: carol denied league match request", "kind8: your league was invited to a match", "kind7: new tournament has started!",
            "kind6: a player wants to join your league", "kind5: erin accepted league request", "kind4: dan denied league request",
            "kind3: bob accepted match request", "kind2: bob denied match request", "kind0: you were invited to a match",
            "kind1: you were invited to a league", "kind11: ", "kind12: ", "kind10: 'fox' has been disbanded!" },
            Rows(n.messagesPanel).Select(r => r.gameObject.name.Replace("(Clone)", ": ") + r.GetChild(0).GetComponent<Text>().text
                + r.GetChild(1).GetComponent<Text>().text));

        View(0);
        Assert.True(n.matchRequestPanel.activeSelf);
        Assert.Equal(new[] { "bob", "300", "istanbul", "1" }, new[] { n.DisplaynameText, n.MoneyText, n.CityText, n.PUPTexts[0] }.Select(t => t.text));
        n.CloseMatchRequestPanel();
        View(1);
        Assert.Equal(new[] { "cats", "1", "1000", "carol" }, new[] { n.leagueNameText, n.leaguePlayerLevelText, n.leagueScoreText,
            n.leagueUsers[0].transform.GetChild(0).GetComponent<Text>() }.Select(t => t.text));
        n.CloseLeagueRequestPanel();
        View(8);
        Assert.Equal("cats", n.leagueNameText.text);
        n.CloseLeagueRequestPanel();
        View(6);
        Assert.Equal("dan", n.leagueApplyDisplaynameText.text);
        n.CloseLeagueApplyRequestPanel();
        View(11);
        Assert.Equal("cup final", n.tournamentInfoText.text);
        Tap(() => n.CloseGeneralMessagesPanel(n.tournamentTextPanel));
        View(12);
        Assert.True(n.updateTextPanel.activeSelf);
        Assert.Equal(new[] { "new ball", "new city" }, Rows(n.updateTextContent).Select(r => r.GetComponent<Text>().text));
    }

    [Fact]
    public void MessagesAnswerInvitesApplicationsLeagueMatchesAndMatchRequests()
    {
        Start();
        string bob = Player("bob"), carol = Player("carol"), dan = Player("dan"), eve = Player("eve"), gus = Player("gus"), hal = Player("hal");
        string full = League(Player("full0"), "full"), cats = League(carol, "cats"), dogs = League(dan, "dogs"), eels = League(eve, "eels");
        for (int i = 1; i < 8; i++)
        {
            string member = Player("full" + i);
            Post(7, "Selecter", 9, "LeagueID", full, "OtherUserID", member);
            Post(7, "Selecter", 12, "UserID", member, "UserLeagueID", 0, "ValID", full);
        }
        foreach (string league in new[] { eels, dogs, cats, full })
            Post(7, "Selecter", 9, "LeagueID", league, "OtherUserID", alice);
        Post(1, "Selecter", 88, "UserID", bob, "OtherUserID", alice, "EntryPrice", 300);
        string lobby = Notes(alice).Split('*')[0].Split(':')[1];
        Post(1, "Selecter", 88, "UserID", hal, "OtherUserID", alice, "EntryPrice", 80);
        state.Notify(state.Acc(alice), "6:" + gus + ":" + dogs);   // an application to a league that is not hers: not listed
        Tap(n.OpenNotificationPanel);
        View(0);
        Tap(n.matchPanelDeclineButton.onClick.Invoke);
        Assert.StartsWith("2:alice*", Notes(hal));
        Assert.Equal(new[] { false, true }, Rows(n.messagesPanel).Where(r => r.name == "kind0(Clone)").Select(r => r.gameObject.activeSelf));

        string[] answers = { "league is full!", "you joined to league!", "you already in an other league!" };
        for (int i = 0; i < 3; i++)
        {
            View(1, i);
            Tap(n.leaguePanelAcceptButton.onClick.Invoke);
            Assert.Equal(answers[i], n.infoText.text);
        }
        Assert.Equal(cats, GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>().getLeagueID());
        View(1, 3);
        Tap(n.leaguePanelDeclineButton.onClick.Invoke);
        Assert.StartsWith("4:alice*", Notes(eve));

        // carol leaves: alice leads cats, which gets two applications and two league match requests.
        Post(8, "Selecter", 14, "LeagueID", cats, "OtherUserID", carol, "Displayname", "carol");
        Post(7, "Selecter", 13, "UserID", gus, "LeagueID", cats);
        Post(7, "Selecter", 13, "UserID", hal, "LeagueID", cats);
        Post(8, "Selecter", 9, "OtherLeagueLeaderID", alice, "LeagueID", dogs);
        Post(8, "Selecter", 9, "OtherLeagueLeaderID", alice, "LeagueID", eels);
        Tap(() => n.NotificationFunction(1));
        Tap(() => n.NotificationFunction(0));
        View(6, 1);
        Tap(n.playerProfileAcceptButton.onClick.Invoke);
        Assert.Equal("player joined to league!", n.infoText.text);
        Assert.Equal(alice + "*" + gus + "*", Post(8, "Selecter", 17, "LeagueID", cats));
        View(6);
        Tap(n.playerProfileDeclineButton.onClick.Invoke);
        View(8, 1);
        Tap(n.leaguePanelAcceptButton.onClick.Invoke);
        View(8);
        Tap(n.leaguePanelDeclineButton.onClick.Invoke);
        Assert.StartsWith("4:alice*", Notes(hal));
        Assert.StartsWith("10:alice*", Notes(dan));
        Assert.StartsWith("9:alice*", Notes(eve));

        // hal's new request, declined on alice's other device after this list was made: accepting it pays nothing
        Post(1, "Selecter", 88, "UserID", hal, "OtherUserID", alice, "EntryPrice", 80);
        Tap(() => n.NotificationFunction(1));
        Tap(() => n.NotificationFunction(0));
        string halLobby = Notes(alice).Split('*')[0].Split(':')[1];
        Post(7, "Selecter", 4, "UserID", alice, "OldVal", "0:" + halLobby, "ValID", halLobby);
        View(0);
        Tap(n.matchPanelAcceptButton.onClick.Invoke);
        Assert.Equal((0, "1000", false), (Application.loadedLevel, scene.menu.moneyText.text, n.loadingPanel.activeSelf));
        n.CloseMatchRequestPanel();
        View(0, 1);
        Tap(n.matchPanelAcceptButton.onClick.Invoke);
        AssertMatchStarted(lobby, "Player2", "bob", 700);
    }

    [Fact]
    public void FinishedMatchesShowResultsAndAnActiveMatchStarts()
    {
        Start();
        string bob = Player("bob");
        Match(bob, alice, 80, 9, 5);
        Match(alice, bob, 300, 12, 10);
        string lobby = Match(alice, bob, 1000);
        Tap(n.OpenNotificationPanel);
        Tap(() => n.NotificationFunction(2));

        FinishedMatches[] done = Rows(n.finishedMatchesPanel).Select(r => r.GetComponent<FinishedMatches>()).ToArray();
        Assert.Equal(2, done.Length);
        Assert.Equal(new[] { "alice", "bob", "12", "10", "600", "0", "istanbul", "bob", "alice", "9", "5", "160", "0", "tokyo" },
            done.SelectMany(d => new[] { d.player1DisplaynameText, d.player2DisplaynameText, d.player1ScoreText, d.player2ScoreText,
                d.player1MoneyText, d.player2MoneyText, d.cityText }).Select(t => t.text));
        Assert.Same(done[0].winnerBackground, done[0].thisBG.sprite);
        Assert.True(done[0].player1_WinnerText_English.activeSelf);
        Assert.Same(done[1].loserBackground, done[1].thisBG.sprite);

        Tap(() => n.NotificationFunction(1));
        ActiveMatch active = Assert.Single(Rows(n.activeMatchesPanel)).GetComponent<ActiveMatch>();
        Assert.Equal(new[] { "alice", "bob", "1000", "new york" }, new[] { active.player1DisplaynameText, active.player2DisplaynameText,
            active.moneyText, active.cityText }.Select(t => t.text));
        active.MatchFunction();
        AssertMatchStarted(lobby, "Player1", "bob", 0);
    }
}
