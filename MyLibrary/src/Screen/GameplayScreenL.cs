/*
 * Shows a paginated book as a two-page spread whose left page is always even, and maps gamepad
 * input to page turns, chapter jumps and bookmarks. Other screens signal it through static fields
 * (bookFileName, repaginateFlag, clearBookmarks, jumpPage via GoToPage), which ChildForceUpdate
 * consumes on each update. Every assignment to CurrentPage rounds the value down to even,
 * recomputes the bookmark indicators and moves the temporary bookmark that records the reading
 * position. ChildLoadContent either blocks until some pagination exists or forces repagination
 * when font scale or indent settings no longer match the book. Until the saved position is
 * paginated, ChildDraw shows a progress message instead of pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ObneLin;
using ObneLin.GameStateManagement;
using CalypsoHelper;

namespace MyLibrary.Screen
{

    class GameplayScreenL : GameplayScreen
    {
        #region Fields

        public static string bookFileName;
        /// <summary>
        /// Looked up again on every access, so it always follows the current bookFileName and
        /// whatever BookDataManager holds for it.
        /// </summary>
        public static PaginatedBook book { get { return BookDataManager.GetBook(bookFileName); } }

        public static bool ActiveFlag;
        public static bool repaginateFlag;
        public static bool clearBookmarks;

        ///// Bitmaps
        protected Texture2D bookTexture;
        Texture2D tableTexture;
        Texture2D bookmarkTexture;
        Texture2D blankTexture;

        ///// Audio
        SoundEffect bookmarkSound;

        ActiveFont activeFont;

        /// <summary>
        /// Re-read from settings on each access and may be null, which the callers check before
        /// using it.
        /// </summary>
        List<int> bookmarksList { get { return SettingsL.Instance.GetBookmarks(bookFileName); } }

        /// <summary>
        /// -1 means no pending jump; GoToPage sets it and ChildForceUpdate consumes it and resets
        /// it.
        /// </summary>
        static int jumpPage = -1;

        private int currentPage;
        /// <summary>
        /// The setter evens first, so the bookmark checks and the temporary bookmark both use the
        /// left page; example: assigning 7 stores 6.
        /// </summary>
        private int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = EvenMe(value);
                CheckForBookmark();
                UpdateTempBookmark();
            }
        }
        
        bool pageHasBookmark;
        bool prevPageHasBookmark;
        bool nextPageHasBookmark;

        static Buttons[] nextPageButtons = { Buttons.A, Buttons.DPadRight, Buttons.LeftThumbstickRight };
        static Buttons[] prevPageButtons = { Buttons.X, Buttons.B, Buttons.DPadLeft, Buttons.LeftThumbstickLeft };

        static Buttons[] nextChapterButtons = { Buttons.RightTrigger, Buttons.RightShoulder };
        static Buttons[] prevChapterButtons = { Buttons.LeftTrigger, Buttons.LeftShoulder };

        Color textColor = Color.Black;

        /// <summary>
        /// Stays true until the saved last location has been paginated and shown; while true,
        /// ChildDraw draws a progress message instead of pages.
        /// </summary>
        bool waitForPagination = true;

        #endregion Fields

        #region Methods

        public GameplayScreenL()
            : base()
        {
            ActiveFlag = true;
        }

        /// <summary>
        /// If the saved last-location element is not on either page of the current spread, the
        /// temporary bookmark is moved to this spread through AddBookmark(true).
        /// </summary>
        void UpdateTempBookmark()
        {
            int tempBookmark = SettingsL.Instance.GetLastBookmark(bookFileName);
            if (!book.HasBookmark(tempBookmark, CurrentPage, CurrentPage + 1)){
                AddBookmark(true);
            }
        }

        public static void GoToPage(int pageNum)
        {
            jumpPage = pageNum;
        }
        void CheckForBookmark()
        {
            // Passing false only checks for a bookmark on the spread and leaves it in place.
            pageHasBookmark = HasBookmark(false);

            // When the list is null or empty, the previous and next flags keep whatever values
            // they had before.
            if (bookmarksList != null && bookmarksList.Count > 0)
            {
                if (bookmarksList.First() <= book.GetLastElementIdBefore(CurrentPage))
                {
                    prevPageHasBookmark = true;
                }
                else
                {
                    prevPageHasBookmark = false;
                }
                // An element id of 0 means nothing follows the spread, so the next-page marker is
                // turned off.
                int firstElement = book.GetFirstElementIdAfter(CurrentPage + 1);
                if (firstElement != 0 && bookmarksList.Last() >= firstElement)
                {
                    nextPageHasBookmark = true;
                }
                else
                {
                    nextPageHasBookmark = false;
                }
            }
        }
        protected override void ChildLoadContent(ObneLin.GameStateManagement.ScreenManager screenManager)
        {
            // The controls slideshow is shown on first run only; clearing the flag stops it from
            // appearing again.
            if (SettingsL.Instance.firstTimeFlag)
            {
                string[] files = {
                "Textures/controls"
            };
                ScreenManager.AddScreenS(new SlideshowScreen(true, files));
                SettingsL.Instance.firstTimeFlag = false;
            }            
            
            bookTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/bookTexture");
            tableTexture = content.Load<Texture2D>("Textures/table");
            bookmarkTexture = Content.Load<Texture2D>("Textures/bookmark"); 
            blankTexture = ScreenManager.Game.Content.Load<Texture2D>("blank");

            bookmarkSound = content.Load<SoundEffect>("pageTurn");

            if (BookDataManager.IsLoaded(bookFileName))
            {
                // Needs an entry in BookInfoManager.BookList with this file name; First() throws
                // if there is none.
                bool indentParagraphs = !BookInfoManager.BookList.Where(x => x.FileName == bookFileName).First().IgnoreIndents;
                // Repaginate when the user's font scale differs from the one used to paginate, or
                // when the indent setting changed for a book that does not ignore indents.
                if (book.currentFontSize != Page.scaleText
                    || (book.Indents != SettingsL.Instance.indentParagraphs && indentParagraphs != false)) { 
                    BookDataManager.ForceRepaginate(bookFileName);
                }
            }
            else
            {
                BookDataManager.PriorityLoad(bookFileName);
                // Blocks this thread, polling every 100 ms, until at least one element has been
                // paginated.
                while (book.LastPaginatedElement == 0)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        protected override void ChildForceUpdate(GameTime gameTime)
        {
            if (repaginateFlag)
            {
                repaginateFlag = false;
                // If pages were showing, the current spread is saved as the temporary bookmark
                // first, so the wait below can return to it after repagination.
                if (!waitForPagination)
                {
                    UpdateTempBookmark(); 
                    waitForPagination = true;
                }
                BookDataManager.ForceRepaginate(bookFileName);
            }
            if (waitForPagination)
            {
                int lastLoc = SettingsL.Instance.GetLastBookmark(bookFileName);
                // 0 means no saved location, so waiting ends and the current page is left as it
                // is.
                if (lastLoc == 0)
                {
                    waitForPagination = false;
                }
                else if (book.LastPaginatedElement >= lastLoc)
                {
                    CurrentPage = book.GetPageWithElement(lastLoc);
                    waitForPagination = false;
                }
                else if (book.isLoaded)
                {
                    ScreenManager.AddNotificationBox("Invalid last location.\nGoing to start of book.");
                    CurrentPage = 0; 
                    waitForPagination = false;
                }
            }

            if (jumpPage >= 0)
            {
                CurrentPage = EvenMe(jumpPage);
                jumpPage = -1;
            }
            // Only the indicator flags are reset here; the stored bookmark list is left untouched.
            if (clearBookmarks)
            {
                pageHasBookmark = false;
                prevPageHasBookmark = false;
                nextPageHasBookmark = false;

                clearBookmarks = false;
            }
        }

        /// <summary>
        /// C# remainder keeps the sign, so odd negatives go down: 5 gives 4, -1 gives -2, which
        /// ChildHandleInput then clamps to 0.
        /// </summary>
        int EvenMe(int input)
        {
            if (input % 2 == 0)
            {
                return input;
            }
            return input - 1;
        }

        /// <summary>
        /// Example: PageCount 7 gives EvenMe(6) = 6; PageCount 8 gives EvenMe(7) = 6, so page 7
        /// shows on the right.
        /// </summary>
        int LastEvenPage{ get { return EvenMe(book.PageCount - 1); } }

        void AddBookmark(bool isTemp)
        {
            AddBookmark(isTemp, false);
        }
        void AddBookmark(bool isTemp, bool silent)
        {
            // While repagination has not yet reached the saved location, temporary saves are
            // skipped so the stored position is not replaced by an early page.
            if (isTemp && book.isPaginating
            && book.LastPaginatedElement < SettingsL.Instance.GetLastBookmark(bookFileName))
            {
                return;
            }
            // Uses the first element id on the left page, else the right page; 0 means neither
            // page starts an element.
            int elementId = book.GetElementId(CurrentPage);
            if (elementId == 0)
                elementId = book.GetElementId(CurrentPage + 1);
            if (elementId == 0)
            {
                int pageNumber;
                // Falls back to the last element before the spread; pageNumber receives that
                // element's page for the notice.
                elementId = book.GetLastElementIdBefore(CurrentPage, out pageNumber);
                if (isTemp)
                {
                    SettingsL.Instance.AddTempBookmark(bookFileName, elementId);
                    return;
                }
                SettingsL.Instance.AddBookmark(bookFileName, elementId);
                bookmarkSound.Play();
                if (!silent)
                {
                    ScreenManager.AddNotificationBox("Can't place bookmark here.\nBookmark placed on page " + pageNumber);
                }
                return;
            }
            if (isTemp)
            {
                SettingsL.Instance.AddTempBookmark(bookFileName, elementId);
                return;
            }
            SettingsL.Instance.AddBookmark(bookFileName, elementId);
            bookmarkSound.Play();
            pageHasBookmark = true;
        }
        /// <summary>
        /// Passing true to HasBookmark removes a bookmark found on the spread; only when none
        /// exists is a permanent one added.
        /// </summary>
        void ToggleBookmark()
        {
            if (HasBookmark(true))
            {
                pageHasBookmark = false;
                bookmarkSound.Play();
                return;
            }
            AddBookmark(false);
        }

        void DoNextPage()
        {
            CurrentPage += 2;
        }

        void DoPrevPage()
        {
            CurrentPage -= 2;
        }

        void DoNextChapter()
        {
            CurrentPage = book.NextChapterOrBookmark(CurrentPage);
        }

        void DoPrevChapter()
        {
            CurrentPage = book.PreviousChapterOrBookmark(CurrentPage);
        }

        protected override void ChildHandleInput(ObneLin.GameStateManagement.InputState input)
        {
            if (input.IsNewButtonPress(nextPageButtons))
            {
                DoNextPage();
            }
            if (input.IsNewButtonPress(prevPageButtons))
            {
                DoPrevPage();
            }
            if (input.IsNewButtonPress(nextChapterButtons))
            {
                DoNextChapter();
            }
            if (input.IsNewButtonPress(prevChapterButtons))
            {
                DoPrevChapter();
            }
            if (input.RepeatCheck(ControllingPlayer, nextPageButtons))
            {
                DoNextPage();
            }
            if (input.RepeatCheck(ControllingPlayer, prevPageButtons))
            {
                DoPrevPage();
            }
            if (input.RepeatCheck(ControllingPlayer, nextChapterButtons))
            {
                DoNextChapter();
            }
            if (input.RepeatCheck(ControllingPlayer, prevChapterButtons))
            {
                DoPrevChapter();
            }
            if (input.IsNewButtonPress(Buttons.Y))
            {
                ToggleBookmark();
            }
            if (input.IsNewButtonPress(Buttons.Back))
            {
                ScreenManager.AddScreen(new ChapterSelectScreen(CurrentPage, true));
            }

            // Page turns can overshoot either end; clamping after all input handling sets
            // CurrentPage again, which reruns the bookmark updates.
            if (CurrentPage < 0)
                CurrentPage = 0;
            else if (CurrentPage >= book.PageCount)
                CurrentPage = LastEvenPage;
        }

        /// <summary>
        /// Pauses the timer and opens the pause menu with the current page.
        /// </summary>
        protected override void ChildOnPause()
        {
            timer.Pause();
            ScreenManager.AddScreen(new PauseMenuScreenL(CurrentPage), ControllingPlayer);
        }

        /// <summary>
        /// Draws one piece of a line split on '&lt;'; its leading tag toggles a state on
        /// activeFont, and the return value is the x for the next piece. Unrightjustified pieces
        /// advance right by their measured width; right-justified pieces move left.
        /// </summary>
        int DrawSegment(string segment, float scale, int currentX, int y, bool rightJustified)
        {
            string textToBeDrawn;

            // Opening and closing tags both toggle, so the font state is only correct when tags
            // come in pairs.
            if (segment.Length >= 2 && segment.Substring(0, 2) == "i>")
            {
                activeFont.ToggleItalic();
                textToBeDrawn = segment.Substring(2);
            }
            else if (segment.Length >= 2 && segment.Substring(0, 2) == "b>")
            {
                activeFont.ToggleBold();
                textToBeDrawn = segment.Substring(2);
            }
            else if (segment.StartsWith("big>"))
            {
                activeFont.ToggleBig();
                textToBeDrawn = segment.Substring(4);
            }
            else if (segment.StartsWith("center>"))
            {
                activeFont.ToggleCenter();
                textToBeDrawn = segment.Substring(7);
            }
            else if (segment.Length >= 3 && segment.Substring(0, 3) == "/i>")
            {
                activeFont.ToggleItalic();
                textToBeDrawn = segment.Substring(3);
            }
            else if (segment.Length >= 3 && segment.Substring(0, 3) == "/b>")
            {
                activeFont.ToggleBold();
                textToBeDrawn = segment.Substring(3);
            }
            else if (segment.StartsWith("/big>"))
            {
                activeFont.ToggleBig();
                textToBeDrawn = segment.Substring(5);
            }
            else if (segment.StartsWith("/center>"))
            {
                activeFont.ToggleCenter();
                textToBeDrawn = segment.Substring(8);
            }
            else if (segment.Length >= 3 && segment.Substring(0, 3) == "br>")
            {
                textToBeDrawn = segment.Substring(3);
            }
            else
            {
                textToBeDrawn = segment;
            }

            float fontScale;
            if (activeFont.IsBig)
            {
                // y is this method's own parameter, so raising the big text by 0.4 line affects
                // only this segment; example: spacing 20 at scale 1 moves it up 8 px.
                y -= (int)(.4f * activeFont.GetFont(scale, out fontScale).LineSpacing * fontScale);
                scale *= 1.5f;
            }

            int length = (int)(activeFont.GetFont(scale, out fontScale).MeasureString(textToBeDrawn).X * fontScale);
            if (rightJustified)
            {
                DrawFunctions.DrawStringRightJustified(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), textToBeDrawn, new Vector2(currentX, y), textColor, fontScale);

                // Right-justified text ends at currentX, so the returned left edge is where the
                // previous segment must end, which is why DrawPage walks segments in reverse.
                return currentX - length;
            }
            if (activeFont.IsCenter)
            {
                // Centered text is placed around currentX plus half the page width, and moved down
                // by half a line.
                DrawFunctions.DrawStringCentered(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), textToBeDrawn, new Vector2(currentX + PaginatedBook.PageWidth / 2, y + 0.5f * activeFont.GetFont(scale, out fontScale).LineSpacing * fontScale), textColor, fontScale);
                return currentX + length;
            }
            DrawFunctions.DrawString(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), textToBeDrawn, new Vector2(currentX, y), textColor, fontScale);
            return currentX + length;
        }

        protected void DrawPage(int pageNumber, int x)
        {
            // Every page's text starts 10 percent of the screen height down.
            int y = Functions.PercentOfHeight(0.1);

            Page page = book.GetPage(pageNumber);
            if (page == null)
            {
                return;
            }
            // The tag toggles in DrawSegment act on activeFont, which starts each page from that
            // page's StartingFont.
            activeFont = page.StartingFont;
            float fontScale;
            foreach (Page.Line line in page.LinesList)
            {
                // pre lines and poem lines toggle italic here and again after drawing, so the
                // italic applies to that line only.
                if (line.ElementName == RawBook.ElementName.pre || line.AttributeValue == "poem")
                {
                    activeFont.ToggleItalic();
                }
                float scale = PaginatedBook.GetScale(line.ElementName);
                // br lines draw nothing but still advance y below.
                if (line.ElementName != RawBook.ElementName.br)
                {
                    if (line.ElementName == RawBook.ElementName.hr)
                    {
                        // Example: PageWidth 600 draws a 1 px rule 400 wide starting 100 px in
                        // from x.
                        Rectangle rect = new Rectangle(x + PaginatedBook.PageWidth / 6, y, PaginatedBook.PageWidth * 2 / 3, 1);
                        DrawFunctions.Draw(ScreenManager.SpriteBatch, blankTexture, rect, Color.Black,true);
                    }
                    else
                    {
                        if (line.Text.Contains("<"))
                        {
                            // Example: "a<i>b</i>c" splits into "a", "i>b" and "/i>c".
                            string[] segments = line.Text.Split(new char[] { '<' });
                            if (line.AttributeValue == "right")
                            {
                                int currentX = x + PaginatedBook.PageWidth;
                                for (int i = segments.Length - 1; i >= 0; i--)
                                {
                                    currentX = DrawSegment(segments[i], scale, currentX, y, true);
                                }
                            }
                            else
                            {
                                int currentX = x;
                                foreach (string segment in segments)
                                {
                                    currentX = DrawSegment(segment, scale, currentX, y, false);
                                }
                            }
                        }
                        else
                        {
                            if (line.AttributeValue == "right")
                            {
                                DrawFunctions.DrawStringRightJustified(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), line.Text, new Vector2(x + PaginatedBook.PageWidth, y), textColor, fontScale);
                            }
                            else if(activeFont.IsCenter || line.AttributeValue == "centered" || line.AttributeValue == "center")
                            {
                                DrawFunctions.DrawStringCentered(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), line.Text, new Vector2(x + PaginatedBook.PageWidth / 2, y + 0.5f * activeFont.GetFont(scale, out fontScale).LineSpacing * fontScale), textColor, fontScale);
                            }
                            else
                            {
                                DrawFunctions.DrawString(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), line.Text, new Vector2(x, y), textColor, fontScale);
                            }

                            // An attribute starting with '#' adds SecondText, or "..." when it is
                            // null, right-justified on the same line.
                            if (line.AttributeValue != null && line.AttributeValue.StartsWith("#"))
                            {
                                string textToBeDrawn = line.SecondText == null ? "..." : line.SecondText;
                                DrawFunctions.DrawStringRightJustified(ScreenManager.SpriteBatch, activeFont.GetFont(scale, out fontScale), textToBeDrawn, new Vector2(x + PaginatedBook.PageWidth, y), textColor, fontScale);
                            }
                        }
                    }
                }
                // Advances by the line spacing for this element's scale and the current font
                // state.
                y += (int)(activeFont.GetFont(scale, out fontScale).LineSpacing * fontScale);
                if (line.ElementName == RawBook.ElementName.pre || line.AttributeValue == "poem")
                {
                    activeFont.ToggleItalic();
                }
            }

            y = Functions.PercentOfHeight(0.93);
            // Page 0 is labeled "i"; example: page 3 of a book with PageCount 11 shows "3 of 10".
            string pageString = (pageNumber > 0) ? pageNumber.ToString() + " of " + (book.PageCount - 1) : "i";
            DrawFunctions.DrawStringCentered(ScreenManager.SpriteBatch,
                activeFont.GetRegularFont(PaginatedBook.GetScale(RawBook.ElementName.p), out fontScale),
                pageString,
                new Vector2(x + PaginatedBook.PageWidth / 2, y),
                textColor,
                fontScale);
        }

        /// <summary>
        /// Checks both pages of the spread; removeIt true deletes a bookmark that is found.
        /// </summary>
        bool HasBookmark(bool removeIt)
        {
            return book.HasBookmark(removeIt, CurrentPage, CurrentPage + 1);
        }

        /// <summary>
        /// Sprites are drawn in call order: the table, then the previous and next bookmark tabs,
        /// then the book texture over them, then the pages or the progress message.
        /// </summary>
        protected override void ChildDraw(GameTime gameTime)
        {
            int x = Functions.PercentOfWidth(0.1);

            ScreenManager.SpriteBatch.Begin();

                DrawFunctions.Draw(ScreenManager.SpriteBatch, tableTexture, Vector2.Zero);
                
                if (bookmarksList != null && bookmarksList.Count > 0)
                {
                    if (prevPageHasBookmark)
                    {
                        DrawFunctions.Draw(ScreenManager.SpriteBatch, bookmarkTexture, new Vector2(Functions.PercentOfWidth(.49) - bookmarkTexture.Width, Functions.PercentOfHeight(.015)), null, Color.White, .19634955f, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
                    }
                    if (nextPageHasBookmark)
                    {
                        DrawFunctions.Draw(ScreenManager.SpriteBatch, bookmarkTexture, new Vector2(Functions.PercentOfWidth(.515), Functions.PercentOfHeight(.022)), null, Color.White, -.09817477f, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }
                DrawFunctions.Draw(ScreenManager.SpriteBatch, bookTexture, Vector2.Zero);
                
                if (waitForPagination)
                {
                    DrawFunctions.DrawStringCentered(ScreenManager.SpriteBatch, FontManager.GetFont(FontManager.FontName.largeFont), "Paginating...\n" + book.PageCount + " pages loaded.", new Vector2(Functions.CenterX, Functions.CenterY), Color.Black, 1);
                }
                else
                {
                    // The left page is drawn at 10 percent of the width and the right page at 53
                    // percent.
                    DrawPage(CurrentPage, x);

                    DrawPage(CurrentPage + 1, Functions.PercentOfWidth(.53));

                    if (pageHasBookmark)
                    {
                        DrawFunctions.DrawCentered(bookmarkTexture, Functions.PercentOfWidth(.5), Functions.PercentOfHeight(.228), 1);
                    }
                }
            ScreenManager.SpriteBatch.End();
        }

        public override void ExitScreen()
        {
            // After the base exit, the current spread is saved as the temporary bookmark and the
            // screen marks itself inactive.
            base.ExitScreen();
            AddBookmark(true);
            ActiveFlag = false;
        }

        #endregion Methods
    }
}
