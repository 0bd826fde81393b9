// Stand-in for the game's server: HTTP on 127.0.0.1 and the dispatcher for every endpoint that
// ZenroLioService calls. Form POST, endpoint in the `method` field (or query); replies
// {"success":true,"data":{...}} or {"success":false,"code":"N"}. Codes: "1" unknown user or wrong
// password, "2" email in use, "3" no valid session, "4" unknown game/notification or bad input,
// "5" unknown method.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer {
  public class Server {
    public readonly Options Options;
    /// <summary>Lock it to read it while requests may be coming in.</summary>
    public readonly State State = new State();
    public string Url => $"http://127.0.0.1:{Options.Port}/";

    HttpListener listener;
    Thread thread;

    static readonly string[] Texts = { "username", "email", "title", "firstname", "lastname", "dob", "telephone", "address1", "address2", "address3", "town", "postcode" };
    static readonly string[] Numbers = { "marketing", "miles", "over21", "tutorialComplete", "claimedPack" };
    static readonly string[] NotDetails = { "method", "session", "password", "passwordconfirm", "username" };

    public Server(Options options) {
      Options = options;
      State.LoadQRCodes(Path.Combine(options.Resources, "Data"));
    }

    public void Start() {
      listener = new HttpListener();
      listener.Prefixes.Add(Url);
      listener.Start();
      thread = new Thread(Loop) { IsBackground = true };
      thread.Start();
    }

    public void Stop() {
      listener.Stop();
      listener.Close();
      thread.Join();
    }

    /// <summary>Answers one request at a time until Stop.</summary>
    void Loop() {
      while (true) {
        HttpListenerContext ctx;
        try {
          ctx = listener.GetContext();
        } catch (Exception) {
          return;
        }
        try {
          string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
          NameValueCollection form = HttpUtility.ParseQueryString(body);
          byte[] reply = Encoding.UTF8.GetBytes(Handle(ctx.Request.QueryString["method"] ?? form["method"], form));
          ctx.Response.ContentType = "application/json";
          ctx.Response.ContentLength64 = reply.Length;
          ctx.Response.OutputStream.Write(reply);
          ctx.Response.Close();
        } catch (Exception e) {
          Console.Error.WriteLine("GameServer: " + e.Message);
        }
      }
    }

    /// <summary>One endpoint call: the reply's JSON text.</summary>
    public string Handle(string method, NameValueCollection form) {
      lock (State) {
        try {
          return Dispatch(method ?? "", form);
        } catch (Exception e) {
          Console.Error.WriteLine($"GameServer: {method}: {e.Message}");
          return Fail("4");
        }
      }
    }

    string Dispatch(string method, NameValueCollection f) {
      User me = f["session"] != null && State.Sessions.TryGetValue(f["session"], out User u) ? u : null;
      Game game = State.Games.Find(g => g.Id.ToString() == f["gameId"]);
      bool open = method.StartsWith("health.") || method is "users.register" or "users.login" or "users.validate" or "users.requestResetPassword";
      if (me == null && !open) {
        return Fail("3");
      }
      if (game == null && method is "multiplayer.setReadyPlayer" or "multiplayer.startGame" or "multiplayer.endGame" or "multiplayer.getGameData" or "multiplayer.setGameData") {
        return Fail("4");
      }
      switch (method) {
        case "health.check":
          return Ok(new JsonObject { ["healthy"] = true, ["claimPackAvailable2"] = Flag(Options.ClaimPackAvailable), ["sylezaOver"] = Flag(Options.SylezaOver) });
        case "health.echoVars": {
          JsonObject echo = new JsonObject();
          foreach (string k in f.AllKeys.Where(k => k != null)) {
            echo[k] = f[k];
          }
          return Ok(echo);
        }
        case "users.register":
          return Register(f);
        case "users.login": {
          User user = Lookup(f);
          return user == null || user.Password != f["password"] ? Fail("1") : Login(user, NewSession(user));
        }
        case "users.validate":
          return me == null ? Fail("3") : Login(me, f["session"]);
        case "users.requestResetPassword":
          return Lookup(f) == null ? Fail("1") : Ok(null);
        case "users.logout":
          State.Sessions.Remove(f["session"]);
          return Ok(null);
        case "users.syncUserQRCodes":
          foreach (JsonNode n in JsonNode.Parse(f["userQRCodes"] ?? "[]").AsArray()) {
            QRCode code = State.QRCodes.Find(c => c.Hash == (string)n["hash"]);
            if (code != null && !me.QRCodes.Contains(code)) {
              me.QRCodes.Add(code);
            }
          }
          return Ok(new JsonObject { ["userQRCodes"] = Codes(me.QRCodes) });
        case "users.setAndroidToken":
          me.AndroidToken = f["androidToken"];
          return Ok(null);
        case "users.setIOSToken":
          me.IOSToken = f["iosToken"];
          return Ok(null);
        case "users.setUserNotification":
          me.Topics[f["topic"]] = int.Parse(f["enabled"]);
          return Ok(null);
        case "users.editDetails": {
          User other = State.ByEmail(f["email"] ?? "");
          if (other != null && other != me) {
            return Fail("2");
          }
          Copy(me, f);
          if (f["contactType"] == "claimpack") {
            me.Details["claimedPack"] = "1";
          }
          return Ok(new JsonObject { ["user"] = UserJson(me) });
        }
        case "users.setPackClaimedSyleza":
          me.Details["claimedPack"] = "1";
          return Ok(new JsonObject { ["user"] = UserJson(me) });
        case "leaderboard.submitEntry": {
          int score = int.Parse(f["score"]), brand = f["brand"] == "jaguar" ? 1 : 2;
          Entry e = State.Entries.Find(x => x.Day == Options.Date && x.User == me);
          if (e == null) {
            State.Entries.Add(new Entry { Day = Options.Date, User = me, Score = score, Brand = brand });
          } else if (score > e.Score) {
            e.Score = score;
            e.Brand = brand;
          }
          return Ok(null);
        }
        case "leaderboard.getTopEntries":
          return Leaderboard(me, f["day"] ?? Options.Date);
        case "multiplayer.getGameInvites":
          return Ok(new JsonObject { ["games"] = new JsonArray(State.Games.Where(g => !g.Random && g.Status == "waiting" && g.Users[1].User == me && g.Users[1].Ready == 0).Select(GameJson).ToArray()) });
        case "multiplayer.createGame": {
          User other = State.ByUsername(f["opponentUsername"]);
          if (other == null) {
            return Fail("1");
          }
          // The inviter is ready at once: only the invited player answers with setReadyPlayer.
          game = NewGame(me, false);
          game.Users[0].Ready = 1;
          game.Users.Add(new Seat { User = other });
          State.Notifications.Add(new Notification { Id = ++State.LastNotificationId, User = other, Type = "mp", Icon = "multiplayer", Data = game.Id.ToString(),
            Message = me.Username + " has invited you to a match. Do you accept the challenge?" });
          return GameReply(game);
        }
        case "multiplayer.joinRandomGame":
          game = State.Games.Find(g => g.Random && g.Status == "waiting" && g.Users[1].User == null && g.Users[0].User != me);
          if (game != null) {
            game.Users[1].User = me;
          } else {
            game = NewGame(me, true);
            game.Users.Add(new Seat());
          }
          return GameReply(game);
        case "multiplayer.setReadyPlayer": {
          Seat seat = game.Users.Find(s => s.User == me);
          if (seat == null) {
            return Fail("4");
          }
          seat.Ready = 1;
          return GameReply(game);
        }
        case "multiplayer.startGame":
          game.Status = "in_progress";
          return GameReply(game);
        case "multiplayer.endGame":
          game.Status = "game_over";
          State.Notifications.RemoveAll(n => n.Type == "mp" && n.Data == game.Id.ToString());
          return GameReply(game);
        case "multiplayer.getGameData":
          return GameReply(game);
        case "multiplayer.setGameData":
          game.Data = JsonNode.Parse(f["gameData"]).AsObject();
          return GameReply(game);
        case "notifications.getNotifications":
          return NotificationList(me);
        case "notifications.readNotification":
        case "notifications.deleteNotification": {
          Notification n = State.Notifications.Find(x => x.User == me && x.Id.ToString() == f["notificationId"]);
          if (n == null) {
            return Fail("4");
          }
          if (method == "notifications.readNotification") {
            n.Unread = false;
          } else {
            State.Notifications.Remove(n);
          }
          return NotificationList(me);
        }
        default:
          return Fail("5");
      }
    }

    string Register(NameValueCollection f) {
      if (State.ByEmail(f["email"] ?? "") != null) {
        return Fail("2");
      }
      if (f["passwordconfirm"] != f["password"]) {
        return Fail("4");
      }
      User user = new User { Id = State.Users.Count + 1, Password = f["password"] ?? "" };
      Copy(user, f);
      // The server makes the username: the first name's letters and digits and a number.
      string name = new string(user.Get("firstname").Where(char.IsLetterOrDigit).ToArray());
      name = name == "" ? "Player" : name;
      int number = user.Id;
      while (State.ByUsername(name + number) != null) {
        number += 100;
      }
      user.Details["username"] = name + number;
      State.Users.Add(user);
      return Login(user, NewSession(user));
    }

    /// <summary>The user named by the form's email field, or else its username field.</summary>
    User Lookup(NameValueCollection f) => f["email"] != null ? State.ByEmail(f["email"]) : State.ByUsername(f["username"]);

    string NewSession(User user) {
      string session = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
      State.Sessions[session] = user;
      return session;
    }

    static void Copy(User user, NameValueCollection f) {
      foreach (string k in f.AllKeys.Where(k => k != null && !NotDetails.Contains(k))) {
        user.Details[k] = f[k];
      }
    }

    string Login(User user, string session) => Ok(new JsonObject {
      ["user"] = UserJson(user), ["session"] = session, ["userQRCodes"] = Codes(user.QRCodes), ["qrCodes"] = Codes(State.QRCodes) });

    string Leaderboard(User me, string day) {
      List<Entry> ranked = State.Entries.Where(x => x.Day == day).OrderByDescending(x => x.Score).ToList();
      int mine = ranked.FindIndex(x => x.User == me);
      // The server's clock runs on its filing date: the day ends at that date's midnight.
      DateTime now = DateTime.ParseExact(Options.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture) + DateTime.Now.TimeOfDay;
      double left = DateTime.TryParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? (d.AddDays(1) - now).TotalSeconds : 0;
      return Ok(new JsonObject {
        ["timeRemaining"] = (int)Math.Max(0, left),
        ["entries"] = new JsonArray(ranked.Take(10).Select((e, i) => (JsonNode)Row(e, i + 1)).ToArray()),
        ["userEntry"] = mine < 0 ? new JsonObject { ["rank"] = 0, ["username"] = me.Username, ["score"] = 0, ["brand"] = 0 } : Row(ranked[mine], mine + 1) });
    }

    static JsonObject Row(Entry e, int rank) => new JsonObject { ["rank"] = rank, ["username"] = e.User.Username, ["score"] = e.Score, ["brand"] = e.Brand };

    Game NewGame(User me, bool random) {
      Game game = new Game { Id = State.Games.Count + 1, Random = random };
      game.Users.Add(new Seat { User = me });
      State.Games.Add(game);
      return game;
    }

    static string GameReply(Game g) => Ok(new JsonObject { ["game"] = GameJson(g) });

    static JsonNode GameJson(Game g) => new JsonObject {
      ["id"] = g.Id,
      ["gameStatus"] = g.Status,
      ["users"] = new JsonArray(g.Users.Select(s => (JsonNode)new JsonObject { ["id"] = s.User?.Id ?? 0, ["username"] = s.User?.Username ?? "", ["ready"] = s.Ready }).ToArray()),
      ["gameData"] = g.Data?.DeepClone() ?? new JsonObject() };

    string NotificationList(User me) => Ok(new JsonObject {
      ["notifications"] = new JsonArray(State.Notifications.Where(n => n.User == me).OrderByDescending(n => n.Id).Select(n => (JsonNode)new JsonObject {
        ["id"] = n.Id.ToString(), ["unread"] = n.Unread ? "1" : "0", ["message"] = n.Message, ["type"] = n.Type, ["data"] = n.Data, ["url"] = n.Url,
        ["icon"] = n.Icon, ["updatedString"] = n.Time.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) }).ToArray()),
      ["now"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() });

    /// <summary>The user record in UserVO's shape; the event flags come from the server's settings.</summary>
    JsonObject UserJson(User u) {
      JsonObject o = new JsonObject();
      foreach (string k in Texts) {
        o[k] = u.Get(k);
      }
      foreach (string k in Numbers) {
        o[k] = int.TryParse(u.Get(k), out int v) ? v : 0;
      }
      foreach (string k in new[] { "sylezaOver", "sylezaOver2" }) {
        o[k] = Flag(Options.SylezaOver);
      }
      foreach (string k in new[] { "claimPackAvailable", "claimPackAvailable2" }) {
        o[k] = Flag(Options.ClaimPackAvailable);
      }
      o["beforeSyleza"] = 0;
      o["beforeSyleza2"] = 0;
      o["notifications"] = new JsonArray(u.Topics.Select(t => (JsonNode)new JsonObject { ["topic"] = t.Key, ["enabled"] = t.Value }).ToArray());
      return o;
    }

    static JsonArray Codes(IEnumerable<QRCode> codes) => new JsonArray(codes.Select(c => (JsonNode)new JsonObject {
      ["hash"] = c.Hash, ["code"] = c.Code, ["label"] = c.Label, ["locationX"] = 0, ["locationY"] = 0, ["points"] = c.Points }).ToArray());

    static int Flag(bool on) => on ? 1 : 0;

    static string Ok(JsonObject data) => new JsonObject { ["success"] = true, ["data"] = data ?? new JsonObject() }.ToJsonString();

    static string Fail(string code) => new JsonObject { ["success"] = false, ["code"] = code }.ToJsonString();
  }
}
