using System.Xml.Serialization;
using ObneLin;
using ObneLin.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NetworkStateManagement;

namespace MyLibrary
{
    /// <summary>
    ///Provides simple font state management.
    ///We track italic, bold, center, and font size independently.
    ///Also provides base fonts and scale adjusted font when needed.
    ///</summary>
    internal struct ActiveFont
    {
        /// <summary>
        /// Values index the per-size font arrays, so the order Small, Default, Big must match the
        /// slots filled in Initialize.
        /// </summary>
        enum FontSize
        {
            Small, Default, Big
        }

        //constants
        private static SpriteFont[] fontRegular; //default
        /// <summary>
        /// Shared by every ActiveFont copy; filled once by Initialize and never reset.
        /// </summary>
        private static SpriteFont[] fontItalic;
        private static SpriteFont[] fontBold;
        //variables
        private bool italic;
        private bool bold;
        private bool big;
        private bool center;

        //Props
        public bool IsItalic { get { return italic; } }

        public bool IsBold { get { return bold; } }

        public bool IsBig { get { return big; } }

        public bool IsCenter { get { return center; } }

        //Methods
        public void ToggleItalic()
        {
            italic = !italic;
        }

        public void ToggleBold()
        {
            bold = !bold;
        }

        public void ToggleBig()
        {
            big = !big;
        }

        public void ToggleCenter()
        {
            center = !center;
        }

        //initialize is called lazily on first use of the fonts.
        private void Initialize()
        {
            // Array length follows the enum, so adding a size without filling its slot here leaves
            // a null font.
            int numSizesAvailable = CalypsoHelper.Functions.GetEnumLength<FontSize>();
            fontRegular = new SpriteFont[numSizesAvailable];
            fontItalic = new SpriteFont[numSizesAvailable];
            fontBold = new SpriteFont[numSizesAvailable];



            fontRegular[(int)FontSize.Small] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookSmall);
            // Default regular font is shared with Page so unstyled text measures the same as the
            // page layout.
            fontRegular[(int)FontSize.Default] = Page.fontRegular;
            fontRegular[(int)FontSize.Big] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookBigger);

            fontItalic[(int)FontSize.Small] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookItalicSmall);
            fontItalic[(int)FontSize.Default] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookItalic);
            fontItalic[(int)FontSize.Big] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookItalicBigger);

            fontBold[(int)FontSize.Small] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookBoldSmall);
            fontBold[(int)FontSize.Default] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookBold);
            fontBold[(int)FontSize.Big] = CalypsoHelper.FontManager.GetFont(CalypsoHelper.FontManager.FontName.galBookBoldBigger);

        }

        /// <summary>
        /// Takes an incoming scale and makes adjustments based on small/default/big font constraints
        /// so the scale stays compatible with the changed size of font.
        /// </summary>
        private FontSize CalculateFontSize(float scale, out float newScale)
        {
            if (fontRegular == null) //initialize
                Initialize();

            // Thresholds apply to the on-screen scale, so the display scale moves the switch
            // points without changing the returned scale base.
            float changeValue = scale * CalypsoHelper.GameConstants.Instance().DisplayScale;

            FontSize fontSize;

            //check if we're at the threshold of default size
            if (changeValue >= 1.25)
            {
                //it's time to switch to bigger font, halve the scale.
                newScale = scale / 2f;
                // Halving assumes the Big font is about twice Default; with scale 2.5 and display
                // scale 1, newScale is 1.25.
                fontSize = FontSize.Big;
            }
            else if (changeValue <= .75)
            {
                //it's time to switch to smaller font, change value to *4/3
                newScale = scale * 4f / 3f;
                // With scale 0.6 and display scale 1, newScale is 0.8, so Small is assumed to be
                // three quarters of Default.
                fontSize = FontSize.Small;
            }
            else
            {
                //we're in the happy zone.
                newScale = scale;
                fontSize = FontSize.Default;
            }
            return fontSize;
        }

        /// <summary>
        /// Ignores bold and italic, for text that must measure like plain body text.
        /// </summary>
        public SpriteFont GetRegularFont(float scale, out float newScale)
        {
            FontSize size = CalculateFontSize(scale, out newScale);
            return fontRegular[(int)size];   
        }

        public SpriteFont GetFont(float scale, out float newScale)
        {

            FontSize size = CalculateFontSize(scale, out newScale);

            // Bold wins over italic: text inside both gets only the bold font, as there is no
            // bold-italic set.
            if (bold)
            {
                return fontBold[(int)size];
            }
            else if (italic)
            {
                return fontItalic[(int)size];
            }
            else
            {
                return fontRegular[(int)size];
            }

        }

    }
}
