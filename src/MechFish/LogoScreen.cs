/*
 * Plays an intro logo in strict stages, all driven from Draw. First come the glass and line
 * panels, then the skull animation once the line's Draw returns true, then a still skull with
 * three text panels in turn, a two-second pause and a red line panel. When the red line's Draw
 * reports done, the screen calls its DrawOut each frame instead, and Update hides the scene after
 * that returns true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MechFish
{
    public class LogoScreen : Scene
    {
        GameObj skull;
        GameElement skullel;
        Texture2D doneskull;

        FadingPanel glassonly;
        FadingPanel lineonly;
        FadingPanel lethal;
        FadingPanel martini;
        FadingPanel games;
        FadingPanel redline;

        /// <summary>
        /// Stays at -1 until the text panels finish. The first finished frame sets it to 0 without
        /// adding time, and later frames add elapsed seconds.
        /// </summary>
        float pauseTimer;

        bool fullyloaded;
        bool fullygone;

        public LogoScreen(Game game) : base(game)
        {
            glassonly = new FadingPanel(game, game.Content.Load<Texture2D>("LOGO_spr_glassonly"), 515, 210, 250, 300, 0f, 0.05f, new Vector2(-550f, 0f));
            lineonly = new FadingPanel(game, game.Content.Load<Texture2D>("LOGO_spr_lineonly"), 515, 505, 250, 4, 0f, 0.05f, new Vector2(550f, 0f));
            lethal = new FadingPanel(game, game.Content.Load<Texture2D>("LOGO_spr_lethal"), 525, 365, 115, 35, 0f, 0.03f, new Vector2(-10f, -10f));
            martini = new FadingPanel(game, game.Content.Load<Texture2D>("LOGO_spr_martini"), 525, 405, 120, 40, 0f, 0.03f, new Vector2(10f, 0f));
            games = new FadingPanel(game, game.Content.Load<Texture2D>("LOGO_spr_games"), 525, 450, 120, 40, 0f, 0.03f, new Vector2(0f, 10f));

            // Twelve frames in one row, played once, with one skipped update between frames.
            skull = new GameObj(game, "LOGO_ani_skull", 12, 1, 1, 1);
            skullel = new GameElement(skull, new Vector2(645, 210));

            doneskull = game.Content.Load<Texture2D>("LOGO_spr_doneskull");

            redline = new FadingPanel(game, game.Content.Load<Texture2D>("LOGO_spr_redline"), 515f, 190f, 250f, 300f, 0f, 0.015f, new Vector2(0f, -995f));

            pauseTimer = -1f;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (fullygone)
                Hide();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!fullyloaded)
            {
                glassonly.Draw();
                if (lineonly.Draw())
                {
                    // The element is advanced before it is drawn, once per Draw call.
                    skullel.Update();
                    skullel.Draw(spriteBatch, 0f);
                    if (skullel.animationDone)
                    {
                        spriteBatch.Draw(doneskull, new Vector2(645, 210), Color.White);
                        // && short-circuits, so martini is drawn only once lethal returns true,
                        // and games only once martini does.
                        if (lethal.Draw() && martini.Draw() && games.Draw())
                        {
                            if (pauseTimer < 0f)
                                pauseTimer = 0f;
                            else
                                pauseTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (pauseTimer > 2f)
                                fullyloaded = redline.Draw();
                        }
                    }
                }
            }
            else
                fullygone = redline.DrawOut();


            base.Draw(gameTime);
        }
    }
}
