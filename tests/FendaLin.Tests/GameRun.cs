using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FendaLin.Tests
{
    /// <summary>
    /// Runs PlatformerGame as Program.Main makes it (virtual pad attached) inside its own Run loop,
    /// and steps a test script once a frame from a drawable component. A script yields the number
    /// of frames to wait; keys reach the game as SDL key events, pad buttons through the pad.
    /// </summary>
    class GameRun : DrawableGameComponent
    {
        public const int A = 0, B = 1, X = 2, Back = 4, Start = 6, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;

        public readonly PlatformerGame Game;
        readonly IEnumerator<int> script;
        int wait;

        GameRun(PlatformerGame game, Func<GameRun, IEnumerable<int>> script) : base(game)
        {
            Game = game;
            this.script = script(this).GetEnumerator();
        }

        /// Runs the calling test in a process of its own (MonoGame's audio does not come back in a
        /// process once a game is disposed); there it starts the game, runs the script to its end
        /// and exits the game.
        public static void Play(Func<GameRun, IEnumerable<int>> script, bool fullVersion = false)
        {
            if (Environment.GetEnvironmentVariable("FENDALIN_TEST_CHILD") == null)
            {
                var test = new System.Diagnostics.StackFrame(1).GetMethod();
                var start = new System.Diagnostics.ProcessStartInfo("dotnet", $"\"{typeof(GameRun).Assembly.Location}\" {test.DeclaringType.FullName} {test.Name}")
                    { RedirectStandardOutput = true, RedirectStandardError = true };
                start.Environment["FENDALIN_TEST_CHILD"] = "1";
                using (var child = System.Diagnostics.Process.Start(start))
                {
                    var error = child.StandardError.ReadToEndAsync();
                    string output = child.StandardOutput.ReadToEnd();
                    child.WaitForExit();
                    Assert.True(child.ExitCode == 0, output + error.Result);
                }
                return;
            }
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = !fullVersion;
            using (var game = new PlatformerGame())
            {
                VirtualGamePad.Attach();
                game.Components.Add(new GameRun(game, script));
                game.Run();
            }
        }

        /// The child process: runs one test method by its class and name.
        static int Main(string[] args)
        {
            try
            {
                var type = typeof(GameRun).Assembly.GetType(args[0]);
                type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        public static string SaveFolder { get { return Path.Combine(AppContext.BaseDirectory, "saves"); } }

        public override void Draw(GameTime gameTime)
        {
            if (wait-- > 0) return;
            if (script.MoveNext()) wait = script.Current;
            else Game.Exit();
        }

        // ---- input ----
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] ev);

        static readonly Dictionary<Keys, int> KeyCodes = new Dictionary<Keys, int>
        {
            { Keys.Space, 32 }, { Keys.Enter, 13 }, { Keys.A, 'a' }, { Keys.B, 'b' }, { Keys.C, 'c' }, { Keys.Q, 'q' }, { Keys.X, 'x' }, { Keys.Z, 'z' },
            { Keys.Right, 0x4000004F }, { Keys.Left, 0x40000050 }, { Keys.Down, 0x40000051 }, { Keys.Up, 0x40000052 },
        };

        public void Key(Keys key, bool down)
        {
            var ev = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(ev, 0);
            ev[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(KeyCodes[key]).CopyTo(ev, 20);
            SDL_PushEvent(ev);
        }

        /// Holds a key for two frames, then lets it go for two.
        public IEnumerable<int> Tap(Keys key)
        {
            Key(key, true);
            yield return 2;
            Key(key, false);
            yield return 2;
        }

        public IEnumerable<int> Press(int button)
        {
            VirtualGamePad.SetButton(button, true);
            yield return 2;
            VirtualGamePad.SetButton(button, false);
            yield return 2;
        }

        // ---- the game's own state, read and set the way its code does ----
        public T Get<T>(string field) { return (T)Of(Game, field); }
        public void Set(string field, object value) { SetOf(Game, field, value); }
        public object Call(string method, params object[] args) { return CallOf(Game, method, args); }
        internal Level Level { get { return Get<Level>("level"); } }
        public float IntroState { get { return Get<float>("introstate"); } }
        public int Menu { get { return Get<int>("menu"); } }

        public static object Of(object target, string field) { return Field(target.GetType(), field).GetValue(target); }
        public static void SetOf(object target, string field, object value) { Field(target.GetType(), field).SetValue(target, value); }
        public static object CallOf(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
        }
        static FieldInfo Field(Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        }

        /// Waits a frame at a time until the condition holds, and fails if it never does.
        public IEnumerable<int> Until(Func<bool> condition, string what, int frames = 300)
        {
            for (int i = 0; i < frames && !condition(); i++) yield return 1;
            Assert.True(condition(), what);
        }

        /// From the main menu with the arrow on a Start entry: opens the level select, starts the
        /// selected map, and skips its intro panel with the pad's A.
        public IEnumerable<int> StartSelectedLevel()
        {
            foreach (var f in Tap(Keys.Z)) yield return f;
            yield return 45;
            foreach (var f in Tap(Keys.Z)) yield return f;
            foreach (var f in Until(() => Get<bool>("levelIsLoaded"), "the map loads")) yield return f;
            yield return 5;
            foreach (var f in Press(A)) yield return f;
            foreach (var f in Until(() => Level.IntroTextTime <= 0, "the intro panel is skipped")) yield return f;
        }

        /// From the logos through the story slides to the main menu, as a player gets there.
        public IEnumerable<int> ToMainMenu()
        {
            for (int i = 0; i < 600 && IntroState < 3.01f; i++) yield return 1;
            foreach (var f in Tap(Keys.Space)) yield return f;
            for (int i = 0; i < 60 && Get<int>("setupState") < 100; i++) yield return 1;
            foreach (var f in Tap(Keys.Space)) yield return f;
            for (int i = 0; i < 120 && Get<int>("setupState") < 100; i++) yield return 1;
            yield return 30;
        }
    }
}
