/*
 * Pairs a popup with the event args it raises. A subclass shows the popup while its work runs,
 * then calls OnLoadComplete, which hands the operation's IAsyncResult to the OperationCompleted
 * handlers before the popup begins its 0.2 second transition off. Draw darkens the screens below
 * and frames the message in a padded box, and both fade with the transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Says which operation completed; AsyncResult is null for operations that have none.
    /// </summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            AsyncResult = asyncResult;
        }

        public IAsyncResult AsyncResult { get; private set; }
    }

    /// <summary>
    /// A popup that shows its message over the darkened screens beneath while an operation runs;
    /// subclasses call OnLoadComplete when it is done, which raises OperationCompleted and exits.
    /// </summary>
    public class LoadingPopUpBase : GameScreen
    {
        /// <summary>
        /// Subclasses may replace this text, and Draw measures it again every frame, so the box
        /// fits a new message from the next frame on.
        /// </summary>
        protected string message = "Loading...";
        Texture2D gradientTexture;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        public LoadingPopUpBase()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            gradientTexture = Content.Load<Texture2D>(GameConstants.WindowBackgroundImage);
        }

        /// <summary>
        /// Handlers run before ExitScreen is called, so the popup is still in its ScreenManager
        /// while they run.
        /// </summary>
        protected void OnLoadComplete(IAsyncResult asyncResult)
        {
            if (OperationCompleted != null)
            {
                OperationCompleted(this, new OperationCompletedEventArgs(asyncResult));
            }
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Integer math turns the fully-on alpha of 255 into 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = Functions.ScreenCenter - textSize / 2;
            // The box pads the text by 32 pixels left and right and by 16 above and below, so a
            // 100 by 20 text gets a 164 by 52 box.
            Rectangle box = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 16,
                                          (int)textSize.X + 64, (int)textSize.Y + 32);

            spriteBatch.Begin();
            DrawFunctions.Draw(spriteBatch, gradientTexture, box, Functions.Color(Color.Gray, TransitionAlpha));
            DrawFunctions.DrawString(spriteBatch, font, message, textPosition, Functions.Color(Color.White, TransitionAlpha));
            spriteBatch.End();
        }
    }
}
