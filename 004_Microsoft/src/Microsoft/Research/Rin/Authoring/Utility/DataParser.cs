namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System;
    using System.Xml.Linq;
    using System.Diagnostics;
    using System.Xml;

    /// <summary>
    /// Define all the Xml string to Element + Xml Element to xml format string
    /// </summary>
    public static class DataParser
    {
        /// <summary>
        /// Defines the static member xmlns.
        /// </summary>
        private static XNamespace xmlns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Defines the static member run.
        /// </summary>
        private static XName run = xmlns + "Run";

        /// <summary>
        /// Defines the static member hyperlink.
        /// </summary>
        private static XName hyperlink = xmlns + "Hyperlink";

        /// <summary>
        /// Defines the static member flowDocument.
        /// </summary>
        private static XName flowDocument = xmlns + "FlowDocument";

        /// <summary>
        /// Convert html string back to INode
        /// </summary>
        /// <param name="node">html string</param>
        /// <returns>INode</returns>
        public static INode LoadChildFromHtmlNode(string node)
        {
            // A null or empty string yields null rather than an exception, and so does malformed
            // markup.
            INode loadedNode;

            if (!string.IsNullOrEmpty(node))
            {
                try
                {
                    // XElement.Parse needs a single root element; a bare text string fails here
                    // and returns null.
                    XElement element = XElement.Parse(node);
                    loadedNode = DataParser.LoadChildFromHtmlNode(element);
                }
                catch (XmlException e)
                {
                    // The message is passed as the category argument of Debug.WriteLine, so
                    // "XmlError" is the text written.
                    Debug.WriteLine("XmlError", e.Message);
                    loadedNode = null;
                }
            }
            else
            {
                loadedNode = null;
            }

            return loadedNode;
        }

        /// <summary>
        /// Conversion of xaml string to INode
        /// </summary>
        /// <param name="node">xaml string format</param>
        /// <returns>INode</returns>
        public static INode LoadChildFromXamlNode(string node)
        {
            INode loadedNode;

            if (!string.IsNullOrEmpty(node))
            {
                try
                {
                    XElement element = XElement.Parse(node);
                    loadedNode = DataParser.LoadChildFromXamlNode(element);
                }
                catch (XmlException e)
                {
                    Debug.WriteLine("XmlError", e.Message);
                    loadedNode = null;
                }
            }
            else
            {
                loadedNode = null;
            }

            return loadedNode;
        }

        /// <summary>
        /// Conversion of Xaml string to INode
        /// </summary>
        /// <param name="node">xaml XObject format</param>
        /// <returns>INode</returns>
        public static INode LoadChildFromXamlNode(XObject node)
        {
            // Elements are matched by their fully qualified name, so a Run without the
            // presentation namespace falls through to Paragraph.
            if (node is XElement)
            {
                XElement element = node as XElement;
                if (element.Name == DataParser.run)
                {
                    return new Run(element, true);
                }
                else if (element.Name == DataParser.hyperlink)
                {
                    return new Hyperlink(element, true);
                }
                else if (element.Name == DataParser.flowDocument)
                {
                    return new RootNode(element, true);
                }
                else
                {
                    // Any unrecognised element, including Section or Bold, is treated as a
                    // Paragraph container.
                    return new Paragraph(element, true);
                }
            }
            else
            {
                // Non-element nodes such as comments or processing instructions give a null XText,
                // which yields a TextNode with null text.
                XText textElement = node as XText;
                return new TextNode(textElement);
            }
        }

        /// <summary>
        /// Conversion of Html string to INode
        /// </summary>
        /// <param name="node">XObject format</param>
        /// <returns>INode</returns>
        public static INode LoadChildFromHtmlNode(XObject node)
        {
            if (node is XElement)
            {
                XElement element = node as XElement;
                // Name.ToString() includes a namespace, so an HTML element with xmlns set never
                // matches these lower-case names and becomes a Paragraph.
                switch (element.Name.ToString())
                {
                    case "i":
                    case "b":
                        return new Run(element, false);
                    case "a":
                        return new Hyperlink(element, false);
                    // A div maps to the root node, the reverse of RootNode.ToHtmlString.
                    case "div":
                        return new RootNode(element, false);
                    default:
                        return new Paragraph(element, false);
                }
            }
            else
            {
                XText textElement = node as XText;
                return new TextNode(textElement);
            }
        }
    }
}
