/*
 * Draws a texture in a fixed rectangle with an alpha that changes on each call. Draw raises the
 * alpha by percentplus until it reaches 1, and returns true from then on. DrawOut lowers the alpha
 * back to its starting value and returns true once it gets there. The second constructor also
 * slides the panel in: it starts shifted by moveoffset and moves to its rest position in step with
 * the alpha. Callers use the returned flag to know when a fade has finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    class FadingPanel : GameComponent
    {
        float x, y;
        float width, height;
        float percent, basepercent;
        float percentplus;
        SpriteBatch spriteBatch;
        Texture2D tex;

        Vector2 moveoffset;
        Vector2 moveoffsetcurrent;

        public FadingPanel(Game game, Texture2D tex, float x, float y, float width, float height, float percent, float percentplus)
            : base(game)
        {
            spriteBatch = (SpriteBatch)(this.Game.Services.GetService(typeof(SpriteBatch)));

            this.tex = tex;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.percent = percent;
            basepercent = percent;
            //increase alpha on draw
            this.percentplus = percentplus;
            // moveoffsetcurrent keeps its default of zero, so this panel is always drawn at its
            // rest position.
            moveoffset = new Vector2(0, 0);
        }

        public FadingPanel(Game game, Texture2D tex, float x, float y, float width, float height, float percent, float percentplus, Vector2 moveoffset)
            : base(game)
        {
            spriteBatch = (SpriteBatch)(this.Game.Services.GetService(typeof(SpriteBatch)));

            this.tex = tex;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.percent = percent;
            basepercent = percent;
            //increase alpha on draw
            this.percentplus = percentplus;
            this.moveoffset = moveoffset;
            this.moveoffsetcurrent = moveoffset;
        }

        public bool Draw()
        {
            bool ret = false;
            // Once the alpha reaches 1 it is held there, and later calls neither move the panel
            // nor change the alpha.
            if (percent >= 1.0f)
            {
                percent = 1.0f;
                ret = true;
            }
            spriteBatch.Draw(tex, new Rectangle((int)(x + moveoffsetcurrent.X), (int)(y + moveoffsetcurrent.Y), (int)width, (int)height), new Color(255, 255, 255, percent));
            if (!ret)
            {
                // Example: with alpha 0, step .05 and offset (0,100), the offset shrinks by 5 each
                // call. It reaches about zero when the alpha reaches 1, after roughly 20 calls.
                moveoffsetcurrent -= moveoffset * percentplus;
                percent += percentplus;
            }
            return ret;
        }

        public bool DrawOut()
        {
            bool ret = false;
            // The alpha is lowered before drawing, and DrawOut always draws at x, y without any
            // slide offset.
            percent -= percentplus;
            if (percent <= basepercent)
            {
                percent = basepercent;
                ret = true;
            }
            spriteBatch.Draw(tex, new Rectangle((int)x, (int)y, (int)width, (int)height), new Color(255, 255, 255, percent));
            return ret;
        }
    }
}
