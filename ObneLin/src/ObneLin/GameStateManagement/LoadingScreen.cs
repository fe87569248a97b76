using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Coordinates the move from one set of screens to another: every screen shown transitions
    /// off, and once they are all gone the screens to load are added. When loading is slow the
    /// screen says "Loading..." meanwhile.
    /// </summary>
    public class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;
        GameScreen[] screensToLoad;

        private LoadingScreen(bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The screen is made here, with the constructor that takes ctorArgs, so a failure to make
        /// it reaches the caller.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, Type screenType, params object[] ctorArgs)
        {
            Load(screenManager, loadingIsSlow, controllingPlayer, (GameScreen)Functions.CreateInstance(screenType, ctorArgs));
        }

        public static void Load(ScreenManager screenManager, PlayerIndex? controllingPlayer, params Type[] screenTypes)
        {
            Load(screenManager, false, controllingPlayer,
                screenTypes.Select(type => (GameScreen)Functions.CreateInstance(type)).ToArray());
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, screensToLoad), controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // The load may have taken a while; don't let the game try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// The others are known to be gone when this screen is the only one left, checked in Draw
        /// so that "Loading..." is drawn once before a slow load begins.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
                spriteBatch.Begin();
                DrawFunctions.DrawStringCentered(spriteBatch, ScreenManager.Font, "Loading...", Functions.ScreenCenter,
                    Functions.Color(Color.White, TransitionAlpha), 1);
                spriteBatch.End();
            }
        }
    }
}
