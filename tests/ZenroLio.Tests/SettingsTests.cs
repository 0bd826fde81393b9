/*
 * Drives single-player screens through typed commands and checks both the screens and the server's
 * stored state. It covers the notification list and its popups, notification topics, the push
 * token, the Settings menu and the screens it reaches, the test-drive and brochure forms, and
 * Information and Credits. Helpers register an adult through the real screens, find screen lines
 * by their number, and plant notifications straight into the server's state under its lock. Real
 * sleeps are used only where the server's whole-second clock has to move on.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace ZenroLio.Tests
{
    /// <summary>
    /// Notifications, notification topics, Settings, test drive and brochure requests, Information
    /// and Credits, and the push token, from the README's start.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Registers an adult through the screens (WelcomeOne, WelcomeMenu, AgeGate Yes,
        /// FullRegistration, CanContact) and lands on BrandSelect.
        /// </summary>
        static GameClient Adult(TestServer server, string first = "Ann", string email = "ann@example.com")
        {
            var game = server.Client();
            game.Do("click nextBtn");
            game.Do("click registerBtn");
            // Yes at the age gate takes the adult path to the full registration form; the under-18
            // test clicks No instead.
            game.Wait(1).Do("click yesBtn");
            game.Wait(2);
            game.Do("type firstName " + first);
            game.Do("type lastName Driver");
            game.Do("type email " + email);
            // This telephone reappears prefilled in the test-drive form.
            game.Do("type telephone 07700900123");
            game.Do("type password Secret123!");
            game.Do("type passwordConfirm Secret123!");
            game.Do("click registrationBtn");
            // This second Yes answers the contact question that follows registration.
            game.Wait(2).Do("click yesBtn");
            game.Wait(3);
            // Stops a test at once if registration did not reach brand selection.
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
            return game;
        }

        /// <summary>The number of the screen line that ends with text.</summary>
        static string Line(GameClient game, string text)
        {
            // First takes the topmost match and throws if no line matches; TrimEnd drops trailing
            // spaces or a carriage return before the comparison.
            string line = game.Screen.Split('\n').First(l => l.TrimEnd().EndsWith(text));
            // Takes the characters from the second one up to the first ']', so '[12] button x: Y'
            // gives '12', which click or tap use to hit that exact line when names repeat.
            return line.Substring(1, line.IndexOf(']') - 1);
        }

        static GameServer.User User(TestServer server, int index = 0)
        {
            // Users are kept in registration order, so index 0 is the first adult registered in
            // the test.
            lock (server.Server.State) return server.Server.State.Users[index];
        }

        static void Notify(TestServer server, string message, bool unread, string type = "news", string data = "", string url = "")
        {
            var state = server.Server.State;
            // Taken under the lock on State, the same one the tests hold whenever they touch the
            // server's state.
            lock (state)
            {
                // Each planted entry takes the next id from the server's counter and goes to the
                // first user; the mp type gets the multiplayer icon, every other type the bell.
                state.Notifications.Add(new GameServer.Notification { Id = ++state.LastNotificationId, User = state.Users[0], Type = type,
                    Icon = type == "mp" ? "multiplayer" : "bell", Message = message, Data = data, Url = url, Unread = unread });
            }
        }

        /// <summary>
        /// The list refreshes when the server's "now" moves on, which is in whole seconds of the
        /// server's clock; game time in tests runs faster than that.
        /// </summary>
        static void ServerSecondPasses() => Thread.Sleep(1100);

        [Fact]
        public void NotificationsBadgeListReadOpenDeleteAndBack()
        {
            using var server = new TestServer();
            var game = Adult(server);
            Notify(server, "Old news", unread: false);
            // The spaces around this URL are gone by the time it is opened.
            Notify(server, "New offer", unread: true, url: " https://news.example/offer ");

            // Sixteen seconds of game time give the notification poll time to fetch both, so the
            // badge counts the one unread entry.
            game.Wait(16);
            Assert.Contains("text countText: 1", game.Screen);
            game.Do("click notificationsBtn");
            game.Wait(1);
            string list = game.Screen;
            // Unread entries sit under UNREAD and read ones under PREVIOUS; the screen is the
            // failure message, so a failure prints it.
            Assert.True(list.IndexOf("UNREAD") < list.IndexOf("New offer") && list.IndexOf("New offer") < list.IndexOf("PREVIOUS")
                && list.IndexOf("PREVIOUS") < list.IndexOf("Old news"), list);

            // The server's clock moves to a new second before the entry is opened, so its change
            // shows in the list's next refresh.
            ServerSecondPasses();
            // Clicked by number, since every entry is named NotificationEntry(Clone).
            game.Do("click " + Line(game, "NotificationEntry(Clone): New offer"));
            Assert.Contains("button messageBodyBtn: New offer", game.Screen);
            Assert.Contains("button okNotificationBtn: OK", game.Screen);
            game.Do("click messageBodyBtn");
            Assert.Contains("OpenURL: https://news.example/offer", game.Output.ToString());
            game.Do("click okNotificationBtn");
            game.Wait(1);
            // OK marks the entry read: the UNREAD section and the badge go, and the server's copy
            // is updated too.
            Assert.DoesNotContain("UNREAD", game.Screen);
            Assert.DoesNotContain("countText", game.Screen);
            lock (server.Server.State) Assert.False(server.Server.State.Notifications.Single(n => n.Message == "New offer").Unread);

            ServerSecondPasses();
            // Reopened, the entry is deleted from its popup, which removes it both from the list
            // and from the server.
            game.Do("click " + Line(game, "NotificationEntry(Clone): New offer"));
            game.Do("click deleteNotificationBtn");
            game.Wait(1);
            Assert.DoesNotContain("New offer", game.Screen);
            lock (server.Server.State) Assert.DoesNotContain(server.Server.State.Notifications, n => n.Message == "New offer");

            // The back key closes the list and returns to brand selection, where it was opened.
            game.Do("back");
            game.Wait(1);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
        }

        [Fact]
        public void MpInviteOffersPlayAndItsDeleteEndsTheGame()
        {
            using var server = new TestServer();
            var game = Adult(server);
            var state = server.Server.State;
            lock (state)
            {
                // A second user and game 7 are planted directly: that user seated and ready, the
                // registered adult in the second seat.
                var other = new GameServer.User { Id = 99 };
                other.Details["username"] = "Bob99";
                var invite = new GameServer.Game { Id = 7 };
                invite.Users.Add(new GameServer.Seat { User = other, Ready = 1 });
                invite.Users.Add(new GameServer.Seat { User = state.Users[0] });
                state.Games.Add(invite);
            }
            // The data carries the planted game's id.
            Notify(server, "Bob99 has invited you to a match.", unread: true, type: "mp", data: "7");

            game.Wait(16).Do("click notificationsBtn");
            game.Wait(1);
            ServerSecondPasses();
            game.Do("click " + Line(game, "NotificationEntry(Clone): Bob99 has invited you to a match."));
            string popup = game.Screen;
            // An invite's popup offers Play and Delete but no OK.
            Assert.Contains("button playNotificationBtn", popup);
            Assert.DoesNotContain("okNotificationBtn", popup);
            Assert.Contains("button deleteNotificationBtn", popup);

            ServerSecondPasses();
            // Deleting the invite ends the planted game on the server and empties the list.
            game.Do("click deleteNotificationBtn");
            game.Wait(1);
            lock (state) Assert.Equal("game_over", state.Games.Single().Status);
            Assert.Contains("NO NOTIFICATIONS", game.Screen);
        }

        [Fact]
        public void NotificationTopicsAreStoredSubscribedAndShownNextTime()
        {
            using var server = new TestServer();
            var game = Adult(server);
            // Registration subscribed to pack availability; the host prints each subscribe and
            // unsubscribe to Output.
            Assert.Contains("Subscribe: pack_availability", game.Output.ToString());

            game.Do("click notificationsBtn");
            game.Wait(1).Do("click manageBtn");
            game.Wait(1);
            Assert.Contains("button packAvailability: ON", game.Screen);
            // Switching a topic off unsubscribes and stores 0 for it on the server, while the
            // other topics stay on.
            game.Do("click packAvailability");
            game.Wait(1);
            Assert.Contains("button packAvailability: OFF", game.Screen);
            Assert.Contains("button newestOffers: ON", game.Screen);
            Assert.Contains("Unsubscribe: pack_availability", game.Output.ToString());
            lock (server.Server.State) Assert.Equal(0, User(server).Topics["pack_availability"]);
            game.Do("click backBtn");
            game.Wait(1);
            Assert.Contains("text title: NOTIFICATIONS", game.Screen);

            // Next start, with the saved session: the toggles show what the server stored.
            lock (server.Server.State) User(server).Topics.Remove("newest_offers");
            // This client shares the first one's prefs, so it starts with the saved session and
            // needs no registration.
            var again = server.Client(game.Prefs);
            again.Wait(3).Do("click notificationsBtn");
            again.Wait(1).Do("click manageBtn");
            again.Wait(1);
            // The OFF stored on the server carries over, and an untouched topic stays ON.
            Assert.Contains("button packAvailability: OFF", again.Screen);
            Assert.Contains("button ourFestivals: ON", again.Screen);
            // A topic missing from the stored list is saved under its own name.
            again.Do("click newestOffers");
            again.Wait(1);
            // The click stored 0 under newest_offers, so it had been on, while invitation_received
            // keeps its stored 1.
            lock (server.Server.State) Assert.Equal((1, 0), (User(server).Topics["invitation_received"], User(server).Topics["newest_offers"]));
        }

        [Fact]
        public void PushTokenIsSentOnceASessionIsSaved()
        {
            using var server = new TestServer();
            var game = Adult(server);
            // The first start had no session yet, so the server turned the token away.
            Assert.Null(User(server).AndroidToken);

            // A start from the same prefs has the session, so this time the token is stored.
            server.Client(game.Prefs).Wait(3);
            string token = User(server).AndroidToken;
            // The stored token is 32 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{32}$", token);
        }

        [Fact]
        public void SettingsShowsUserAndVersionCopiesNameAndReachesItsScreens()
        {
            using var server = new TestServer();
            var game = Adult(server);
            game.Do("click jaguarBtn");
            game.Wait(1).Do("click settingsBtn");
            game.Wait(1);
            string settings = game.Screen;
            // The menu shows the player's username and the build version.
            Assert.Contains("button usernameBtn: Ann1", settings);
            Assert.Contains("text buildNumber: VERSION 1.0", settings);
            // Only lines from the menu's title down are checked, so the screen behind it does not
            // count; no button is disabled for an adult.
            Assert.DoesNotContain("(disabled)", settings.Substring(settings.IndexOf("text title: SETTINGS")));
            // The username goes to the clipboard with a confirmation, and the privacy link goes
            // out through OpenURL.
            game.Do("click usernameBtn");
            game.Do("click privacyPolicyBtn");
            Assert.Contains("Clipboard: Ann1", game.Output.ToString());
            Assert.Contains("text copiedMessage: USERNAME COPIED", game.Screen);
            Assert.Contains("OpenURL: https://www.brand-one.example/privacy-policy/index.html", game.Output.ToString());

            // Each button from the Home screen, and back to Home by the way the screen offers.
            void Reaches(string button, string title, string back)
            {
                game.Do("click settingsBtn");
                // Picked by its text, since Home's own buttons share names such as
                // notificationsBtn.
                game.Wait(1).Do("click " + Line(game, button));
                game.Wait(1);
                Assert.Contains(title, game.Screen);
                // Each screen is left by the given command and must return to Home.
                game.Do(back);
                game.Wait(1);
                Assert.Contains("text title: HOME", game.Screen);
            }
            Reaches("button notificationsBtn: NOTIFICATIONS", "text title: NOTIFICATIONS", "back");
            Reaches("button bookATestDriveBtn: BOOK A TEST DRIVE", "text title: REQUEST A TEST DRIVE", "back");
            Reaches("button requestBrochureBtn: REQUEST A BROCHURE", "text title: REQUEST A BROCHURE", "back");

            game.Do("click settingsBtn");
            game.Wait(1).Do("click howToPlayBtn");
            game.Wait(1);
            Assert.Contains("text title: HOW TO PLAY", game.Screen);
            game.Do("click stage1ExitBtn");
            // The brand is picked again after leaving How to Play to get back to Home.
            game.Wait(1).Do("click jaguarBtn");
            game.Wait(1).Do("click settingsBtn");
            // Home's button and My Details are both named settingsBtn, so the line is found by its
            // text.
            game.Wait(1).Do("click " + Line(game, "button settingsBtn: MY DETAILS"));
            game.Wait(1);
            Assert.Contains("text title: MY DETAILS", game.Screen);
            game.Do("back");
            game.Wait(1);

            game.Do("click settingsBtn");
            // Home in the settings menu leads to brand selection, not to the Home screen.
            game.Wait(1).Do("click homeBtn");
            game.Wait(1);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
            game.Do("click settingsBtn");
            // Logging out returns to the welcome menu with its register button.
            game.Wait(1).Do("click logoutBtn");
            game.Wait(2);
            Assert.Contains("button registerBtn", game.Screen);

            // Claim pack shows only while the server offers packs.
            Assert.DoesNotContain("claimPackBtn", settings);
            // Set on the live options; the menu is only checked again after the login below, which
            // uses the email as username.
            server.Server.Options.ClaimPackAvailable = true;
            game.Do("click loginBtn");
            game.Wait(1).Do("type username ann@example.com");
            game.Do("type password Secret123!");
            game.Do("click loginBtn");
            game.Wait(2).Do("click settingsBtn");
            game.Wait(1).Do("click claimPackBtn");
            game.Wait(1);
            Assert.Contains("text title: CLAIM YOUR PACKS", game.Screen);
        }

        [Fact]
        public void UnderEighteenSeesTestDriveAndBrochureDisabled()
        {
            using var server = new TestServer();
            var game = server.Client();
            game.Do("click nextBtn");
            game.Do("click registerBtn");
            // No at the age gate registers an under-18 player without a form.
            game.Wait(1).Do("click noBtn");
            game.Wait(3).Do("click settingsBtn");
            game.Wait(1);
            Assert.Contains("button bookATestDriveBtn: BOOK A TEST DRIVE (disabled)", game.Screen);
            Assert.Contains("button requestBrochureBtn: REQUEST A BROCHURE (disabled)", game.Screen);
        }

        [Fact]
        public void BookATestDriveFromSettingsSendsTheRequestAndReturns()
        {
            using var server = new TestServer();
            var game = Adult(server);
            game.Do("click settingsBtn");
            game.Wait(1).Do("click bookATestDriveBtn");
            game.Wait(1);
            string form = game.Screen;
            // The model list opens on its first model, with every choice listed in brackets after
            // it.
            Assert.Contains("dropdown selectModelDropDownList: Ardent GT [Ardent GT|", form);
            // Only models with the testdrive flag.
            Assert.DoesNotContain("Falcrest", form);
            // The telephone given at registration is prefilled.
            Assert.Contains("input batdTelephone: 07700900123", form);

            game.Do("type batdAddress1 1 High Street");
            // With only the first address line filled, submitting marks the form INVALID and no
            // thank-you popup appears.
            game.Do("click batdSubmitBtn");
            game.Wait(1);
            Assert.Contains("text errorMarker: INVALID", game.Screen);
            Assert.DoesNotContain("subjectLabel", game.Screen);

            game.Do("type batdAddress2 Town Centre");
            game.Do("type batdTown Leeds");
            game.Do("type batdPostcode LS1 1AA");
            game.Do("select selectBrandDropDownList 1");
            // The second brand changes the model list, and the model at 2 of the new list is
            // chosen.
            game.Do("select selectModelDropDownList 2");
            Assert.Contains("dropdown selectModelDropDownList: Fellstride 130", game.Screen);
            game.Do("click batdSubmitBtn");
            game.Wait(1);
            // A valid form sends the request; the server stores the contact type, brand, model and
            // address on the user's details.
            Assert.Contains("text bodyLabel: Thanks for your details.", game.Screen);
            var details = User(server).Details;
            Assert.Equal("booktestdrive", details["contactType"]);
            Assert.Equal("solnonor", details["contactBrand"]);
            Assert.Equal("Fellstride 130", details["contactModel"]);
            Assert.Equal("Leeds", details["town"]);

            // OK closes the thanks and returns to brand selection, where Settings was opened.
            game.Do("click okBtn");
            game.Wait(1);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
        }

        [Fact]
        public void CardCtaOpensTheFormOnItsModelAndBackReturnsToMyCards()
        {
            using var server = new TestServer();
            var game = Adult(server);
            game.Do("click allCardsBtn");
            game.Wait(2).Do("swipe left");
            game.Wait(1).Do("tap " + Line(game, "text model: QUILL LIGHTWEIGHT ROADSTER"));
            // The card's test-drive button opens the form with that card's model already chosen.
            game.Wait(1).Do("click testDriveBtn");
            game.Wait(1);
            Assert.Contains("text title: REQUEST A TEST DRIVE", game.Screen);
            Assert.Contains("dropdown selectModelDropDownList: Quill Lightweight Roadster [", game.Screen);

            // Back from a form opened on a card returns to My Cards.
            game.Do("click backBtn");
            game.Wait(1);
            Assert.Contains("text title: MY CARDS", game.Screen);
        }

        [Fact]
        public void BrochureListsBrochureModelsAndAnEmailInUseShowsItsPopup()
        {
            using var server = new TestServer();
            // Another adult registers first, so the player under test is Users[1] and the other
            // email is already taken.
            Adult(server, "Bob", "bob@example.com");
            var game = Adult(server);
            game.Do("click settingsBtn");
            game.Wait(1).Do("click requestBrochureBtn");
            game.Wait(1);
            Assert.Contains("input firstname: Ann", game.Screen);
            // The title toggles exclude each other: turning one on turns the other off.
            game.Do("toggle mrsTgl");
            Assert.Contains("toggle mrTgl: off", game.Screen);
            Assert.DoesNotContain("Falcrest", game.Screen);

            game.Do("type email bob@example.com");
            // An email that belongs to the other user brings the in-use popup, and nothing of the
            // request is stored on this user.
            game.Do("click brochureSubmitBtn");
            game.Wait(1);
            Assert.Contains("This email address is already in use by another user", game.Screen);
            Assert.False(User(server, 1).Details.ContainsKey("contactType"));
        }

        [Fact]
        public void InformationAndCreditsOpenAndCloseOverHome()
        {
            using var server = new TestServer();
            var game = Adult(server);
            game.Do("click jaguarBtn");
            game.Wait(1).Do("click settingsBtn");
            game.Wait(1).Do("click infoBtn");
            game.Wait(1);
            Assert.Contains("text title: INFORMATION", game.Screen);
            // Clicked by number; the website line opens through OpenURL.
            game.Do("click " + Line(game, "SOLNONOR WEBSITE"));
            Assert.Contains("OpenURL: https://www.carmaker-two.example/index.html", game.Output.ToString());
            // The back key reaches the top-most menu only: Information closes, Home stays.
            game.Do("back");
            game.Wait(1);
            Assert.DoesNotContain("INFORMATION", game.Screen);
            Assert.Contains("button multiplayerBtn", game.Screen);

            game.Do("click settingsBtn");
            game.Wait(1).Do("click creditsBtn");
            game.Wait(1);
            Assert.Contains("text title: CREDITS", game.Screen);
            // Credits closes by its own BACK button, found by its text.
            game.Do("click " + Line(game, "button backBtn: BACK"));
            game.Wait(1);
            Assert.DoesNotContain("CREDITS", game.Screen);
            // With nothing open over Home, the back key goes on to brand selection.
            game.Do("back");
            game.Wait(1);
            Assert.Contains("CHOOSE YOUR PACK", game.Screen);
        }
    }
}
