/*
 * Displays a fixed credits background at the top-left corner on every Draw; the texture is loaded
 * once in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class Credits : Scene
    {
        Texture2D bg;

        public Credits(Game game)
            : base(game)
        {
            bg = game.Content.Load<Texture2D>("bg_credits");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Draw ends here without calling base.Draw, so whatever the base Draw does is not run
            // for this scene.
            spriteBatch.Draw(bg, new Vector2(0, 0), Color.White);
        }
    }
}
