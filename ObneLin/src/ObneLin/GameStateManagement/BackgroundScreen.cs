using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Sits at the bottom of the screen stack and draws BackgroundImage over the whole screen,
    /// whatever is on top of it.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        public static string BackgroundImage;

        Texture2D backgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (BackgroundImage != null)
            {
                backgroundTexture = Content.Load<Texture2D>(BackgroundImage);
            }
        }

        /// <summary>
        /// Passes false for coveredByOtherScreen, so the background never transitions off while
        /// other screens are on top of it.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            if (backgroundTexture == null)
            {
                return;
            }

            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            DrawFunctions.Draw(spriteBatch, backgroundTexture,
                new Rectangle(0, 0, GameConstants.Instance().ScreenWidth, GameConstants.Instance().ScreenHeight),
                Functions.Color(Color.White, TransitionAlpha));
            spriteBatch.End();
        }
    }
}
