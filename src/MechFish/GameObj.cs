/*
 * Holds sprite data shared by on-screen instances, plus the logic that drives them. A GameObj
 * keeps textures, frame size, animation settings and hit points, while each GameElement passed to
 * Update and Draw carries its own frame, rep count and visibility. Update steps an element's frame
 * through a row-by-row sprite sheet and retires it once a destroying animation finishes, and Draw
 * cuts that frame out of the element's chosen texture. Collision runs a bounding-box test first,
 * then samples this object's texture alpha at probe points taken from the other object's
 * rectangle. ExpandingPanel scales and fades a texture about a fixed centre, one step per Draw
 * call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace MechFish
{
    public class GameObj
    {
        /// <summary>
        /// Index 0 comes from the constructor and is the texture sampled for collision. addTexture
        /// appends more, which Draw picks per element by texNum.
        /// </summary>
        public List<Texture2D> tex;
        /// <summary>
        /// Size of one frame: the whole texture for static objects, or the texture divided by the
        /// frame grid for animated ones.
        /// </summary>
        public Vector2 size;
        public string name;
        public int colResult; //0 no collision, 1 initial collision, 2 ongoing

        /// <summary>
        /// Probe points relative to the other object's top-left, filled by setHitPoints.
        /// </summary>
        public List<Vector2> hitPoint;

        public bool animated;
        /// <summary>
        /// Number of full passes through the sheet after which animation stops. A value of 0 or
        /// less loops forever.
        /// </summary>
        public int animReps;
        /// <summary>
        /// Number of Update calls skipped between frame advances. A value of 0 advances on every
        /// call.
        /// </summary>
        public int animFrameSkip;
        public Vector2 animFrames; //for animated ones - frames x, frames y
        public bool randomstartframe;

        public bool destroyOnCollision;

        public List<Vector2> move; //for movement - co-coordinates to move towards
        public List<Vector2> moveto; //for movement - where we end up interim
        public float bob; //amount of bobbing

        public GameObj objOnDestroy;
        public Vector2 objOnDestroyOffset;

        public GameObj(Game game, string spr_tex)
        {
            Texture2D texture = game.Content.Load<Texture2D>(spr_tex);
            name = spr_tex;
            tex = new List<Texture2D>();
            tex.Add(texture);
            size = new Vector2(texture.Width, texture.Height);

            hitPoint = new List<Vector2>();
            move = new List<Vector2>();
            moveto = new List<Vector2>();
        }

        public GameObj(Game game, string spr_tex, int animFramesX, int animFramesY, int animReps, int animFrameSkip)
        {
            Texture2D texture = game.Content.Load<Texture2D>(spr_tex);
            animated = true;
            name = spr_tex;
            tex = new List<Texture2D>();
            tex.Add(texture);
            this.animReps = animReps;
            this.animFrameSkip = animFrameSkip;
            this.animFrames = new Vector2(animFramesX, animFramesY);
            // For example, a 960x80 sheet with 12 by 1 frames gives 80x80 frames. Integer division
            // drops any remainder, and a zero frame count throws.
            size = new Vector2(texture.Width / animFramesX, texture.Height / animFramesY);
            randomstartframe = false;

            hitPoint = new List<Vector2>();
            move = new List<Vector2>();
            moveto = new List<Vector2>();
        }

        public void addTexture(Game game, string texname)
        {
            tex.Add(game.Content.Load<Texture2D>(texname));
        }

        public void setHitPoints(int[] h)
        {
            // h holds x,y pairs in a flat array, so its length must be even; an odd length makes
            // h[j + 1] go out of range.
            for (int j = 0; j < h.Length; j+=2)
                hitPoint.Add(new Vector2(h[j], h[j + 1]));
        }

        //fast check for collision - square, then more precise 
        //assuming this object is a square, and o object is not.
        //for actual game collision phase.
        public bool collided(Vector2 pos, Vector2 o_pos, Vector2 o_size)
        {
            // Six probes in the other object's space: the four corners plus the midpoints of its
            // left and right edges.
            List<Vector2> l1 = new List<Vector2>();
            Vector2 o_bv = o_size / 2.0f;

            //TL, BR, BL, TR
            l1.Add(new Vector2(0f,0f));
            l1.Add(o_size);
            l1.Add(new Vector2(0f, o_size.Y));
            l1.Add(new Vector2(o_size.X, 0f));

            //same_y, same_y+o_x
            l1.Add(new Vector2(0, o_bv.Y));
            l1.Add(new Vector2(o_size.X, o_bv.Y));

            return collided(pos, o_pos, o_size, l1);
        }

        //check for collision on an object with a square mask.
        //for testing purposes.
        public bool collided(Vector2 pos, Vector2 o_pos, Vector2 o_size, List<Vector2> hp)
        {
            bool result;
            result = false;
            // The cheap box overlap runs first, so pixel reads happen only when the boxes meet.
            if (squareCollided(pos, o_pos, o_size))
            {
                for (int i = 0; i < hp.Count; i ++)
                {
                    Vector2 point = hp[i] + o_pos;
                    // Bounds are strict, so a probe lying exactly on this object's edge is
                    // ignored.
                    if (point.X > pos.X && point.X < pos.X + size.X &&
                        point.Y > pos.Y && point.Y < pos.Y + size.Y)
                    {
                        Color[] testcolor = new Color[1];
                        // Reads one texel of tex[0] at the probe's position relative to this
                        // object. Any nonzero alpha counts as a hit, and the remaining probes are
                        // still checked.
                        tex[0].GetData<Color>(0,
                            new Rectangle((int)(point.X - pos.X), (int)(point.Y - pos.Y), 1, 1),
                            testcolor, 0, 1);
                        if (testcolor[0].A > 0)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        public bool squareCollided(Vector2 pos, Vector2 o_pos, Vector2 o_size)
        {
            // Overlap is strict on both axes, so boxes that only touch do not collide. For
            // example, this at x 0 with width 10 and the other at x 10 gives 10 > 10, which is
            // false.
            return (pos.X + size.X > o_pos.X && pos.X < o_pos.X + o_size.X &&
                pos.Y + size.Y > o_pos.Y && pos.Y < o_pos.Y + o_size.Y);
        }

        public void Update(GameElement el)
        {
            //if animating, update animation frame
            if (el.animating)
            {
                // With animFrameSkip 2, the frame advances on every third call.
                if (el.animFramesSkipped < animFrameSkip)
                    el.animFramesSkipped = el.animFramesSkipped + 1;
                else
                {
                    el.animFramesSkipped = 0;
                    // Frames run left to right, then wrap to the next row. A wrap past the last
                    // row completes one rep.
                    el.animFrame.X += 1;
                    if (el.animFrame.X >= animFrames.X)
                    {
                        el.animFrame.X = 0;
                        el.animFrame.Y += 1;
                        if (el.animFrame.Y >= animFrames.Y)
                        {
                            el.animFrame.Y = 0;
                            if (animReps > 0) //if animation has a set number of reps
                            {
                                el.animCurrentRep += 1; //and it is done this rep
                                if (el.animCurrentRep >= animReps) //and we're done
                                {
                                    el.animCurrentRep = 0;
                                    el.animating = false; //stop it.
                                    el.animationDone = true;
                                    el.animFrame = animFrames; //show blank spot
                                }
                            }
                        }
                    }
                }
            }

            //if destroying, check if done, remove if so
            if (el.destroying)
            {
                // A destroying element disappears only after its animation finishes its reps. With
                // animReps 0, animationDone is never set here, so such an element is never retired
                // this way.
                if (el.animationDone)
                {
                    el.Visible = false;
                    el.Active = false;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameElement el, Vector2 pos)
        {
            // Animated elements use a frame-sized source rectangle at animFrame times size. Other
            // elements draw the whole texture unscaled at pos.
            if (el.animated)
                spriteBatch.Draw(tex[el.texNum],
                new Rectangle((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y),
                new Rectangle((int)(el.animFrame.X * size.X), (int)(el.animFrame.Y * size.Y),
                    (int)size.X, (int)size.Y),
                   Color.White);
            else
                spriteBatch.Draw(tex[el.texNum],
                    pos,
                    Color.White);
        }
    }

    /// <summary>
    /// Scales a texture about the centre of its target rectangle, between a base fraction and full
    /// size, with alpha following the same fraction.
    /// </summary>
    class ExpandingPanel : GameComponent
    {
        float x, y, width, height;
        float basepercent, percent, percentplus;
        /// <summary>
        /// Centre of the full-size rectangle, fixed so growth and shrinking stay centred.
        /// </summary>
        float cx, cy;
        Texture2D tex;
        SpriteBatch spriteBatch;

        public ExpandingPanel(Game game, Texture2D tex, float x, float y, float width, float height, float percent, float percentplus)
            : base(game)
        {
            spriteBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
            this.tex = tex;
            this.x = x; this.y = y; this.width = width; this.height = height;
            basepercent = percent; this.percent = percent;
            this.percentplus = percentplus;
            cx = x + width / 2f; cy = y + height / 2f;
        }

        public void Reset()
        {
            // Returns to the starting size without drawing.
            percent = basepercent;
        }

        public bool Draw()
        {
            bool done = false;
            // Grows by percentplus per call and clamps at 1, so base 0 with step 0.05 reaches full
            // size after about 20 calls. It keeps drawing at full size after that and returns true
            // each time.
            percent += percentplus;
            if (percent >= 1f)
            {
                done = true;
                percent = 1f;
            }

            // For example, width 200 at 0.5 gives a rectangle 100 wide starting 50 left of cx. The
            // float Color constructor clamps each channel to 0 to 1, so the colour is white and
            // alpha equals percent.
            spriteBatch.Draw(tex, new Rectangle((int)(cx - width/2f * percent), (int)(cy - height/2f * percent),
                (int)(width * percent), (int)(height * percent)),
                new Color(255f,255f,255f,percent));

            return done;
        }

        public bool DrawOut()
        {
            bool done = false;
            // Mirror of Draw: shrinks by percentplus and returns true once back at basepercent.
            percent -= percentplus;
            if (percent <= basepercent)
            {
                done = true;
                percent = basepercent;
            }

            spriteBatch.Draw(tex, new Rectangle((int)(cx - width/2f * percent), (int)(cy - height/2f * percent),
                (int)(width * percent), (int)(height * percent)),
                new Color(255f, 255f, 255f, percent));

            return done;
        }
    }
}
