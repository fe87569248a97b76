/*
 * Collects the lines of one book page and tracks how much vertical space they use. The space is
 * measured in the regular book font's line spacing times a per-element scale. A caller can test a
 * block with WillFitOnPage or PercentFullAfterAddingText, then commit it with AddLine, which
 * stores a Line and advances the running height y. The height limit, the font and the heading
 * multipliers are static and set once by the static constructor. The user's font scale is read
 * from settings on every Scale call, so heights already added to y are not recalculated when it
 * changes.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CalypsoHelper;

namespace MyLibrary
{
    class Page
    {

        #region fields
        /// <summary>
        /// Bottom limit for y in pixels: 80 percent of the screen height, computed once in the
        /// static constructor.
        /// </summary>
        static int yMax; //get from Functions class

        const FontManager.FontName fontName = FontManager.FontName.bookFontRegular;
        public static SpriteFont fontRegular;

        /// <summary>
        /// Per-element size multipliers on top of the user font scale; elements missing from this
        /// dictionary get a multiplier of 1 in Scale.
        /// </summary>
        static Dictionary<RawBook.ElementName, float> scaleMultiplierDictionary;

        public ActiveFont StartingFont;
        /// <summary>
        /// Running height of all added lines in pixels; each AddLine truncates its own contribution
        /// to int.
        /// </summary>
        int y; //measures length of page
        #endregion fields

        public static float scaleText { get { return SettingsL.Instance.fontScale; } }

        public List<Line> LinesList = new List<Line>();

        static Page()
        {
            fontRegular = FontManager.GetFont(FontManager.FontName.bookFontRegular);

            scaleMultiplierDictionary = new Dictionary<RawBook.ElementName, float>();
            scaleMultiplierDictionary.Add(RawBook.ElementName.h1, 2.5f);
            scaleMultiplierDictionary.Add(RawBook.ElementName.h2, 2f);
            scaleMultiplierDictionary.Add(RawBook.ElementName.h3, 1.5f);
            scaleMultiplierDictionary.Add(RawBook.ElementName.h4, 1.17f);
            scaleMultiplierDictionary.Add(RawBook.ElementName.h5, 1f);

            // Stored once per process, so later calls on every page compare against this same
            // value.
            yMax = Functions.PercentOfHeight(.8);
        }

        #region constructors
        public Page(ActiveFont startingFont)
        {
            StartingFont = startingFont;
        }
        #endregion
        #region methods

        public bool WillFitOnPage(RawBook.ElementName elementName, int numLines)
        {
            // Example: yMax 576, y 500, LineSpacing 20, scaleText 1; two h2 lines need 2 * 20 * 2
            // = 80, which exceeds the 76 left, so the result is false.
            int lengthLeft = yMax - y;
            float heightNeeded = numLines * fontRegular.LineSpacing * Scale(elementName);
            if (heightNeeded <= lengthLeft)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds a line of text to the page
        /// </summary>
        /// <param name="elementName">The HTML element this text corresponds to</param>
        /// <param name="text">The text to add</param>
        /// <param name="attributeValue">Special mark-up to modify text. "right" = right justify</param>
        public void AddLine(RawBook.ElementName elementName, string text, string attributeValue, int elementId)
        {
            LinesList.Add(new Line(elementName, text, attributeValue, elementId));
            // Truncating each line separately means y can end slightly below the float total that
            // WillFitOnPage used for the same lines.
            y += (int)(fontRegular.LineSpacing * Scale(elementName));
        }

        public bool IsChapterStart
        {
            get
            {
                foreach (Line line in LinesList)
                {
                    if (line.IsHeading)
                        return true;
                }
                return false;
            }
        }

        public bool PageIsFull
        {
            get
            {
                // Full once less than one regular-scale line of room remains, whatever element
                // would come next; example: yMax 576, LineSpacing 20, scale 1 gives full at y >=
                // 556.
                return y >= yMax - fontRegular.LineSpacing * scaleText;
            }
        }

        public float PercentFull
        {
            get
            {
                // Can exceed 1 if lines were added without a fit check; example y 288 with yMax
                // 576 gives 0.5.
                return (float)y / yMax;
            }
        }

        public int NumLines
        {
            get
            {
                return LinesList.Count;
            }
        }

        public float PercentFullAfterAddingText(int numLines, RawBook.ElementName elementName)
        {
            // Truncates the whole block once, whereas AddLine truncates per line, so the two can
            // differ by a few pixels for multi-line blocks.
            int newY = y + (int)(fontRegular.LineSpacing * Scale(elementName) * numLines);
            return (float)newY / yMax;
        }

        /// <summary>
        /// Gets the scale for a given element
        /// </summary>
        public static float Scale(RawBook.ElementName elementName)
        {
            float scaleMulti;
            // Example: scaleText 1.2 gives 3.0 for h1 (1.2 * 2.5) and 1.2 for p, which has no
            // entry.
            bool success = scaleMultiplierDictionary.TryGetValue(elementName, out scaleMulti);
            if (success)
                return scaleText * scaleMulti;
            return scaleText;
        }
        #endregion methods

        public class Line
        {
            public RawBook.ElementName ElementName;
            public string Text;
            /// <summary>
            /// Not set by the constructor; DrawPage shows "..." in its place when it is still null.
            /// </summary>
            public string SecondText;
            /// <summary>
            /// Can have value of "right" for right justified.
            /// </summary>
            public string AttributeValue;
            public int ElementId;

            public Line(RawBook.ElementName ElementName, string text, string attributeValue, int elementId)
            {
                this.ElementName = ElementName;
                Text = text;
                AttributeValue = attributeValue;
                ElementId = elementId;
            }

            public bool IsHeading
            {
                get {
                    // Heading status comes entirely from RawBook.Element.IsHeading for the stored
                    // element name.
                    return RawBook.Element.IsHeading(ElementName);
                }
            }
        }
    }
}
