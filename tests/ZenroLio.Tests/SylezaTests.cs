/*
 * Tests the challenge mode and its leaderboard end to end: each test starts a game server set to a
 * day during the event and drives a client through the registration screens, then clicks through
 * the challenge screens. Tests that need specific rows post registrations or score entries
 * straight to the server's Handle method. Server state is read and changed only inside a lock on
 * that state object. The constructor and Dispose move the process time zone so that local time is
 * near midday, and then put it back. The last test instead runs the game logic in-process with
 * hand-made cards and checks the scoring.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZenroLio;

namespace ZenroLio.Tests
{
    /// <summary>
    /// The Syleza challenge (leaderboard game) and the leaderboard, during the event.
    /// </summary>
    public class SylezaTests : IDisposable
    {
        /// <summary>
        /// Saved so Dispose can restore it; if TZ was unset this is null, and setting null removes
        /// the variable again.
        /// </summary>
        readonly string tz = Environment.GetEnvironmentVariable("TZ");

        public SylezaTests()
        {
            // The leaderboard stays closed before 08:00 local time: run with a local clock near midday.
            int offset = 12 - DateTime.UtcNow.Hour;
            // Etc zones use inverted signs, so at 09 UTC the offset is 3 and "Etc/GMT-3" means
            // UTC+3, giving local 12; at 20 UTC the offset is -8 and "Etc/GMT+8" gives 12 as well.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            // Without clearing the cache, TimeZoneInfo.Local keeps the zone it read earlier and
            // ignores the new TZ.
            TimeZoneInfo.ClearCachedData();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }

        static TestServer EventServer()
        {
            // Keeping the event open and fixing the server's day makes the day buttons and the
            // stored entry day predictable.
            return new TestServer(o => { o.SylezaOver = false; o.Date = "2019-07-05"; });
        }

        /// <summary>
        /// A new adult (username Ann1) registered through the screens, on Home with the Jaguar pack.
        /// </summary>
        static GameClient NewAdult(TestServer server)
        {
            var game = server.Client();
            // Each step waits one second so the next screen is up before the next command is sent.
            foreach (var command in new[] { "click nextBtn", "click registerBtn", "click sylezaYesBtn",
                "type firstName Ann", "type lastName Lee", "type email ann@example.com", "type telephone 07700900123",
                "type password Secret#Pass123", "type passwordConfirm Secret#Pass123", "click registrationBtn",
                "click yesBtn", "click jaguarBtn" })
            {
                game.Do(command);
                game.Wait(1);
            }
            return game;
        }

        static string Text(string screen, string name)
        {
            // Finds the first element line of the given name and returns the rest of that line, or
            // an empty string if none matches.
            return Regex.Match(screen, @"\] \w+ " + name + ": (.*)").Groups[1].Value;
        }

        [Fact]
        public void LeaderboardGameShowsItsScoreSubmitsItAndPlaysAgain()
        {
            using var server = EventServer();
            var game = NewAdult(server);
            Assert.Contains("button syleZaBtn: SYLEZA CHALLENGE", game.Screen);
            Assert.DoesNotContain("singlePlayerBtn", game.Screen);

            game.Do("click syleZaBtn");
            game.Wait(1).Do("click playBtn");
            game.Wait(1);
            Assert.Contains("HOW TO PLAY", game.Screen);
            foreach (var button in new[] { "stage1NextBtn", "stage2NextBtn", "stage3NextBtn", "scoreStageNextBtn" })
            {
                game.Do("click " + button);
                game.Wait(1);
            }
            // After the four tutorial screens, the game view shows a starting hand of five cards.
            Assert.Contains("p1CardCountContainer: 5", game.Wait(4).Screen);

            // Picks vary, as a player's do: always the same stat can go round for ever.
            var random = new System.Random(1);
            string screen = game.Screen;
            for (int i = 0; i < 1200 && !screen.Contains("YOUR SCORE"); i++)
            {
                // Captures the bracketed element id of each stat button, so the click can target
                // it by id.
                var stats = Regex.Matches(screen, @"\[(\d+)\] button stat:");
                if (stats.Count > 0)
                {
                    // Only the first five stat buttons are candidates, and the seeded generator
                    // makes the picks repeatable from run to run.
                    game.Do("click " + stats[random.Next(Math.Min(5, stats.Count))].Groups[1].Value);
                }
                screen = game.Wait(1).Screen;
            }
            int score = int.Parse(Text(screen, "jaguarTotalScoreText"));
            // The shown total must equal the base plus the multiplier.
            Assert.Equal(score, int.Parse(Text(screen, "jaguarBaseScoreText")) + int.Parse(Text(screen, "jaguarMultiplierText")));
            lock (server.Server.State)
            {
                // The server must hold exactly one entry, for the configured day and with the
                // score shown, so the result was submitted once.
                var entry = Assert.Single(server.Server.State.Entries);
                Assert.Equal(("2019-07-05", "Ann1", score, 1), (entry.Day, entry.User.Username, entry.Score, entry.Brand));
            }

            screen = game.Wait(5).Screen;
            Assert.Contains("GAME OVER", screen);
            Assert.Equal(score.ToString(), Text(screen, "scoreText"));

            game.Do("click playAgainBtn");
            screen = game.Wait(4).Screen;
            Assert.Contains("p1CardCountContainer: 5", screen);
            // Play again starts a fresh game with a full hand against the same opponent.
            Assert.Contains("p2NameContainer: STRATA", screen);
        }

        [Fact]
        public void LeaderboardShowsTheDaysInScoreOrderWithTheUsersOwnRow()
        {
            using var server = EventServer();
            var game = NewAdult(server);
            foreach (var (name, score, brand) in new[] { ("Bo", 300, "solnonor"), ("Cy", 900, "jaguar"), ("Di", 120, "jaguar"), ("Ed", 700, "solnonor") })
            {
                // The server numbers usernames in registration order, which is why these players
                // appear as Bo2, Cy3, Di4 and Ed5 after Ann1.
                var reply = JsonNode.Parse(server.Server.Handle("users.register", new NameValueCollection { ["firstname"] = name, ["email"] = name + "@example.com", ["password"] = "pw", ["passwordconfirm"] = "pw" }));
                server.Server.Handle("leaderboard.submitEntry", new NameValueCollection { ["session"] = (string)reply["data"]["session"], ["score"] = score.ToString(), ["brand"] = brand });
            }

            game.Do("click syleZaBtn");
            game.Wait(1).Do("click leaderboardBtn");
            // Sunday, the latest day, opens first: no entry of the user's yet.
            string screen = game.Wait(2).Screen;
            Assert.Contains("button sundayBtn: [SUNDAY]", screen);
            Assert.Contains("text liveHeader: ENDS IN", screen);
            // A dash in both rank and score means the user has no entry on that day.
            Assert.Equal("-", Text(screen, "currentRankText"));
            Assert.Equal("-", Text(screen, "currentScoreText"));
            Assert.DoesNotContain("currentBrandText", screen);

            string session;
            lock (server.Server.State)
            {
                session = server.Server.State.Sessions.First(s => s.Value.Username == "Ann1").Key;
            }
            // This score is posted directly to the server, so it is not part of the Sunday data
            // already fetched.
            server.Server.Handle("leaderboard.submitEntry", new NameValueCollection { ["session"] = session, ["score"] = "650", ["brand"] = "jaguar" });
            game.Do("click fridayBtn");
            screen = game.Wait(2).Screen;
            // Each match spans one row's four consecutive lines, and Skip(1) drops the whole-match
            // group so only rank, name, brand and score are joined.
            var rows = Regex.Matches(screen, @"rankText: (\d+)\n.*nameText: (\w+)\n.*brandText: (\w+)\n.*scoreText: (\d+)")
                .Select(m => string.Join(" ", m.Groups.Values.Skip(1))).ToArray();
            // Rows are sorted by score and numbered with two digits, so 650 places third between
            // 700 and 300.
            Assert.Equal(new[] { "01 Cy3 Jaguar 900", "02 Ed5 SolnoNor 700", "03 Ann1 Jaguar 650", "04 Bo2 SolnoNor 300", "05 Di4 Jaguar 120" }, rows);
            Assert.Equal(("03", "Ann1", "650", "Jaguar"), (Text(screen, "currentRankText"), Text(screen, "usernameText"), Text(screen, "currentScoreText"), Text(screen, "currentBrandText")));
            Assert.Matches(@"countdownText: \d\d:\d\d:\d\d", screen);

            // Thursday's reply comes in after Friday, whose data is fresh enough to reuse, is chosen
            // again: Friday stays.
            game.HoldingReplies(server.Server.State, "click thursdayBtn", "click fridayBtn");
            screen = game.Wait(2).Screen;
            Assert.Contains("nameText: Cy3", screen);
            Assert.Contains("text liveHeader: ENDS IN", screen);

            game.Do("click thursdayBtn");
            Assert.Contains("THURSDAY'S TOP TENS WERE...", game.Wait(2).Screen);

            game.Do("back");
            Assert.Contains("button leaderboardBtn: LEADERBOARD", game.Wait(1).Screen);
        }

        [Fact]
        public void LeaderboardServerErrorShowsThePopupAndGoesHome()
        {
            using var server = EventServer();
            var game = NewAdult(server);
            game.Do("click syleZaBtn");
            lock (server.Server.State)
            {
                // With no sessions left, the client's session is unknown, so the next leaderboard
                // request fails.
                server.Server.State.Sessions.Clear();
            }

            game.Wait(1).Do("click leaderboardBtn");
            Assert.Contains("Unable to sync leaderboards", game.Wait(2).Screen);
            game.Do("click okBtn");
            Assert.Contains("button syleZaBtn: SYLEZA CHALLENGE", game.Wait(1).Screen);
        }

        [Fact]
        public void LeaderboardCountdownAfterAFailedRefreshCountsFromTheLastSync()
        {
            using var server = new TestServer(o => { o.SylezaOver = false; o.Date = "2019-07-07"; });
            var game = NewAdult(server);
            string session;
            lock (server.Server.State)
            {
                session = server.Server.State.Sessions.Single().Key;
            }
            server.Server.Handle("leaderboard.submitEntry", new NameValueCollection { ["session"] = session, ["score"] = "650", ["brand"] = "jaguar" });
            game.Do("click syleZaBtn");
            game.Wait(1).Do("click leaderboardBtn");
            var first = TimeSpan.Parse(Text(game.Wait(2).Screen, "countdownText"));

            // Over a minute later a refresh fails; the next visit's countdown still runs from the first sync.
            System.Threading.Thread.Sleep(61000);
            game.Do("back");
            GameServer.User user;
            lock (server.Server.State)
            {
                user = server.Server.State.Sessions[session];
                server.Server.State.Sessions.Clear();
            }
            game.Wait(1).Do("click leaderboardBtn");
            Assert.Contains("Unable to sync leaderboards", game.Wait(2).Screen);
            game.Do("click okBtn");
            lock (server.Server.State)
            {
                // Restoring the same user under the old key lets the following visit sync again.
                server.Server.State.Sessions[session] = user;
            }
            game.Wait(1).Do("click syleZaBtn");
            game.Wait(1).Do("click leaderboardBtn");
            var second = TimeSpan.Parse(Text(game.Wait(2).Screen, "countdownText"));
            // For example, a first reading of 05:00:00 must be followed by 04:58:59 or less.
            Assert.True(first - second >= TimeSpan.FromSeconds(61), first + " then " + second);
        }

        [Fact]
        public void SylezaOtherButtonsOpenTheScannerThePackClaimAndTheTerms()
        {
            using var server = EventServer();
            var game = NewAdult(server);
            game.Do("click syleZaBtn");
            game.Wait(1).Do("click termsBtn");
            Assert.Contains("OpenURL: https://www.carmaker.example/terms-and-conditions/zenrolio.html", game.Output.ToString());

            game.Do("click qrScannerBtn");
            Assert.Contains("SCAN A QR CODE", game.Wait(1).Screen);
            game.Do("back");
            game.Wait(1).Do("click redeemPackBtn");
            Assert.Contains("CLAIM YOUR PACKS", game.Wait(1).Screen);
            game.Do("back");
            game.Wait(1).Do("back");
            Assert.Contains("button syleZaBtn: SYLEZA CHALLENGE", game.Wait(1).Screen);
        }

        [Fact]
        public void LeaderboardModeScoresTheCardsWonAndQuickWins()
        {
            Card card(int speed, int points)
            {
                // Category2 is the only stat compared below; the other stats stay fixed across
                // these cards.
                var c = ScriptableObject.CreateInstance<Card>();
                c.Populate(new CardVO { category1 = 5, category2 = speed, category3 = 300, category4 = 50, category5 = 50, points = points });
                return c;
            }

            // As Syleza's Play sets them.
            GameState.startingHandSize = 5;
            GameState.burnRule = false;
            var zenroLio = new GameObject("game").AddComponent<ZenroLioGame>();
            zenroLio.PlayGame<LeaderboardMode>();
            Deck you = zenroLio.GetPlayer(0).deck, ai = zenroLio.GetPlayer(1).deck;

            // A draw puts both cards on the pile; player 1 then takes the beaten card and the pile
            // (10 + 1 + 2, not its own 50) and wins in 2 turns: multiplier 13 * (20 - 2) / 10.
            you.cards = new() { card(100, 1), card(200, 50) };
            ai.cards = new() { card(100, 2), card(150, 10) };
            // Turn one is 100 against 100, a draw, so both cards go onto the pile. Turn two is 200
            // against 150, and player 1 takes the opponent's 10, the pile's 1 and 2, and wins.
            zenroLio.WhoWinsTurn(CardStat.Category2);
            zenroLio.WhoWinsTurn(CardStat.Category2);
            Assert.NotNull(zenroLio.HasAnyoneWonGame());
            var summary = ZenroLioGame.lastGameSummary;
            Assert.Equal(("LeaderboardMode", 0), (summary.gameStateType, summary.winner));
            // The base is 13, and the multiplier is 13 * 18 / 10 = 23.4, truncated to 23, so the
            // score is 36.
            Assert.Equal((13, 23, 36), (summary.player1.baseScore, summary.player1.multiplierScore, summary.player1.score));

            // A lost game keeps the points won on the way and adds no multiplier.
            zenroLio.PlayGame<LeaderboardMode>();
            you = zenroLio.GetPlayer(0).deck;
            ai = zenroLio.GetPlayer(1).deck;
            you.cards = new() { card(200, 5), card(100, 20) };
            ai.cards = new() { card(150, 7), card(300, 30), card(300, 40), card(300, 50) };
            // Player 1's 200 beats 150 on the first turn and gains 7 points. Against three 300s
            // the opponent then takes every turn and wins.
            for (int turn = 0; turn < 4; turn++)
            {
                zenroLio.WhoWinsTurn(CardStat.Category2);
            }
            Assert.NotNull(zenroLio.HasAnyoneWonGame());
            summary = ZenroLioGame.lastGameSummary;
            // Winner 1 is the opponent, and only the 7 points won on the way count.
            Assert.Equal((1, 7, 0, 7), (summary.winner, summary.player1.baseScore, summary.player1.multiplierScore, summary.player1.score));
        }
    }
}
