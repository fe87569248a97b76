/*
 * Drives the running game through one shared GameHost to test the Options & Help screen, reached
 * from the main menu and from the pause menu. Each test steers screens with Choose, Press and the
 * WaitFor helpers, and reads or sets game state only inside host.Get and host.Do.
 * SettingsL.Instance and GameplayScreenL.book are static and carry over between tests, so tests
 * start from Home or the chooser. Tests that change fontScale or indentParagraphs set them back to
 * 1 and true.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using Xunit;

namespace MyLibrary.Tests
{
    /// <summary>
    /// Options &amp; Help from the main menu, with its preview, and from the pause menu.
    /// </summary>
    [Collection("Game")]
    public class OptionsTests
    {
        /// <summary>
        /// Shared through the "Game" collection, so screens left open by one test are still there
        /// for the next.
        /// </summary>
        readonly GameHost host;

        public OptionsTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Single throws unless exactly one entry has this exact text, so a renamed or duplicated
        /// entry fails here.
        /// </summary>
        string Secondary(GameScreen menu, string entry)
        {
            return host.Get(() => menu.Entries().Single(e => e.Text == entry).SecondaryText);
        }

        /// <summary>
        /// Finds the page that holds the element in the static preview book, then that element's
        /// first line; call it inside host.Get like the other book reads.
        /// </summary>
        static string FirstLineOf(int elementId)
        {
            PaginatedBook book = GameplayScreenL.book;
            return book.GetPage(book.GetPageWithElement(elementId)).LinesList.First(l => l.ElementId == elementId).Text;
        }

        /// <summary>
        /// Size 36 paginates the preview again at once and shows in the entry; choosing it again
        /// says so; indents off take the preview's indents away; Acknowledgments swaps the
        /// preview's book and back; the settings are saved on leaving and read back after a
        /// restart; the chooser's page counts and an opened book follow the new size.
        /// </summary>
        [Fact]
        public void MainMenuOptionsChangeTheSizeAndIndentsWithAPreview()
        {
            host.Home();
            // Fixes a known start of scale 1 with indents on, so the preview begins at "24".
            // Autosave makes leaving Options write the settings that the restart check below reads
            // back.
            host.Do(() => { SettingsL.Instance.autosave = true; SettingsL.Instance.fontScale = 1f; SettingsL.Instance.indentParagraphs = true; });
            host.Choose("Options & Help");
            OptionsScreen options = host.WaitForTop<OptionsScreen>();
            host.WaitFor(() => GameplayScreenL.bookFileName == "test" && GameplayScreenL.book.isLoaded, "the preview");
            Assert.Equal("24", Secondary(options, "Change font size"));

            host.Choose("Change font size");
            FontSizeScreen sizes = host.WaitForTop<FontSizeScreen>();
            Assert.Equal(new[] { "12", "18", "24 (Default)", "30", "36", "42", "48" }, host.Get(() => sizes.Entries().Select(e => e.Text).ToArray()));
            // Index 2 is "24 (Default)", the size in use at scale 1.
            Assert.Equal(2, host.Get(() => sizes.SelectedEntry()));
            host.Choose("36");
            // 36 over the default 24 gives 1.5, the scale the repaginated preview must reach.
            host.WaitFor(() => GameplayScreenL.book.isLoaded && GameplayScreenL.book.currentFontSize == 1.5f, "the preview at 36");
            // Choosing the size already in use shows a message instead of paginating again; A
            // closes it and returns to the size list.
            host.Choose("36");
            Assert.StartsWith("This is the current font size.", host.TopMessage);
            host.Press(Buttons.A);
            host.WaitForTop<FontSizeScreen>();
            host.Press(Buttons.B);
            host.WaitForTop<OptionsScreen>();
            Assert.Equal("36", Secondary(options, "Change font size"));

            // While indents are on, the first line of element 3 begins with five spaces.
            Assert.StartsWith("     ", host.Get(() => FirstLineOf(3)));
            host.Choose("Indent Paragraphs");
            Assert.Equal("No", Secondary(options, "Indent Paragraphs"));
            host.WaitFor(() => GameplayScreenL.book.isLoaded && !GameplayScreenL.book.Indents, "the preview without indents");
            Assert.False(host.Get(() => FirstLineOf(3).StartsWith(" ")));
            // Kept so the test can show that returning from Acknowledgments reuses this same Page
            // object instead of paginating again.
            Page previewPage = host.Get(() => GameplayScreenL.book.GetPage(0));

            host.Choose("Acknowledgments");
            host.WaitFor(() => GameplayScreenL.bookFileName == "acknowledgments" && GameplayScreenL.book.isLoaded, "the acknowledgments");
            host.Choose("Acknowledgments");
            Assert.Equal("test", host.Get(() => GameplayScreenL.bookFileName));
            host.Frames(60);
            host.WaitFor(() => GameplayScreenL.book.isLoaded, "the preview");
            Assert.Same(previewPage, host.Get(() => GameplayScreenL.book.GetPage(0)));

            host.Press(Buttons.B);
            host.WaitForTop<MainMenuScreenL>();
            host.ReturnToBootScreen();
            // Overwrites the values in memory after the restart, so the checks at 84-85 pass only
            // if ToMainMenu reads the saved file back.
            host.Do(() => { SettingsL.Instance.fontScale = 1f; SettingsL.Instance.indentParagraphs = true; });
            host.ToMainMenu();
            Assert.Equal(1.5f, host.Get(() => SettingsL.Instance.fontScale));
            Assert.False(host.Get(() => SettingsL.Instance.indentParagraphs));

            host.OpenChooser();
            // Indents are off, so the expected count comes from Frankenstein's not-indented list
            // at scale 1.5.
            var counts = (PageCountData)CalypsoHelper.FileManager.LoadFromTitleLocation("Content/pageCountData.xml", typeof(PageCountData));
            Assert.Equal(counts.pageCountsForBooksList.Single(b => b.fileName == "frankenstein").scalePageListNotIndented.Single(p => p.scale == 1.5f).pageCount,
                host.Get(() => PageCountData.GetPageCount("frankenstein")));
            // Clearing the flag skips the controls slideshow that a first opened book shows.
            host.Do(() => SettingsL.Instance.firstTimeFlag = false);
            host.Choose("Frankenstein");
            host.WaitForReading();
            Assert.Equal(1.5f, host.Get(() => GameplayScreenL.book.currentFontSize));
            Assert.Equal(host.Get(() => PageCountData.GetPageCount("frankenstein")), host.Get(() => GameplayScreenL.book.PageCount));
            // Restores the shared defaults for later tests.
            host.Do(() => { SettingsL.Instance.fontScale = 1f; SettingsL.Instance.indentParagraphs = true; });
        }

        /// <summary>
        /// Controls &amp; Tips shows the two images, A going on and leaving after the last, B
        /// leaving at once; Clear all bookmarks asks, then clears every book's bookmarks and read
        /// marks.
        /// </summary>
        [Fact]
        public void ControlsSlideshowAndClearingAllBookmarks()
        {
            host.Home();
            host.Choose("Options & Help");
            host.WaitForTop<OptionsScreen>();
            host.Choose("Controls & Tips");
            host.WaitForTop<SlideshowScreen>();
            // The first A moves to the second image and the slideshow stays; the next A leaves it.
            host.Press(Buttons.A);
            Assert.IsType<SlideshowScreen>(host.Top);
            host.Press(Buttons.A);
            host.WaitForTop<OptionsScreen>();
            host.Choose("Controls & Tips");
            host.WaitForTop<SlideshowScreen>();
            host.Press(Buttons.B);
            host.WaitForTop<OptionsScreen>();

            host.Do(() =>
            {
                // Seeds one bookmark and one read mark. The toggle runs only if Peter Pan is
                // unread, so it always ends marked read.
                SettingsL.Instance.AddBookmark("frankenstein", 20);
                if (!SettingsL.Instance.GetReadStatus("peterPan")) SettingsL.Instance.ToggleReadStatus("peterPan");
            });
            host.Choose("Clear all bookmarks");
            host.WaitForTop<MessageBoxScreen>();
            host.Press(Buttons.A);
            Assert.StartsWith("All bookmarks cleared.", host.TopMessage);
            // A single check covers both kinds of mark: it fails if either one survives.
            Assert.False(host.Get(() => SettingsL.Instance.HasBookmarks("frankenstein") || SettingsL.Instance.GetReadStatus("peterPan")));
            host.Press(Buttons.A);
            host.WaitForTop<OptionsScreen>();
            host.Press(Buttons.B);
            host.WaitForTop<MainMenuScreenL>();
        }

        /// <summary>
        /// In a play the pause menu's options leave out the main menu's entries and disable
        /// Indent Paragraphs, saying why.
        /// </summary>
        [Fact]
        public void InGameOptionsDisableIndentsInAPlay()
        {
            host.OpenChooser();
            // Skips the first-book slideshow so the reading screen comes straight up.
            host.Do(() => SettingsL.Instance.firstTimeFlag = false);
            host.Choose("A Doll's House");
            host.WaitForReading();
            host.Press(Buttons.Start);
            host.WaitForTop<PauseMenuScreenL>();
            host.Choose("Options & Help");
            OptionsScreen options = host.WaitForTop<OptionsScreen>();
            Assert.Equal(new[] { "Change font size", "Indent Paragraphs", "Controls & Tips", "Back" }, host.Get(() => options.Entries().Select(e => e.Text).ToArray()));
            // Index 1 is Indent Paragraphs, following the order checked on the line above.
            MenuEntry indents = host.Get(() => options.Entries()[1]);
            Assert.False(indents.IsActive);
            Assert.Equal("This setting is not applicable to plays or poems.", indents.UnavailableText);
            host.Press(Buttons.B);
            host.WaitForTop<PauseMenuScreenL>();
        }
    }
}
