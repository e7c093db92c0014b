namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Hyperlink class
    /// </summary>
    public class Hyperlink : INode
    {
        /// <summary>
        /// Defines the static string for target name
        /// </summary>
        private const string TargetName = "TargetName";

        /// <summary>
        /// Defines the static string navigateURI
        /// </summary>
        private const string NavigateUri = "NavigateUri";

        /// <summary>
        /// Defines the static string href
        /// </summary>
        private const string HyperLinkRef = "href";

        /// <summary>
        /// Defines the static string target
        /// </summary>
        private const string HtmlTarget = "target";

        /// <summary>
        /// Initializes a new instance of the Hyperlink class.
        /// </summary>
        /// <param name="element">Xml Element</param>
        /// <param name="isXaml">Whether the source format is Xaml or Html</param>
        public Hyperlink(XElement element, bool isXaml)
        {
            // Children must exist before loading, since both loaders append to it.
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
        /// Gets or sets the target value
        /// </summary>
        public string TargetValue { get; set; }

        /// <summary>
        /// Gets or sets the value of the href information
        /// </summary>
        public string Href { get; set; }

        /// <summary>
        /// Gets or sets the Inline of the hyperlink
        /// </summary>
        public List<INode> Children { get; set; }

        /// <summary>
        /// LoadFromHtml Method is to load all the html nodes within a hyperlink
        /// </summary>
        /// <param name="elementNode">Html Element</param>
        public void LoadFromHtml(XObject elementNode)
        {
            XElement element = elementNode as XElement;

            if (element != null)
            {
                // A missing href becomes empty, so the output always carries an href attribute,
                // possibly empty.
                this.Href = element.Attribute(Hyperlink.HyperLinkRef) != null ? element.Attribute(Hyperlink.HyperLinkRef).Value : string.Empty;
                // A missing target defaults to "_blank", so links open in a new window unless the
                // source says otherwise.
                this.TargetValue = element.Attribute(Hyperlink.HtmlTarget) != null ? element.Attribute(Hyperlink.HtmlTarget).Value : "_blank";

                foreach (XNode n in element.Nodes())
                {
                    this.Children.Add(DataParser.LoadChildFromHtmlNode(n));
                }
            }
        }

        /// <summary>
        /// LoadFromXaml Method is to load all the xaml nodes within a Hyperlink
        /// </summary>
        /// <param name="elementNode">Xaml Element</param>
        public void LoadFromXaml(XObject elementNode)
        {
            XElement element = elementNode as XElement;

            if (element != null)
            {
                // NavigateUri and TargetName are the XAML counterparts of href and target, so both
                // formats fill the same properties.
                this.Href = element.Attribute(Hyperlink.NavigateUri) != null ? element.Attribute(Hyperlink.NavigateUri).Value : string.Empty;
                this.TargetValue = element.Attribute(Hyperlink.TargetName) != null ? element.Attribute(Hyperlink.TargetName).Value : "_blank";

                foreach (var n in element.Nodes())
                {
                    this.Children.Add(DataParser.LoadChildFromXamlNode(n));
                }
            }
        }

        /// <summary>
        /// The conversion function to Html format string
        /// </summary>
        /// <returns>html type of string</returns>
        public string ToHtmlString()
        {
            string hyperlinkFormat = "<a href=\"{0}\" target=\"{1}\">{2}</a>";
            StringBuilder insideHyper = new StringBuilder();
            foreach (var item in this.Children)
            {
                insideHyper.Append(item.ToHtmlString());
            }

            // Href and target are escaped for the double-quoted attribute; the children were
            // escaped by their own conversion.
            return string.Format(hyperlinkFormat, Hyperlink.EscapeAttribute(this.Href), Hyperlink.EscapeAttribute(this.TargetValue), insideHyper.ToString());
        }

        /// <summary>
        /// Escapes the markup characters of an attribute value
        /// </summary>
        /// <param name="value">attribute value</param>
        /// <returns>escaped value</returns>
        private static string EscapeAttribute(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // The ampersand is replaced first so the entities added after it are not escaped a
            // second time.
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// The conversion funciton to Xaml format string
        /// </summary>
        /// <returns>Xaml format string</returns>
        public string ToXamlString()
        {
            // Both attributes are always written, even when empty, and xml:space keeps spaces in
            // the link text.
            string hyperlinkFormat = "<Hyperlink NavigateUri=\"{0}\" TargetName=\"{1}\" xml:space=\"preserve\">{2}</Hyperlink>";
            StringBuilder insideHyper = new StringBuilder();
            foreach (var item in this.Children)
            {
                insideHyper.Append(item.ToXamlString());
            }

            return string.Format(hyperlinkFormat, Hyperlink.EscapeAttribute(this.Href), Hyperlink.EscapeAttribute(this.TargetValue), insideHyper.ToString());
        }
    }
}
