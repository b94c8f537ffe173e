using System;
using Xunit;

namespace MechFish.Tests
{
    public class HighScoreTests
    {
        // The rules run on the title screen of a running game, on its own GameInfo.
        static void Check(Action<Game1> rules, params int[] scores)
        {
            // Only the first scores.Length entries are filled, named P0, P1 and so on. The rest
            // keep the values of the fresh GameInfo, which the second test expects to be 0.
            GameRun.OnTitle(game =>
            {
                for (int i = 0; i < scores.Length; i++)
                {
                    game.gameInfo.highScore[i] = scores[i];
                    game.gameInfo.highScoreName[i] = "P" + i;
                }
                game.playerInfo.name = "(guest)";
                rules(game);
            });
        }

        // A new score goes in above the first lower one; the rest copy down and the tenth drops off.
        [Fact]
        public void NewScoreInsertsAndCopiesDown()
        {
            Check(game =>
            {
                game.playerInfo.score = 650;
                game.updateHighScore();
                Assert.True(game.playerInfo.newhighscore);
                // 650 falls below 700 at index 3, so it goes in at index 4. 600 and later move
                // down one, and 100 drops off.
                Assert.Equal(4, game.playerInfo.newhighscorenum);
                Assert.Equal(new[] { 1000, 900, 800, 700, 650, 600, 500, 400, 300, 200 }, game.gameInfo.highScore);
                Assert.Equal("(guest)", game.gameInfo.highScoreName[4]);
                Assert.Equal("P4", game.gameInfo.highScoreName[5]);

                game.playerInfo.score = 50;
                game.updateHighScore();
                Assert.False(game.playerInfo.newhighscore);
                Assert.Equal(200, game.gameInfo.highScore[9]);
            }, 1000, 900, 800, 700, 600, 500, 400, 300, 200, 100);
        }

        // Ticket #343: the same score under the same name is not entered a second time.
        [Fact]
        public void SameScoreAndNameIsNotEnteredTwice()
        {
            Check(game =>
            {
                game.playerInfo.score = 900;
                game.updateHighScore();
                Assert.Equal(new[] { 1000, 900, 800, 0, 0, 0, 0, 0, 0, 0 }, game.gameInfo.highScore);

                // The same score under the same "(guest)" name a second time leaves the list as it
                // was and sets no new high score.
                game.updateHighScore();
                Assert.False(game.playerInfo.newhighscore);
                Assert.Equal(new[] { 1000, 900, 800, 0, 0, 0, 0, 0, 0, 0 }, game.gameInfo.highScore);
            }, 1000, 800);
        }
    }
}
