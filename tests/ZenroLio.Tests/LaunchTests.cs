/*
 * Launch checks: a new player sees the intro with no Skip and moves on to the registration menu. A
 * client started against a stopped server shows the no-connection popup, and OK retries against a
 * server started afterwards.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenroLio.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void NewPlayerLandsOnWelcomeAndMovesOn()
        {
            using var server = new TestServer();
            var game = new GameClient(server.Url).Wait(1);

            // The intro plays; with no saved session there is no Skip.
            Assert.Contains("text title: ZENROLIO", game.Screen);
            Assert.DoesNotContain("skipBtn", game.Screen);
            game.Wait(12);
            Assert.Contains("button nextBtn: NEXT", game.Screen);
            game.Do("click nextBtn");
            Assert.Contains("button registerBtn", game.Screen);
        }

        [Fact]
        public void ServerDownShowsThePopupAndOkRetries()
        {
            var down = new TestServer(o => o.ClaimPackAvailable = true);
            // Stopping the inner server leaves the client nothing to answer its first calls.
            down.Server.Stop();
            var game = new GameClient(down.Url).Wait(1);
            Assert.Contains("NO INTERNET CONNECTION", game.Screen);

            // Built from the stopped server's options, so the claim-pack flag set above still
            // holds.
            var up = new GameServer.Server(down.Server.Options);
            up.Start();
            try
            {
                game.Do("click okBtn");
                game.Wait(12);
                Assert.DoesNotContain("NO INTERNET CONNECTION", game.Screen);
                // The retried health check read the server's claim-pack flag.
                game.Do("click nextBtn");
                Assert.Contains("CLAIM YOUR PACKS", game.Screen);
            }
            finally
            {
                up.Stop();
            }
        }
    }
}
