/*
 * Checks bookmarks and the chapter list by pressing controller buttons through the shared game
 * host, then reading settings and screen state back with host.Get. Each test first removes any
 * stored bookmarks for the book file it uses, because the settings object outlives a single test.
 * OpenAnne and Bookmarks wrap the steps the first test repeats: opening the book from the chooser
 * and reading its stored bookmark ids. The third test puts back the reading file name and the
 * static pause flag it changes.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using Xunit;

namespace MyLibrary.Tests
{
    /// <summary>
    /// Bookmarks and the chapter list of the reading screen.
    /// </summary>
    [Collection("Game")]
    public class BookmarkTests
    {
        /// <summary>
        /// Settings store bookmarks under this book file name, and every lookup and removal here
        /// uses it.
        /// </summary>
        const string Anne = "anneOfGreenGables";
        readonly GameHost host;

        public BookmarkTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Clears firstTimeFlag before choosing the title, then returns the reading screen once it
        /// is on top.
        /// </summary>
        GameplayScreenL OpenAnne()
        {
            host.OpenChooser();
            host.Do(() => SettingsL.Instance.firstTimeFlag = false);
            host.Choose("Anne of Green Gables");
            return host.WaitForReading();
        }

        List<int> Bookmarks()
        {
            // A book without a bookmark entry gives null, which is read as an empty list; ToList
            // returns a new list, so later presses do not change a result already taken.
            return host.Get(() => (SettingsL.Instance.GetBookmarks(Anne) ?? new List<int>()).ToList());
        }

        /// <summary>
        /// Y on two spreads places two bookmarks, with the ribbons, and Y again takes one off; the pause menu lists
        /// them in order and turns to the one chosen, the shoulders jumping through the list; Back opens the chapters with the current
        /// one selected and turns to the chapter chosen; the bookmarks are read back after a
        /// restart; Clear bookmarks, confirmed, empties the list and disables the entry.
        /// </summary>
        [Fact]
        public void BookmarksAndChaptersInAnneOfGreenGables()
        {
            // Autosave lets the bookmarks come back after the restart below, and a font scale of 1
            // with indented paragraphs fixes the pagination that gives pages 2 and 8.
            host.Home();
            host.Do(() =>
            {
                SettingsL.Instance.autosave = true;
                SettingsL.Instance.fontScale = 1f;
                SettingsL.Instance.indentParagraphs = true;
                SettingsL.Instance.bookmarkBooksList.RemoveAll(b => b.fileName == Anne);
            });
            GameplayScreenL reader = OpenAnne();
            // Each A turns one spread: 0 to 2, where Y places the first bookmark, then three more
            // to page 8 for the second.
            host.Press(Buttons.A);
            host.Press(Buttons.Y);
            host.Press(Buttons.A, Buttons.A, Buttons.A);
            host.Press(Buttons.Y);
            // These ribbon flags are private, so they are read by reflection; at page 8, after
            // bookmarks on 2 and 8, they are expected to be true, true, false.
            Assert.Equal(new[] { true, true, false }, host.Get(() => new[] { "pageHasBookmark", "prevPageHasBookmark", "nextPageHasBookmark" }
                .Select(f => (bool)typeof(GameplayScreenL).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(reader))));
            // Bookmarks are stored as element ids, not page numbers, in page order.
            Assert.Equal(host.Get(() => new[] { GameplayScreenL.book.GetElementId(2), GameplayScreenL.book.GetElementId(8) }), Bookmarks());
            // A moves to page 10 and Y adds a third bookmark; Y on the same spread then removes
            // it, leaving 2.
            host.Press(Buttons.A, Buttons.Y);
            Assert.Equal(3, Bookmarks().Count);
            host.Press(Buttons.Y);
            Assert.Equal(2, Bookmarks().Count);

            host.Press(Buttons.Start);
            host.WaitForTop<PauseMenuScreenL>();
            host.Choose("Bookmarks");
            BookmarksScreen list = host.WaitForTop<BookmarksScreen>();
            // The Clear entry has an empty secondary text, so joining text and secondary text
            // leaves a trailing space.
            Assert.Equal(new[] { "Bookmark pg. 2", "Bookmark pg. 8", "Clear bookmarks " },
                host.Get(() => list.Entries().Select(e => e.Text + " " + e.SecondaryText).ToArray()));
            // Picks the first entry whose text is exactly "Bookmark", the one for page 2; the two
            // frames let the page turn happen.
            host.Choose("Bookmark");
            host.Frames(2);
            Assert.Equal(2, host.Page());
            // From the first entry, the shoulder jumps to index 2, the Clear entry; DPadUp then
            // returns to the page 8 entry.
            host.Press(Buttons.RightShoulder);
            Assert.Equal(2, host.Get(() => list.SelectedEntry()));
            host.Press(Buttons.DPadUp, Buttons.A);
            host.Frames(2);
            Assert.Equal(8, host.Page());
            host.Press(Buttons.B);
            host.WaitForTop<PauseMenuScreenL>();
            host.Press(Buttons.B);
            host.WaitForTop<GameplayScreenL>();

            host.Press(Buttons.Back);
            ChapterSelectScreen chapters = host.WaitForTop<ChapterSelectScreen>();
            List<PaginatedBook.ChapterInfo> chapterList = host.Get(() => GameplayScreenL.book.chapterList);
            // The reader shows pages 8 and 9, so the current chapter is the last one starting on
            // page 9 or earlier.
            int current = chapterList.FindLastIndex(c => c.pageNumber <= 9);
            Assert.Equal(current, host.Get(() => chapters.SelectedEntry()));
            // Chapter starting on page 0 shows "pg. i"; the two bookmarks follow the chapters,
            // then one entry with no secondary text.
            Assert.Equal(chapterList.Select(c => c.pageNumber == 0 ? "pg. i" : "pg. " + c.pageNumber).Concat(new[] { "pg. 2", "pg. 8", null }),
                host.Get(() => chapters.Entries().Select(e => e.SecondaryText).ToArray()));
            host.Select(host.Get(() => chapters.Entries()[2].Text));
            host.Press(Buttons.A);
            // Spreads start on even pages, so a chapter starting on page 7 opens at 6.
            Assert.Equal(chapterList[2].pageNumber / 2 * 2, host.Page());
            host.Press(Buttons.Back);
            host.WaitForTop<GameplayScreenL>();

            host.ReturnToBootScreen();
            // Clearing the in-memory list before the menu loads means the count of 2 can only come
            // from the saved settings.
            host.Do(() => SettingsL.Instance.bookmarkBooksList.Clear());
            host.ToMainMenu();
            OpenAnne();
            Assert.Equal(2, Bookmarks().Count);
            host.Press(Buttons.Start);
            host.WaitForTop<PauseMenuScreenL>();
            host.Choose("Bookmarks");
            host.WaitForTop<BookmarksScreen>();
            host.Choose("Clear bookmarks");
            host.WaitForTop<MessageBoxScreen>();
            host.Press(Buttons.A);
            Assert.StartsWith("Bookmarks cleared.", host.TopMessage);
            host.Press(Buttons.A);
            PauseMenuScreenL pause = host.WaitForTop<PauseMenuScreenL>();
            Assert.Empty(Bookmarks());
            MenuEntry entry = host.Get(() => pause.Entries().Single(e => e.Text == "Bookmarks"));
            Assert.False(entry.IsActive);
            Assert.StartsWith("You don't have any bookmarks in this book.", entry.UnavailableText);
            host.Press(Buttons.B);
            host.WaitForTop<GameplayScreenL>();
        }

        /// <summary>
        /// The triggers stop at bookmarks as well as at chapter starts, and Y on a spread with
        /// several bookmarks takes all of them off.
        /// </summary>
        [Fact]
        public void TriggersStopAtBookmarksAndYClearsTheSpread()
        {
            // 300 repeats make each long paragraph span several pages, so element 3 sits strictly
            // between the first spread and the chapter heading.
            string words = string.Concat(Enumerable.Repeat("a paragraph long enough for several pages ", 300));
            var raw = new RawBook();
            raw.bodyElement.childElements = new List<RawBook.Element>
            {
                new RawBook.Element(RawBook.ElementName.p, "First.") { Id = 1 },
                new RawBook.Element(RawBook.ElementName.p, words) { Id = 2 },
                new RawBook.Element(RawBook.ElementName.p, "Middle.") { Id = 3 },
                new RawBook.Element(RawBook.ElementName.p, words) { Id = 4 },
                new RawBook.Element(RawBook.ElementName.h2, "A chapter") { Id = 5 },
            };
            host.Do(() => SettingsL.Instance.bookmarkBooksList.RemoveAll(b => b.fileName == "styles"));
            PaginatedBook book = host.Paginate(raw, "styles");
            // Rounded down to the spread's even page, so an element on page 5 gives 4.
            int middle = book.GetPageWithElement(3) / 2 * 2, chapter = book.GetPageWithElement(5) / 2 * 2;
            Assert.True(0 < middle && middle < chapter);
            // With no bookmarks, the next stop from the start is the chapter spread.
            Assert.Equal(chapter, book.NextChapterOrBookmark(0));
            host.Do(() => SettingsL.Instance.AddBookmark("styles", 3));
            Assert.Equal(middle, book.NextChapterOrBookmark(0));
            Assert.Equal(chapter, book.NextChapterOrBookmark(middle));
            Assert.Equal(middle, book.PreviousChapterOrBookmark(chapter));
            // Going back from the bookmark stops at page 0.
            Assert.Equal(0, book.PreviousChapterOrBookmark(middle));

            host.Do(() => { SettingsL.Instance.AddBookmark("styles", 1); SettingsL.Instance.AddBookmark("styles", 2); });
            // Ids 1 and 2 lie on pages 0 and 1; HasBookmark with true reports them, and the next
            // assertion shows it removed both, leaving only 3.
            Assert.True(host.Get(() => book.HasBookmark(true, 0, 1)));
            Assert.Equal(new[] { 3 }, host.Get(() => SettingsL.Instance.GetBookmarks("styles")));
        }

        /// <summary>
        /// The chapter list of a book with no contents and no headings, as the acknowledgments
        /// paginate, opens with no chapter entries and closes with B.
        /// </summary>
        [Fact]
        public void ChapterListOfABookWithoutChaptersOpensEmpty()
        {
            host.Home();
            // The current reading file is saved here and set back at the end, because the chapter
            // screen below reads the static file name.
            string reading = host.Get(() => GameplayScreenL.bookFileName);
            // The flag is reset in finally, so a failed load does not leave it set for later
            // tests.
            PaginatedBookHelper.OverrideThreadPause = true;
            try
            {
                host.Do(() => BookDataManager.PriorityLoad("acknowledgments"));
                host.WaitFor(() => BookDataManager.IsLoaded("acknowledgments"), "the acknowledgments");
            }
            finally
            {
                PaginatedBookHelper.OverrideThreadPause = false;
            }
            host.Do(() => SettingsL.Instance.bookmarkBooksList.RemoveAll(b => b.fileName == "acknowledgments"));
            // The chapter screen is pushed over the main menu, so B brings that menu back.
            host.Do(() => { GameplayScreenL.bookFileName = "acknowledgments"; host.ScreenManager.AddScreen(new ChapterSelectScreen(0, false), PlayerIndex.One); });
            ChapterSelectScreen chapters = host.WaitForTop<ChapterSelectScreen>();
            // A few frames pass before the entries are read, so an empty list is not just
            // unfilled.
            host.Frames(5);
            Assert.Empty(host.Get(() => chapters.Entries().ToList()));
            host.Press(Buttons.B);
            host.WaitForTop<MainMenuScreenL>();
            host.Do(() => GameplayScreenL.bookFileName = reading);
        }
    }
}
