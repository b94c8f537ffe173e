/*
 * A vertically scrolling mission-select screen built on Scene. The constructor fills a fixed list
 * of fifteen SelectableLevel entries and keeps two alternatives for list slot 4; Update swaps the
 * right one in on every frame according to XNA trial mode and sets how many entries can be
 * reached. Up or down input from the stick, D-pad or keyboard starts a slide, which Update
 * advances by 20 pixels a frame until it equals levelgap; then it moves levelNum one step. Draw
 * stacks the entries by levelgap, shifted by the slide. When no slide is running, it shows the
 * selection's status and best scores, read from gameInfo arrays indexed by levelNum and
 * playerInfo.gamenum.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace MechFish
{
    public class LevelList : Scene
    {
        /// <summary>
        /// Vertical pixel distance between entries, and also the slide target. Update reaches it by
        /// exact equality in steps of 20, so it must stay a multiple of 20 (220 is 11 steps).
        /// </summary>
        int levelgap;
        /// <summary>
        /// Number of entries that can be selected and drawn: 5 in trial mode (indices 0 to 4),
        /// otherwise levelName.Count (15).
        /// </summary>
        public int lastlevel;
        /// <summary>
        /// Index into levelName of the selected entry; Update clamps it below lastlevel and changes
        /// it only when a slide finishes.
        /// </summary>
        public int levelNum;
        Texture2D bg;
        public List<SelectableLevel> levelName;

        /// <summary>
        /// The two objects Update alternates in levelName[4]: the real fourth mission in the full
        /// game, and the purchase placeholder in trial mode.
        /// </summary>
        public SelectableLevel notTrialLevel4;
        public SelectableLevel isTrialLevel4;
        /// <summary>
        /// Passed to each entry's Draw; while true, completed entries neither show COMPLETED nor
        /// hide the Play prompt.
        /// </summary>
        public bool possibleNewGame = false;
        /// <summary>
        /// When true, Draw leaves out the Back prompt.
        /// </summary>
        public bool BackDisabled = false;

        /// <summary>
        /// Whether a new up/down press is accepted. It is re-armed at once on neutral input, or
        /// after leftstickreleasedtimer counts down while a direction is held.
        /// </summary>
        private bool leftstickreleased;
        private int leftstickreleasedtimer;
        private GameTime sticktime;
        /// <summary>
        /// Set by Show to whether every entry currently in levelName is completed.
        /// </summary>
        public bool alldone = false;
        /// <summary>
        /// Shows the marketplace error lines on the trial slot; Draw clears it whenever another
        /// entry's details are shown.
        /// </summary>
        public bool purchaseerror = false;
        /// <summary>
        /// Current scroll offset in pixels, moving from 0 toward plus or minus levelgap while a
        /// slide runs.
        /// </summary>
        public int selectSlide;
        /// <summary>
        /// Slide direction: 1 toward higher indices, -1 toward lower, 0 when idle.
        /// </summary>
        public int selectSlideInc;
        public LevelList(Game game)
            : base(game)
        {
            levelgap = 220;
            leftstickreleased = false;
            // The background is loaded once here through the game's content manager and drawn full
            // screen in Draw.
            bg = game.Content.Load<Texture2D>("bg_levellistbg");
            levelName = new List<SelectableLevel>();

            levelNum = 0;


            // Entries are added in index order. Draw uses list position as the level index for the
            // unlocked and score arrays, and the second constructor argument runs 0 to 14
            // alongside it.
            levelName.Add(
                new SelectableLevel(game, 
                0,
                "Tutorial",
                "Learning 2 Fly-Dive",
                "",
                "",
                false));
            // Training 1-3
            levelName.Add(
                new SelectableLevel(game,
                1,                
                "Training 1-3",
                "Maiden Voyage",
                "bg_level_training1pic",
                "Training- Skimmers",
                true));
            // Training 2-3
            levelName.Add(
                new SelectableLevel(game,
                2,                
                "Training 2-3",
                "Skimmers",
                "bg_level_training2pic",
                "Training- Sinkers",
                true));
            // Training 3-3
            levelName.Add(
                new SelectableLevel(game,
                3,                
                "Training 3-3",
                "Sinkers",
                "bg_level_training3pic",
                "Mission- To Enemy Waters",
                false));
            // Earning Stripes 1-4
            notTrialLevel4 =
                new SelectableLevel(game,
                4,
                "Earning Stripes 1-4",
                "To Enemy Waters",
                "bg_level_stripes1pic",
                "Mission- Enemy Lines",
                true);

            
            isTrialLevel4 =
                new SelectableLevel(game,
                5,
                "Moving Onward",
                "Purchase full game",
                "bg_level_purchasefullpic",
                "",
                false);
                

            // Only the trial placeholder goes into the list, so slot 4 holds it until the first
            // Update replaces it with notTrialLevel4 outside trial mode.
            levelName.Add(isTrialLevel4);


            // Earning Stripes 2-4
            levelName.Add(
                new SelectableLevel(game,
                6,                
                "Earning Stripes 2-4",
                "Enemy Lines",
                "bg_level_stripes2pic",
                "Mission- Shroud of Dusk",
                true));
            // Earning Stripes 3-4
            levelName.Add(
                new SelectableLevel(game,
                7,                
                "Earning Stripes 3-4",
                "Shroud of Dusk",
                "bg_level_stripes3pic",
                "Missions- Infiltration",
                true));
            // Earning Stripes 4-4
            levelName.Add(
                new SelectableLevel(game,
                8,
                "Earning Stripes 4-4",
                "Infiltration",
                "bg_level_stripes4pic",
                "Mission- Cold as Ice - BONUS MISSIONS",
                false));
            // Bonus Challenge 1
            levelName.Add(
                new SelectableLevel(game,
                9,                
                "Bonus Challenge 1",
                "Gauntlet",
                "bg_level_gauntletpic",
                "",
                true));
            // Bonus Challenge 2
            levelName.Add(
                new SelectableLevel(game,
                10,                
                "Bonus Challenge 2",
                "Relay Course",
                "bg_level_relaypic",
                "",
                false));
            // Journey North 1-4
            levelName.Add(
                new SelectableLevel(game,
                11,                
                "Journey North 1-4",
                "Cold as Ice",
                "bg_level_north1pic",
                "Mission- Winter Evening",
                true));
            // Journey North 2-4
            levelName.Add(
                new SelectableLevel(game,
                12,                
                "Journey North 2-4",
                "Winter Evening",
                "bg_level_north2pic",
                "Mission- Winter Night",
                true));
            // Journey North 3-4
            levelName.Add(
                new SelectableLevel(game,
                13,                
                "Journey North 3-4",
                "Winter Night",
                "bg_level_north3pic",
                "Mission- Final Mission",
                true));
            // Journey North 4-4
            levelName.Add(
                new SelectableLevel(game,
                14,                
                "Journey North 4-4",
                "Final Mission",
                "bg_level_north4pic",
                "",
                false));
            // Start idle, with the first entry (the tutorial) selected.
            selectSlideInc = 0;
            selectSlide = 0;
        }


        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {

            // After a press, the timer is 5 and drops by one per frame; at 0 input is accepted
            // again. Holding a direction therefore re-triggers every 5 frames, which keeps the
            // slide going from entry to entry.
            if (leftstickreleasedtimer > 0)
            {
                leftstickreleasedtimer--;
                if (leftstickreleasedtimer == 0)
                {
                    leftstickreleased = true;
                }
            }
            // Checked every frame so the list follows a change of license while this screen is up.
            if (Guide.IsTrialMode)
            {
                levelName[4] = isTrialLevel4;
                lastlevel = 5;
            }
            else
            {
                levelName[4] = notTrialLevel4;
                lastlevel = levelName.Count;
            }

            // If a trial-mode switch leaves the selection past the reachable range, a forward
            // slide is stopped. The index is then clamped, e.g. levelNum 10 with lastlevel 5
            // becomes 4.
            if (selectSlideInc > 0 && levelNum >= lastlevel)
            {
                selectSlideInc = 0;
            }
            if (levelNum >= lastlevel)
            {
                levelNum = lastlevel-1;
            }

            // At 20 pixels a frame, a 220-pixel slide takes 11 frames.
            selectSlide += selectSlideInc * 20;
            // if you have too far left/right, adjust destination
            if (selectSlide == -levelgap && selectSlideInc < 0)
            {
                selectSlide = 0;
                selectSlideInc = 0;
                levelNum--;
            }
            if (selectSlide == levelgap && selectSlideInc > 0)
            {
                selectSlide = 0;
                selectSlideInc = 0;
                levelNum++;
            }
            // Reads the pad assigned to this player, plus the keyboard, so either can drive the
            // list.
            GamePadState currentState = GamePad.GetState(playerInfo.playerIndex);
            KeyboardState keyState = Keyboard.GetState();

            // Math.Sign reduces any stick deflection to -1, 0 or 1; in XNA, pushing the stick up
            // gives positive Y.
            int LeftStickY = Math.Sign(currentState.ThumbSticks.Left.Y);
            // With no up/down input from any source, input is re-armed at once, so separate taps
            // step without waiting for the timer.
            if ((LeftStickY == 0 &&
                !keyState.IsKeyDown(Keys.Down) &&
                !keyState.IsKeyDown(Keys.Up))
                &&
                (currentState.DPad.Down == ButtonState.Released)
                &&
                (currentState.DPad.Up == ButtonState.Released))
                leftstickreleased = true;
            // The inner test repeats the neutral check. Because the line above has just re-armed
            // on neutral input, only an actual press reaches the else branch.
            if (leftstickreleased)
            {
                if ((LeftStickY == 0 &&
                    !keyState.IsKeyDown(Keys.Down) &&
                    !keyState.IsKeyDown(Keys.Up))
                    &&
                    (currentState.DPad.Down == ButtonState.Released)
                    &&
                    (currentState.DPad.Up == ButtonState.Released))
                {
                    // nada
                }
                else
                {
                    // A press disarms input and starts the 5-frame repeat timer, whether or not a
                    // slide can start.
                    sticktime = gameTime;
                    leftstickreleased = false;
                    leftstickreleasedtimer = 5;
                    // Down selects higher indices, bounded by lastlevel - 1. Up is tested second,
                    // so it wins if both are held and levelNum > 0.
                    if ((keyState.IsKeyDown(Keys.Down) || LeftStickY < 0 || currentState.DPad.Down == ButtonState.Pressed))
                    {
                        if (levelNum < lastlevel - 1)
                        {
                            selectSlideInc = 1;
                        }
                    }
                    if ((keyState.IsKeyDown(Keys.Up) || LeftStickY > 0 || currentState.DPad.Up == ButtonState.Pressed))
                    {
                        if (levelNum > 0)
                        {
                            selectSlideInc = -1;
                        }
                    }
                }
            }


            base.Update(gameTime);
        }
        /// <summary>
        /// Clears only the completion flags on the entries and possibleNewGame; the unlock and
        /// score data in gameInfo stay as they are.
        /// </summary>
        public void reset()
        {
            possibleNewGame = false;
            foreach (SelectableLevel lvl in levelName)
            {
                lvl.completed = false;
            }
        }
        /// <summary>
        /// Whichever object sits in slot 4 at that moment counts toward alldone, so in trial mode
        /// the placeholder's flag is the one checked.
        /// </summary>
        public override void Show()
        {
            alldone = true;
            foreach (SelectableLevel lvl in levelName)
            {
                if (!lvl.completed) alldone = false;
            }
            base.Show();
        }
        public override void Draw(GameTime gameTime)
        {
            // Shifts the list and the detail text 190 pixels left of their base positions.
            int centeroffset = 190;

            spriteBatch.Draw(bg, new Rectangle(0, 0, 1280, 720), Color.White);
            // Example: with levelNum 3 and no slide, entry 3 is drawn at y 260 and entry 4 at 480;
            // entries outside the screen are still drawn.
            for (int i = 0; i < lastlevel; i++)
            {
                // Only the selected entry is fully opaque, and only while idle; during a slide
                // every entry is drawn at 0.25.
                float transparency = 
                    (i == levelNum && selectSlideInc==0) ? 1f : 0.25f;
                int xtop = 390;
                int ytop = (levelgap * (i - levelNum)) + 260 - selectSlide;
                // The trial slot gets true as its last argument instead of a lookup in
                // gameInfo.unlocked.
                if (Guide.IsTrialMode && i==4)
                {
                    levelName[i].Draw(spriteBatch,
                        xtop - centeroffset,
                        ytop,
                        transparency,
                        possibleNewGame,
                        true);
                }
                else
                {
                    // unlocked is read in blocks of ten per level, offset by gamenum. For level 2
                    // and game 1, for example, the index is 21.
                    levelName[i].Draw(spriteBatch,
                        xtop - centeroffset,
                        ytop,
                        transparency,
                        possibleNewGame,
                        gameInfo.unlocked[(i*10)+playerInfo.gamenum]);                    
                }
            }
            // Details and prompts are drawn only while no slide is running.
            if (selectSlideInc == 0)
            {
                bool allowPlay = true;

                // The tutorial at index 0 gets no heading; other entries show their list index as
                // the mission number.
                if (levelNum > 0)
                {
                    spriteBatch.DrawString(dispfont_lg,"Mission "+levelNum,
                        new Vector2(640 - centeroffset, 290),
                        Color.White);
                }
                

                drawOutlineText(levelName[levelNum].set+":",
                    640 - centeroffset, 320, Color.DarkGray, Color.White);
                drawOutlineText(levelName[levelNum].name,
                    640 - centeroffset, 350, Color.LightGray, Color.White);

                // A locked entry hides the Play prompt, except the trial slot 4, which stays
                // selectable.
                if (!gameInfo.unlocked[(levelNum * 10) + playerInfo.gamenum])
                {
                    if (!Guide.IsTrialMode || levelNum!=4) // don't show LOCKED notice on pre-order stripes list (its still accessible)
                    {
                        spriteBatch.DrawString(dispfont_lg, "** LOCKED **",
                            new Vector2(640 - centeroffset, 400),Color.DarkRed);
                        allowPlay = false;
                    }
                }
                // COMPLETED is drawn at the same position as LOCKED, so it overlaps that text when
                // both apply.
                if (levelName[levelNum].completed && !possibleNewGame)
                {
                    spriteBatch.DrawString(dispfont_lg, "* COMPLETED *",
                        new Vector2(640 - centeroffset, 400), Color.DarkGreen);
                    allowPlay = false;
                }
                // The trial slot shows purchase text in place of the score panel. levelName.Count
                // reports all 15 entries even though only 5 are reachable.
                if (Guide.IsTrialMode && levelNum == 4)
                {
                    // coming soon notice
                    Color pinktext = Color.Pink;
                    int lefttext = 265;
                    drawOutlineText("Purchase full game to unlock the fury!!", 750, lefttext, pinktext, Color.DarkRed);
                    drawOutlineText("* " + levelName.Count + " total levels of action!", 750, lefttext+50, pinktext, Color.DarkRed);
                    drawOutlineText("* New obstacles and smarter mines!", 750, lefttext+75, pinktext, Color.DarkRed);
                    drawOutlineText("* Challenging bonus levels!", 750, lefttext+100, pinktext, Color.DarkRed);
                    drawOutlineText("* buy it for only 80 points!", 750, lefttext+125, pinktext, Color.DarkRed);

                    if (purchaseerror)
                    {
                        drawOutlineText("Error accessing marketplace...", 750, lefttext+175, pinktext, Color.White);
                        drawOutlineText("make sure you are logged in to live", 750, lefttext+200, pinktext, Color.White);
                    }
                }
                else
                {
                    // Because this runs every idle frame on any other entry, an earlier purchase
                    // error disappears once the player moves off the trial slot.
                    purchaseerror = false;
                    // High Scores
                    Color hschrometext = Color.DarkGray;
                    Color hschroneshadow = Color.Black;
                    // Per-game bests use the same levelNum*10+gamenum index as unlocked.
                    // Console-wide bests hold three slots per level at levelNum*3 to levelNum*3+2,
                    // and a null name is shown as "--".
                    drawOutlineText("Best Level Score (this game): ", 750, 125, hschrometext, hschroneshadow);
                    drawOutlineText("" + gameInfo.gameBestLevelScore[levelNum * 10 + playerInfo.gamenum],
                        750, 150, hschrometext, hschroneshadow);

                    drawOutlineText("Best Level Time Bonus (this game): ", 750, 200, hschrometext, hschroneshadow);
                    drawOutlineText("" + gameInfo.gameBestLevelTime[levelNum * 10 + playerInfo.gamenum],
                        750, 225, hschrometext, hschroneshadow);

                    drawOutlineText("Best Level Scores (this console):", 750, 275, hschrometext, hschroneshadow);
                    for (int i = 0; i < 3; i++)
                    {
                        int bestallscore = gameInfo.allBestLevelScore[(levelNum * 3) + i];
                        string bestallscorename = gameInfo.allBestLevelScoreName[(levelNum * 3) + i];
                        if (bestallscorename == null) bestallscorename = "--";
                        drawOutlineText("" + bestallscore, 750, 300 + 25 * i, hschrometext, hschroneshadow);
                        drawOutlineText(bestallscorename, 900, 300 + 25 * i, hschrometext, hschroneshadow);
                    }

                    drawOutlineText("Best Level Time Bonuses (this console):", 750, 400, hschrometext, hschroneshadow);
                    for (int i = 0; i < 3; i++)
                    {
                        int bestalltime = gameInfo.allBestLevelTime[(levelNum * 3) + i];
                        string bestalltimename = gameInfo.allBestLevelTimeName[(levelNum * 3) + i];
                        if (bestalltimename == null) bestalltimename = "--";
                        drawOutlineText("" + bestalltime, 750, 425 + 25 * i, hschrometext, hschroneshadow);
                        drawOutlineText(bestalltimename, 900, 425 + 25 * i, hschrometext, hschroneshadow);
                    }
                    // Entries built with an empty unlock string skip this block.
                    if (levelName[levelNum].unlocktext != "")
                    {
                        drawOutlineText("Completing this mission unlocks:",
                        750, 525, hschrometext, Color.DarkRed);
                        drawOutlineText(levelName[levelNum].unlocktext,
                            750, 550, hschrometext, Color.DarkRed);
                    }

                    if (!BackDisabled)
                    {
                        spriteBatch.Draw(b_b, new Vector2(750, 600 + 3), Color.White);
                        spriteBatch.DrawString(dispfont_lg, "Back",
                            new Vector2(800, 600), Color.Red);
                    }
                    // The Play prompt appears only when the entry is neither locked nor completed,
                    // or when possibleNewGame is set.
                    if (allowPlay)
                    {
                        spriteBatch.Draw(b_a, new Vector2(750, 625 + 3), Color.White);
                        spriteBatch.DrawString(dispfont_lg, "Play Mission",
                            new Vector2(800, 625), Color.Green);
                    }
                }
            }
            base.Draw(gameTime);

        }
        /// <summary>
        /// Draws the string three times: c1 offset up-left, c2 offset down-right, then c3 on top at
        /// (x, y).
        /// </summary>
        void drawShadowText(string s, int x, int y, Color c1, Color c2, Color c3)
        {
            spriteBatch.DrawString(dispfont_lg, s, new Vector2(x - 1, y - 1), c1);
            spriteBatch.DrawString(dispfont_lg, s, new Vector2(x + 1, y + 1), c2);
            spriteBatch.DrawString(dispfont_lg, s, new Vector2(x, y), c3);
        }
        /// <summary>
        /// Draws the string once at (x, y) with the large display font, in c2. A call such as
        /// drawOutlineText(text, x, y, Color.DarkGray, Color.Black) appears in black.
        /// </summary>
        void drawOutlineText(string s, int x, int y, Color c1, Color c2)
        {
            spriteBatch.DrawString(dispfont_lg, s, new Vector2(x, y), c2);
        }
    }
    public enum colType { square, perfect };
}
