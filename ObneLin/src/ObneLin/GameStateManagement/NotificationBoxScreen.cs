/*
 * Shows a message as a popup over the screens beneath it, inside a gray rounded box centred on
 * screen and scaled 1.5 times, with an "A OK" prompt and an A-button icon at the bottom.
 * LoadContent must run before Draw, since Draw uses both loaded textures. A menu-select press from
 * the controlling player (or any player when it is null) raises Accepted and then closes the
 * screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CalypsoHelper;
using Microsoft.Xna.Framework.Input.Touch;

namespace ObneLin.GameStateManagement
{
    public class NotificationBoxScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Target width of the A icon before scale is applied: a 92-pixel-wide texture gets 46 / 92
        /// = 0.5, then times scale 1.5 = 0.75, so it is drawn 69 pixels wide.
        /// </summary>
        protected const float DefaultIconSize = 46;
        protected const float scale = 1.5f;

        protected string message;
        protected string usageText = " A  OK  ";
        private Texture2D gradientTexture;
        private Texture2D AbuttonTexture;
        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        /// <summary>
        /// Uses a 0.2 second transition-on time by default.
        /// </summary>
        public NotificationBoxScreen(string message) : this(message, .2)
        {
        }

        public NotificationBoxScreen(string message, double delay)
        {
            // The two appended newlines make the measured text block two lines taller, so the box
            // reserves empty space at its bottom for the prompt line and icon.
            this.message = message + "\n\n";
            IsPopup = true;
            // The delay only sets how long the fade-in takes; fade-out is always 0.2 seconds.
            TransitionOnTime = TimeSpan.FromSeconds(delay);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("Textures/roundCorners");
            AbuttonTexture = content.Load<Texture2D>("Textures/Buttons/A");
        }
        #endregion
        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted
            // event, so it can tell which player triggered it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        #endregion

        /// <summary>
        /// Centres on the screen size from GameConstants, not on the graphics viewport. Example: a
        /// 1280x720 screen and text measuring 400x100 after scaling gives (440, 310). Draw uses
        /// only the X of this result.
        /// </summary>
        protected Vector2 CalculateTextPosition(string text)
        {
            Vector2 viewportSize = new Vector2(GameConstants.Instance().ActualScreenWidth,
                                                GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = ScreenManager.Font.MeasureString(text) * scale;
            return (viewportSize - textSize) / 2;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            #region message
            // find the screen size based on CalypsoConstants
            Vector2 viewportSize = new Vector2(GameConstants.Instance().ActualScreenWidth,
                                                GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = font.MeasureString(message) * scale;
            Vector2 textPosition = (viewportSize - textSize) / 2;
            // Pads the box 32 pixels left and right and 16 pixels top and bottom around the scaled
            // text.
            Rectangle textRect = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 16,
                                                (int)textSize.X + 64, (int)textSize.Y + 32);
            // Text alpha follows TransitionAlpha, so the text fades in and out with the screen.
            Color overlayColor = new Color(255, 255, 255, (int)TransitionAlpha);
            #endregion

            // Draw the background + text
            #region draw

            spriteBatch.Begin();

            DrawFunctions.Draw(spriteBatch, gradientTexture, textRect, 
                                Functions.Color(Color.Gray, TransitionAlpha));
            DrawFunctions.DrawString(spriteBatch, font, message, textPosition, overlayColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

            Vector2 UsageStringPosition = CalculateTextPosition(usageText);
            // Moves up one scaled line height from the bottom of the text block, placing the
            // prompt on the last of the reserved empty lines.
            UsageStringPosition.Y = textPosition.Y + textSize.Y - font.MeasureString(" ").Y * scale;
            DrawFunctions.DrawString(spriteBatch, font, usageText, UsageStringPosition, overlayColor, scale);

            #region Button Drawing

            // Bottom-left origin puts the icon's bottom edge on the bottom of the text block and
            // its left edge at the start of the prompt string.
            Vector2 AbuttonOrigin = new Vector2(0, AbuttonTexture.Height);
            float AbuttonScale = DefaultIconSize / AbuttonTexture.Width;

            DrawFunctions.Draw(spriteBatch, AbuttonTexture, new Vector2(UsageStringPosition.X, textPosition.Y + textSize.Y), null, Color.White, 0, AbuttonOrigin, AbuttonScale * scale, SpriteEffects.None, 0);
            #endregion
            spriteBatch.End();

            #endregion

        }
    }
}
