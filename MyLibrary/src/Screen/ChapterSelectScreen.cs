/*
 * Shows the book's chapters, or its headings when any exist, each with its page number, followed
 * by the bookmark entries supplied by BookmarksScreen. Entries whose page is not known yet show
 * loadingString; Update fills them in as pagination advances, or inserts entries for newly found
 * headings ahead of the bookmarks. Choosing an entry sends the gameplay screen to the page stored
 * in its Attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObneLin.GameStateManagement;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MyLibrary.Screen
{
    class ChapterSelectScreen : BookmarksScreen
    {
        private int currentPage;
        private bool usingHeadings;
        /// <summary>
        /// Index of the last chapter or heading entry; bookmark entries start right after it.
        /// </summary>
        private int LastChapterEntry;
        private bool backButtonToQuit;
        public ChapterSelectScreen(int currentPage, bool backButtonToQuit)
            : base(false)
        {
            this.currentPage = currentPage;
            this.backButtonToQuit = backButtonToQuit;
            menuTitle = "Select Chapter:";

            // Headings replace the chapter list whenever at least one heading exists.
            bool useHeadings = (GameplayScreenL.book.HeadingList != null && GameplayScreenL.book.HeadingList.Count > 0);

            InitializeChapters(useHeadings);
            // Runs before bookmarks are added so the selection is chosen among chapter entries
            // only.
            SetSelectedEntry();
            int chapterEntries = MenuEntries.Count;

            InitializeBookmarks();

            if (MenuEntries.Count > chapterEntries)
            {
                // The first bookmark entry is marked as a spacer to separate it from the chapter
                // entries.
                MenuEntries[chapterEntries].Spacer = true;
            }

            foreach (MenuEntry me in MenuEntries)
            {
                me.SecondaryTextOnHighlight = false;
            }
            AutoOffsetSecondaryText(Functions.PercentOfWidth(.20f));
        }

        string StripHtml(string text)
        {
            // Newlines, with or without a following space, become single spaces so the name fits
            // one menu row.
            return Functions.StripHtml(text).Replace("\n ", " ").Replace("\n"," ").TrimStart();
        }

        void InitializeChapters(bool useHeadings)
        {
            this.usingHeadings = useHeadings;
            List<PaginatedBook.ChapterInfo> chapterList;
            if (useHeadings == true)
            {
                chapterList = GameplayScreenL.book.HeadingList;
            }
            else
            {
                chapterList = GameplayScreenL.book.chapterList;
            }

            LastChapterEntry = chapterList.Count-1;

            foreach (PaginatedBook.ChapterInfo chapterInfo in chapterList)
            {
                MenuEntries.Add(ConstructMenuEntry(chapterInfo));
            }
        }

        MenuEntry ConstructMenuEntry(PaginatedBook.ChapterInfo chapterInfo)
        {
            string chapterName;
            if (chapterInfo.name == null)
            {
                chapterName = string.Empty;
                Text.DisplayMessage("Empty chapter name encountered for: " + chapterInfo.attributeValue);
            }
            else
            {
                chapterName = StripHtml(chapterInfo.name);
            }
            // Names wider than 62% of the screen are cut to their first wrapped line plus "...",
            // keeping each entry to one row.
            chapterName = Functions.WrapText(ScreenManager.Font, chapterName, Functions.PercentOfWidth(.62), Scale.X, false);
            if (chapterName.Contains('\n'))
            {
                chapterName = chapterName.Split('\n')[0] + "...";
            }

            MenuEntry menuEntry = new MenuEntry(chapterName, OnSelect);

            // Page 0 is shown as "pg. i"; a negative page leaves the entry loading with no
            // Attribute set.
            if (chapterInfo.pageNumber > 0)
            {
                menuEntry.SecondaryText = "pg. " + chapterInfo.pageNumber;
                menuEntry.Attribute = chapterInfo.pageNumber;
            }
            else if (chapterInfo.pageNumber == 0)
            {
                menuEntry.SecondaryText = "pg. i";
                menuEntry.Attribute = chapterInfo.pageNumber;
            }
            else
            {
                menuEntry.SecondaryText = loadingString;
            }

            menuEntry.SecondaryTextOnHighlight = false;
            return menuEntry;
        }

        private void SetSelectedEntry()
        {
            // Picks the entry before the first chapter starting after currentPage + 1. Example:
            // entries at pages 0, 10 and 25 with currentPage 12: page 10 is not past 13, page 25
            // is, so entry 1 is selected. Any loading entry from index 1 on selects entry 0.
            for (int i = 1; i < MenuEntries.Count; i++)
            {
                //if we haven't paginated the chapters yet.
                if (MenuEntries[i].SecondaryText == loadingString)
                {
                    selectedEntry = 0;
                    return;
                }
                else if (MenuEntries[i].Attribute > currentPage + 1)
                {
                    selectedEntry = i - 1;
                    return;
                }
            }
            // A book with no chapters starts on the first entry, not before it.
            selectedEntry = Math.Max(MenuEntries.Count - 1, 0);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (usingHeadings == false)
            {
                // Only polls while the last chapter is still pending; once it has a page number
                // every earlier one has been filled in. A book with no chapters has none to poll.
                if (LastChapterEntry >= 0 && MenuEntries[LastChapterEntry].SecondaryText == loadingString)
                {
                    //first we check if the book is still lazy loading the chapterList.
                    for (int i = 0; i <= LastChapterEntry; i++)
                    {
                        // Entries are filled in order and the scan stops at the first chapter
                        // still at -1.
                        if (MenuEntries[i].SecondaryText == loadingString)
                        {
                            PaginatedBook.ChapterInfo chapter = GameplayScreenL.book.chapterList[i];
                            if (chapter.pageNumber < 0)
                            {
                                break; //Still paginating
                            }
                            MenuEntries[i].SecondaryText = "pg. " + chapter.pageNumber;
                            MenuEntries[i].Attribute = chapter.pageNumber;
                        }
                    }
                }
            }
            else if (GameplayScreenL.book.HeadingList.Count - 1 > LastChapterEntry)
            {
                //see if we have generated any headings since:
                for (int i = LastChapterEntry + 1; i < GameplayScreenL.book.HeadingList.Count; i++)
                {
                    PaginatedBook.ChapterInfo chapterInfo = GameplayScreenL.book.HeadingList[i];
                    MenuEntry menuEntry = ConstructMenuEntry(chapterInfo);
                    // Inserting at i places each new heading before the bookmark entries.
                    MenuEntries.Insert(i, menuEntry);
                    LastChapterEntry++;
                    // If the selection was on a bookmark entry, it is shifted so the same entry
                    // stays selected.
                    if (selectedEntry >= LastChapterEntry)
                    {
                        //user might have been interacting with the other stuff
                        selectedEntry++;
                    }
                }
                //update our secondary text offsets if we've added new menus.
                AutoOffsetSecondaryText();
            }
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex playerIndex;
            // The Back button closes this screen only when it was opened with backButtonToQuit.
            if (backButtonToQuit && input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        private void OnSelect(object sender, PlayerIndexEventArgs e)
        {
            // Checks the selected entry while the page comes from the sender's Attribute.
            if (MenuEntries[selectedEntry].SecondaryText == loadingString)
            {
                ScreenManager.AddNotificationBox("Please wait for the chapter to load.");
                return;
            }
            GameplayScreenL.GoToPage(((MenuEntry)sender).Attribute);
        }

        /// <summary>
        /// Drops the final entry, then every trailing entry whose text is bookmarkText, and selects
        /// the last entry left.
        /// </summary>
        protected override void AfterBookmarkClear()
        {
            //remove all the bookmarks
            MenuEntries.RemoveAt(MenuEntries.Count - 1);
            while (MenuEntries.Last().Text == bookmarkText)
            {
                MenuEntries.RemoveAt(MenuEntries.Count - 1);
            }
            selectedEntry = MenuEntries.Count - 1;
        }
    }
}
