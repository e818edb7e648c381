// Stand-in for the game's server: lobbies and matches (URL 1 lobby.php), results (URL 0 stats.php), chat (URL 2 chat.php).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class Lobbies
    {
        static readonly string[] lobbyChecked = { "1", "2", "5", "6", "7" };

        // A live lobby whose player1 stopped polling for this long is abandoned.
        static readonly TimeSpan Abandoned = TimeSpan.FromSeconds(60);

        // URL 0: results and statistics of finished online games.
        public static string Stats(ServerState s, Form f)
        {
            switch (f["Selecter"])
            {
                case "1":   // Winner, Loser, BestFMStatus
                    if (s.LoggedOut(f["Winner"], f["Token"])) return "logout";
                    Account w = s.Acc(f["Winner"]), l = s.Acc(f["Loser"]);
                    if (w != null)
                    {
                        w.Wins++;
                        if (w.WeekOf != s.WeekStart()) { w.WeekOf = s.WeekStart(); w.WeekWins = 0; }
                        w.WeekWins++;
                        if (f["BestFMStatus"] == "1") w.BestFmWins++;
                    }
                    if (l != null) l.Losses++;
                    return "done!";
                case "2":   // UserID, Score, PerfectShot, FireShot: the player's game is over
                    if (s.LoggedOut(f["UserID"], f["Token"])) return "logout";
                    Account a = s.Acc(f["UserID"]);
                    if (a == null) return "nope!";
                    int score = f.Int("Score");
                    a.Games++;
                    a.TotalScore += score;
                    a.BestScore = Math.Max(a.BestScore, score);
                    a.PerfectShots += f.Int("PerfectShot");
                    a.FireShots += f.Int("FireShot");
                    Lobby lob = s.Lob(a.CurrentLobby);
                    int slot = lob == null ? 0 : lob.Slot(a.Id);
                    if (slot > 0)
                    {
                        lob.Score[slot] = score;
                        lob.Done[slot] = true;
                        bool over = lob.Kind == LobbyKind.League ? lob.Done[1] : lob.Done[1] && lob.Done[2];
                        if (over) End(s, lob);
                    }
                    a.CurrentLobby = 0;
                    return "done!";
            }
            return "nope!";
        }

        public static void End(ServerState s, Lobby l)
        {
            if (l.State == LobbyState.Ended) return;
            l.State = LobbyState.Ended;
            l.EndedAt = s.Now;
        }

        static void Playing(ServerState s, Lobby l, int slot)
        {
            Account a = s.Acc(l.UserAt(slot));
            if (a != null) a.CurrentLobby = l.Id;
        }

        static int Title(string title) { return title == "Player2" ? 2 : 1; }

        // URL 1: lobbies and live, turn-based, league and tournament matches.
        public static string Lobby(ServerState s, Form f)
        {
            string sel = f["Selecter"];
            if (lobbyChecked.Contains(sel) && s.LoggedOut(f["UserID"], f["Token"])) return "logout";
            Account me = s.Acc(f["UserID"]), other;
            Lobby l = s.Lob(f["Lobby"]);
            int slot;
            switch (sel)
            {
                case "1":   // live lobby: join a waiting one of the same price, or open one
                    if (me == null) return "nope!";
                    int price = f.Int("EntryPrice");
                    DateTime real = DateTime.UtcNow;
                    l = s.Lobbies.Values.Where(o => o.Kind == LobbyKind.Live && o.State == LobbyState.Waiting && o.Price == price
                        && o.User1 != me.Id && real - o.Touched < Abandoned).OrderBy(o => o.Id).FirstOrDefault();
                    if (l == null)
                    {
                        foreach (Lobby old in s.Lobbies.Values.Where(o => o.Kind == LobbyKind.Live && o.State == LobbyState.Waiting && o.User1 == me.Id))
                            old.State = LobbyState.Closed;
                        l = s.NewLobby(LobbyKind.Live, LobbyState.Waiting, me, null, price);
                        return "player1:" + l.Id;
                    }
                    other = s.Acc(l.User1);
                    l.User2 = me.Id;
                    l.Pup[2] = s.UserStats(me);
                    l.State = LobbyState.Started;
                    Playing(s, l, 1);
                    Playing(s, l, 2);
                    return "player2:" + l.Id + ":" + other.Id + ":" + other.Avatar + ":" + s.Img(other) + ":" + other.DisplayName
                        + ":" + s.Pup(me, other) + ":" + s.UserStats(me);
                case "2":   // player1 polls its lobby
                    if (l == null) return "wait";
                    l.Touched = DateTime.UtcNow;
                    other = s.Acc(l.User2);
                    me = s.Acc(l.User1);
                    if (l.State != LobbyState.Started || other == null || me == null) return "wait";
                    return "start:" + other.Id + ":" + other.Avatar + ":" + s.Img(other) + ":" + other.DisplayName
                        + ":" + s.Pup(me, other) + ":" + s.UserStats(me);
                case "3":   // a basket: PlayerScore of ScoredPlayer, with its PointsPUP
                    if (l == null) return "nope!";
                    slot = Title(f["ScoredPlayer"]);
                    l.Score[slot] = f.Int("PlayerScore");
                    if (f["PointsPUP"] != "") l.Pup[slot] = f["PointsPUP"];
                    Playing(s, l, slot);
                    return "done!";
                case "4":   // the opponent's (ScoredPlayer's) score and PointsPUP
                    if (l == null) return "0/0;0;0";
                    slot = Title(f["ScoredPlayer"]);
                    Playing(s, l, 3 - slot);
                    return l.Score[slot] + "/" + (l.Pup[slot] ?? "0;0;0");
                case "5":   // leave a live lobby nobody joined
                    if (l == null || me == null || l.State != LobbyState.Waiting || l.User1 != me.Id) return "nope!";
                    l.State = LobbyState.Closed;
                    return "done!";
                case "6":   // the special stadium's keyword
                    if (me == null || f["Keyword"] != s.Keyword) return "nope!";
                    me.NorveVel = true;
                    return "done!";
                case "7":   // turn-based: the next other player, in id order after the one offered last
                    if (me == null) return "nope!";
                    List<Account> others = s.Accounts.Values.Where(o => o.Id != me.Id).OrderBy(o => o.Id).ToList();
                    if (others.Count == 0) return "nope!";
                    other = others.FirstOrDefault(o => o.Id > me.LastTbOffer) ?? others[0];
                    me.LastTbOffer = other.Id;
                    return other.Id + ":" + other.Avatar + ":" + s.Img(other) + ":" + other.DisplayName + ":" + s.Pup(me, other) + ":" + s.UserStats(other);
                case "8":   // turn-based request (online panel); 88: the same from a league member's profile
                case "88":
                    other = s.Acc(f["OtherUserID"]);
                    if (me == null || other == null || other == me) return "nope!";
                    l = s.NewLobby(LobbyKind.TurnBased, LobbyState.Pending, me, other, f.Int("EntryPrice"));
                    if (f["PlayersStats"] != "") l.Pup[2] = f["PlayersStats"];
                    l.Stats2 = l.Pup[2];
                    s.Notify(other, "0:" + l.Id);
                    return "done!";
                case "9":   // player1 ended its turn-based match
                    if (l == null || l.Kind != LobbyKind.TurnBased) return "nope!";
                    End(s, l);
                    return "done!";
                case "10":  // enter a league match lobby or a tournament match (SwitchVal = own title)
                    return Enter(s, l, f.Int("SwitchVal"));
                case "11":  // live match request to a league member
                    other = s.Acc(f["OtherUserID"]);
                    if (me == null || other == null || other == me) return "nope!:0:0";
                    l = s.NewLobby(LobbyKind.Live, LobbyState.Pending, me, other, f.Int("EntryPrice"));
                    return "done!:Player1:" + l.Id;
                case "12":  // the requester polls: 3 waiting, 2#userStats accepted, 0 denied or withdrawn
                    if (l == null) return "0";
                    if (l.State == LobbyState.Pending) return "3";
                    if (l.State != LobbyState.Started || s.Acc(l.User1) == null) return "0";
                    Playing(s, l, 1);
                    return "2#" + s.UserStats(s.Acc(l.User1));
                case "13":  // the requester withdraws
                    if (l == null || l.State != LobbyState.Pending) return "nope!";
                    l.State = LobbyState.Closed;
                    return "done!";
                case "14":  // the invited player answers (SwitchVal 1 accept, 0 decline)
                    if (l == null || me == null || l.State != LobbyState.Pending || l.Kind != LobbyKind.Live || l.User2 != me.Id) return "nope!";
                    if (f["SwitchVal"] != "1")
                    {
                        l.State = LobbyState.Declined;
                        return "done!";
                    }
                    l.State = LobbyState.Started;
                    Playing(s, l, 2);
                    return "done!#" + s.UserStats(me);
                case "99":  // a tournament round is over
                    Tournament t;
                    if (!s.Tournaments.TryGetValue(f.Int("TournamentID"), out t) || t.Round > 2 || (s.Now - t.RoundStart).TotalHours < 8) return "nope!";
                    Leagues.EndRound(s, t);
                    return "done!";
            }
            return "nope!";
        }

        static string Enter(ServerState s, Lobby l, int slot)
        {
            if (l == null || slot < 1 || slot > 2 || l.Entered[slot] || l.Done[slot]) return "nope!";
            if (l.Kind == LobbyKind.League)
            {
                LeagueMatch m;
                if (slot != 1 || !s.Matches.TryGetValue(l.MatchId, out m) || m.Finished) return "nope!";
            }
            else if (l.Kind == LobbyKind.Tournament)
            {
                Tournament t;
                if (!s.Tournaments.TryGetValue(l.TournamentId, out t) || t.Round > 2) return "nope!";
                int i = Array.IndexOf(t.Lobbies, l.Id), first = Leagues.RoundFirst(t.Round);
                if (i < first || i >= first + (4 >> t.Round)) return "nope!";
            }
            else return "nope!";
            l.Entered[slot] = true;
            Playing(s, l, slot);
            return "done!";
        }

        // URL 2: in-match chat. Each message is handed to the opponent once; the list has a leading '*'.
        public static string Chat(ServerState s, Form f)
        {
            if (s.LoggedOut(f["Username"], f["Token"])) return "logout";
            string key = f["lobbyID"] + "|" + f["messageID"];
            List<string> list;
            if (!s.Chat.TryGetValue(key, out list)) s.Chat[key] = list = new List<string>();
            switch (f["Selecter"])
            {
                case "1":
                    if (f["message"] == "") return "nope!";
                    list.Add(f["message"]);
                    return "done!";
                case "2":
                    string answer = string.Concat(list.Select(m => "*" + m));
                    list.Clear();
                    return answer;
            }
            return "nope!";
        }
    }
}
