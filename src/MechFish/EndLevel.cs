/*
 * Shows the end-of-level results screen. Initialize compares the player's level score and
 * remaining timer against record tables in gameInfo and writes in any new records. Draw then lists
 * those tables and marks the new entries. The per-game tables keep one best score and one best
 * time for each level and game slot. The console-wide tables keep a ranked top three per level,
 * with names. Once readyToGo is true, Update stops the level song, drains the timer into the game
 * score a little each frame, and hides the scene when the timer runs out. Draw relies on the flags
 * and ranks that Initialize sets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;

namespace MechFish
{
    public class EndLevel : Scene
    {
        /// <summary>
        /// Full-screen backdrop, loaded once in the constructor and stretched to 1280x720 in Draw.
        /// </summary>
        Texture2D bg;
        /// <summary>
        /// Picks this level's block in every record table: entry levelNum*10 + gamenum in the
        /// per-game arrays, and entries levelNum*3 to levelNum*3 + 2 in the console arrays.
        /// </summary>
        private int levelNum;
        private string unlocktext;

        /// <summary>
        /// Gate for Update's timer-to-score drain. The constructor starts it false, so the screen
        /// stays still until it is set.
        /// </summary>
        public bool readyToGo;

        /// <summary>
        /// True when Initialize raised the per-game best for this level. Draw then shades that
        /// value dark red and adds NEW beside it.
        /// </summary>
        bool newGameBestLevelScore;
        bool newAllBestLevelScore;
        bool newGameBestLevelTime;
        bool newAllBestLevelTime;

        /// <summary>
        /// Slot 0 to 2 where the new console record was inserted. It only means something while the
        /// matching newAllBest flag is true.
        /// </summary>
        int newAllBestScoreRank;
        int newAllBestTimeRank;

        public EndLevel(Game game, int levelNum, string unlocktext)
            : base(game)
        {
            bg = game.Content.Load<Texture2D>("bg_levellistbg");
            this.levelNum = levelNum;
            this.unlocktext = unlocktext;
            readyToGo = false;
        }

        public override void Initialize()
        {
            //score/time bonuses for this game
            if (playerInfo.scoreThisLevel > gameInfo.gameBestLevelScore[levelNum*10 + playerInfo.gamenum])
            {
                // Per-game best has one entry per level and game slot, so level 2 in game 3 uses
                // index 23. Only a strictly greater score replaces it, so a tie is not flagged as
                // new.
                gameInfo.gameBestLevelScore[levelNum * 10 + playerInfo.gamenum] = playerInfo.scoreThisLevel;
                newGameBestLevelScore = true;
            }
            if ((int)playerInfo.timer > gameInfo.gameBestLevelTime[levelNum * 10 + playerInfo.gamenum])
            {
                // The timer is cut to whole units before comparing, which matches the Time Bonus
                // value shown in Draw.
                gameInfo.gameBestLevelTime[levelNum * 10 + playerInfo.gamenum] = (int)playerInfo.timer;
                newGameBestLevelTime = true;
            }

            //score/time bonuses for this console, if there are any
            bool dontCheckFurther = false;

            newAllBestLevelScore = false;
            // A zero or negative level score never enters the console table and leaves the flag
            // false.
            if (playerInfo.scoreThisLevel > 0)
                for (int i = 0; i < 3; i ++)
                    if (!dontCheckFurther && playerInfo.scoreThisLevel > gameInfo.allBestLevelScore[levelNum * 3 + i])
                    {
                        // Insert at the first slot the score beats and stop there. Without this
                        // flag, later slots would be compared against the shifted table and the
                        // same score would be inserted again.
                        dontCheckFurther = true;
                        newAllBestLevelScore = true;
                        //We're not if this is the second entry for this name
                        if (i > 0)
                            for (int j = 0; j < i; j ++)
                                if (gameInfo.allBestLevelScore[levelNum * 3 + j] == playerInfo.scoreThisLevel
                                    && gameInfo.allBestLevelScoreName[levelNum * 3 + j] == playerInfo.name)
                                    newAllBestLevelScore = false;
                        // Skipped when a higher slot already holds this exact score under the same
                        // player name, so one player and score pair is not listed twice.
                        if (newAllBestLevelScore)
                        {
                            newAllBestScoreRank = i;
                            // Shift lower entries down one slot, bottom first, dropping the old
                            // third place. For example, table 500,300,100 with a new 400 finds i =
                            // 1, moves 300 into slot 2 and writes 400 into slot 1, giving
                            // 500,400,300.
                            for (int k = 2; k >= i + 1; k --)
                            {
                                gameInfo.allBestLevelScore[levelNum * 3 + k] = gameInfo.allBestLevelScore[levelNum * 3 + k-1];
                                gameInfo.allBestLevelScoreName[levelNum * 3 + k] = gameInfo.allBestLevelScoreName[levelNum * 3 + k-1];
                            }
                            gameInfo.allBestLevelScore[levelNum * 3 + i] = playerInfo.scoreThisLevel;
                            gameInfo.allBestLevelScoreName[levelNum * 3 + i] = playerInfo.name;
                        }
                    }

            // The same insertion runs for the console time table. The flag is reset so the score
            // pass cannot block it.
            dontCheckFurther = false;
            newAllBestLevelTime = false;
            // Whole units of remaining timer count as the time bonus. A timer under 1 gives 0 and
            // skips the table entirely.
            int thisLevelTimeBonus = (int)playerInfo.timer;
            if (thisLevelTimeBonus > 0)
                for (int i = 0; i < 3; i++)
                    if (!dontCheckFurther && thisLevelTimeBonus > gameInfo.allBestLevelTime[levelNum * 3 + i])
                    {
                        dontCheckFurther = true;
                        newAllBestLevelTime = true;
                        //We're not if this is the second entry for this name
                        if (i > 0)
                            for (int j = 0; j < i; j++)
                                if (gameInfo.allBestLevelTime[levelNum * 3 + j] == thisLevelTimeBonus
                                    && gameInfo.allBestLevelTimeName[levelNum * 3 + j] == playerInfo.name)
                                    newAllBestLevelTime = false;
                        if (newAllBestLevelTime)
                        {
                            newAllBestTimeRank = i;
                            for (int k = 2; k >= i + 1; k--)
                            {
                                gameInfo.allBestLevelTime[levelNum * 3 + k] = gameInfo.allBestLevelTime[levelNum * 3 + k - 1];
                                gameInfo.allBestLevelTimeName[levelNum * 3 + k] = gameInfo.allBestLevelTimeName[levelNum * 3 + k - 1];
                            }
                            gameInfo.allBestLevelTime[levelNum * 3 + i] = thisLevelTimeBonus;
                            gameInfo.allBestLevelTimeName[levelNum * 3 + i] = playerInfo.name;
                        }
                    }

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (readyToGo)
            {
                // Stops the level music at once when the drain starts.
                if (playerInfo.levelSong.IsPlaying)
                    playerInfo.levelSong.Stop(AudioStopOptions.Immediate);

                if ((int)playerInfo.timer > 0)
                {
                    // Moves a tenth of the remaining timer each frame, at least 1, so the count
                    // slows as it nears zero. For example, 250 moves 25 and leaves 225, while 7
                    // moves 1.
                    int timerswitch = (int)(playerInfo.timer / 10);
                    if (timerswitch < 1)
                        timerswitch = 1;
                    // Keeps the step from taking more than remains on the timer.
                    if (timerswitch > playerInfo.timer)
                        timerswitch = (int)playerInfo.timer;

                    playerInfo.timer -= timerswitch;

                    // Each timer unit removed is added to the game score one for one.
                    playerInfo.score += timerswitch;
                }
                else
                {
                    // A timer below 1 means the bonus is fully paid out, so the scene hides
                    // itself.
                    Hide();
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(bg, new Rectangle(0,0,1280,720), Color.White);
            // Whole timer value. It shrinks as Update drains it, so Time Bonus counts down while
            // Game Score counts up on screen.
            int t = (int)playerInfo.timer;

            //show score/time stuff so far (dark line around text to distinguish it from the images)
            //top segment
            spriteBatch.DrawString(dispfont_lg, "Level Score: " + playerInfo.scoreThisLevel, new Vector2(999f, 49f), Color.White);
            // Drawn in three passes: white one pixel up-left, black one pixel down-right, then
            // gray at the true position on top.
            spriteBatch.DrawString(dispfont_lg, "Level Score: " + playerInfo.scoreThisLevel, new Vector2(1001f, 51f), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Level Score: " + playerInfo.scoreThisLevel, new Vector2(1000f, 50f), Color.Gray);

            spriteBatch.DrawString(dispfont_lg, "Game Score: " + playerInfo.score, new Vector2(999f, 89f), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Game Score: " + playerInfo.score, new Vector2(1001f, 91f), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Game Score: " + playerInfo.score, new Vector2(1000f, 90f), Color.Gray);

            spriteBatch.DrawString(dispfont_lg, "Time Bonus: " + t.ToString(), new Vector2(999f, 129f), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Time Bonus: " + t.ToString(), new Vector2(1001f, 131f), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Time Bonus: " + t.ToString(), new Vector2(1000f, 130f), Color.Gray);

            // drawShadowText renders in c3. c3 is set to dark red for record rows and put back to
            // black after them, so following headings stay black.
            Color c1 = Color.Pink;
            Color c2 = Color.DarkRed;
            Color c3 = Color.Black;

            //middle - best scores
            drawShadowText("** MISSION COMPLETE **", 450, 125, c1, c2, c3);

            drawShadowText("Best Level Score (this game): ", 450, 175, c1, c2, c3);

            if (newGameBestLevelScore)
                c3 = Color.DarkRed;
            // Read back after Initialize, so a record set this level already shows here.
            drawShadowText("" + gameInfo.gameBestLevelScore[levelNum*10 + playerInfo.gamenum], 450, 200, c1, c2, c3);
            if (newGameBestLevelScore)
                drawShadowText("NEW", 375, 200, Color.White, Color.Red, Color.Red);

            c3 = Color.Black;
            drawShadowText("Best Level Time Bonus (this game): ", 450, 250, c1, c2, c3);
            if (newGameBestLevelTime)
                c3 = Color.DarkRed;
            drawShadowText("" + gameInfo.gameBestLevelTime[levelNum * 10 + playerInfo.gamenum], 450, 275, c1, c2, c3);

            c3 = Color.Black;
            if (newGameBestLevelTime)
                drawShadowText("NEW", 375, 275, Color.White, Color.Red, Color.Red);

            drawShadowText("Best Level Scores (this console):", 450, 325, c1, c2, c3);
            for (int i = 0; i < 3; i++)
            {
                c3 = Color.Black;
                // Only the row at the inserted rank is highlighted. Rows are 25 pixels apart, so
                // rank 2 sits at y = 400.
                if (newAllBestLevelScore && newAllBestScoreRank == i)
                    c3 = Color.DarkRed;

                int score = gameInfo.allBestLevelScore[levelNum * 3 + i];
                string name = gameInfo.allBestLevelScoreName[levelNum * 3 + i];
                // Slots that were never filled have no name and show as --.
                if (name == null)
                    name = "--";

                drawShadowText("" + score, 450, 350 + (25*i), c1, c2, c3);
                drawShadowText(name, 600, 350 + (25*i), c1, c2, c3);
                c3 = Color.Black;
            }
            if (newAllBestLevelScore)
                drawShadowText("NEW", 375, 350 + (25*newAllBestScoreRank), Color.White, Color.Red, Color.Red);


            drawShadowText("Best Level Time Bonuses (this console):", 450, 450, c1, c2, c3);
            for (int i = 0; i < 3; i++)
            {
                c3 = Color.Black;
                // The time table mirrors the score table, starting at y = 475.
                if (newAllBestLevelTime && newAllBestTimeRank == i)
                    c3 = Color.DarkRed;

                int score = gameInfo.allBestLevelTime[levelNum * 3 + i];
                string name = gameInfo.allBestLevelTimeName[levelNum * 3 + i];
                if (name == null)
                    name = "--";

                drawShadowText("" + score, 450, 475 + (25 * i), c1, c2, c3);
                drawShadowText(name, 600, 475 + (25 * i), c1, c2, c3);
                c3 = Color.Black;
            }
            if (newAllBestLevelTime)
                drawShadowText("NEW", 375, 475 + (25 * newAllBestTimeRank), Color.White, Color.Red, Color.Red);
            

            spriteBatch.Draw(b_a, new Vector2(450,600), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Continue", new Vector2(500,597), Color.White);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Renders s once with the large display font at (x, y) in colour c3.
        /// </summary>
        private void drawShadowText(string s, int x, int y, Color c1, Color c2, Color c3)
        {
            spriteBatch.DrawString(dispfont_lg, s, new Vector2(x, y), c3);
        }
    }

}
