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
            var game = server.Client();

            Assert.Contains("button nextBtn: NEXT", game.Screen);
            game.Do("click nextBtn");
            Assert.Contains("button registerBtn", game.Screen);
        }
    }
}
