using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ObneLin
{
    /// <summary>
    /// Class which describes the button icon and text to display for each GamePad button.
    /// </summary>
    public class ButtonCallout
    {
        /// <summary>
        /// Text starts at 1.1 icon widths, leaving a gap of a tenth of the icon. For example, a
        /// 40-pixel icon puts the text at x + 44.
        /// </summary>
        private const float ICON_TEXT_RATIO = 1.1f;

        public Texture2D icon;
        public string callout;

        public ButtonCallout()
        {

        }

        public ButtonCallout(Texture2D icon, string callout)
        {
            this.icon = icon;
            this.callout = callout;
        }

        /// <summary>
        /// Calculates the amount of space taken by the icon and text in pixels.
        /// </summary>
        /// <param name="font">The font the text will be displayed in.</param>
        /// <returns>The amount of space taken by the icon and text in pixels.</returns>
        public int CalculateSpaceTaken(SpriteFont font)
        {
            return (int)(ICON_TEXT_RATIO * icon.Width + font.MeasureString(callout).X);
        }

        public void Draw(SpriteBatchWrapper spriteBatch, SpriteFont font, int x, int y)
        {
            // The icon's origin is half its height and the text's is half its line spacing, so
            // both are vertically centred on y.
            DrawFunctions.Draw(spriteBatch, icon, new Vector2(x, y), null, Color.White, 0f, new Vector2(0, (icon.Height / 2f)), 1f, SpriteEffects.None, 0f);
            Vector2 calloutOrigin = new Vector2((x + ICON_TEXT_RATIO * icon.Width), y);
            DrawFunctions.DrawString(spriteBatch, font, callout, calloutOrigin, Color.White, 0f, new Vector2(0, (font.LineSpacing / 2f)), 1f, SpriteEffects.None, 0f);
        }
    }
}
