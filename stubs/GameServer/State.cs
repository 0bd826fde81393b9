// Stand-in for the game's server: its settings and its in-memory state (users, sessions, QR codes,
// leaderboard entries per day, games, notifications). Nothing is persisted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer {
  /// <summary>
  /// Settings from the command line. The event flags may be changed while the server runs.
  /// </summary>
  public class Options {
    public int Port = 8080;
    public bool SylezaOver = true;
    public bool ClaimPackAvailable = false;
    /// <summary>The day (yyyy-MM-dd) leaderboard entries are filed under.</summary>
    public string Date = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    /// <summary>The folder holding Data/jaguarCardData.json and Data/solnoNorCardData.json.</summary>
    public string Resources = Path.Combine(AppContext.BaseDirectory, "Resources");

    public static Options Parse(string[] args) {
      Options o = new Options();
      for (int i = 0; i < args.Length; i += 2) {
        string v = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("no value for " + args[i]);
        switch (args[i]) {
          case "--port": o.Port = int.Parse(v); break;
          case "--sylezaOver": o.SylezaOver = v == "1"; break;
          case "--claimPackAvailable": o.ClaimPackAvailable = v == "1"; break;
          case "--date": o.Date = DateTime.ParseExact(v, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
          case "--resources": o.Resources = v; break;
          default: throw new ArgumentException("unknown option " + args[i]);
        }
      }
      return o;
    }
  }

  public class User {
    public int Id;
    public string Password;
    /// <summary>Every profile field the client sent (email, firstname, tutorialComplete, contactType...), and username.</summary>
    public Dictionary<string, string> Details = new Dictionary<string, string>();
    /// <summary>Push topic → enabled (users.setUserNotification); a new user has the five topics on.</summary>
    public Dictionary<string, int> Topics = new Dictionary<string, int> {
      ["invitation_received"] = 1, ["invitation_accepted"] = 1, ["pack_availability"] = 1, ["newest_offers"] = 1, ["our_festivals"] = 1 };
    public List<QRCode> QRCodes = new List<QRCode>();
    public string AndroidToken, IOSToken;

    public string Get(string key) => Details.TryGetValue(key, out string v) ? v : "";
    public string Username => Get("username");
    public string Email => Get("email");
  }

  public class QRCode {
    public string Hash, Code, Label;
    public int Points;
  }

  /// <summary>A user's best score of a day; brand 1 = jaguar, 2 = solnonor (the game shows 1 as Jaguar).</summary>
  public class Entry {
    public string Day;
    public User User;
    public int Score, Brand;
  }

  /// <summary>A place in a game; User is null while a random game waits for its second player.</summary>
  public class Seat {
    public User User;
    public int Ready;
  }

  public class Game {
    public int Id;
    /// <summary>"waiting", "in_progress" or "game_over".</summary>
    public string Status = "waiting";
    public bool Random;
    public List<Seat> Users = new List<Seat>();
    /// <summary>The client's last gameData, as sent.</summary>
    public JsonNode Data;
  }

  public class Notification {
    public int Id;
    public User User;
    public bool Unread = true;
    public string Message, Type, Data, Icon, Url = "";
    public DateTime Time = DateTime.Now;
  }

  public class State {
    public List<User> Users = new List<User>();
    public Dictionary<string, User> Sessions = new Dictionary<string, User>();
    /// <summary>The available codes: the card data's qrCode fields.</summary>
    public List<QRCode> QRCodes = new List<QRCode>();
    public List<Entry> Entries = new List<Entry>();
    public List<Game> Games = new List<Game>();
    public List<Notification> Notifications = new List<Notification>();
    public int LastNotificationId;

    public User ByUsername(string name) => Users.Find(u => string.Equals(u.Username, name, StringComparison.OrdinalIgnoreCase));
    public User ByEmail(string email) => Users.Find(u => email != "" && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    /// <summary>Reads the cards' qrCode, model, brand and points; cards without a qrCode are skipped.</summary>
    public void LoadQRCodes(string dataFolder) {
      foreach (string name in new[] { "jaguarCardData.json", "solnoNorCardData.json" }) {
        string path = Path.Combine(dataFolder, name);
        if (!File.Exists(path)) {
          Console.Error.WriteLine("GameServer: no " + Path.GetFullPath(path));
          continue;
        }
        foreach (JsonNode card in JsonNode.Parse(File.ReadAllText(path))["cards"].AsArray()) {
          string hash = (string)card["qrCode"];
          if (string.IsNullOrEmpty(hash) || QRCodes.Exists(c => c.Hash == hash)) {
            continue;
          }
          string model = (string)card["model"] ?? "";
          QRCodes.Add(new QRCode { Hash = hash, Code = model, Label = ((string)card["brand"] + " " + model).Trim(), Points = (int?)card["points"] ?? 0 });
        }
      }
    }
  }
}
