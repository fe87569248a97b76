using System;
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

namespace MyLibrary
{
    /// <summary>
    /// Walks a RawBook's element tree once and fills a PaginatedBook with pages, headings, chapters
    /// and contents page numbers.
    /// </summary>
    internal class PaginatedBookHelper
    {
        //variables
        //#################################

        private PaginatedBook book;
        private string fileName;
        private Page workingPage;
        private string workingAttributeValue;
        private RawBook.ElementName[] tocHeaders;
        private ActiveFont activeFont;
        private bool ignoreIndents;

        /// <summary>
        /// Override the behavior of pause thread
        /// </summary>
        public static bool OverrideThreadPause;

        //props
        //#################################
        bool LeaveExtraSpace {
            get {
                // "#" values mark anchors; poems, stage text and anchors all get a narrower wrap
                // width.
                if (workingAttributeValue != null
                    && (workingAttributeValue == "poem"
                    || workingAttributeValue == "stage" 
                    || workingAttributeValue.StartsWith("#")))
                    return true;
                else
                    return false;
             } 
        }

        //methods
        //#################################
        /// <summary>
        /// Take a string that's already been carefully calculated to be wrapped
        /// hard wrap the string with new lines and return an array of strings.
        /// Keep in mind, this is an INSANELY fast operation
        /// </summary>
        private string[] BreakTextIntoLines(RawBook.Element element, string text)
        {
            bool preserveSpaces = element.Name == RawBook.ElementName.pre;
            
            float pageWidth;

            if (LeaveExtraSpace)
            {
                // Reserves the width of five digits at the element's scale so indented or numbered
                // lines still fit.
                pageWidth = PaginatedBook.PageWidth - Page.fontRegular.MeasureString("88888").X * Page.Scale(element.Name);
            }
            else
            {
                pageWidth = PaginatedBook.PageWidth;
                
            }

                // Wrapping measures with the regular font only, so bold or italic runs may measure
                // differently from how they draw.
                text = CalypsoHelper.Functions.WrapText(
                    Page.fontRegular,
                    text.Trim(new char[] { '\n' }),
                    pageWidth,
                    Page.Scale(element.Name),
                    preserveSpaces);


            //in some cases it was convenient to denote lines with a plain old <br>
            if (text.Contains("<br>"))
            {
                // Heading text keeps "<br>" markers through wrapping so they become hard breaks
                // only here.
                text = text.Replace("<br>", "\n");
            }

            return text.Split(new char[] { '\n' });

        }

        /// <summary>
        /// ALL multi line elements with the exception of <p></p> should call PageBreak() first.
        /// <p></p> are text heavy (ie long lived) and allowed to stradle pages.
        /// </summary>
        private void PageFullCheck()
        {
            if (workingPage.PageIsFull)
                PageBreak();
        }

        /// <summary>
        /// Essentially add the completed page to the book and start a new page.
        /// This is generally called Page Full check after a line has been added.
        /// </summary>
        private void PageBreak()
        {
            book.AddPage(workingPage);
            workingPage = new Page(activeFont);
        }

        /// <summary>
        /// Called after processing each added lines to proactively adjust the font state.
        /// Because it's a proactive system, all font changes take effect after the specific line on which the
        /// tag appears.
        /// </summary>
        private void ProcessFontState(string line)
        {
            // Tags are counted per line; an opening and closing tag on the same line toggle twice
            // and cancel out.
            string[] splitAttempt = line.Split(new char[] { '<' });


            foreach (string splitString in splitAttempt)
            {
                // Opening and closing tags both toggle, so an unmatched tag leaves the style
                // inverted for the rest of the book.
                if ((splitString.StartsWith("i>")) || (splitString.StartsWith("/i>")))
                {
                    activeFont.ToggleItalic();
                }
                else if ((splitString.StartsWith("b>")) || (splitString.StartsWith("/b>")))
                {
                    activeFont.ToggleBold();
                }
                else if ((splitString.StartsWith("center>")) || (splitString.StartsWith("/center>")))
                {
                    activeFont.ToggleCenter();
                }
                else if ((splitString.StartsWith("big>")) || (splitString.StartsWith("/big>")))
                {
                    activeFont.ToggleBig();
                }
            }

        }

