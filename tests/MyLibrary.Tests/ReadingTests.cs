using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Input;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using Stubs;
using Xunit;

namespace MyLibrary.Tests
{
    /// <summary>
    /// The library: the book chooser, opening a book and reading it, and the pagination rules
    /// the reading screen stands on.
    /// </summary>
    [Collection("Game")]
    public class ReadingTests
    {
        readonly GameHost host;

        public ReadingTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Every book is listed; Y sorts by author, year, length and back to title; X marks a
        /// book read, and the mark is read back from settings.xml at the next start.
        /// </summary>
        [Fact]
        public void BrowseBooksSortsAndMarksRead()
        {
            ChooseBookScreen chooser = host.OpenChooser();
            host.Do(() => SettingsL.Instance.autosave = true);
            Assert.Equal(host.Get(() => BookInfoManager.BookList.OrderBy(b => b.SortTitle, System.StringComparer.CurrentCulture).Select(b => b.ShortTitle).ToArray()), Titles(chooser));
            Assert.Equal(28, Titles(chooser).Length);

            host.Press(Buttons.Y);
            Assert.Equal(new[] { "Pride and Prejudice", "Peter Pan", "The Wonderful Wizard of Oz" }, Titles(chooser).Take(3));
            host.Press(Buttons.Y);
            Assert.Equal(new[] { "Le Morte d'Arthur: Volume 1", "Le Morte d'Arthur: Volume 2", "The Prince" }, Titles(chooser).Take(3));
            host.Press(Buttons.Y);
            int[] lengths = host.Get(() => BookInfoManager.BookList.Select(b => PageCountData.GetPageCount(b.FileName)).ToArray());
            Assert.All(lengths, n => Assert.True(n > 0));
            Assert.Equal(lengths.OrderBy(n => n), lengths);
            host.Press(Buttons.Y);
            Assert.Equal(28, Titles(chooser).Length);

            host.Select("Peter Pan");
            host.Press(Buttons.X);
            Assert.True(host.Get(() => SettingsL.Instance.GetReadStatus("peterPan")));
            host.ReturnToBootScreen();
            host.Do(() => SettingsL.Instance.bookmarkBooksList.Clear());
            host.ToMainMenu();
            chooser = host.OpenChooser();
            Assert.False(host.Get(() => chooser.Entries().Single(e => e.Text == "Peter Pan").IsActive));
            host.Select("Peter Pan");
            host.Press(Buttons.X);
            Assert.False(host.Get(() => SettingsL.Instance.GetReadStatus("peterPan")));
        }

        string[] Titles(ChooseBookScreen chooser)
        {
            return host.Get(() => chooser.Entries().Select(e => e.Text).ToArray());
        }

        /// <summary>
        /// The first book ever opened shows the controls first. A turns to the next spread, B to
        /// the previous one, a held A keeps turning, the right trigger goes to the next chapter
        /// and the ends clamp; Return to Library asks, and Continue reading comes back to the
        /// same spread.
        /// </summary>
        [Fact]
        public void ReadingFrankensteinTurnsPagesAndResumes()
        {
            host.Do(() =>
            {
                SettingsL.Instance.bookmarkBooksList.RemoveAll(b => b.fileName == "frankenstein");
                SettingsL.Instance.firstTimeFlag = true;
            });
            host.OpenChooser();
            host.Choose("Frankenstein");
            host.WaitForTop<SlideshowScreen>(60);
            host.Press(Buttons.B);
            host.WaitForReading();
            Assert.Equal(0, host.Page());
            host.Press(Buttons.A);
            Assert.Equal(2, host.Page());
            host.Press(Buttons.B);
            Assert.Equal(0, host.Page());
            host.Press(Buttons.A);
            host.Press(Buttons.RightTrigger);
            int chapter = host.Page();
            Assert.True(chapter > 2);
            Assert.True(host.Get(() => GameplayScreenL.book.IsAChapterStart(chapter) || GameplayScreenL.book.IsAChapterStart(chapter + 1)));
            Assert.False(host.Get(() => Enumerable.Range(3, chapter - 3).Any(p => GameplayScreenL.book.IsAChapterStart(p))));

            VirtualGamePad.Press(Buttons.A);
            host.Frames(60);
            VirtualGamePad.Release(Buttons.A);
            VirtualGamePad.WaitUntilSeen(5000);
            Assert.True(host.Page() > chapter + 2);
            host.Press(Buttons.DPadLeft);
            int page = host.Page();
            for (int i = 0; i < 6; i++)
            {
                host.Press(Buttons.LeftShoulder);
            }
            Assert.Equal(0, host.Page());
            host.Do(() => GameplayScreenL.GoToPage(1000));
            host.Press(Buttons.A);
            Assert.Equal(host.Get(() => (GameplayScreenL.book.PageCount - 1) / 2 * 2), host.Page());
            host.Do(() => GameplayScreenL.GoToPage(page));
            host.Frames(2);

            host.Press(Buttons.Start);
            host.WaitForTop<PauseMenuScreenL>();
            host.Choose("Return to Library");
            host.WaitForTop<MessageBoxScreen>();
            host.Press(Buttons.A);
            MainMenuScreenL menu = host.WaitForTop<MainMenuScreenL>();
            Assert.Equal(1, host.Get(() => menu.SelectedEntry()));
            host.Choose("Continue reading “<i>Frankenstein</i>”");
            host.WaitForReading();
            Assert.Equal(page, host.Page());
        }

