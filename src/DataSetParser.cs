/*
 * Reads values from XML in which each att element carries an id attribute and keeps its content in
 * a val, obj or list child. GetElementByAtt searches all descendants for the first att with the
 * given id and returns one of those children. The GetValByAtt overloads return that child's text.
 * Document overloads delegate to the root, and a null element or document gives null.
 */
using System.Xml.Linq;
using System.Linq;

namespace AgentOutlookAddIn
{
    class DataSetParser
    {
        public static string GetValByAtt(XElement element, string att)
        {
            XElement ret = GetElementByAtt(element, att);
            // XElement.Value joins all nested text, so for an obj or list child the result is
            // every text node beneath it.
            return ret == null ? null : ret.Value;
        }

        public static XElement GetElementByAtt(XDocument document, string att)
        {
            if (document == null)
            {
                return null;
            }
            return GetElementByAtt(document.Root, att);
        }

        public static XElement GetElementByAtt(XElement element, string att)
        {
            if (element == null)
            {
                return null;
            }
            // Every att element reached before a match must carry an id attribute, since its Value
            // is read directly.
            var file = element.Descendants().FirstOrDefault(x => x.Name == "att" && x.Attribute("id").Value == att);
            if (file == null)
            {
                return null;
            }
            // The lookup prefers val, then obj, then list. An att with none of the three yields
            // null, just as a missing att does.
            if (file.Element("val") != null)
            {
                return file.Element("val");
            }
            if (file.Element("obj") != null)
            {
                return file.Element("obj");
            }
            if (file.Element("list") != null)
            {
                return file.Element("list");
            }
            return null;
         }

        public static XElement GetElementWithAtt(XElement element, string att, string value)
        {
            // A matching att without a val child is skipped. Throws on a null element, unlike
            // GetElementByAtt.
            return element.Descendants().FirstOrDefault(x => x.Name == "att" && x.Attribute("id").Value == att && (string)x.Element("val") == value);
        }

        public static XElement GetElementByVal(XElement element, string value)
        {
            // Checks every descendant; one without an id attribute is skipped.
            return element.Descendants().FirstOrDefault(x => (string)x.Attribute("id") == value);
        }
        
        public static string GetValByAtt(XDocument document, string att)
        {
            return DataSetParser.GetValByAtt(document.Root, att);
        }

        public static string GetVal(XDocument document)
        {
            // Root.Value joins all text in the document, not only the first element's text.
            return document.Root.Value;
        }

        public static string GetVal(XElement element)
        {
            return element.Value;
        }

    }
}
