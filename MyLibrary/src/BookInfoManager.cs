/*
 * Holds a static catalogue of book entries that is built on first use, and lets callers look up,
 * sort and reverse it in place. The BookList getter builds the list through Initialize on its
 * first read. GetShortTitle, SortBy and ReverseList read the same static field directly, so
 * BookList must have been read once before they are called. Sorting and reversing change the one
 * shared list, so every holder of the BookList reference sees the new order. Each entry is a
 * BookInfo, and its derived properties supply the sort keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace MyLibrary
{
    static class BookInfoManager
    {
        #region Public

        /// <summary>
        /// Selects the ordering used by SortBy. Year is also SortBy's final else branch, so any
        /// value other than Title, Author or Length sorts by year and then by SortTitle.
        /// </summary>
        public enum SortOption
        {
            Title,
            Author,
            Year,
            Length
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, and builds it on the first read.
        /// </summary>
        public static List<BookInfo> BookList
        {
            get
            {
                if (bookList == null)
                {
                    Initialize();
                    return bookList;
                }
                else
                    return bookList;
            }
        }

        /// <summary>
        /// Searches in order for an exact, case-sensitive file name match and returns the first
        /// match's short title, or null if none matches; for example, "arthur2" yields "Le Morte
        /// d'Arthur: Volume 2".
        /// </summary>
        public static string GetShortTitle(string fileName)
        {
            foreach (BookInfo book in bookList)
                if (book.FileName == fileName)
                    return book.ShortTitle;
            
            return null;
        }

        /// <summary>
        /// Sorts in place with List.Sort, which is not stable, so entries whose keys compare equal
        /// may end up in any relative order.
        /// </summary>
        public static void SortBy(SortOption sortOption)
        {
            // string.Compare is culture-sensitive here, and it compares titles with the leading
            // article removed, so "The Jungle Book" sorts under J.
            if (sortOption == SortOption.Title)
                bookList.Sort((x, y) => string.Compare(x.SortTitle, y.SortTitle));

            else if (sortOption == SortOption.Author)
                bookList.Sort((x, y) =>
                {
                    // Entries by the same author are ordered by year and then by title. The two
                    // "Doyle,Arthur" entries come out as the 1892 Sherlock Holmes before the 1902
                    // Baskervilles, and the two Malory volumes, both from 1485, are split by
                    // "Morte d'Arthur: Volume 1" versus "Volume 2".
                    if (x.SortAuthor == y.SortAuthor)
                    {
                        int yearCompare = x.PublicationYear.CompareTo(y.PublicationYear);
                        if (yearCompare == 0)
                            return x.SortTitle.CompareTo(y.SortTitle);
                        else
                            return yearCompare;
                    }
                    else
                        return x.SortAuthor.CompareTo(y.SortAuthor);
                });

            else if (sortOption == SortOption.Length)
                bookList.Sort((x, y) =>
                {
                    // Orders by the value PageCountData.GetPageCount returns for each file name,
                    // smallest first; the lookup runs twice per comparison.
                    return PageCountData.GetPageCount(x.FileName).CompareTo(PageCountData.GetPageCount(y.FileName));
                });

            else
                bookList.Sort((x, y) => x.PublicationYear != y.PublicationYear ? x.PublicationYear.CompareTo(y.PublicationYear) : x.SortTitle.CompareTo(y.SortTitle));
        }

        /// <summary>
        /// Reverses whatever order is current, so calling it after SortBy(Year) puts the newest
        /// book first; calling it twice restores the earlier order.
        /// </summary>
        public static void ReverseList()
        {
            bookList.Reverse();
        }

        #endregion

        #region Private

        /// <summary>
        /// Null until the BookList getter calls Initialize, and shared by every member of the
        /// class.
        /// </summary>
        static List<BookInfo> bookList;

        /// <summary>
        /// The order of the entries here is the list order until a sort runs. Arguments are
        /// positional: after the file name come the cover scale (0 means no cover), the indent
        /// flag, and the heading elements taken as tocHeader. Calls that stop at the indent flag,
        /// such as A Doll's House, get an empty TocHeader array, while entries built through the
        /// shorter overloads get null.
        /// </summary>
        static void Initialize()
        {
            bookList = new List<BookInfo>();

            bookList.Add(new BookInfo("A Modest Proposal", null, "Jonathan Swift", 1729, "modestProposal", 0, false,
                                      RawBook.ElementName.h1));
            bookList.Add(new BookInfo("The Legend of Sleepy Hollow", null, "Washington Irving", 1820, "sleepyHollow", 0,
                                      false, RawBook.ElementName.h1));
            bookList.Add(new BookInfo("Metamorphosis", null, "Franz Kafka", 1915, "metamorphosis", 0, false,
                                      RawBook.ElementName.h2));
            bookList.Add(new BookInfo("Dr. Jekyll and Mr. Hyde", "The Strange Case of Dr. Jekyll and Mr. Hyde",
                                      "Robert Louis Stevenson", 1886, "jekyllAndHyde"));
            bookList.Add(new BookInfo("The Importance of Being Earnest",
                                      "The Importance of Being Earnest:\nA Trivial Comedy for Serious People",
                                      "Oscar Wilde", 1895, "importanceOfBeingEarnest", 0, true, RawBook.ElementName.h2));
            bookList.Add(new BookInfo("The Call of the Wild", null, "Jack London", 1903, "callOfWild", 2.25f));
            bookList.Add(new BookInfo("Alice's Adventures in Wonderland", null, "Lewis Carroll", 1865,
                                      "aliceInWonderland"));
            bookList.Add(new BookInfo("A Doll's House", null, "Henrik Ibsen", 1879, "dollsHouse", 0, true));
            bookList.Add(new BookInfo("Pygmalion", null, "George Bernard Shaw", 1912, "pygmalion", 0, true));
            bookList.Add(new BookInfo("The Wonderful Wizard of Oz", null, "L. Frank Baum", 1900, "wizardOfOz"));
            bookList.Add(new BookInfo("The Jungle Book", null, "Rudyard Kipling", 1894, "jungleBook"));
            bookList.Add(new BookInfo("The Prince", null, "Niccolò Machiavelli", 1532, "thePrince"));
            bookList.Add(new BookInfo("Peter Pan", null, "J. M. Barrie", 1911, "peterPan"));
            bookList.Add(new BookInfo("Beyond Good and Evil", null, "Friedrich Wilhelm Nietzsche", 1886,
                                      "beyondGoodAndEvil"));
            bookList.Add(new BookInfo("The Hound of the Baskervilles", null, "Arthur Conan Doyle", 1902,
                                      "houndOfBaskervilles"));
            bookList.Add(new BookInfo("Frankenstein", "Frankenstein; Or, The Modern Prometheus", "Mary Shelley", 1818,
                                      "frankenstein"));
            bookList.Add(new BookInfo("The Scarlet Letter", null, "Nathaniel Hawthorne", 1850, "scarletLetter", 0, false,
                                      RawBook.ElementName.h1, RawBook.ElementName.h2, RawBook.ElementName.h3,
                                      RawBook.ElementName.h4));
            bookList.Add(new BookInfo("Paradise Lost", null, "John Milton", 1667, "paradiseLost", 0, true,
                                      RawBook.ElementName.h5));
            bookList.Add(new BookInfo("Grimms' Fairy Tales", null, "Jacob Grimm &\nWilhelm Grimm", 1812,
                                      "grimmsFairyTales"));
            bookList.Add(new BookInfo("Anne of Green Gables", "Anne of\nGreen Gables", "Lucy Maud Montgomery", 1908,
                                      "anneOfGreenGables"));
            bookList.Add(new BookInfo("The Adventures of Sherlock Holmes", null, "Arthur Conan Doyle", 1892,
                                      "sherlockHolmes", 1.85f));
            bookList.Add(new BookInfo("Pride and Prejudice", null, "Jane Austen", 1813, "prideAndPrejudice"));
            bookList.Add(new BookInfo("Le Morte d'Arthur: Volume 1", null, "Thomas Malory", 1485, "arthur"));
            bookList.Add(new BookInfo("Le Morte d'Arthur: Volume 2", null, "Thomas Malory", 1485, "arthur2"));
            bookList.Add(new BookInfo("Moby Dick", "Moby Dick; Or, The Whale", "Herman Melville", 1851, "mobyDick"));
            bookList.Add(new BookInfo("Leaves of Grass", null, "Walt Whitman", 1855, "leavesOfGrass"));
            bookList.Add(new BookInfo("Ulysses by James Joyce", "Ulysses", "James Joyce", 1922, "ulysses", 2));
            bookList.Add(new BookInfo("War and Peace", null, "Leo Tolstoy", 1869, "warAndPeace"));
        }

        #region BookInfo class

        /// <summary>
        /// One catalogue entry. Its fields are public and mutable, and its properties recompute
        /// display and sort keys from them on every read.
        /// </summary>
        public class BookInfo
        {
            public string ShortTitle;
            string longTitle;
            public string Author;
            public int PublicationYear;
            public string FileName;
            /// <summary>
            /// A non-zero value marks the book as having a cover (see HasCover); the entries here
            /// use 2.25, 1.85 and 2.
            /// </summary>
            public float coverTextureScale;
            /// <summary>
            /// Either null or an empty array when no heading elements were passed, depending on
            /// which constructor built the entry.
            /// </summary>
            public RawBook.ElementName[] TocHeader;
            public bool IgnoreIndents;

            /// <summary>
            /// Falls back to ShortTitle when no long title was supplied. Long titles may contain
            /// line breaks, as in "Anne of\nGreen Gables".
            /// </summary>
            public string LongTitle
            {
                get
                {
                    if (longTitle != null)
                        return longTitle;
                    return ShortTitle;
                }
            }

            /// <summary>
            /// Drops one leading "A ", "The " or "Le ", checked case-sensitively in that order. For
            /// example, "The Call of the Wild" becomes "Call of the Wild", while "Alice's
            /// Adventures in Wonderland" is left as it is because the space is required.
            /// </summary>
            public string SortTitle
            {
                get
                {
                    if (ShortTitle.StartsWith("A "))
                        return ShortTitle.Substring(2);
                    if (ShortTitle.StartsWith("The "))
                        return ShortTitle.Substring(4);
                    if (ShortTitle.StartsWith("Le "))
                        return ShortTitle.Substring(3);
                    return ShortTitle;
                }
            }

            /// <summary>
            /// Builds "Last,First" from the space-separated words and drops middle names: "Robert
            /// Louis Stevenson" gives "Stevenson,Robert", and "Jacob Grimm &amp;\nWilhelm Grimm"
            /// gives "Grimm,Jacob". Returns null when Author is null, as it is after the two- and
            /// three-argument constructors.
            /// </summary>
            public string SortAuthor
            {
                get
                {
                    if (Author != null)
                    {
                        string[] names = Author.Split(' ');
                        return names.Last() + "," + names.First();
                    }
                    return null;
                }
            }

            public bool HasCover
            {
                get { return coverTextureScale != 0; }
            }

            /// <summary>
            /// The shorter overloads chain toward the full constructor, defaulting author to null,
            /// year to 0, cover scale to 0 (no cover), the indent flag to false and TocHeader to
            /// null.
            /// </summary>
            public BookInfo(string title, string fileName)
                : this(title, null, fileName)
            {
            }

            public BookInfo(string shortTitle, string longTitle, string fileName)
                : this(shortTitle, longTitle, null, 0, fileName)
            {
            }

            public BookInfo(string shortTitle, string longTitle, string author, int publicationYear, string fileName)
                : this(shortTitle, longTitle, author, publicationYear, fileName, 0)
            {
            }

            public BookInfo(string shortTitle, string longTitle, string author, int publicationYear, string fileName,
                            float coverScale)
                : this(shortTitle, longTitle, author, publicationYear, fileName, coverScale, false, null)
            {
            }

            /// <summary>
            /// Because tocHeader is a params array, a call that leaves out the trailing heading
            /// arguments stores an empty array, while the chained call that passes null explicitly
            /// stores null.
            /// </summary>
            public BookInfo(string shortTitle, string longTitle, string author, int publicationYear, string fileName,
                            float coverScale, bool ignoreIndents, params RawBook.ElementName[] tocHeader)
            {
                this.ShortTitle = shortTitle;
                this.longTitle = longTitle;
                this.Author = author;
                this.PublicationYear = publicationYear;
                this.FileName = fileName;
                this.coverTextureScale = coverScale;
                this.IgnoreIndents = ignoreIndents;
                this.TocHeader = tocHeader;
            }
        }

        #endregion

        #endregion
    }
}
