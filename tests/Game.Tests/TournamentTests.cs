using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Tournaments, league matches, challenges between members: the league panel of scene 0 and the
// start of the match in scene 2.
public class TournamentTests : GameTest
{
    /// <summary>
    /// One MainMenuScene serves every load of scene 0, so its fields always point at the latest
    /// build.
    /// </summary>
    readonly MainMenuScene scene = new MainMenuScene();
    ServerState state;
    LeagueController league;
    GameUI ui;
    GameObject[] stadiums;
    readonly Dictionary<string, string> ids = new Dictionary<string, string>();
    string leaderID, lakers;

    // Scene 0 with the league panel's rows, the bracket and the match rows; scene 2 as far as the match's names
    // and stadium. The player "leader" logs in, leads the league "lakers" of the members, and opens the panel.
    void Open(params string[] members)
    {
        state = StartServer();
        // A fixed seed makes the random choices repeat from run to run.
        UnityPlayer.Seed(1);
        UnityPlayer.RegisterScene(0, () =>
        {
            scene.Build();
            LeagueController l = scene.league;
            l.levelText = scene.menu.levelText;
            l.leaguePanelPlayersContent = Blank("members", false);
            // Eight member rows, each with four children.
            l.leagueUsers = Rows("member", 8, 4, l.leaguePanelPlayersContent);
            // "add" is parented after the eight member rows, so it becomes the ninth child.
            Blank("add", false).transform.SetParent(l.leaguePanelPlayersContent.transform);
            l.searchedLeaguePanelPlayersContent = Blank("profileMembers", false);
            l.leagueProfileLeagueUsers = Rows("profileMember", 8, 4, l.searchedLeaguePanelPlayersContent);
            l.matchResultUsers = Rows("result", 8, 3, null);
            l.PUPTexts = Texts();
            l.leagueProfilePUPTexts = Texts();
            l.playerProfilePUPTexts = Texts();
            // The 14 seats are read as a bracket of 8 + 4 + 2. Seat 8 takes the winner of seats 0
            // and 1, and seats 12 and 13 are the final's winner and loser.
            l.tournamentAvatars = new GameObject[14];
            for (int i = 0; i < 14; i++)
            {
                TournamentAvatars seat = Fill(Blank("seat" + i).AddComponent<TournamentAvatars>());
                seat.winnerColor = Color.white;
                l.tournamentAvatars[i] = seat.gameObject;
            }
            l.matchPrefabs = new GameObject[4];
            // Index order matters here. A finished match's row is asserted by its name starting
            // with "won", which is prefab 2.
            string[] kinds = { "active", "lost", "won", "draw" };
            for (int i = 0; i < 4; i++)
            {
                GameObject row = Blank(kinds[i]);
                Fill(row.AddComponent<LeagueMatches>());
                // Each row is activated before it becomes a prefab, so its instances start active.
                row.SetActive(true);
                l.matchPrefabs[i] = UnityPlayer.MakePrefab(row);
            }
            Fill(l).leagueMatchesContent.SetActive(true);
        });
        UnityPlayer.RegisterScene(2, () =>
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            ui = Fill(camera.AddComponent<GameUI>());
            // Five stadiums, indices 0 to 4. AssertMatchStarted checks one of them by index.
            stadiums = Rows("stadium", 5, 0, null);
            camera.AddComponent<TextureController>().sceneDesigns = stadiums;
            GameObject audio = new GameObject("AudioController");
            audio.tag = "AudioController";
            audio.AddComponent<AudioController>().AudioPackage = Rows("sound", 10, 0, null);
        });
        UnityPlayer.LoadScene(0);
        UnityPlayer.Frame();
        leaderID = scene.LogIn("leader").getUserID();
        league = scene.league;
        // TokenGenerator.token is the leader's own token from the login.
        lakers = League("lakers", leaderID, TokenGenerator.token, members);
        league.OpenLeaguePanel();
        UnityPlayer.RunSeconds(0.2f);
    }

    /// <summary>
    /// Blank gets true when children &gt; 0. The loop adds only the children from index 2 up: with
    /// 4, row x gets x.2 and x.3.
    /// </summary>
    static GameObject[] Rows(string name, int count, int children, GameObject parent)
    {
        GameObject[] rows = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            rows[i] = Blank(name + i, children > 0);
            for (int c = 2; c < children; c++)
                Blank(name + i + "." + c, false).transform.SetParent(rows[i].transform);
            if (parent != null)
                rows[i].transform.SetParent(parent.transform);
        }
        return rows;
    }

    static Text[] Texts()
    {
        return new Text[] { new GameObject("a").AddComponent<Text>(), new GameObject("b").AddComponent<Text>(), new GameObject("c").AddComponent<Text>() };
    }

    // Another player's game: registers and logs in with the name as its Token; returns the UserID.
    string Player(string name)
    {
        Post(3, "Selecter", 1, "Username", name, "Password", Rijndael.Encrypt("secret1"));
        // The reply's second ':'-separated field is the UserID. Using the name as the Token lets
        // later posts for this player pass just the name.
        return ids[name] = Post(4, "Selecter", 5, "Username", name, "Password", Rijndael.Encrypt("secret1"), "Token", name).Split(':')[1];
    }

    // A league made by its leader's game; each member's game accepts the leader's invite. Returns its ID.
    string League(string name, string leaderID, string token, string[] members)
    {
        string id = Post(8, "Selecter", 1, "UserID", leaderID, "LeagueName", name, "LeagueEmblem", 2, "LeaguePlayerLevel", 1, "Token", token);
        foreach (string member in members)
        {
            string memberID = Player(member);
            // The leader's invite (S9) comes first, then the member's accept (S12), which refers
            // to the invite through OldVal "1:" + league ID.
            Post(7, "Selecter", 9, "LeagueID", id, "OtherUserID", memberID, "Token", token);
            Post(7, "Selecter", 12, "Displayname", member, "UserID", memberID, "OtherUserID", leaderID, "OldVal", "1:" + id,
                "UserLeagueID", 0, "ValID", id, "Token", member);
        }
        return id;
    }

    static string Seat(GameObject seat) { return seat.GetComponent<TournamentAvatars>().displaynameText.text; }

    /// <summary>
    /// Loaded level 2 is the match scene. Only the shown stadium is active.
    /// </summary>
    void AssertMatchStarted(string opponent, int stadium)
    {
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal("leader", ui.homeUsernameForTopPanel.text);
        Assert.Equal(opponent, ui.guestUsernameForTopPanel.text);
        Assert.True(stadiums[stadium].activeSelf);
    }

    [Fact]
    public void LeaderStartsATournamentAndItsMatchIsPlayed()
    {
        Open("bob");
        league.StartTournament();
        UnityPlayer.RunSeconds(0.2f);
        Assert.Equal("tournament has started!", league.infoPopUpText.text);

        league.TournamentResults();
        UnityPlayer.RunSeconds(0.2f);
        GameObject[] seats = league.tournamentAvatars;
        Assert.True(league.tournamentPanel.activeSelf);
        // The order of the first two seats is not fixed, so the names are sorted before comparing.
        Assert.Equal(new[] { "bob", "leader" }, new[] { Seat(seats[0]), Seat(seats[1]) }.OrderBy(n => n));
        // Empty seats show "-".
        Assert.Equal("-", Seat(seats[2]));
        Assert.True(league.enterTournamentMatchButton.activeSelf);

        // Nobody plays: after 8 hours the round is over (URL 1 S99) and the bracket shows its winner.
        state.ClockOffset = TimeSpan.FromHours(9);
        league.TournamentResults();
        UnityPlayer.RunSeconds(0.2f);
        league.TournamentResults();
        UnityPlayer.RunSeconds(0.2f);
        string winner = Seat(seats[0]);
        // With two players, the round's winner fills both seat 8 and the final's seat 12.
        Assert.Equal(new[] { winner, winner }, new[] { Seat(seats[8]), Seat(seats[12]) });
        Assert.True(seats[0].GetComponent<TournamentAvatars>().backgroundImage.color == Color.white);
        Assert.True(seats[12].GetComponent<TournamentAvatars>().winnerObject.activeSelf);
        Assert.True(seats[13].GetComponent<TournamentAvatars>().loserObject.activeSelf);
        Assert.False(league.enterTournamentMatchButton.activeSelf);

        // The next tournament: bob leaves the league, then the leader enters its match, against the seat he left.
        league.StartTournament();
        UnityPlayer.RunSeconds(0.2f);
        league.TournamentResults();
        UnityPlayer.RunSeconds(0.2f);
        // URL 8 S14 removes bob from lakers.
        Post(8, "Selecter", 14, "LeagueID", lakers, "OtherUserID", ids["bob"], "Displayname", "bob", "Token", "bob");
        league.OpenLeaguePanel();
        UnityPlayer.RunSeconds(0.2f);
        league.StartTournamentMatch();
        UnityPlayer.RunSeconds(1.2f);
        // The opponent shown is the emptied seat's "-".
        AssertMatchStarted("-", 4);
    }

    [Fact]
    public void LeaguesMeetInALeagueMatch()
    {
        Open("bob");
        string carlID = Player("carl");
        string celtics = League("celtics", carlID, "carl", new[] { "dave" });
        league.SearchLeagueMatch();
        UnityPlayer.RunSeconds(0.2f);
        Assert.Equal("celtics", league.leagueProfileLeagueNameText.text);
        Assert.True(league.searchedLeagueFromMatchesButtons.activeSelf);
        Action request = () =>
        {
            league.LeagueMatchFunction();
            UnityPlayer.RunSeconds(0.2f);
            // carl's game accepts the request through URL 7 S15, with OldVal "8:" + the asking
            // league's ID.
            Post(7, "Selecter", 15, "LeagueID", celtics, "UserLeagueID", lakers, "UserID", carlID, "OtherUserID", leaderID, "OldVal", "8:" + lakers, "Token", "carl");
            league.LeagueMatches();
            UnityPlayer.RunSeconds(0.2f);
        };
        request();
        Assert.Equal("match request was sent", league.infoPopUpText.text);

        // bob plays his match as his game does: enters his lobby and ends with 7 points.
        string lobby = Post(8, "Selecter", 11, "LeagueID", lakers, "UserID", ids["bob"], "Token", "bob").Split('#')[12].Split('*')[0];
        Post(1, "Selecter", 10, "Lobby", lobby, "SwitchVal", 1, "Token", "bob");
        // dave, of the league that accepted, sees his own league first and enters against the asking one (league 2)
        Assert.Equal(new[] { celtics, lakers, "celtics", "lakers" }, Post(8, "Selecter", 11, "LeagueID", celtics, "UserID", ids["dave"], "Token", "dave").Split('#')[4..8]);
        Post(0, "Selecter", 2, "UserID", ids["bob"], "Score", 7, "PerfectShot", 0, "FireShot", 0, "Token", "bob");
        league.LeagueMatches();
        UnityPlayer.RunSeconds(0.2f);
        LeagueMatches row = league.leagueMatchesContent.transform.GetChild(0).GetComponent<LeagueMatches>();
        // The timer starts at just under 12 hours, so it reads "11:5…".
        Assert.StartsWith("11:5", row.timerText.text);
        Assert.Equal(new[] { "lakers", "7", "celtics", "0" }, new[] { row.league1NameText.text, row.league1ScoreText.text, row.league2NameText.text, row.league2ScoreText.text });
        Assert.True(row.startButton.activeSelf);

        // 12 hours later the match is ended; the finished match shows the members' scores.
        state.ClockOffset = TimeSpan.FromHours(13);
        league.LeagueMatches();
        UnityPlayer.RunSeconds(0.2f);
        // The first refresh after the end lists no rows. The finished match appears only on the
        // next one.
        Assert.Equal(0, league.leagueMatchesContent.transform.childCount);
        league.LeagueMatches();
        UnityPlayer.RunSeconds(0.2f);
        Transform won = league.leagueMatchesContent.transform.GetChild(0);
        Assert.StartsWith("won", won.gameObject.name);
        won.GetChild(0).GetComponent<Button>().onClick.Invoke();
        UnityPlayer.RunSeconds(0.2f);
        Assert.Equal("7", league.matchResultScoreText.text);
        // Rows 0 and 1 of the results: child 0 is the name and child 2 is the score.
        Assert.Equal(new[] { "leader", "0", "bob", "7" }, new[] { 0, 1 }.SelectMany(i => new[] { 0, 2 }.Select(c => league.matchResultUsers[i].transform.GetChild(c).GetComponent<Text>().text)));

        // They meet again. The leader's game elsewhere has entered his lobby: start here is refused and the loading panel
        // goes. With the lobby open, the countdown reaching zero ends the match.
        request();
        // This is 11 h 56 min 55 s after the request made at the 13-hour offset, leaving about 3
        // minutes on the match.
        state.ClockOffset = new TimeSpan(24, 56, 55);
        league.LeagueMatches();
        UnityPlayer.RunSeconds(0.2f);
        LeagueMatches active = league.leagueMatchesContent.transform.GetChild(0).GetComponent<LeagueMatches>();
        lobby = Post(8, "Selecter", 11, "LeagueID", lakers, "UserID", leaderID, "Token", TokenGenerator.token).Split('#')[12].Split('*')[0];
        Post(1, "Selecter", 10, "Lobby", lobby, "SwitchVal", 1, "Token", TokenGenerator.token);
        active.MatchFunction();
        UnityPlayer.RunSeconds(0.2f);
        Assert.False(league.leagueMatchesLoadingPanel.activeSelf);
        // 26 hours is past the match's end. 5.6 seconds lets the row's countdown reach zero.
        state.ClockOffset = TimeSpan.FromHours(26);
        UnityPlayer.RunSeconds(5.6f);
        // Unity's == reports a destroyed object as null, so this checks that the row was removed.
        Assert.True(active == null);

        // The leagues meet again; the leader starts his match.
        request();
        league.leagueMatchesContent.transform.GetChild(0).GetComponent<LeagueMatches>().MatchFunction();
        UnityPlayer.RunSeconds(1.2f);
        AssertMatchStarted("celtics", 4);
    }

    [Fact]
    public void LeaderChallengesAMember()
    {
        Open("bob");
        league.ViewPlayer(1);
        league.SendTBRequest(80);
        UnityPlayer.RunSeconds(0.2f);
        Assert.Equal("match request was sent", league.infoPopUpText.text);
        Func<string> notes = () => Post(7, "Selecter", 1, "UserID", ids["bob"], "Token", "bob");
        // bob's notification list starts with "0:" once the request is in.
        Assert.StartsWith("0:", notes());

        // A live match request, withdrawn: the listener stops.
        league.SendLiveMatchRequest(80);
        UnityPlayer.RunSeconds(0.2f);
        Assert.True(league.liveMatchPlayerProfile.activeSelf);
        Assert.Equal("bob", league.liveMatchUsernameText.text);
        league.CloseLiveMatch();
        // Six seconds lets the stopped listener's wait run out, and the profile panel stays
        // closed.
        UnityPlayer.RunSeconds(6f);
        Assert.False(league.liveMatchPlayerProfile.activeSelf);
        Assert.Equal("match request was sent", league.infoPopUpText.text);

        // bob's game answers the invitation of its notification list (URL 7 S1 [1]): denied, then accepted.
        Action<int> answer = val =>
        {
            league.SendLiveMatchRequest(80);
            UnityPlayer.RunSeconds(0.2f);
            // The lobby is taken from the notification list: after the first '/', up to the next
            // '#'.
            string lobby = notes().Split('/')[1].Split('#')[0];
            Post(1, "Selecter", 14, "UserID", ids["bob"], "OtherUserID", leaderID, "Lobby", lobby, "SwitchVal", val, "Token", "bob");
            // 2.5 seconds lets the leader's listener pick up bob's answer.
            UnityPlayer.RunSeconds(2.5f);
        };
        answer(0);
        Assert.Equal("player denied match request!", league.infoPopUpText.text);
        Assert.False(league.liveMatchPlayerProfile.activeSelf);
        answer(1);
        // The extra 1.2 seconds covers loading scene 2.
        UnityPlayer.RunSeconds(1.2f);
        AssertMatchStarted("bob", 2);
    }
}
