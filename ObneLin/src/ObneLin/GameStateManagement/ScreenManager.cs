using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        public static GameScreen GameplayScreen = null;
        static private string pendingNotificationBoxScreenText = null;
        static private GameScreen pendingScreen = null;
        public static bool DrawTitleSafeBox = false;

        static private Type mainMenuType = typeof(MainMenuScreen);
        static private Type backgroundScreenType = typeof(BackgroundScreen);
        static private Type gameplayScreenType = typeof(GameplayScreen);
        public static Type PauseMenuType = typeof(PauseMenuScreen);
        static private Type debugMenuType = typeof(DebugMenuScreen);
        /// <summary>
        /// There is no default here, unlike the other screen types; it stays null until
        /// LobbyScreenType is set.
        /// </summary>
        static private Type lobbyScreenType = null;

        private List<GameScreen> screens = new List<GameScreen>();
        private List<GameScreen> screensToUpdate = new List<GameScreen>();

        private InputState input = new InputState();

        static private SpriteBatchWrapper spriteBatch;
        public static SpriteFont Font;
        private Texture2D blankTexture;

        private bool traceEnabled;

        private bool isInitialized;

        /// <summary>
        /// This is null until the first Update call.
        /// </summary>
        static private GameTime gameTime = null;

        #region Cheat Code Stuff

        public static bool cheatMode = false;
        static private int cheatCodeCount = 0;

        #endregion



        public List<GameScreen> ScreensList
        {
            get { return screens; }
        }

        /// <summary>
        /// Holds the GameTime from the most recent Update, so other systems can read it without
        /// having it passed to them.
        /// </summary>
        static public GameTime GameTime
        {
            get { return gameTime; }
        }

        /// <summary>
        /// These type properties let a game swap in its own screen classes in place of the
        /// defaults.
        /// </summary>
        static public Type MainMenuType
        {
            get { return mainMenuType; }
            set { mainMenuType = value; }
        }

        static public Type BackgroundScreenType
        {
            get { return backgroundScreenType; }
            set { backgroundScreenType = value; }
        }

        static public Type GameplayScreenType
        {
            get { return gameplayScreenType; }
            set { gameplayScreenType = value; }
        }

        static public Type DebugMenuType
        {
            get { return debugMenuType; }
            set { debugMenuType = value; }
        }

        static public Type LobbyScreenType
        {
            get { return lobbyScreenType; }
            set { lobbyScreenType = value; }
        }

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        static public SpriteBatchWrapper SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }
        

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            // The fonts must be loaded before GetFont is called below.
            FontManager.LoadContent(content);

            spriteBatch = new SpriteBatchWrapper(GraphicsDevice);
            // A font that was already assigned is kept; only a missing one is filled with the menu
            // font.
            if (Font == null)
            {
                Font = FontManager.GetFont(FontManager.FontName.MenuFont);
            }
            blankTexture = content.Load<Texture2D>("blank");

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }

            // The fonts are unloaded only after every screen has released its content.
            FontManager.UnloadContent();
        }


        /// <summary>
        /// Checks a key for the cheat code and increments the cheat code count
        /// if necessary
        /// </summary>
        private void CheckCheatCodeKey(Keys key, InputState input)
        {
            if (input.IsNewKeyPress(key))
                cheatCodeCount++;

            // Any other newly pressed key resets the sequence.
            Keys[] pressedKeys = input.CurrentKeyboardStates[0].GetPressedKeys();

            foreach (Keys pressedKey in pressedKeys)
            {
                // A different key pressed in the same frame as the expected one still resets the
                // count, even after the increment above. Only the first keyboard state is read.
                if (pressedKey != key && input.IsNewKeyPress(pressedKey))
                    cheatCodeCount = 0;
            }
        }


        /// <summary>
        /// Checks the "C A L Y P S O" cheat code sequence and
        /// returns indication if the cheat code was completed.
        /// </summary>
        private bool CheckCheatCode(InputState input)
        {
            // Only one step of the sequence is checked per frame, so each key must arrive as a
            // separate new press.
            if (cheatCodeCount == 0)
                CheckCheatCodeKey(Keys.C, input);
            else if (cheatCodeCount == 1)
                CheckCheatCodeKey(Keys.A, input);
            else if (cheatCodeCount == 2)
                CheckCheatCodeKey(Keys.L, input);
            else if (cheatCodeCount == 3)
                CheckCheatCodeKey(Keys.Y, input);
            else if (cheatCodeCount == 4)
                CheckCheatCodeKey(Keys.P, input);
            else if (cheatCodeCount == 5)
                CheckCheatCodeKey(Keys.S, input);
            else if (cheatCodeCount == 6)
            {
                CheckCheatCodeKey(Keys.O, input);
                if (cheatCodeCount == 7)
                {
                    // The count resets on completion, so typing the sequence again toggles cheat
                    // mode back off.
                    cheatCodeCount = 0;
                    return true;
                }
            }
            return false;
        }
        

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read in the gameTime for other systems to use
            ScreenManager.gameTime = gameTime;

            // Pending screens are added before input is read and the stack is updated, so they
            // take part in this frame. Only one of each kind can be pending; a second call before
            // the next Update replaces the first.
            // Each is taken and cleared in one step, so one stored meanwhile waits for the next
            // Update instead of being cleared.
            string notificationText = System.Threading.Interlocked.Exchange(ref pendingNotificationBoxScreenText, null);
            if (notificationText != null)
            {
                AddNotificationBox(notificationText);
            }

            GameScreen newScreen = System.Threading.Interlocked.Exchange(ref pendingScreen, null);
            if (newScreen != null)
            {
                AddScreen(newScreen);
            }

            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // Starts as true when the game window is not active, so no screen handles input that
            // frame, although every screen is still updated.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // A screen counts toward focus and covering while it is transitioning on, active
                // or transitioning off; only Hidden screens are passed over. A TransitionOff
                // screen still takes the focus, so nothing beneath it gets input while it fades
                // out.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active ||
                    screen.ScreenState == ScreenState.TransitionOff)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        if (screen.ScreenState != ScreenState.TransitionOff)
                            screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            if (CheckCheatCode(input))
            {
                cheatMode = !cheatMode;

                if (cheatMode)
                {
                    CalypsoHelper.GameConstants.displayDebugText = true;

                    CalypsoHelper.Text.AddDebugText("SignedInGamers: ", new CalypsoHelper.Text.GetStringCallback(CalypsoHelper.Functions.SignedInGamerList));
                    CalypsoHelper.Text.AddDebugText("Last Sign out: ", new CalypsoHelper.Text.GetStringCallback(CalypsoHelper.Functions.LastSignOut));
                    CalypsoHelper.Text.AddDebugText("Last Sign in: ", new CalypsoHelper.Text.GetStringCallback(CalypsoHelper.Functions.LastSignIn));

                    Text.DisplayMessage("Cheat Mode enabled");
                }
                else
                {
                    CalypsoHelper.GameConstants.displayDebugText = false;

                    Text.DisplayMessage("Cheat Mode disabled");
                }
            }

            if (cheatMode)
            {
                // Toggle drawing of the fake drums.
                if (input.IsNewKeyPress(Keys.F))
                {
                    // Flips the flag; the F and D toggles respond only while cheat mode is on.
                    ControllerSelectScreen.DrawFakeDrums = (ControllerSelectScreen.DrawFakeDrums == true) ? false : true;

                    if (ControllerSelectScreen.DrawFakeDrums == true)
                        Text.DisplayMessage("Fake Drums ON");
                    else
                        Text.DisplayMessage("Fake Drums OFF");
                }

                // Toggle drawing of the debug text.
                if (input.IsNewKeyPress(Keys.D))
                {
                    Functions.ToggleDebugText();
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draws from the bottom of the stack to the top, so the topmost screen ends up over
            // the others. Hidden screens are skipped, and the text overlay is drawn after every
            // screen.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }

            Text.Draw(SpriteBatch, gameTime);
        }
        

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            AddScreen(screen, null);
        }

        public void AddScreen(Type screenType, PlayerIndex? controllingPlayer)
        {
            AddScreen((GameScreen)Activator.CreateInstance(screenType), controllingPlayer);
        }

        public void AddScreen(Type screenType, PlayerIndex? controllingPlayer, params object[] args)
        {
            AddScreen((GameScreen)Functions.CreateInstance(screenType, args), controllingPlayer);
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Cleared so that a screen instance which exited earlier can be added to the stack
            // again.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }


        /// <summary>
        /// Adds a new Message Box screen to the screen manager using the
        /// default responses map.
        /// </summary>
        public void AddMessageBox(string message, EventHandler<PlayerIndexEventArgs> action, PlayerIndex? controllingPlayer)
        {
            // Uses a delay of 0.2 when none is given.
            AddMessageBox(message, 0.2, action, controllingPlayer);
        }

        /// <summary>
        /// Adds a new Message Box screen to the screen manager using the
        /// default responses map and a custom delay.
        /// </summary>
        public void AddMessageBox(string message, double delay, EventHandler<PlayerIndexEventArgs> action, PlayerIndex? controllingPlayer)
        {
            MessageBoxScreen msg = new MessageBoxScreen(message, delay);
            msg.Accepted += action;

            AddScreen(msg, controllingPlayer);
        }
        

        /// <summary>
        /// Adds a new Message Box screen to the screen manager using the "OK" button response.
        /// </summary>
        public void AddNotificationBox(string message)
        {
            AddNotificationBox(message, 0.2);
        }

        /// <summary>
        /// Adds a new Message Box screen to the screen manager using the "OK" button response
        /// and a custom delay.
        /// </summary>
        public void AddNotificationBox(string message, double delay)
        {
            NotificationBoxScreen msg = new NotificationBoxScreen(message, delay);

            AddScreen(msg, null);
        }
        


        /// <summary>
        /// Postpones adding a Notification Box screen to the screen manager
        /// for one update call.  Used to add screens from an async task, which
        /// would cause an error if called on the main thread directly.
        /// </summary>
        static public void AddNotificationBoxS(string message)
        {
            // Holds a single message; it is shown on the next Update.
            pendingNotificationBoxScreenText = message;
        }

        /// <summary>
        /// Postpones adding a screen to the screen manager
        /// for one update call.  Used to add screens from an async task, which
        /// would cause an error if called on the main thread directly.
        /// </summary>
        static public void AddScreenS(GameScreen gameScreen)
        {
            // Holds a single screen; it is added with no controlling player on the next Update.
            pendingScreen = gameScreen;
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            // Also drops the screen from the working copy, so a screen removed while another
            // screen updates is not updated later in the same frame.
            screensToUpdate.Remove(screen);
        }
        

        /// <summary>
        /// Removes the given screen and any screens following it.
        /// </summary>
        public void RemoveScreenAndChildren(GameScreen screen)
        {
            int screen_index = screens.IndexOf(screen);
            if (screen_index >= 0)
            {
                for (int i = screens.Count - 1; i >= screen_index; i--)
                {
                    // Always removes at screen_index, because each removal shifts the later
                    // screens down. With 5 screens and screen_index 2, the loop runs 3 times and
                    // removes the screens at 2, 3 and 4.
                    RemoveScreen(screens[screen_index]);
                }
            }
        }
        
        /// <summary>
        /// Removes all the screens following the given screen.
        /// </summary>
        public void RemoveChildren(GameScreen screen)
        {
            // IndexOf returns -1 when the screen is absent, which makes this 0, so the check below
            // skips removal for an unknown screen.
            int first_child_screen_index = screens.IndexOf(screen) + 1;

            if (first_child_screen_index > 0)
            {
                for (int i = screens.Count - 1; i >= first_child_screen_index; i--)
                {
                    RemoveScreen(screens[first_child_screen_index]);
                }
            }
        }


        /// <summary>
        /// Removes the given screen and it's parent.
        /// </summary>
        public void RemoveScreenAndParent(GameScreen screen)
        {
            int screen_index = screens.IndexOf(screen);
            if (screen_index > 0)
            {
                RemoveScreen(screen);
                // Still indexes the parent correctly, because removing the later screen does not
                // shift the earlier ones. A screen at index 0, or one not in the list, removes
                // nothing.
                RemoveScreen(screens[screen_index - 1]);
            }
        }


        /// <summary>
        /// Removes the given number of screens.
        /// </summary>
        public void RemoveScreens(int numScreensToRemove)
        {
            for (int i = 0; i < numScreensToRemove; i++)
            {
                // Removes from the top of the stack. The count must not exceed the number of
                // screens, or the index falls below zero; zero or a negative count removes
                // nothing.
                RemoveScreen(screens[screens.Count - 1]);
            }
        }

        /// <summary>
        /// Removes the given ammount of screens starting with the
        /// one specified.
        /// </summary>
        public void RemoveScreens(GameScreen screen, int numScreensToRemove)
        {
            int screenIndex = screens.IndexOf(screen);

            // Walks downward from the given screen toward index 0, so it removes that screen and
            // the ones beneath it, and stops early at the bottom of the stack. A screen not in the
            // list removes nothing.
            for (int i = 0; i < numScreensToRemove && screenIndex >= 0; i++, screenIndex--)
            {
                RemoveScreen(screens[screenIndex]);
            }
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            FadeBackBufferTo(Color.Black, alpha, null);
        }

        public void FadeBackBufferTo(Color color, int alpha, Effect effect)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin(effect);

            DrawFunctions.Draw(spriteBatch, blankTexture,
                           new Rectangle(0, 0, Functions.PercentOfWidth(1f), Functions.PercentOfHeight(1f)),
                           Functions.Color(color, (byte)alpha));
            spriteBatch.End();
        }
        

        public void AddFirstScreen(GameScreen firstScreen)
        {
            // The background screen is added first so that it sits at the bottom of the stack and
            // is drawn behind the first screen.
            AddScreen((GameScreen)Functions.CreateInstance(BackgroundScreenType));
            AddScreen(firstScreen);
        }
    }
}
