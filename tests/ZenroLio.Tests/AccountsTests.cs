/*
 * Runs the account flows end to end: registration, login, password reset, auto-login, editing
 * details and logout. Each test drives a GameClient connected to a TestServer and checks both the
 * screen text and the server's State. Two helpers seed or reach state: AddUser puts a user
 * straight into the server through its "users.register" handler, while LoggedIn,
 * OpenRegistrationForm and FillForm reach and submit the client's forms with fixed command
 * sequences. Session reads the client's saved preferences as raw text so a test can look for the
 * session token. Every read of server.Server.State happens inside a lock on that same object.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenroLio.Tests
{
    public class AccountsTests
    {
        /// <summary>
        /// Screen text that marks arrival at the pack choice screen; tests use it as proof that
        /// registration or login succeeded.
        /// </summary>
        const string BrandSelect = "text title: CHOOSE YOUR PACK";

        /// <summary>A user already on the server, as another phone registered them.</summary>
        static void AddUser(TestServer server, string first, string email, string password)
        {
            // Seeds the user without any client: the password is confirmed with itself and over21
            // is "1". Tests then log in with the first name followed by 1, e.g. "Ann" is used as
            // "Ann1".
            server.Server.Handle("users.register", new NameValueCollection {
                ["email"] = email, ["firstname"] = first, ["lastname"] = "Lee", ["password"] = password, ["passwordconfirm"] = password, ["over21"] = "1" });
        }

        /// <summary>Clicks the line showing this text (some buttons share a name).</summary>
        static void Click(GameClient game, string text)
        {
            // Finds the first "[n]" index on a line that also contains the text; [^\n]* keeps the
            // match on one line. Regex.Escape makes text like "MY DETAILS" match literally. For a
            // line "[7] button x: MY DETAILS" the command becomes "click 7". With no match the
            // group is empty and the command is just "click ".
            game.Do("click " + Regex.Match(game.Screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);
            game.Wait(1);
        }

        /// <summary>
        /// Goes from the first screen through nextBtn and loginBtn to the login form, fills both
        /// fields and submits. It does not assert success, so callers passing a wrong password can
        /// check the error on the returned client.
        /// </summary>
        static GameClient LoggedIn(TestServer server, string name, string password)
        {
            var game = server.Client();
            game.Do("click nextBtn");
            game.Do("click loginBtn");
            game.Do("type username " + name);
            game.Do("type password " + password);
            game.Do("click loginBtn");
            return game.Wait(1);
        }

        /// <summary>
        /// Returns the raw JSON of PlayerPrefs.json in the client's Prefs folder; tests search it
        /// as plain text for the "session" entry.
        /// </summary>
        static string Session(GameClient game) => File.ReadAllText(Path.Combine(game.Prefs, "PlayerPrefs.json"));

        /// <summary>
        /// Answers Yes at the age question, which leads to the full adult form; the under-18 path
        /// answers No instead.
        /// </summary>
        static void OpenRegistrationForm(GameClient game)
        {
            game.Do("click nextBtn");
            game.Do("click registerBtn");
            game.Do("click yesBtn");
            game.Wait(1);
        }

        /// <summary>
        /// The last name is fixed to "Lee", and the confirmation is a separate argument so a test
        /// can send a mismatch. The method always ends by submitting the form.
        /// </summary>
        static void FillForm(GameClient game, string first, string email, string password, string confirm)
        {
            game.Do("type firstName " + first);
            game.Do("type lastName Lee");
            game.Do("type email " + email);
            game.Do("type password " + password);
            game.Do("type passwordConfirm " + confirm);
            game.Do("click registrationBtn");
            game.Wait(1);
        }

        [Fact]
        public void OnboardingShowsWelcomeTwoWhenAPackCanBeClaimed()
        {
            // With ClaimPackAvailable on, the first Next shows the extra "CLAIM YOUR PACKS"
            // screen; Back returns to WELCOME, and two Nexts then pass both screens to the menu.
            using var server = new TestServer(o => o.ClaimPackAvailable = true);
            var game = server.Client();

            game.Do("click nextBtn");
            Assert.Contains("CLAIM YOUR PACKS", game.Screen);
            game.Do("back");
            game.Wait(1);
            Assert.Contains("text title: WELCOME", game.Screen);
            game.Do("click nextBtn");
            game.Do("click nextBtn");
            Assert.Contains("button registerBtn: REGISTER", game.Screen);
        }

        [Fact]
        public void AdultRegistersWithMarketingChoice()
        {
            using var server = new TestServer();
            var game = server.Client();
            OpenRegistrationForm(game);

            // Option 1 of the title list is stored on the server as "Mrs", as the assertion below
            // checks.
            game.Do("select titleDropdown 1");
            game.Do("type firstName Ann");
            game.Do("type lastName Lee");
            game.Do("type email ann@example.com");
            game.Do("type telephone 07700900123");
            // Only the confirmation and, after showPasswordBtn, the shownPassword field are typed.
            // Registration still succeeds, so the text typed in the shown field counts as the
            // password.
            game.Do("type passwordConfirm Abcdef1!");
            game.Do("click showPasswordBtn");
            Assert.Contains("button showPasswordBtn: HIDE", game.Screen);
            // The strongest password scores 4: the strength bar must take it without throwing.
            Assert.DoesNotContain("PasswordStrength", GameClient.Log(() => game.Do("type shownPassword Abcdef1!")));
            game.Do("click registrationBtn");
            game.Wait(1);

            // An adult is asked this question after submitting; Yes is stored as marketing "1".
            Assert.Contains("CAN WE CONTACT YOU", game.Screen);
            game.Do("click yesBtn");
            game.Wait(1);
            Assert.Contains(BrandSelect, game.Screen);
            lock (server.Server.State)
            {
                var user = server.Server.State.ByEmail("ann@example.com");
                // The expected values line up with the fields read: title, firstname, telephone,
                // over21, marketing.
                Assert.Equal(new[] { "Mrs", "Ann", "07700900123", "1", "1" },
                    new[] { user.Get("title"), user.Get("firstname"), user.Get("telephone"), user.Get("over21"), user.Get("marketing") });
                // Assert.Single needs exactly one session on the server, and the client's saved
                // prefs must hold that same key as "session".
                Assert.Contains("\"session\":\"" + Assert.Single(server.Server.State.Sessions).Key + "\"", Session(game));
            }
        }

        [Fact]
        public void RegistrationFormShowsItsErrors()
        {
            using var server = new TestServer();
            AddUser(server, "Ann", "ann@example.com", "Secret12");
            var game = server.Client();
            OpenRegistrationForm(game);

            // An empty name, a bad email and a short password are marked and nothing is sent.
            FillForm(game, "", "bad", "abc", "abc");
            // One marker each for the empty name, the bad email and the short password.
            Assert.Equal(3, Regex.Matches(game.Screen, "errorMarker: INVALID").Count);
            // An unmatched password is refused by the server and marks the password.
            FillForm(game, "Bob", "bob@example.com", "Secret12", "Secret99");
            Assert.Contains("errorMessage: Inavlid password", game.Screen);
            FillForm(game, "Bob", "ann@example.com", "Secret12", "Secret12");
            Assert.Contains("errorMessage: Email is already registered", game.Screen);
            lock (server.Server.State)
            {
                // Only the user seeded by AddUser exists, so neither the mismatched nor the
                // duplicate-email attempt created an account.
                Assert.Single(server.Server.State.Users);
            }
        }

        [Fact]
        public void UnderEighteenRegistersInOneTap()
        {
            using var server = new TestServer();
            var game = server.Client();

            game.Do("click nextBtn");
            game.Do("click registerBtn");
            // Without the server, a notice replaces the wait and the question stays.
            server.Server.Stop();
            // No at the age question registers an under-18 player straight away; it is tapped here
            // with the server stopped.
            game.Do("click noBtn");
            game.Wait(1);
            Assert.Contains("Unable to connect to the server", game.Screen);
            Assert.DoesNotContain("PLEASE WAIT", game.Screen);
            // Dismissing the notice leaves the age question up, so No can be tapped again once the
            // server is back.
            game.Do("click okBtn");
            server.Server.Start();
            game.Do("click noBtn");
            game.Wait(1);

            Assert.Contains(BrandSelect, game.Screen);
            lock (server.Server.State)
            {
                var user = Assert.Single(server.Server.State.Users);
                // The one-tap path stores over21 "0" and the fixed date of birth "01-01-2017".
                Assert.Equal(("0", "01-01-2017"), (user.Get("over21"), user.Get("dob")));
            }
        }

        [Fact]
        public void LogsInByEmailOrUsername()
        {
            using var server = new TestServer();
            AddUser(server, "Ann", "ann@example.com", "Secret12");

            var game = LoggedIn(server, "ann@example.com", "wrong1");
            Assert.Contains("errorMessage: Incorrect username or password", game.Screen);
            // After the refusal the password field is shown empty, so the right password is typed
            // fresh before retrying.
            Assert.Contains("input password: \n", game.Screen);
            game.Do("type password Secret12");
            // The log shows the reply with the session token masked.
            string log = GameClient.Log(() => { game.Do("click loginBtn"); game.Wait(1); });
            Assert.Contains(BrandSelect, game.Screen);
            Assert.Contains("users.login : {\"success\":true", log);
            lock (server.Server.State)
            {
                // Each session key the server holds must be absent from the captured log text.
                Assert.All(server.Server.State.Sessions.Keys, session => Assert.DoesNotContain(session, log));
            }

            // A second, fresh client logs in with the username form ("Ann1") instead of the email.
            Assert.Contains(BrandSelect, LoggedIn(server, "Ann1", "Secret12").Screen);
        }

        [Fact]
        public void ResetPasswordShowsItsPopups()
        {
            var server = new TestServer();
            AddUser(server, "Ann", "ann@example.com", "Secret12");
            var game = server.Client();
            game.Do("click nextBtn");
            game.Do("click loginBtn");
            game.Do("click resetPasswordBtn");

            // A known and an unknown name get the same notice, then Login.
            foreach (string name in new[] { "Ann1", "nobody" })
            {
                game.Do("type username " + name);
                game.Do("click sendBtn");
                game.Wait(1);
                Assert.Contains("Password reset request sent", game.Screen);
                game.Do("click okBtn");
                game.Wait(1);
                Assert.Contains("button resetPasswordBtn", game.Screen);
                // Reopens the reset form so the next name in the loop, or the offline attempt
                // below, starts from it.
                game.Do("click resetPasswordBtn");
            }

            // Without the server, the notice asks for a connection and the screen stays.
            server.Server.Stop();
            game.Do("type username Ann1");
            game.Do("click sendBtn");
            game.Wait(1);
            Assert.Contains("An internet connection is required", game.Screen);
            game.Do("click okBtn");
            // With no server the reset form stays, still offering SEND.
            Assert.Contains("button sendBtn: SEND", game.Screen);
        }

        [Fact]
        public void AutoLoginResumesTheSavedSession()
        {
            using var server = new TestServer();
            AddUser(server, "Ann", "ann@example.com", "Secret12");
            var first = LoggedIn(server, "Ann1", "Secret12");

            // A new client given the first client's Prefs folder starts with the saved session,
            // like an app restart.
            var again = new GameClient(server.Url, first.Prefs).Wait(2);
            Assert.Contains("button skipBtn: SKIP", again.Screen);
            again.Do("click skipBtn");
            again.Do("click settingsBtn");
            // Settings naming "Ann1" shows the resumed session belongs to that user.
            Assert.Contains("button usernameBtn: Ann1", again.Screen);

            // A session the server no longer knows sends the player to WelcomeOne, with no Skip.
            lock (server.Server.State)
            {
                // Clearing the server's sessions makes the token saved in the prefs unknown to it.
                server.Server.State.Sessions.Clear();
            }
            var rejected = new GameClient(server.Url, first.Prefs).Wait(2);
            Assert.DoesNotContain("skipBtn", rejected.Screen);
            // The longer Wait gives the client time to reach WelcomeOne's NEXT button.
            Assert.Contains("button nextBtn: NEXT", rejected.Wait(11).Screen);
        }

        [Fact]
        public void EditMyDetailsSavesToServerAndPlayer()
        {
            using var server = new TestServer();
            AddUser(server, "Ann", "ann@example.com", "Secret12");
            AddUser(server, "Bob", "bob@example.com", "Secret12");
            var game = LoggedIn(server, "Ann1", "Secret12");
            game.Do("click settingsBtn");
            // Goes through the helper so the click picks the line reading MY DETAILS.
            Click(game, "MY DETAILS");

            game.Do("type firstname Anna");
            game.Do("type telephone 07700900999");
            game.Do("click submitBtn");
            game.Wait(1);
            // Reopening the form shows the client kept the submitted values; the lock block then
            // checks that the server stored them too.
            Click(game, "MY DETAILS");
            Assert.Contains("input firstname: Anna", game.Screen);
            Assert.Contains("input telephone: 07700900999", game.Screen);
            lock (server.Server.State)
            {
                var user = server.Server.State.ByUsername("Ann1");
                Assert.Equal(("Anna", "07700900999"), (user.Get("firstname"), user.Get("telephone")));
            }

            // The second seeded user's email is already taken, so the server refuses the change
            // with the message checked below.
            game.Do("type email bob@example.com");
            game.Do("click submitBtn");
            game.Wait(1);
            Assert.Contains("This email address is already in use by another user", game.Screen);
        }

        [Fact]
        public void LogOutForgetsTheSession()
        {
            using var server = new TestServer();
            AddUser(server, "Ann", "ann@example.com", "Secret12");
            var game = LoggedIn(server, "Ann1", "Secret12");
            game.Do("click settingsBtn");
            game.Do("click logoutBtn");
            game.Wait(1);

            Assert.Contains("button registerBtn: REGISTER", game.Screen);
            // After logout the saved prefs have no "session" text at all.
            Assert.DoesNotContain("session", Session(game));
            // A client started from those prefs ends at the welcome NEXT button instead of
            // resuming a session.
            Assert.Contains("button nextBtn: NEXT", new GameClient(server.Url, game.Prefs).Wait(13).Screen);
        }
    }
}
