/*
 * Drives the game with scripted key input to check the save-slot list, the mission list, the
 * trial-mode purchase entry, progress kept across a restart, and the XML round trip of GameInfo.
 * Each test builds a GameRun and chains steps: holding or pressing keys, waiting on a condition,
 * running checks. Run ends the chain. Asserts placed after Run read the state the run left behind.
 * TrialEndsAtPurchase changes the static Guide.IsTrialMode and sets it back to true in a finally
 * block.
 */
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MechFish.Tests
{
    public class SaveAndListTests
    {
        // Job 7: the game list stops at slots 0 and 9; A claims an empty slot and opens the level list.
        [Fact]
        public void GameListMovesAndClaimsASlot()
        {
            GameRun run = new GameRun();
            // The Game1 instance is taken once so that the lambdas below read its live fields
            // while the chain runs.
            Game1 game = run.game;
            // The K hold of 400 is far longer than nine moves need, so ending on 9 shows the
            // cursor stops at the bottom rather than wrapping.
            run.NewGame()
               .Hold(Keys.I, 20)
               .Do(() => Assert.Equal(0, game.gameList.gamenum))
               .Hold(Keys.K, 400)
               .Do(() => Assert.Equal(9, game.gameList.gamenum))
               .Press(Keys.A)
               .Until("level list", () => game.activeScene == game.levelList)
               .Do(() => Assert.Equal("(guest)", game.gameInfo.gamename[9]))
               .Do(() => Assert.Equal(9, game.playerInfo.gamenum))
               .Run();
            // Claiming the slot alone is expected to leave a save file on disk.
            Assert.True(File.Exists(run.SaveFile));
        }

        // Job 7: a slot owned by another name shows the gamertag warning; B cancels it, Y takes the slot over.
        [Fact]
        public void SlotOfAnotherNameWarns()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            // The save is written before NewGame, so the game list loads a slot 0 already owned by
            // another name.
            GameInfo saved = new GameInfo();
            saved.gamename[0] = "Somebody";
            // Mission 10 is unlocked here so the final check can show that taking the slot over
            // keeps the old owner's progress.
            saved.unlocked[10] = true;
            run.Save(saved);
            // The first A meets the warning and B must leave the game list active. The second A
            // shows the warning again, Y renames the slot to "(guest)", and the third A opens the
            // level list.
            run.NewGame()
               .Press(Keys.A)
               .Until("warning", () => game.gameList.displaywarning)
               .Press(Keys.B)
               .Until("warning gone", () => !game.gameList.displaywarning)
               .Do(() => Assert.Equal(game.gameList, game.activeScene))
               .Press(Keys.A)
               .Until("warning", () => game.gameList.displaywarning)
               .Press(Keys.Y)
               .Until("slot taken", () => game.gameInfo.gamename[0] == "(guest)" && !game.gameList.displaywarning)
               .Press(Keys.A)
               .Until("level list", () => game.activeScene == game.levelList)
               .Do(() => Assert.True(game.gameInfo.unlocked[10]))
               .Run();
        }

        // Job 8: the list stops at its ends, a locked mission is not played, B goes back to the title.
        [Fact]
        public void LevelListMovesLockedAndBack()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            run.LevelList()
               .Hold(Keys.I, 20)
               .Do(() => Assert.Equal(0, game.levelList.levelNum))
               .Hold(Keys.K, 400)
               .Until("last mission", () => game.levelList.levelNum == game.levelList.lastlevel - 1 && game.levelList.selectSlideInc == 0)
               .Hold(Keys.I, 10)
               .Until("mission 3", () => game.levelList.levelNum == 3 && game.levelList.selectSlideInc == 0)
               .Press(Keys.A)
               .Wait(30)
               .Do(() => Assert.Equal(game.levelList, game.activeScene))
               .Press(Keys.B)
               .Until("title", () => game.activeScene == game.titleScreen)
               .Run();
        }

        // Job 8: Start opens the in-game menu; A plays an unlocked mission, but not a completed one.
        [Fact]
        public void LevelListStartMenuAndPlay()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            // The menu is waited on for 60 steps before B. Then mission 0 is marked completed, so
            // A must not start it. Clearing the flag lets A open the tutorial.
            run.LevelList()
               .Press(Keys.S)
               .Until("in-game menu", () => game.activeScene == game.popupMenu && !game.popupMenu.hideResume)
               .Wait(60)
               .Press(Keys.B)
               .Until("level list", () => game.activeScene == game.levelList && game.levelList.Enabled)
               .Do(() => game.levelList.levelName[0].completed = true)
               .Press(Keys.A)
               .Wait(30)
               .Do(() => Assert.Equal(game.levelList, game.activeScene))
               .Do(() => game.levelList.levelName[0].completed = false)
               .Press(Keys.A)
               .Until("tutorial", () => game.activeScene == game.level && game.level.Visible)
               .Run();
        }

        // Job 9: in trial mode the list ends at "Purchase full game", whose marketplace fails;
        // switched to the full game by the test, the 5th mission is Earning Stripes 1-4.
        [Fact]
        public void TrialEndsAtPurchase()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            try
            {
                // In trial mode lastlevel is 5, so index 4 is the purchase entry. Turning trial
                // off after the marketplace error should grow lastlevel to the full levelName
                // count within 5 steps, and index 4 then holds a real mission.
                run.LevelList()
                   .Do(() => Assert.Equal(5, game.levelList.lastlevel))
                   .Hold(Keys.K, 400)
                   .Until("purchase entry", () => game.levelList.levelNum == 4 && game.levelList.selectSlideInc == 0)
                   .Do(() => Assert.Equal("Purchase full game", game.levelList.levelName[4].name))
                   .Press(Keys.A)
                   .Until("marketplace error", () => game.levelList.purchaseerror)
                   .Do(() => Guide.IsTrialMode = false)
                   .Wait(5)
                   .Do(() => Assert.Equal(game.levelList.levelName.Count, game.levelList.lastlevel))
                   .Do(() => Assert.Equal("Earning Stripes 1-4", game.levelList.levelName[4].set))
                   .Run();
            }
            finally
            {
                // Restored even when an assert fails, so trial mode stays on for the tests that
                // follow.
                Guide.IsTrialMode = true;
            }
        }

        // Job 2: with no save file the game starts blank; a claimed slot, a completed mission, its best
        // scores and the top ten survive quitting through the credits and starting again.
        [Fact]
        public void ProgressSurvivesARestart()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            // The save directory starts empty, so slot 0 has no name and mission 10 is locked.
            // Setting globalX to 700 short of endlevelX lets the tutorial finish without being
            // played. The path then goes through high scores to the title, and from the title to
            // the credits, where A quits the game.
            run.Menu()
               .Do(() => Assert.Null(game.gameInfo.gamename[0]))
               .Do(() => Assert.False(game.gameInfo.unlocked[10]))
               .Press(Keys.A).Until("game list", () => game.activeScene == game.gameList)
               .Press(Keys.A).Until("level list", () => game.activeScene == game.levelList)
               .Press(Keys.A).Until("tutorial", () => game.activeScene == game.level)
               .Wait(60)
               .Do(() => GameRun.SetField(game.level, "globalX", GameRun.Field<int>(game.level, "endlevelX") - 700))
               .Until("mission complete", () => game.activeScene == game.endLevel)
               .Press(Keys.A)
               .Until("level list", () => game.activeScene == game.levelList)
               .OpenMenu(Keys.S)
               .Hold(Keys.K, 120)
               .Press(Keys.A)
               .Until("high scores", () => game.activeScene == game.highScoreList)
               .Press(Keys.A)
               .Until("title", () => game.activeScene == game.titleScreen && game.titleScreen.fullyloaded)
               .Do(() => Assert.DoesNotContain(game.levelList, game.Components))
               .OpenMenu(Keys.A)
               .Hold(Keys.K, 120)
               .Press(Keys.A)
               .Until("credits", () => game.activeScene == game.credits)
               .ExitsOn(Keys.A)
               .Run();
            // Finishing the tutorial is expected to put a nonzero score at the top of the table.
            int score = game.gameInfo.highScore[0];
            Assert.True(score > 0);

            // Reusing the first run's save directory means this game starts from the file the
            // first run wrote.
            GameRun again = new GameRun(run.saveDir);
            again.Title().Run();
            GameInfo loaded = again.game.gameInfo;
            Assert.Equal("(guest)", loaded.gamename[0]);
            Assert.True(loaded.unlocked[10]);
            Assert.True(loaded.gameBestLevelTime[0] > 0);
            // The mission has been played only once, so this slot's best time and the all-time
            // best must be the same value.
            Assert.Equal(loaded.gameBestLevelTime[0], loaded.allBestLevelTime[0]);
            Assert.Equal(score, loaded.highScore[0]);
            Assert.Equal("(guest)", loaded.highScoreName[0]);
        }

        // The save file's XML keeps every part of GameInfo.
        [Fact]
        public void GameInfoXmlRoundTrip()
        {
            // One entry in each array is set, each at a different index, so a field dropped or
            // shifted by the serializer shows up as a mismatch.
            GameInfo info = new GameInfo();
            info.unlocked[13] = true;
            info.gameBestLevelScore[21] = 350;
            info.allBestLevelScoreName[5] = "Somebody";
            info.highScore[2] = 4200;
            info.gamename[3] = "(guest)";
            XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, info);
            GameInfo back = (GameInfo)serializer.Deserialize(new StringReader(writer.ToString()));
            // xUnit compares arrays element by element, so every entry, defaults included, must
            // survive the round trip.
            Assert.Equal(info.unlocked, back.unlocked);
            Assert.Equal(info.gameBestLevelScore, back.gameBestLevelScore);
            Assert.Equal(info.allBestLevelScoreName, back.allBestLevelScoreName);
            Assert.Equal(info.highScore, back.highScore);
            Assert.Equal(info.gamename, back.gamename);
        }
    }
}