        /// <summary>
        /// Adds the wrapped lines to the working page, breaking the page ahead of headings and anchors when needed.
        /// </summary>
        private void AddLinesToPage(string[] linesList, RawBook.ElementName elementName, int elementId)
        {
            float percentFull;

            if (RawBook.Element.IsHeading(elementName))
            {
                // Heading thresholds: h1 breaks if it would end past 67% full, h2 past 92.5%, h3
                // only when it overflows.
                percentFull = workingPage.PercentFullAfterAddingText(linesList.Length, elementName);
                if ((elementName == RawBook.ElementName.h1 && percentFull > .67f) ||
                    (elementName == RawBook.ElementName.h2 && percentFull > .925f) ||
                    (elementName == RawBook.ElementName.h3 && percentFull > 1) )
                    PageBreak();
            }

            if (workingAttributeValue != null && workingAttributeValue.StartsWith("#")) {
                // Anchored text is kept whole on one page so the chapter entry points at the page
                // where it starts.
                if (!workingPage.WillFitOnPage(elementName, linesList.Count()))
                    PageBreak();
            }

            foreach (string line in linesList)
            {
                workingPage.AddLine(elementName, line, workingAttributeValue, elementId);

                //if there's an anchor mark on a heading (like floating on toc), it's an anchor
                if (workingAttributeValue != null && workingAttributeValue.StartsWith("#"))
                {
                    string lineText = String.Empty;
                    foreach (string l in linesList)
                        lineText += l;
                    // Chapter title is the element's full text, recorded once; clearing the value
                    // stops later lines adding it again.
                    book.chapterList.Add(new PaginatedBook.ChapterInfo(lineText, workingAttributeValue.Substring(1) ));
                    workingAttributeValue = null;
                }

                // Only the first line carries the element id, so a lookup by id lands on where the
                // element begins.
                elementId = 0; //only first element that calls it gets the id.
                ProcessFontState(line);
                PageFullCheck();
            }

            // Attributes last for one element only and must not leak into the next.
            workingAttributeValue = null;
        }

        private void AddElementToPage(RawBook.Element element, string workingText, System.ComponentModel.BackgroundWorker worker, Stack<string> priorityStack)
        {
            //first proccess child elements to get the real working text
            workingText = PaginateChildElements(element, workingText, worker, priorityStack);

            //indent paragraphs and poems if requested or not defined
            if (element.Name == RawBook.ElementName.p
                && !ignoreIndents 
                && workingAttributeValue != "noindent"
                && workingAttributeValue != "poem"
                && SettingsL.Instance.indentParagraphs)
            {
                // Five spaces form the indent; it is inserted before wrapping so it takes up width
                // in the first line.
                workingText = workingText.Insert(0, "     ");
            }

            string[] wrappedLines = BreakTextIntoLines(element, workingText);

            //before adding, we need to special prepend for poems and stage
            //poem in LOTR
            //stage in Hamlet
            if (workingAttributeValue == "poem" || workingAttributeValue == "stage")
            {
                // Added after wrapping, so these prefixes may push lines past the width; the
                // reserved margin above allows for that.
                for (int i = 0; i < wrappedLines.Count(); i++)
                    wrappedLines[i] = "     " + wrappedLines[i];
            }

            AddLinesToPage(wrappedLines, element.Name, element.Id);

            //add a blank line under the whole element to separate it from next element
            //also a good spot to do a page break
            //the blank line also makes sure the <p></p> tag is added as a library to allow for extra content at bottom of screen
            workingPage.AddLine(RawBook.ElementName.p, "\n", null, 0);
            PageFullCheck();

        }

        /// <summary>
        /// return the number from strings like this "margin-top:4em"
        /// </summary>
        private int ExtractMarginTopValue(string marginTopString)
        {
            string valueString = marginTopString.Replace("margin-top:", "").Replace("em", "");
            int value = 0;
            try
            {
                // Non-numeric values such as "1.5em" fall back to zero extra lines.
                value = Convert.ToInt32(valueString);
            }
            catch
            {
            }
            return value;
        }

