// Stand-in for the game's server: accounts, logins and menu data (URL 3 set.php, URL 4 get.php).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    public static class Accounts
    {
        static readonly string[] setChecked = { "2", "3", "4", "6", "7", "8", "14" };
        static readonly string[] getChecked = { "3", "4", "6", "44" };

        // URL 3: account writes, plus the Google Play login.
        public static string Set(ServerState s, Form f)
        {
            string sel = f["Selecter"];
            if (setChecked.Contains(sel) && s.LoggedOut(f["UserID"], f["Token"])) return "logout";
            if (sel == "1") return Register(s, f);
            if (sel == "5") return GoogleLogin(s, f);
            Account a = s.Acc(f["UserID"]);
            if (a == null) return "nope!";
            switch (sel)
            {
                case "2":   // new username (checked with the password)
                    string name = f["NewUsername"].Trim().ToLowerInvariant();
                    Account owner = s.ByUsername(name);
                    if (a.Password == null || a.Password != f["Password"] || name.Length == 0 || (owner != null && owner != a)) return "failed";
                    a.Username = name;
                    a.DisplayName = ServerState.Clean(name);
                    return "success";
                case "3":   // money, balls, stats
                    if (f["MoneyData"] != "") a.Money = f.Int("MoneyData");
                    if (f["BallData"] != "") a.Balls = f["BallData"];
                    if (f["StatData"] != "") a.Stats = f["StatData"];
                    return "done!";
                case "4":   // money and exp after a game
                    if (f["MoneyData"] != "") a.Money = f.Int("MoneyData");
                    string[] exp = f["ExpData"].Split(':');
                    if (exp.Length == 2)
                    {
                        a.Level = Math.Max(1, ServerState.Int(exp[0]));
                        double p;
                        if (double.TryParse(exp[1].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out p))
                            a.Percent = (int)Math.Round(p);
                    }
                    return "done!";
                case "6":   // link a Facebook id to this account
                    string fb = ServerState.Decrypt(f["FacebookID"]);
                    if (string.IsNullOrEmpty(fb)) return "nope!";
                    if (s.Accounts.Values.Any(o => o.FacebookId == fb)) return "exist!";
                    a.FacebookId = fb;
                    return "done!";
                case "7":   // new password
                    if (a.Password == null || a.Password != f["Password"] || f["NewPassword"] == "") return "failed";
                    a.Password = f["NewPassword"];
                    return "success";
                case "8":
                    a.Avatar = ServerState.Int(f["AvatarData"]).ToString();
                    return "done!";
                case "9":   // the daily wheel: once every 8 hours
                    DateTime now = s.Now;
                    if (a.LastSpin != null && (now - a.LastSpin.Value).TotalHours < 8) return "nope!";
                    a.LastSpin = now;
                    return "done!";
                case "10":
                    a.Purchases.Add(f["TransactionID"] + "#" + f["ReceiptID"]);
                    return "done!";
                case "11":
                    a.NotificationsOn = f["NotificationVal"] == "1";
                    return "done!";
                case "14":  // energy; Chooser 1 keeps the energy date, 2 restarts it, 3 restarts it LeftSeconds ago
                    string[] e = f["EnergyData"].Split(':');
                    if (e.Length == 2) { a.EnergyCur = ServerState.Int(e[0]); a.EnergyMax = ServerState.Int(e[1]); }
                    string chooser = f["Chooser"];
                    if (a.EnergyCur >= a.EnergyMax) a.EnergyDate = "0";
                    else if (chooser == "2" || (chooser == "1" && a.EnergyDate == "0")) a.EnergyDate = ServerState.Date(s.Now);
                    else if (chooser == "3") a.EnergyDate = ServerState.Date(s.Now.AddSeconds(-f.Int("LeftSeconds")));
                    return "done!";
            }
            return "nope!";
        }

        static string Register(ServerState s, Form f)
        {
            string name = f["Username"].Trim().ToLowerInvariant();
            if (name.Length == 0 || f["Password"] == "" || s.ByUsername(name) != null) return "exist!";
            Account a = s.NewAccount(name, name);
            a.Password = f["Password"];
            return "done";
        }

        static string GoogleLogin(ServerState s, Form f)
        {
            string id = ServerState.Decrypt(f["GPGID"]);
            if (string.IsNullOrEmpty(id)) return "failed";
            Account a = s.Accounts.Values.FirstOrDefault(o => o.GpgId == id);
            if (a == null)
            {
                a = s.NewAccount("", f["DisplayName"]);
                a.GpgId = id;
            }
            a.Token = f["Token"];
            a.Language = f["SystemLanguage"];
            return s.LoginAnswer(a);
        }

        // URL 4: reads, version check and logins.
        public static string Get(ServerState s, Form f)
        {
            string sel = f["Selecter"];
            if (getChecked.Contains(sel) && s.LoggedOut(f["UserID"], f["Token"])) return "logout";
            DateTime now = s.Now;
            Account a;
            switch (sel)
            {
                case "1":   // last wheel spin / now / the wheel's 14 items
                    a = s.Acc(f["UserID"]);
                    if (a == null) return "";
                    return (a.LastSpin == null ? "00" : ServerState.Date(a.LastSpin.Value)) + "/" + ServerState.Date(now) + "/" + string.Join("*", s.WheelItems);
                case "2":
                    return s.ByUsername(f["Username"]) != null ? "true" : "false";
                case "3":   // games:wins:losses:best score:perfect shots:fire shots
                    a = s.Acc(f["UserID"]);
                    if (a == null) return "0:0:0:0:0:0";
                    return a.Games + ":" + a.Wins + ":" + a.Losses + ":" + a.BestScore + ":" + a.PerfectShots + ":" + a.FireShots;
                case "4":   // BestFMStatus 1: the special stadium's ranks
                    if (f["BestFMStatus"] == "1") return Ranks(s, s.Acc(f["UserID"]), o => o.BestFmWins);
                    return Ranks(s, s.Acc(f["UserID"]), o => o.Wins);
                case "44":
                    DateTime next = s.WeekStart().AddDays(7);
                    return Ranks(s, s.Acc(f["UserID"]), s.WeekWins) + "/" + ServerState.Date(next) + ";" + ServerState.Date(now);
                case "5":   // username login
                    a = s.ByUsername(f["Username"]);
                    if (a == null || a.Password == null || a.Password != f["Password"]) return "failed";
                    a.Token = f["Token"];
                    a.Language = f["SystemLanguage"];
                    return s.LoginAnswer(a);
                case "6":   // money*level:percent*balls*stats*energy*energy date*energy price*now
                    a = s.Acc(f["UserID"]);
                    if (a == null) return "nope!";
                    return a.Money + "*" + a.Level + ":" + a.Percent + "*" + a.Balls + "*" + a.Stats + "*" + a.EnergyCur + ":" + a.EnergyMax
                        + "*" + a.EnergyDate + "*" + s.EnergyPrice + "*" + ServerState.Date(now);
                case "8":   // Facebook login: only an account linked to that id (URL 3 S6)
                    string fb = ServerState.Decrypt(f["FacebookID"]);
                    a = string.IsNullOrEmpty(fb) ? null : s.Accounts.Values.FirstOrDefault(o => o.FacebookId == fb);
                    if (a == null) return "facebookfail";
                    a.Token = f["Token"];
                    a.Language = f["SystemLanguage"];
                    return s.LoginAnswer(a);
                case "9":
                    return now.Day.ToString(CultureInfo.InvariantCulture);
                case "10":
                    return s.WebLink;
                case "11":
                    return (s.Maintenance ? "1" : "0") + ":" + s.Version;
                case "12":
                    return s.SpecialStadiumOpen ? "open!" : "closed!";
                case "14":
                    return ServerState.Date(now);
            }
            return "nope!";
        }

        // own "score:rank"; then every player best first, "score:name:avatarID:imageID"; at least 4 entries, no trailing ';'.
        static string Ranks(ServerState s, Account me, Func<Account, int> score)
        {
            List<Account> order = s.Accounts.Values.OrderByDescending(score).ThenBy(o => o.Id).ToList();
            var rows = new List<string> { me == null ? "0:0" : score(me) + ":" + (order.IndexOf(me) + 1) };
            rows.AddRange(order.Take(50).Select(o => score(o) + ":" + o.DisplayName + ":" + o.Avatar + ":" + s.Img(o)));
            while (rows.Count < 4) rows.Add("0:-:0:nope");
            return string.Join(";", rows);
        }
    }
}
