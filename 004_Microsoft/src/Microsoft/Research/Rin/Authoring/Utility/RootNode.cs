namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text;

    /// <summary>
    /// The root node of the Html string and Xaml foramt string
    /// </summary>
    public class RootNode : INode
    {
        /// <summary>
        /// Initializes a new instance of the RootNode class.
        /// </summary>
        /// <param name="element">XML element type</param>
        /// <param name="isXaml">XML or Xaml format</param>
        public RootNode(XElement element, bool isXaml)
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
        /// Gets or sets the Childs elements for the rot node
        /// </summary>
        public List<INode> Children { get; set; }

        /// <summary>
        /// Load from Html node
        /// </summary>
        /// <param name="element">Html elemnet</param>
        public void LoadFromHtml(XObject element)
        {
            // Only an element has child nodes; anything else leaves the root empty.
            if (element is XElement)
            {
                foreach (XNode n in (element as XElement).Nodes())
                {
                    this.Children.Add(DataParser.LoadChildFromHtmlNode(n));
                }
            }
        }

        /// <summary>
        /// Load from Xaml node
        /// </summary>
        /// <param name="element">Xaml Element</param>
        public void LoadFromXaml(XObject element)
        {
            foreach (XNode n in (element as XElement).Nodes())
            {
                this.Children.Add(DataParser.LoadChildFromXamlNode(n));
            }
        }

        /// <summary>
        /// Convert to Html format string
        /// </summary>
        /// <returns>Html format string</returns>
        public string ToHtmlString()
        {
            // The HTML form is a div, which DataParser reads back as a root node.
            string htmlRootFormat = "<div>{0}</div>";
            StringBuilder insideRoot = new StringBuilder();
            foreach (var item in this.Children)
            {
                insideRoot.Append(item.ToHtmlString());
            }

            return string.Format(htmlRootFormat, insideRoot.ToString());
        }

        /// <summary>
        /// Convert to Xaml format string
        /// </summary>
        /// <returns>Xaml foramt</returns>
        public string ToXamlString()
        {
            // The XAML root declares the presentation namespace, which DataParser needs to
            // recognise Run, Hyperlink and FlowDocument when the output is parsed back.
            string xamlRootFormat = "<FlowDocument PagePadding=\"5,0,5,0\" AllowDrop=\"True\" NumberSubstitution.CultureSource=\"User\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">{0}</FlowDocument>";
            StringBuilder insideRoot = new StringBuilder();
            foreach (var item in this.Children)
            {
                insideRoot.Append(item.ToXamlString());
            }

            // Children are already escaped by their own ToXamlString, so the joined text is
            // inserted as is.
            return string.Format(xamlRootFormat, insideRoot.ToString());
        }
    }
}
