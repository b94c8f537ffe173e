/*
 * Scene classes for the game's screens, built on the framework's drawable components. Scene pulls
 * the shared audio, sprite batch, player and game info from the service container, and hides and
 * disables itself until Show is called. HighScoreList draws the stored score table over a
 * background. PopupMenu grows a background panel and its item panels in Draw, and only once the
 * flags Draw sets show both are loaded does Update read keyboard and gamepad input to move the
 * selection. FadeOut makes Draw run the shrink-out sequence, which ends in reset and Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MechFish
{
    /// <summary>
    /// One menu entry: an animated panel for the unselected look, a plain texture drawn at loc when
    /// selected, and the string the menu reports while this entry is highlighted.
    /// </summary>
    class MenuItem
    {
        public ExpandingPanel b_tex;
        public Texture2D bs_tex;
        public string retval;
        public Vector2 loc;

        public MenuItem(Game game, float x, float y, float w, float h, Texture2D b_tex, Texture2D bs_tex, string retval)
        {
            this.loc = new Vector2(x, y);

            this.b_tex = new ExpandingPanel(game, b_tex, x, y, w, h, 0.1f, 0.1f);
            
            this.bs_tex = bs_tex;

            this.retval = retval;
        }

        public void Reset()
        {
            this.b_tex.Reset();
        }
    }
    /// <summary>
    /// Base for every screen; subclasses draw through the shared spriteBatch and are switched on
    /// and off with Show, Hide and Pause.
    /// </summary>
    public class Scene : DrawableGameComponent
    {
        // These are all the services we grab access to
        protected GameInfo gameInfo;
        protected AudioEngine audioEngine;
        protected WaveBank waveBank;
        protected SoundBank soundBank;
        protected Texture2D b_a, b_b, b_y;
        public PlayerInfo playerInfo;

        public SpriteBatch spriteBatch;
        public Color backColor;
        public SpriteFont dispfont_lg;
        
        /// <summary>
        /// GetService returns null for a type that was never registered, so a missing service only
        /// fails later, when the field is first used.
        /// </summary>
        public Scene(Game game)
            : base(game)
        {
            // Grab services and store them.
            audioEngine = (AudioEngine)Game.Services.GetService(typeof(AudioEngine));
            waveBank = (WaveBank)Game.Services.GetService(typeof(WaveBank));
            soundBank = (SoundBank)Game.Services.GetService(typeof(SoundBank));
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            playerInfo = (PlayerInfo)Game.Services.GetService(typeof(PlayerInfo));
            gameInfo = (GameInfo)Game.Services.GetService(typeof(GameInfo));
            b_a = game.Content.Load<Texture2D>("b_a");
            b_b = game.Content.Load<Texture2D>("b_b");
            b_y = game.Content.Load<Texture2D>("b_y");

            backColor = Color.Black;
            dispfont_lg = game.Content.Load<SpriteFont>("sf_dispfont_lg");
            
            // Every scene starts invisible and disabled; the game must call Show before it is
            // drawn or updated.
            this.Hide();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        // Custom methods
        public virtual void Hide()
        {
            this.Visible = false;
            this.Enabled = false;
        }
        public virtual void Show()
        {
            this.Visible = true;
            this.Enabled = true;
        }
        /// <summary>
        /// Only stops Update; Visible stays true, so the scene is still drawn, frozen.
        /// </summary>
        public virtual void Pause()
        {
            this.Enabled = false;
        }
    }
    /// <summary>
    /// Full-screen high-score table; bforback picks the prompt shown under it.
    /// </summary>
    public class HighScoreList : Scene
    {
        private Color tcolor;
        private Texture2D bg, bg_clipboard;
        public bool bforback;

        public HighScoreList(Game game, bool bforback)
            : base(game)
        {

            this.bg = game.Content.Load<Texture2D>("bg_levellistbg");
            this.bg_clipboard = game.Content.Load<Texture2D>("bg_clipboard");
            this.bforback = bforback;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        /// <summary>
        /// Uses the shared batch without Begin or End, so the caller must already have begun it
        /// before this component draws.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // draw all my items
            this.spriteBatch.Draw(this.bg, new Rectangle(0, 0, 1280, 720), Color.White);

            this.spriteBatch.Draw(this.bg_clipboard, new Vector2(390, 28), Color.White);

            this.spriteBatch.DrawString(this.dispfont_lg, "High Scores:", new Vector2(580, 225), Color.SlateGray);

            // The score is drawn three times, each pixel apart, white, then black, then gray, so
            // the gray text on top gets a light and a dark edge.
            this.spriteBatch.DrawString(this.dispfont_lg,
                "Game Score: " + this.playerInfo.score,
                new Vector2(999, 89),
                Color.White);

            this.spriteBatch.DrawString(this.dispfont_lg,
                "Game Score: " + this.playerInfo.score,
                new Vector2(1001, 91),
                Color.Black);

            this.spriteBatch.DrawString(this.dispfont_lg,
                "Game Score: " + this.playerInfo.score,
                new Vector2(1000, 90),
                Color.Gray);

            // Ten rows at 25 pixel steps, row 0 at y 275 and row 9 at y 500; highScore and
            // highScoreName need at least ten entries each.
            for (int i = 0; i < 10; i++)
            {

                // show highscore
                this.tcolor = Color.Black;
                // The row of a score just earned this game is drawn in dark red instead of black.
                if (this.playerInfo.newhighscore && this.playerInfo.newhighscorenum == i)
                {
                    this.tcolor = Color.DarkRed;
                }
                // A score of zero or less counts as an empty slot and shows dashes in both
                // columns.
                if (this.gameInfo.highScore[i] > 0)
                {
                    this.spriteBatch.DrawString(this.dispfont_lg,
                        "" + this.gameInfo.highScore[i],
                        new Vector2(525, 275 + (25 * i)),
                        this.tcolor);
                    this.spriteBatch.DrawString(this.dispfont_lg,
                        this.gameInfo.highScoreName[i],
                        new Vector2(625, 275 + (25 * i)),
                        this.tcolor);
                }
                else
                {
                    this.spriteBatch.DrawString(this.dispfont_lg,
                        "--",
                        new Vector2(525, 275 + (25 * i)),
                        this.tcolor);
                    this.spriteBatch.DrawString(this.dispfont_lg,
                        "--",
                        new Vector2(625, 275 + (25 * i)),
                        this.tcolor);
                }

                // True shows the B button with "back"; false shows the A button with "to
                // continue...".
                if (this.bforback)
                {
                    this.spriteBatch.Draw(this.b_b, new Vector2(625, 602), Color.White);
                    this.spriteBatch.DrawString(dispfont_lg, "back",
                                        new Vector2(660, 600),
                                        Color.DarkRed);
                }
                else
                {
                    this.spriteBatch.Draw(this.b_a, new Vector2(625, 602), Color.White);
                    this.spriteBatch.DrawString(dispfont_lg, "to continue...",
                                        new Vector2(660, 600),
                                        Color.DarkGreen);
                }
            }
            base.Draw(gameTime);
        }
    }
    /// <summary>
    /// Modal menu with two item sets; hideResume picks which one is shown.
    /// </summary>
    public class PopupMenu : Scene
    {
        // Variables I need to get
        public bool hideResume;

        // Private props
        private List<MenuItem> menuItems;
        /// <summary>
        /// Items without a resume entry, used when hideResume is true; menuItems is pointed at one
        /// of these two lists each frame in Draw.
        /// </summary>
        private List<MenuItem> menuItemsHideResume;
        private List<MenuItem> menuItemsInGame;
        private ExpandingPanel bg_tex;
        /// <summary>
        /// Column x, the y for the next added item, item width, item height and the gap between
        /// items.
        /// </summary>
        private float mx, my, mw, mh, msp;
        public int selected;
        private bool leftstickreleased;
        /// <summary>
        /// Update frames left before the selection may move again while input stays held.
        /// </summary>
        private int leftstickreleasedtimer;
        /// <summary>
        /// The player index that last moved the selection; its pad state is read as padOldState.
        /// </summary>
        private PlayerIndex laststickparsed;
        /// <summary>
        /// Draw sets these from the bools the panels return; Update ignores input until both load
        /// flags are true, and DrawOut hides the menu once the background is gone.
        /// </summary>
        private bool bgfullyloaded;
        private bool mifullyloaded;
        private bool bgfullygone;
        private bool mifullygone;
        public bool fading;
        private GameTime sticktime;
        public string retval;
        /// <summary>
        /// Set by Draw to the highlighted item's string once items are loaded, and cleared to empty
        /// at the start of each such Draw.
        /// </summary>
        private PlayerIndex lastplayerindex;

        public PopupMenu(Game game)
            : base(game)
        {
            this.backColor = Color.Gray;
            
            this.mx = 490;
            this.mw = 300;
            this.mh = 40;
            this.msp = 32;

            this.menuItemsInGame = new List<MenuItem>();
            this.menuItemsHideResume = new List<MenuItem>();
            this.menuItems = new List<MenuItem>();

            // fill in items that reference content
            // MUST BE DONE HERE FOR DRAWS, IT WONT BE ADDED LATER (OTHERWISE WE NEED TO LOAD MEMORY DURING LEVELS
            this.my = 222;
            // Items stack down from y 222 in 72 pixel steps (height 40 plus gap 32): 222, 294,
            // 366, 438.
            AddItemInGame(game, "ResumeGame");
            AddItemInGame(game, "StartNewGame");
            AddItemInGame(game, "ControlHelp");
            AddItemInGame(game, "AbortGame");
            // my goes back to 222 so the second set takes the same four slots as the first.
            this.my = 222;
            AddItemHideResume(game, "StartNewGame");
            AddItemHideResume(game, "HighScores");
            AddItemHideResume(game, "ControlHelp");
            AddItemHideResume(game, "ExitGame");

            // Set variables to defaults
            this.selected = 0;
            this.retval = "";
            this.leftstickreleased = false;
            this.bgfullyloaded = false;
            this.mifullyloaded = false;
            this.bgfullygone = false;
            this.mifullygone = false;
            this.fading = false;

            // Load all required panels
            this.bg_tex = new ExpandingPanel(game,
                game.Content.Load<Texture2D>("bg_popupmenu"), 430, 130, 420, 460, 0.1f, 0.05f);
        }

        public override void Initialize()
        {
            base.Initialize();

        }

        public override void Update(GameTime gameTime)
        {
            // After a move the timer is 15, so a held input moves the selection again after 15
            // Update calls.
            if (this.leftstickreleasedtimer > 0)
            {
                this.leftstickreleasedtimer--;
                if (this.leftstickreleasedtimer == 0)
                {
                    // set to started state
                    this.leftstickreleased = true;
                }
            }

            // Update the menu

            if (this.bgfullyloaded && this.mifullyloaded)
            { // this just checks the bg is fully loaded before releasing controls

                // Fetch the new state of the controller
                GamePadState padNewState = GamePad.GetState(this.playerInfo.playerIndex);
                // Not last frame's input: this is the current state of the pad that made the last
                // move, used to notice that pad's stick has been let go.
                GamePadState padOldState = GamePad.GetState(this.laststickparsed);
                KeyboardState keys = Keyboard.GetState();

                // Math.Sign gives -1, 0 or 1, so any stick tilt counts as a full step.
                int leftStickDirection = Math.Sign(padNewState.ThumbSticks.Left.Y), oldLeftStickDirection = Math.Sign(padOldState.ThumbSticks.Left.Y);

                // direction -1 is down
                // direction 1 is up

                // some pretty logic to reset the last direction controlled by d pad?
                if (oldLeftStickDirection == 0)
                {
                    if (!keys.IsKeyDown(Keys.Down) && !keys.IsKeyDown(Keys.Up))
                    {
                        // check it isnt the d pad
                        if ((padOldState.DPad.Down == ButtonState.Released)
                            && (padOldState.DPad.Up == ButtonState.Released))
                        {
                            leftstickreleased = true;
                        }
                    }
                }
                
                if (this.leftstickreleased)
                {
                    // Any stick tilt, arrow key or d-pad press starts one move and restarts the
                    // 15-frame delay.
                    if ((leftStickDirection != 0
                        || keys.IsKeyDown(Keys.Down)
                        || keys.IsKeyDown(Keys.Up))
                        || (padNewState.DPad.Down == ButtonState.Pressed
                        || padNewState.DPad.Up == ButtonState.Pressed))
                    {
                        bool parsed = false;
                        this.sticktime = gameTime;
                        this.laststickparsed = this.playerInfo.playerIndex;
                        this.leftstickreleased = false;
                        this.leftstickreleasedtimer = 15;

                        // now do the hard bit
                        // Control your selections
                        if (keys.IsKeyDown(Keys.Down) || padNewState.DPad.Down == ButtonState.Pressed)
                        {
                            //down on keyboard
                            selected = selected + 1;
                        }
                        parsed = true;
                        // Control your selections
                        if (keys.IsKeyDown(Keys.Up) || padNewState.DPad.Up == ButtonState.Pressed)
                        {
                            //up on keyboard
                            selected = selected - 1;
                        }
                        parsed = true;
                        // Stick up (1) lowers the index, moving the highlight up; with selected 2
                        // and the stick up, selected becomes 1.
                        this.selected = this.selected - leftStickDirection;
                        if (leftStickDirection != 0)
                        {
                            parsed = true;
                        }

                        // Now put watch parameters in place
                        int minval = 0;
                        // Clamped to the current list; with four items the range is 0 to 3, so
                        // Down at 3 gives 4, is set back to 3, and parsed goes false.
                        int maxval = this.menuItems.Count() - 1;
                        if (this.selected < minval)
                        {
                            this.selected = minval;
                            parsed = false;
                        }
                        if (this.selected > maxval)
                        {
                            this.selected = maxval;
                            parsed = false;
                        }
                        // The cue only plays when the move stayed inside the list, so pressing
                        // past either end is silent.
                        if (parsed)
                        {
                            soundBank.PlayCue("GetCrate");
                        }



                    }
                }
            }
            base.Update(gameTime);
        }


        /// <summary>
        /// Loads the "b_" and "bs_" textures named after retval, places the item at the current my
        /// and moves my down by mh + msp.
        /// </summary>
        public void AddItemInGame(Game game, string retval)
        {
            Texture2D tb_tex = game.Content.Load<Texture2D>("b_" + retval);
            Texture2D tbs_tex = game.Content.Load<Texture2D>("bs_" + retval);
            menuItemsInGame.Add(new MenuItem(game, this.mx, this.my, this.mw, this.mh, tb_tex, tbs_tex, retval));
            my += mh + msp;
        }

        public void AddItemHideResume(Game game, string retval)
        {
            Texture2D tb_tex = game.Content.Load<Texture2D>("b_" + retval);
            Texture2D tbs_tex = game.Content.Load<Texture2D>("bs_" + retval);
            menuItemsHideResume.Add(new MenuItem(game, this.mx, this.my, this.mw, this.mh, tb_tex, tbs_tex, retval));
            my += mh + msp;
        }

        public void FadeOut()
        {
            this.fading = true;
        }
        public override void Hide()
        {
            base.Hide();
        }
        /// <summary>
        /// Draw drives the animation state: Update depends on the load flags set here, and retval
        /// is only filled in here.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (this.fading)
            {
                DrawOut();
            }
            else
            {

                // The background's Draw result is stored every frame; items are drawn only once it
                // reports true.
                this.bgfullyloaded = this.bg_tex.Draw();
                if (this.bgfullyloaded)
                {
                    // reset return value
                    this.retval = "";

                    // assigning menu items
                    if (this.hideResume)
                    {
                        this.menuItems = this.menuItemsHideResume;
                    }
                    else
                    {
                        this.menuItems = this.menuItemsInGame;
                    }
                    // Fill in the rest
                    for (int i = 0, l = this.menuItems.Count(); i < l; i++)
                    {
                        // The highlighted item is drawn with its selected texture only after the
                        // items report loaded; until then it animates like the others.
                        if (this.selected == i && this.mifullyloaded)
                        {
                            // If Im selected...
                            this.spriteBatch.Draw(this.menuItems[i].bs_tex, this.menuItems[i].loc, Color.White);
                            this.retval = this.menuItems[i].retval;
                        }
                        else
                        {
                            // Each unselected item overwrites mifullyloaded, so the flag holds the
                            // result of the last unselected item drawn this frame.
                            this.mifullyloaded = this.menuItems[i].b_tex.Draw();
                        }
                    }
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Shrink-out in two stages: the items first, with the background still drawn normally,
        /// then the background.
        /// </summary>
        public void DrawOut()
        {
            if (!this.mifullygone)
            {
                for (int i = 0; i < this.menuItems.Count; i++)
                {
                    // As in Draw, the flag keeps only the last item's result.
                    this.mifullygone = this.menuItems[i].b_tex.DrawOut();
                }
                this.bg_tex.Draw();
                
            }
            else
            {
                this.bgfullygone = this.bg_tex.DrawOut();
            }

            // Once the background reports gone, everything is reset and the menu hides itself.
            if (this.bgfullygone)
            {
                this.reset();
            }   
            
        }

        /// <summary>
        /// Returns the panels and flags to their starting state and hides the menu; selected is
        /// kept, so the menu reopens on the last highlighted item.
        /// </summary>
        public void reset()
        {
            // reset the inbuts to false
            this.bg_tex.Reset();
            for (int i = 0; i < this.menuItems.Count; i++)
            {
                this.menuItems[i].Reset();
            }
            this.bgfullyloaded = false;
            this.mifullyloaded = false;
            this.bgfullygone = false;
            this.mifullygone = false;
            this.fading = false;


            this.Hide();
        }
    }

}
