/*
 * Shows one image as a purchase prompt on top of the slideshow loader. X (button or key) tries a
 * marketplace offer and shows a notification when it fails. Y plays the configured trailer. The
 * exit buttons or Escape close the screen. Update also closes it outside trial mode when no
 * purchase is flagged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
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
    public class SellScreen : SlideshowScreen
    {
        Buttons[] exitButton;
        string soundEffectName;
        /// <summary>
        /// By default it shows the configured sell screen, plays no sound and exits on A or B.
        /// </summary>
        public SellScreen() : this(CalypsoHelper.GameConstants.Instance().SellScreen, null, Buttons.A, Buttons.B) { }
        public SellScreen(string screenTexture, string soundEffectName, params Buttons[] exitButton)
            : base(new string[] { })
        {
            this.exitButton = exitButton;
            this.soundEffectName = soundEffectName;
            // The base gets an empty list. This field is replaced before LoadContent starts the
            // background loader that reads it.
            screenTexturesToLoad = new string[] { screenTexture }; // back to the sell screens in old engine!
        }
        public override void LoadContent()
        {
            base.LoadContent();
            if (soundEffectName != null)
            {
                // localContentManager is created by base.LoadContent, so the sound must be loaded
                // after that call; it then unloads with the screen.
                SoundEffect effect = localContentManager.Load<SoundEffect>(soundEffectName);
                effect.Play();
            }
        }
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
           
            string video = CalypsoHelper.GameConstants.Instance().TrailerFile;
            // Because the other checks sit in the else branch, an X press skips the trailer and
            // exit checks for that frame.
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.X,ControllingPlayer, out playerIndex))
            {
                bool offer = CalypsoHelper.Functions.MakeMarketplaceOffer(playerIndex);
                if (!offer)
                {
                    string s = "Sign in to an Xbox LIVE profile to purchase the full version.";

                    NotificationBoxScreen n = new NotificationBoxScreen(s);
                    ScreenManager.AddScreen(n, ControllingPlayer);
                }

            }
            else
            {
                // With no trailer configured, a Y press falls through to the exit check.
                if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.Y))
                {
                    if (video != null)
                    {
                        ScreenManager.AddScreen(new VideoPlayerScreen(video), ControllingPlayer);
                        // Returning here keeps an exit press in the same frame from closing the
                        // screen behind the video.
                        return;
                    }
                }
                if (input.IsNewButtonPress(exitButton) || input.IsNewKeyPress(Keys.Escape))
                {
                    ExitScreen();
                }
            }

        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!Guide.IsTrialMode)
            {
                if (!CalypsoHelper.GameConstants.Instance().PurchaseDetected)
                {
                    ExitScreen();
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
