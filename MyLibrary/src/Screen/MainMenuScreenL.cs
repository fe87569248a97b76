/*
 * Builds the library's main menu on top of the shared MainMenuScreen. The first entry becomes
 * Browse Books and opens the book chooser, and a Continue entry for the last opened book is placed
 * above it when one is recorded. Trial builds add a purchase entry, followed by Options & Help,
 * trailers and exit. Opening the trailers switches the background to the layout without the
 * librarian, and Update switches it back once this menu is uncovered.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using CalypsoHelper;
using ObneLin;
using ObneLin.GameStateManagement;

namespace MyLibrary.Screen
{
    class MainMenuScreenL : MainMenuScreen
    {
        /// <summary>
        /// Index highlighted when the menu is built; it is static, so every new MainMenuScreenL
        /// starts from the same value.
        /// </summary>
        public static int StartingEntry = 0;

        public MainMenuScreenL()
        {
            selectedEntry = StartingEntry;
            MenuEntries[0].Text = "Browse Books";

            // The continue entry and the trailers italicise titles with an <i> tag, so HTML
            // formatting has to be on before those entries are made.
            MenuEntry.EnableHtml(
                FontManager.GetFont(FontManager.FontName.Bookish36),
                FontManager.GetFont(FontManager.FontName.Bookish28));
            string book= 
                SettingsL.Instance.lastOpenedBook;
            // lastOpenedBook stays null until a book has been opened, so the Continue entry
            // appears only after that.
            if (book != null)
            {
                string bookTitle = BookInfoManager.GetShortTitle(SettingsL.Instance.lastOpenedBook);
                float widthOfBookTitle = ScreenManager.Font.MeasureString(bookTitle).X;
                string wordAfterContinue = "Continue ";
                // Titles narrower than 370 pixels in ScreenManager.Font at scale 1 also get
                // "reading"; longer titles show just "Continue" and the quoted title.
                if (widthOfBookTitle < 370)
                    wordAfterContinue += "reading ";
                // Index 0 puts the Continue entry above Browse Books.
                InsertMenuEntry(
                    wordAfterContinue + "“<i>" + bookTitle + "</i>”",
                    OnContinue,
                    0);
            }

            if (Guide.IsTrialMode)
            {
                // Add an entry to allow the user to purchase the full version.
                AddPurchaseOption();
            }


            AddMenuEntry("Options & Help", (sender, args) =>
                {
                    ScreenManager.AddScreen(new OptionsScreen(false));
                });
            AddTrailersOption();
            AddExitGameOption();
        }

        protected override void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ChooseBookScreen());
        }

        protected override void OnTrailers(object sender, PlayerIndexEventArgs e)
        {
            var ads = new List<AdScreen.Ad>();
            ads.Add(new AdScreen.Ad(
                "Watch <i>Classic Works Library</i> trailer",
                "Textures/ClassicWorksLibrarySelf",
                "ClassicWorksLibrary"));
            ads.Add(new AdScreen.Ad(
                "Watch <i>Recording Studio</i> trailer",
                @"Textures\Ads\adRecordingStudio",
                "RecordingStudio"));
            ads.Add(new AdScreen.Ad(
                "Watch <i>Drum Studio</i> trailer",
                @"Textures\Ads\adDrumStudio",
                "drumStudio"));

            // The layout is changed after the AdScreen is pushed; Update restores the librarian
            // once this screen is no longer covered.
            ScreenManager.AddScreen(new AdScreen(ads, music));
            BackgroundScreenL.ActiveLayout = BackgroundScreenL.Layout.NoLibrarian;
        }

        void OnContinue(object sender, PlayerIndexEventArgs e)
        {
            BookDataManager.DoMenuLoad(ScreenManager, SettingsL.Instance.lastOpenedBook);
        }

        override public void Update(GameTime gameTime,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The layout is written only when it differs, so an uncovered menu restores it once
            // rather than on every frame.
            if (coveredByOtherScreen == false && BackgroundScreenL.ActiveLayout != BackgroundScreenL.Layout.Librarian)
            {
                BackgroundScreenL.ActiveLayout = BackgroundScreenL.Layout.Librarian;
            }
        }
    }
}
