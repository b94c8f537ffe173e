using Xunit;

namespace MechFish.Tests
{
    public class StartTests
    {
        // Job 1: the logo plays, then the title screen shows with its music.
        [Fact]
        public void LogoThenTitleScreen()
        {
            GameRun run = new GameRun();
            bool logoShown = false;
            // The predicate stores its own result, so logoShown is true only if the wait ended by
            // seeing the logo.
            run.Until("logo", () => logoShown = run.game.activeScene == run.game.logoScreen && run.game.logoScreen.Visible)
               .Title()
               .Run();
            Assert.True(logoShown);
            Assert.Equal("Incursion", run.game.playerInfo.levelSong.Name);
        }
    }
}
