/*
 * Keeps one static table of sprite fonts keyed by FontName, so any screen can fetch a font without
 * its own ContentManager. LoadContent must run before GetFont. It fills the table partly from
 * explicit asset paths and partly by looping over a range of enum members whose names double as
 * asset names, then sets a fallback character on every font. UnloadContent empties the table so
 * LoadContent can fill it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CalypsoHelper
{
    public class FontManager
    {
        /// <summary>
        /// Member order matters: every member from Arial through AutomaticaBig is loaded by the
        /// loop in LoadContent from Fonts/ plus the member name, so a member added inside that
        /// range needs an asset with exactly that name.
        /// </summary>
        public enum FontName
        {
            MenuFont,
            GameFont,
            Arial,
            TimesNewRoman,
            TimesNewRomanItalic,
            TimesNewRomanBold,

            TimesNewRoman48,
            TimesNewRomanItalic48,
            TimesNewRomanBold48,

            TimesNewRoman18,
            TimesNewRomanItalic18,
            TimesNewRomanBold18,

            headerLight,
            largeFont,
            Bookish28,
            Bookish36,
            Bookish46,
            bookFontRegular,
            galBookSmall,
            galBookBigger,
            galBookItalicSmall,
            galBookItalic,
            galBookItalicBigger,
            galBookBoldSmall,
            galBookBold,
            galBookBoldBigger,

            AutomaticaBig,
            GearInfoFont,
            HeaderFont,
            CaptionFont,
            ButtonNamesFont
        }

        public static readonly Color TitleColor = new Color(59, 18, 6);
        public static readonly Color HighlightColor = new Color(223, 206, 148);

        /// <summary>
        /// Shared by all callers; Dictionary.Add throws on a key that is already present, so
        /// LoadContent can only run again after UnloadContent has cleared the table.
        /// </summary>
        static Dictionary<FontName, SpriteFont> fontDictionary = new Dictionary<FontName, SpriteFont>();

        /// <summary>
        /// Loads all Fonts from .spritefonts
        /// </summary>
        /// <param name="contentManager"></param>
        public static void LoadContent(ContentManager contentManager)
        {
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }

            fontDictionary.Add(FontName.MenuFont, contentManager.Load<SpriteFont>(CalypsoHelper.GameConstants.Instance().MenuFont));
            fontDictionary.Add(FontName.GameFont, contentManager.Load<SpriteFont>(@"Fonts/gamefont"));
            fontDictionary.Add(FontName.GearInfoFont, contentManager.Load<SpriteFont>(@"Fonts/GearInfoFont"));
            fontDictionary.Add(FontName.HeaderFont, contentManager.Load<SpriteFont>(@"Fonts/HeaderFont"));
            fontDictionary.Add(FontName.CaptionFont, contentManager.Load<SpriteFont>(@"Fonts/CaptionFont"));

            // Steps through consecutive enum values, so for example TimesNewRoman48 is loaded from
            // Fonts/TimesNewRoman48; members after AutomaticaBig are loaded by the explicit lines
            // around it.
            for (FontName fontName = FontName.Arial; fontName <= FontName.AutomaticaBig; fontName++)
                fontDictionary.Add(fontName, contentManager.Load<SpriteFont>(@"Fonts/" + fontName));

            fontDictionary.Add(FontName.ButtonNamesFont, contentManager.Load<SpriteFont>(@"Fonts/ButtonNamesFont"));

            // Draw '*' for characters a font does not contain
            foreach (SpriteFont font in fontDictionary.Values) font.DefaultCharacter = '*';
        }

        /// <summary>
        /// Unloads all Fonts
        /// </summary>
        public static void UnloadContent()
        {
            // Only drops the references, keeping the dictionary for the next LoadContent. The
            // ContentManager still owns the loaded fonts.
            fontDictionary.Clear();
        }

        /// <summary>
        /// Return desired SpriteFont
        /// </summary>
        /// <param name="fontName"></param>
        /// <returns></returns>
        public static SpriteFont GetFont(FontName fontName)
        {
            // TryGetValue leaves font null when the key is absent, such as before LoadContent or
            // after UnloadContent, so callers get null rather than an exception.
            SpriteFont font;
            fontDictionary.TryGetValue(fontName, out font);
            return font;
        }
    }
}
