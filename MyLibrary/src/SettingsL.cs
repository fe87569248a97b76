/*
 * Keeps the library's user settings: reading preferences, the last opened book, and one bookmark
 * record per book file holding bookmarked element ids, the last reading position and a read flag.
 * Records are found by exact fileName with a linear scan, and the first match wins. Most changes
 * call Save when autosave is set. Records made by ToggleReadStatus or AddTempBookmark have no id
 * list, which matters to the calls that touch elementIds.
 */
using System.Collections.Generic;
using System.Linq;

using CalypsoHelper;

namespace MyLibrary
{
    public class SettingsL : Settings
    {
        /// <summary>
        /// Lazily creates the singleton in the inherited instance field and casts it back to
        /// SettingsL on each access.
        /// </summary>
        public static SettingsL Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SettingsL();
                }
                return (SettingsL)instance;
            }
        }


        public float fontScale = 1.0f;
        public bool indentParagraphs = true;
        public string lastOpenedBook = null;
        public bool firstTimeFlag = true;

        public List<BookmarkCollection> bookmarkBooksList
            = new List<BookmarkCollection>();

        override public void RestoreDefaults()
        {
            base.RestoreDefaults();
            fontScale = 1.0f;
            indentParagraphs = true;
            lastOpenedBook = null;
            firstTimeFlag = true;
            bookmarkBooksList.Clear();
        }

        public class BookmarkCollection
        {
            public string fileName;
            /// <summary>
            /// Null until a real bookmark is added, so readers must allow for a missing list.
            /// </summary>
            public List<int> elementIds = null;

            /// <summary>
            /// Element id of the most recent bookmark or temporary position; 0 when never set.
            /// </summary>
            public int lastBookmark;

            public bool MarkedAsRead;

            public BookmarkCollection() { }

            public BookmarkCollection(string fileName, int elementId)
            {
                this.fileName = fileName;
                this.elementIds = new List<int>();
                this.elementIds.Add(elementId);
                this.lastBookmark = elementId;
            }

            /// <summary>
            /// Read-status record: elementIds stays null and lastBookmark stays 0.
            /// </summary>
            public BookmarkCollection(string fileName, bool markedAsRead)
            {
                this.fileName = fileName;
                this.MarkedAsRead = markedAsRead;
            }
        }

        BookmarkCollection FindBookmarksFor(string fileName)
        {
            foreach (BookmarkCollection b in bookmarkBooksList)
            {
                if (b.fileName == fileName)
                    return b;
            }
            return null;
        }

        public bool GetReadStatus(string fileName)
        {
            BookmarkCollection b = FindBookmarksFor(fileName);
            if (b == null)
                return false;

            return b.MarkedAsRead;
        }

        /// <summary>
        /// A book with no record counts as unread, so toggling it creates a record already marked
        /// read.
        /// </summary>
        public void ToggleReadStatus(string fileName)
        {
            BookmarkCollection b = FindBookmarksFor(fileName);

            if (b == null)
                bookmarkBooksList.Add(new BookmarkCollection(fileName, true));
            else
                b.MarkedAsRead = !b.MarkedAsRead;

            if (autosave)
                Save(true);
        }

        /// <summary>
        /// Ids stay unique and ascending: e.g. [3, 10] plus 7 becomes [3, 7, 10]. lastBookmark
        /// moves to the given id even when that id was already bookmarked.
        /// </summary>
        public void AddBookmark(string fileName, int elementId)
        {
            foreach (BookmarkCollection b in bookmarkBooksList)
            {
                if (b.fileName == fileName)
                {
                    if (b.elementIds == null)
                        b.elementIds = new List<int>() { elementId };
                    else if (!b.elementIds.Contains(elementId))
                    {
                        b.elementIds.Add(elementId);
                        b.elementIds.Sort();
                    }
                    b.lastBookmark = elementId;
                    if (autosave)
                        Save();
                    return;
                }
            }

            bookmarkBooksList.Add(new BookmarkCollection(fileName, elementId));

            if (autosave)
                Save(true);
        }

        /// <summary>
        /// Moves only the reading position. The id is not added to elementIds, and a new record is
        /// created without an id list.
        /// </summary>
        public void AddTempBookmark(string fileName, int elementId)
        {
            BookmarkCollection b = FindBookmarksFor(fileName);
            if (b == null)
            {
                BookmarkCollection collection = new BookmarkCollection();
                collection.fileName = fileName;
                collection.lastBookmark = elementId;
                bookmarkBooksList.Add(collection);
            }
            else
            {
                    b.lastBookmark = elementId;
            }
            if (autosave)
                Save(true);
        }

        /// <summary>
        /// Only the first record for the file is touched, and it must have an id list; records from
        /// ToggleReadStatus or AddTempBookmark have none. Save still runs when no record matches.
        /// </summary>
        public void RemoveBookmark(string fileName, int elementId)
        {
            foreach (BookmarkCollection collection in bookmarkBooksList)
            {
                if (collection.fileName == fileName)
                {
                    collection.elementIds.Remove(elementId);
                    break;
                }
            }

            if (autosave)
                Save();
        }

        /// <summary>
        /// False for a missing record, a null list or an empty list.
        /// </summary>
        public bool HasBookmarks(string fileName)
        {
            List<int> bookmarks = GetBookmarks(fileName);
            if (bookmarks == null || bookmarks.Count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Returns the record's own list rather than a copy, so callers that change it change the
        /// settings. Returns null when there is no record or no list.
        /// </summary>
        public List<int> GetBookmarks(string fileName)
        {
            foreach (BookmarkCollection collection in bookmarkBooksList)
            {
                if (collection.fileName == fileName)
                    return collection.elementIds;
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when the file has no record.
        /// </summary>
        public int GetLastBookmark(string fileName)
        {
            foreach (BookmarkCollection collection in bookmarkBooksList)
            {
                if (collection.fileName == fileName)
                    return collection.lastBookmark;
            }

            return 0;
        }

        /// <summary>
        /// Expects an existing record with an id list; the read flag and lastBookmark are kept.
        /// </summary>
        public void ClearBookmarks(string fileName)
        {
            BookmarkCollection b = FindBookmarksFor(fileName);
            b.elementIds.Clear();
            if (autosave)
                Save(true);
        }
    }
}
