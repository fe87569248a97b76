using System;
using System.Collections.Generic;
using System.Linq;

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
	/// Lists bookmarks for the open book while pagination may still be running on another thread,
	/// so page data is read under pageLock.
	/// </summary>
	class BookmarksScreen : MenuScreen
	{
		protected const string bookmarkText = "Bookmark";
		protected const string loadingString = "loading...";
		/// <summary>
		/// Page index where the last search stopped; later searches start here, relying on
		/// bookmarks being sorted ascending.
		/// </summary>
		int lastPageChecked = 0;
		readonly Buttons[] jumpUpButtons = { Buttons.LeftShoulder, Buttons.LeftTrigger };
		readonly Buttons[] jumpDownButtons = { Buttons.RightShoulder, Buttons.RightTrigger };

		public BookmarksScreen(bool initialize)
			: base("Select Bookmark:")
		{
			if (initialize)
			{
				InitializeBookmarks();

				//unhighlight secondary texts
				foreach (MenuEntry menuEntry in MenuEntries)
				{
					menuEntry.SecondaryTextOnHighlight = false;
				}

				AutoOffsetSecondaryText();
			}
		}

		protected void InitializeBookmarks()
		{
			//get bookmarks associated with current book as a sorted integer list
			List<int> bookmarks = SettingsL.Instance.GetBookmarks(
				GameplayScreenL.bookFileName);

			if (bookmarks != null && bookmarks.Count > 0)
			{
				// Sorting lets both passes walk pages forward without going back.
				bookmarks.Sort();

				int i = 0;
				int page;

				//look for bookmarks on already-paginated pages
				lock (GameplayScreenL.book.pageLock)
				{
					for (page = 0; page < GameplayScreenL.book.PageCount; page++)
					{
						// Bookmarks store element ids; a bookmark belongs to the first page whose
						// last element id is at least its own.
						if (bookmarks[i] <= GameplayScreenL.book.GetLastElementId(page))
						{
							//while bookmark still belongs to this page, add it and
							//move on
							do
							{
								string bookmarkString;

								//label "i." instead of "pg. x" for the title screen
								if (page == 0)
								{
									bookmarkString = "i";
								}

								else
								{
									bookmarkString = page.ToString();
								}

								AddMenuEntry(bookmarkText, "pg. " + bookmarkString,
									OnSelectBookmark, false);
								// For resolved entries Attribute holds the page number.
								MenuEntries.Last().Attribute = page;

								i++;
							} while (i < bookmarks.Count && bookmarks[i] <=
								GameplayScreenL.book.GetLastElementId(page));

							//if there are no more bookmarks, no need to go through rest
							//of pages
							if (i >= bookmarks.Count)
							{
								break;
							}
						}
					}

					//remember where we stopped off checking so we don't have to go
					//through pages we know for sure don't have this bookmark
					lastPageChecked = page;
				}

				//whatever bookmarks fell on non-paginated pages, display "loading..."
				//until we find out where they belong page-wise
				if (i < bookmarks.Count)
				{
					do
					{
						AddMenuEntry(bookmarkText, loadingString, OnSelectBookmark,
							false);
						// For entries still loading, Attribute holds the element id until Update
						// replaces it with a page number.
						MenuEntries.Last().Attribute = bookmarks[i];
						i++;
					} while (i < bookmarks.Count);
				}

				AddMenuEntry("Clear bookmarks", OnClearBookmarks, true);
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
			bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (MenuEntries.Count > 1)
			{
				// The last entry is "Clear bookmarks", so the second to last is the highest
				// bookmark; it is the last one still loading, so a resolved one here means none
				// are left.
				MenuEntry loadingEntry = MenuEntries[MenuEntries.Count - 2];

				//if there are "loading" entries
				if (loadingEntry.Text == bookmarkText && loadingEntry.SecondaryText ==
					loadingString)
				{
					int i;

					foreach (MenuEntry menuEntry in MenuEntries)
					{
						//if this is one of those entries
						if (menuEntry.Text == bookmarkText && menuEntry.SecondaryText ==
							loadingString)
						{
							if (menuEntry.Attribute >
								GameplayScreenL.book.LastPaginatedElement)
							{
								break;
							}

							lock (GameplayScreenL.book.pageLock)
							{
								//search all pages
								for (i = lastPageChecked; i <
									GameplayScreenL.book.PageCount; i++)
								{
									//if the bookmark's located here
									if (menuEntry.Attribute <=
										GameplayScreenL.book.GetLastElementId(i))
									{
										//update name
										menuEntry.SecondaryText = "pg. " + i;

										//reset attribute to corresponding page number
										menuEntry.Attribute = i;

										//remember you found it
										lastPageChecked = i;
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		//takes player up 5 spaces, or to the top of the list (or bottom, in the edge
		//case that you're at the top)
		void DoJumpUp()
		{
			// At the top, wraps to the last entry; within five of the top, stops at the top.
			if (selectedEntry == 0)
			{
				selectedEntry = MenuEntries.Count - 1;
			}

			else if (selectedEntry < 5)
			{
				selectedEntry = 0;
			}

			else
			{
				selectedEntry -= 5;
			}
		}

		//takes player down 5 spaces, or to the end of the list (or front, in the edge
		//case that you're near the end)
		void DoJumpDown()
		{
			int base0Count = MenuEntries.Count - 1;

			// At the bottom, wraps to the first entry; within five of the bottom, stops at the
			// bottom.
			if (selectedEntry == base0Count)
			{
				selectedEntry = 0;
			}

			else if (selectedEntry > base0Count - 5)
			{
				selectedEntry = base0Count;
			}

			else
			{
				selectedEntry += 5;
			}
		}

		public override void HandleInput(InputState input)
		{
			base.HandleInput(input);

			//Skip up input
			if (input.IsNewButtonPress(jumpUpButtons) ||
				input.RepeatCheck(ControllingPlayer, jumpUpButtons))
			{
				DoJumpUp();
			}


			//Skip down input
			if (input.IsNewButtonPress(jumpDownButtons) ||
				input.RepeatCheck(ControllingPlayer, jumpDownButtons))
			{
				DoJumpDown();
			}
		}

		void OnSelectBookmark(object sender, PlayerIndexEventArgs e)
		{
			//if you haven't found its page yet, display a notification instead of
			//bringing you to the page
			if (MenuEntries[selectedEntry].SecondaryText == loadingString)
			{
				ScreenManager.AddNotificationBox("Please wait for the destination to load.");
			}

			else
			{
				//sneak attribute out as the page number
				GameplayScreenL.GoToPage(((MenuEntry)sender).Attribute);
			}
		}

		void OnClearBookmarks(object sender, PlayerIndexEventArgs e)
		{
			string message = "Are you sure you want to clear\n" +
				"all bookmarks from this book?";

			MessageBoxScreen confirmClearMessageBox = new MessageBoxScreen(message);

			confirmClearMessageBox.Accepted +=
				new EventHandler<PlayerIndexEventArgs>(ConfirmClearMessageBoxAccepted);

			ScreenManager.AddScreen(confirmClearMessageBox, ControllingPlayer);
		}

		void ConfirmClearMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
		{
			SettingsL.Instance.ClearBookmarks(GameplayScreenL.bookFileName);

			// Flags tell the pause menu and gameplay screen to update their own state after the
			// clear.
			PauseMenuScreenL.DisableBookmarksFlag = true;
			GameplayScreenL.clearBookmarks = true;

			ScreenManager.AddNotificationBox("Bookmarks cleared.", 1);
			AfterBookmarkClear();
		}

		/// <summary>
		/// Subclasses can override this to stay open instead of exiting after bookmarks are
		/// cleared.
		/// </summary>
		protected virtual void AfterBookmarkClear()
		{
			ExitScreen();
		}
	}
}
