// Stand-in for the game's server: leagues, tournaments and league matches (URL 8 league.php).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class Leagues
    {
        public static string Handle(ServerState s, Form f)
        {
            Account me = s.Acc(f["UserID"]);
            League l = s.Lea(f["LeagueID"]);
            DateTime now = s.Now;
            switch (f["Selecter"])
            {
                case "1":   // create: the answer is the new league's id
                    string name = ServerState.Clean(f["LeagueName"]);
                    if (me == null || me.LeagueId != 0 || NameTaken(s, name, null)) return "exist!";
                    l = new League { Id = s.NewId(), Name = name, Emblem = f.Int("LeagueEmblem"), MinLevel = Math.Max(1, f.Int("LeaguePlayerLevel")) };
                    l.Members.Add(me.Id);
                    s.Leagues[l.Id] = l;
                    me.LeagueId = l.Id;
                    return l.Id.ToString();
                case "2":   // id/name/emblem/level/members/tournament state/now/tournament end/score
                    if (me != null) l = s.Lea(me.LeagueId);
                    if (l == null) return "nope!";
                    Tournament t = LastTournament(s, l.Id);
                    string state = t == null ? "0" : t.Round < 3 ? "1" : "2";
                    string end = t != null && t.Ended != null ? ServerState.Date(t.Ended.Value) : "";
                    return l.Id + "/" + l.Name + "/" + l.Emblem + "/" + l.MinLevel + "/" + s.MemberList(l) + "/" + state + "/" + ServerState.Date(now) + "/" + end + "/" + l.Score;
                case "3":
                    return NameTaken(s, f["LeagueName"], null) ? "true" : "false";
                case "4":   // players without a league, of the league's minimum level or more
                    string search = f["SearchDisplayname"].Trim();
                    int level = f.Int("LeaguePlayerLevel");
                    List<Account> found = s.Accounts.Values.Where(a => a.LeagueId == 0 && a.Level >= level
                        && a.DisplayName.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(a => a.Id).Take(20).ToList();
                    return found.Count == 0 ? "0" : string.Concat(found.Select(a => s.Member(a) + "*"));
                case "5":   // leagues by name, other than the own; IsUnFilled: not full; IsEqualLevel: open to MyLevel
                    string lname = f["SearchLeagueName"].Trim();
                    List<League> leagues = s.Leagues.Values.Where(o => o.Id != ServerState.Int(f["LeagueID"])
                        && o.Name.IndexOf(lname, StringComparison.OrdinalIgnoreCase) >= 0
                        && (f["IsUnFilled"] != "1" || o.Members.Count < 8)
                        && (f["IsEqualLevel"] != "1" || o.MinLevel <= f.Int("MyLevel"))).OrderBy(o => o.Id).Take(20).ToList();
                    return leagues.Count == 0 ? "0" : string.Concat(leagues.Select(o => o.Id + ":" + o.Name + ":" + o.Emblem + "#"));
                case "6":
                    return l == null ? "nope!" : Profile(s, l);
                case "7":   // a tournament from the client's bracket "a*b;c*d;e*f;g*h;"
                    if (l == null || (LastTournament(s, l.Id) != null && LastTournament(s, l.Id).Round < 3)) return "nope!";
                    string[] pairs = f["LeaguePlayers"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (pairs.Length != 4) return "nope!";
                    t = new Tournament { Id = s.NewId(), LeagueId = l.Id, RoundStart = now };
                    for (int i = 0; i < 4; i++)
                    {
                        string[] p = pairs[i].Split('*');
                        t.Pairs[i] = Seat(s, l, p[0]) + "*" + Seat(s, l, p.Length > 1 ? p[1] : "0");
                    }
                    s.Tournaments[t.Id] = t;
                    OpenRound(s, t);
                    return "done!";
                case "8":   // now#round start#id#7 pairs#winner#running#own match
                    if (me != null && me.LeagueId != 0) l = s.Lea(me.LeagueId);
                    t = l == null ? null : LastTournament(s, l.Id);
                    if (t == null) return "nope!";
                    return ServerState.Date(now) + "#" + ServerState.Date(t.RoundStart) + "#" + t.Id + "#" + string.Join("#", t.Pairs)
                        + "#" + t.Winner + "#" + (t.Round < 3 ? "1" : "0") + "#" + OwnTournamentMatch(s, t, me);
                case "9":   // league match request to the league led by OtherLeagueLeaderID
                    League target = s.Leagues.Values.FirstOrDefault(o => o.Members.Count > 0 && o.Members[0] == f.Int("OtherLeagueLeaderID"));
                    if (l == null || target == null || target == l) return "nope!";
                    s.Notify(s.Acc(target.Members[0]), "8:" + l.Id);
                    return "done!";
                case "10":  // end a league match after 12 hours
                    LeagueMatch m;
                    if (!s.Matches.TryGetValue(f.Int("LeagueMatchID"), out m)) return "nope!";
                    if (!m.Finished && (now - m.Start).TotalHours < 12) return "nope!";
                    Finish(s, m);
                    return "done!";
                case "11":  // the league's matches, newest first, each with that league first
                    int lid = l != null ? l.Id : me != null ? me.LeagueId : 0;
                    List<LeagueMatch> ms = s.Matches.Values.Where(o => o.League1 == lid || o.League2 == lid).OrderByDescending(o => o.Id).ToList();
                    if (ms.Count == 0) return "nope!";
                    return string.Concat(ms.Select(o => MatchItem(s, o, me, now, lid)));
                case "12":  // userID#score of the league's players in a match
                    if (!s.Matches.TryGetValue(f.Int("LeagueMatchID"), out m)) return "";
                    int own = ServerState.Int(f["LeagueID"]);
                    return string.Concat(MatchLobbies(s, m, own).Take(8).Select(o => o.User1 + "#" + o.Score[1] + "/"));
                case "13":  // leaderboard: name#emblem#score
                    return string.Concat(s.Leagues.Values.OrderByDescending(o => o.Score).ThenBy(o => o.Id).Take(10)
                        .Select(o => o.Name + "#" + o.Emblem + "#" + o.Score + "/"));
                case "14":  // a member is kicked, or leaves
                    Account gone = s.Acc(f["OtherUserID"]);
                    if (l == null || gone == null || !l.Members.Contains(gone.Id)) return "nope!";
                    l.Members.Remove(gone.Id);
                    gone.LeagueId = 0;
                    string entry = "12:1:" + ServerState.Clean(f["Displayname"] != "" ? f["Displayname"] : gone.DisplayName);
                    s.Notify(gone, entry);
                    foreach (int id in l.Members) s.Notify(s.Acc(id), entry);
                    if (l.Members.Count == 0) s.Leagues.Remove(l.Id);
                    return "done!";
                case "15":  // SwitchVal 0 rename, 1 emblem, 2 allow requests
                    if (l == null) return "nope!";
                    if (f["SwitchVal"] == "0")
                    {
                        string newName = ServerState.Clean(f["NewLeagueName"]);
                        if (NameTaken(s, newName, l)) return "exist!";
                        l.Name = newName;
                    }
                    else if (f["SwitchVal"] == "1") l.Emblem = f.Int("NewEmblemID");
                    else l.AllowRequests = f["AllowStatus"] == "1";
                    return "done!";
                case "16":  // disband
                    if (l == null) return "nope!";
                    foreach (Account a in l.Members.Select(s.Acc).Where(a => a != null))
                    {
                        a.LeagueId = 0;
                        s.Notify(a, "12:0:" + l.Name);
                    }
                    s.Leagues.Remove(l.Id);
                    return "done!";
                case "17":  // member ids, trailing '*'
                    return l == null ? "" : string.Concat(l.Members.Select(id => id + "*"));
                case "18":  // an opposing league (2 or more members, no running match with the own), in turn
                    if (l == null) return "nope!";
                    List<League> cand = s.Leagues.Values.Where(o => o.Id != l.Id && o.Members.Count >= 2 && Running(s, l, o) == null).OrderBy(o => o.Id).ToList();
                    if (cand.Count == 0) return "nope!";
                    Account leader = s.Acc(l.Members[0]);
                    League pick = cand.FirstOrDefault(o => o.Id > leader.LastLeagueOffer) ?? cand[0];
                    leader.LastLeagueOffer = pick.Id;
                    return Profile(s, pick) + "/" + pick.Name + "/" + pick.Emblem;
            }
            return "nope!";
        }

        static bool NameTaken(ServerState s, string name, League except)
        {
            string n = ServerState.Clean(name);
            return s.Leagues.Values.Any(o => o != except && string.Equals(o.Name, n, StringComparison.OrdinalIgnoreCase));
        }

        // minimum level/members/member count/score
        static string Profile(ServerState s, League l)
        {
            return l.MinLevel + "/" + s.MemberList(l) + "/" + l.Members.Count + "/" + l.Score;
        }

        // ---- Tournaments: 4 quarter-final pairs ([0..3]), 2 semi-final ([4..5]), the final ([6]); "0" is an empty seat.

        public static int RoundFirst(int round) { return round == 0 ? 0 : round == 1 ? 4 : 6; }

        static Tournament LastTournament(ServerState s, int leagueId)
        {
            return s.Tournaments.Values.Where(t => t.LeagueId == leagueId).OrderByDescending(t => t.Id).FirstOrDefault();
        }

        static string Seat(ServerState s, League l, string id)
        {
            int n = ServerState.Int(id);
            return l.Members.Contains(n) ? n.ToString() : "0";
        }

        // A lobby for every pair of the round with two players; a round without one is decided at once.
        static void OpenRound(ServerState s, Tournament t)
        {
            int first = RoundFirst(t.Round);
            bool any = false;
            for (int i = first; i < first + (4 >> t.Round); i++)
            {
                string[] p = t.Pairs[i].Split('*');
                Account a = s.Acc(p[0]), b = s.Acc(p[1]);
                if (a == null || b == null) continue;
                Lobby lob = s.NewLobby(LobbyKind.Tournament, LobbyState.Started, a, b, s.TournamentPrice);
                lob.TournamentId = t.Id;
                t.Lobbies[i] = lob.Id;
                any = true;
            }
            if (!any) { EndRound(s, t); return; }
            League l = s.Lea(t.LeagueId);
            if (l != null) foreach (int id in l.Members) s.Notify(s.Acc(id), "7:" + t.Round);
        }

        // The winners of the round move on; after the final the tournament is over.
        public static void EndRound(ServerState s, Tournament t)
        {
            int first = RoundFirst(t.Round), count = 4 >> t.Round;
            var winners = new List<string>();
            for (int i = first; i < first + count; i++)
            {
                string[] p = t.Pairs[i].Split('*');
                Lobby lob = s.Lob(t.Lobbies[i]);
                if (lob != null && (lob.Entered[1] || lob.Entered[2] || lob.Done[1] || lob.Done[2])) Lobbies.End(s, lob);
                else if (lob != null) lob.State = LobbyState.Closed;
                if (p[0] == "0" || p[1] == "0") winners.Add(p[0] == "0" ? p[1] : p[0]);
                else if (lob != null && (lob.Entered[2] || lob.Done[2]) && !(lob.Entered[1] || lob.Done[1])) winners.Add(p[1]);
                else if (lob != null && (lob.Entered[1] || lob.Done[1]) && !(lob.Entered[2] || lob.Done[2])) winners.Add(p[0]);
                else winners.Add(lob != null && lob.Score[2] > lob.Score[1] ? p[1] : p[0]);
            }
            t.RoundStart = s.Now;
            if (t.Round == 2)
            {
                t.Winner = winners[0];
                t.Round = 3;
                t.Ended = s.Now;
                League l = s.Lea(t.LeagueId);
                if (l != null) foreach (int id in l.Members) s.Notify(s.Acc(id), "7:3");
                return;
            }
            for (int j = 0; j < count / 2; j++) t.Pairs[first + count + j] = winners[2 * j] + "*" + winners[2 * j + 1];
            t.Round++;
            OpenRound(s, t);
        }

        // lobbyID/player1/player2/player1 entered/player2 entered/player1 userStats/player2 userStats/money, or "nope"
        static string OwnTournamentMatch(ServerState s, Tournament t, Account me)
        {
            if (me == null || t.Round > 2) return "nope";
            int first = RoundFirst(t.Round);
            for (int i = first; i < first + (4 >> t.Round); i++)
            {
                Lobby lob = s.Lob(t.Lobbies[i]);
                if (lob == null || lob.Slot(me.Id) == 0) continue;
                Account a = s.Acc(lob.User1), b = s.Acc(lob.User2);
                if (a == null || b == null) return "nope";
                return lob.Id + "/" + a.Id + "/" + b.Id + "/" + (lob.Entered[1] ? "1" : "0") + "/" + (lob.Entered[2] ? "1" : "0")
                    + "/" + s.UserStats(a) + "/" + s.UserStats(b) + "/" + lob.Price;
            }
            return "nope";
        }

        // ---- League matches: every member of both leagues plays one lobby as Player1; a league's score is their sum.

        static LeagueMatch Running(ServerState s, League a, League b)
        {
            return s.Matches.Values.FirstOrDefault(m => !m.Finished && ((m.League1 == a.Id && m.League2 == b.Id) || (m.League1 == b.Id && m.League2 == a.Id)));
        }

        public static LeagueMatch StartMatch(ServerState s, League l1, League l2)
        {
            if (l1 == null || l2 == null || l1 == l2 || Running(s, l1, l2) != null) return null;
            var m = new LeagueMatch { Id = s.NewId(), League1 = l1.Id, League2 = l2.Id, Name1 = l1.Name, Name2 = l2.Name, Emblem1 = l1.Emblem, Emblem2 = l2.Emblem, Start = s.Now };
            s.Matches[m.Id] = m;
            foreach (League l in new[] { l1, l2 })
                foreach (Account a in l.Members.Select(s.Acc).Where(a => a != null))
                {
                    Lobby lob = s.NewLobby(LobbyKind.League, LobbyState.Started, a, null, s.LeagueMatchPrice);
                    lob.MatchId = m.Id;
                    lob.LeagueId = l.Id;
                    s.Notify(a, "11:" + m.Id);
                }
            return m;
        }

        static IEnumerable<Lobby> MatchLobbies(ServerState s, LeagueMatch m, int leagueId)
        {
            return s.Lobbies.Values.Where(o => o.Kind == LobbyKind.League && o.MatchId == m.Id && o.LeagueId == leagueId).OrderBy(o => o.Id);
        }

        static int Total(ServerState s, LeagueMatch m, int leagueId)
        {
            return m.Finished ? (leagueId == m.League1 ? m.Score1 : m.Score2) : MatchLobbies(s, m, leagueId).Sum(o => o.Score[1]);
        }

        // The winning league gains 20 points, the losing one loses 20.
        static void Finish(ServerState s, LeagueMatch m)
        {
            if (m.Finished) return;
            m.Score1 = Total(s, m, m.League1);
            m.Score2 = Total(s, m, m.League2);
            m.Finished = true;
            foreach (Lobby lob in s.Lobbies.Values.Where(o => o.Kind == LobbyKind.League && o.MatchId == m.Id)) Lobbies.End(s, lob);
            if (m.Score1 == m.Score2) return;
            League win = s.Lea(m.Score1 > m.Score2 ? m.League1 : m.League2), lose = s.Lea(m.Score1 > m.Score2 ? m.League2 : m.League1);
            if (win != null) win.Score += 20;
            if (lose != null) lose.Score = Math.Max(0, lose.Score - 20);
        }

        // id#1 active, 2 finished#now#start#ids#names#emblems#scores (the asking league's first)#own lobby (lobbyID*userID*entered*userStats*start, or nope)/
        static string MatchItem(ServerState s, LeagueMatch m, Account me, DateTime now, int lid)
        {
            League l1 = s.Lea(m.League1), l2 = s.Lea(m.League2);
            string[][] sides = {
                new[] { "" + m.League1, l1 != null ? l1.Name : m.Name1, "" + (l1 != null ? l1.Emblem : m.Emblem1), "" + Total(s, m, m.League1) },
                new[] { "" + m.League2, l2 != null ? l2.Name : m.Name2, "" + (l2 != null ? l2.Emblem : m.Emblem2), "" + Total(s, m, m.League2) } };
            if (lid == m.League2) Array.Reverse(sides);
            string own = "nope";
            Lobby lob = me == null || m.Finished ? null : s.Lobbies.Values.FirstOrDefault(o => o.Kind == LobbyKind.League && o.MatchId == m.Id && o.User1 == me.Id);
            if (lob != null)
                own = lob.Id + "*" + me.Id + "*" + (lob.Entered[1] || lob.Done[1] ? "1" : "0") + "*" + s.UserStats(me) + "*" + ServerState.Date(m.Start);
            return m.Id + "#" + (m.Finished ? "2" : "1") + "#" + ServerState.Date(now) + "#" + ServerState.Date(m.Start)
                + "#" + string.Join("#", Enumerable.Range(0, 4).Select(i => sides[0][i] + "#" + sides[1][i])) + "#" + own + "/";
        }
    }
}
