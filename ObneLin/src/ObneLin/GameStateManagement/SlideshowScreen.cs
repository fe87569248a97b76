using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Preview Screen for the sell state.
    /// Used for Advertisement, or sell screen for the Demo.
    /// </summary>
    /// <remarks>
    /// This is most likely unnecesary, created for cross compatibility between old and refactored engine.
    /// </remarks>
    public class SlideshowScreen : AsyncLoadGameScreen
    {
        #region Init
        /// <summary>
        /// String array of filenames, so it can be passed in to LoadScreen
        /// </summary>
        protected string[] screenTexturesToLoad;
        /// <summary>
        /// Texture for background
        /// </summary>
        Texture2D gradientTexture;
        /// <summary>
        /// Current screen we're drawing.  Controlled by A button.
        /// We keep a loadCounter, which is how many textures we have loaded and currentScreen, which is the number of the currently displayed
        /// screen.  Typically, I would assume that currentscreen will almost equal loadcounter.
        /// </summary>
        protected int currentScreen = 0;
        bool provideBackground;
        #endregion
        /// <summary>
        /// No hide delay and no background.
        /// </summary>
        public SlideshowScreen(params string[] screenTexturesToLoad) : this(0, screenTexturesToLoad) { }
        /// <summary>
        /// Chains with a hide time of zero, so this screen never starts hidden.
        /// </summary>
        public SlideshowScreen(bool provideBackground, params string[] screenTexturesToLoad)
            : this(0, screenTexturesToLoad)
        {
            this.provideBackground = provideBackground;
        }
        public SlideshowScreen(double hideTime, params string[] screenTexturesToLoad)
        {
            hideLength = hideTime;
            // Any non-zero hide time makes Draw show nothing until that many seconds have elapsed.
            if (hideTime != 0)
            {
                hide = true;
            }
            this.screenTexturesToLoad = screenTexturesToLoad;
        }

        #region Init Methods.
        protected override void LoadScreens()
        {
            // Before the screen manager's first update there is no game time yet: the clock
            // still stands at zero.
            hideStart = ScreenManager.GameTime?.TotalGameTime ?? TimeSpan.Zero;
            if (provideBackground)
            {
                // Loaded only when a background is wanted, since Draw uses it only then.
                gradientTexture = Content.Load<Texture2D>("Textures/roundCorners");
            }
            foreach (string t in screenTexturesToLoad)
            {
                LoadScreen(t);
            }
        }
        #endregion
        #region Handle Input
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // A advances only once the current slide has loaded, so the index never moves past
            // what the loader has produced.
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) && currentScreen <= loadCounter)
            {
                // If it's equal, or greater, to the number of textures, then we've reached the last one, so exit.
                if (currentScreen >= screenTexturesToLoad.Count() - 1)
                {
                    ExitScreen();
                }
                else
                {
                    currentScreen++;
                }
            }
            // B exits from any slide, whether loaded or not.
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
                ExitScreen();
        }
        #endregion
        bool hide;
        double hideLength;
        TimeSpan hideStart;
        public override void Draw(GameTime gameTime)
        {
            if (hide)
            {
                double timeElapsed = gameTime.TotalGameTime.TotalSeconds - hideStart.TotalSeconds;
                // The frame that clears hide still draws nothing; slides appear from the next
                // frame.
                if (timeElapsed >= hideLength)
                {
                    hide = false;
                    return;
                }
            }
            else
            {
                #region Draw Screen
                // As long as the loadCounter (how many textures we have loaded) is larger, or equal to currentScreen (what we're going to draw)
                // then draw it.
                if (loadCounter >= currentScreen)
                {
                    Texture2D screen = screenTexturesList[currentScreen];
                    // Centres the slide on the screen centre. Integer halving means odd sizes lean
                    // one pixel up and left.
                    Vector2 position = new Vector2(Functions.CenterX - screen.Width / 2, Functions.CenterY - screen.Height / 2);
                    SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
                    spriteBatch.Begin();
                    if (provideBackground)
                    {
                        // The background is the slide's own size, centred at half width and half
                        // height, so it sits directly behind the slide.
                        Rectangle r = screen.Bounds;
                        r.X = Functions.PercentOfWidth(0.5) - r.Width / 2;
                        r.Y = Functions.PercentOfHeight(0.5) - r.Height / 2;
                        DrawFunctions.Draw(spriteBatch, gradientTexture, r, Functions.Color(Color.Gray, TransitionAlpha));
                    }

                    // Simplified this.
                    if (screen.Width <= CalypsoHelper.GameConstants.Instance().ActualScreenWidth)
                    {
                        DrawFunctions.Draw(spriteBatch, screen, position, Color.White);
                    }
                    else
                    {
                        DrawFunctions.DrawFullScreen(spriteBatch, screen);
                    }

                    spriteBatch.End();
                }
                // If the loadCounter is less than currentScreen, but currentScreen is larger than 0, then that means
                // that we've started the load checking and are now in the process of loading our screen (the result
                // of a change we've silumated by modifying the textures we draw in a screen)
                else if (currentScreen > 0)
                {
                    SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
                    SpriteFont font = ScreenManager.Font;

                    // Centred on the graphics device viewport, not on the actual screen size used
                    // elsewhere.
                    var viewport = ScreenManager.GraphicsDevice.Viewport;
                    var viewportSize = new Vector2(viewport.Width, viewport.Height);

                    var textSize = font.MeasureString("Loading...");
                    var textPosition = (viewportSize - textSize) / 2;
                    var overlayColor = new Color(255, 255, 255, (int)TransitionAlpha);
                    spriteBatch.Begin();
                    spriteBatch.DrawString(font, "Loading...", textPosition, overlayColor);
                    spriteBatch.End();
                }
                // If it's 0, just draw the base screen.  No textures need be displayed yet.
                base.Draw(gameTime);
                #endregion
            }

        }
    }
}
