/*
 * Holds one placed instance of a GameObj: its position, its animation counters and its own copy of
 * the template's movement path. setGameObj copies the template's settings and can pick a random
 * texture or start frame. Update lets the template update this instance, then steps along the
 * path. destroy either switches to the template's objOnDestroy or hides and deactivates the
 * element. Collision tests and drawing go through the template using this element's position, and
 * drawing is shifted by a camera offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace MechFish
{
    public class GameElement
    {
        public GameObj gameObj;
        public Vector2 pos;
        public Vector2 startpos;
        /// <summary>
        /// move holds the per-frame velocity of each path leg; moveto holds the end point of each
        /// leg relative to startpos. Both are copied lists, so clearing move leaves the template's
        /// list intact.
        /// </summary>
        public List<Vector2> move;
        public List<Vector2> moveto;
        /// <summary>
        /// Index of the current path leg, used for both move and moveto.
        /// </summary>
        public int movenum;
        public bool moveonce; //destroy movers that run once
        //ANIMATION
        public bool animated;
        public bool animating;
        public bool animationDone;
        public int animCurrentRep;
        public int animFramesSkipped;
        public Vector2 animFrame; //current xy pos in spritesheet described by gameObj

        public bool moving;
        public int texNum;
        public bool Active;
        public bool Visible;
        public bool destroying;

        public float bob;
        /// <summary>
        /// Random source for the texture and start-frame picks; the first constructor creates its
        /// own Random.
        /// </summary>
        private Random rn;

        public GameElement(GameObj gameObj, Vector2 pos)
        {
            texNum = 0;
            this.rn = new Random();

            this.pos = pos;
            this.startpos = pos;
            setGameObj(gameObj);
            Active = true;
            Visible = true;
        }

        public GameElement(GameObj gameObj, Vector2 pos, Random rn)
        {
            texNum = 0;
            this.rn = rn;
            this.pos = pos;
            this.startpos = pos;
            setGameObj(gameObj);
            Active = true;
            Visible = true;
        }

        public void setGameObj(GameObj gameObj)
        {
            this.gameObj = gameObj;
            // Only templates with more than one texture get a random texNum; otherwise texNum
            // stays 0.
            if (this.gameObj.tex.Count() > 1)
                this.texNum = rn.Next(this.gameObj.tex.Count());

            animated = gameObj.animated;
            animating = animated;
            animationDone = false;
            animCurrentRep = 0;
            animFramesSkipped = 0;
            animFrame = new Vector2(0, 0);
            // Picks a random frame-skip count and a random cell within the sheet's animFrames
            // columns and rows.
            if (gameObj.randomstartframe)
            {
                animFramesSkipped = rn.Next(gameObj.animFrameSkip);
                animFrame = new Vector2(rn.Next((int)gameObj.animFrames.X), rn.Next((int)gameObj.animFrames.Y));
            }

            bob = gameObj.bob;

            movenum = 0;
            // startpos is reset to the current position, so after destroy the new path is measured
            // from the shifted position.
            startpos = pos;
            move = new List<Vector2>();
            if (gameObj.move.Count() > 0)
            {
                for (int a = 0; a < gameObj.move.Count(); a++)
                {
                    move.Add(gameObj.move[a]);
                }
            }

            moveto = new List<Vector2>();
            if (gameObj.moveto.Count() > 0)
            {
                for (int a = 0; a < gameObj.moveto.Count(); a++)
                {
                    moveto.Add(gameObj.moveto[a]);
                }
            }
        }

        public bool collided(Vector2 o_pos, Vector2 o_size)
        {
            return this.gameObj.collided(this.pos, o_pos, o_size);
        }

        public bool collided(Vector2 o_pos, Vector2 o_size, List<Vector2> hp)
        {
            return gameObj.collided(this.pos, o_pos, o_size, hp);
        }

        public bool squareCollided(Vector2 o_pos, Vector2 o_size)
        {
            return this.gameObj.squareCollided(this.pos, o_pos, o_size);
        }

        public virtual void Update(Vector2 playerpos, int movedir) //without parameters works for non chaserbombs
        {
            Update(); //for nonmover only move things
        }


        public virtual void Update()
        {
            gameObj.Update(this);

            if (this.move.Count() > 0)
            {
                // Each frame adds the current leg's velocity. A leg ends only when pos exactly
                // equals startpos plus its moveto point, so the velocities must land on that point
                // exactly. For example, (2,0) reaches (10,0) in 5 frames, but (3,0) passes it and
                // the leg never advances.
                this.pos += this.move[this.movenum];

                if (this.moveto.Count() > 0)
                {
                    if (this.pos == (this.moveto[movenum] + this.startpos))
                    {
                        this.movenum++;
                        // After the last leg, a moveonce element stops by emptying move; any other
                        // element wraps movenum to 0 and runs the path again from the first leg.
                        if (this.movenum >= this.moveto.Count())
                        {
                            if (this.moveonce)
                            {
                                this.move.Clear();
                            }
                            else
                            {
                                this.movenum = 0; //loop
                            }
                        }
                    }
                }
            }
        }

        public void destroy()
        {
            if (gameObj.objOnDestroy != null) //change to obj that does something or just disipates out
            {
                // The offset is added before setGameObj, so the shifted position becomes the new
                // startpos.
                this.pos += gameObj.objOnDestroyOffset;
                this.setGameObj(gameObj.objOnDestroy);
                this.destroying = true;
            }
            else
            {
                // With no objOnDestroy, the element simply stops drawing and updating.
                this.Visible = false;
                this.Active = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch, float xoffset)
        {
            Draw(spriteBatch, xoffset, 0);
        }

        public void Draw(SpriteBatch spriteBatch, float xoffset, float yoffset)
        {
            if (this.Visible)
            {
                // Screen position is world position minus the camera offset: pos (1500,400) with
                // xoffset 1280 is drawn at (220,400).
                gameObj.Draw(spriteBatch, this, this.pos-new Vector2(xoffset, yoffset));
            }
        }
    }
}
