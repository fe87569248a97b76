using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : NotificationBoxScreen
    {
        /// <summary>
        /// Icon for the B button, drawn into the blank space left before "B" in usageText.
        /// </summary>
        Texture2D BbuttonTexture;

        /// <summary>
        /// Event raised when the user cancels the message box.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        /// <param name="message"></param>
        public MessageBoxScreen(string message): this(message, 0.2)
        {
        }

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        /// <param name="message"></param>
        public MessageBoxScreen(string message, double delay)
            : base(message, delay)
        {
            // The runs of spaces leave room for the button icons. Draw places the B icon at the
            // width of " A  OK       ", which is one space short of this text's prefix, so change
            // both together.
            usageText = " A  OK        B  Cancel  ";
        }
        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subclass of MenuScreen is added to the ScreenManager, the ScreenManager
        /// will call LoadContent.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Game.Content caches assets by name and this screen never unloads them, so each later
            // popup reuses the same B texture.
            ContentManager content = ScreenManager.Game.Content;
            BbuttonTexture = content.Load<Texture2D>(@"Textures/Buttons/B");
        }
        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input is read only in the Active state, so presses in any other screen state are
            // ignored.
            if (ScreenState == ScreenState.Active)
            {
                base.HandleInput(input);
                PlayerIndex playerIndex;
                // We pass in our ControllingPlayer, which may either be null (to
                // accept input from any player) or a specific index. If we pass a null
                // controlling player, the InputState helper returns to us which player
                // actually provided the input. We pass that through to our Cancelled
                // event, so it can tell which player triggered it.
                if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                {
                    // Raise the cancelled event, then exit the message box.
                    if (Cancelled != null)
                        Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                    ExitScreen();
                }
            }
        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            base.Draw(gameTime);

            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 viewportSize = new Vector2(GameConstants.Instance().ActualScreenWidth, GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = font.MeasureString(message) * scale;
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // An origin of (0, texture height) pins the icon's bottom-left corner, so its bottom
            // edge sits on the Y passed below.
            Vector2 origin = new Vector2(0, BbuttonTexture.Height);
            Vector2 usage = CalculateTextPosition(usageText);

            spriteBatch.Begin();

            // Scales the icon to 46 pixels wide before the screen scale is applied. For example, a
            // 92-pixel-wide texture gives 0.5.
            float ratio = DefaultIconSize / BbuttonTexture.Width;
            // X lines the icon up with the B in the usage line. Y puts its bottom at the bottom of
            // the centred message text.
            CalypsoHelper.DrawFunctions.Draw(spriteBatch, BbuttonTexture, new Vector2(usage.X + scale * font.MeasureString(" A  OK       ").X, textPosition.Y + textSize.Y), null, Color.White, 0, origin, ratio * scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
