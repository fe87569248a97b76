/*
 * Draws the detail panel for the selected book on the book-choosing screen. It shows either the
 * book's own cover or a stock cover with the wrapped title and author, then the publication year,
 * page count, a trial lock notice and the button prompts for marking and sorting. LoadContent must
 * run before Draw. It loads the two button images at once and hands the stock and per-book covers
 * to a background worker, so Draw can run before any cover exists. Draw opens and closes the
 * SpriteBatch itself, so callers must not have a batch already begun.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ObneLin;
using ObneLin.GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using System.ComponentModel;
using CalypsoHelper;

namespace MyLibrary.Screen
{
    class ChooseBookScreenDrawer
    {
        ContentManager Content;
        /// <summary>
        /// Holds the green stock cover at index 0 and the red one at index 1; Draw picks between
        /// them by the parity of the selected entry.
        /// </summary>
        List<Texture2D> defaultTextures;
        /// <summary>
        /// Per-book covers keyed by FileName, filled only for books whose coverTextureScale is
        /// nonzero.
        /// </summary>
        Dictionary<string, Texture2D> textures;
        Texture2D sortButtonTexture;
        Texture2D markButtonTexture;

        public void LoadContent(ContentManager content)
        {
            Content = content;
            defaultTextures = new List<Texture2D>();
            textures = new Dictionary<string, Texture2D>();
            markButtonTexture = content.Load<Texture2D>("Textures/Buttons/XButton");
            sortButtonTexture = content.Load<Texture2D>("Textures/Buttons/YButton");

            // Covers load on a background worker, so the lists can still be empty or half filled
            // while Draw runs. Draw checks the count and uses TryGetValue for that reason, and
            // both sides hold the textures lock while they touch the list or the dictionary.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += LoadContentThread;
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. It loads the stock covers first, then walks
        /// BookInfoManager.BookList in order, loading Textures/ plus FileName for each book with a
        /// nonzero coverTextureScale and publishing each cover under the lock as it arrives.
        /// Dictionary.Add throws on a repeated FileName, which ends the loop and leaves the later
        /// covers unloaded.
        /// </summary>
        void LoadContentThread(object sender, DoWorkEventArgs e)
        {
            Texture2D greenCover = Content.Load<Texture2D>("Textures/greenCover");
            Texture2D redCover = Content.Load<Texture2D>("Textures/redCover");
            lock (textures)
            {
                defaultTextures.Add(greenCover);
                defaultTextures.Add(redCover);
            }

            foreach (BookInfoManager.BookInfo b in BookInfoManager.BookList)
            {
                if (b.coverTextureScale != 0)
                {
                    Texture2D cover = Content.Load<Texture2D>(
                        "Textures/" + b.FileName);
                    lock (textures)
                        textures.Add(b.FileName, cover);
                }
            }
        }

        /// <summary>
        /// Covered books get PaleGoldenrod; otherwise even entries get Goldenrod and odd entries
        /// DarkGoldenrod, the same parity Draw uses to choose the green or red stock cover.
        /// </summary>
        Color GetTextColor(bool HasCover, int selectedEntry)
        {
            if (HasCover)
                return Color.PaleGoldenrod;

            int colorIndex = selectedEntry % 2;

            if (colorIndex == 0)
                return Color.Goldenrod;

            return Color.DarkGoldenrod;
        }

        /// <summary>
        /// Pixel step for one text line at the given scale, truncated to int; e.g. a LineSpacing of
        /// 30 at scale 1.25 gives 37.
        /// </summary>
        int YDelta(float scale)
        {
            return (int)(ScreenManager.Font.LineSpacing * scale);
        }


        /// <summary>
        /// A book is open in trial mode when its SortTitle sorts before "H" under the current
        /// culture's comparison: "Emma" passes, while "H" itself and "Hamlet" do not. A null
        /// SortTitle sorts before any string, so it passes too.
        /// </summary>
        bool AvailableInTrial(BookInfoManager.BookInfo bookInfo)
        {
            return string.Compare(bookInfo.SortTitle, "H") < 0;
        }

        /// <summary>
        /// selectedEntry must be a valid index into BookList. Covers are centred on x at 73% of the
        /// screen width, and text wraps to 29% of the width.
        /// </summary>
        public void Draw(int selectedEntry, bool markAsRead, 
            BookInfoManager.SortOption sortOption, byte TransitionAlpha)
        {
            BookInfoManager.BookInfo book = BookInfoManager.BookList[selectedEntry];
            int x = Functions.PercentOfWidth(.73);
            int y = Functions.PercentOfHeight(.25);
            float widthLimit = Functions.PercentOfWidth(.29);
            float scaleMetaData = 1.25f;

            ScreenManager.SpriteBatch.Begin();

            float texScale;
            Texture2D tex = null;
            Color c;
            // Books with a nonzero coverTextureScale draw their own cover image; the rest draw a
            // stock cover with the title and author written over it.
            if (book.coverTextureScale != 0)
            {
                texScale = book.coverTextureScale;

                c = GetTextColor(true, selectedEntry);

                // Until the worker has loaded this cover, TryGetValue leaves tex null, nothing is
                // drawn and the metadata column below falls back to a fixed position.
                lock (textures)
                    if (textures.TryGetValue(book.FileName, out tex))
                        DrawFunctions.DrawCentered(tex,
                            x, (int)(Functions.PercentOfHeight(.05)
                            + tex.Height / 2 * texScale), texScale);
            }
            else
            {
                string paddedTitle = Functions.WrapText(ScreenManager.Font,
                    book.LongTitle, widthLimit, 2, true);

                texScale = 2f;
                c = GetTextColor(false, selectedEntry);

                float lineScale = 2f, attributeScale = 1.5f;

                // Even entries use the green cover at scale 2 and odd entries the red one at scale
                // 1; if the worker has not added that texture yet, the cover is skipped and tex
                // stays null.
                int texIndex = selectedEntry % 2;
                lock (textures)
                    if (defaultTextures.Count > texIndex)
                    {
                        tex = defaultTextures[texIndex];

                        if (texIndex == 0)
                            texScale = 2f;
                        else
                            texScale = 1f;
                        // The centre is placed half the scaled height below 5% of the screen
                        // height, so the top edge lands at 5%; e.g. a 300-pixel texture at scale 2
                        // is centred 300 pixels below that line.
                        DrawFunctions.DrawCentered(tex,
                            x, (int)(Functions.PercentOfHeight(.05)
                            + tex.Height / 2 * texScale), texScale);
                    }

                x += Functions.PercentOfWidth(.01);
                string[] lines = paddedTitle.Split('\n');
                // Titles that wrap to more than three lines start half a scale-2 line higher.
                if (lines.Length > 3)
                    y -= (int)(.5 * YDelta(lineScale));
                foreach (string l in lines)
                {
                    DrawFunctions.DrawStringCentered(ScreenManager.SpriteBatch,
                        ScreenManager.Font,
                        l,
                        new Vector2(x, y),
                        c, lineScale);

                    y += YDelta(lineScale);

                }

                // One metadata-sized gap separates the title from the author line.
                y += YDelta(scaleMetaData);
                // With a null Author nothing more is drawn here, though y still carries the gap.
                if (book.Author != null)
                {
                    paddedTitle = Functions.WrapText(ScreenManager.Font,
                        "by " + book.Author, widthLimit, attributeScale, true);
                    lines = paddedTitle.Split('\n');
                    foreach (string l in lines)
                    {
                        DrawFunctions.DrawStringCentered(l,
                            x, y, c, attributeScale);

                        y += YDelta(attributeScale);
                    }
                }
            }

            {
                int drawTexOnRight;
                if (tex != null)
                {
                    // The metadata column starts 10% of the scaled cover width inside the cover's
                    // left edge; e.g. x = 934 with width 200 at scale 1 gives 934 - 100 + 20 =
                    // 854. For stock covers, x has already moved 1% of the width to the right.
                    drawTexOnRight = (int)(x - tex.Width * texScale / 2
                        + tex.Width * texScale * .1f);
                }
                else
                {
                    drawTexOnRight = Functions.PercentOfWidth(.565);
                }

                // HasCover is a separate flag from coverTextureScale. With it, the two metadata
                // lines end two line-heights above 90% of the height; without it, they start at
                // 69%.
                if (book.HasCover)
                    y = (int)(Functions.PercentOfHeight(.9)
                        - ScreenManager.Font.LineSpacing * 2 * scaleMetaData);
                else
                    y = Functions.PercentOfHeight(.69);

                if (book.PublicationYear != 0)
                {
                    DrawFunctions.DrawString(
                    "Published " + book.PublicationYear.ToString(),
                    drawTexOnRight, y,
                    c,
                    scaleMetaData);
                }

                // y advances whether or not the year was drawn, so the page count keeps the same
                // position.
                if (book.HasCover)
                    y += YDelta(scaleMetaData);
                else
                    y += 2 * YDelta(scaleMetaData);

                int pageCount = PageCountData.GetPageCount(book.FileName);
                DrawFunctions.DrawString(
                    (pageCount - 1).ToString() + " pp.",
                    drawTexOnRight, y,
                    c,
                    scaleMetaData);

                // In trial mode, books that fail AvailableInTrial get a large red LOCKED across
                // the screen's vertical centre at the cover's x.
                if (Guide.IsTrialMode && !AvailableInTrial(book))
                {
                    DrawFunctions.DrawStringCentered(ScreenManager.SpriteBatch,
                        FontManager.GetFont(FontManager.FontName.Bookish46),
                        "LOCKED",
                        new Vector2(x, CalypsoHelper.Functions.CenterY),
                        Color.Red,
                        2.4f);

                    
                }

                // draw marking text
                x = Functions.PercentOfWidth(.14);
                y = (int)(Functions.PercentOfHeight(.9)
                    - ScreenManager.Font.LineSpacing * 1.5f);

                // Prompt text fades with the screen transition through TransitionAlpha; the button
                // images are drawn without it.
                Color customColor = new Color(192, 192, 192, (int)TransitionAlpha);

                // Each button image sits left of its label, offset by 1.15 of its own width, which
                // leaves a gap of 15% of that width.
                DrawFunctions.Draw(markButtonTexture,
                    (int)(x - markButtonTexture.Width * 1.15),
                    y, 1f);

                string s = "Mark as ";
                if (markAsRead)
                    s += "read";
                else
                    s += "unread";

                DrawFunctions.DrawString(s,
                    x, y,
                    customColor,
                    1.5f);

                // The sort prompt starts 20% of the screen width to the right of the mark prompt.
                x += Functions.PercentOfWidth(.2);

                DrawFunctions.Draw(sortButtonTexture,
                    (int)(x - sortButtonTexture.Width * 1.15),
                    y, 1f);

                DrawFunctions.DrawString("Sorted by " + sortOption.ToString(),
                    x, y, customColor, 1.5f);
                // Closes the batch begun at the top of Draw; every path through Draw reaches this
                // line.
                ScreenManager.SpriteBatch.End();
                
               
            }
        }
    }
}
