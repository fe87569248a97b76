/*
 * Exercises the debug features opened by the typed cheat code and by the debug menu, and adds the
 * host helpers these test classes use to reach menus and on-screen messages. The helpers go by
 * reflection to private state: MenuScreen's selectedEntry field and MenuEntries property, and the
 * static messageQueue of Text, whose items each have a messageText field. Most debug-menu tests
 * start with OpenDebugMenu, which pushes a new menu only when one is not already on top. Tests
 * that change global state put it back in finally, since later tests share the same game. That
 * state includes static flags, the fonts' default character, the book list order and the font
 * scale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using ObneLinGraphics;
using Stubs;
using Xunit;

namespace MyLibrary.Tests
{
    [Collection("Game")]
    public class DebugTests
    {
        /// <summary>
        /// Typed as single key presses through host.PressKey; typing it again toggles cheat mode
        /// back off.
        /// </summary>
        static readonly Keys[] Calypso = { Keys.C, Keys.A, Keys.L, Keys.Y, Keys.P, Keys.S, Keys.O };
        readonly GameHost host;

        public DebugTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// C A L Y P S O turns cheat mode and the debug text on; then F toggles the fake drums, D
        /// the debug text, and the main menu opens the program's debug menu on Back. Typed again,
        /// the code turns cheat mode off.
        /// </summary>
        [Fact]
        public void CheatCodeOpensTheDebugMenu()
        {
            host.Home();
            host.PressKey(Calypso);
            // The code turns on both cheat mode and debug text, so D below switches debug text
            // off, not on.
            Assert.True(host.Get(() => ScreenManager.cheatMode && GameConstants.displayDebugText));
            Assert.Contains("Cheat Mode enabled", host.Messages());
            host.PressKey(Keys.F, Keys.D);
            Assert.True(host.Get(() => ControllerSelectScreen.DrawFakeDrums && !GameConstants.displayDebugText));
            Assert.Equal(new[] { "Fake Drums ON", "Debug Text OFF" }, host.Messages().TakeLast(2));
            // The fake drums are reset here, since the flag is static and would remain set for
            // later tests.
            host.Do(() => ControllerSelectScreen.DrawFakeDrums = false);

            // Back from the main menu opens the debug menu only while cheat mode is on.
            host.Press(Buttons.Back);
            host.WaitForTop<DebugMenuScreenL>();
            host.Press(Buttons.B);
            host.WaitForTop<MainMenuScreenL>();

            host.PressKey(Calypso);
            Assert.False(host.Get(() => ScreenManager.cheatMode));
            host.Press(Buttons.Back);
            // Once cheat mode is off, Back leaves the main menu on top, checked at once without
            // waiting.
            Assert.IsType<MainMenuScreenL>(host.Top);
        }

        /// <summary>
        /// Each case chooses one entry and checks only the start of the newest message; the virtual
        /// keyboard entry runs twice, once accepted and once cancelled.
        /// </summary>
        [Theory]
        [InlineData("Debug Text:", "Debug Text ON")]
        [InlineData("Turn on keyboard control", "Enter gameplay first.")]
        [InlineData("Load game", "This option is currently disabled")]
        [InlineData("Check storage device", "Storage device connected, ")]
        [InlineData("Access virtual keyboard", "default text goes here")]
        [InlineData("Access virtual keyboard", "Text entry cancelled")]
        public void DebugMenuEntriesReport(string entry, string message)
        {
            OpenDebugMenu();
            host.Do(() => ObneLin.PlayerManager.Reset());
            try
            {
                // Only the "Text entry cancelled" case simulates a cancel; finally resets it, as
                // it is static.
                Guide.SimulateKeyboardCancel = message == "Text entry cancelled";
                host.Choose(entry);
                Assert.StartsWith(message, host.Messages().Last());
            }
            finally
            {
                Guide.SimulateKeyboardCancel = false;
                // The Debug Text entry turns debug text on, so it is switched off again whatever
                // the case.
                GameConstants.displayDebugText = false;
            }
        }

        [Fact]
        public void DisableDefaultCharacterClearsEveryFont()
        {
            FontManager.FontName[] fonts = Functions.GetEnumValues<FontManager.FontName>();
            OpenDebugMenu();
            try
            {
                host.Choose("*Disable default character");
                // The message names the last font in the enum, yet every font must have no default
                // character.
                Assert.Equal("Default character disabled for " + fonts.Last(), host.Messages().Last());
                Assert.All(fonts, f => Assert.Null(host.Get(() => FontManager.GetFont(f).DefaultCharacter)));
            }
            finally
            {
                // Each font's default character goes back to '*' even if an assertion failed.
                host.Do(() => { foreach (var f in fonts) FontManager.GetFont(f).DefaultCharacter = '*'; });
            }
        }

        [Fact]
        public void LoadEverythingLoadsEveryRawBook()
        {
            OpenDebugMenu();
            host.Choose("*LoadEverything");
            // The dictionary is private and static, so it is read by reflection; each value
            // exposes a public rawBookLoaded field.
            var books = (IDictionary)typeof(BookDataManager).GetField("bookDataDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            host.WaitFor(() => books.Values.Cast<object>().All(b => (bool)b.GetType().GetField("rawBookLoaded").GetValue(b)), "every raw book", 120);
        }

        /// <summary>
        /// Calculate Page Numbers paginates every book at the seven sizes, with and without
        /// indents, and saves the counts that the chooser reads; larger type takes more pages.
        /// </summary>
        [Fact]
        public void CalculatePageNumbersSavesEveryBookAtEverySize()
        {
            OpenDebugMenu();
            string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Content", "pageCountData.xml");
            // The file is deleted first, so the counts read afterwards must come from this run.
            System.IO.File.Delete(file);
            host.Choose("*Calculate Page Numbers");
            host.WaitFor(() => host.Messages().LastOrDefault() == "Page numbers saved", "the page counts", 300);
            var data = (PageCountData)FileManager.LoadFromTitleLocation("Content/pageCountData.xml", typeof(PageCountData));
            // Compares sorted file names, so every book in the list has exactly one saved entry,
            // whatever the order.
            Assert.Equal(host.Get(() => BookInfoManager.BookList.Select(b => b.FileName).OrderBy(n => n)), data.pageCountsForBooksList.Select(b => b.fileName).OrderBy(n => n));
            Assert.All(data.pageCountsForBooksList, b =>
            {
                Assert.Equal(FontSizeScreen.numFontSizes, b.scalePageListIndented.Count);
                Assert.Equal(FontSizeScreen.numFontSizes, b.scalePageListNotIndented.Count);
                // The first saved size has fewer pages than the last one.
                Assert.True(b.scalePageListIndented.First().pageCount < b.scalePageListIndented.Last().pageCount, b.fileName);
            });
            // The chooser's count for a book equals its indented count at scale 1.
            Assert.Equal(data.pageCountsForBooksList.Single(b => b.fileName == "frankenstein").scalePageListIndented.Single(p => p.scale == 1f).pageCount,
                host.Get(() => PageCountData.GetPageCount("frankenstein")));
        }

        /// <summary>
        /// Cycle through all pages opens every book in turn, from the end of the list, at the
        /// smallest size, and turns each to its last spread.
        /// </summary>
        [Fact]
        public void CycleThroughAllPagesOpensEveryBook()
        {
            OpenDebugMenu();
            string[] books = host.Get(() => BookInfoManager.BookList.Select(b => b.FileName).ToArray());
            try
            {
                host.Choose("*Cycle through all pages");
                // The cycle ends on books[0], at the spread holding its last page: 101 pages give
                // (101 - 1) / 2 * 2 = 100, and 100 pages give 98.
                host.WaitFor(() => GameplayScreenL.bookFileName == books[0] && BookDataManager.IsLoaded(books[0])
                    && host.Page() == (BookDataManager.GetPageCount(books[0]) - 1) / 2 * 2, "the last spread of the last book", 600);
                Assert.All(books, b => Assert.True(host.Get(() => BookDataManager.IsLoaded(b)), b));
                Assert.Equal(FontSizeScreen.firstFontScale, host.Get(() => GameplayScreenL.book.currentFontSize));
            }
            finally
            {
                host.Do(() =>
                {
                    PaginatedBookHelper.OverrideThreadPause = false;
                    SettingsL.Instance.fontScale = 1f;
                    // Puts the book list back in its order with ReverseList, along with the pause
                    // flag, font scale and default characters.
                    BookInfoManager.ReverseList();
                    foreach (var f in Functions.GetEnumValues<FontManager.FontName>()) FontManager.GetFont(f).DefaultCharacter = '*';
                });
            }
        }

        /// <summary>
        /// The viewer hands the renderer the expression its buttons set; Start leaves it.
        /// </summary>
        [Fact]
        public void AvatarExpressionViewerChangesTheExpression()
        {
            OpenDebugMenu();
            host.Choose("Avatar Expression Viewer");
            var viewer = host.WaitForTop<AvatarExpressionViewerScreen>();
            // The renderer is a private field, read by reflection so the expression passed to it
            // can be checked.
            var renderer = (AvatarRenderer)typeof(AvatarExpressionViewerScreen).GetField("avatarRenderer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
            host.Press(Buttons.A, Buttons.RightShoulder);
            host.Frames(2);
            Assert.Equal((AvatarMouth)1, renderer.LastExpression.Mouth);
            Assert.Equal((AvatarEyebrow)1, renderer.LastExpression.LeftEyebrow);
            // Start leaves the viewer and the debug menu is back on top.
            host.Press(Buttons.Start);
            host.WaitForTop<DebugMenuScreenL>();
        }

        void OpenDebugMenu()
        {
            if (!(host.Top is DebugMenuScreenL))
            {
                host.Home();
                host.Do(() => host.ScreenManager.AddScreen(new DebugMenuScreenL(), PlayerIndex.One));
                host.WaitForTop<DebugMenuScreenL>();
            }
        }
    }

    /// <summary>
    /// The main menu without the boot screen, menu choice by entry text, and the on-screen
    /// messages.
    /// </summary>
    static class HostExtensions
    {
        /// <summary>
        /// Goes to a new main menu, through the boot screen only when nobody is signed in.
        /// </summary>
        public static void Home(this GameHost host)
        {
            // With nobody signed in the boot screen path is needed; otherwise a new background and
            // main menu are loaded unless the main menu is already on top.
            if (host.Get(() => Gamer.SignedInGamers.Count) == 0)
            {
                host.ToMainMenu();
            }
            else if (!(host.Top is MainMenuScreenL))
            {
                host.Do(() => LoadingScreen.Load(host.ScreenManager, false, null, new BackgroundScreenL(), new MainMenuScreenL()));
            }
            host.WaitForTop<MainMenuScreenL>();
        }

        /// <summary>
        /// Highlights the top menu's entry with that text and presses A.
        /// </summary>
        public static void Choose(this GameHost host, string text)
        {
            host.Select(text);
            host.Press(Buttons.A);
        }

        /// <summary>
        /// Highlights the top menu's entry with that text.
        /// </summary>
        public static void Select(this GameHost host, string text)
        {
            host.Do(() =>
            {
                GameScreen menu = host.Top;
                IList<MenuEntry> entries = menu.Entries();
                // Writes the index of the first entry whose text matches exactly; First throws
                // when no entry matches.
                typeof(MenuScreen).GetField("selectedEntry", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, entries.IndexOf(entries.First(e => e.Text == text)));
            });
        }

        public static IList<MenuEntry> Entries(this GameScreen menu)
        {
            return (IList<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        public static string[] Messages(this GameHost host)
        {
            var queue = (IEnumerable)typeof(Text).GetField("messageQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The queue object is found outside Get, but its items are read inside it.
            return host.Get(() => queue.Cast<object>().Select(m => (string)m.GetType().GetField("messageText").GetValue(m)).ToArray());
        }
    }
}
