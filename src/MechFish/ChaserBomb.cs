/*
 * Makes a bomb that stays in place until the player has passed it by more than 200 units in the
 * movement direction. From then on it flies along that direction at 10 units per frame and eases
 * its height toward the player's height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    class ChaserBomb : GameElement
    {
        public bool chasing;

        public ChaserBomb(GameObj gameObj, Vector2 pos, Random rn)
            : base(gameObj, pos)
        {
            chasing = false;
        }

        /// <summary>
        /// Once chasing is set it is never cleared, so a bomb that has been passed keeps chasing
        /// from then on.
        /// </summary>
        public override void Update(Vector2 playerpos, int movedir)
        {
            if (movedir == 1)
            {
                if (playerpos.X > pos.X + 200)
                {
                    chasing = true;
                }
            }
            else
            {
                if (playerpos.X < pos.X - 200) //player to left of obj
                {
                    chasing = true;
                }
            }

            if (Active && !destroying && chasing)
            {
                pos.X += movedir * 10;

                //check clamps
                if (playerpos.Y < pos.Y) //player higher than obj
                {
                    // Both branches close a tenth of the vertical gap each frame: a player 100
                    // units above moves the bomb 10 up, and the next frame 9 up.
                    pos.Y += (playerpos.Y - pos.Y) / 10;
                }
                else if (playerpos.Y > pos.Y)
                {
                    pos.Y += (playerpos.Y - pos.Y) / 10;
                }

                // Floor on how high the bomb can climb: any Y under 350 is pulled back to 350.
                if (pos.Y < 350)
                    pos.Y = 350;
            }

            base.Update();
        }
    }
}
