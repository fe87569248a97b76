/*
 * Provides a pause menu with a "Resume Game" entry that closes it, an optional "Quit Game" entry,
 * and Start as another way to close it. Quitting asks for confirmation, then uses LoadingScreen to
 * replace the screens with the background and main menu, adding a SellScreen in trial mode. Draw
 * dims everything beneath the menu before drawing the entries.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using ObneLin.GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
	public class PauseMenuScreen : MenuScreen
	{
		public PauseMenuScreen () : base("Paused")
		{
			MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
			// OnCancel comes from MenuScreen, so resuming behaves exactly like pressing cancel.
			resumeGameMenuEntry.Selected += OnCancel;
			MenuEntries.Add(resumeGameMenuEntry);
		}

		public void AddQuitOption(bool spacer)
		{
			AddMenuEntry("Quit Game", new EventHandler<PlayerIndexEventArgs>(QuitGameMenuEntrySelected), spacer);
		}

		public override void HandleInput (InputState input)
		{
			PlayerIndex playerIndex;
			// Start closes the menu like cancel does; the base input handling still runs
			// afterwards in the same frame.
			if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex)) {
				OnCancel(playerIndex);
			}

			base.HandleInput (input);
		}

		protected virtual void QuitGameMenuEntrySelected (object sender, PlayerIndexEventArgs e)
		{
			MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to exit to the main menu?  \nAny unsaved progress will be lost.");

			confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

			ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
		}

		protected virtual void ConfirmQuitMessageBoxAccepted (object sender, PlayerIndexEventArgs e)
		{
			if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode) {
				// In trial mode, the sell screen is loaded after the main menu.
				LoadingScreen.Load(ScreenManager, false, null, (GameScreen)Activator.CreateInstance(ScreenManager.BackgroundScreenType), (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType), new SellScreen());
			}
			else {
				LoadingScreen.Load(ScreenManager, false, null, (GameScreen)Functions.CreateInstance(ScreenManager.BackgroundScreenType), (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType));
			}
		}

		public override void Draw (GameTime gameTime)
		{
			// The fade is 30% of the transition alpha using integer math, so 255 gives 76.
			ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 3 / 10);
			base.Draw (gameTime);
		}
	}
}
