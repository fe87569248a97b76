/*
 * Holds a book split into pages of lines, plus a table-of-contents chapter list and a headings
 * list that both record page numbers. Load hands the raw book to PaginatedBookHelper, which fills
 * this instance by calling AddPage and the AddPageNumberTo methods, possibly on a background
 * worker while the reading screens query pages. pageLock guards the page list while pages are
 * added, wiped or scanned. Lines carry element ids, which map content positions to pages:
 * bookmarks are stored as element ids and matched against the range of ids a page span covers, and
 * chapter and bookmark navigation returns even page numbers.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CalypsoHelper;
using Microsoft.Xna.Framework.Graphics;

namespace MyLibrary
{
    class PaginatedBook
    {
        List<Page> pageList = new List<Page>();
        /// <summary>
        /// Filled with entries whose pageNumber starts at -1; ChapterSelectScreen shows them as
        /// loading until pagination sets a real page.
        /// </summary>
        public List<ChapterInfo> chapterList; //primarily the TOC
        public List<ChapterInfo> HeadingList; //SigChap
        /// <summary>
        /// Taken by AddPage, Wipe, AddPageNumberToToC, GetPageWithElement and the chapter or
        /// bookmark navigation scans, so those never see the list mid-append.
        /// </summary>
        public object pageLock = new object();

        public class ChapterInfo
        {
            public string name;
            public string attributeValue;
            /// <summary>
            /// -1 means the chapter's page is not known yet; 0 or more is a page index into the
            /// book.
            /// </summary>
            public int pageNumber = -1;
            public ChapterInfo(string name, string attributeValue)
            {
                this.name = name;
                this.attributeValue = attributeValue;
            }
            public ChapterInfo(string name, int pageNumber, string attributeValue)
            {
                this.name = name;
                this.pageNumber = pageNumber;
                this.attributeValue = attributeValue;
            }
        }

        string fileName;
        public float currentFontSize;
        public bool Indents;
        public volatile bool isLoaded = false;
        public volatile bool isPaginating = false;
        /// <summary>
        /// Reports the highest element id placed on any page so far, or 0 while beingAborted is
        /// set, so a progress reader ignores a book that is being torn down.
        /// </summary>
        public int LastPaginatedElement
        {
            get
            {
                if (beingAborted)
                {
                    return 0; //if another thread called wipe.
                }
                return lastPaginatedElement;
            }
        }
        volatile int lastPaginatedElement;
        public volatile bool beingAborted = false;
        static int pageWidth = 0;
        /// <summary>
        /// Computed once as 37% of the screen width and cached in a static; 0 means not computed
        /// yet, so every instance shares the first value.
        /// </summary>
        public static int PageWidth
        {
            get
            {
                if (pageWidth == 0)
                {
                    pageWidth = Functions.PercentOfWidth(0.37);
                    return pageWidth;
                }
                return pageWidth;
            }
        }

        public int PageCount
        {
            get
            {
                return pageList.Count;
            }
        }

        /// <summary>
        /// The font scale and indent setting are captured before paginating so later setting
        /// changes can be compared against the layout this book was built with. isLoaded turns true
        /// only after the helper has returned.
        /// </summary>
        public void Load(RawBook rawBook, string fileName, System.ComponentModel.BackgroundWorker worker, Stack<string> priorityStack)
        {
            this.fileName = fileName;
            currentFontSize = Page.scaleText;
            Indents = SettingsL.Instance.indentParagraphs;

            PaginatedBookHelper pagHelper = new PaginatedBookHelper();
            pagHelper.Load(rawBook, fileName, worker, priorityStack, this);

            isLoaded = true;
        }

        /// <summary>
        /// Chapter and heading lists are replaced outside the lock; the page list and progress
        /// counter are reset together under it so AddPage never sees one without the other.
        /// </summary>
        public void Wipe()
        {
            isLoaded = false;
            chapterList = new List<ChapterInfo>();
            HeadingList = new List<ChapterInfo>(); //SigChap
            lock (pageLock)
            {
                lastPaginatedElement = 0;
                pageList = new List<Page>();
            }
        }

        /// <summary>
        /// Finds the first line on any page whose AttributeValue is "#" plus the given value and
        /// writes the current page count into its SecondText. Because pages are only appended, the
        /// count equals the index the next added page will get; only the first match is updated.
        /// </summary>
        public void AddPageNumberToToC(string attributeValue)
        {
            lock (pageLock)
            {
                foreach (Page page in pageList)
                {
                    foreach (Page.Line line in page.LinesList)
                    {
                        if (line.AttributeValue == ("#" + attributeValue))
                        {
                            line.SecondText = pageList.Count.ToString();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the first chapter with this attribute value to the current page count, the index of
        /// the next page to be appended, so it should be called before that chapter's first page is
        /// added.
        /// </summary>
        public void AddPageNumberToChapterList(string attributeValue)
        {
            foreach (ChapterInfo chap in chapterList)
            {
                if (chap.attributeValue == attributeValue)
                {
                    chap.pageNumber = PageCount;
                    return;
                }
            }
        }

        /// <summary>
        /// Adds a new page to the list of locked pages.  
        /// If a thread initialized this class and calls AddPage, all threads calling the other public functions will wait until this thread exits the function.  This function should not run long in comparison.
        /// </summary>
        /// <param name="page"></param>
        public void AddPage(Page page)
        {
            // The append and the progress update happen under one lock. lastPaginatedElement only
            // grows: a page with no element ids yields 0 and leaves it unchanged.
            lock (pageLock)
            {
                pageList.Add(page);
                //Track the last element to be paginated for loadbooksscreen.
                int elementId = GetLastElementId(pageList.Count - 1);
                if (elementId > lastPaginatedElement)
                {
                    lastPaginatedElement = elementId;
                }
            }
        }

        /// <summary>
        /// access a page in the book.  If a thread initialized this class and calls AddPage, all threads calling the other public functions will wait until this thread exits the function.  
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public Page GetPage(int pageNumber)
        {
            if (pageNumber < pageList.Count && pageNumber >= 0)
            {
                return pageList[pageNumber];
            }
            return null;
        }

        /// <summary>
        /// access a page in the book.  If a thread initialized this class and calls AddPage, all threads calling the other public functions will wait until this thread exits the function.  
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private List<Page.Line> GetPageLines(int pageNumber)
        {
            if (pageNumber < pageList.Count && pageNumber >= 0)
            {
                return pageList[pageNumber].LinesList;
            }
            return null;
        }

        /// <summary>
        /// Determines if there's an element with that id on a given page
        /// </summary>
        /// <param name="elementId"></param>
        /// <param name="pageNum"></param>
        /// <returns></returns>
        private bool ElementIsOnPage(int elementId, int pageNum)
        {
            // Callers pass an index within the page list; GetPageLines returns null for one
            // outside it.
            List<Page.Line> lines = GetPageLines(pageNum);
            foreach (Page.Line l in lines)
            {
                if (l.ElementId == elementId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Iterates pages and finally returns the page number of the last page with this elementId, or the first page if it cannot find it.  Threadsafe.
        /// </summary>
        /// <param name="elementId"></param>
        /// <returns></returns>
        public int GetPageWithElement(int elementId)
        {
            // Searching from the last page backward means an element that spans pages reports its
            // last page. Returns 0 when no page holds the element.
            lock (pageLock)
            {
                for (int i = pageList.Count - 1; i >= 0; i--)
                {
                    if (ElementIsOnPage(elementId, i))
                    {
                        return i;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the first nonzero element id on the page; 0 means the page has none or the index
        /// is out of range.
        /// </summary>
        public int GetElementId(int pageNumber)
        {
            List<Page.Line> lines = GetPageLines(pageNumber);
            if (lines != null)
            {
                foreach (Page.Line line in lines)
                {
                    if (line.ElementId != 0)
                    {
                        return line.ElementId;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same as GetElementId but scans the page's lines from the end, giving the last element id
        /// on it.
        /// </summary>
        public int GetLastElementId(int pageNumber)
        {
            List<Page.Line> lines = GetPageLines(pageNumber);
            if (lines != null)
            {
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    if (lines[i].ElementId != 0)
                    {
                        return lines[i].ElementId;
                    }
                }
            }
            return 0;
        }

        public int GetLastElementIdBefore(int pageNumber)
        {
            int newPageNumber;
            return GetLastElementIdBefore(pageNumber, out newPageNumber);
        }

        /// <summary>
        /// Steps back one page at a time until a page holds an element id or page 0 is checked.
        /// Example: pageNumber 5 with no ids on pages 4 and 3 but one on page 2 returns that id and
        /// sets newPageNumber to 2. With pageNumber 0 it checks index -1, gets 0 and stops with
        /// newPageNumber -1.
        /// </summary>
        public int GetLastElementIdBefore(int pageNumber, out int newPageNumber)
        {
            int elementId = 0;
            newPageNumber = pageNumber;
            do
            {
                newPageNumber--;
                elementId = GetLastElementId(newPageNumber);
            }
            while (elementId == 0 && newPageNumber > 0);
            return elementId;
        }

        /// <summary>
        /// Steps forward until a page holds an element id; the loop ends once newPageNumber reaches
        /// PageCount, where the lookup returns 0.
        /// </summary>
        public int GetFirstElementIdAfter(int pageNumber)
        {
            int newPageNumber = pageNumber;
            int elementId;
            do
            {
                newPageNumber++;
                elementId = GetElementId(newPageNumber);
            }
            while (elementId == 0 && newPageNumber < this.PageCount);
            return elementId;
        }

        /// <summary>
        /// Rounds odd numbers down by one: 7 becomes 6, 6 stays 6.
        /// </summary>
        int MakeMeEven(int number)
        {
            if (number % 2 == 0)
            {
                return number;
            }
            return number - 1;
        }

        public bool IsAChapterStart(int page)
        {
            return pageList[page].IsChapterStart;
        }

        /// <summary>
        /// Scans from two pages ahead so the current pair of pages is skipped, stopping at the
        /// first chapter start or bookmarked page. Example: currentPage 4 and a chapter start on
        /// page 7 returns 6. With nothing found it returns the last page rounded down, 8 for a
        /// ten-page book.
        /// </summary>
        public int NextChapterOrBookmark(int currentPage)
        {
            lock (pageLock)
            {
                for (int i = currentPage + 2; i < pageList.Count; i++)
                {
                    if (pageList[i].IsChapterStart)
                    {
                        return MakeMeEven(i);
                    }
                    if (HasBookmark(false, i, i))
                    {
                        return MakeMeEven(i);
                    }
                }
            }
            return MakeMeEven(pageList.Count - 1);
        }

        /// <summary>
        /// Scans backward down to page 1; page 0 is never tested and is the fallback when nothing
        /// earlier matches.
        /// </summary>
        public int PreviousChapterOrBookmark(int currentPage)
        {
            lock (pageLock)
            {
                for (int i = currentPage - 1; i > 0; i--)
                {
                    if (pageList[i].IsChapterStart)
                    {
                        return MakeMeEven(i);
                    }
                    if (HasBookmark(false, i, i))
                    {
                        return MakeMeEven(i);
                    }
                }
            }
            return 0;
        }

        public static float GetScale(RawBook.ElementName elementName)
        {
            return Page.Scale(elementName);
        }

        #region Bookmarks
        /// <summary>
        /// Wraps one element id as the bookmark list and never removes anything.
        /// </summary>
        public bool HasBookmark(int elementId, int firstPage, int lastPage)
        {
            bool removeIt = false;
            List<int> bookmarks = new List<int>();
            bookmarks.Add(elementId);
            return HasBookmark(removeIt, firstPage, lastPage, bookmarks);
        }

        /// <summary>
        /// Checks against the saved bookmarks for this book's file.
        /// </summary>
        public bool HasBookmark(bool removeIt, int firstPage, int lastPage)
        {
            return HasBookmark(removeIt, firstPage, lastPage, SettingsL.Instance.GetBookmarks(fileName));
        }

        /// <summary>
        /// Removes bookmark if boolean passed in is true.   
        /// </summary>
        /// <param name="removeIt"></param>
        /// <returns></returns>
        private bool HasBookmark(bool removeIt, int firstPage, int lastPage, List<int> bookmarkList)
        {
            //Find the real first element we know about.
            int firstElementId = GetElementId(firstPage);
            // If the first page has no element ids the span's lower bound falls back to the last
            // page's first id, and the upper bound likewise falls back to the first page's last
            // id.
            if (firstElementId == 0)
            {
                firstElementId = GetElementId(lastPage);
            }
            //Find the real last element we know about.
            int lastElementId = GetLastElementId(lastPage);
            if (lastElementId == 0)
            {
                lastElementId = GetLastElementId(firstPage);
            }
            if (bookmarkList != null)
            {
                List<int> elementsToRemove = new List<int>();
                foreach (int bmElement in bookmarkList)
                {
                    // A bookmark matches when its element id lies within the inclusive id range of
                    // the span.
                    if (firstElementId <= bmElement && lastElementId >= bmElement)
                    {
                        if (removeIt)
                        {
                            elementsToRemove.Add(bmElement);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                // Matches are collected during the scan and removed through SettingsL afterward;
                // the result is true if anything was removed.
                if (elementsToRemove.Count > 0)
                {
                    foreach (int element in elementsToRemove)
                    {
                        SettingsL.Instance.RemoveBookmark(this.fileName, element);
                    }
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
