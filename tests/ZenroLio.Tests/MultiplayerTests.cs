using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace ZenroLio.Tests
{
    /// <summary>
    /// Two players' games against one server stand-in: invite, accept, decline, random pairing,
    /// and the match between the two screens.
    /// </summary>
    public class MultiplayerTests
    {
        /// <summary>
        /// A new under-18 player (AgeGate "No") on Home under the given brand, and the username the
        /// server gave it.
        /// </summary>
        static GameClient Register(TestServer server, string brandBtn, out string username)
        {
            var c = server.Client();
            c.Do("click nextBtn");
            c.Do("click registerBtn");
            c.Do("click noBtn");
            c.Wait(2);
            c.Do("click " + brandBtn);
            c.Wait(1);
            lock (server.Server.State) username = server.Server.State.Users.Last().Username;
            return c;
        }

        /// <summary>
        /// Runs the games for the same game time, in small alternate steps.
        /// </summary>
        static void Run(float seconds, params GameClient[] clients)
        {
            for (float t = 0; t < seconds; t += 0.25f)
                foreach (var c in clients) c.Wait(0.25f);
        }

        static void ToMultiplayerMenu(GameClient c)
        {
            c.Do("click multiplayerBtn");
            c.Wait(1);
            if (c.Screen.Contains("stage1ExitBtn"))
            {
                c.Do("click stage1ExitBtn");
                c.Wait(1);
            }
        }

        static void Invite(GameClient a, string username, string handBtn, string burnBtn)
        {
            ToMultiplayerMenu(a);
            a.Do("click inviteBtn");
            a.Wait(1);
            a.Do("type username " + username);
            a.Do("click sendBtn");
            a.Wait(1);
            a.Do("click " + handBtn);
            a.Wait(1);
            a.Do("click " + burnBtn);
            a.Wait(1);
        }

        /// <summary>
        /// B's bell, once the notification poll has brought A's invite, and the invite opened.
        /// </summary>
        static void OpenInvite(GameClient a, GameClient b)
        {
            Run(15, a, b);
            b.Do("click notificationsBtn");
            b.Wait(1);
            b.Do("click NotificationEntry(Clone)");
            b.Wait(1);
        }

        /// <summary>
        /// A (Jaguar) invites B (SolnoNor) to 5 cards under the burn rule; B accepts from the bell.
        /// </summary>
        static void StartInvitedMatch(TestServer server, out GameClient a, out GameClient b)
        {
            a = Register(server, "jaguarBtn", out _);
            b = Register(server, "solnoNorBtn", out string userB);
            Invite(a, userB, "fiveCardsButton", "yesBtn");
            OpenInvite(a, b);
            b.Do("click playNotificationBtn");
            Run(6, a, b);
        }

        /// <summary>
        /// The text of every screen line shown by an object of that name, in screen order.
        /// </summary>
        static string[] Texts(string screen, string name)
        {
            return screen.Split('\n').Where(l => l.Contains(" " + name + ": ")).Select(l => l.Substring(l.IndexOf(name + ": ") + name.Length + 2).Trim()).ToArray();
        }

        /// <summary>
        /// Own count, opponent count.
        /// </summary>
        static int[] Counts(string screen)
        {
            return new[] { int.Parse(Texts(screen, "p1CardCountContainer")[0]), int.Parse(Texts(screen, "p2CardCountContainer")[0]) };
        }

        /// <summary>
        /// Between rounds: no round result, the camera on the top card of the player whose turn it is.
        /// </summary>
        static bool Ready(string screen)
        {
            return screen.Contains("title: MATCH") && !screen.Contains("Status") && Texts(screen, "model").Length == 1;
        }

        /// <summary>
        /// The round's result for this screen's player and for the opponent.
        /// </summary>
        static string[] Result(string screen)
        {
            if (screen.Contains("winStatusContainer")) return new[] { "won", "lost" };
            if (screen.Contains("loseStatusContainer")) return new[] { "lost", "won" };
            return new[] { "draw", "draw" };
        }

        static T[] Swap<T>(T[] pair) => new[] { pair[1], pair[0] };

        static bool MyTurn(string screen) => screen.Contains("p1TurnTextContainer");

        /// <summary>
        /// Plays until the match screen has gone on both: the player whose turn both screens show
        /// picks the first stat of their own card. Checks at every round that the screens agree.
        /// </summary>
        static void PlayToTheEnd(GameClient a, GameClient b, Action<string, string> eachRound = null)
        {
            for (int i = 0; i < 400 && (a.Screen.Contains("title: MATCH") || b.Screen.Contains("title: MATCH")); i++)
            {
                string sa = a.Screen, sb = b.Screen;
                Run(1, a, b);
                // Both between rounds, each showing the other's turn, and still so a second later.
                if (Ready(sa) && Ready(sb) && MyTurn(sa) != MyTurn(sb) && sa == a.Screen && sb == b.Screen)
                {
                    Assert.Equal(Counts(sa), Swap(Counts(sb)));
                    // Both show the top card of the player whose turn it is.
                    Assert.Equal(Texts(sa, "model"), Texts(sb, "model"));
                    eachRound?.Invoke(sa, sb);
                    (MyTurn(sa) ? a : b).Do("click stat");
                    // The other screen plays the same choice to the same result.
                    string ra = null, rb = null;
                    for (int k = 0; k < 60 && (ra == null || rb == null); k++)
                    {
                        Run(0.25f, a, b);
                        if (ra == null && a.Screen.Contains("Status")) ra = a.Screen;
                        if (rb == null && b.Screen.Contains("Status")) rb = b.Screen;
                    }
                    // A stat tapped within 5 s of its last highlight is still locked: tap again.
                    if ((MyTurn(sa) ? ra : rb) == null)
                        continue;
                    Assert.Equal(Result(ra), Swap(Result(rb)));
                    Assert.Equal(Texts(ra, "p1StatContainer"), Texts(rb, "p2StatContainer"));
                }
            }
            Run(2, a, b);
        }

        [Fact]
        public void InviteAcceptedFromTheBellStartsTheSameDealOnBoth()
        {
            using var server = new TestServer();
            var a = Register(server, "jaguarBtn", out string userA);
            var b = Register(server, "solnoNorBtn", out string userB);

            ToMultiplayerMenu(a);
            a.Do("click inviteBtn");
            a.Wait(1);
            a.Do("type username Nobody");
            a.Do("click sendBtn");
            a.Wait(1);
            Assert.Contains("Unknown user", a.Screen);
            a.Do("click okBtn");
            a.Do("type username " + userB);
            a.Do("click sendBtn");
            a.Wait(1);
            a.Do("click fiveCardsButton");
            a.Wait(1);
            a.Do("click yesBtn");
            a.Wait(1);
            Assert.Contains("WAITING FOR YOUR OPPONENT", a.Screen);

            OpenInvite(a, b);
            Assert.Contains(userA + " has invited you", b.Screen);
            b.Do("click playNotificationBtn");
            Run(6, a, b);

            // A is users[0]: it dealt and starts on both screens.
            string sa = a.Screen, sb = b.Screen;
            Assert.True(Ready(sa) && Ready(sb));
            Assert.True(MyTurn(sa));
            Assert.False(MyTurn(sb));
            Assert.Equal(new[] { "YOU", userB }, new[] { Texts(sa, "p1NameContainer")[0], Texts(sa, "p2NameContainer")[0] });
            Assert.Equal(userA, Texts(sb, "p2NameContainer")[0]);
            Assert.Equal(new[] { 5, 5 }, Counts(sa));
            Assert.Equal(new[] { 5, 5 }, Counts(sb));

            JsonNode data;
            lock (server.Server.State) data = server.Server.State.Games.Single().Data.DeepClone();
            Assert.Equal("jaguar", (string)data["brand"]);
            Assert.Equal(5, (int)data["handSize"]);
            Assert.True((bool)data["burnRule"]);
            // Card i of the dealer's order goes to users[i % 2], so A's top card, the one both
            // screens show, is the first.
            var cards = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/jaguarCardData.json")))["cards"].AsArray();
            int first = int.Parse(((string)data["cardIds"]).Split(',')[0]);
            Assert.Equal(new[] { ((string)cards[first]["model"]).ToUpperInvariant() }, Texts(sa, "model"));
            Assert.Equal(Texts(sa, "model"), Texts(sb, "model"));
            // B plays under the game's brand.
            Assert.Contains("SPORTS CAR DNA", sb);
        }

        [Fact]
        public void TheMatchGoesInTurnsToOneWinnerOnBothScreens()
        {
            using var server = new TestServer();
            StartInvitedMatch(server, out var a, out var b);

            int rounds = 0;
            PlayToTheEnd(a, b, (sa, sb) =>
            {
                rounds++;
                // Under the burn rule no hand grows, on the dealer's screen or the other's.
                Assert.True(Counts(sa).Max() <= 5 && Counts(sb).Max() <= 5);
            });

            Assert.True(rounds > 1);
            string sa = a.Screen, sb = b.Screen;
            Assert.Contains("GAME OVER", sa);
            Assert.Contains("GAME OVER", sb);
            Assert.NotEqual(sa.Contains("YOU WON!"), sb.Contains("YOU WON!"));
            Assert.NotEqual(sa.Contains("YOU LOST"), sb.Contains("YOU LOST"));
            lock (server.Server.State) Assert.Equal("game_over", server.Server.State.Games.Single().Status);

            // B has its own brand back.
            b.Do("click playAgainBtn");
            b.Wait(1);
            Assert.Contains("label: SOLNONOR", b.Screen);
        }

        [Fact]
        public void QuittingMidMatchEndsItForTheOther()
        {
            using var server = new TestServer();
            StartInvitedMatch(server, out var a, out var b);

            a.Do("click backBtn");
            a.Do("click yesBtn");
            Run(3, a, b);

            Assert.Contains("title: HOME", a.Screen);
            Assert.Contains("title: HOME", b.Screen);
            Assert.Contains("label: SOLNONOR", b.Screen);
            lock (server.Server.State) Assert.Equal("game_over", server.Server.State.Games.Single().Status);
        }

        [Fact]
        public void DeletingTheInviteTellsTheInviter()
        {
            using var server = new TestServer();
            var a = Register(server, "jaguarBtn", out _);
            var b = Register(server, "solnoNorBtn", out string userB);
            Invite(a, userB, "tenCardsButton", "noBtn");
            OpenInvite(a, b);

            b.Do("click deleteNotificationBtn");
            Run(2, a, b);

            Assert.Contains("The opponent chose not to accept the game", a.Screen);
            a.Do("click okBtn");
            a.Wait(1);
            Assert.Contains("button inviteBtn", a.Screen);
        }

        /// <summary>
        /// Invites userB, picks 15 cards, then backs out of the burn rule and the hand size.
        /// </summary>
        static void BackOutOfAnInvite(GameClient a, string userB)
        {
            ToMultiplayerMenu(a);
            a.Do("click inviteBtn");
            a.Wait(1);
            a.Do("type username " + userB);
            a.Do("click sendBtn");
            a.Wait(1);
            a.Do("click fifteenCardsButton");
            a.Wait(1);
            a.Do("click backBtn");
            a.Wait(1);
            Assert.Contains("HOW MANY CARDS?", a.Screen);
            a.Do("click backBtn");
            a.Wait(1);
        }

        [Fact]
        public void BackingOutOfTheInviteSettingsEndsTheGame()
        {
            using var server = new TestServer();
            var a = Register(server, "jaguarBtn", out _);
            Register(server, "solnoNorBtn", out string userB);
            BackOutOfAnInvite(a, userB);
            Assert.Contains("title: HOME", a.Screen);
            lock (server.Server.State)
            {
                Assert.Equal("game_over", server.Server.State.Games.Single().Status);
                Assert.Empty(server.Server.State.Notifications);
            }
        }

        [Fact]
        public void RandomOpponentsArePairedAndDealtByTheFirst()
        {
            using var server = new TestServer();
            var a = Register(server, "jaguarBtn", out string userA);
            var b = Register(server, "solnoNorBtn", out string userB);
            // A's last own choice was 15 cards; a random match is 5 on both sides all the same.
            BackOutOfAnInvite(a, userB);

            ToMultiplayerMenu(b);
            b.Do("click randomBtn");
            Run(2, a, b);
            Assert.Contains("FINDING AN OPPONENT", b.Screen);
            ToMultiplayerMenu(a);
            a.Do("click randomBtn");
            Run(1, a, b);

            // Each countdown names the other player.
            Assert.Contains("jaguarOpponentNameText: " + userB, a.Screen);
            Assert.Contains("jaguarOpponentNameText: " + userA, b.Screen);

            Run(6, a, b);
            string sa = a.Screen, sb = b.Screen;
            Assert.True(Ready(sa) && Ready(sb));
            // B joined first, so it is users[0]: it deals under its brand and starts.
            Assert.True(MyTurn(sb));
            Assert.False(MyTurn(sa));
            Assert.Equal(new[] { 5, 5 }, Counts(sa));
            Assert.Equal(new[] { 5, 5 }, Counts(sb));
            Assert.Contains("ADVENTURE DNA", sa);
            lock (server.Server.State) Assert.Equal("in_progress", server.Server.State.Games.Last().Status);
        }

        [Fact]
        public void LeavingRandomWhileRepliesAreOnTheirWayLeavesNothingBehind()
        {
            using var server = new TestServer();
            var a = Register(server, "jaguarBtn", out _);
            var b = Register(server, "solnoNorBtn", out _);
            ToMultiplayerMenu(a);
            a.HoldingReplies(server.Server.State, "click randomBtn", "wait 0.5", "click backBtn");
            Run(2, a, b);

            ToMultiplayerMenu(b);
            b.Do("click randomBtn");
            Run(3, a, b);
            // The game A joined is over: B is not paired with it, and A's screen does not follow.
            Assert.Contains("FINDING AN OPPONENT", b.Screen);
            Assert.DoesNotContain("OPPONENT FOUND", a.Screen);

            // A is paired with B and backs out before its ready call, with a poll on its way.
            a.Do("click randomBtn");
            for (int i = 0; i < 60 && !a.Screen.Contains("OPPONENT FOUND"); i++) a.Wait(1f / 30);
            string log = GameClient.Log(() =>
            {
                a.HoldingReplies(server.Server.State, "wait 1.1", "back");
                Run(3, a, b);
            });
            Assert.DoesNotContain("NullReferenceException", log);
            Assert.Contains("button randomBtn", a.Screen);
            Assert.DoesNotContain("okBtn", a.Screen);
        }

        [Fact]
        public void AloneInRandomForTwoMinutesEndsTheGame()
        {
            using var server = new TestServer();
            var a = Register(server, "jaguarBtn", out _);
            ToMultiplayerMenu(a);
            a.Do("click randomBtn");

            a.Wait(118);
            Assert.Contains("FINDING AN OPPONENT", a.Screen);
            a.Wait(3);

            Assert.Contains("button playSoloBtn", a.Screen);
            Assert.Contains("button inviteAgainBtn", a.Screen);
            lock (server.Server.State) Assert.Equal("game_over", server.Server.State.Games.Single().Status);
        }

        [Fact]
        public void AChoiceMadeBeforeTheOtherScreenIsReadyWaitsForItsTurn()
        {
            using var server = new TestServer();
            StartInvitedMatch(server, out var a, out var b);

            // Whoever's own screen shows their turn picks at once, without waiting for the other
            // screen to finish the round before.
            for (int i = 0; i < 320; i++)
            {
                Run(0.25f, a, b);
                foreach (var c in new[] { a, b })
                {
                    if (Ready(c.Screen) && MyTurn(c.Screen))
                        c.Do("click stat");
                }
            }
            Run(20, a, b);

            string sa = a.Screen, sb = b.Screen;
            if (sa.Contains("title: MATCH"))
            {
                Assert.NotEqual(MyTurn(sa), MyTurn(sb));
                Assert.Equal(Counts(sa), Swap(Counts(sb)));
            }
            else
            {
                Assert.NotEqual(sa.Contains("YOU WON!"), sb.Contains("YOU WON!"));
            }
        }
    }
}