        /// <summary>
        /// Chapters start a page, the contents show their pages, and lookups by element id find
        /// the page that holds the element.
        /// </summary>
        [Fact]
        public void PaginationBreaksBeforeChaptersAndNumbersTheContents()
        {
            PaginatedBook book = host.Paginate(RawBook.Load("frankenstein"), "frankenstein");
            List<PaginatedBook.ChapterInfo> chapters = book.chapterList;
            Assert.Equal(4, chapters.Count);
            Assert.All(chapters, c => Assert.True(c.pageNumber > 0 && book.IsAChapterStart(c.pageNumber), c.name));
            Assert.Equal(chapters.Select(c => c.pageNumber.ToString()),
                book.GetPage(0).LinesList.Concat(book.GetPage(1).LinesList).Where(l => l.AttributeValue != null && l.AttributeValue.StartsWith("#")).Select(l => l.SecondText));

            int firstOnPage = book.GetElementId(3);
            Assert.Equal(3, book.GetPageWithElement(firstOnPage));
            Assert.Equal(book.GetLastElementId(2), book.GetLastElementIdBefore(3));
            Assert.True(book.HasBookmark(firstOnPage, 2, 3));
            Assert.False(book.HasBookmark(firstOnPage, 4, 5));
        }

        /// <summary>
        /// Italic and bold that run across a page break start the next page in that style; an h1
        /// that would end past two thirds of a page moves to the next one.
        /// </summary>
        [Fact]
        public void FontStylesCarryAcrossPagesAndHeadingsBreak()
        {
            string words = string.Concat(Enumerable.Repeat("a long italic sentence that keeps going ", 200));
            var raw = new RawBook();
            raw.bodyElement.childElements = new List<RawBook.Element>
            {
                new RawBook.Element(RawBook.ElementName.p, "<i><b>" + words + "</b> plain") { Id = 1 },
                new RawBook.Element(RawBook.ElementName.p, words + "</i>") { Id = 2 },
                new RawBook.Element(RawBook.ElementName.p, words) { Id = 3 },
                new RawBook.Element(RawBook.ElementName.h1, "A heading") { Id = 4 },
            };
            PaginatedBook book = host.Paginate(raw, "styles");
            Page afterSecond = book.GetPage(book.GetPageWithElement(2) + 1);
            Assert.True(book.GetPage(1).StartingFont.IsItalic && book.GetPage(1).StartingFont.IsBold);
            Assert.True(afterSecond.StartingFont.IsItalic && !afterSecond.StartingFont.IsBold);
            Assert.False(book.GetPage(book.GetPageWithElement(3) + 1).StartingFont.IsItalic);
            int heading = book.GetPageWithElement(4);
            Assert.Equal(4, book.GetElementId(heading));
            Assert.True(book.GetPage(heading - 1).PercentFullAfterAddingText(1, RawBook.ElementName.h1) > .67f);
        }

