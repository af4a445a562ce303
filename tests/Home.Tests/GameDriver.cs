using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Home.Tests
{
    /// <summary>
    /// Runs the real game on its own thread, in a fresh working directory, and drives it the way a
    /// player does: xdotool presses keys and clicks into its window under Xvfb. Checks run on the
    /// game thread at the end of an Update.
    /// </summary>
    sealed class GameDriver
    {
        sealed class DrivenHome : Home
        {
            public readonly ConcurrentQueue<Func<bool>> Checks = new ConcurrentQueue<Func<bool>>();

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                int n = Checks.Count;
                for (int i = 0; i < n && Checks.TryDequeue(out var check); i++)
                {
                    if (!check()) Checks.Enqueue(check);
                }
            }
        }

        /// <summary>
        /// MonoGame can run only one game in a process, on the first thread that uses it, so all
        /// in-process tests share this game, on its own thread, and begin with Fresh.
        /// </summary>
        private static readonly Lazy<GameDriver> shared = new Lazy<GameDriver>(() => new GameDriver());

        private DrivenHome game;
        private Window window;
        public readonly string Dir = Directory.CreateTempSubdirectory("home").FullName;

        private GameDriver()
        {
            Directory.SetCurrentDirectory(Dir);
            var started = new ManualResetEventSlim();
            Exception failure = null;
            new Thread(() =>
            {
                try
                {
                    game = new DrivenHome();
                    game.Checks.Enqueue(() => { started.Set(); return true; });
                    game.Run();
                }
                catch (Exception e) { failure = e; started.Set(); }
            }) { IsBackground = true }.Start();
            Assert.True(started.Wait(30000), "the game did not start");
            if (failure != null) throw new Exception("the game failed", failure);
            // Left of the middle of the screen, where a second game started by a test opens.
            On(g => { g.Window.Position = new Point(0, 0); return 0; });
            window = new Window(Environment.ProcessId);
        }

        /// <summary>
        /// The shared game back on its menu, as after a return from a round, with highscore.txt
        /// holding storedHighscore or absent, and the mouse at rest in a corner.
        /// </summary>
        public static GameDriver Fresh(string storedHighscore = null)
        {
            var d = shared.Value;
            string file = Path.Combine(d.Dir, "highscore.txt");
            File.Delete(file);
            if (storedHighscore != null) File.WriteAllText(file, storedHighscore);
            Xdo("mousemove 590 790 sleep 0.2");
            d.On(g =>
            {
                Set(g, "gameState", "menu");
                var play = Get<Play>(g, "play");
                if (Get<bool>(play, "paused")) play.PauseGame();
                play.SetReturnToMenu(false);
                Get<Highscore>(g, "highscore").SetReturnToMenu(false);
                Get<Credits>(g, "credits").SetReturnToMenu(false);
                Get<Menu>(g, "menu").MadeActive("play");
                return 0;
            });
            return d;
        }

        /// <summary>Starts the built game as a player does, and returns its process and window.</summary>
        public static (Process, Window) StartProcess()
        {
            var p = Process.Start(new ProcessStartInfo("dotnet", "Home.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
            });
            return (p, new Window(p.Id));
        }

        /// <summary>Runs f on the game thread after the next Update and returns its result.</summary>
        public T On<T>(Func<Home, T> f)
        {
            T result = default;
            Until(g => { result = f(g); return true; });
            return result;
        }

        /// <summary>Runs f after each Update until it returns true.</summary>
        public void Until(Func<Home, bool> f, int ms = 10000)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            game.Checks.Enqueue(() =>
            {
                try { if (!f(game)) return false; done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
                return true;
            });
            if (!done.Task.Wait(ms)) throw new TimeoutException("not reached within " + ms + " ms");
        }

        static FieldInfo Field(object o, string name)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return f;
            }
        }

        public static T Get<T>(object o, string field) => (T)Field(o, field).GetValue(o);

        public static void Set(object o, string field, object value) => Field(o, field).SetValue(o, value);

        public T Get<T>(string path)
        {
            return On(g =>
            {
                object o = g;
                foreach (string f in path.Split('.')) o = Get<object>(o, f);
                return (T)o;
            });
        }

        /// <summary>
        /// Asserts that ten frames of the current screen leave no more graphics resources on the
        /// device than there were before them.
        /// </summary>
        public void AssertFramesMakeNoResources()
        {
            int Resources() => On(g => Get<System.Collections.Generic.List<WeakReference>>(g.GraphicsDevice, "_resources").Count);
            int before = Resources();
            for (int i = 0; i < 10; i++) Until(g => true);
            Assert.True(Resources() <= before, "the frames made graphics resources");
        }

        public static void Xdo(string args)
        {
            using var p = Process.Start("xdotool", args);
            p.WaitForExit();
        }

        public void Click(int x, int y, bool release = true) => window.Click(x, y, release ? "mouseup 1 sleep 0.2" : "");

        public void Key(string key, bool release = true) => window.Key(key, release);
    }

    /// <summary>
    /// The window of a game process on the X display, which xdotool focuses before it types
    /// into it, and clicks into, holding the left button across frames.
    /// </summary>
    sealed class Window
    {
        private readonly string id;
        private readonly int x, y;

        public Window(int pid)
        {
            id = Output($"search --sync --onlyvisible --pid {pid}").Trim();
            var at = Regex.Match(Output("getwindowgeometry " + id), @"Position: (\d+),(\d+)");
            x = int.Parse(at.Groups[1].Value);
            y = int.Parse(at.Groups[2].Value);
        }

        private static string Output(string args)
        {
            using var p = Process.Start(new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true });
            return p.StandardOutput.ReadToEnd();
        }

        public void Click(int x, int y, string then) => GameDriver.Xdo($"mousemove {this.x + x} {this.y + y} sleep 0.2 mousedown 1 sleep 0.2 {then}");

        public void Key(string key, bool release = true) =>
            GameDriver.Xdo($"windowfocus --sync {id} keydown {key} " + (release ? $"sleep 0.2 keyup {key} sleep 0.2" : ""));
    }
}
