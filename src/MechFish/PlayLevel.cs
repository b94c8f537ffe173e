/*
 * Runs one side-scrolling level: the player's fish is kept in screen coordinates while every level
 * element, mine, missile and bubble lives in world coordinates, and globalX (the world X of the
 * screen's left edge) converts between the two. Update reads the pad and keyboard, moves the fish
 * through its jump, float and dive states, moves the fixed projectile pools, calls
 * handleCollisions, then updates each placed element and bubble. Draw paints the same state in
 * layers. Obj and El fill the template list obj and the placed list el; El always uses the
 * template added last, so each Obj call must come before the El calls that place it. levelSongName
 * must be set before Initialize, which fetches that cue.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;

namespace MechFish
{
    /// <summary>
    /// Scene for one playable level. Scroll position, pools, cooldowns and player motion state are
    /// all fields, shared between Update, handleCollisions and Draw.
    /// </summary>
    public class PlayLevel : Scene
    {
        /// <summary>
        /// Cooldown in frames between player missile shots; the right trigger is ignored until
        /// missiletimer counts back to zero.
        /// </summary>
        private const int missiletimerdefault = 15;
        /// <summary>
        /// Base cooldown between enemy missiles, cut by 10 per counted active deathfish, capped at
        /// five. For example, if the third counted fish fires, the cooldown is 100 - 10 * 3 = 70
        /// frames.
        /// </summary>
        private const int dmissiletimerdefault = 100;
        /// <summary>
        /// Size of the player missile pool; missilenum wraps after slot 4 to match it.
        /// </summary>
        private const int maxmissiles = 5;
        /// <summary>
        /// Sizes both the dropped-mine pool and the enemy missile pool; bombnum and dmissilenum
        /// wrap after slot 9 to match it.
        /// </summary>
        private const int maxdmissiles = 10;

        /// <summary>
        /// Level number as used here: 0 keeps lives from being spent and shows the infinity icon,
        /// and 8 blocks firing missiles.
        /// </summary>
        protected int lnum;
        public string unlocktext;

        /// <summary>
        /// playerObj_f is built in the constructor and assigned to playerObj by Initialize;
        /// playerObj supplies the size and hit points for player collisions and is put back onto
        /// playerEl on respawn.
        /// </summary>
        private GameObj playerObj, playerObj_f;

        //different gameobjs for level elements...
        private GameObj bubble;
        /// <summary>
        /// Template for mines the player drops, with a four-texture explosion shown when one is
        /// destroyed.
        /// </summary>
        private GameObj bomb;
        /// <summary>
        /// missile_f is used for player missiles and for the initial enemy missile slots; missile_r
        /// is the template for missiles fired by deathfish.
        /// </summary>
        private GameObj missile_f, missile_r;
        /// <summary>
        /// Two cloud templates; each cloud slot picks one at random when placed or recycled.
        /// </summary>
        private GameObj[] cloud;

        //state of clouds in this level...
        protected bool drawClouds;

        /// <summary>
        /// The player's element. Its pos is in screen coordinates, so collision checks add globalX
        /// to it.
        /// </summary>
        private GameElement
            playerEl;
       
        private Texture2D bg_water;
        /// <summary>
        /// Optional full-screen backdrop; Draw skips it while it is null.
        /// </summary>
        protected Texture2D bgPic;
        private Texture2D playerLives, infinity;
        private Texture2D popup_deathfishahead;
        private Texture2D popup_chasermineahead;


        /// <summary>
        /// X is the fish's horizontal speed relative to the scroll, clamped to minspeed..maxspeed
        /// (-3..5). Y is the vertical speed (3) used for stick and arrow-key movement.
        /// </summary>
        private Vector2 fishspeed;
        /// <summary>
        /// Motion states. Jumping runs a rising-then-falling arc above the water, floating eases
        /// the fish back after the jump ends, and diving pushes it down after a right-stick flick.
        /// </summary>
        private bool jumping, diving, floating;
        /// <summary>
        /// Per-frame vertical velocities for the three states. Each one shrinks by its resist value
        /// every frame, so a jump of strength 15 and resist 0.4 goes from +15 to -15 in about 75
        /// frames and ends near the height it started at.
        /// </summary>
        private float jumpoffset, diveoffset,floatoffset, initialdiveoffset;
        private float jumpstrength, divestrength, floatstrength;
        private float jumpresist, diveresist, floatresist;
        /// <summary>
        /// Horizontal offset of the tiled water strip. It moves opposite to the scroll and wraps by
        /// 1280 once it reaches -1280.
        /// </summary>
        private float wateroffset;
        /// <summary>
        /// World scroll per frame. It is normally baseglobalspeed (5); while the fish is pinned at
        /// a screen edge it becomes 5 + fishspeed.X. For example, pinned at X 0 with fishspeed.X -3
        /// gives 2.
        /// </summary>
        private float speed;
        /// <summary>
        /// Rest value that fishspeed.X drifts back to by 0.25 per frame while the left stick X
        /// reads exactly zero.
        /// </summary>
        private float basespeed;
        private float minspeed;
        private float maxspeed;
        private float baseglobalspeed;
        /// <summary>
        /// Depth factor that scales dive strength. At Y 350 it is (340 + 10) / 360 ≈ 0.97; at Y 650
        /// it is (340 - 290) / 360 ≈ 0.14, so dives started deep are much weaker.
        /// </summary>
        private float wateraltitude;
        /// <summary>
        /// Phase advanced 0.06 per frame. Draw feeds it to Math.Sin for the water bob of ±10 pixels
        /// and for element bobbing.
        /// </summary>
        private float waterWave;
        /// <summary>
        /// World X of the left screen edge. It grows by (int)speed, so with speed 5.5 it moves 5
        /// pixels while the water moves 5.5.
        /// </summary>
        private int globalX;
        /// <summary>
        /// obj holds templates and el holds placed elements in world coordinates. Order in el
        /// matters: the chain-explosion scan only looks 16 indices each way, and skimmer and sinker
        /// mines change the element just before them.
        /// </summary>
        public List<GameObj> obj;
        public List<GameElement> el;
        /// <summary>
        /// Ring of 400 reusable bubble elements; nextbubble points at the slot to overwrite next.
        /// </summary>
        private GameElement[] bubbles;
        private GameElement[] bombs;
        private GameElement[] missiles;
        private GameElement[] dmissiles;
        /// <summary>
        /// Indexed [layer, column]: 5 layers by 3 columns. Higher layers scroll faster and draw
        /// larger.
        /// </summary>
        private GameElement[,] clouds;
        private int cloudcount, cloudlayers, cloudtypes;

        protected Color cloudColor;
       
        /// <summary>
        /// bombtimer is a 50-frame cooldown for dropping mines. bombnum is the next pool slot; it
        /// overwrites the oldest slot whether or not that mine is still active.
        /// </summary>
        private int bombtimer, bombnum;
        private int missiletimer, missilenum;
        private int dmissiletimer, dmissilenum;
        /// <summary>
        /// Horizontal speed stored per pool slot, set when that slot is launched.
        /// </summary>
        private float[] bombspeed;
        private float[] missilespeed, dmissilespeed;
        private float cloudspeed;
        /// <summary>
        /// Level messages, each paired by index with a world X trigger in gameTextX. Triggers are
        /// read in order, so they need to be ascending, and the lists must have the same count.
        /// </summary>
        protected List<string> gameText;
        protected List<Texture2D> popup;
        /// <summary>
        /// Arrays of 50 that mark entries already shown, so the popupText cue plays only the first
        /// time each message or popup appears; this caps the lists at 50 entries.
        /// </summary>
        protected bool[] gameTextDone, popupDone;
        protected List<float> gameTextX, popupX;
        private int gameTextCounter, popupCounter;
        /// <summary>
        /// World X the player must pass to finish the level. Once it lies within 640 pixels ahead
        /// of the player, scrolling stops and the fish moves across the screen instead.
        /// </summary>
        protected int endlevelX;
        /// <summary>
        /// Both flags are cleared at the start of each Update and set again during the element
        /// loop; Draw uses them to show a warning popup.
        /// </summary>
        private bool chaserahead=false;
        private bool deathfishahead = false;
        public RumblePad rumblePad;
        /// <summary>
        /// Count of deathfish seen with the enemy cooldown at zero during this frame's element
        /// loop. It scales the next cooldown.
        /// </summary>
        private int activedeathfish;
        public bool levelexit;

        /// <summary>
        /// Frames Update waits before anything runs: no input, no timer drain and no base.Update.
        /// </summary>
        private int startdelay;

        /// <summary>
        /// Scroll direction multiplier used in every horizontal move; Initialize sets it to 1.
        /// </summary>
        public int movedir;

        private int nextbubble, maxbubbles;

        /// <summary>
        /// One generator shared by cloud placement, bubble jitter, deathfish fire rolls and every
        /// element created through El.
        /// </summary>
        protected System.Random rn;

        /// <summary>
        /// World X positions for respawn, scanned from the end. They must be ascending for the scan
        /// to find the latest one reached.
        /// </summary>
        public List<int> checkpoints;
        public List<int> levelToUnlock;

        /// <summary>
        /// Tint for the back water layer; the translucent front layer is drawn separately in white.
        /// </summary>
        protected Color waterBGColor;

        /// <summary>
        /// Both start at -1, so the first Obj or El call gives index 0. objs is the index El reads
        /// the template from.
        /// </summary>
        protected int els, objs;

        protected Cue motorSoundLoop;
        protected Cue jumpMotorSoundLoop;

        protected string levelSongName;
        /// <summary>
        /// Set once the end of the level comes into view and never cleared here. After that, speed
        /// is no longer recomputed from edge pinning, so the arrow keys can change it.
        /// </summary>
        private bool reachingtheend;

        /// <summary>
        /// Loads shared assets, builds every fixed pool with inactive slots, sets the movement
        /// constants and starts both motor cues. Level content is added afterwards through Obj and
        /// El.
        /// </summary>
        public PlayLevel(Game game) : base(game)
        {
            rn=new Random();
            rumblePad = new RumblePad(game);
            // The time bonus drains by 0.15 per active frame, so 2000 reaches zero after about
            // 13,333 frames.
            playerInfo.timer = 2000.0f;
            // Score snapshot; Update subtracts it to show the score earned in this level.
            playerInfo.scoreBeforeLevel = playerInfo.score;
            els = -1;
            objs = -1;

            obj = new List<GameObj>();
            el = new List<GameElement>();

            dispfont_lg = game.Content.Load<SpriteFont>("sf_dispfont_lg");

            playerObj_f = new GameObj(game, "spr_playerblend");
            // Explosion shown when the player is destroyed, offset so it covers the fish sprite.
            playerObj_f.objOnDestroy = new GameObj(game, "ani_explosion", 4, 8, 1, 4);
            playerObj_f.objOnDestroyOffset = new Vector2(-75.0f, -30.0f);
            // Seventeen x,y pairs passed to setHitPoints; player collisions pass these through
            // playerObj.hitPoint to collided.
            playerObj_f.setHitPoints(new int[] { 34,12, 46,25, 58,24, 66,18, 72,7, 87,19, 103,22, 115,26,     124,35, 116,43, 102,46, 87,47, 73,52, 58,55, 48,46, 34,48, 38,33     });


            bg_water = game.Content.Load<Texture2D>("bg_water");

            playerLives = game.Content.Load<Texture2D>("spr_playerlives");
            infinity = game.Content.Load<Texture2D>("spr_infinity");

            popup_chasermineahead = game.Content.Load<Texture2D>("popup_chasermineahead");
            popup_deathfishahead = game.Content.Load<Texture2D>("popup_deathfishahead");

            //initialize checkpoints list...
            checkpoints = new List<int>();

            cloudlayers = 5;
            cloudcount = 3;
            cloudtypes = 2;
         
            cloudspeed = 75.0f;
            cloud = new GameObj[cloudtypes];
            cloud[0] = new GameObj(game, "bg_clouds1");
            cloud[1] = new GameObj(game, "bg_clouds2");

            clouds = new GameElement[cloudlayers, cloudcount];
            for (int j = 0; j < cloudcount; j++)
            {
                for (int i = 0; i < cloudlayers; i++)
                {
                    // Splits the 1280-wide screen into three 426-pixel columns, each shifted 200
                    // pixels left, and adds a random X inside the column. Y for layer i is 150 -
                    // 50i plus up to 50i, so layer 0 is always 150 (Next(0) returns 0) and layer 4
                    // ranges from -50 to 149.
                    clouds[i, j] = new GameElement(cloud[rn.Next(cloudtypes)], new Vector2((rn.Next(1280 / cloudcount)) + ((1280 / cloudcount) * j) - 200, (rn.Next(50 * i)) + 150 - (50 * i)));
                }
            }

            //death mine
            bomb = new GameObj(game, "spr_bomb");
            bomb.objOnDestroy = new GameObj(game, "ani_explosion_mine", 4, 4, 1, 3);
            bomb.objOnDestroy.addTexture(game, "ani_explosion_mine2");
            bomb.objOnDestroy.addTexture(game, "ani_explosion_mine3");
            bomb.objOnDestroy.addTexture(game, "ani_explosion_mine4");
            bomb.objOnDestroyOffset = new Vector2(-87.0f, -46.0f);

            // The mine pool uses maxdmissiles for its size, so it holds ten slots.
            bombs = new GameElement[maxdmissiles];
            bombspeed = new float[maxdmissiles];
            for (int i = 0; i < maxdmissiles; i++)
            {
                bombs[i] = new GameElement(bomb, new Vector2(0, 0));
                bombs[i].Visible = false;
                bombs[i].Active = false;
            }
            bombtimer = 0;
            bombnum = 0;

            //missiles
            missile_f = new GameObj(game, "ani_missile",12,1,0,1);
            missile_f.objOnDestroy = new GameObj(game, "ani_explosion_mine", 4, 4, 1, 3);
            missile_f.objOnDestroy.addTexture(game, "ani_explosion_mine2");
            missile_f.objOnDestroy.addTexture(game, "ani_explosion_mine3");
            missile_f.objOnDestroy.addTexture(game, "ani_explosion_mine4");
            missile_f.objOnDestroyOffset = new Vector2(-87.0f, -46.0f);

            missile_r = new GameObj(game, "ani_missilereverse",12,1,0,1);
            missile_r.objOnDestroy = new GameObj(game, "ani_explosion_mine", 4, 4, 1, 3);
            missile_r.objOnDestroy.addTexture(game, "ani_explosion_mine2");
            missile_r.objOnDestroy.addTexture(game, "ani_explosion_mine3");
            missile_r.objOnDestroy.addTexture(game, "ani_explosion_mine4");
            missile_r.objOnDestroyOffset = new Vector2(-87.0f, -46.0f);

            missiles = new GameElement[maxmissiles];
            missilespeed = new float[maxmissiles];
            dmissiles = new GameElement[maxdmissiles];
            dmissilespeed = new float[maxdmissiles];

            for (int i = 0; i < maxmissiles; i++)
            {
                missiles[i] = new GameElement(missile_f, new Vector2(0, 0));
                missiles[i].Visible = false;
                missiles[i].Active = false;
            }
            missiletimer = 0;
            missilenum = 0;

            for (int i = 0; i < maxdmissiles; i++)
            {
                // Enemy slots start with the forward template; firing replaces the whole element
                // with one built from missile_r.
                dmissiles[i] = new GameElement(missile_f, new Vector2(0, 0));
                dmissiles[i].Visible = false;
                dmissiles[i].Active = false;
            }
            dmissiletimer = 0;
            dmissilenum = 0;


            //game text setup...
            gameText = new List<string>();
            gameTextX= new List<float>();
            gameTextDone= new bool[50];
            gameTextCounter = 0;

            popup = new List<Texture2D>();
            popupX = new List<float>();
            popupDone = new bool[50];
            popupCounter = 0;

            //bubble effects...
            maxbubbles = 400;
            nextbubble = 0;
            bubble = new GameObj(game, "spr_bubbles");
            bubbles = new GameElement[maxbubbles];
            for (int i=0; i<maxbubbles; i++)
            {
                bubbles[i] = new GameElement(bubble, new Vector2(0, 0));
                bubbles[i].Visible = false;
                // Each bubble gets one move vector, which makeBubble overwrites through move[0],
                // so this entry has to exist.
                bubbles[i].move.Add(new Vector2(0, -2));
            }



            //player stuff...
            fishspeed = new Vector2(0, 3);
            // The fish starts at Y 50 in the jumping state, so it drops into the water when play
            // begins, the same way it does after a respawn.
            jumping = true;
            diving = false;
            jumpoffset = 0;
            diveoffset = 0;
            floatoffset = 0;
            jumpstrength = divestrength = 15;
            jumpresist = diveresist = 0.4f;
            floatstrength = 7;
            floatresist = 1;
            wateroffset = 0;
            speed = 5;
            basespeed = 0.0f;
            minspeed = -3.0f;
            maxspeed = 5.0f;
            baseglobalspeed = 5.0f;
            globalX = 0;
            waterWave = 0.0f;
            waterBGColor = Color.Black;


            // Both motor loops start here. Update pauses and resumes them around jumps and deaths,
            // and Dispose stops them.
            motorSoundLoop = soundBank.GetCue("motor");
            motorSoundLoop.Play();
            jumpMotorSoundLoop = soundBank.GetCue("jumpMotor");
            jumpMotorSoundLoop.Play();
        }

        /// <summary>
        /// Resets the start delay and direction, creates the player element at screen position (0,
        /// 50), swaps in this level's song cue, and clears the completion and exit flags.
        /// </summary>
        public override void Initialize()
        {
            startdelay = 50;
            movedir = 1;
            if(movedir==1) playerObj=playerObj_f;

            
            playerEl = new GameElement(playerObj, new Vector2(0 ,50.0f));

            // The previous level's song cue is disposed before a new one is fetched by
            // levelSongName.
            if (playerInfo.levelSong != null)
            {
                playerInfo.levelSong.Dispose();
            }
            playerInfo.levelSong = soundBank.GetCue(levelSongName);
            // A newly fetched cue is paused if it reports playing; then Play is called whenever it
            // is not playing, which leaves the song started either way.
            if (playerInfo.levelSong.IsPlaying)
            {
                playerInfo.levelSong.Pause();
            }
            if (!playerInfo.levelSong.IsPlaying)
            {
                playerInfo.levelSong.Play();
            }
            base.Initialize();

            playerInfo.levelcomplete = false;
            levelexit = false;
        }

        /// <summary>
        /// One frame of play, in this order: start delay, timer and cooldowns, player and
        /// projectile motion, handleCollisions, death and respawn or input, scrolling, element
        /// updates with deathfish fire and chain explosions, bubbles, level score, then rumble and
        /// base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Cleared every frame so the warnings disappear once no chaser or deathfish is in
            // range.
            chaserahead = false;
            deathfishahead = false;

            //get the player name...
            SignedInGamer gamer = SignedInGamer.SignedInGamers[playerInfo.playerIndex]; 
            if (gamer != null) { 
                 playerInfo.name=gamer.Gamertag;
            } 
            else {
                // this player isn't signed in
                playerInfo.name = "(guest)";
            }

            // While counting down, the early return also skips the rumble update and base.Update.
            if (startdelay > 0)
            {
                startdelay--;
                return;
            }
            else
            {
                //reduce time...
                playerInfo.timer -= 0.15f;
                if (playerInfo.timer < 0) playerInfo.timer = 0;

                //count down until missile (x) key active again...
                if (bombtimer > 0)
                {
                    bombtimer--;
                }

                if (missiletimer > 0)
                {
                    missiletimer--;
                }

                if (dmissiletimer > 0)
                {
                    dmissiletimer--;
                }

                

                // Once the level is complete, the player and projectile block is skipped and Hide
                // is called. Elements and bubbles still update below.
                if (playerInfo.levelcomplete == true)
                {
                    Hide();
                }
                else
                {
                    playerEl.Update();

                    // Recomputed each frame from the fish's screen Y, for use when a dive starts.
                    wateraltitude = (340 - (playerEl.pos.Y - 360)) / 360;

                    waterWave += 0.06f;

                    GamePadState gamePadState = GamePad.GetState(playerInfo.playerIndex);
           
                
                    KeyboardState keyboardState = Keyboard.GetState();
                
                    int i;

                    //player death mines...
                    for (i = 0; i < maxdmissiles; i++)
                    {
                        if (bombs[i].Active)
                        {
                            bombs[i].Update();
                            if (!bombs[i].destroying)
                            {
                                bombs[i].pos.X += bombspeed[i];
                                bombs[i].pos.Y += 4;
                                if (bombs[i].pos.Y < 350)
                                {
                                    bombs[i].pos.X += bombspeed[i];
                                    bombs[i].pos.Y += 8;
                                }
                            }
                        }
                    }

                    //player missiles moving...
                    for (i = 0; i < maxmissiles; i++)
                    {
                        if (missiles[i].Active)
                        {
                            missiles[i].Update();
                            if (!missiles[i].destroying)
                            {
                                missiles[i].pos.X += missilespeed[i];
                                if (missiles[i].pos.Y < 350)
                                {
                                    missiles[i].pos.X += missilespeed[i] / 2;
                                }
                            }
                        }
                    }
                    //death missiles...
                    for (i = 0; i < maxdmissiles; i++)
                    {
                        if (dmissiles[i].Active)
                        {
                            dmissiles[i].Update();
                            if (!dmissiles[i].destroying)
                            {
                                dmissiles[i].pos.X -= dmissilespeed[i];
                                if (dmissiles[i].pos.Y < 350)
                                {
                                    dmissiles[i].pos.X -= dmissilespeed[i] / 2;
                                }
                            }
                        }

                        //deactivate missile that have gone off screen...
                        if (dmissiles[i].pos.X < globalX || dmissiles[i].pos.X > globalX + 1280)
                        {
                            dmissiles[i].Active = false;
                            dmissiles[i].Visible = false;
                        }
                    }


                    // Runs after this frame's moves so hits use current positions; it may set
                    // playerInfo.isHit, which the block below then handles.
                    handleCollisions();

                    //check for animation to complete then reset...
                    if (playerInfo.isHit)
                    {
                        if (playerEl.animationDone)
                        {
                            if (lnum > 0)
                            {
                                playerInfo.lives--;
                            }
                            if (playerInfo.lives < 0)
                            {
                                playerInfo.gameover = true;
                            }
                            else
                            {
                                // The fish reappears at screen (0, 50) in the jumping state and
                                // drops into the water, using the original template and fresh
                                // flags.
                                playerEl.pos = new Vector2(0, 50.0f);
                                jumping = true;
                                jumpoffset = 0;
                                diving = false;
                                floating = false;
                                playerInfo.isHit = false;
                                playerEl.setGameObj(playerObj);
                                playerEl.destroying = false;
                                playerEl.Visible = true;
                                playerEl.Active = true;
                                //set to latest checkpoint...
                                for (i = checkpoints.Count - 1; i >= 0; i--)
                                {
                                    if ((playerEl.pos.X + globalX) >= checkpoints[i])
                                    {
                                        globalX = checkpoints[i] - 100;
                                        i = 0;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The motors are paused when the player is hit; the first live frame
                        // afterwards resumes them, and the jump motor only if a jump is running.
                        if (motorSoundLoop.IsPaused)
                        {
                            motorSoundLoop.Resume();
                            if (jumping)
                            {
                                jumpMotorSoundLoop.Resume();
                            }
                        }

                        // Bubbles trail the fish while it is at or below the surface line, placed
                        // in world coordinates 15 pixels in from its left edge when movedir is 1.
                        if (playerEl.pos.Y >= 350)
                        {
                            makeBubble(playerEl.pos + new Vector2(globalX + (50 - (35 * movedir)), 25), 20);
                        }

                        //player floating...
                        if (floating)
                        {
                            playerEl.pos.Y += floatoffset;
                            floatoffset -= floatresist;
                            if (playerEl.pos.Y <= 330)
                            {
                                playerEl.pos.Y = 330;
                                floating = false;
                            }
                        }

                        //player diving...
                        if (diving)
                        {
                            if (diveoffset > 0 || diveoffset <= 0 && gamePadState.ThumbSticks.Right.Y >= -0.4)
                            {
                                playerEl.pos.Y += diveoffset;
                                diveoffset -= diveresist;
                            }
                            if (diveoffset <= -initialdiveoffset)
                            {
                                diving = false;
                            }
                        }

                        // Ends when jumpoffset reaches -jumpstrength, then hands over to floating
                        // with a splash, rumble and a paused jump motor.
                        if (jumping)
                        {
                            playerEl.pos.Y -= jumpoffset;
                            jumpoffset -= jumpresist;
                            if (jumpoffset <= -jumpstrength)
                            {
                                jumping = false;
                                floating = true;
                                floatoffset = floatstrength;
                                soundBank.PlayCue("Splash");
                                rumblePad.RumbleHigh(playerInfo.playerIndex, 10, 1.0f);
                                rumblePad.RumbleLow(playerInfo.playerIndex, 10, 0.8f);
                                jumpMotorSoundLoop.Pause();
                            }
                        }

                        //speed+/- (testing)
                        if (keyboardState.IsKeyDown(Keys.Right))
                            speed += 0.5f;
                        if (keyboardState.IsKeyDown(Keys.Left))
                            speed -= 0.5f;

                        // Any nonzero left-stick X counts fully: its sign adds or removes 0.5 per
                        // frame. The result is clamped to -3..5, and with the stick released it
                        // returns to 0 in steps of 0.25; for example, 5 takes 20 frames.
                        fishspeed.X += movedir * (System.Math.Sign(gamePadState.ThumbSticks.Left.X) * 0.5f);
                        if (fishspeed.X > maxspeed)
                        {
                            fishspeed.X = maxspeed;
                        }
                        if (fishspeed.X < minspeed)
                        {
                            fishspeed.X = minspeed;
                        }
                        if (fishspeed.X < basespeed)
                        {
                            if (gamePadState.ThumbSticks.Left.X == 0)
                            {
                                fishspeed.X += 0.25f;
                            }
                        }
                        if (fishspeed.X > basespeed)
                        {
                            if (gamePadState.ThumbSticks.Left.X == 0)
                            {
                                fishspeed.X -= 0.25f;
                            }
                        }

                        playerEl.pos.X += movedir * fishspeed.X;
                        
                        // The fish is kept between screen X 0 and 640. Pressing past either edge
                        // turns its extra speed into scroll speed instead.
                        if (!reachingtheend)
                        {
                            if (playerEl.pos.X > 640)
                            {
                                playerEl.pos.X = 640;

                                speed = baseglobalspeed + fishspeed.X;
                            }
                            else if (playerEl.pos.X < 0)
                            {
                                playerEl.pos.X = 0;

                                speed = baseglobalspeed + fishspeed.X;
                            }
                            else
                            {
                                speed = baseglobalspeed;
                            }
                        }
                        // Outside a jump, arrow keys and the left stick move the fish vertically
                        // (stick Y is positive upward, hence the subtraction), and the result is
                        // held between the surface at 350 and the floor at 650. This clamp also
                        // applies to float and dive motion.
                        if (!jumping)
                        {
                            if (keyboardState.IsKeyDown(Keys.Up))
                            {
                                playerEl.pos.Y -= fishspeed.Y;
                            }
                            if (keyboardState.IsKeyDown(Keys.Down))
                            {
                                playerEl.pos.Y += fishspeed.Y;
                                floating = false;
                            }
                            if (gamePadState.ThumbSticks.Left.Y < 0) floating = false;

                            playerEl.pos.Y -= gamePadState.ThumbSticks.Left.Y * fishspeed.Y;
                            if (playerEl.pos.Y < 350) playerEl.pos.Y = 350;
                            if (playerEl.pos.Y > 650) playerEl.pos.Y = 650;
                        }

                        //go down?
                        if (gamePadState.ThumbSticks.Right.Y < -0.4 && !diving && !jumping)
                        {
                            rumblePad.RumbleHigh(playerInfo.playerIndex, 20, 0.5f);
                            soundBank.PlayCue("splashdown");
                            floating = false;
                            diving = true;
                            diveoffset = divestrength * wateraltitude;
                            initialdiveoffset = diveoffset;
                        }

                        //go up?
                        if (gamePadState.ThumbSticks.Right.Y > 0.4 && !jumping && !diving && !floating && playerEl.pos.Y < (350+30))
                        {
                            rumblePad.RumbleHigh(playerInfo.playerIndex, 20, 0.5f);
                            soundBank.PlayCue("SplashOut");
                            jumpMotorSoundLoop.Resume();
                            jumping = true;
                            jumpoffset = jumpstrength;
                        }

                        //drop mines?;
                        if (gamePadState.Triggers.Left > 0.5 && bombtimer==0)
                        {
                            bombs[bombnum] = new GameElement(bomb, playerEl.pos + new Vector2(globalX + 60, 30));
                            bombs[bombnum].Visible = true;
                            bombs[bombnum].Active = true;
                            bombspeed[bombnum] = movedir * speed / 2;
                            bombtimer = 50;
                            bombnum++;
                            if (bombnum > 9) bombnum = 0;
                            soundBank.PlayCue("bombclick");
                        }

                        //fire missiles?;
                        if (gamePadState.Triggers.Right > 0.5 && missiletimer == 0 && lnum!=8)
                        {
                            missiles[missilenum] = new GameElement(missile_f, playerEl.pos + new Vector2(globalX + 120, 25));
                            missiles[missilenum].Visible = true;
                            missiles[missilenum].Active = true;
                            missilespeed[missilenum] = movedir * 20;
                            missiletimer = missiletimerdefault;
                            missilenum++;
                            if (missilenum > 4) missilenum = 0;
                            soundBank.PlayCue("missile");
                        }

                        // Compares the fish's world X with endlevelX. Passing it marks the level
                        // complete and cuts both motor loops at once.
                        if ((playerEl.pos.X + globalX) > endlevelX)
                        {
                            rumblePad.Clear();
                            playerInfo.levelcomplete = true;
                            motorSoundLoop.Stop(AudioStopOptions.Immediate);
                            jumpMotorSoundLoop.Stop(AudioStopOptions.Immediate );
                        }
                        // Example: with endlevelX 20000, globalX 19000 and fish X 500, the sum is
                        // 20140, so the screen stops scrolling and the fish moves by speed each
                        // frame until it crosses 20000.
                        if ((playerEl.pos.X + globalX + 640) > endlevelX)
                        {
                            //move player
                            playerEl.pos.X += movedir * speed;
                            reachingtheend = true;
                        }
                        else
                        {
                            //scroll the landscape
                            wateroffset -= movedir * speed;
                            if (wateroffset <= -1280)
                            {
                                wateroffset += 1280;
                            }
                            // The int cast drops the fraction every frame, while wateroffset and
                            // the clouds use the full speed.
                            globalX += movedir * (int)speed;

                            //scroll clouds
                            if (drawClouds)
                            {
                                for (int i1 = 0; i1 < cloudcount; i1++)
                                {
                                    for (int j = 0; j < cloudlayers; j++)
                                    {
                                        float movemod = (j + 1.0f) / cloudspeed;
                                        clouds[j, i1].pos.X -= speed * movedir * movemod;

                                        if (movedir == 1)
                                        {
                                            if ((clouds[j, i1].pos.X + clouds[j, i1].gameObj.size.X) < 0)
                                            {
                                                clouds[j, i1].pos.X = 1280;
                                                clouds[j, i1].pos.Y = (rn.Next(50 * j)) + 150 - (50 * j);
                                                clouds[j, i1].gameObj = cloud[rn.Next(cloudtypes)];
                                            }
                                        }
                                        else if (movedir == -1)
                                        {
                                            if ((clouds[j, i1].pos.X) > 1280)
                                            {
                                                clouds[j, i1].pos.X = -clouds[j, i1].gameObj.size.X;
                                                clouds[j, i1].pos.Y = (rn.Next(50 * j)) + 150 - (50 * j);
                                                clouds[j, i1].gameObj = cloud[rn.Next(cloudtypes)];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Counted afresh each frame. Only fish checked while the cooldown is still zero
                // are counted, so the count stops at the fish that fires.
                activedeathfish = 0;

                //update all level elements...
                for (int i = el.Count()-1; i >= 0; i--)
                {
                    GameElement e = el[i];

                    //if a deathfish is moving (active), fire missile ...
                    if (e is DeathFish && e.moving && e.Active && !e.destroying && dmissiletimer==0)
                    {
                        activedeathfish++;
                        if (rn.Next(3) == 1)
                        {
                            dmissiles[dmissilenum] = new GameElement(missile_r, e.pos + new Vector2(-50, 25));
                            dmissiles[dmissilenum].Visible = true;
                            dmissiles[dmissilenum].Active = true;
                            dmissilespeed[dmissilenum] = movedir * 5;
                            if (activedeathfish > 5)
                            {
                                activedeathfish = 5;
                            }
                            dmissiletimer = dmissiletimerdefault - (maxdmissiles * activedeathfish);
                            dmissilenum++;
                            if (dmissilenum > 9) dmissilenum = 0;
                        }
                    }

                    if (e.Active && e is ChaserBomb)
                    {
                        // Chasers and deathfish are updated with the player's world position and
                        // direction.
                        e.Update(playerEl.pos + new Vector2(globalX, 0),movedir);
                        
                        // The chaser warning is set while a chaser sits within 320 pixels beyond
                        // the right screen edge; the deathfish warning reaches 1280 pixels ahead.
                        if ((e.pos.X > (globalX + 1280)) && (e.pos.X < (globalX + 1600)))
                        {
                            chaserahead = true;
                        }
                    }
                    else if (e.Active && e is DeathFish)
                    {

                        e.Update(playerEl.pos + new Vector2(globalX, 0),movedir);

                        if ((e.pos.X > (globalX + 1280)) && (e.pos.X < (globalX + 2560)))
                        {
                            deathfishahead = true;
                        }
                    }
                    else
                    {
                        e.Update();
                    }

                    //if el is a minetogether that is exploding...
                    //test whether any other mines are near enough to be set off...
                    if (e.gameObj.name == "ani_explosion_mine")
                    {
                        if (e.destroying && (e.animFrame.X > 1))
                        {
                            int istart = i - 16;
                            if (istart < 0) istart = 0;
                            int iend = i + 16;
                            if (iend > el.Count()) iend = el.Count();
                            for (int j = istart; j < iend; j++)
                            {
                                float posy = el[j].pos.Y;
                                if (el[j].gameObj.name == "ani_surfacemine") posy += 232;
                                if ((Math.Abs(e.pos.X - el[j].pos.X) < 176) &&
                                   (Math.Abs(e.pos.Y - posy) < 100) &&
                                   (el[j].destroying == false))
                                  
                                if ((el[j].gameObj.destroyOnCollision)&&(!(el[j] is DeathFish)))
                                {
                                    // For a skimmer or sinker mine, the element just before it in
                                    // el has its movement cleared and gets a bob of 10, which Draw
                                    // turns into a 10-pixel sine sway.
                                    if ((el[j].gameObj.name == "ani_skimmermine") || (el[j].gameObj.name == "ani_sinkermine"))
                                    {
                                        el[j - 1].move.Clear();
                                        el[j - 1].moveto.Clear();
                                        el[j - 1].bob = 10;
                                    }

                                    el[j].destroy();

                                    // Each chained mine scores 50.
                                    playerInfo.score += 50;
                                    rumblePad.RumbleHigh(playerInfo.playerIndex, 15, 0.8f);
                                    soundBank.PlayCue("Explosion_Mine");
                                }
                            }
                        }
                    }

                    //deal with mine effects...
                    if (e.gameObj.name == "ani_skimmermine")
                    {
                        makeBubble(e.pos + new Vector2(22, 20), 20);
                    }
                    if (e.gameObj.name == "ani_sinkermine")
                    {
                        // Sinker bubbles appear only while its current move vector points down.
                        // The empty catch swallows any exception from reading e.move[e.movenum],
                        // for example an out-of-range index, and then no bubble is made.
                        try
                        {
                            if (e.move[e.movenum].Y > 0)
                            {
                                makeBubble(e.pos + new Vector2(12, -10), 40);
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (e.gameObj.name == "spr_deathfish")
                    {
                        makeBubble(e.pos + new Vector2(95, 32), 20);
                    }
                }

                //update floating bubbles...
                for (int b = 0; b < maxbubbles; b++)
                {
                    bubbles[b].Update();
                }
            }

            //update score for this level...
            playerInfo.scoreThisLevel = playerInfo.score - playerInfo.scoreBeforeLevel;

            rumblePad.Update(gameTime); 

            base.Update(gameTime);
        }

        /// <summary>
        /// colResult -1 marks a hazard that weapons and the player can hit; a value above 0 is a
        /// pickup worth that many points. Enemy missiles are checked first against the player and
        /// the player's missiles. Then each element inside the window from 512 pixels behind to
        /// 1280 ahead of globalX is tested against mines, missiles, enemy missiles, other hazards
        /// (for chasers) and the player, and the result is applied once.
        /// </summary>
        private void handleCollisions()
        {
            int visibleXplus = globalX + 1280;
            int visibleXminus = globalX - 512;
            //check if death missiles hit the player or player missiles...
            for (int j=0; j < maxdmissiles; j++)
            {
                if (dmissiles[j].Active)
                {
                    if (!playerInfo.isHit)
                    {
                        // Player hits use the detailed hit points, while missile-against-missile
                        // checks compare bounding sizes only.
                        if (dmissiles[j].collided(playerEl.pos + new Vector2(globalX, 0), playerObj.size, playerObj.hitPoint))
                        {
                            playerInfo.isHit = true;
                            dmissiles[j].destroy();
                            dmissiles[j].animated = true;
                            dmissiles[j].animating = true;
                            soundBank.PlayCue("Explosion_Mine");
                        }
                    }
                    for (int i = 0; i < maxmissiles; i++)
                    {
                        if (missiles[i].Active)
                        {
                            if (dmissiles[j].collided(missiles[i].pos, missiles[i].gameObj.size))
                            {
                                missiles[i].destroy();
                                missiles[i].animated = true;
                                missiles[i].animating = true;
                                dmissiles[j].destroy();
                                dmissiles[j].animated = true;
                                dmissiles[j].animating = true;
                                soundBank.PlayCue("Explosion_Mine");
                            }
                        }
                    }
                }
            }

            for (int j = el.Count() - 1; j >= 0; j--)
            {
                GameElement e = el[j];
                if (e.Active)
                {
                    if ((e.pos.X < visibleXplus) && (e.pos.X > visibleXminus))
                    {

                        bool isCollected=false;

                        //check all active player death mines for collisions...
                        for (int i = 0; i < maxdmissiles; i++)
                        {
                            if (bombs[i].Active && !bombs[i].destroying)
                            {
                                // Dropped mines only count against hazards, so a pickup can never
                                // be collected this way.
                                if (e.collided(bombs[i].pos, bombs[i].gameObj.size) && e.gameObj.colResult==-1)
                                {
                                    isCollected = true;
                                    bombs[i].destroy();
                                    bombs[i].animated = true;
                                    bombs[i].animating = true;
                                    soundBank.PlayCue("Explosion_Mine");
                                }
                            }
                        }

                        bool isHitByMissile = false;

                        //check all active player missiles for collisions...
                        for (int i = 0; i < maxmissiles; i++)
                        {
                            if (missiles[i].Active && !missiles[i].destroying)
                            {
                                if (e.collided(missiles[i].pos, missiles[i].gameObj.size)
                                    &&(e.gameObj.colResult==-1))
                                {
                                    // Plain and surface mines withstand missiles: the clang cue
                                    // plays and the missile explodes, but the mine is not flagged.
                                    if ((e.gameObj.name == "ani_mine")||(e.gameObj.name =="ani_surfacemine"))
                                    {
                                        soundBank.PlayCue("clang");
                                    }
                                    else
                                    {
                                        isHitByMissile = true;
                                    }
                                    missiles[i].destroy();
                                    missiles[i].animated = true;
                                    missiles[i].animating = true;
                                    soundBank.PlayCue("Explosion_Mine");
                                }
                            }
                        }

                        //check all the active deathmissiles for collisions...
                        for (int i = 0; i < maxdmissiles; i++)
                        {
                            if (dmissiles[i].Active && !dmissiles[i].destroying)
                            {
                                if (e.collided(dmissiles[i].pos, dmissiles[i].gameObj.size)
                                && ( e.gameObj.colResult == -1 ) )
                                {
                                    // Enemy missiles hurt hazards other than mines and deathfish.
                                    // They pass through deathfish without exploding.
                                    if ( ! ((e.gameObj.name == "ani_mine")
                                        || (e.gameObj.name == "ani_surfacemine")
                                        )
                                        &&
                                         (!(e is DeathFish))
                                       )
                                    isHitByMissile = true;

                                    if (!(e is DeathFish))
                                    {
                                        dmissiles[i].destroy();
                                        dmissiles[i].animated = true;
                                        dmissiles[i].animating = true;
                                        soundBank.PlayCue("Explosion_Mine");
                                    }
                                }
                            }
                        }

                        //handle the case of a chaser mine...
                        if ((e is ChaserBomb) && (e.destroying==false))
                        {
                            ChaserBomb cb = (ChaserBomb)e;
                            if (cb.chasing == true)
                            {
                                bool MineToMineFirst = false;
                                //see if any of the elements are getting hit by this chaserbomb...
                                for (int i = el.Count() - 1; i >= 0; i--)
                                {
                                    GameElement f = el[i];
                                    if ((j != i) && (f.Visible) && (f.collided(e.pos, e.gameObj.size)) &&(f.gameObj.colResult==-1))
                                    {
                                        MineToMineFirst = true;
                                    }
                                }
                                if (MineToMineFirst)
                                {
                                    if (e.gameObj.destroyOnCollision)
                                    {
                                        e.destroy();
                                        playerInfo.score += 50;
                                        rumblePad.RumbleHigh(playerInfo.playerIndex, 15, 0.8f);
                                        soundBank.PlayCue("Explosion_Mine");
                                    }
                                }
                            }
                        }

                        bool isHit = false;
                        //see if this collides with the player...
                        if (!playerInfo.isHit)
                        {
                            if (e.Active && !e.destroying)
                            {
                                if (e.collided(playerEl.pos + new Vector2(globalX, 0), playerObj.size, playerObj.hitPoint))
                                {
                                    isHit = true;
                                }
                            }
                        }


                        // A destroyable hazard hit by a weapon gives 100 points and the
                        // scoreOnDestroy cue; one rammed by the player gives 50 and kills the
                        // player. Pickups can only be triggered by the player touching them, and
                        // add their colResult to the score.
                        if (isHit || isCollected || isHitByMissile)
                        {
                            if (e.gameObj.colResult == -1)
                            {
                                if (e.gameObj.destroyOnCollision)
                                {
                                    if (!isHit)
                                    {
                                        playerInfo.score += 50;
                                        soundBank.PlayCue("scoreOnDestroy");
                                    }
                                    playerInfo.score += 50;
                                    rumblePad.RumbleHigh(playerInfo.playerIndex, 15, 0.8f);
                                    soundBank.PlayCue("Explosion_Mine");
                                    e.destroy();
                                }
                                if (isHit)
                                {
                                    playerInfo.isHit = true;
                                }
                            }
                            else if (e.gameObj.colResult > 0)
                            {
                                soundBank.PlayCue("GetCrate");
                                playerInfo.score += e.gameObj.colResult;
                                e.destroy();
                            }
                        }

                    }
                }
            }

            // The guard on destroying runs the death sounds, rumble and destroy only once, on the
            // first frame of the hit.
            if (playerInfo.isHit)
            {
                if (!playerEl.destroying)
                {
                    motorSoundLoop.Pause();
                    jumpMotorSoundLoop.Pause();
                    soundBank.PlayCue("Explosion");
                    rumblePad.RumbleLow(playerInfo.playerIndex, 60, 1.0f);
                    rumblePad.RumbleHigh(playerInfo.playerIndex, 60, 1.0f);
                    playerEl.destroy();
                }
            }
        }

        /// <summary>
        /// Appends a static template and advances objs, so the next El calls place this template.
        /// </summary>
        protected void Obj(Game game, string tex)
        {
            objs++;
            obj.Add(new GameObj(game, tex));
        }
        /// <summary>
        /// Same as the static form, but passes the animation layout through to GameObj.
        /// </summary>
        protected void Obj(Game game, string tex, int animFramesX, int animFramesY, int animReps,int animFrameSkip)
        {
            objs++;
            obj.Add(new GameObj(game, tex, animFramesX, animFramesY, animReps,animFrameSkip ));
        }

        /// <summary>
        /// Places an instance of the latest template at world (x, y) and returns the width of one
        /// animation frame. For example, a 512-pixel-wide texture with 4 frames across returns 128;
        /// an unanimated one returns its full width.
        /// </summary>
        protected int El(int x, int y)
        {
            els++;
            el.Add(new GameElement(obj[objs], new Vector2(x, y),rn));
            int texwidth = 1;
            if (obj[objs].animFrames.X>0)
            {
                texwidth = (int)obj[objs].animFrames.X;
            }
            return (obj[objs].tex[0].Width / texwidth);
        }

        /// <summary>
        /// Places an instance of the named template. If no template has that name, it adds nothing,
        /// leaves els unchanged and returns 0.
        /// </summary>
        protected int El(int x, int y,string name)
        {
            int texwidth=0;
            GameObj o = objByName(name);
            if (o != null)
            {
                els++;
                el.Add(new GameElement(o, new Vector2(x, y),rn));
                texwidth = 1;
                if (o.animFrames.X > 0)
                {
                    texwidth = (int)o.animFrames.X;
                }
                texwidth = (o.tex[0].Width / texwidth);
            }
            return texwidth;
        }

        /// <summary>
        /// The loop runs to the end, so with duplicate names the last match wins; null when nothing
        /// matches.
        /// </summary>
        protected GameObj objByName(string name)
        {
            GameObj o = null;
            foreach(GameObj x in obj)
            {
                if (name == x.name)
                {
                    o = x;
                }
            }
            return(o);
        }

        /// <summary>
        /// Bubbles more than 2000 pixels from globalX are ignored. Otherwise the next ring slot is
        /// reused, jittered by 0 to randx-1 in X and 0 to 19 in Y, with a rise speed between 0.5
        /// and 3.5 pixels per frame.
        /// </summary>
        protected void makeBubble(Vector2 pos, int randx)
        {
            if ((pos.X<(globalX+2000))&&(pos.X>(globalX-2000))) { 
                bubbles[nextbubble].Visible = true;
                bubbles[nextbubble].pos = new Vector2(rn.Next(randx) + pos.X, rn.Next(20) + pos.Y);
                bubbles[nextbubble].move[0] = new Vector2(0, (float)(rn.NextDouble() * -3) - 0.5f);
                nextbubble++;
                if (nextbubble >= maxbubbles)
                {
                    nextbubble = 0;
                }
            }
        }

        /// <summary>
        /// Pausing the scene also silences both motor loops and stops any rumble.
        /// </summary>
        public override void Pause()
        {
            motorSoundLoop.Pause();
            jumpMotorSoundLoop.Pause();
            rumblePad.Clear();
            base.Pause();
        }

        /// <summary>
        /// Draw order is backdrop, clouds, back water, underwater bubbles, elements, mines and
        /// missiles, player, a translucent front water layer, level text and popups, HUD and
        /// warnings. Everything except the player and overlays is shifted by globalX.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (bgPic != null)
            {
                spriteBatch.Draw(bgPic, Vector2.Zero, Color.White);
            }
            
            int i, j;
            
            if (drawClouds)
            {
                for (i = 0; i < cloudlayers; i++)
                {
                    for (j = 0; j < cloudcount; j++)
                    {
                        // Farther layers draw smaller: layer 0 at 0.25 + 1/9 ≈ 0.36 scale and
                        // layer 4 at 0.25 + 5/9 ≈ 0.81.
                        float f = 0.25f + (i + 1.0f) / 9;
                        spriteBatch.Draw(clouds[i, j].gameObj.tex[0], new Rectangle((int)clouds[i, j].pos.X, (int)clouds[i, j].pos.Y, (int)(clouds[i, j].gameObj.size.X * f), (int)(clouds[i, j].gameObj.size.Y * f)), cloudColor);
                    }
                }
            }

            float waterposmod = (float)(10 * Math.Sin(waterWave));

            // Two water tiles 1280 apart bob one way, and a second pair offset by 640 bobs the
            // other way. Which fourth tile is drawn depends on wateroffset: at -700 the tiles land
            // at -700, 580, -60 and 1220.
            spriteBatch.Draw(bg_water, new Vector2(wateroffset, 350+waterposmod), waterBGColor);
            spriteBatch.Draw(bg_water, new Vector2(1280 + wateroffset, 350 + waterposmod), waterBGColor);

            spriteBatch.Draw(bg_water, new Vector2(640 + wateroffset, 350 -waterposmod), waterBGColor);
            if (wateroffset >= -640)
            {
                spriteBatch.Draw(bg_water, new Vector2(-640 + wateroffset, 350 - waterposmod), waterBGColor);
            }
            else
                spriteBatch.Draw(bg_water, new Vector2(1920 + wateroffset, 350 - waterposmod), waterBGColor);



            for (i = 0; i < maxbubbles; i++)
            {
                // Bubbles above the surface line are not drawn, so they vanish once they rise out
                // of the water.
                if (bubbles[i].Visible && (bubbles[i].pos.Y > 350))
                {
                    bubbles[i].Draw(spriteBatch, globalX);
                }
            }

            int visibleXplus = globalX + 1280;
            int visibleXminus = globalX - 512;
            for (j=0; j < el.Count(); j++)
            {
                GameElement e = el[j];
                // Uses the same world window as handleCollisions, so nothing outside the collision
                // range is drawn either.
                if ((e.pos.X < visibleXplus) && (e.pos.X > visibleXminus))
                {
                    if (e.bob > 0)
                    {
                        e.Draw(spriteBatch, globalX, (float)(e.bob * Math.Sin(waterWave + e.pos.X)));
                    }
                    else
                    {
                        e.Draw(spriteBatch, globalX);
                    }
                }
            }

            for (i = 0; i < maxdmissiles; i++)
            {
                if (bombs[i].Visible)
                {
                    bombs[i].Draw(spriteBatch, globalX);
                }
            }
            for (i = 0; i < maxmissiles; i++)
            {
                if (missiles[i].Visible)
                {
                    missiles[i].Draw(spriteBatch, globalX);
                }
            }
            for (i = 0; i < maxdmissiles; i++)
            {
                if (dmissiles[i].Visible)
                {
                    dmissiles[i].Draw(spriteBatch, globalX);
                }
            }

            // The player is already in screen coordinates, so it is drawn with no scroll offset.
            playerEl.Draw(spriteBatch, 0);

            // The water tiles are drawn again over the player and elements with a translucent
            // white tint, so everything below the line appears under water.
            spriteBatch.Draw(bg_water, new Vector2(wateroffset, 350+waterposmod), new Color(255, 255, 255, 0.25f));
            spriteBatch.Draw(bg_water, new Vector2(1280 + wateroffset, 350 + waterposmod), new Color(255, 255, 255, 0.25f));

            spriteBatch.Draw(bg_water, new Vector2(640 + wateroffset, 350 - waterposmod), new Color(255, 255, 255, 0.25f));
            if (wateroffset >= -640)
            {
                spriteBatch.Draw(bg_water, new Vector2(-640 + wateroffset, 350 - waterposmod), new Color(255, 255, 255, 0.25f));
            }
            else
                spriteBatch.Draw(bg_water, new Vector2(1920 + wateroffset, 350 - waterposmod), new Color(255, 255, 255, 0.25f));

            //update level text...
            if ( (gameText.Count>0)
                &&(gameTextCounter < gameText.Count)
                && (globalX > gameTextX[gameTextCounter]))
            {
                if (!gameTextDone[gameTextCounter])
                {
                    soundBank.PlayCue("popupText");
                }
                gameTextDone[gameTextCounter] = true;
                Vector2 textpos = dispfont_lg.MeasureString(gameText[gameTextCounter]);
                spriteBatch.DrawString(dispfont_lg, gameText[gameTextCounter], new Vector2(640 - textpos.X / 2 - 1, 219), Color.LightGreen);
                spriteBatch.DrawString(dispfont_lg, gameText[gameTextCounter], new Vector2(640 - textpos.X / 2 + 1, 221), Color.Black);
                spriteBatch.DrawString(dispfont_lg, gameText[gameTextCounter], new Vector2(640 - textpos.X / 2, 220), Color.DarkGreen);
                if (globalX > (gameTextX[gameTextCounter] + 2000)) //2000= sufficient to scroll off display?
                {
                    gameTextCounter++;
                }
                if ((gameTextCounter<(gameText.Count-1))
                    && (globalX> gameTextX[gameTextCounter+1]))
                {
                    gameTextCounter++;
                }
            }
            // Popups follow the same trigger and advance rules as level text, drawn faintly and
            // centred near the top of the screen.
            if ((popup.Count > 0)
                && (popupCounter < popup.Count)
                && (globalX > popupX[popupCounter]))
            {
                if (!popupDone[popupCounter])
                {
                    soundBank.PlayCue("popupText");
                }
                popupDone[popupCounter] = true;
                spriteBatch.Draw(popup[popupCounter], new Vector2(640-popup[popupCounter].Width/2, 50), new Color(Color.White,0.4f));
                if (globalX > (popupX[popupCounter] + 2000)) //2000= sufficient to scroll off display?
                {
                    popupCounter++;
                }
                if ((popupCounter < (popup.Count - 1))
                    && (globalX > popupX[popupCounter + 1]))
                {
                    popupCounter++;
                }
            }
            //update display text...
            int ptimer = (int)playerInfo.timer;
            spriteBatch.DrawString(dispfont_lg, "Player: " + playerInfo.name, new Vector2(999, 49), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Player: " + playerInfo.name, new Vector2(1001, 51), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Player: " + playerInfo.name, new Vector2(1000, 50), Color.Gray);

            spriteBatch.DrawString(dispfont_lg, "Level Score: " + playerInfo.scoreThisLevel, new Vector2(999, 84), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Level Score: " + playerInfo.scoreThisLevel, new Vector2(1001, 86), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Level Score: " + playerInfo.scoreThisLevel, new Vector2(1000, 85), Color.Gray);

            spriteBatch.DrawString(dispfont_lg, "Game Score: " + playerInfo.score, new Vector2(999, 119), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Game Score: " + playerInfo.score, new Vector2(1001, 121), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Game Score: " + playerInfo.score, new Vector2(1000, 120), Color.Gray);

            spriteBatch.DrawString(dispfont_lg, "Time Bonus: " + ptimer, new Vector2(999, 154), Color.White);
            spriteBatch.DrawString(dispfont_lg, "Time Bonus: " + ptimer, new Vector2(1001, 156), Color.Black);
            spriteBatch.DrawString(dispfont_lg, "Time Bonus: " + ptimer, new Vector2(1000, 155), Color.Gray);


            // Level 0 shows one life icon plus the infinity sign; otherwise one icon per remaining
            // life, 64 pixels apart.
            if (lnum == 0)
            {
                spriteBatch.Draw(playerLives, new Vector2(1000, 190), Color.White);
                spriteBatch.Draw(infinity, new Vector2(1075, 190), Color.White);
            }
            else
            {
                if (playerInfo.lives > 0)
                {
                    for (int i2 = 0; i2 < playerInfo.lives; i2++)
                    {
                        spriteBatch.Draw(playerLives, new Vector2(1000 + (64 * i2), 190), Color.White);
                    }
                }
            }

            // Only one warning shows at a time, and the deathfish warning takes priority over the
            // chaser warning.
            if (deathfishahead)
            {
                spriteBatch.Draw(popup_deathfishahead, new Vector2(490, 50), new Color(Color.White, 0.4f));
            }
            else if (chaserahead)
            {
                spriteBatch.Draw(popup_chasermineahead, new Vector2(490, 50), new Color(Color.White, 0.4f));
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// After the base disposal, stops any rumble and immediately stops the song and both motor
        /// loops if they are still playing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            rumblePad.Clear();
            if (playerInfo.levelSong.IsPlaying)
            {
                playerInfo.levelSong.Stop(AudioStopOptions.Immediate);
            }
            if (motorSoundLoop.IsPlaying)
            {
                motorSoundLoop.Stop(AudioStopOptions.Immediate);
            }
            if (jumpMotorSoundLoop.IsPlaying)
            {
                jumpMotorSoundLoop.Stop(AudioStopOptions.Immediate);
            }
        }
    }
}
