/*
 * Runs the title sequence. The title image fades in from alpha 0 by .05 per frame. An envelope
 * image, drawn centred, then shrinks from 8 times screen size by 0.1 per Update until it exactly
 * fills the 1280x720 screen, after which the A-button prompt appears. Show restarts the music by
 * disposing any earlier song cue and playing a new one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class TitleScreen : Scene
    {
        FadingPanel titleScreenImage;
        Texture2D envelope;

        public bool titlefullyloaded;
        public bool fullyloaded;
        float envscale;
        public TitleScreen(Game game)
            : base(game)
        {
            titleScreenImage = new FadingPanel(game, game.Content.Load<Texture2D>("bg_TitleScreen"), 0, 0, 1280, 720, 0f, .05f);

            envelope = game.Content.Load<Texture2D>("bg_title");

            envscale = 8f;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // The shrink runs in Update even while the title is still fading in. If Update and
            // Draw each run once per frame, the envelope appears at about scale 6, after roughly
            // 20 frames of fading at .1 per frame.
            if (!fullyloaded)
            {
                envscale -= 0.1f;

                if (envscale <= 1)
                {
                    envscale = 1;
                    fullyloaded = true;
                }
            }
            base.Update(gameTime);
        }
        public override void Pause()
        {
            base.Pause();
        }
        public override void Show()
        {
            if (playerInfo.levelSong != null)
                playerInfo.levelSong.Dispose();
            playerInfo.levelSong = soundBank.GetCue("Incursion");
            playerInfo.levelSong.Play();

            base.Show();
        }

        public override void Draw(GameTime gameTime)
        {
            // Refreshed every frame from the panel; once the alpha reaches 1 the panel keeps
            // returning true.
            titlefullyloaded=titleScreenImage.Draw();

            if (titlefullyloaded)
            {
                // With envscale 2 the rectangle is 2560x1440 at (-640,-360), so the image stays
                // centred while it spills past the screen.
                float halfwidth = 1280 / 2 * envscale;
                float halfheight = 720 / 2 * envscale;

                int x = (int)((1280/2)-halfwidth);
                int width = (int)((1280) * envscale);

                int y = (int)((720/2)-halfheight);
                int height = (int)((720) * envscale);

                spriteBatch.Draw(envelope, new Rectangle(x, y, width, height), Color.White);
                // The prompt waits until the envelope has shrunk fully to screen size.
                if (fullyloaded)
                {
                    spriteBatch.Draw(b_a, new Vector2(600, 552), Color.White);
                    spriteBatch.DrawString(dispfont_lg, "to begin...", new Vector2(630, 550), Color.White);
                }
            }
            base.Draw(gameTime);
        }
    }
}
