using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MechFish.Tests
{
    /// <summary>
    /// The captured locals are set by one step and read by a later one, so they live outside the
    /// chain and steps must keep their order.
    /// </summary>
    public class MissionTests
    {
        /// <summary>
        /// Private fields of Level are looked up by name as a string, so renaming one there only
        /// shows up when these tests run.
        /// </summary>
        public static GameElement Fish(Game1 game)
        {
            return GameRun.Field<GameElement>(game.level, "playerEl");
        }

        /// <summary>
        /// Adding globalX to the fish's screen position gives a level coordinate, which is how the
        /// Put calls below aim at a spot ahead of the fish.
        /// </summary>
        public static int GlobalX(Game1 game)
        {
            return GameRun.Field<int>(game.level, "globalX");
        }

        // Puts a level element of the named kind where the test needs it, in level coordinates.
        public static GameElement Put(Game1 game, string name, Vector2 at)
        {
            // First throws InvalidOperationException when no object of the level has that name.
            GameElement e = new GameElement(game.level.obj.First(o => o.name == name), at);
            game.level.el.Add(e);
            return e;
        }

        // Skips to the end of the mission, as if the fish had flown it.
        static void SkipToEnd(Game1 game)
        {
            // Stopping 700 short of endlevelX leaves the fish to cross the end by flying; with
            // endlevelX 30000, globalX becomes 29300.
            GameRun.SetField(game.level, "globalX", GameRun.Field<int>(game.level, "endlevelX") - 700);
        }

        // Job 10: the fish speeds up, jumps, dives, fires a missile and drops a mine; the time bonus counts down.
        [Fact]
        public void MissionPlays()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            float x = 0, timer = 0;
            // The Until steps gate the keys: T is held only once the fish is in the water (Y at
            // least 330, not jumping), and G only after the jump has landed with neither jumping
            // nor floating set.
            run.Mission(0)
               .Do(() => { x = Fish(game).pos.X; timer = game.playerInfo.timer; })
               .Hold(Keys.L, 30)
               .Do(() => Assert.True(Fish(game).pos.X > x))
               .Until("in the water", () => !GameRun.Field<bool>(game.level, "jumping") && Fish(game).pos.Y >= 330)
               .Hold(Keys.T, 10)
               .Until("out of the water", () => Fish(game).pos.Y < 300)
               .Until("back in", () => !GameRun.Field<bool>(game.level, "jumping") && !GameRun.Field<bool>(game.level, "floating"))
               .Hold(Keys.G, 10)
               .Until("diving", () => Fish(game).pos.Y > 400)
               .Hold(Keys.E, 5)
               .Do(() => Assert.Contains(GameRun.Field<GameElement[]>(game.level, "missiles"), m => m.Active))
               .Hold(Keys.Q, 5)
               .Do(() => Assert.Contains(GameRun.Field<GameElement[]>(game.level, "bombs"), b => b.Active))
               .Do(() => Assert.True(game.playerInfo.timer < timer))
               .Run();
        }

        // Job 11: Start opens the in-game menu and pauses the mission; Resume plays on where it was.
        [Fact]
        public void PauseMenuResumes()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            int x = 0;
            // globalX is read after the menu opens and must not move over 60 frames; after Resume
            // it may drift by under 20, the frames played before the check.
            run.Mission(0)
               .OpenMenu(Keys.S)
               .Do(() => Assert.False(game.level.Enabled))
               .Do(() => x = GlobalX(game))
               .Wait(60)
               .Do(() => Assert.Equal(x, GlobalX(game)))
               .Do(() => Assert.Equal("ResumeGame", game.popupMenu.retval))
               .Press(Keys.A)
               .Until("playing again", () => game.activeScene == game.level && game.level.Enabled)
               .Do(() => Assert.True(GlobalX(game) - x < 20))
               .Run();
        }

        // Job 12: Abort Game puts the score into the top ten and shows the high-score list; A goes to the title.
        [Fact]
        public void AbortGameShowsHighScores()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            // The score is set before the menu opens so Abort Game enters 777, which must land at
            // highScore[0]; holding K for 120 frames moves the cursor to the end of the menu.
            run.Mission(0)
               .Do(() => game.playerInfo.score = 777)
               .OpenMenu(Keys.S)
               .Hold(Keys.K, 120)
               .Press(Keys.A)
               .Until("high scores", () => game.activeScene == game.highScoreList && !game.highScoreList.bforback)
               .Do(() => Assert.Equal(777, game.gameInfo.highScore[0]))
               .Press(Keys.A)
               .Until("title", () => game.activeScene == game.titleScreen)
               .Run();
        }

        // Job 12: Start New Game from the in-game menu goes to the game list.
        [Fact]
        public void StartNewGameFromMissionGoesToGameList()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            // A single K press, then 20 frames to settle, moves one entry below Resume.
            run.Mission(0)
               .OpenMenu(Keys.S)
               .Press(Keys.K).Wait(20)
               .Press(Keys.A)
               .Until("game list", () => game.activeScene == game.gameList && game.playerInfo.newGameSelected)
               .Run();
        }

        // Job 13: reaching the end unlocks the next mission and shows the end screen; A tallies the time
        // bonus into the score, then the level list slides to the next mission; the progress is saved.
        [Fact]
        public void MissionCompleteUnlocksAndTallies()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            int total = 0;
            // The total is taken before A, because A moves the timer into the score and leaves it
            // at 0; score 1200 with timer 340.6 gives 1540, since the cast drops the fraction.
            run.Mission(0)
               .Do(() => SkipToEnd(game))
               .Until("end screen", () => game.activeScene == game.endLevel && game.endLevel.Visible)
               .Do(() => Assert.True(game.gameInfo.unlocked[10]))
               .Do(() => Assert.True(GameRun.Field<bool>(game.endLevel, "newGameBestLevelTime")))
               .Do(() => Assert.True(game.levelList.levelName[0].completed))
               .Do(() => total = game.playerInfo.score + (int)game.playerInfo.timer)
               .Press(Keys.A)
               .Until("level list", () => game.activeScene == game.levelList)
               .Do(() => Assert.Equal(total, game.playerInfo.score))
               .Do(() => Assert.Equal(0, (int)game.playerInfo.timer))
               .Until("next mission", () => game.levelList.levelNum == 1)
               .Run();
            // Saved reads the progress back after the run, so the unlock must have been written
            // out.
            Assert.True(run.Saved().unlocked[10]);
        }

        // Job 14: when the lives run out the mission-failed panel shows; B goes to the high-score list
        // with the new score marked, and A from there to the title.
        [Fact]
        public void LivesRunOutThenHighScores()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            // With no lives left the first hit ends the mission; the mine sits 40 ahead of the
            // fish in level coordinates.
            run.Mission(1)
               .Do(() => { game.playerInfo.lives = 0; game.playerInfo.score = 640; })
               .Do(() => Put(game, "ani_mine", Fish(game).pos + new Vector2(GlobalX(game) + 40, 0)))
               .Until("mission failed", () => game.activeScene == game.missionFailed && game.missionFailed.Visible)
               .Wait(30)
               .Press(Keys.B)
               .Until("high scores", () => game.activeScene == game.highScoreList)
               .Do(() => Assert.True(game.playerInfo.newhighscore))
               .Do(() => Assert.Equal(game.playerInfo.score, game.gameInfo.highScore[game.playerInfo.newhighscorenum]))
               .Press(Keys.A)
               .Until("title", () => game.activeScene == game.titleScreen)
               .Run();
        }

        // Job 14: A on the mission-failed panel goes back to the level list.
        [Fact]
        public void MissionFailedBackToLevelList()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.Mission(1)
               .Do(() => game.playerInfo.lives = 0)
               .Do(() => Put(game, "ani_mine", Fish(game).pos + new Vector2(GlobalX(game) + 40, 0)))
               .Until("mission failed", () => game.activeScene == game.missionFailed && game.missionFailed.Visible)
               .Wait(30)
               .Press(Keys.A)
               .Until("level list", () => game.activeScene == game.levelList && game.levelList.Visible)
               .Run();
        }

        // Job 15: with every mission of the game completed the all-done screen shows; A goes to the high scores.
        [Fact]
        public void AllDoneThenHighScores()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            GameRun.FullGame(() =>
            {
                // Skip(1) leaves levelName[0] to be completed by this run, so reaching its end is
                // the last completion.
                run.Mission(0)
                   .Do(() => { foreach (SelectableLevel l in game.levelList.levelName.Skip(1)) l.completed = true; })
                   .Do(() => SkipToEnd(game))
                   .Until("end screen", () => game.activeScene == game.endLevel)
                   .Press(Keys.A)
                   .Until("all done", () => game.activeScene == game.alldone && game.alldone.Visible)
                   .Press(Keys.A)
                   .Until("high scores", () => game.activeScene == game.highScoreList)
                   .Run();
            });
        }
    }
}