        private string PaginateChildElements(RawBook.Element parentElement, string workingText, System.ComponentModel.BackgroundWorker worker, Stack<string> priorityStack)
        {
            // Text builds up across sibling text, a and br elements until a floating element or br
            // flushes it.
            if (workingText == null) workingText = string.Empty;

            //in order to recognize trailing text, we build it up one at a time and count on
            //the next element to be the closing tag, then the ToD will add the text itself
            //if the ToD is <br> instead, the workingText needs to be added to the page. We denote
            //a line break with \n
            if (parentElement.childElements != null)
            {
                foreach (RawBook.Element element in parentElement.childElements)
                {
                    bool hasChildren = element.childElements != null && element.childElements.Count > 0;
                    bool isFloatingElement = (element.Name == RawBook.ElementName.p || element.IsAHeading || element.Name == RawBook.ElementName.pre);
                    if (!hasChildren && isFloatingElement)
                    {
                        
                        //before adding element preprocess it's workingText
                        //(in case it's a floating element without all the info it needs yet)
                        if (workingText != String.Empty)
                        {
                            // Pending loose text is flushed as its own element before the floating
                            // element, so order on the page is preserved.
                            AddElementToPage(element, workingText, worker, priorityStack);
                        }

                        //at this point, we can set some attributes prematurely because we'll always get
                        //the text to go along with the ending tag.
                        if (element.AttributeValues != null && element.AttributeValues.Count > 0) {
                            // Only the first attribute value drives indent, poem and anchor
                            // handling.
                            workingAttributeValue = element.AttributeValues[0];

                            foreach (string attributeValue in element.AttributeValues) {
                                if (attributeValue.StartsWith("margin-top:"))
                                {
                                    //for headings only, support the "margin-top:2em" attribute
                                    int newLines = ExtractMarginTopValue(attributeValue);
                                    // Each em of top margin adds one blank line, checking for a
                                    // full page after each.
                                    for (int i = 0; i < newLines; i++)
                                    {
                                        workingPage.AddLine(RawBook.ElementName.p, "\n", null, 0);
                                        PageFullCheck();
                                    }
                                }
                            
                            }
                        }

                        AddElementToPage(element, element.Text, worker, priorityStack);
                        workingText = string.Empty;

                    }
                    else if (element.Name == RawBook.ElementName.text)
                    {
                        workingText = workingText + element.Text;
                    }
                    else if (element.Name == RawBook.ElementName.br)
                    {
                        //because we were handling these locally, once we got a <br> tag we needed
                        //to add the text to the page.

                        if (parentElement.IsAHeading)
                        {
                            // Inside headings a break stays in the text so the heading is added as
                            // one unit.
                            workingText = workingText + "<br>";
                        }
                        else
                        {
                            string[] wrappedLines = BreakTextIntoLines(parentElement, workingText);
                            AddLinesToPage(wrappedLines, parentElement.Name, 0);
                            workingText = string.Empty;
                        }
                    }
                    else if (element.Name == RawBook.ElementName.td)
                    {
                        //this is transparent tag that let's us get deeper in the data
                        workingText = PaginateChildElements(element, workingText, worker, priorityStack);

                    }
                    else if (element.Name == RawBook.ElementName.a)
                    {
                        //links are in the form of attributes attached to the <a> tag.
                        //the attribute is a file path and the value is the text to display.
                        
                        //sometimes 'a' tags are used as anchors too which means there's
                        //no text to display, but a label that serves as a hook on an
                        //appropriate heading name.

                        

                        if (element.childElements != null && element.childElements.Count > 0)
                        {
                            workingText = PaginateChildElements(element, workingText, worker, priorityStack);
                        }
                        else
                        {
                            workingText = workingText + element.Text;
                        }

                        
                        //this value is used for highlighting a link to the paragraph
                        if (element.AttributeValues != null && element.AttributeValues.Count > 0)
                        {
                            workingAttributeValue = element.AttributeValues[0];
                        }

                        //if it's not an anchor (ie starts with *#* symbol),
                        //we're done, add the page number for clicking.
                        if (workingAttributeValue == null || !workingAttributeValue.StartsWith("#"))
                        {
                            // Linked entries start on a fresh page unless the page holds at most
                            // one line.
                            if (workingPage.NumLines > 1)
                                PageBreak();
                            book.AddPageNumberToToC(workingAttributeValue);
                            book.AddPageNumberToChapterList(workingAttributeValue);
                        }
                    }
                    else
                    {
                        //This case is a floating case where we need to go ahead and add it to the workingText
                        //(like if a <div> is inside)
                        AddElementToPage(element, workingText, worker, priorityStack);
                        workingText = string.Empty;
                    }

                    //*** this needs to be done BEFORE the formatting so we can set a page for the header
                    //and it also could be a link.

                    //keep track of certain types of headers (required for correct page breaking)
                    if (tocHeaders != null && tocHeaders.Contains(element.Name))
                    {
                        // Uses PageCount at this point, so the heading is recorded with the page
                        // count after it was placed.
                        book.HeadingList.Add(new PaginatedBook.ChapterInfo(element.Text, book.PageCount, element.Name.ToString()));
                    }

                    //while we're going, we check whether pagination has been cancelled
                    if (worker.CancellationPending)
                    {
                        // Returning empty lets every recursion level unwind quickly; the book is
                        // left partly built.
                        return string.Empty;
                    }

                    //pause while this book isn't the one being read.
                    if (!OverrideThreadPause)
                    {
                        // Blocks the worker, polling every two seconds, until this book is open
                        // and the reader screen is active, or the pagination is cancelled.
                        while ((fileName != Screen.GameplayScreenL.bookFileName || !Screen.GameplayScreenL.ActiveFlag) && !worker.CancellationPending)
                        { System.Threading.Thread.Sleep(2000); }
                    }
                }  //foreach
            }  //if

            return workingText;
        }

        public void Load(RawBook rawBook, string fileName, System.ComponentModel.BackgroundWorker worker, Stack<string> priorityStack, PaginatedBook book)
        {
            this.fileName = fileName;
            IEnumerable<BookInfoManager.BookInfo> bookInfo =
                from x in BookInfoManager.BookList
                where x.FileName == fileName
                select x;
            if (bookInfo.Any())
            {
                // Books missing from the book list keep the previous indent and header settings of
                // this helper.
                ignoreIndents = bookInfo.First().IgnoreIndents;
                tocHeaders = bookInfo.First().TocHeader;
            }
            //send in a new book object each time.
            this.book = book;

            //use a struct to save font state
            activeFont = new ActiveFont();

            workingPage = new Page(activeFont);
            // Clears earlier pages so a redo does not append to old content.
            book.Wipe();
            workingAttributeValue = null;
            PaginateChildElements(rawBook.bodyElement, null, worker, priorityStack);

            //call page break to finish off buffer page
            PageBreak();
        }

    }
}
