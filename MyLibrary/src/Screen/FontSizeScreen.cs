/*
 * Lets the reader pick one of seven font sizes, each entry i standing for scale 0.5 + 0.25 × i.
 * Labels read 12 + 6i (12 to 48); entry 2 is scale 1.0, labelled 24, the default. Choosing a new
 * size stores the scale and flags the gameplay screen to repaginate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
using ObneLin.GameStateManagement;

namespace MyLibrary.Screen
{
    class FontSizeScreen : MenuScreen
    {
        public const int numFontSizes = 7;
        const int defaultFontSize = 24;
        public const float firstFontScale = 0.5f;
        public const float fontScaleIncrement = 0.25f;

        bool ingame = true;

        internal static float multiplierCalculator(int i)
        {
            return firstFontScale + i * fontScaleIncrement;
        }

        static int fontSizeCalculator(int i)
        {
            return (int)(12f + i * fontScaleIncrement * defaultFontSize);
        }

        /// <summary>
        /// Inverts the scale formula: scale 1.25 gives (1.25 − 0.5) / 0.25 = 3. The cast truncates
        /// toward zero.
        /// </summary>
        int ReverseEngineerEntryFromFontSize()
        {
            float currentFontScale = SettingsL.Instance.fontScale;
            return (int)((currentFontScale - firstFontScale) / fontScaleIncrement);
        }

        public static string GetCurrentValue()
        {
            // Scale times 24 matches the entry labels: 1.25 gives 30.
            return (SettingsL.Instance.fontScale * defaultFontSize).ToString();
        }

        public FontSizeScreen(bool ingame)
            : base("Choose font size:")
        {
            this.ingame = ingame;
            selectedEntry = ReverseEngineerEntryFromFontSize();
            for (int i = 0; i < numFontSizes; i++)
            {
                AddMenuEntry(fontSizeCalculator(i).ToString(), OnSelect);
            }
            MenuEntries[2].Text += " (Default)";
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        void OnSelect(object data, PlayerIndexEventArgs e)
        {
            if (SettingsL.Instance.fontScale != multiplierCalculator(selectedEntry))
            {
                SettingsL.Instance.fontScale = multiplierCalculator(selectedEntry);                

                // Only a real change sets the repagination flag.
                GameplayScreenL.repaginateFlag = true; 
            }
            else
            {
                ScreenManager.AddNotificationBox("This is the current font size.");
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void ExitScreen()
        {
            base.ExitScreen();
            // Tells the options screen the font size may have changed once this screen closes.
            OptionsScreen.fontSizeFlag = true;
        }
    }
}
