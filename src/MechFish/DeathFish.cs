/*
 * Moves a fish that becomes active while the player is within 1300 units horizontally. It then
 * swims a lopsided zigzag: 5 units right per frame until it is 300 along, then 2 units left per
 * frame back to the start. At the same time it bobs up and down in 4-unit steps over a 100-unit
 * band and eases toward the player's height. If it rises above Y 330 it leaps: jumpoffset starts
 * at 15 and drops by 0.4 each frame until it reaches -15. After that it floats, with floatoffset
 * starting at 7 and dropping by 1 each frame, until Y is back at 330.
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
    class DeathFish : GameElement
    {
        /// <summary>
        /// xoffsetcounter is how far the zigzag has moved from its start; xoffsetdir is the step
        /// per frame and is either 5 or -2.
        /// </summary>
        public int xoffsetcounter;
        public int xoffsetdir;
        /// <summary>
        /// yoffsetcounter tracks the bob within 0 to 100; yoffsetdir is the step per frame and is
        /// either 4 or -4.
        /// </summary>
        public int yoffsetcounter;
        public int yoffsetdir;

        /// <summary>
        /// While swimming, Y is clamped to lie between hilimit and lolimit, so hilimit is the
        /// smaller Y value.
        /// </summary>
        public int lolimit;
        public int hilimit;

        bool jumping;
        bool floating;

        float jumpoffset, floatoffset;
        float jumpstrength, floatstrength, jumpresist, floatresist;

        public DeathFish(GameObj gameObj, Vector2 pos, int lolimit, int hilimit, Random rn)
            : base(gameObj, pos)
        {
            xoffsetcounter = 0;
            xoffsetdir = 5;
            yoffsetcounter = 0;
            yoffsetdir = 4;
            moving = false;

            this.lolimit = lolimit;
            this.hilimit = hilimit;

            jumpoffset = 0;
            floatoffset = 0;
            jumpstrength = 15;
            jumpresist = 0.4f;
            floatstrength = 7;
            floatresist = 1;
        }

        public override void Update(Vector2 playerpos, int movedir)
        {
            // When movedir is 0 the old moving flag is kept, so the fish neither wakes nor stops
            // while the player stands still.
            if (movedir != 0)
            {
                moving = playerpos.X > pos.X - 1300 && playerpos.X < pos.X + 1300;
            }


            if (Active && !destroying && moving)
            {
                
                if (floating)
                {
                    // Float speed starts at 7 and drops by 1 each frame, so the fish sinks and
                    // then rises. The float ends as soon as Y reaches 330 or less, which can
                    // happen on its very first frame.
                    pos.Y += floatoffset;
                    floatoffset -= floatresist;
                    if (pos.Y <= 330)
                    {
                        pos.Y = 330;
                        floating = false;
                    }
                }

                if (jumping)
                {
                    // jumpoffset goes 15, 14.6, ... down to -15, so Y rises quickly and then falls
                    // back, over about 75 frames.
                    pos.Y -= jumpoffset;
                    jumpoffset -= jumpresist;
                    if (jumpoffset <= -jumpstrength)
                    {
                        jumping = false;
                        floating = true;
                        floatoffset = floatstrength;
                    }
                }
                else
                {
                    // The swim branch also runs during a float, because only jumping stops it.
                    pos.X += xoffsetdir;
                    xoffsetcounter += xoffsetdir;
                    // The two checks run one after the other. After the switch to -2 the counter
                    // is still 300, so the second check leaves the new direction alone. 60 frames
                    // of +5 and then 150 frames of -2 return the fish to where the cycle began.
                    if (xoffsetdir == 5)
                    {
                        if (xoffsetcounter >= 300) //right
                        {
                            xoffsetdir = -2; //left
                        }
                    }
                    if (xoffsetdir == -2)
                    {
                        if (xoffsetcounter <= 0) //left
                        {
                            xoffsetdir = 5; //right
                            xoffsetcounter = 0;
                        }
                    }

                    // The bob takes 25 frames of +4 up to 100 and 25 frames of -4 back down to 0.
                    pos.Y += yoffsetdir;
                    yoffsetcounter += yoffsetdir;
                    if (yoffsetdir == 4)
                    {
                        if (yoffsetcounter >= 100)
                        {
                            yoffsetdir = -4;
                        }
                    }
                    if (yoffsetdir == -4)
                    {
                        if (yoffsetcounter <= 0)
                        {
                            yoffsetdir = 4;
                        }
                    }

                    //check clamps
                    if (playerpos.Y < pos.Y - yoffsetdir) //player higher than obj
                    {
                        pos.Y += (playerpos.Y - pos.Y - yoffsetdir) / 10;
                    }
                    else if (playerpos.Y > pos.Y - yoffsetdir)
                    {
                        pos.Y += (playerpos.Y - pos.Y - yoffsetdir) / 10;
                    }

                    // Rising above Y 330 starts a jump. The !jumping test always holds in this
                    // branch, because the branch runs only when jumping is false.
                    if (pos.Y < 330 && !jumping)
                    {
                        jumping = true;
                        jumpoffset = jumpstrength;
                    }
                    if (pos.Y < hilimit)
                        pos.Y = hilimit;
                    if (pos.Y > lolimit)
                        pos.Y = lolimit;
                }
            }

            base.Update();
        }
    }
}
