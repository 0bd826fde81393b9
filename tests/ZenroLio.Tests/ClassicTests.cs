/*
 * Tests the single-player classic mode in two ways. ClassicTests plays through the client's
 * screens: helpers register an under-18 player to reach pack choice and start a match by brand,
 * single player, card count and burn rule choices. PlayToTheEnd polls screens until "GAME OVER"
 * and checks each round's banner against the shown stat values and card counts. Deck3D and Cards
 * use reflection on the client's own assembly to compare the 3D deck objects with the player
 * model's deck. ClassicRoundTests instead builds a ZenroLioGame directly, sets static GameState
 * and PlayerModel fields before PlayGame<ClassicMode>, then replaces both decks with hand-built
 * cards to check WhoWinsTurn, the draw pile, the burn rule and HasAnyoneWonGame. Those static
 * fields persist between tests, so each test sets the ones it relies on before dealing.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace ZenroLio.Tests
{
    /// <summary>
    /// Playing against the computer from the start (J08-J10, J13, J14), through the screens.
    /// </summary>
    public class ClassicTests
    {
        /// <summary>Under-18 one-tap registration: the shortest way to BrandSelect.</summary>
        static GameClient RegisterUnder18(TestServer server)
        {
            // Answering No at the age question registers in one tap; the returned client is at
            // pack choice.
            var game = server.Client();
            game.Do("click nextBtn");
            game.Do("click registerBtn");
            game.Do("click noBtn");
            return game.Wait(2);
        }

        static GameClient Click(GameClient game, string name, float wait = 1)
        {
            // Fails the test at the click itself if the command returns any text other than an
            // empty string.
            Assert.Equal("", game.Do("click " + name));
            return game.Wait(wait);
        }

        /// <summary>Jaguar → Home → Single player (tutorial exited) → cards → burn rule → the match.</summary>
        static string StartClassic(GameClient game, string cardsButton, string burnButton)
        {
            Click(game, "jaguarBtn");
            // The tutorial's first stage is shown only before the tutorial is complete; exiting it
            // leads on to the card-count choice clicked next.
            if (Click(game, "singlePlayerBtn").Screen.Contains("stage1ExitBtn"))
            {
                Click(game, "stage1ExitBtn");
            }
            Click(game, cardsButton);
            // The screen after the burn-rule answer is the start of the match, with GET READY and
            // the turn text.
            return Click(game, burnButton).Screen;
        }

        static int Count(string screen, string player)
        {
            // Reads the digits after "text p1CardCountContainer: " (or p2). If the container is
            // missing, the group is empty and int.Parse throws, failing the test.
            return int.Parse(Regex.Match(screen, "text " + player + "CardCountContainer: (\\d+)").Groups[1].Value);
        }

        static string[] Texts(string screen, string kind)
        {
            // Each match captures the rest of one line after "kind: ", since . does not cross a
            // newline. Results come in screen order, so [0] is the first such line.
            return Regex.Matches(screen, kind + ": (.*)").Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>0-60 MPH is won by the lower time, the other stats by the higher value; N/A loses.</summary>
        static bool Wins(int stat, string mine, string theirs)
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            float a = mine == "N/A" ? 0 : float.Parse(mine, invariant), b = theirs == "N/A" ? 0 : float.Parse(theirs, invariant);
            // N/A parses to 0, and a 0 never wins but always loses to a non-zero value. For stat
            // 0, "4.5" beats "5" (lower time); for another stat, "150" loses to "200". Equal
            // values return false, but draws are handled by the caller first. InvariantCulture
            // makes "4.5" parse the same on any machine culture.
            return a != 0 && (b == 0 || (stat == 0 ? a < b : a > b));
        }

        /// <summary>
        /// Plays rounds until the end screen: on its turns the player clicks a stat on its top
        /// card, the computer picks on its own. Each round's banner is checked against the values
        /// it shows and the counts.
        /// </summary>
        static (int p1, int p2) PlayToTheEnd(GameClient game, bool burnRule)
        {
            // The fixed seed gives the same sequence of stat picks on every run.
            var random = new System.Random(1);
            // -1 means no count has been read yet, and for picked that no pick by the player is
            // pending.
            int p1 = -1, p2 = -1, picked = -1;
            // Set while a banner is on screen so a banner seen over several polls is checked only
            // once.
            bool banner = false;
            // Caps the polls at 4000; a game still running then fails with the exception below.
            for (int i = 0; i < 4000; i++)
            {
                string screen = game.Wait(0.5f).Screen;
                if (screen.Contains("GAME OVER"))
                {
                    return (p1, p2);
                }
                bool won = screen.Contains("YOU WIN THE ROUND"), lost = screen.Contains("YOU LOSE THE ROUND");
                // "p." matches the draw container of either player.
                bool draw = Regex.IsMatch(screen, "text p.DrawStatusContainer: DRAW");
                if (won || lost || draw)
                {
                    if (!banner)
                    {
                        string mine = Texts(screen, "text p1StatContainer")[0], theirs = Texts(screen, "text p2StatContainer")[0];
                        // A DRAW banner must show exactly when both values are equal and not N/A.
                        Assert.True(draw == (mine == theirs && mine != "N/A"), screen);
                        // The stat is known only when the player picked it; rounds where the
                        // computer picked skip the Wins check.
                        if (picked >= 0 && !draw)
                        {
                            Assert.True(won == Wins(picked, mine, theirs), picked + ": " + screen);
                        }
                        // The counts move with the cards as the banner shows.
                        int n1 = Count(screen, "p1"), n2 = Count(screen, "p2");
                        // The loser drops exactly one card. Without the burn rule the winner gains
                        // at least one, more when a draw pile is added; with it, the winner's
                        // count may stay the same.
                        if (won) Assert.True(n2 == p2 - 1 && n1 >= p1 + (burnRule ? 0 : 1), screen);
                        if (lost) Assert.True(n1 == p1 - 1 && n2 >= p2 + (burnRule ? 0 : 1), screen);
                        // On a draw each side puts one card on the pile.
                        if (draw) Assert.True(n1 == p1 - 1 && n2 == p2 - 1, screen);
                        (p1, p2) = (n1, n2);
                    }
                    banner = true;
                    picked = -1;
                    continue;
                }
                // The first poll after the banner is gone.
                if (banner)
                {
                    // The round plays out (cards move, turn passes) before the next pick.
                    banner = false;
                    game.Wait(6);
                    continue;
                }
                // Counts are taken before any pick so the next banner is compared with the counts
                // at the start of the round.
                p1 = Count(screen, "p1");
                p2 = Count(screen, "p2");
                // Picks only on the player's turn and once GET READY has gone.
                if (screen.Contains("YOUR TURN") && !screen.Contains("GET READY"))
                {
                    // The player's top card is listed first.
                    picked = random.Next(5);
                    // Collects the "[n]" indices of the stat buttons so the pick is made by index.
                    var stats = Regex.Matches(screen, "\\[(\\d+)\\] button stat:").Select(m => m.Groups[1].Value).ToArray();
                    game.Do("click " + stats[picked]);
                    game.Wait(2);
                }
            }
            throw new Exception("the game did not end");
        }

        /// <summary>The match screen's deck of a player (0, 1; -1 the draw pile), in the client's own load context.</summary>
        static dynamic Deck3D(GameClient game, int playerNum)
        {
            // Reads GameClient's private host field as a Type and takes its Assembly. CardDeck3D
            // and UnityEngine.Object are then looked up there, so the lookup uses the types the
            // running client loaded.
            var host = (Type)typeof(GameClient).GetField("host", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            var type = host.Assembly.GetType("ZenroLio.CardDeck3D");
            // Single needs exactly one generic FindObjectsOfType method; Invoke(null, null) calls
            // it as a static with no arguments.
            var decks = (Array)host.Assembly.GetType("UnityEngine.Object").GetMethods()
                .Single(m => m.Name == "FindObjectsOfType" && m.IsGenericMethod).MakeGenericMethod(type).Invoke(null, null);
            // Single throws if no deck, or more than one, has the player number.
            return decks.Cast<dynamic>().Single(d => d.playerNum == playerNum);
        }

        /// <summary>Models of a match screen deck from the top, and of the player's deck it shows.</summary>
        static (string shown, string held) Cards(object deck)
        {
            // The deck's private cards list holds the screen objects bottom first. Reversing it
            // lists them from the top: [Card-B-y, Card-B-x] becomes "Card-B-x, Card-B-y".
            var cards = (IList)deck.GetType().GetField("cards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(deck);
            var shown = cards.Cast<dynamic>().Reverse().Select(go => (string)go.name);
            // Builds the same "Card-brand-model" names from the player's own deck, top first, so
            // the two strings match only when the order agrees.
            var held = ((IEnumerable)((dynamic)deck).player.deck.cards).Cast<dynamic>().Select(c => (string)("Card-" + c.vo.brand + "-" + c.vo.model));
            return (string.Join(", ", shown), string.Join(", ", held));
        }

        [Fact]
        public void AfterADrawTheScreenKeepsTheCardsInTheOrderTheGameHoldsThem()
        {
            using var server = new TestServer();
            var game = RegisterUnder18(server);
            // Five cards, no burn rule.
            StartClassic(game, "fiveCardsButton", "noBtn");
            game.Wait(3);

            // The computer's top card is given the player's values, so the first stat ties.
            dynamic mine = Deck3D(game, 0).TopCard(), theirs = Deck3D(game, 1).TopCard();
            theirs.card.values = mine.card.values;
            // Populate refreshes the card with the copied values so the first stat shown ties.
            theirs.Populate(theirs.card);
            game.Do("click stat");
            Assert.Contains("DRAW", game.Wait(3).Screen);
            // The waits let the drawn round finish and a further round play out before both decks
            // are compared.
            game.Wait(9);
            game.Do("click stat");
            game.Wait(12);

            foreach (int player in new[] { 0, 1 })
            {
                var (shown, held) = Cards((object)Deck3D(game, player));
                Assert.Equal(held, shown);
            }
        }

        [Fact]
        public void ChoosingABrandShowsHomeInItsLookAndBackReturns()
        {
            using var server = new TestServer();
            var game = RegisterUnder18(server);

            // Pack choice lists the second brand's button.
            Assert.Contains("button solnoNorBtn: SOLNONOR", game.Screen);
            string home = Click(game, "solnoNorBtn").Screen;
            Assert.Contains("button singlePlayerBtn: SINGLE PLAYER", home);
            Assert.Contains("text label: SOLNONOR", home);
            // Home shows only the chosen brand's name.
            Assert.DoesNotContain("JAGUAR", home);

            game.Do("back");
            game.Wait(1);
            Assert.Contains("text title: CHOOSE YOUR PACK", game.Screen);
            // After Back, choosing the other brand changes the Home label.
            Assert.Contains("text label: JAGUAR", Click(game, "jaguarBtn").Screen);
        }

        [Fact]
        public void SylezaTakesTheSinglePlayerSlotForAdultsWhileTheEventRuns()
        {
            // SylezaOver false makes the age question offer sylezaYesBtn and changes an adult's
            // Home.
            using var server = new TestServer(o => o.SylezaOver = false);
            var game = server.Client();
            game.Do("click nextBtn");
            game.Do("click registerBtn");
            Click(game, "sylezaYesBtn");
            game.Do("type firstName Ann");
            game.Do("type lastName Lee");
            game.Do("type email ann@example.com");
            game.Do("type password Secret12");
            game.Do("type passwordConfirm Secret12");
            Click(game, "registrationBtn", 2);
            // No answers the contact question.
            Click(game, "noBtn", 2);

            string home = Click(game, "jaguarBtn").Screen;
            // For this adult, Home shows syleZaBtn in place of single player.
            Assert.Contains("button syleZaBtn", home);
            Assert.DoesNotContain("singlePlayerBtn", home);
        }

        [Fact]
        public void FirstGameRunsTheTutorialThenSetupStartsTheMatchAndQuitAsks()
        {
            using var server = new TestServer();
            var game = RegisterUnder18(server);
            Click(game, "jaguarBtn");
            Click(game, "singlePlayerBtn");

            // The tutorial counts its stages as "n/4"; the third stage's play button leads to the
            // card-count choice.
            Assert.Contains("1/4", game.Screen);
            Assert.Contains("2/4", Click(game, "stage1NextBtn").Screen);
            Assert.Contains("3/4", Click(game, "stage2NextBtn").Screen);
            Assert.Contains("HOW MANY CARDS?", Click(game, "stage3PlayBtn").Screen);
            lock (server.Server.State)
            {
                // By then the server has stored tutorialComplete "1" for the only user.
                Assert.Equal("1", server.Server.State.Users.Single().Get("tutorialComplete"));
            }

            Click(game, "tenCardsButton");
            Assert.Contains("DROP PLAYED CARDS?", game.Screen);
            // Ten cards with the burn rule; both sides start with 10.
            string match = Click(game, "yesBtn", 4).Screen;
            Assert.Equal(10, Count(match, "p1"));
            Assert.Equal(10, Count(match, "p2"));

            // Back asks first: No goes on with the match, Yes ends it and returns Home.
            game.Do("back");
            Assert.Contains("QUIT GAME?", game.Wait(0.5f).Screen);
            // After No the match screen is still up, showing the computer's name.
            Assert.Contains("text p2NameContainer: STRATA", Click(game, "noBtn").Screen);
            Assert.DoesNotContain("QUIT GAME?", game.Screen);
            game.Do("back");
            // Yes ends the match and returns Home, with no card counts left on screen.
            string home = Click(game, "yesBtn").Screen;
            Assert.Contains("button singlePlayerBtn", home);
            Assert.DoesNotContain("p1CardCountContainer", home);

            // A second game skips the tutorial.
            Assert.Contains("HOW MANY CARDS?", Click(game, "singlePlayerBtn").Screen);

            // Quitting while the top card flips face up leaves that card free to flip in the next game.
            Click(game, "fiveCardsButton");
            // The 2.6 Wait is the point at which Back is sent for the quit below.
            Click(game, "noBtn", 2.6f);
            game.Do("back");
            Click(game, "yesBtn");
            Click(game, "singlePlayerBtn");
            Click(game, "fiveCardsButton");
            // Five to ten stat buttons means one or both top cards were turned face up, five stats
            // each.
            Assert.InRange(Regex.Matches(Click(game, "noBtn", 5).Screen, "button stat:").Count, 5, 10);
        }

        [Fact]
        public void MatchIsPlayedToTheEndAndTheEndScreenNamesTheWinner()
        {
            using var server = new TestServer();
            var game = RegisterUnder18(server);
            string begin = StartClassic(game, "fiveCardsButton", "noBtn");
            Assert.Contains("text title: GET READY", begin);
            Assert.Contains("text player2: STRATA", begin);
            Assert.Contains("text p1TurnTextContainer: YOUR TURN", begin);
            // Face-down cards are not listed: only the top cards' stats.
            Assert.InRange(Regex.Matches(game.Wait(3).Screen, "button stat:").Count, 5, 10);

            // Plays without the burn rule, so no cards leave play.
            var (p1, p2) = PlayToTheEnd(game, false);
            string end = game.Screen;
            // The game ends when one side has no cards left (a last draw may leave two on the pile).
            Assert.True((p1 == 0) != (p2 == 0) && p1 + p2 >= 8, p1 + " vs " + p2);
            // The player won when the computer ran out of cards.
            Assert.Contains(p2 == 0 ? "text wonLabel: YOU WON!" : "text lostLabel: YOU LOST", end);

            // The end screen's back button returns to pack choice.
            game.Do("click backBtn");
            Assert.Contains("CHOOSE YOUR PACK", game.Wait(1).Screen);
        }

        [Fact]
        public void EndScreenSharesPlaysTheOtherPackAndPlaysAgain()
        {
            using var server = new TestServer();
            var game = RegisterUnder18(server);
            // With the burn rule, so the computer's played cards leave play.
            StartClassic(game, "fiveCardsButton", "yesBtn");
            PlayToTheEnd(game, true);

            Click(game, "shareBtn");
            // The share link written to the client's Output carries the player's username.
            Assert.Contains("https://www.cardshare.example/share.php?un=Player1", game.Output.ToString());

            // The other pack: SolnoNor's computer player, the same mode and hand size.
            string match = Click(game, "playJaguarBtn", 2).Screen;
            Assert.Contains("text p2NameContainer: HILL RANGER", match);
            Assert.Equal(5, Count(match, "p1"));
            PlayToTheEnd(game, true);

            // Play again keeps the computer player and the five-card hand.
            match = Click(game, "playAgainBtn", 2).Screen;
            Assert.Contains("text p2NameContainer: HILL RANGER", match);
            Assert.Equal(5, Count(match, "p2"));
        }
    }

    /// <summary>
    /// The round rules of a classic game, through GameState as the match screen runs it.
    /// </summary>
    public class ClassicRoundTests
    {
        /// <summary>
        /// Sets the static rules and brand, then deals a classic game on a new GameObject holding
        /// ZenroLioGame.
        /// </summary>
        static ZenroLioGame NewGame(bool burnRule)
        {
            GameState.burnRule = burnRule;
            GameState.startingHandSize = 5;
            PlayerModel.brand = Brand.JAGUAR;
            var game = new GameObject("ZenroLioGame", typeof(ZenroLioGame)).GetComponent<ZenroLioGame>();
            game.PlayGame<ClassicMode>();
            return game;
        }

        /// <summary>A card with the given 0-60 time and top speed; the other stats 50.</summary>
        static Card Card(string model, float zeroToSixty, int topSpeed)
        {
            // Card is a ScriptableObject, so it is made through CreateInstance; category1 is the
            // 0-60 time and category2 the top speed.
            var card = ScriptableObject.CreateInstance<Card>();
            card.Populate(new CardVO { model = model, category1 = zeroToSixty, category2 = topSpeed, category3 = 50, category4 = 50, category5 = 50 });
            return card;
        }

        /// <summary>
        /// Replaces the deck's contents; index 0 is the top card, which is played first.
        /// </summary>
        static void Hold(Player player, params Card[] cards)
        {
            player.deck.cards.Clear();
            player.deck.cards.AddRange(cards);
        }

        static string Models(Deck deck)
        {
            // Model names in deck order, top first, joined by spaces.
            return string.Join(" ", deck.cards.Select(c => c.vo.model));
        }

        [Fact]
        public void DealsFromTheBrandsCardsLeavingOutLockedPremiumCards()
        {
            // The event is not over and no codes are scanned, so premium cards stay locked.
            PlayerModel.userDetails = new UserVO { sylezaOver = 0 };
            PlayerModel.userQRCodes = new System.Collections.Generic.List<QRCodeVO>();
            try
            {
                // 15 cards each, 30 dealt in all.
                GameState.startingHandSize = 15;
                var game = new GameObject("ZenroLioGame", typeof(ZenroLioGame)).GetComponent<ZenroLioGame>();
                game.PlayGame<ClassicMode>();
                var dealt = game.GetPlayer(0).deck.cards.Concat(game.GetPlayer(1).deck.cards).ToList();

                Assert.Equal(30, dealt.Count);
                Assert.All(dealt, c => Assert.Equal("jaguar", c.vo.brand.ToLower()));
                Assert.DoesNotContain(dealt, c => c.vo.carType == "Super ZenroLio");
            }
            finally
            {
                // Clears userDetails so later tests do not inherit this user.
                PlayerModel.userDetails = null;
            }
        }

        [Fact]
        public void WinnerTakesBothCardsAndTheDrawPile()
        {
            var game = NewGame(false);
            Player p1 = game.GetPlayer(0), p2 = game.GetPlayer(1);
            Hold(p1, Card("a", 4, 150), Card("b", 4, 200), Card("c", 5, 250));
            Hold(p2, Card("x", 6, 150), Card("y", 5, 180), Card("z", 3, 300));
            Deck pile = game.GetComponent<Deck>();

            // A draw puts both cards on the pile and the same player goes on.
            Assert.Null(game.WhoWinsTurn(CardStat.Category2));
            Assert.Equal("a x", Models(pile));
            Assert.Equal("b c", Models(p1.deck));
            Assert.Equal("y z", Models(p2.deck));

            // The winner takes the pile, then the loser's card, its own card going under them.
            Assert.Same(p1, game.WhoWinsTurn(CardStat.Category2));
            // Card b (200) beats y (180). p1 keeps c on top, then takes the pile a x, then the
            // loser's y, and its own b goes last.
            Assert.Equal("c a x y b", Models(p1.deck));
            Assert.Equal("z", Models(p2.deck));
            Assert.Empty(pile.cards);

            // The opponent can win on the player's pick (the lower 0-60 time wins); then it picks.
            Assert.Same(p2, game.WhoWinsTurn(CardStat.Category1));
            Assert.Equal("c z", Models(p2.deck));
            game.StartPlayersTurn(p2);
            Assert.Same(p2, game.GetCurrentPlayer());
            // It is p2's pick now. Card c (250) beats a (150), so p2 ends with z, then a, then its
            // own c.
            Assert.Same(p2, game.WhoWinsTurn(CardStat.Category2));
            Assert.Equal("z a c", Models(p2.deck));
        }

        [Fact]
        public void UnderTheBurnRuleLostAndDrawnCardsLeavePlay()
        {
            var game = NewGame(true);
            Player p1 = game.GetPlayer(0), p2 = game.GetPlayer(1);
            Hold(p1, Card("a", 4, 150), Card("b", 4, 200));
            Hold(p2, Card("x", 6, 150), Card("y", 5, 180));

            Assert.Null(game.WhoWinsTurn(CardStat.Category2));
            // Under the burn rule the drawn cards leave play instead of forming a pile.
            Assert.Empty(game.GetComponent<Deck>().cards);

            Assert.Same(p1, game.WhoWinsTurn(CardStat.Category2));
            // Card b beats y; the winner keeps only its own card and the loser's y leaves play.
            Assert.Equal("b", Models(p1.deck));
            Assert.Empty(p2.deck.cards);
        }

        [Fact]
        public void UnderTheBurnRuleADrawOfTheLastCardsEndsTheGameForThePlayerWhoChose()
        {
            var game = NewGame(true);
            Player p1 = game.GetPlayer(0), p2 = game.GetPlayer(1);
            Hold(p1, Card("a", 4, 150));
            Hold(p2, Card("x", 6, 150));
            // p2 is the player choosing this last round.
            game.StartPlayersTurn(p2);

            Assert.Null(game.WhoWinsTurn(CardStat.Category2));
            // Both decks are empty after the burned draw, and the player who chose is the winner;
            // the summary records index 1.
            Assert.Same(p2, game.HasAnyoneWonGame());
            Assert.Equal(1, ZenroLioGame.lastGameSummary.winner);
        }

        [Fact]
        public void GameEndsWhenOneSideHoldsEveryCardAndRecordsTheWinner()
        {
            var game = NewGame(false);
            Player p1 = game.GetPlayer(0), p2 = game.GetPlayer(1);
            Player announced = null;
            game.winnerEvent.AddListener(p => announced = p);

            // Freshly dealt hands give no winner and fire no event.
            Assert.Null(game.HasAnyoneWonGame());
            Assert.Null(announced);

            Hold(p1, Card("a", 4, 150), Card("b", 4, 200));
            Hold(p2, Card("x", 6, 100));
            // Card a (150) beats x (100), leaving p2 with no cards, so p1 wins and winnerEvent
            // passes p1.
            Assert.Same(p1, game.WhoWinsTurn(CardStat.Category2));
            Assert.Same(p1, game.HasAnyoneWonGame());
            Assert.Same(p1, announced);
            Assert.Equal(0, ZenroLioGame.lastGameSummary.winner);
            Assert.Equal("ClassicMode", ZenroLioGame.lastGameSummary.gameStateType);

            // Emptying p1's deck makes p2 the winner and updates the summary to index 1.
            Hold(p1);
            Hold(p2, Card("x", 6, 100));
            Assert.Same(p2, game.HasAnyoneWonGame());
            Assert.Equal(1, ZenroLioGame.lastGameSummary.winner);
        }
    }
}
