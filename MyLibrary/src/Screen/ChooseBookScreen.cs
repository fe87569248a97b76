/*
 * A menu screen that lists the books in BookInfoManager.BookList, ordered by a static sort option
 * that Y cycles, with books marked read in SettingsL shown as inactive entries. X flips an entry's
 * read status, and choosing an entry opens that book through BookDataManager, or shows a
 * SellScreen in trial mode when the book is not available in the trial. Entries are rebuilt right
 * after every sort, so each menu index matches the same BookList index.
 */
using System.Linq;

using CalypsoHelper;
using ObneLin.GameStateManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace MyLibrary.Screen
{
	class ChooseBookScreen : MenuScreen
	{
		/// <summary>
		/// Static, so the chosen order carries over to the next ChooseBookScreen that is created.
		/// </summary>
		static BookInfoManager.SortOption sortOption;
		ChooseBookScreenDrawer drawer;

		/// <summary>
		/// Entries follow BookList order, which lets selectedEntry index BookList directly in
		/// OnSelectBook and in the X toggle.
		/// </summary>
		void InitializeMenuEntries()
		{
			foreach (BookInfoManager.BookInfo bookInfo in
				BookInfoManager.BookList)
			{
				AddMenuEntry(bookInfo.ShortTitle, OnSelectBook);

				//mark particular menu entries as inactive if the book's been read
				if (SettingsL.Instance.GetReadStatus(bookInfo.FileName))
				{
					MenuEntries.Last().IsActive = false;
				}
			}
		}

		public ChooseBookScreen()
			: base("Choose Book:")
		{
			BackgroundScreenL.ActiveLayout = BackgroundScreenL.Layout.NoLibrarian;
			drawer = new ChooseBookScreenDrawer();

			NumVisible = 12;

			BookInfoManager.SortBy(sortOption);
			InitializeMenuEntries();
		}

		public override void LoadContent()
		{
			base.LoadContent();
			drawer.LoadContent(this.Content);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
			bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			//if not in trial mode but thank you not yet displayed
			if (!Guide.IsTrialMode && !GameConstants.Instance().PurchaseDetected)
			{
				ThankYouForPurchase();
				GameConstants.Instance().PurchaseDetected = true;
			}
		}

		public override void HandleInput(ObneLin.GameStateManagement.InputState input)
		{
			base.HandleInput(input);

			if (input.IsNewButtonPress(new Buttons[] { Buttons.Y }))
			{
				sortOption++;

				// Wraps past the last enum value back to Title, so repeated Y presses cycle
				// through every sort option.
				if ((int)sortOption >= Functions.GetEnumLength<BookInfoManager.SortOption>())
				{
					sortOption = BookInfoManager.SortOption.Title;
				}

				BookInfoManager.SortBy(sortOption);

				MenuEntries.Clear();
				InitializeMenuEntries();
			}

			if (input.IsNewButtonPress(new Buttons[] { Buttons.X }))
			{
				// The entry's IsActive and the saved read status are flipped together so the
				// grey-out keeps matching the settings.
				MenuEntries[selectedEntry].IsActive =
					!MenuEntries[selectedEntry].IsActive;

				SettingsL.Instance.ToggleReadStatus(BookInfoManager.BookList[
					selectedEntry].FileName);
			}
		}

		public static void OpenBook(string fileName, ScreenManager screenManager)
		{
			// Set before the autosave so the saved settings include this book.
			SettingsL.Instance.lastOpenedBook = fileName;

			//autosave, if so
			if (SettingsL.Instance.autosave)
			{
				SettingsL.Instance.Save(true);
			}

			BookDataManager.DoMenuLoad(screenManager, fileName);
		}

		bool AvailableInTrial(BookInfoManager.BookInfo bookInfo)
		{
			// Culture-aware compare against "H": "Emma" sorts before it and is allowed, while
			// "Hamlet" sorts after it and is not.
			return string.Compare(bookInfo.SortTitle, "H") < 0;
		}

		protected void OnSelectBook(object sender, PlayerIndexEventArgs e)
		{
			//get the menu entry which was selected
			BookInfoManager.BookInfo selectedBookInfo = BookInfoManager.BookList[
				selectedEntry];

			//if it's not a trial-available book, display a sell notification
			//instead of the book
			if (Guide.IsTrialMode && !AvailableInTrial(selectedBookInfo))
			{
				ScreenManager.AddScreen(new SellScreen(), ControllingPlayer);
				return;
			}

			OpenBook(selectedBookInfo.FileName, ScreenManager);
		}

		protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
		{
			//sfx
			if (playSoundEffects)
			{
				menuSelectSfx.Play(.5f, 0, 0);
			}

			// Null args are fine here because OnSelectBook reads selectedEntry, not its arguments.
			OnSelectBook(this, null);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			drawer.Draw(selectedEntry, MenuEntries[selectedEntry].IsActive, sortOption,
				TransitionAlpha);
		}
	}
}
