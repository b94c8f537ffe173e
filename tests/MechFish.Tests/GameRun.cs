using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MechFish.Tests
{
    // Runs Game1 through Game.Run() as Program.Main joins it (with the stand-in controller), and
    // plays a script of steps, one step at a time, each Update. The save folder is a fresh one per run
    // unless a run is handed the folder of an earlier one.
    public class GameRun
    {
        public Game1 game;
        public VirtualGamePad pad;
        public string saveDir;
        /// <summary>
        /// Steps in order, each a name and a condition. A step passes on the first Update its
        /// condition returns true, and the name shows in failure messages.
        /// </summary>
        readonly List<KeyValuePair<string, Func<bool>>> steps = new List<KeyValuePair<string, Func<bool>>>();
        /// <summary>
        /// Index of the "the game exits" step, at which an ending run still passes; -1 when the
        /// script has none.
        /// </summary>
        int exitStep = -1;
        /// <summary>
        /// Static, so every game run in this process stays referenced to the end.
        /// </summary>
        static readonly List<Game1> finished = new List<Game1>();

        public GameRun(string saveDir = null)
        {
            this.saveDir = saveDir ?? Directory.CreateTempSubdirectory("mechfish").FullName;
            // This is set before Game1 is built, so the save path lands under this run's folder,
            // as SaveFile expects.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", this.saveDir);
            game = new Game1();
            // The pad plugs itself in only if SDL sees no joystick. Run unplugs it at the end, so
            // the next run's pad can plug in again.
            pad = new VirtualGamePad(game);
            game.Components.Add(pad);
        }

        public string SaveFile
        {
            get { return Path.Combine(saveDir, "MechFish", "MechFishGameInfo", "savegame.sav"); }
        }

        public GameRun Until(string what, Func<bool> done)
        {
            steps.Add(new KeyValuePair<string, Func<bool>>(what, done));
            return this;
        }

        public GameRun Do(Action action)
        {
            // A Do step always completes on the frame it runs.
            return Until(action.Method.Name, () => { action(); return true; });
        }

        // The game is expected to exit by itself on this key.
        public GameRun ExitsOn(Keys key)
        {
            Do(() => pad.Held.Add(key));
            // The key is never released and the next step never completes, so the run can end only
            // by the game exiting by itself.
            exitStep = steps.Count;
            return Until("the game exits", () => false);
        }

        public GameRun Wait(int frames)
        {
            int left = frames;
            // The step completes on the frames-th call: Wait(1) finishes on its first frame, and
            // Wait(0) or less does too.
            return Until("wait " + frames, () => --left <= 0);
        }

        public GameRun Hold(Keys key, int frames)
        {
            return Hold(pad.Held, key, frames);
        }

        GameRun Hold(List<Keys> held, Keys key, int frames)
        {
            // The 6 released frames let the game see the key go up before any next press of the
            // same key.
            return Do(() => held.Add(key)).Wait(frames).Do(() => held.Remove(key)).Wait(6);
        }

        public GameRun Press(Keys key)
        {
            return Hold(key, 6);
        }

        // Holds a key the game reads from the keyboard itself, in the list MonoGame's SDL platform keeps
        // (set when the game is constructed).
        public GameRun HoldKeyboard(Keys key, int frames)
        {
            // This mutates the very list MonoGame reads for the keyboard state, so the game sees
            // the key as typed. Renaming the private field breaks this.
            return Hold((List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null), key, frames);
        }

        // Skips the logo with A, as a player may.
        public GameRun Title()
        {
            // The script waits for fullyloaded because the title prompt shows only from then.
            return Until("logo", () => game.activeScene == game.logoScreen).Wait(10).Press(Keys.A)
                .Until("title screen", () => game.activeScene == game.titleScreen && game.titleScreen.fullyloaded);
        }

        // Presses the key and waits for the popup menu to have expanded.
        public GameRun OpenMenu(Keys key)
        {
            return Press(key).Until("popup menu", () => game.activeScene == game.popupMenu && Field<bool>(game.popupMenu, "mifullyloaded")).Wait(5);
        }

        public GameRun Menu()
        {
            return Title().OpenMenu(Keys.A);
        }

        public GameRun NewGame()
        {
            return Menu().Press(Keys.A).Until("game list", () => game.activeScene == game.gameList && game.gameList.Visible);
        }

        public GameRun LevelList()
        {
            return NewGame().Press(Keys.A).Until("level list", () => game.activeScene == game.levelList && game.levelList.Visible);
        }

        // Plays a mission from the level list, once its start delay is over.
        public GameRun Mission(int levelNum)
        {
            return LevelList()
                .Do(() => { game.gameInfo.unlocked[levelNum * 10] = true; game.levelList.levelNum = levelNum; })
                .Press(Keys.A)
                .Until("mission " + levelNum, () => game.activeScene == game.level && Field<int>(game.level, "startdelay") == 0);
        }

        // Runs rules on the title screen of a running game.
        public static void OnTitle(Action<Game1> rules)
        {
            GameRun run = new GameRun();
            run.Title().Do(() => rules(run.game)).Run();
        }

        // Runs a test with the billing stand-in switched to the full game.
        public static void FullGame(Action test)
        {
            try
            {
                // Trial mode is static. Tests run one at a time, and finally always puts it back
                // to true, not to its previous value.
                Guide.IsTrialMode = false;
                test();
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        // Writes a save file for the run to load at start.
        public void Save(GameInfo gameInfo)
        {
            // The nested folders must exist first. Call this before Run, since the game loads the
            // file at start.
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
            using (FileStream stream = File.Create(SaveFile))
                new XmlSerializer(typeof(GameInfo)).Serialize(stream, gameInfo);
        }

        public GameInfo Saved()
        {
            using (FileStream stream = File.OpenRead(SaveFile))
                return (GameInfo)new XmlSerializer(typeof(GameInfo)).Deserialize(stream);
        }

        // Runs the script; the game exits when the script is done, or fails on a step that takes too long.
        public void Run(int maxFramesPerStep = 1200)
        {
            string failed = null;
            Exception error = null;
            int step = 0, frames = 0;
            game.Components.Add(new Driver(game, () =>
            {
                // Once the script has failed or ended, this keeps returning true, so Exit is asked
                // for on every frame until the loop stops.
                if (failed != null || step >= steps.Count)
                    return true;
                bool done;
                try
                {
                    done = steps[step].Value();
                }
                catch (Exception e)
                {
                    // The exception is caught inside the game loop so the game exits normally. It
                    // is thrown again after Run returns, with the step's name.
                    error = e;
                    return true;
                }
                if (done)
                {
                    step++;
                    frames = 0;
                }
                else if (++frames > maxFramesPerStep)
                    failed = steps[step].Key;
                return failed != null || step >= steps.Count;
            }));
            // Not disposed, and kept from the finalizer: MonoGame cannot bring SDL's GL and OpenAL up again in
            // the same process after that. SDL stays up, so the stand-in controller is unplugged for the next
            // game to plug in its own.
            game.Run();
            finished.Add(game);
            // The pad may already be unplugged, for example after an odd number of F12 presses.
            if (Field<IntPtr>(pad, "joystick") != IntPtr.Zero)
                typeof(VirtualGamePad).GetMethod("Unplug", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pad, null);
            if (error != null)
                throw new Exception("at: " + steps[step].Key, error);
            Assert.True(failed == null, "timed out at: " + failed);
            // A run ending before its last step passes only at exitStep.
            Assert.True(step == steps.Count || step == exitStep, "the game exited at: " + (step < steps.Count ? steps[step].Key : ""));
        }

        public static T Field<T>(object o, string name)
        {
            return (T)FieldInfo(o, name).GetValue(o);
        }

        public static void SetField(object o, string name, object value)
        {
            FieldInfo(o, name).SetValue(o, value);
        }

        static FieldInfo FieldInfo(object o, string name)
        {
            // This walks the base types because GetField on a derived type does not return private
            // fields declared in a base.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        class Driver : GameComponent
        {
            readonly Func<bool> tick;

            public Driver(Game game, Func<bool> tick) : base(game)
            {
                this.tick = tick;
            }

            public override void Update(GameTime gameTime)
            {
                if (tick())
                    Game.Exit();
            }
        }
    }
}
