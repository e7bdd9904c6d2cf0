using Xunit;

namespace Milelix.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void MainMenuShowsBuildings()
        {
            Game.Start();
            var screen = Game.Do("run 2", "show");
            Assert.Contains("StartGame", screen);
            Assert.Contains("Farm", screen);
        }
    }
}
