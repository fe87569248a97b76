using System.Collections.Generic;
using System.Linq;
using ObneLin;
using ObneLin.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NetworkStateManagement;

namespace MyLibrary
{
    /// <summary>
    /// Owns every book's raw and paginated data and runs loading on background workers; pause
    /// counters throttle bulk loading.
    /// </summary>
    static class BookDataManager
    {
        //variables
        //#################################
        static Dictionary<string, BookData> bookDataDictionary;

        /// <summary>
        /// Volatile makes reads fresh; changes go through Interlocked, as several threads make them.
        /// </summary>
        static volatile int numPauseBackgroundRequests;
        static volatile int numPauseAllRequests;
        static string pendingPagination;


        public class BookData
        {
            public string fileName;
            public RawBook rawBook;
            public volatile bool rawBookLoaded;
            public bool isLoadingRawBook;
            public volatile bool repaginationFlag; //flag indicating whether the book needs repagination
            /// <summary>
            /// Reflects PaginatedBook state directly, so Wipe clears it as well.
            /// </summary>
            public bool paginated { get { return paginatedBook.isLoaded; } }
            public bool isPaginating { get { return paginatedBook.isPaginating; } set { paginatedBook.isPaginating = value; } }
            public PaginatedBook paginatedBook = new PaginatedBook();
            public System.ComponentModel.BackgroundWorker paginationWorker;

            public BookData(string fileName)
            {
                this.fileName = fileName;
            }
        }

        //methods
        //#################################

        /// <summary>
        /// Initializes a dictionary of all the books that'll be managed here.
        /// </summary>
        public static void Initialize()
        {
            bookDataDictionary = new Dictionary<string, BookData>();
            foreach (BookInfoManager.BookInfo book in BookInfoManager.BookList)
            {
                bookDataDictionary.Add(book.FileName, new BookData(book.FileName));
            }
            //add the test book
            bookDataDictionary.Add("test", new BookData("test"));
            bookDataDictionary.Add("acknowledgments", new BookData("acknowledgments"));
        }


        /// <summary>
        /// Allows outside checking to find out if the desired book has already been paginated or in process.
        /// </summary>
        public static bool IsLoaded(string fileName)
        {
            // Throws KeyNotFoundException for names not added in Initialize.
            BookData bookData = bookDataDictionary[fileName];
            return bookData.paginated;
        }

        /// <summary>
        /// Returns the number of pages in a book if it's paginated, else zero.
        /// </summary>
        public static int GetPageCount(string fileName)
        {
            BookData bookData = bookDataDictionary[fileName];
            if (bookData.paginated)
                return bookData.paginatedBook.PageCount;
            else
                return 0;
        }

        /// <summary>
        /// Returns the paginated book object
        /// must have [PriorityLoad] page loaded or book has been 
        /// paginated from a previous session.
        /// </summary>
        public static PaginatedBook GetBook(string fileName)
        {
            BookData bookData = bookDataDictionary[fileName];

            return bookData.paginatedBook;
        }

        public static void LoadRawBook(string fileName)
        {
            BookData bookData = bookDataDictionary[fileName];
            LoadRawBook(bookData);
        }
        private static void LoadRawBook(BookData bookData)
        {
            // The lock makes a second thread wait for the first load instead of loading the same
            // file twice.
            lock (bookData)
            {
                if (!bookData.rawBookLoaded)
                {
                    // These flags let other threads wait on rawBookLoaded.
                    bookData.isLoadingRawBook = true;
                    bookData.rawBook = RawBook.Load(bookData.fileName);
                    bookData.rawBookLoaded = true;
                    bookData.isLoadingRawBook = false;
                }
            }
        }

        static volatile Stack<string> paginationStack = new Stack<string>();
        private static void StartPaginationWorker(BookData bookData)
        {
            lock (paginationStack)
                paginationStack.Push(bookData.fileName);
            // Each book keeps its own worker, so CancelAsync reaches that book's pagination.
            bookData.paginationWorker = new System.ComponentModel.BackgroundWorker();
            bookData.paginationWorker.WorkerSupportsCancellation = true;
            bookData.paginationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(PaginateThread);
            bookData.paginationWorker.RunWorkerAsync(bookData);
        }

        public static void PriorityLoad(string fileName)
        {
            // Holds off bulk loading; decremented when the pagination thread ends, or below when
            // this book's pagination is already running.
            System.Threading.Interlocked.Increment(ref numPauseAllRequests);
            BookData bookData = bookDataDictionary[fileName];
            if (!bookData.isLoadingRawBook)
            {
                LoadRawBook(bookData);
            }
            else
            {
                // Another thread is loading this file; poll until it finishes.
                while (!bookData.rawBookLoaded)
                { System.Threading.Thread.Sleep(500); }
            }
            if (!bookData.isPaginating)
                StartPaginationWorker(bookData);
            else
                System.Threading.Interlocked.Decrement(ref numPauseAllRequests);
        }


