using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace MechFish
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        // Define the audio engine, wave bank, sound bank
        public AudioEngine audioEngine;
        public WaveBank waveBank;
        public SoundBank soundBank;

        public Gamer gamer;

        // Define graphic components of game
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        // Here are the fonts
        public SpriteFont dispfont_lg;
        //
        // Here are the components of the game:
        public LogoScreen logoScreen;
        public TitleScreen titleScreen;
        public PopupMenu popupMenu = null;
        public ControlHelp controlHelp = null;
        public ControllerDisconnected controllerDisconnected = null;
        public GameList gameList = null;
        public LevelList levelList = null;
        public Level level = null;
        public PlayerInfo playerInfo;
        public MissionFailed missionFailed = null;
        public EndLevel endLevel = null;
        public HighScoreList highScoreList = null;
        public Credits credits = null;
        public AllDone alldone = null;
        public GameInfo gameInfo;

        private MyGameState myGameState;
        public bool storagePending = false;
        public bool newLoaded;

        PlayerIndex laststickparsed;

        public bool continuegame;
        public int currentLevelNum;

        public GamerServicesComponent gamerServices = null;

        // Background to clear to each time, based on current component
        Color backColor = Color.Black;

        //
        //  Our building blocks make use of our pattern of an active scene (the screen we are looking at),
        //  a scene behind a popup menu, and a scene behind the control disconnected message.
        //  Only one of these three will be active at a time.
        //  The active scene is what is displayed now, but only the other two are merely paused or disabled.
        //
        public Scene activeScene = null;
        public Scene activeSceneBehindPopup = null;
        public Scene activeSceneBehindControllerDisconnected = null;

        //  Initialize these so only a fresh press will enter a selection
        public bool a_released = false;
        public bool b_released = false;
        public bool x_released = false;
        public bool y_released = false;
        public bool start_released = false;
        public bool back_released = false;

        // Random number generator
        public Random rn;

        //
        // Constructor, sets up the screen and initializes a few things. 
        //
        public Game1()
        {
            // Guide and Gamer.SignedInGamers need the gamer services component, so it is added
            // first.
            gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);

            // Set up the audio engine, wave bank, sound bank
            audioEngine = new AudioEngine("Content\\mechfishsounds.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Sound Bank.xsb");

            graphics = new GraphicsDeviceManager(this);

            // Fixed 1280x720 back buffer, which the screen coordinates assume.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";

            playerInfo = new PlayerInfo();
            backColor = Color.Black;

            rn = new Random();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load content.
        /// </summary>
        protected override void Initialize()
        {
            // Pad One until waitForController picks the pad that actually pressed.
            playerInfo.playerIndex = PlayerIndex.One;

            base.Initialize();
        }

        /// <summary>
        /// Callback used by the storage device selector.
        /// </summary>
        /// <param name="result"></param>
        private void StorageCompletedCallback(IAsyncResult result)
        {
            // AsyncState is the myGameState passed to BeginShowStorageDeviceSelector.
            myGameState = (MyGameState)result.AsyncState;

            // This code prevents a crash on repeated entries to the Storage Selector
            do
            {
            } while(Microsoft.Xna.Framework.GamerServices.Guide.IsVisible);

            try
            {
                myGameState.Device =
                    Guide.EndShowStorageDeviceSelector(result);
            }
            catch
            {
                // A null device on any failure makes Update reopen the selector on the next frame.
                storagePending = false;
                myGameState.Device = null;
            }

            if (myGameState.Device != null)
            {
                if (LoadGameInfo())
                {
                    storagePending = false;
                }
                else
                {
                    // A load failure also drops the device, so the player is asked for storage
                    // again.
                    storagePending = false;
                    myGameState.Device = null;
                }
            }
        }

        //
        // Here we load the game logo and title screen
        //
        protected override void LoadContent()
        {
            myGameState = new MyGameState();

            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            Services.AddService(typeof(SpriteBatch), spriteBatch);
            Services.AddService(typeof(GraphicsDeviceManager), graphics);

            // Add the audioEngine, wave bank, sound bank to services so any other class can access
            Services.AddService(typeof(AudioEngine), audioEngine);
            Services.AddService(typeof(WaveBank), waveBank);
            Services.AddService(typeof(SoundBank), soundBank);

            dispfont_lg = Content.Load<SpriteFont>("sf_dispfont_lg");

            Services.AddService(typeof(PlayerInfo), playerInfo);
            // The int is boxed here, so the service holds gamenum as it is now. Later assignments
            // to playerInfo.gamenum do not reach it.
            Services.AddService(typeof(int), playerInfo.gamenum);

            // Create the logo screen and title screen
            logoScreen = new LogoScreen(this);
            titleScreen = new TitleScreen(this);
            popupMenu = new PopupMenu(this);
            controlHelp = new ControlHelp(this);
            controllerDisconnected = new ControllerDisconnected(this);
            missionFailed = new MissionFailed(this);

            currentLevelNum = 0;

            // Add the logo screen and title screen to the Game Components
            Components.Add(logoScreen);
            Components.Add(titleScreen);

            gameInfo = new GameInfo(); // Temp, in case load fails
            // The service container throws on a duplicate type, so the old entry is removed first.
            // LoadGameInfo registers a replacement later.
            Services.RemoveService(typeof(GameInfo));
            Services.AddService(typeof(GameInfo), gameInfo);

            levelList = new LevelList(this); // Temp, for debug (assignments to see if they go away in the disposals in Update())

            gameList = new GameList(this);

            // Only the logo and title are components at start. Other scenes are added when they
            // become active and removed when left.
            activeScene = logoScreen;
            logoScreen.Show();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            spriteBatch.Dispose();

            logoScreen.Dispose();
            titleScreen.Dispose();
            popupMenu.Dispose();
            controlHelp.Dispose();
            levelList.Dispose();
            missionFailed.Dispose();
        }

        //
        // This is where the main update work is done for the entire game
        //
        protected override void Update(GameTime gameTime)
        {
            // update the audioEngine
            audioEngine.Update();

            // While the Guide overlay is up, the early return skips scene logic and base.Update,
            // freezing every game component. Only the gamer services component is updated by hand.
            if (Guide.IsVisible)
            {
                gamerServices.Update(gameTime);
                if (level != null)
                {
                    // The level's rumble state is cleared while the overlay is up.
                    level.rumblePad.Clear();
                }
                return;
            }

            // Whenever no selector is open and there is no connected storage device, any scene
            // except title, logo or credits is torn down and the selector is reopened. Losing
            // storage mid-game therefore returns to the title screen.
            if (storagePending == false && (myGameState.Device == null || !myGameState.Device.IsConnected))
            {
                if (activeScene != titleScreen && activeScene != logoScreen &&
                    activeScene != credits)
                {
                    activeScene.Hide();
                    Components.Remove(level);
                    Components.Remove(popupMenu);
                    Components.Remove(controlHelp);
                    Components.Remove(endLevel);
                    Components.Remove(missionFailed);
                    Components.Remove(highScoreList);
                    Components.Remove(levelList);
                    Components.Remove(gameList);
                    Components.Remove(titleScreen);
                    if (level != null)
                            {
                            level.Dispose();
                            }

                    Components.Add(titleScreen);
                    activeScene = titleScreen;
                    titleScreen.Show();
                }

                try
                {
                    // Set before the call so the catch can clear it. It stays true until the
                    // callback or the catch resets it, which stops the selector from being
                    // reopened every frame.
                    storagePending = true;
                    Guide.BeginShowStorageDeviceSelector(StorageCompletedCallback, myGameState);
                }
                catch
                {
                    storagePending = false;
                    myGameState.Device = null;
                }
            }
            else
            {
                GamePadState gps;
                GamePadState oldgps;

                // Here is where the input records the controller, one of at most 4.
                gps = (GamePad.GetState(playerInfo.playerIndex));
                KeyboardState kbs = Keyboard.GetState(); // Keyboard

                // Release flags are re-armed from the pad that last consumed a press, not from the
                // current pad. A press only counts after that pad has shown the button released.
                oldgps = GamePad.GetState(laststickparsed);

                //  Note which buttons have been released
                if (oldgps.Buttons.A == ButtonState.Released) a_released = true;
                if (oldgps.Buttons.B == ButtonState.Released) b_released = true;
                if (oldgps.Buttons.Y == ButtonState.Released) y_released = true;
                if (oldgps.Buttons.Back == ButtonState.Released) back_released = true;
                if (oldgps.Buttons.Start == ButtonState.Released) start_released = true;

                // Escape quits from any scene, skipping the save that credits performs.
                if (kbs.IsKeyDown(Keys.Escape))
                {
                    Exit();
                }

                //  Here we monitor whether the controller is alive. If it gets disconnected,
                //  we need to pause the game, and tell the player. 
                if(activeScene is PlayLevel || activeScene is PopupMenu)
                {
                    if (!GamePad.GetState(playerInfo.playerIndex).IsConnected)
                    {
                        activeSceneBehindControllerDisconnected = activeScene;
                        activeScene.Pause();
                        activeScene = controllerDisconnected;
                        Components.Add(controllerDisconnected);
                        activeScene.backColor = activeSceneBehindControllerDisconnected.backColor;
                        controllerDisconnected.Show();
                    }

                }

                if(activeScene is PlayLevel)  
                    {
                    // Ticket 385: Always show normal failure screen (no option to start a new game and keep score)
                        if (playerInfo.gameover)
                        {
                            level.Pause();
                            missionFailed.backColor = level.backColor;
                            activeScene = missionFailed;
                            Components.Add(missionFailed);
                            missionFailed.Show();
                        }

                    if (!level.Visible)
                        {

                        if(playerInfo.levelcomplete)
                        {
                            foreach(int i in level.levelToUnlock)
                            {
                                // unlocked is flat, with 10 slots per level and the game number as
                                // offset, so gamenum must be 0..9. Example: level 3 of game 2 is
                                // slot 32.
                                gameInfo.unlocked[i*10+playerInfo.gamenum] = true; // Unlock level i for player
                            }
                            playerInfo.levelcomplete = false;
                            level.levelexit = false;

                            levelList.levelName[levelList.levelNum].completed = true; // Mark current level as completed
                            endLevel = new EndLevel(this, levelList.levelNum, level.unlocktext);
                            Components.Add(endLevel);
                            activeSceneBehindPopup = endLevel;
                            activeScene = activeSceneBehindPopup;
                            // Saved before the end-level screen shows, so a later storage loss
                            // does not lose the unlock.
                            SaveGameInfo();
                            activeScene.Show();
                            }
                        }
                    else
                        {
                        //  Check if playlevel has user wanting a pause for popupmenu
                        if(start_released && gps.Buttons.Start == ButtonState.Pressed || 
                           back_released && gps.Buttons.Back == ButtonState.Pressed ||
                           kbs.IsKeyDown(Keys.Enter))  // This is the computer start key
                            {
                            // Re-arms only if the button is already up, so the press that opened
                            // the popup cannot also act in it.
                            start_released = (gps.Buttons.Start == ButtonState.Released);
                            back_released = (gps.Buttons.Back == ButtonState.Released);
                            level.Pause();
                            activeSceneBehindPopup = level;
                            activeScene = popupMenu;
                            popupMenu.hideResume = false;
                            popupMenu.selected = 0;
                            Components.Add(popupMenu);
                            popupMenu.Show();
                            activeScene.backColor = activeSceneBehindPopup.backColor;
                        }

                        //  Set pause or resume
                        else if (kbs.IsKeyDown(Keys.P))
                        {
                            level.Pause();
                        }
                        else if (kbs.IsKeyDown(Keys.R))
                        {
                            level.Show();
                        }
                        }
                } 
                else if(activeScene == logoScreen)
                {

                    // Any of the four pads can leave the logo, as can the logo finishing on its
                    // own. Release flags accumulate across all pads within one frame.
                    for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                    {
                        gps = GamePad.GetState(playerIndex);
                    

                    //  Note which buttons have been released
                    if (gps.Buttons.A == ButtonState.Released) a_released = true;
                    if (gps.Buttons.B == ButtonState.Released) b_released = true;
                    if (gps.Buttons.Back == ButtonState.Released) back_released = true;
                    if (gps.Buttons.Start == ButtonState.Released) start_released = true;

                    if((a_released && gps.Buttons.A == ButtonState.Pressed) ||
                       (start_released && gps.Buttons.Start == ButtonState.Pressed)  || 
                        !logoScreen.Visible)
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;
                        logoScreen.Hide();
                        activeScene = titleScreen;
                        titleScreen.Show();
                        }

                    }
                } 
                else if (activeScene == titleScreen)
                {
                    // Remove the playlevel scene
                    if (level != null)
                    {    
                        Components.Remove(level);
                        level.Dispose();
                    }

                    // waitForController also picks playerInfo.playerIndex and the player's name
                    // from whichever pad pressed.
                    if (titleScreen.fullyloaded && waitForController(gps, kbs)) 
                    {

                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;

                        laststickparsed = playerInfo.playerIndex;
                        titleScreen.Pause();
                        activeSceneBehindPopup = titleScreen;
                        activeScene = popupMenu;
                        popupMenu.hideResume = true;  // Don't offer a resume level on first popup from titleScreen
                        titleScreen.Pause();
                        Components.Add(popupMenu);
                        popupMenu.Show();
                    }
                } 
                else if(activeScene == popupMenu)
                {
                    // Input is ignored while the popup fades, so one press cannot trigger two
                    // choices.
                    if(!popupMenu.fading)
                    {
                        String menuchoice = popupMenu.retval;

                        //  If useful to backtrack out, do like b/f back
                        if((b_released && gps.Buttons.B == ButtonState.Pressed) || 
                           (back_released && gps.Buttons.Back == ButtonState.Pressed) ||
                           kbs.IsKeyDown(Keys.LeftControl))  // This is backtrack on keyboard only: leftControl
                        {
                            a_released = false;
                            start_released = false;
                            b_released = false;
                            back_released = false;
                            laststickparsed = playerInfo.playerIndex;
                            // Clearing this makes the hidden popup return to the scene behind it
                            // rather than the game list.
                            levelList.possibleNewGame = false;
                            popupMenu.FadeOut();
                        }

                        //  Use this to go choose a new game inside popupmenu as appropriate
                        if((a_released && gps.Buttons.A == ButtonState.Pressed) || 
                           (start_released && gps.Buttons.Start == ButtonState.Pressed) ||
                           kbs.IsKeyDown(Keys.Space))  // This is the computer start key
                        {
                            a_released = false;
                            start_released = false;
                            b_released = false;
                            back_released = false;

                            laststickparsed = playerInfo.playerIndex;

                            // Assign the player name from the SignedInGamer interfcae, if possible
                            gamer = Gamer.SignedInGamers[playerInfo.playerIndex];
                            if (gamer != null)
                            {
                                playerInfo.name = gamer.Gamertag;
                            }
                            else
                            {
                                playerInfo.name = "(guest)";
                            }

                            switch (menuchoice)
                            {
                                case "AbortGame":
                                    updateHighScore();
                                    SaveGameInfo();
                                    activeSceneBehindPopup.Dispose();
                                    Components.Remove(popupMenu);
                                    popupMenu.Dispose();
                                    Components.Remove(activeSceneBehindPopup);
                                    popupMenu.hideResume = true;
                                    popupMenu.selected = 0;
                                    highScoreList = new HighScoreList(this, false);
                                    Components.Add(highScoreList);
                                    activeScene = highScoreList;
                                    highScoreList.Show();
                                    break;
                                case "ExitGame":
                                    a_released = false;
                                    popupMenu.Dispose();
                                    activeSceneBehindPopup.Dispose();
                                    credits = new Credits(this);
                                    activeScene = credits;
                                    Components.Add(credits);
                                    credits.Show();
                                    break;
                                case "ControlHelp":
                                    popupMenu.Pause();
                                    activeScene = controlHelp;
                                    Components.Add(controlHelp);
                                    activeScene.backColor = activeSceneBehindPopup.backColor;
                                    controlHelp.Show();
                                    break;
                                case "StartNewGame":
                                       // Only a game in progress still needs its score recorded.
                                       // The failure path records it before reaching the popup.
                                       if (activeSceneBehindPopup is PlayLevel)  // Save out of the failure screen is already saved
                                       {
                                           updateHighScore();
                                           SaveGameInfo();
                                       }
                                       popupMenu.FadeOut();
                                       playerInfo.newGameSelected = true;
                                       levelList.possibleNewGame = true;
                                    break;
                                case "ResumeGame":
                                    popupMenu.FadeOut();
                                    break;
                                case "HighScores":
                                    popupMenu.Pause();
                                    highScoreList = new HighScoreList(this, true);
                                    Components.Add(highScoreList);
                                    activeScene = highScoreList;
                                    highScoreList.Show();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // The transition happens only once the fade-out finishes and Visible goes
                    // false. possibleNewGame decides whether it leads to the game list or back to
                    // the scene behind.
                    if (!popupMenu.Visible)
                        {
                            if(levelList.possibleNewGame)
                                {
                                // 11/07/18: Subtle bug fix. The curent levelSong takes a one half second fadeout, so the time of
                                //             popup menu hide and level list show are not aligned. Therefore the new song
                                //             is left playing if another song is playing. The logic can simply be enhanced
                                //             to stop the current song (and make it go away right away) in all cases.
                                if (playerInfo.levelSong != null)
                                    {
                                    if (playerInfo.levelSong.IsPlaying)
                                        {
                                        playerInfo.levelSong.Stop(AudioStopOptions.Immediate);
                                        }
                                    }
                                // The title screen becomes the scene behind from here on. Later
                                // screens copy its backColor.
                                activeSceneBehindPopup = titleScreen;
                                levelList.BackDisabled = false;

                                Components.Add(gameList);
                                activeSceneBehindPopup.Hide();
                                Components.Remove(levelList);
                                Components.Remove(popupMenu);
                                popupMenu.Dispose();
                                activeScene = gameList;
                                activeScene.Show();
                                }
                            else
                                {
                                Components.Remove(popupMenu);
                                activeScene = activeSceneBehindPopup;
                                activeScene.Show();
                                }
                        }

                    // 16 Oct 18 This is a repair of the index rangle, which is 0 thru 3 for the 360, but in XNA 4 is an enumerated data type
                    if (activeScene == popupMenu && popupMenu.Visible && !popupMenu.fading)
                        {
                            // Each frame the popup is open, control moves to the next connected
                            // pad, wrapping from Four to One. Every connected pad takes turns
                            // driving the menu. The loop exits only on a connected pad.
                            do
                                {
                                    if(playerInfo.playerIndex < PlayerIndex.Four)playerInfo.playerIndex = playerInfo.playerIndex + 1;
                                    else playerInfo.playerIndex = PlayerIndex.One;
                                    gps = GamePad.GetState(playerInfo.playerIndex);
                                 }
                            while(!gps.IsConnected);
                        }

                } 
                else if (activeScene == gameList)
                {
                    //
                    // This is after the very first time a game component is selected. Everything else
                    // is sticky throughout the whole game.
                    //
                    if (gameList.displaywarning)
                    {
                            b_released = false;
                    }
                    else
                    {
                        if ((b_released && gps.Buttons.B == ButtonState.Pressed) ||    // This is the back button program (go to Titlescreen)
                            (back_released && gps.Buttons.Back == ButtonState.Pressed) ||  // Alternate
                            kbs.IsKeyDown(Keys.LeftControl))  // Keyboard version
                        {
                            a_released = false;
                            start_released = false;
                            b_released = false;
                            back_released = false;
                            laststickparsed = playerInfo.playerIndex;
                            levelList.possibleNewGame = false;
                            Components.Remove(gameList);
                            popupMenu.reset();
                            if( level != null)
                            {
                                Components.Remove(level);
                                level.Dispose();
                            }
                            activeScene = titleScreen;
                            activeScene.Show();
                        }
                        if ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to start playing the game
                            (start_released && gps.Buttons.Start == ButtonState.Pressed) ||  // Alternate to start
                            kbs.IsKeyDown(Keys.Space))  // Keyboard option: Space to start
                        {
                            a_released = (gps.Buttons.A == ButtonState.Released);
                            start_released = (gps.Buttons.Start == ButtonState.Released);
                            // An unnamed slot is claimed by the current player. A slot owned by
                            // another name shows the warning instead of loading. Example: a slot
                            // named "(guest)" rejects a signed-in player.
                            if ((gameInfo.gamename[gameList.gamenum] == "") || (gameInfo.gamename[gameList.gamenum] == null))
                            {
                                gameInfo.gamename[gameList.gamenum] = playerInfo.name;
                            }
                            if (playerInfo.name != gameInfo.gamename[gameList.gamenum])
                            {
                                gameList.displaywarning = true;
                            }
                            else
                            {
                                playerInfo.gamenum = gameList.gamenum;
                                SaveGameInfo();
                                levelList.reset();
                                Components.Remove(gameList);
                                Components.Add(levelList);
                                // activeSceneBehindPopup is the title screen here, set when the
                                // game list opened.
                                levelList.backColor = activeSceneBehindPopup.backColor;
                                Components.Remove(popupMenu);
                                popupMenu.Dispose();
                                activeScene = levelList;
                                activeScene.Show();
                            }
                        }
                    }
                } 
                else if(activeScene == levelList)
                {
                    if(levelList.alldone)
                    {
                        levelList.reset();

                        levelList.Hide();
                        Components.Remove(levelList);
                        alldone = new AllDone(this);
                        Components.Add(alldone);
                        activeScene = alldone;
                        activeScene.Show();
                    }
                    else
                    {

                    //  Check if playlevel has user wanting a pause for popupmenu
                    if (start_released && gps.Buttons.Start == ButtonState.Pressed ||    // This is the start button program
                        kbs.IsKeyDown(Keys.Enter))  // Keyboard
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;

                        laststickparsed = playerInfo.playerIndex;

                        levelList.Pause();
                        activeSceneBehindPopup = levelList;
                        activeScene = popupMenu;
                        popupMenu.hideResume = false;
                        popupMenu.selected = 0;
                        Components.Add(popupMenu);

                        // The level is disposed once the popup opens over the list, so ResumeGame
                        // here returns to the list rather than a level.
                        if(level != null)
                            {
                            Components.Remove(level);
                            level.Dispose();
                            }

                        popupMenu.Show();
                        activeScene.backColor = activeSceneBehindPopup.backColor;
                    }

                    if(!levelList.BackDisabled)
                    {
                        if ((b_released && gps.Buttons.B == ButtonState.Pressed) ||    // This is the back button program (go to Titlescreen)
                            (back_released && gps.Buttons.Back == ButtonState.Pressed) ||   // Alternate
                             kbs.IsKeyDown(Keys.LeftControl))  // Keyboard version
                        {
                            a_released = false;
                            start_released = false;
                            b_released = false;
                            back_released = false;
                            laststickparsed = playerInfo.playerIndex;
                            levelList.possibleNewGame = false;
                            Components.Remove(levelList);
                            popupMenu.reset();
                            activeScene = titleScreen;
                            activeScene.Show();
                        }
                    }

                        // Check if this game or the computer have asked to start a level
                    if ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to play a level
                        (start_released && gps.Buttons.Start == ButtonState.Pressed) ||
                        kbs.IsKeyDown(Keys.Space))  // Keyboard option: Space this is the computer only key to start a level
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;

                        // Here getting level number to try to play from levelList
                        if (!levelList.levelName[levelList.levelNum].completed &&
                            gameInfo.unlocked[levelList.levelNum*10 + playerInfo.gamenum]  ||
                            (Guide.IsTrialMode && levelList.levelNum == 4))
                        {
                            // The try/catch is the whole body of this if, so the else below pairs
                            // with it. In trial mode level 4 opens the marketplace instead of
                            // starting.
                            if (Guide.IsTrialMode && (levelList.levelNum == 4) && !Guide.IsVisible)
                                try
                                {
                                    // This screen is triggered from changing level, rather than from changing worlds.
                                    // So if this is the only way to buy, this is inconsistent overall.
                                    Guide.ShowMarketplace(playerInfo.playerIndex);
                                }
                                catch
                                {
                                    levelList.purchaseerror = true;
                                }
                            else
                            {
                                titleScreen.Hide();
                            Components.Remove(level);
                            currentLevelNum = levelList.levelNum;
                            if( level != null)
                                {
                                level.Dispose();
                                }
                            level = new Level(this, currentLevelNum,
                                levelList.levelName[levelList.levelNum].unlocktext);
                            Components.Add(level);

                            //  At this point, so long as the level load succeeded, we are safe to reset the score (etc.)
                            playerInfo.reset();

                            //  Set a flag to clear this (and the lives) only on the very first level selected. 
                            if(levelList.possibleNewGame)
                            {
                            levelList.reset();
                            }

                            if(playerInfo.newGameSelected)
                            {
                            // newGameSelected is not cleared here, so resetGame repeats on each
                            // level start until something else clears it.
                            playerInfo.resetGame();
                            }

                            levelList.Hide();
                            Components.Remove(levelList);

                            activeScene = level;
                            level.Show();
                            }
                        }
                    }
                    }
                } 
                else if(activeScene == controlHelp)
                {
                    // This is back button, to not pause game, no choice is offered: go controls to popupmenu to titlescreen
                    if ((b_released && gps.Buttons.B == ButtonState.Pressed) ||    // This is back button
                        (back_released && gps.Buttons.Back == ButtonState.Pressed) ||  // Alternate
                        kbs.IsKeyDown(Keys.LeftControl))  // Keyboard version
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;

                        laststickparsed = playerInfo.playerIndex;
                        controlHelp.FadeOut();
                    }

                    if (!controlHelp.Visible)
                    {
                        Components.Remove(controlHelp);
                        popupMenu.Show();
                        activeScene = popupMenu;
                    }
                } 
                else if(activeScene == controllerDisconnected)
                {
                    //  Wait for the actual controller combo, or just a button
                    if(waitForController(gps, kbs))
                        {
                        controllerDisconnected.FadeOut();
                        }

                    // The scene behind was only paused, so re-enabling it resumes where it
                    // stopped.
                    if (!controllerDisconnected.Visible)
                        {
                        Components.Remove(controllerDisconnected);
                        activeScene = activeSceneBehindControllerDisconnected;
                        activeScene.Enabled = true;
                    }

                } 
                else if(activeScene == endLevel)
                {
                if ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to play a level
                        (start_released && gps.Buttons.Start == ButtonState.Pressed) ||
                        kbs.IsKeyDown(Keys.Space))  // Keyboard option: Space this is the computer only key to start a level
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;
                        endLevel.readyToGo = true;

                    }

                if(!endLevel.Visible)
                    {
                        levelList.BackDisabled = true;
                        Components.Remove(endLevel);
                        endLevel.Dispose();
                        Components.Add(levelList);
                        levelList.backColor = activeSceneBehindPopup.backColor;
                        activeSceneBehindPopup = levelList;
                        activeScene = activeSceneBehindPopup;
                        // A slide step is set only when the finished level is not the last, so the
                        // selection can move forward.
                        if(levelList.levelNum < (levelList.lastlevel - 1))
                            {
                            levelList.selectSlideInc = 1;
                            }
                        activeScene.Show();
                    }
                } 
                else if (activeScene == missionFailed)
                {
                    if ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to play a level
                        (start_released && gps.Buttons.Start == ButtonState.Pressed))
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;

                        missionFailed.FadeOut();
                        // The choice is stored at press time but applied only after the fade-out
                        // ends.
                        continuegame = true;
                    }

                    if ((b_released && gps.Buttons.B == ButtonState.Pressed))
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;

                        missionFailed.FadeOut();
                        continuegame = false;
                    }

                    if (!missionFailed.Visible)
                    {
                        // Both choices record the score and save before leaving the failure
                        // screen.
                        updateHighScore();
                        SaveGameInfo();
                        if (continuegame)
                            {
                            Components.Remove(missionFailed);
                            Components.Remove(level);
                            popupMenu.hideResume = false;
                            popupMenu.selected = 0;
                            activeScene = levelList;
                            Components.Add(levelList);
                            levelList.Show();

                        }
                        else
                        {
                            Components.Remove(missionFailed);
                            Components.Remove(level);
                            popupMenu.hideResume = true;
                            popupMenu.selected = 0;
                            highScoreList = new HighScoreList(this, false);
                            Components.Add(highScoreList);
                            activeScene = highScoreList;
                            highScoreList.Show();
                        }
                    
                    }
                }
                else if (activeScene == highScoreList)
                {
                    if ((!highScoreList.bforback && ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to play a level
                        (start_released && gps.Buttons.Start == ButtonState.Pressed))) ||
                        (highScoreList.bforback && ((b_released && gps.Buttons.B == ButtonState.Pressed) || 
                        (back_released && gps.Buttons.Back == ButtonState.Pressed))))
                    {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;

                        SaveGameInfo();
                        Components.Remove(highScoreList);
                        highScoreList.Dispose();
                        // bforback is true only for the list opened from the popup's HighScores
                        // entry. That list returns to the popup, and the others go to the title.
                        if(highScoreList.bforback)
                        {
                            activeScene = popupMenu;
                            popupMenu.Show();
                        }
                        else
                        {
                            activeScene = titleScreen;
                            titleScreen.Show();
                        }
                    }

                }
                else if(activeScene == alldone)
                    {
                    if ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to play a level
                        (start_released && gps.Buttons.Start == ButtonState.Pressed))
                        {
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;
                        Components.Remove(alldone);
                        popupMenu.hideResume = true;
                        popupMenu.selected = 0;
                        highScoreList = new HighScoreList(this, false);
                        Components.Add(highScoreList);
                        activeScene = highScoreList;
                        highScoreList.Show();
                        }
                    }
                else if(activeScene == credits)
                    {
                    if ((a_released && gps.Buttons.A == ButtonState.Pressed) ||    // This is the key to exit the game
                        (start_released && gps.Buttons.Start == ButtonState.Pressed) ||
                         kbs.IsKeyDown(Keys.Space))  // Keyboard option: Space this is the computer only key to exit
                    {
                        // Saved before Exit because this is the normal way out.
                        SaveGameInfo();
                        Exit();
                    }
                }
            }

            base.Update(gameTime);
        }

        //
        // This draws the whole screen.
        //
        protected override void Draw(GameTime gameTime)
        {
            // Components drawn in base.Draw all run inside this one Begin/End pair.
            // NonPremultiplied means textures are blended with plain, not premultiplied, alpha.
            GraphicsDevice.Clear(activeScene.backColor);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            base.Draw(gameTime);

            spriteBatch.End();
        }

        //
        // This waits for a controller or keyboard to be used, and a controller to be assigned.
        // It returns true after it finds a controller used, and assigns the correct controller for this user.
        //  
        protected bool waitForController(GamePadState gps, KeyboardState kbs)
        {
            bool ctrlOrKeybd = false;
            for(PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    gps = GamePad.GetState(playerIndex);
                    if((a_released && gps.Buttons.A == ButtonState.Pressed) ||
                        start_released && gps.Buttons.Start == ButtonState.Pressed || 
                        kbs.IsKeyDown(Keys.Enter))
                        {
                        playerInfo.playerIndex = playerIndex;
                        a_released = false;
                        start_released = false;
                        b_released = false;
                        back_released = false;
                        laststickparsed = playerInfo.playerIndex;

                        // Assign the player name from the SignedInGamer interfcae, if possible
                        gamer = Gamer.SignedInGamers[playerIndex];
                        if (gamer != null)
                        {
                            playerInfo.name = gamer.Gamertag;
                        }
                        else
                        {
                            playerInfo.name = "(guest)";
                        }

                        ctrlOrKeybd = true;
                        break;
                        }
                }
            return ctrlOrKeybd;
        }

        //
        // The first time XNA accesses game info, this will cause the GamerFinder to come up
        //
        protected void SaveGameInfo()
        {
            //      From AdvancedSerializationSample in
            //        http://create.msdn.com/en-US/education/catalog/sample/2d_platformer
            try
            {
                if (myGameState.Device != null)
                {
                    // FileMode.Create below replaces any earlier save outright. XmlSerializer
                    // writes the public members of GameInfo.
                    using (StorageContainer container = myGameState.Device.OpenContainer("MechFishGameInfo"))
                    {
                        // Get the path of the save game
                        string filename = Path.Combine(container.Path, "savegame.sav");

                        // Open the file, creating it if necessary
                        FileStream stream = File.Open(filename, FileMode.Create);

                        // Convert the object to XML data and put it in the stream
                        XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));

                        serializer.Serialize(stream, gameInfo);

                        // Close the file
                        stream.Close();
                        container.Dispose();
                    }
                }
            }
            catch
            {
                // Any save failure drops the device, so Update reopens the storage selector.
                storagePending = false;
                myGameState.Device = null;
            }        
        }

        //
        //  Like load, this will cause the game finder to come up.
        //
        protected bool LoadGameInfo()
        {
            // True only when no exception occurred. A missing file or a null device still succeeds
            // with a fresh GameInfo.
            bool retval = false;

            try
            {
                if (myGameState.Device != null)
                {
                    using (StorageContainer container = myGameState.Device.OpenContainer("MechFishGameInfo"))
                    {
                        // Get the path of the save game
                        string filename = Path.Combine(container.Path, "savegame.sav");

                        // Check to see whether the save exists
                        if (File.Exists(filename))
                        {
                            // Open the file
                            using FileStream stream = File.Open(filename, FileMode.Open);

                            // Read the data from the file
                            XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));

                            gameInfo = (GameInfo)serializer.Deserialize(stream);

                            // Close the file
                            stream.Close();
                        }
                        else
                        {
                            // If no file, create a blank initial file
                            // Along with a base gameInfo object
                            gameInfo = new GameInfo();
                        }
                        container.Dispose();
                    }
                }
                else
                {
                    // Make up an arbitrary GameInfo for testing, so there is no trouble
                    gameInfo = new GameInfo();
                }
                Services.RemoveService(typeof(GameInfo));
                Services.AddService(typeof(GameInfo), gameInfo);
                // Recreated after the new GameInfo is registered, so both lists are built while
                // the loaded data is in the services.
                levelList = new LevelList(this); // Temp, for debug (assignments to see if they go away in the disposals in Update())
                gameList = new GameList(this);
                retval = true;
            }
            catch
            {

            }

            return retval;
        }

        //
        // Checks the game info for whether the current player has a new high score.
        // If so, writes that high score before showing the leaderboard.
        //
        public void updateHighScore()
        {
            playerInfo.newhighscore = false;
            Boolean foundNewHighScore = false;

            //  Save the current high score if the game is not strung out 
            if (playerInfo.score > 0)
                {
                for (int i = 0; i < 10; i++)
                    {
                    // Here we maintain the list of top ten high scores. We never clear a space, so as long
                    // as there are at least ten entries, we never need to check for remaining clear spaces.
                    if (foundNewHighScore == false && playerInfo.score > gameInfo.highScore[i])
                        {
                        foundNewHighScore = true;
                        playerInfo.newhighscore = true;

                        //  This is ticket #343. There is an error when the game restarts mid level and the same score is cranked up.
                        //    first extra entry is added to the high score list. I can't track it down at this point (a note in the
                        //      other coding structures that is the way it is supposed to work). Therefore the extra code
                        //      check attached to the next IF statement.
                        // 
                        // It looks like this: just fixed it inside. No doubt it is wise to break out of the loops here,
                        // because the rest of the loop will always be at most that bad.
                        if(i>0)
                            {
                            // If the same name and score already sit above index i, nothing is
                            // written. This stops one game being entered twice.
                            for(int j = 0; j < i; j++)
                                {
                                if(gameInfo.highScore[j] == playerInfo.score && gameInfo.highScoreName[j] == playerInfo.name)
                                    {
                                    playerInfo.newhighscore = false;
                                    }
                                }
                            }

                        if(playerInfo.newhighscore)
                            {
                            playerInfo.newhighscorenum = i;

                            // This writes a new high score and copies the rest down if the score is higher.
                            for (int j = 9; j >= (i+1); j--)
                                {
                                gameInfo.highScore[j] = gameInfo.highScore[j - 1];
                                gameInfo.highScoreName[j] = gameInfo.highScoreName[j - 1];
                                }
                            gameInfo.highScore[i] = playerInfo.score;
                            gameInfo.highScoreName[i] = playerInfo.name;
                            }
                        }
                    }
                }
            }
        }
}
