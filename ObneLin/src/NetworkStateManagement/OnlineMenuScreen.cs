using System;
using ObneLin.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace NetworkStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class OnlineMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public OnlineMenuScreen()
            : base(Resources.MainMenu)
        {
            // Create our menu entries.
            MenuEntry liveMenuEntry = new MenuEntry(Resources.PlayerMatch);
            MenuEntry systemLinkMenuEntry = new MenuEntry(Resources.SystemLink);
            MenuEntry exitMenuEntry = new MenuEntry(Resources.Exit);

            // Hook up menu event handlers.
            liveMenuEntry.Selected += LiveMenuEntrySelected;
            systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
            // Exit reuses the cancel handler, so choosing it and backing out of the menu both just
            // call ExitScreen.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(liveMenuEntry);
            MenuEntries.Add(systemLinkMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Live Session menu entry is selected.
        /// </summary>
        void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.PlayerMatch, e.PlayerIndex);
        }


        /// <summary>
        /// Event handler for when the System Link menu entry is selected.
        /// </summary>
        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.SystemLink, e.PlayerIndex);
        }

        /// <summary>
        /// Signing in comes first: the sign-in screen is pushed now, and the session screen is
        /// pushed only once ProfileSignedIn fires. The handler captures sessionType and
        /// playerIndex, so the session screen gets the same session type and controlling player
        /// that started the sign-in.
        /// </summary>
        void CreateOrFindSession(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            ProfileSignInScreen profileSignInScreen = new ProfileSignInScreen(sessionType);

            profileSignInScreen.ProfileSignedIn += delegate(object sender, EventArgs e)
            {
                GameScreen createOrFindSessionScreen = new CreateOrFindSessionScreen(sessionType);
                ScreenManager.AddScreen(createOrFindSessionScreen, playerIndex);
            };

            ScreenManager.AddScreen(profileSignInScreen, playerIndex);
        }

        /// <summary>
        /// When the user cancels the main menu, this screen exits.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        #endregion
    }
}
