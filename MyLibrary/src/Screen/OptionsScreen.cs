using System.Collections.Generic;
using System.Linq;

using CalypsoHelper;
using ObneLin.GameStateManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace MyLibrary.Screen
{
	/// <summary>
	/// Options menu; ingame selects the reduced in-book variant, while the main variant runs a
	/// MiniGameplayScreen behind the menu.
	/// </summary>
	class OptionsScreen : MenuScreen
	{
		/// <summary>
		/// Set elsewhere after a font size change; Update consumes it to refresh the secondary text
		/// once.
		/// </summary>
		public static bool fontSizeFlag = false;
		bool ingame;
		MiniGameplayScreen miniGameplayScreen;
		const string fontSizeText = "Change font size";
		const string indentText = "Indent Paragraphs";
		const string acknowledgmentsFileName = "acknowledgments";

		public OptionsScreen(bool ingame)
			: base("Options & Help")
		{
			this.ingame = ingame;

			AddMenuEntry(fontSizeText, delegate(object a, PlayerIndexEventArgs b)
				{ ScreenManager.AddScreen(new FontSizeScreen(ingame), null); });
			MenuEntries.Last().SecondaryText = FontSizeScreen.GetCurrentValue();
			MenuEntries.Last().SecondaryTextOnHighlight = false;

			//indent toggle; starts with "Yes" by default
			AddMenuEntry(indentText, 
				SettingsL.Instance.indentParagraphs ? "Yes (Default)" : "No", 0,
				OnIndent, false);
			MenuEntries.Last().SecondaryTextOnHighlight = false;

			if (ingame)
			{
				//disable the indent toggle if the book in question is a play or poem
				var currentBook = from x in BookInfoManager.BookList
						   where x.FileName == GameplayScreenL.bookFileName
						   select x;

				// First() throws if the current book file is missing from BookList, so
				// GameplayScreenL.bookFileName must name a listed book when ingame.
				if (currentBook.First().IgnoreIndents)
				{
					MenuEntries.Last().IsActive = false;

					MenuEntries.Last().UnavailableText =
						"This setting is not applicable to plays or poems.";
				}
			}

			else
			{
				AddMenuEntry("Clear all bookmarks", OnClearAllBookmarks, true);
			}

			AddMenuEntry("Controls & Tips", delegate(object a, PlayerIndexEventArgs b)
			{
				//names of all images in order to load
				string[] textures = new string[] { "Textures/controls", "Textures/tips" };
				ScreenManager.AddScreen(new SlideshowScreen(true, textures));
			}, true);

			if (!ingame)
			{
				AddMenuEntry("Acknowledgments", OnAcknowledgments);
			}

			AddBackOption();
			AutoOffsetSecondaryText();
		}

		public override void LoadContent()
		{
			base.LoadContent();

			if (!ingame)
			{
				miniGameplayScreen = new MiniGameplayScreen();
				miniGameplayScreen.MiniLoad(Content);
			}
		}

		void OnIndent(object sender, PlayerIndexEventArgs e)
		{
			SettingsL.Instance.indentParagraphs = !SettingsL.Instance.indentParagraphs;

			//find and update entry
			IEnumerable<MenuEntry> indentEntry = MenuEntries.Where(x => x.Text == indentText);

			if (SettingsL.Instance.indentParagraphs)
			{
				indentEntry.First().SecondaryText = "Yes (Default)";
			}

			else
			{
				indentEntry.First().SecondaryText = "No";
			}

			//need to repaginate both after exiting this screen and when coming back in from
			//a bookmark
			GameplayScreenL.repaginateFlag = true;
		}

		void OnClearAllBookmarks(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddMessageBox("This will clear your bookmarks in ALL books\n" +
				"and unmark any books marked as read.\n\nAre you sure?",
				OnConfirmClear, ControllingPlayer);
		}

		void OnConfirmClear(object sender, PlayerIndexEventArgs e)
		{
			// Only the bookmark list is cleared here.
			SettingsL.Instance.bookmarkBooksList.Clear();
			ScreenManager.AddNotificationBox("All bookmarks cleared.", 1);
		}

		void OnAcknowledgments(object sender, PlayerIndexEventArgs e)
		{
			//this stuff handles transitioning back into the minigameplayscreen
			//if you move to an adjacent option and then come back to acknowledgments
			if (GameplayScreenL.bookFileName != acknowledgmentsFileName)
			{
				GameplayScreenL.bookFileName = acknowledgmentsFileName;
			}

			else
			{
				GameplayScreenL.bookFileName = "test";
			}

			// miniGameplayScreen is created only when not ingame; this handler is likewise only
			// added then.
			miniGameplayScreen.MiniLoad(Content);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
			bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (fontSizeFlag)
			{
				IEnumerable<MenuEntry> changeFont =
					MenuEntries.Where(x => x.Text == fontSizeText);
				changeFont.First().SecondaryText = FontSizeScreen.GetCurrentValue();
				fontSizeFlag = false;
			}

			//if in the main options screen, update and handle minigameplayscreen
			if (!ingame)
			{
				//if in main options screen, tie exit off to minigameplayscreen
				if (this.screenState == ScreenState.TransitionOff)
				{
					this.screenState = ScreenState.Active;
				}

				miniGameplayScreen.MiniUpdate(gameTime);
			}
		}

		public override void Draw(GameTime gameTime)
		{
			//draw the minigameplayscreen if in the main options screen
			if (!ingame)
			{
				miniGameplayScreen.MiniDraw();
			}

			base.Draw(gameTime);
		}

		public override void ExitScreen()
		{
			base.ExitScreen();

			//autosave
			if (SettingsL.Instance.autosave)
			{
				SettingsL.Instance.Save(false);
			}
		}
	}
}
