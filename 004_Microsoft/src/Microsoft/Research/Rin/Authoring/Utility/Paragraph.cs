namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Paragraph Class which supports LoadFromXaml and LoadFromHtml
    /// </summary>
    public class Paragraph : INode
    {
        /// <summary>
        /// Initializes a new instance of the Paragpraph class.
        /// </summary>
        /// <param name="element">Xml Element</param>
        /// <param name="isXaml">Whether the form of the source string is Xaml or Html</param>
        public Paragraph(XElement element, bool isXaml)
        {
            // Children must exist before loading, since both loaders append to it; the constructor
            // dispatches once on the source format.
            this.Children = new List<INode>();

            if (isXaml)
            {
                this.LoadFromXaml(element);
            }
            else
            {
                this.LoadFromHtml(element);
            }
        }

        /// <summary>
        /// Gets or sets the child nodes
        /// </summary>
        public List<INode> Children { get; set; }

        /// <summary>
        /// LoadFromHtml Method is to load all the html nodes within a Paragraph
        /// </summary>
        /// <param name="element">XObject form</param>
        public void LoadFromHtml(XObject element)
        {
            // Each direct child node, element or text, becomes one INode in document order, so
            // mixed content keeps its sequence.
            foreach (XNode n in (element as XElement).Nodes())
            {
                this.Children.Add(DataParser.LoadChildFromHtmlNode(n));
            }
        }

        /// <summary>
        /// LoadFromXaml Method is to load all the xaml nodes within a Paragraph
        /// </summary>
        /// <param name="element">XObject form</param>
        public void LoadFromXaml(XObject element)
        {
            foreach (XNode n in (element as XElement).Nodes())
            {
                this.Children.Add(DataParser.LoadChildFromXamlNode(n));
            }
        }

        /// <summary>
        /// Convert to Html format
        /// </summary>
        /// <returns>Html format string</returns>
        public string ToHtmlString()
        {
            // The output never carries attributes, so any style on the source element is not kept.
            string pHtmlFormat = "<p>{0}</p>";
            StringBuilder insideParagraph = new StringBuilder();
            foreach (var item in this.Children)
            {
                insideParagraph.Append(item.ToHtmlString());
            }

            return string.Format(pHtmlFormat, insideParagraph.ToString());
        }

        /// <summary>
        /// Convert to Xaml format
        /// </summary>
        /// <returns>xaml format string</returns>
        public string ToXamlString()
        {
            // xml:space="preserve" keeps leading and trailing spaces of text runs when the XAML is
            // parsed back.
            string pXamlFormat = "<Paragraph xml:space=\"preserve\">{0}</Paragraph>";
            StringBuilder insideParagraph = new StringBuilder();
            foreach (var item in this.Children)
            {
                insideParagraph.Append(item.ToXamlString());
            }

            // Children are already escaped by their own ToXamlString, so the joined text is
            // inserted as is.
            return string.Format(pXamlFormat, insideParagraph.ToString());
        }
    }
}
