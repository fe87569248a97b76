using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MyLibrary;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using Stubs;
using Xunit;

namespace MyLibrary.Tests
{
    /// <summary>
    /// Runs one Game1, made as Program makes it, on its own thread for all the tests of the
    /// process (much of the program's state is static). Tests hand work to the game thread and
    /// wait for frames; input comes from the virtual controller and SDL key events.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        public static readonly string StorageFolder = Path.Combine(Path.GetTempPath(), "mylibrary-tests-" + Environment.ProcessId);

        readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        readonly ConcurrentQueue<Action> drawWork = new ConcurrentQueue<Action>();
        readonly Thread thread;
        readonly ManualResetEventSlim started = new ManualResetEventSlim();
        Exception failure;
        long frames;

        public Game1 Game { get; private set; }

        public GameHost()
        {
            if (Directory.Exists(StorageFolder))
            {
                Directory.Delete(StorageFolder, true);
            }
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", StorageFolder);

            thread = new Thread(Run) { IsBackground = true, Name = "Game" };
            thread.Start();
            if (!started.Wait(TimeSpan.FromSeconds(60)) || failure != null)
            {
                throw new InvalidOperationException("The game did not start.", failure);
            }
            VirtualGamePad.Attach();
            Frames(5);
        }

        void Run()
        {
            try
            {
                using (Game = new Game1())
                {
                    Game.Components.Add(new Driver(this));
                    Game.Run();
                }
            }
            catch (Exception e)
            {
                failure = e;
                started.Set();
            }
        }

        /// <summary>
        /// Runs the tests' work after each update, and counts frames by Draw: under load the
        /// game runs several updates for one read of the input, once a frame.
        /// </summary>
        class Driver : DrawableGameComponent
        {
            readonly GameHost host;

            public Driver(GameHost host) : base(host.Game)
            {
                this.host = host;
                UpdateOrder = int.MaxValue;
                DrawOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                host.started.Set();
                // Work queued while this runs waits for the next update.
                for (int count = host.work.Count; count > 0 && host.work.TryDequeue(out Action action); count--)
                {
                    action();
                }
            }

