/*
 * Shows one full-screen image as a scene. The texture is loaded once in the constructor and drawn
 * at the top-left corner on every Draw; the scene keeps no state and reads no input of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class AllDone : Scene
    {
        Texture2D alldone;

        public AllDone(Game game)
            : base(game)
        {
            alldone = game.Content.Load<Texture2D>("alldone");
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
            spriteBatch.Draw(alldone, new Vector2(0,0), Color.White);
            base.Draw(gameTime);
        }
    }
}
