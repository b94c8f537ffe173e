using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MechFish.Tests
{
    public class MenuTests
    {
        // Job 3: A opens the popup menu, the stick moves the selection, B closes it; Enter opens it too,
        // and the player keeps the connected controller.
        [Fact]
        public void MenuOpensMovesAndCloses()
        {
            // Each test gets a fresh GameRun, with its own save folder.
            GameRun run = new GameRun();
            Game1 game = run.game;
            // The menu opens on StartNewGame, at index 0.
            run.Menu()
               .Do(() => Assert.Equal("StartNewGame", game.popupMenu.retval))
               .Press(Keys.K)
               .Until("HighScores selected", () => game.popupMenu.selected == 1 && game.popupMenu.retval == "HighScores")
               .Press(Keys.B)
               .Until("back on the title", () => game.activeScene == game.titleScreen && !game.popupMenu.Visible)
               .HoldKeyboard(Keys.Enter, 6)
               .Until("menu from Enter", () => game.activeScene == game.popupMenu)
               .Wait(30)
               .Do(() => Assert.Same(game.popupMenu, game.activeScene))
               .Run();
        }

        // The selection stops at the first and the last item.
        [Fact]
        public void MenuSelectionStopsAtTheEnds()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.Menu()
               .Hold(Keys.I, 20)
               .Do(() => Assert.Equal(0, game.popupMenu.selected))
               .Hold(Keys.K, 120)
               .Do(() => Assert.Equal(3, game.popupMenu.selected))
               .Do(() => Assert.Equal("ExitGame", game.popupMenu.retval))
               .Run();
        }

        // Job 4: High Scores shows the top ten, B goes back to the menu.
        [Fact]
        public void HighScoresAndBack()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.Menu()
               .Press(Keys.K).Wait(20).Press(Keys.A)
               .Until("high scores", () => game.activeScene == game.highScoreList && game.highScoreList.Visible && game.highScoreList.bforback)
               .Press(Keys.B)
               .Until("menu again", () => game.activeScene == game.popupMenu && game.popupMenu.Visible && !game.Components.Contains(game.highScoreList))
               .Run();
        }

        // Job 5: Control Help expands, B fades it back to the menu.
        [Fact]
        public void ControlHelpAndBack()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.Menu()
               .Press(Keys.K).Wait(20).Press(Keys.K).Wait(20).Press(Keys.A)
               .Until("control help", () => game.activeScene == game.controlHelp && game.controlHelp.Visible)
               .Press(Keys.B)
               .Until("menu again", () => game.activeScene == game.popupMenu && !game.controlHelp.Visible)
               .Run();
        }

        // Job 6: Exit Game shows the credits; A saves and exits.
        [Fact]
        public void ExitShowsCreditsThenSavesAndExits()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.Menu()
               .Hold(Keys.K, 120).Press(Keys.A)
               .Until("credits", () => game.activeScene == game.credits && game.credits.Visible)
               .ExitsOn(Keys.A)
               .Run();
            Assert.True(File.Exists(run.SaveFile));
        }

        // Job 16: unplugging the controller pauses the menu under a notice; A on the controller resumes it.
        [Fact]
        public void ControllerDisconnectedPausesAndResumes()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.Menu()
               .Press(Keys.F12)
               .Until("disconnected notice", () => game.activeScene == game.controllerDisconnected && !game.popupMenu.Enabled)
               .Wait(30)
               .Press(Keys.F12).Wait(10).Press(Keys.A)
               .Until("menu again", () => game.activeScene == game.popupMenu && game.popupMenu.Enabled && !game.controllerDisconnected.Visible)
               .Run();
        }
    }
}
