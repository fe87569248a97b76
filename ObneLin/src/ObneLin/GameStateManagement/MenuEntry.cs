using System;
using ObneLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
	public class MenuEntry
	{
		/// <summary>
		/// Shared by every entry. While BoldFont is null, tags aren't parsed and text is drawn as
		/// written.
		/// </summary>
		private static SpriteFont BoldFont = null;
		private static SpriteFont ItalicFont = null;
		string text;
		float selectionFade;

		private bool active = true;
		/// <summary>
		/// Specifies whether the option is available to be selected.
		/// </summary>
		public bool IsActive
		{
			get { return active; }
			set { active = value; }
		}
		/// <summary>
		/// Specifies whether to fade black nonactive entries.
		/// Default = false
		/// </summary>
		public static bool fadeInactiveEntries = false;
		private string unavailableText = "You must sign in to a profile and \nrestart the title to save or load data.";
		/// <summary>
		/// Specifies the secondary text to display when option is not active.
		/// </summary>
		public string UnavailableText
		{
			get { return unavailableText; }
			set { unavailableText = value; }
		}


		/// <summary>
		/// Gets or sets the text of this menu entry.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		private string secondaryText = null;
		/// <summary>
		/// Secondary text on the same line as the main text
		/// of this menu entry.
		/// </summary>
		public string SecondaryText
		{
			get { return secondaryText; }
			set { secondaryText = value; }
		}
		/// <summary>
		/// Specifies if the secondary text should only be drawn when the entry is highlighted.
		/// </summary>
		public bool SecondaryTextOnHighlight
		{
			// Write-only. The default of true shows the secondary text only on the highlighted
			// entry.
			set { secondaryTextOnHighlight = value; }
		}
		private bool secondaryTextOnHighlight = true;
		/// <summary>
		/// Read from GameConstants once, when the entry is built, so later screen-size changes
		/// don't move existing entries.
		/// </summary>
		private float secondaryTextOffset = GameConstants.Instance().MenuSecondaryTextOffset;
		/// <summary>
		/// Specifies the offset of the secondary text.
		/// 
		/// </summary>
		public float SecondaryTextOffset
		{
			get { return secondaryTextOffset; }
			set { secondaryTextOffset = value; }
		}
		private bool spacer = false;
		public bool Spacer
		{
			get { return spacer; }
			set { spacer = value; }
		}
		/// <summary>
		/// Std. attribute (e.g. index) for convenience if needed.
		/// </summary>
		public int Attribute = 0;


		/// <summary>
		/// Event raised when the menu entry is selected.
		/// </summary>
		public event EventHandler<PlayerIndexEventArgs> Selected;


		/// <summary>
		/// Method for raising the Selected event.
		/// </summary>
		protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
		{
			if (Selected != null)
				Selected(this, new PlayerIndexEventArgs(playerIndex));
		}

		/// <summary>
		/// Constructs a new menu entry with the specified text.
		/// </summary>
		public MenuEntry(string text)
		{
			this.text = text;
		}

		public MenuEntry(string text, EventHandler<PlayerIndexEventArgs> Selected)
		{
			this.text = text;
			// The parameter shadows the event name, and this.Selected refers to the event.
			this.Selected += Selected;
		}


		/// <summary>
		/// Updates the menu entry.
		/// </summary>
		public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
		{
			// When the menu selection changes, entries gradually fade between
			// their selected and deselected appearance, rather than instantly
			// popping to the new state.
			float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

			// At 4 units per second a full fade takes 0.25 s. At 60 fps that is about 0.067 per
			// frame, or roughly 15 frames.
			if (isSelected)
				selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
			else
				selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
		}

        /// <summary>
        /// Turns on tag parsing for all entries. A null italic font makes italic segments draw
        /// nothing.
        /// </summary>
        public static void EnableHtml(SpriteFont boldFont, SpriteFont italicFont)
        {
            BoldFont = boldFont;
            ItalicFont = italicFont;
        }

        /// <summary>
        /// Handles one piece of text after splitting on '&lt;'. A leading "i&gt;" or "b&gt;" picks
        /// the font, and "/i&gt;" or "/b&gt;" returns to the regular font. A style lasts only until
        /// the next '&lt;', so tags can't nest. Returns x advanced by the scaled width, or x
        /// unchanged when the chosen font is null.
        /// </summary>
        private int DrawSegment(string segment, int currentX, int y, Color color, Vector2 origin, Vector2 scale)
        {
            bool italic = false;
            bool bold = false;
            string s;
            if (segment.Length >= 2 && segment.Substring(0, 2) == "i>")
            {
                italic = true;
                s = segment.Substring(2);
            }
            else if (segment.Length >= 2 && segment.Substring(0, 2) == "b>")
            {
                bold = true;
                s = segment.Substring(2);
            }
            else if (segment.Length >= 3 && segment.Substring(0, 3) == "/i>")
            {
                s = segment.Substring(3);
            }
            else if (segment.Length >= 3 && segment.Substring(0, 3) == "/b>")
            {
                s = segment.Substring(3);
            }
            else
            {
                s = segment;
            }
            SpriteFont font;
            if (bold)
            {
                font = BoldFont;
            }
            else if (italic)
            {
                font = ItalicFont;
            }
            else
            {
                font = ScreenManager.Font;
            }
            if (font != null)
            {
                // Scaled by scale.X to match the drawn size, then truncated to whole pixels.
                int length = (int)(font.MeasureString(s).X * scale.X);
                DrawFunctions.DrawString(ScreenManager.SpriteBatch, font, s, new Vector2(currentX, y), color, 0, origin, scale, SpriteEffects.None, 0);
                return currentX + length;
            }
            else
            {
                return currentX;
            }
        }

        private void DrawHtmlString(Vector2 position, Color color, Vector2 origin, Vector2 scale)
        {
            // For example, "Go <b>fast</b> now" splits into "Go ", "b>fast" and "/b> now".
            string[] split = text.Split('<');
            int currentX = (int)position.X;
            foreach (var item in split)
            {
                currentX = DrawSegment(item, currentX, (int)position.Y, color, origin, scale);
            }
        }

		/// <summary>
		/// Draws the menu entry. This can be overridden to customize the appearance.
		/// </summary>
        /// <remarks>When bold and italic fonts are enabled, the text may use
        /// &lt;b&gt;text&lt;/b&gt; for bold and &lt;i&gt;text&lt;/i&gt; for italic.</remarks>
		public virtual void Draw(MenuScreen screen, Vector2 position, 
			Vector2 scale, bool isSelected, GameTime gameTime)
		{
			// Draw the selected entry in yellow, otherwise white.
			Color color = isSelected ? Color.Yellow : Color.White;
			double time = gameTime.TotalGameTime.TotalSeconds;
			// pulsate runs from 0 to 2, so scaleModifier runs from 1 to 1.1 on a fully selected
			// entry. It stays at 1 when selectionFade is 0.
			float pulsate = (float)Math.Sin(time * 6) + 1;
			float scaleModifier = 1 + pulsate * 0.05f * selectionFade;
			// The entry's alpha always follows the screen transition, replacing the color's own
			// alpha.
			color = new Color(color.R, color.G, color.B,
				screen.TransitionAlpha);
			if (!IsActive && MenuEntry.fadeInactiveEntries)
			{
				// Inactive entries drop to a quarter of the alpha, but only when the static flag
				// is on.
				color.A = (byte)(color.A / 4);
			}

			// Draw text, centered on the middle of each line.
			SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.Font;
			// Half the line spacing as origin makes position.Y the vertical middle of the line.
			Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            if (BoldFont != null && text.Contains("<"))
            {
                DrawHtmlString(position, color, origin, scale * scaleModifier);
            }
            else
            {
                DrawFunctions.DrawString(spriteBatch, font, text, position, color, 0, origin, scale * scaleModifier, SpriteEffects.None, 0);
            }

			if (secondaryText != null)
			{
                // Equivalent to drawing unless the flag is set and the entry isn't selected.
                if (!secondaryTextOnHighlight || (secondaryTextOnHighlight && isSelected))
                {
                    DrawFunctions.DrawString(spriteBatch, font, secondaryText, new Vector2(position.X + secondaryTextOffset, position.Y), color, 0, origin, scale * scaleModifier, SpriteEffects.None, 0);
                }
			}
		}

		/// <summary>
        /// Used for re-sizing menu selections.
		/// Queries how much space this menu entry requires.
		/// </summary>
		public static int GetHeight(float scale)
		{
			// Truncated to whole pixels, and it doesn't include the pulse growth.
			return (int)(ScreenManager.Font.LineSpacing * scale);
		}
	}
}
