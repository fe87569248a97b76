using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// The main menu: its first entry plays the game; a game adds the purchase, trailers and exit
    /// entries it wants. Backing out of it asks whether to exit.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// The menu music cue, or null when the game plays none.
        /// </summary>
        protected static Cue music;

        public MainMenuScreen() : base("Main Menu")
        {
            AddMenuEntry("Play Game", PlayGameMenuEntrySelected);
        }

        public static void PauseMusic()
        {
            if (music != null && music.IsPlaying)
            {
                music.Pause();
            }
        }

        protected virtual void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, ScreenManager.GameplayScreenType);
        }

        /// <summary>
        /// Adds an entry that offers the full version on the marketplace.
        /// </summary>
        protected void AddPurchaseOption()
        {
            AddMenuEntry("Purchase Full Version", PurchaseMenuEntrySelected);
        }

        void PurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Functions.MakeMarketplaceOffer(e.PlayerIndex))
            {
                ScreenManager.AddScreen(new NotificationBoxScreen(GameConstants.TrialModePromptText), ControllingPlayer);
            }
        }

        protected void AddTrailersOption()
        {
            AddMenuEntry("Trailers", OnTrailers);
        }

        protected virtual void OnTrailers(object sender, PlayerIndexEventArgs e)
        {
        }

        protected void AddExitGameOption()
        {
            AddMenuEntry("Exit", (sender, e) => OnCancel(e.PlayerIndex));
        }

        /// <summary>
        /// In cheat mode Back (or Backspace) opens the game's debug menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (ScreenManager.cheatMode && (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex)
                || input.IsNewKeyPress(Keys.Back, ControllingPlayer, out playerIndex)))
            {
                ScreenManager.AddScreen((GameScreen)Activator.CreateInstance(ScreenManager.DebugMenuType), playerIndex);
            }
            base.HandleInput(input);
        }

        /// <summary>
        /// Asks before ending the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.AddMessageBox("Are you sure you want to exit?", (sender, e) => ScreenManager.Game.Exit(), playerIndex);
        }
    }
}
