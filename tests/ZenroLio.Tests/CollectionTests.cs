/*
 * Tests the card collection screens: browsing My cards, unlocking premium cards by QR code, and
 * claiming a pack by post or by PIN. The last tests cover the rules that decide which premium
 * cards can be opened and dealt. Adult registers an adult through the screens, handling both the
 * optional WelcomeTwo screen and the event's age question, and returns at pack choice. Swipes
 * steps through cards, and Detail reads a field of the server's only user under a lock on State.
 * The final test skips the client and sets the PlayerModel and GameState statics directly before
 * dealing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace ZenroLio.Tests
{
    /// <summary>
    /// The card collection (My cards, QR unlock) and claiming a pack, from the start as a logged-in
    /// adult; then the lock rules My cards and the game deck rest on.
    /// </summary>
    public class CollectionTests
    {
        /// <summary>
        /// The code scanned to unlock a premium card; the server is expected to store it as the
        /// user's QR hash.
        /// </summary>
        const string ITypeCode = "ttjlr_stt1_issju76tgsvfrf56";

        /// <summary>
        /// WelcomeOne (→ WelcomeTwo while packs can be claimed) → WelcomeMenu → Register → AgeGate
        /// Yes → FullRegistration → CanContact → BrandSelect.
        /// </summary>
        static GameClient Adult(TestServer server)
        {
            var game = server.Client();
            game.Do("click nextBtn");
            game.Wait(1);
            // previousBtn is on WelcomeTwo, shown only while packs can be claimed, so one more
            // Next reaches the menu.
            if (game.Screen.Contains("previousBtn"))
            {
                game.Do("click nextBtn");
                game.Wait(1);
            }
            game.Do("click registerBtn");
            game.Wait(1);
            // While the event runs, the adult answer at the age question is sylezaYesBtn.
            game.Do(game.Screen.Contains("sylezaYesBtn") ? "click sylezaYesBtn" : "click yesBtn");
            game.Wait(1);
            foreach (var field in new[] { "firstName Ada", "lastName Byron", "email ada@example.com", "telephone 01234567890", "password secret12", "passwordConfirm secret12" })
            {
                game.Do("type " + field);
            }
            game.Do("click registrationBtn");
            game.Wait(2);
            // Yes answers the contact question that follows registration.
            game.Do("click yesBtn");
            game.Wait(2);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
            return game;
        }

        static void Swipes(GameClient game, int count)
        {
            // One right swipe per card, each followed by a Wait.
            for (int i = 0; i < count; i++)
            {
                game.Do("swipe right");
                game.Wait(1);
            }
        }

        static string Detail(TestServer server, string key)
        {
            lock (server.Server.State)
            {
                // Single throws unless the server holds exactly one user.
                return server.Server.State.Users.Single().Get(key);
            }
        }

        [Fact]
        public void MyCardsShowsTheTopCardSwipesSwitchesBrandFlipsAndOpensItsCta()
        {
            using var server = new TestServer();
            var game = Adult(server);

            game.Do("click allCardsBtn");
            game.Wait(2);
            var screen = game.Screen;
            // Only the current deck's top card is in view, and All cards is the screen itself.
            Assert.Single(Regex.Matches(screen, "text model:"));
            Assert.Contains("text model: ARDENT GT\n", screen);
            Assert.DoesNotContain("button allCardsBtn:", screen);
            // One swipe moves to the next card in the deck.
            Swipes(game, 1);
            Assert.Contains("text model: ARDENT GT S\n", game.Screen);
            // The brand button switches the view to that brand's top card.
            game.Do("click solnoNorBtn");
            game.Wait(1);
            Assert.Contains("text model: FELLSTRIDE 90\n", game.Screen);
            game.Do("back");
            game.Wait(1);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);

            game.Do("click allCardsBtn");
            game.Wait(2);
            // Tapping the model opens the card's detail, which has an about text and the test
            // drive button.
            game.Do("tap model");
            game.Wait(2);
            Assert.Contains("text about:", game.Screen);
            game.Do("click testDriveBtn");
            game.Wait(1);
            Assert.Contains("REQUEST A TEST DRIVE", game.Screen);
        }

        [Fact]
        public void ScanningAPremiumCardsCodeUnlocksItOnce()
        {
            using var server = new TestServer(o => o.SylezaOver = false);
            var game = Adult(server);
            game.Do("click allCardsBtn");
            game.Wait(2);
            // Five swipes reach a premium card, still locked while the event runs.
            Swipes(game, 5);
            Assert.Contains("text model: SUPER TOP TRUMP", game.Screen);

            game.Do("click jaguarLockedButton");
            game.Wait(1);
            // An invalid code shows the notice, and invalidCTABtn dismisses it before the real
            // scan.
            game.Do("scan not-a-code");
            Assert.Contains("THIS QR CODE IS NOT VALID", game.Screen);
            game.Do("click invalidCTABtn");
            game.Do("scan " + ITypeCode);
            game.Wait(2);
            // The unlocked card now shows its model and stats.
            Assert.Contains("text model: I-TYPE III\n", game.Screen);
            Assert.Contains("button stat: 0-60 MPH", game.Screen);
            lock (server.Server.State)
            {
                // The server holds exactly one scanned code, with this hash.
                Assert.Equal(ITypeCode, server.Server.State.Users.Single().QRCodes.Single().Hash);
            }

            // The next premium card is still locked; scanning the same code again is refused.
            Swipes(game, 7);
            game.Do("click jaguarLockedButton");
            game.Wait(1);
            game.Do("scan " + ITypeCode);
            Assert.Contains("YOU HAVE ALREADY SCANNED THIS CODE", game.Screen);
        }

        [Fact]
        public void ClaimingByPostFromSettingsNeedsTheAddressAndThenShowsReceived()
        {
            using var server = new TestServer(o => o.ClaimPackAvailable = true);
            var game = Adult(server);
            game.Do("click settingsBtn");
            game.Wait(1);
            game.Do("click claimPackBtn");
            game.Wait(1);
            game.Do("click continueBtn");
            game.Wait(1);

            game.Do("click submitBtn");
            // Submitting with no address marks an error.
            Assert.Contains("text errorMarker: INVALID", game.Screen);
            foreach (var field in new[] { "address1 1 High Street", "address2 Jericho", "town Oxford", "postcode OX1 1AA" })
            {
                game.Do("type " + field);
            }
            game.Do("click submitBtn");
            game.Wait(2);
            Assert.Contains("CONGRATULATIONS", game.Screen);
            // The server stores the claim and the address.
            Assert.Equal("1", Detail(server, "claimedPack"));
            Assert.Equal("OX1 1AA", Detail(server, "postcode"));

            game.Do("click closeBtn");
            game.Wait(1);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
            game.Do("click settingsBtn");
            game.Wait(1);
            game.Do("click claimPackBtn");
            game.Wait(1);
            // Reopening the claim shows the received notice instead of the form.
            Assert.Contains("CONGRATULATIONS", game.Screen);
        }

        [Fact]
        public void ClaimingAtTheStandFromSylezaTakesThePin()
        {
            using var server = new TestServer(o => { o.ClaimPackAvailable = true; o.SylezaOver = false; });
            var game = Adult(server);
            foreach (var button in new[] { "jaguarBtn", "syleZaBtn", "redeemPackBtn", "pinBtn" })
            {
                game.Do("click " + button);
                game.Wait(1);
            }

            foreach (var pin in new[] { "1234", "2008" })
            {
                for (int i = 0; i < 4; i++)
                {
                    // Each digit goes in its own field, pin1 to pin4.
                    game.Do("type pin" + (i + 1) + " " + pin[i]);
                }
                game.Do("click submitBtn");
                game.Wait(1);
                if (pin == "1234")
                {
                    Assert.Contains("INCORRECT PIN", game.Screen);
                    // The wrong PIN leaves the claim unrecorded.
                    Assert.NotEqual("1", Detail(server, "claimedPack"));
                }
            }
            Assert.Contains("CONGRATULATIONS", game.Screen);
            Assert.Equal("1", Detail(server, "claimedPack"));

            foreach (var button in new[] { "closeBtn", "jaguarBtn", "syleZaBtn", "redeemPackBtn" })
            {
                game.Do("click " + button);
                game.Wait(1);
            }
            // Returning to the redeem button shows the received notice again.
            Assert.Contains("CONGRATULATIONS", game.Screen);
        }

        [Fact]
        public void PremiumCardsAreOpenOnceTheEventIsOverAndCtasAreForAdultsOnly()
        {
            using var server = new TestServer();
            var adult = Adult(server);
            adult.Do("click allCardsBtn");
            adult.Wait(2);
            Swipes(adult, 5);
            // With the event over, the fifth card shows its model with no scan.
            Assert.Contains("text model: I-TYPE III\n", adult.Screen);

            var child = server.Client();
            foreach (var button in new[] { "nextBtn", "registerBtn", "noBtn", "allCardsBtn" })
            {
                child.Do("click " + button);
                child.Wait(2);
            }
            child.Do("tap model");
            child.Wait(2);
            Assert.Contains("text about:", child.Screen);
            // The under-18 player sees the card detail but no test drive button.
            Assert.DoesNotContain("testDriveBtn", child.Screen);
        }

        [Fact]
        public void TheGameDealsPremiumCardsOnlyOnceScannedOrAfterTheEvent()
        {
            PlayerModel.brand = Brand.JAGUAR;
            PlayerModel.userDetails = new UserVO { sylezaOver = 0 };
            // One code scanned, for one premium card.
            PlayerModel.userQRCodes = new List<QRCodeVO> { new QRCodeVO { hash = ITypeCode } };
            // Asks for 20 cards each; the count below shows only the cards that may be dealt are
            // used.
            GameState.startingHandSize = 20;
            var game = new GameObject("ZenroLioGame", typeof(ZenroLioGame)).GetComponent<ZenroLioGame>();

            // Redeals on the same game each time and lists the starting hand models of both
            // players.
            List<string> Dealt()
            {
                game.PlayGame<ClassicMode>();
                return game.GetPlayer(0).startingHand.Concat(game.GetPlayer(1).startingHand).Select(c => c.model).ToList();
            }

            var dealt = Dealt();
            // 31 cards are dealt, including the scanned premium card but not the still-locked one
            // named here.
            Assert.Equal(31, dealt.Count);
            Assert.Contains("I-TYPE III", dealt);
            Assert.DoesNotContain("Lightweight E-Type", dealt);

            PlayerModel.userDetails.sylezaOver = 1;
            // Ending the event opens the remaining premium cards: 33, two more than 31.
            Assert.Equal(33, Dealt().Count);
        }
    }
}
