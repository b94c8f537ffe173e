/*
 * Keeps a vibration strength and remaining duration for each of the two gamepad motors and
 * re-sends both values to one stored controller on every Update. A rumble request raises strength
 * and duration separately, each to the larger of the old and new values. Update counts each
 * duration down by one per call and silences that motor once it drops below one.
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
    public class RumblePad : GameComponent
    {
        float leftstrength, rightstrength;
        float lefttime, righttime;
        /// <summary>
        /// Set by whichever RumbleLow or RumbleHigh call came last; Update and Clear send to this
        /// index.
        /// </summary>
        PlayerIndex pi;

        public RumblePad(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Example: a time of 3 lasts three Update calls (3 to 2, 2 to 1, then 1 to 0), and the
            // last step zeroes the strength.
            if (lefttime>0)
            {
                lefttime--;
                if (lefttime<1)
                {
                    leftstrength=0;
                    lefttime=0;
                }    
            }

            if (righttime > 0)
            {
                righttime--;
                if (righttime < 1)
                {
                    rightstrength = 0;
                    righttime = 0;
                }
            }

            GamePad.SetVibration(pi, leftstrength, rightstrength);
            base.Update(gameTime);
        }

        public void RumbleLow(PlayerIndex pi,float time,float strength)
        {
            this.pi=pi;
            // Because strength and time are maxed separately, a weaker request with a longer time
            // keeps the stronger level for the longer time.
            if (strength > leftstrength)
            {
                leftstrength = strength;
            }
            if (time > lefttime)
            {
                lefttime = time;
            }
            GamePad.SetVibration(pi, leftstrength, rightstrength);
        }

        public void RumbleHigh(PlayerIndex pi, float time, float strength)
        {
            this.pi = pi;
            if (strength > rightstrength)
            {
                rightstrength = strength;
            }
            if (time > righttime)
            {
                righttime = time;
            }
            GamePad.SetVibration(pi, leftstrength, rightstrength);
        }

        public void Clear()
        {
            leftstrength = 0;
            rightstrength = 0;
            lefttime = 0;
            righttime = 0;
            GamePad.SetVibration(pi, leftstrength, rightstrength);
        }
    }
}
