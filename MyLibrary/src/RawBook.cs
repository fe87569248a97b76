/*
 * Holds a book as a tree of elements read from "Content/<fileName>.xml" under the title location.
 * Load casts the loaded object to RawBook, bodyElement is the root, and each Element nests further
 * elements through childElements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ObneLin;
using ObneLin.GameStateManagement;

namespace MyLibrary
{
    public class RawBook
    {
        public static RawBook Load(string fileName) {
            return (RawBook)CalypsoHelper.FileManager.LoadFromTitleLocation("Content/" + fileName + ".xml", typeof(RawBook));
        }

        /// <summary>
        /// Unknown is listed first, so an Element whose Name was never set reads as Unknown (value
        /// 0).
        /// </summary>
        public enum ElementName { Unknown, text, p, h1, h2, h3, h4, h5, pre, br, hr, a, i, b, big, div, span, td};

        public class Element
        {
            public Element() { }
            public Element(ElementName elementName, string text)
            {
                Name = elementName;
                Text = text;
            }
            public ElementName Name;
            public string Text;
            public List<string> AttributeValues;
            public int Id;
            public List<Element> childElements;

            public bool IsAHeading { get { return IsHeading(Name); } }

            /// <summary>
            /// Only h1 through h5 count as headings. The static form serves callers that hold just
            /// an ElementName.
            /// </summary>
            public static bool IsHeading(ElementName name)
            {
                return name == ElementName.h1 || name == ElementName.h2 || name == ElementName.h3
                    || name == ElementName.h4 || name == ElementName.h5;
            }
        }

        /// <summary>
        /// Starts as an empty Element: Name is Unknown, and Text and childElements are null until
        /// filled.
        /// </summary>
        public Element bodyElement = new Element(); //root element is (/body).

    }
}
