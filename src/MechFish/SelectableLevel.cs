/*
 * Represents one entry on a level-selection screen. The constructor loads the card background, the
 * connector, the lock and completed overlays and the level's picture. Draw stacks them at a given
 * position with an alpha chosen by the caller. The lock overlay depends on the unlocked argument;
 * the completed overlay depends on the completed field and is left off when possibleNewGame is
 * true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MechFish
{
    public class SelectableLevel : DrawableGameComponent
    {
        public Texture2D bg;
        public Texture2D bgc;
        public string name;
        public string set;
        public string unlocktext;
        public Texture2D pic;
        public Texture2D levelLocked;
        public Texture2D levelCompleted;
        /// <summary>
        /// completed is a public field that nothing in this class sets, so its value comes from the
        /// code that uses the level.
        /// </summary>
        public bool completed;
        public bool connectToNext;
        public SelectableLevel(Game game, int levelNum, string set, string name, string picname, string unlocktext, bool connectToNext)
            : base(game)
        {
            levelLocked=game.Content.Load<Texture2D>("bg_levelLocked");
            levelCompleted = game.Content.Load<Texture2D>("bg_levelCompleted");

            bg=game.Content.Load<Texture2D>("bg_selectablelevel");
            bgc = game.Content.Load<Texture2D>("bg_selectableLevelConnector");
            this.name=name;
            this.set = set;
            this.unlocktext = unlocktext;
            this.connectToNext = connectToNext;
            // An empty picname loads a default picture instead.
            if (picname == "")
                picname = "bg_leveldefaultpic";
            pic = game.Content.Load<Texture2D>(picname);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch, int x, int y, float a, bool possibleNewGame, bool unlocked)
        {
            // The alpha a is applied to the card, the picture and both overlays.
            spriteBatch.Draw(bg, new Vector2(x, y), new Color(255, 255, 255, a));
            // The connector is drawn at a fixed .25 alpha whatever a is, offset (100,200) from the
            // card.
            if(connectToNext)
                spriteBatch.Draw(bgc, new Vector2(x+100, y+200), new Color(255, 255, 255, .25f));
            spriteBatch.Draw(pic, new Vector2(x + 30, y + 30), new Color(255, 255, 255, a));

            // Both overlays use the picture's position (x+30, y+30) and are drawn after it, so
            // they cover it.
            if (!unlocked) //level not unlocked
                spriteBatch.Draw(levelLocked, new Vector2(x + 30, y + 30), new Color(255, 255, 255, a));
            
            if (completed&&!possibleNewGame) //level completed and not a new game
                spriteBatch.Draw(levelCompleted, new Vector2(x + 30, y + 30), new Color(255, 255, 255, a));
                
        }
    }
}
