/*
 * Draws a fixed background panel every frame until FadeOut is called. From then on, each Draw runs
 * the panel's DrawOut step instead, until DrawOut returns true; the panel is then reset, the flag
 * cleared and the scene hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class ControllerDisconnected : Scene
    {
        ExpandingPanel bg_tex;
        /// <summary>
        /// Set only by FadeOut and cleared once the fade completes; it chooses which branch Draw
        /// takes each frame.
        /// </summary>
        bool fading;

        public ControllerDisconnected(Game game)
            : base(game)
        {
            bg_tex = new ExpandingPanel(game, game.Content.Load<Texture2D>("bg_controllerdisconnected"), 228, 302, 824, 116, 0.1f, 0.1f);
            fading = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public void FadeOut()
        {
            fading = true;
        }

        public override void Draw(GameTime gameTime)
        {
            if (fading)
            {

                if (bg_tex.DrawOut())
                {
                    bg_tex.Reset();
                    fading = false;
                    Hide();
                }
            }
            else
            {
                bg_tex.Draw();
            }

            base.Draw(gameTime);
        }
    }
}