        /// <summary>
        /// Background pagination thread.
        /// </summary>
        private static void PaginateThread(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            BookData bookData = (BookData)e.Argument;
            PaginateBook(bookData, worker);
            // Runs after cancelled or completed pagination alike, so each start balances one
            // increment.
            System.Threading.Interlocked.Decrement(ref numPauseAllRequests);
            lock (paginationStack)
                paginationStack.Pop();
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                // Releases ForceRepaginate, which spins until this flag clears.
                bookData.paginatedBook.beingAborted = false;
            }
        }

        /// <summary>
        /// Paginates the book if it hasn't been paginated yet or needs repagination.
        /// </summary>
        private static void PaginateBook(BookData bookData, System.ComponentModel.BackgroundWorker worker)
        {
            // Skips work when already paginated unless repagination was requested.
            if (!bookData.paginated || bookData.repaginationFlag)
            {
                bookData.isPaginating = true;
                bookData.repaginationFlag = false;
                bookData.paginatedBook.Load(bookData.rawBook, bookData.fileName, worker, paginationStack);
                bookData.isPaginating = false;
            }
        }

        public static void ForceRepaginate(string fileName)
        {
            System.Threading.Interlocked.Increment(ref numPauseAllRequests);
            BookData bookData = bookDataDictionary[fileName];
            //cancel existing thread
            if (bookData.isPaginating)
            {
                // Cancellation only lands at the helper's per-element check, so waiting may last
                // until that check, or until the worker ends having passed its last check.
                bookData.paginatedBook.beingAborted = true;
                bookData.paginationWorker.CancelAsync();
                while (bookData.paginatedBook.beingAborted && bookData.isPaginating)
                { System.Threading.Thread.Sleep(100); }
                bookData.paginatedBook.beingAborted = false;
            }
            // Set before the worker starts so a PriorityLoad arriving meanwhile does not start a
            // second worker.
            bookData.isPaginating = true;
            bookData.repaginationFlag = true;
            bookData.paginatedBook.Wipe();
            StartPaginationWorker(bookData);
        }

        public static void PreLoadWarAndPeace()
        {
            if (bookDataDictionary == null)
                Initialize();
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(PreLoadWarAndPeaceThread);
            worker.RunWorkerAsync();
        }
        private static void PreLoadWarAndPeaceThread(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BookData bookData = bookDataDictionary["warAndPeace"];

            LoadRawBook(bookData);
        }



        public static void LoadEverything()
        {
            if (bookDataDictionary == null)
                Initialize();
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(LoadEverythingThread);
            worker.RunWorkerAsync();
        }
        private static void LoadEverythingThread(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            CalypsoHelper.Timer stopWatch = new CalypsoHelper.Timer();
            //populate raw book dictionaries
            for (int i = bookDataDictionary.Count - 1; i >=0; i--)
            {
                BookData bookData = bookDataDictionary.Values.ElementAt(i);
                stopWatch.Reset();
                if (!bookData.isLoadingRawBook)
                    LoadRawBook(bookData);
                while (numPauseBackgroundRequests > 0 || numPauseAllRequests > 0)
                { System.Threading.Thread.Sleep(5000); }
            }

        }
        public static void DoMenuLoad(ScreenManager screenManager, string fileName)
        {
            // Set before loading so the pagination pause loop treats this book as the one being
            // read.
            MyLibrary.Screen.GameplayScreenL.bookFileName = fileName;
            LoadingPopUpScreen popUp = new LoadingPopUpScreen(LoadThread, fileName);
            popUp.OperationCompleted += delegate(object a, OperationCompletedEventArgs b)
            {
                LoadingScreen.Load(screenManager, false, null, ScreenManager.GameplayScreenType);
            };
            ScreenManager.AddScreenS(popUp);
        }

        private static bool LoadThread(object bookFileNameObject)
        {
            string fileName = (string)bookFileNameObject;
            BookData bookData = bookDataDictionary[fileName];
            if (!bookData.isLoadingRawBook)
            {
                LoadRawBook(bookData);
            }
            else
            {
                while (!bookData.rawBookLoaded)
                { System.Threading.Thread.Sleep(500); }
            }

            // Always reports success; load failures surface only as exceptions from RawBook.Load.
            return true; 
        }
    }
}