            public override void Draw(GameTime gameTime)
            {
                while (host.drawWork.TryDequeue(out Action action))
                {
                    action();
                }
                Interlocked.Increment(ref host.frames);
            }
        }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        /// <summary>
        /// Runs f on the game thread between two updates and returns its result.
        /// </summary>
        public T Get<T>(Func<T> f)
        {
            if (Thread.CurrentThread == thread)
            {
                return f();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Enqueue(() =>
                {
                    try { result = f(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                {
                    throw new TimeoutException("The game thread did not answer." + failure);
                }
            }
            if (error != null)
            {
                throw new InvalidOperationException("On the game thread: " + error.Message, error);
            }
            return result;
        }

        public void Do(Action action)
        {
            Get(() => { action(); return true; });
        }

        /// <summary>
        /// The colour of a pixel of the next frame, once the game has drawn it.
        /// </summary>
        public Color Pixel(int x, int y)
        {
            Color[] pixel = new Color[1];
            using (var done = new ManualResetEventSlim())
            {
                drawWork.Enqueue(() => { Game.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1); done.Set(); });
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "The game did not draw.");
            }
            return pixel[0];
        }

        public void Frames(int count)
        {
            long end = Interlocked.Read(ref frames) + count;
            while (Interlocked.Read(ref frames) < end)
            {
                if (!thread.IsAlive)
                {
                    throw new InvalidOperationException("The game ended.", failure);
                }
                Thread.Sleep(2);
            }
        }

        public void WaitFor(Func<bool> condition, string what, double seconds = 15)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Get(condition))
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what + "; screens: " +
                    string.Join(", ", Screens.Select(x => x.GetType().Name + " " + x.ScreenState + (x.IsExiting ? " exiting" : ""))));
                Frames(1);
            }
        }

        public GameScreen[] Screens
        {
            get { return Get(() => ScreenManager.GetScreens()); }
        }

        /// <summary>
        /// The topmost screen that isn't leaving.
        /// </summary>
        public GameScreen Top
        {
            get { return Get(() => ScreenManager.GetScreens().LastOrDefault(s => !s.IsExiting)); }
        }

        /// <summary>
        /// Waits until the topmost screen is a T that has finished transitioning on, with no
        /// screen above it still fading out and holding the input.
        /// </summary>
        public T WaitForTop<T>(double seconds = 15) where T : GameScreen
        {
            WaitFor(() => ScreenManager.GetScreens().LastOrDefault() is T top && top.ScreenState == ScreenState.Active, typeof(T).Name, seconds);
            return (T)Top;
        }

        /// <summary>
        /// Presses a button for one update: the game thread presses it between two updates and
        /// releases it after the next, each change handed to SDL at once, so a slow frame's run
        /// of catch-up updates (all after one event pump) cannot hold it into the menus'
        /// auto-repeat.
        /// </summary>
        public void Press(Buttons button)
        {
            Do(() => { VirtualGamePad.Press(button); VirtualGamePad.Apply(); });
            Do(() => { VirtualGamePad.Release(button); VirtualGamePad.Apply(); });
            Frames(2);
        }

        public void Press(params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
            {
                Press(button);
            }
        }

        public void PressKey(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                SdlKeys.Send(key, true);
                Frames(3);
                SdlKeys.Send(key, false);
                Frames(3);
            }
        }

        /// <summary>
        /// Game time so far.
        /// </summary>
        public TimeSpan GameTime
        {
            get { return Get(() => ScreenManager.GameTime.TotalGameTime); }
        }

        /// <summary>
        /// Brings back the boot screen with nobody signed in: signing the lead profile out
        /// through the stand-in shows the program's notice, whose OK returns to the title screen.
        /// </summary>
        public BootScreen ReturnToBootScreen()
        {
            if (Get(() => Gamer.SignedInGamers.Count) > 0)
            {
                Do(() => SignedInGamer.SignOutAll());
                WaitForTop<NotificationBoxScreen>();
                Press(Buttons.A);
            }
            else if (!(Top is BootScreen))
            {
                Do(() => LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreenL(), new BootScreen()));
            }
            return WaitForTop<BootScreen>();
        }

        /// <summary>
        /// Goes through the boot screen to the main menu, signed in and with a storage device.
        /// </summary>
        public void ToMainMenu()
        {
            if (!(Top is MainMenuScreenL && Get(() => Gamer.SignedInGamers.Count) > 0))
            {
                ReturnToBootScreen();
                WaitFor(() => GameTime.TotalSeconds > 6.5, "the Press Start page");
                Press(Buttons.Start);
            }
            WaitForTop<MainMenuScreenL>();
        }

        /// <summary>
        /// The text of the notification or message box on top.
        /// </summary>
        public string TopMessage
        {
            get
            {
                NotificationBoxScreen box = WaitForTop<NotificationBoxScreen>();
                return (string)typeof(NotificationBoxScreen).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            }
        }

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                work.Enqueue(() => Game.Exit());
                thread.Join(TimeSpan.FromSeconds(10));
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }

    /// <summary>
    /// Pushes key events into the SDL queue that MonoGame reads its keyboard from.
    /// </summary>
    static unsafe class SdlKeys
    {
        const uint KeyDown = 0x300, KeyUp = 0x301;
        static delegate* unmanaged[Cdecl]<byte*, int> pushEvent;

        public static void Send(Keys key, bool down)
        {
            if (pushEvent == null)
            {
                string line = File.ReadAllLines("/proc/self/maps").First(l => l.Contains("/libSDL2-2.0.so"));
                IntPtr library = NativeLibrary.Load(line.Substring(line.IndexOf('/')));
                pushEvent = (delegate* unmanaged[Cdecl]<byte*, int>)NativeLibrary.GetExport(library, "SDL_PushEvent");
            }
            // SDL_KeyboardEvent: type, timestamp, windowID, state, repeat, 2 padding bytes, then
            // the keysym (scancode, keycode, mod); XNA's letter and digit keys are the upper-case
            // characters, SDL's keycodes the lower-case ones.
            byte* e = stackalloc byte[64];
            new Span<byte>(e, 64).Clear();
            *(uint*)e = down ? KeyDown : KeyUp;
            e[12] = down ? (byte)1 : (byte)0;
            *(int*)(e + 20) = key >= Keys.A && key <= Keys.Z ? char.ToLowerInvariant((char)key) : KeyCode(key);
            pushEvent(e);
        }

        static int KeyCode(Keys key)
        {
            switch (key)
            {
                case Keys.Enter: return 13;
                case Keys.Escape: return 27;
                case Keys.Space: return 32;
                default: throw new ArgumentException("No SDL keycode here for " + key);
            }
        }
    }
}
