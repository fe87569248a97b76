using System.Collections.Generic;
using System.Linq;

using CalypsoHelper;
using ObneLin.GameStateManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace MyLibrary
{
	/// <summary>
	/// Pre-measured page counts for each book per font scale and indent setting, deserialised from
	/// XML; Load must run before GetPageCount.
	/// </summary>
	public class PageCountData
	{
		//this is statically instantiated to load from Load, and its loaded list is accessed
		//through a static method
		static PageCountData instance;

		/// <summary>
		/// Public with public parameterless constructors so XmlSerializer can populate it.
		/// </summary>
		public List<PageCountsForBook> pageCountsForBooksList =
			new List<PageCountsForBook>();

		public static void Load()
		{
			instance = (PageCountData)FileManager.LoadFromTitleLocation(
				"Content/pageCountData.xml", typeof(PageCountData));
		}

		public static int GetPageCount(string fileName)
		{
			// Reads the current font scale and indent settings, so the result changes when either
			// setting does.
			return instance.GetPageCountHelper(fileName);
		}

		public class PageCountsForBook
		{
			public string fileName;

			//a list of which pagecounts are associated with each scale
			public List<ScalePagePair> scalePageListIndented;
			public List<ScalePagePair> scalePageListNotIndented;

			public class ScalePagePair
			{
				public float scale;
				public int pageCount;

				public ScalePagePair()
				{ }

				public ScalePagePair(float scale, int pageCount)
				{
					this.scale = scale;
					this.pageCount = pageCount;
				}
			}

			public PageCountsForBook()
			{ }

			public PageCountsForBook(string fileName, float scale, int pageCount,
				bool indented)
			{
				this.fileName = fileName;
				scalePageListIndented = new List<ScalePagePair>();
				scalePageListNotIndented = new List<ScalePagePair>();

				AddPair(scale, pageCount, indented);
			}

			public void AddPair(float scale, int pageCount, bool indented)
			{
				if (indented)
				{
					scalePageListIndented.Add(new ScalePagePair(scale, pageCount));
				}

				else
				{
					scalePageListNotIndented.Add(new ScalePagePair(scale, pageCount));
				}
			}
		}

		PageCountsForBook FindPageCountEntry(string fileName)
		{
			foreach (PageCountsForBook entry in pageCountsForBooksList)
			{
				if (entry.fileName == fileName)
				{
					return entry;
				}
			}

			return null;
		}

		internal void AddInfo(string fileName, float scale, int pageCount, bool indented)
		{
			//look for the book
			PageCountsForBook entry = FindPageCountEntry(fileName);

			//if this is the first entry for the book, just create a new book entry
			if (entry == null)
			{
				pageCountsForBooksList.Add(
					new PageCountsForBook(fileName, scale, pageCount, indented));
			}

			//otherwise, just add a pair to the existing one
			else
			{
				entry.AddPair(scale, pageCount, indented);
			}
		}

		/// <summary>
		/// Scales are matched by exact float equality, so the stored scale must equal the settings
		/// value bit for bit; no match gives 0.
		/// </summary>
		int GetPageCount(List<PageCountsForBook.ScalePagePair> scalePageList, float scale)
		{
			foreach (PageCountsForBook.ScalePagePair entry in scalePageList)
			{
				if (entry.scale == scale)
				{
					return entry.pageCount;
				}
			}

			return 0;
		}

		/// <summary>
		/// 0 means no data for this book, scale or indent setting, not an empty book.
		/// </summary>
		int GetPageCount(string fileName, float scale, bool indented)
		{
			//search all books for the right one
			foreach (PageCountsForBook book in pageCountsForBooksList)
			{
				if (book.fileName == fileName)
				{
					if (indented)
					{
						return GetPageCount(book.scalePageListIndented, scale);
					}

					else
					{
						return GetPageCount(book.scalePageListNotIndented, scale);
					}
				}
			}

			//file not found
			return 0;
		}

		public int GetPageCountHelper(string fileName)
		{
			return GetPageCount(fileName, SettingsL.Instance.fontScale,
				SettingsL.Instance.indentParagraphs);
		}
	}
}
