/*
 * Adds developer entries to the debug menu: loading all book data, rebuilding the page-count
 * table, disabling font default characters and stepping through every page of every book. The long
 * tasks run on BackgroundWorker threads and change global settings in SettingsL and
 * PaginatedBookHelper while they run.
 */
using ObneLin;
using ObneLin.GameStateManagement;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyLibrary.Screen
{
    class DebugMenuScreenL : ObneLin.DebugMenuScreen
    {
        public DebugMenuScreenL()
        {
            AddMenuEntry("*LoadEverything", (a, b) => { BookDataManager.LoadEverything(); });
            AddMenuEntry("*Calculate Page Numbers", OnCalculate);
            AddMenuEntry("*Disable default character", OnDisable);
            AddMenuEntry("*Cycle through all pages", OnCycle);
        }

        /// <summary>
        /// Paginates every book at every font size, with and without indents, on a background
        /// worker and saves the counts as the pageCountData.xml that ships with the game.
        /// </summary>
        private void OnCalculate(object sender, PlayerIndexEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(CalculateThread);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Saves the reader's font scale, indent choice and pause override first and restores them
        /// afterward, since each pass overwrites these globals. Each book is paginated twice the
        /// number of font sizes times, indented and not; the table is saved, then reloaded so the
        /// game uses it at once.
        /// </summary>
        void CalculateThread(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            float fontScale = SettingsL.Instance.fontScale;
            bool indentParagraphs = SettingsL.Instance.indentParagraphs;
            bool overrideThreadPause = PaginatedBookHelper.OverrideThreadPause;
            PaginatedBookHelper.OverrideThreadPause = true;
            PageCountData pageCountData = new PageCountData();
            foreach (var bookInfo in BookInfoManager.BookList)
            {
                RawBook rawBook = RawBook.Load(bookInfo.FileName);
                foreach (bool indented in new bool[] { true, false })
                {
                    SettingsL.Instance.indentParagraphs = indented;
                    for (int i = 0; i < FontSizeScreen.numFontSizes; i++)
                    {
                        SettingsL.Instance.fontScale = FontSizeScreen.multiplierCalculator(i);
                        PaginatedBook book = new PaginatedBook();
                        // This thread's worker is passed through to the paginator, with no
                        // priority stack.
                        book.Load(rawBook, bookInfo.FileName, (System.ComponentModel.BackgroundWorker)sender, null);
                        pageCountData.AddInfo(bookInfo.FileName, SettingsL.Instance.fontScale, book.PageCount, indented);
                    }
                }
            }
            PaginatedBookHelper.OverrideThreadPause = overrideThreadPause;
            SettingsL.Instance.fontScale = fontScale;
            SettingsL.Instance.indentParagraphs = indentParagraphs;
            FileManager.SaveToTitleLocation("Content/pageCountData.xml", pageCountData);
            PageCountData.Load();
            Text.DisplayMessage("Page numbers saved");
        }

        /// <summary>
        /// Setting DefaultCharacter to null makes XNA throw on any character a font lacks, instead
        /// of drawing a substitute.
        /// </summary>
        void DisableDefaultCharacters()
        {
            FontManager.FontName[] fontNameArray = Functions.GetEnumValues<FontManager.FontName>();
            foreach (var fontName in fontNameArray)
            {
                SpriteFont font = FontManager.GetFont(fontName);
                font.DefaultCharacter = null;
                Text.DisplayMessage("Default character disabled for " + fontName);
            }
        }

        private void OnDisable(object sender, PlayerIndexEventArgs e)
        {
            DisableDefaultCharacters();
        }

        /// <summary>
        /// Runs at the smallest font scale, the same as font entry 0, with the book list reversed.
        /// </summary>
        private void OnCycle(object sender, PlayerIndexEventArgs e)
        {
            DisableDefaultCharacters();
            PaginatedBookHelper.OverrideThreadPause = true;
            SettingsL.Instance.fontScale = FontSizeScreen.firstFontScale;
            BookInfoManager.ReverseList();
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(CycleThread);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Opens each book, polls every 500 ms until it has loaded, then jumps through every even
        /// page with a 50 ms pause between jumps.
        /// </summary>
        void CycleThread(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            foreach (var bookInfo in BookInfoManager.BookList)
            {
                ChooseBookScreen.OpenBook(bookInfo.FileName, ScreenManager);
                string fileName = bookInfo.FileName;
                while (BookDataManager.IsLoaded(fileName) == false)
                {
                    System.Threading.Thread.Sleep(500);
                }
                int WaitFor = 50;                
                for (int i = 0; i < BookDataManager.GetPageCount(fileName); i += 2)
                {
                    System.Threading.Thread.Sleep(WaitFor);
                    GameplayScreenL.GoToPage(i);
                }
                System.Threading.Thread.Sleep(WaitFor);
            }
        }
    }
}