        static int PauseRequests()
        {
            return (int)typeof(BookDataManager).GetField("numPauseAllRequests", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Books paginating in the background while none is open: a second PriorityLoad of one
        /// holds bulk loading no longer than its worker runs; ForceRepaginate of the older one
        /// cancels its own paused worker and returns, and the newer one goes on.
        /// </summary>
        [Fact]
        public void BackgroundPaginationsHoldBulkLoadingOnceAndCancelTheirOwnBook()
        {
            host.Home();
            int pauseRequests = PauseRequests();
            try
            {
                host.Do(() => BookDataManager.PriorityLoad("modestProposal"));
                host.WaitFor(() => BookDataManager.GetBook("modestProposal").isPaginating, "A Modest Proposal paginating");
                host.Do(() => BookDataManager.PriorityLoad("modestProposal"));
                host.Do(() => BookDataManager.PriorityLoad("sleepyHollow"));
                host.WaitFor(() => BookDataManager.GetBook("sleepyHollow").isPaginating, "Sleepy Hollow paginating");

                Task force = Task.Run(() => BookDataManager.ForceRepaginate("modestProposal"));
                Assert.True(force.Wait(TimeSpan.FromSeconds(15)), "ForceRepaginate did not return");
                host.Frames(30);
                Assert.True(host.Get(() => BookDataManager.GetBook("sleepyHollow").isPaginating && !BookDataManager.IsLoaded("sleepyHollow")));
            }
            finally
            {
                // A paused worker waits for its book to open; started again without pauses, each ends.
                PaginatedBookHelper.OverrideThreadPause = true;
                Task.Run(() => { BookDataManager.ForceRepaginate("modestProposal"); BookDataManager.ForceRepaginate("sleepyHollow"); }).Wait(TimeSpan.FromSeconds(30));
                host.WaitFor(() => BookDataManager.IsLoaded("modestProposal") && BookDataManager.IsLoaded("sleepyHollow"), "the paginations to end", 60);
                PaginatedBookHelper.OverrideThreadPause = false;
            }
            host.WaitFor(() => PauseRequests() == pauseRequests, "bulk loading to be held as before");
        }
    }

    /// <summary>
    /// The chooser, the reading screen's spread and a background pagination as the debug menu
    /// runs it.
    /// </summary>
    static class ReaderExtensions
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public static ChooseBookScreen OpenChooser(this GameHost host)
        {
            host.Home();
            host.Choose("Browse Books");
            return host.WaitForTop<ChooseBookScreen>();
        }

        public static GameplayScreenL WaitForReading(this GameHost host)
        {
            GameplayScreenL screen = host.WaitForTop<GameplayScreenL>(60);
            host.WaitFor(() => !(bool)typeof(GameplayScreenL).GetField("waitForPagination", Private).GetValue(screen), "the saved place", 60);
            // Turning stops at the last page paginated so far, so the tests turn once the whole book is.
            host.WaitFor(() => GameplayScreenL.book.isLoaded, "the whole book", 120);
            return screen;
        }

        /// <summary>
        /// The left page of the spread on the reading screen.
        /// </summary>
        public static int Page(this GameHost host)
        {
            return host.Get(() => (int)typeof(GameplayScreenL).GetField("currentPage", Private).GetValue(host.ScreenManager.GetScreens().OfType<GameplayScreenL>().Last()));
        }

        public static int SelectedEntry(this GameScreen menu)
        {
            return (int)typeof(MenuScreen).GetField("selectedEntry", Private).GetValue(menu);
        }

        /// <summary>
        /// Paginates a raw book at the default settings on a background worker.
        /// </summary>
        public static PaginatedBook Paginate(this GameHost host, RawBook raw, string fileName)
        {
            var book = new PaginatedBook();
            PaginatedBookHelper.OverrideThreadPause = true;
            try
            {
                host.Do(() => { SettingsL.Instance.fontScale = 1f; SettingsL.Instance.indentParagraphs = true; });
                book.Load(raw, fileName, new System.ComponentModel.BackgroundWorker(), null);
            }
            finally
            {
                PaginatedBookHelper.OverrideThreadPause = false;
            }
            return book;
        }
    }
}
