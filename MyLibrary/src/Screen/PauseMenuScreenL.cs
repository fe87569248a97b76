/*
 * Builds the in-book pause menu with chapters, bookmarks, options and a return to the library. The
 * bookmarks entry is greyed out when the book has no bookmarks; other screens set the static
 * DisableBookmarksFlag to make Update check again. Quitting loads the background and main menu
 * screens.
 */
using System;
using System.Linq;
using ObneLin.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace MyLibrary.Screen
{
    class PauseMenuScreenL : PauseMenuScreen
    {
        public static bool DisableBookmarksFlag;
        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreenL(int currentPage) : base()
        {
            menuTitle = "Options";
            MenuEntries[0].Text = "Continue reading";

            AddMenuEntry("Chapters", (a, b) => { ScreenManager.AddScreen(new ChapterSelectScreen(currentPage, false)); }, true);

            AddMenuEntry("Bookmarks", (a, b) => { ScreenManager.AddScreen(new BookmarksScreen(true)); });
            DisableBookmarksCheck();

            AddMenuEntry("Options & Help", (a, b) => { ScreenManager.AddScreen(new OptionsScreen(true)); }, true);

            AddQuitOption(true);
            MenuEntries.Last().Text = "Return to Library";
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (DisableBookmarksFlag == true)
            {
                DisableBookmarksCheck();
                DisableBookmarksFlag = false;
            }
        }

        /// <summary>
        /// Only deactivates; the entry is found by its text, so renaming it would break the lookup.
        /// </summary>
        private void DisableBookmarksCheck()
        {
            if (SettingsL.Instance.HasBookmarks(GameplayScreenL.bookFileName) == false)
            {
                MenuEntry m = Functions.Find(MenuEntries, x => x.Text == "Bookmarks");
                m.IsActive = false;
                m.UnavailableText = "You don't have any bookmarks in this book.\nPress Y on a page to place a bookmark.";
            }
        }

        protected override void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The main menu opens with entry 1 selected.
            MainMenuScreenL.StartingEntry = 1;
            LoadingScreen.Load(ScreenManager, false, null, (GameScreen)Functions.CreateInstance(ScreenManager.BackgroundScreenType), (GameScreen) Activator.CreateInstance(ScreenManager.MainMenuType));
        }
    }
}
