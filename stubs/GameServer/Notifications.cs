// Stand-in for the game's server: notifications, match and league requests, league membership (URL 7 notification.php).
//
// URL 7 S6 (active matches, read by ActiveMatch.SetData): items separated by '/', with a trailing '/':
//   lobbyID#otherUserID#displayName#avatarID#imageID#entryPrice#ownTitle#userStats
// displayName, avatarID and imageID are the other player's; ownTitle is "Player1" or "Player2";
// userStats ("a;b;c") are the own ones for the match. An item is an accepted turn-based request
// whose own game has not been played yet.
using System.Linq;

namespace GameServer
{
    public static class Notifications
    {
        public static string Handle(ServerState s, Form f)
        {
            Account me = s.Acc(f["UserID"]), other;
            Lobby l;
            League league;
            string name = ServerState.Clean(f["Displayname"] != "" ? f["Displayname"] : me == null ? "" : me.DisplayName);
            switch (f["Selecter"])
            {
                case "1":   // notification list (trailing '*') / pending live-match invitation
                    if (me == null) return "/";
                    string notes = me.Notes.Count == 0 ? "" : string.Join("*", me.Notes) + "*";
                    l = s.Lobbies.Values.Where(o => o.Kind == LobbyKind.Live && o.State == LobbyState.Pending && o.User2 == me.Id)
                        .OrderByDescending(o => o.Id).FirstOrDefault();
                    other = l == null ? null : s.Acc(l.User1);
                    if (other == null) return notes + "/";
                    return notes + "/" + l.Id + "#" + l.Price + "#" + other.Id + "#" + other.Avatar + "#" + s.Img(other) + "#" + other.DisplayName + "#" + s.Stats3(other);
                case "3":   // a turn-based request: the requester, the price, and the own userStats for the match
                    l = s.Lob(f["Lobby"]);
                    other = l == null ? null : s.Acc(l.User1);
                    if (other == null) return "nope!";
                    return other.Id + "*" + other.DisplayName + "*" + other.Avatar + "*" + s.Img(other) + "*" + l.Price + "*" + s.Stats3(other) + "*" + l.Stats2;
                case "4":   // decline a turn-based request
                case "5":   // accept it: the accepting player (Player2) plays at once
                    if (me == null) return "nope!";
                    me.Notes.Remove(f["OldVal"]);
                    l = s.Lob(f["ValID"]);
                    if (l == null || l.Kind != LobbyKind.TurnBased || l.State != LobbyState.Pending || l.User2 != me.Id) return "nope!";
                    bool accept = f["Selecter"] == "5";
                    l.State = accept ? LobbyState.Started : LobbyState.Declined;
                    if (accept) me.CurrentLobby = l.Id;
                    s.Notify(s.Acc(l.User1), (accept ? "3:" : "2:") + name);
                    return "done!";
                case "6":
                    if (me == null) return "";
                    return string.Concat(s.Lobbies.Values
                        .Where(o => o.Kind == LobbyKind.TurnBased && o.State == LobbyState.Started && o.Slot(me.Id) > 0 && !o.Done[o.Slot(me.Id)])
                        .OrderByDescending(o => o.Id).Select(o => Active(s, o, me)).Where(x => x != null));
                case "7":   // finished matches: own title ("1" Player1, "0" Player2)#score1#score2#price#other's name#avatar#image#tournament
                    if (me == null) return "";
                    return string.Concat(s.Lobbies.Values
                        .Where(o => o.State == LobbyState.Ended && o.Kind != LobbyKind.League && o.Slot(me.Id) > 0)
                        .OrderByDescending(o => o.EndedAt).ThenByDescending(o => o.Id).Select(o => Finished(s, o, me)).Where(x => x != null));
                case "8":   // general message: english#turkish
                    string text;
                    return s.Messages.TryGetValue(f.Int("ValID"), out text) ? text : "#";
                case "9":   // the leader invites a player
                    league = s.Lea(f["LeagueID"]);
                    other = s.Acc(f["OtherUserID"]);
                    if (league == null || other == null) return "nope!";
                    s.Notify(other, "1:" + league.Id);
                    return "done!";
                case "10":  // a league's profile: name/emblem/level/members/score
                    league = s.Lea(f["LeagueID"]);
                    if (league == null) return "nope!";
                    return league.Name + "/" + league.Emblem + "/" + league.MinLevel + "/" + s.MemberList(league) + "/" + league.Score;
                case "11":  // decline an invite or application (SwitchVal 0) or a league match (SwitchVal 1)
                    if (me != null) me.Notes.Remove(f["OldVal"]);
                    s.Notify(s.Acc(f["OtherUserID"]), (f["SwitchVal"] == "1" ? "9:" : "4:") + name);
                    return "done!";
                case "12":  // accept an invite: UserID joins ValID
                case "122": // the leader accepts an application: OtherUserID joins ValID
                    if (me == null) return "nope!";
                    me.Notes.Remove(f["OldVal"]);
                    bool invite = f["Selecter"] == "12";
                    Account joiner = invite ? me : s.Acc(f["OtherUserID"]);
                    league = s.Lea(f["ValID"]);
                    if (league == null || joiner == null) return "nope!";
                    if (joiner.LeagueId != 0) return "exist!";
                    if (league.Members.Count >= 8) return "full!";
                    league.Members.Add(joiner.Id);
                    joiner.LeagueId = league.Id;
                    s.Notify(invite ? s.Acc(league.Members[0]) : joiner, "5:" + name);
                    return "done!";
                case "13":  // apply to a league: the leader gets "6:applicant:league"
                    league = s.Lea(f["LeagueID"]);
                    if (me == null || league == null) return "nope!";
                    if (me.LeagueId != 0) return "exist!";
                    if (!league.AllowRequests) return "closed!";
                    if (league.Members.Count >= 8) return "full!";
                    s.Notify(s.Acc(league.Members[0]), "6:" + me.Id + ":" + league.Id);
                    return "done!";
                case "14":  // a player's profile
                    other = s.Acc(f["OtherUserID"]);
                    if (other == null) return "nope!";
                    return other.DisplayName + "*" + other.Avatar + "*" + s.Img(other) + "*" + s.Stats3(other);
                case "15":  // accept a league match: UserLeagueID (the requester) against LeagueID (own)
                    if (me == null) return "nope!";
                    me.Notes.Remove(f["OldVal"]);
                    League requester = s.Lea(f["UserLeagueID"]);
                    if (Leagues.StartMatch(s, requester, s.Lea(f["LeagueID"])) == null) return "nope!";
                    s.Notify(s.Acc(requester.Members[0]), "10:" + me.DisplayName);
                    return "done!";
            }
            return "nope!";
        }

        static string Active(ServerState s, Lobby l, Account me)
        {
            int slot = l.Slot(me.Id);
            Account other = s.Acc(l.UserAt(3 - slot));
            if (other == null) return null;
            string stats = slot == 2 ? l.Stats2 : s.UserStats(me);
            return l.Id + "#" + other.Id + "#" + other.DisplayName + "#" + other.Avatar + "#" + s.Img(other) + "#" + l.Price
                + "#Player" + slot + "#" + stats + "/";
        }

        static string Finished(ServerState s, Lobby l, Account me)
        {
            int slot = l.Slot(me.Id);
            Account other = s.Acc(l.UserAt(3 - slot));
            if (other == null) return null;
            return (slot == 1 ? "1" : "0") + "#" + l.Score[1] + "#" + l.Score[2] + "#" + l.Price + "#" + other.DisplayName + "#"
                + other.Avatar + "#" + s.Img(other) + "#" + (l.Kind == LobbyKind.Tournament ? "1" : "0") + "/";
        }
    }
}
