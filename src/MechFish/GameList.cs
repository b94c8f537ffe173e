/*
 * Shows a list of ten saved games, each with its player name and unlock count, and moves a
 * highlight with the D-pad, the arrow keys or the left stick. Each press takes one step. After a
 * move, input is ignored until the stick is centred and the keys and D-pad are released, or until
 * a 15-frame timer runs out, which repeats the step while input is held. While displaywarning is
 * set, navigation stops: B closes the warning and Y writes the current player name onto the
 * highlighted game. gamenum, the selected index, stays within 0 to 9.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class GameList : Scene
    {
        /// <summary>
        /// leftstickreleased allows the next step; leftstickreleasedtimer counts frames down to
        /// allowing a repeat while input is held.
        /// </summary>
        bool leftstickreleased;
        int leftstickreleasedtimer;

        Texture2D bg;
        Texture2D bg_clipboard;

        Texture2D bg_gamertagwarning;
        public bool displaywarning;

        Color tcolor;
        public int gamenum;

        GameTime sticktime;

        public GameList(Game game)
            : base(game)
        {
            bg = game.Content.Load<Texture2D>("bg_levellistbg");
            bg_clipboard = game.Content.Load<Texture2D>("bg_clipboard");

            bg_gamertagwarning = game.Content.Load<Texture2D>("bg_gamertagwarning");

            gameInfo = (GameInfo)(this.Game.Services.GetService(typeof(GameInfo)));
            // The starting selection comes from the int registered as a game service.
            gamenum = (int)(this.Game.Services.GetService(typeof(int)));

            displaywarning = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // SignedInGamers gives null for a controller with no signed-in profile, in which case
            // the name falls back to "(guest)". The name is refreshed every frame.
            Gamer gamer = Gamer.SignedInGamers[playerInfo.playerIndex];

            if (gamer != null)
            {
                playerInfo.name = gamer.Gamertag;
            }
            else
            {
                playerInfo.name = "(guest)";
            }

            // When the countdown reaches zero, input is allowed again. Holding a direction
            // therefore steps once every 15 frames, about four steps a second at 60 frames per
            // second.
            if (leftstickreleasedtimer > 0)
            {
                leftstickreleasedtimer--;
                if (leftstickreleasedtimer == 0)
                {
                    leftstickreleased = true;
                }
            }

            GamePadState gamePadState = GamePad.GetState(playerInfo.playerIndex);
            KeyboardState keyboardState = Keyboard.GetState();

            // While the warning is up, no navigation happens. B is checked first, so if B and Y
            // are both pressed the name is not written.
            if (displaywarning)
            {
                if (gamePadState.Buttons.B == ButtonState.Pressed)
                {
                    displaywarning = false;
                }
                else if (gamePadState.Buttons.Y == ButtonState.Pressed)
                {
                    // Overwrites whatever name the highlighted game had with the current player's
                    // name.
                    gameInfo.gamename[gamenum] = playerInfo.name;
                    displaywarning = false;
                }
            }
            else
            {
                // Math.Sign reduces the stick to -1, 0 or 1. Pushing the stick up gives 1, and
                // subtracting it below moves the highlight up the list.
                int leftStickDirection = Math.Sign(gamePadState.ThumbSticks.Left.Y);
                // Input counts as released only when the stick is centred and neither arrow key
                // nor D-pad direction is down.
                if (leftStickDirection == 0 && !keyboardState.IsKeyDown(Keys.Down) && !keyboardState.IsKeyDown(Keys.Up))
                {
                    if (gamePadState.DPad.Down != ButtonState.Pressed && gamePadState.DPad.Up != ButtonState.Pressed)
                    {
                        leftstickreleased = true;
                    }
                }
                if (leftstickreleased)
                {
                    if (leftStickDirection != 0 || keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.Up) || gamePadState.DPad.Down == ButtonState.Pressed || gamePadState.DPad.Up == ButtonState.Pressed)
                    {

                        bool parsed = false;
                        sticktime = gameTime;
                        leftstickreleased = false;
                        leftstickreleasedtimer = 15;
                        // Keys, D-pad and stick are all applied in the same frame, so holding Down
                        // while pulling the stick down moves two rows.
                        if (keyboardState.IsKeyDown(Keys.Down) || gamePadState.DPad.Down == ButtonState.Pressed)
                        {
                            gamenum++;
                        }
                        if (keyboardState.IsKeyDown(Keys.Up) || gamePadState.DPad.Up == ButtonState.Pressed)
                        {
                            gamenum--;
                        }
                        parsed = true;
                        gamenum -= leftStickDirection;
                        if (leftStickDirection!=0)
                            parsed = true;
                        // Clamping to 0..9 also mutes the sound. For example, gamenum 9 plus Down
                        // becomes 10, is set back to 9 and plays nothing.
                        if (gamenum < 0)
                        {
                            gamenum = 0;
                            parsed = false;
                        }
                        if (gamenum > 9)
                        {
                            gamenum = 9;
                            parsed = false;
                        }
                        if (parsed)
                            soundBank.PlayCue("GetCrate");
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Row spacing: row a is drawn at Y 240 + a*38, so the tenth row sits at 582.
            int listy = 38;

            spriteBatch.Draw(bg, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(bg_clipboard, new Vector2(390, 28), Color.White);

            spriteBatch.DrawString(dispfont_lg, "Select or Enlist!", new Vector2(550, 155), Color.DarkRed);

            spriteBatch.DrawString(dispfont_lg, "Player", new Vector2(475, 200), Color.SlateGray);
            spriteBatch.DrawString(dispfont_lg, "Unlocked", new Vector2(710, 200), Color.SlateGray);
            
            for(int a=0; a<10; a++)
            {
                tcolor = Color.Black;
                if (gamenum == a)
                    tcolor = Color.DarkRed;

                string n = gameInfo.gamename[a];
                // Empty or null names show as a placeholder.
                if (n == "" || n == null)
                {
                    n = "<< new recruit >>";
                }
                spriteBatch.DrawString(dispfont_lg, n, new Vector2(475, 240+a*listy), tcolor);
                int b=0;
                // Unlock flags hold 20 levels per game, interleaved so that level c of game a is
                // at index c*10 + a. Game 3's flags are at 3, 13, ..., 193, so the array needs 200
                // entries.
                for(int c=0; c<20; c++)
                {
                    if (gameInfo.unlocked[(c*10) + a])
                        b++;
                }
                spriteBatch.DrawString(dispfont_lg, b.ToString(), new Vector2(750, 240 + a * listy), tcolor);
            }


            spriteBatch.Draw(b_b, new Vector2(450, 630), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Back", new Vector2(500, 627), Color.White);
            spriteBatch.Draw(b_a, new Vector2(700, 630), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Select", new Vector2(750, 627), Color.White);

            spriteBatch.DrawString(dispfont_lg, "current player", new Vector2(870, 420), Color.Black);
            spriteBatch.DrawString(dispfont_lg, playerInfo.name ?? "", new Vector2(870, 450), Color.Black);

            spriteBatch.DrawString(dispfont_lg, "NOTE> Changing logged in", new Vector2(870, 510), Color.DarkRed);
            spriteBatch.DrawString(dispfont_lg, "player or controller mid-", new Vector2(870, 540), Color.DarkRed);
            spriteBatch.DrawString(dispfont_lg, "game does not change the", new Vector2(870, 570), Color.DarkRed);
            spriteBatch.DrawString(dispfont_lg, "gamertag associated with", new Vector2(870, 600), Color.DarkRed);
            spriteBatch.DrawString(dispfont_lg, "the games in this list.", new Vector2(870, 630), Color.DarkRed);

            // Draws the first word of the note again in Color.Red, over the DarkRed text.
            spriteBatch.DrawString(dispfont_lg, "NOTE>", new Vector2(870, 510), Color.Red);

            // The warning image is drawn after the list, so it covers it.
            if (displaywarning)
                spriteBatch.Draw(bg_gamertagwarning, new Vector2(490, 270), Color.White);


            base.Draw(gameTime);
        }
    }
}
