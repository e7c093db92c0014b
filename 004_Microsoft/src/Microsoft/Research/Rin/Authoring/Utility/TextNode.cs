namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml;

    /// <summary>
    /// TextNode consist of Text within a paragraph since the text methods
    /// are the same, therefore, one function is handling both Html and Xaml 
    /// format.
    /// </summary>
    public class TextNode : INode
    {
        /// <summary>
        /// This function is to get the text from a paragraph and store them inside the Text attributes
        /// </summary>
        /// <param name="element">Xarml or Html xobject type of data</param>
        public void LoadText(XObject element)
        {
            // Only text nodes carry a value; anything else leaves Text null.
            if (element is XText)
            {
                this.Text = ((XText)element).Value;
            }
        }

        /// <summary>
        /// Defines the m_text property for the class
        /// </summary>
        private string m_text;

        /// <summary>
        /// Defines the m_children field for the class
        /// </summary>
        private List<INode> m_children;

        /// <summary>
        /// Gets or sets the Text of the TextNode
        /// </summary>
        public string Text
        {
            get { return this.m_text; }
            set { this.m_text = value; }
        }

        /// <summary>
        /// Initializes a new instance of the TextNode class.
        /// </summary>
        /// <param name="element">XText Xml element</param>
        public TextNode(XText element)
        {
            this.LoadText(element);
        }

        /// <summary>
        /// Convert to html then return the Text
        /// </summary>
        /// <returns>Text itself</returns>
        public string ToHtmlString()
        {
            // Null or empty text passes through unchanged, and string formatting shows null as
            // nothing.
            return TextNode.EscapeText(this.Text);
        }

        /// <summary>
        /// Convert to Xaml format and return the Text only
        /// </summary>
        /// <returns>text content</returns>
        public string ToXamlString()
        {
            return TextNode.EscapeText(this.Text);
        }

        /// <summary>
        /// Escapes the markup characters of a text value
        /// </summary>
        /// <param name="text">text value</param>
        /// <returns>escaped text</returns>
        private static string EscapeText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Quotes are not escaped because text content never sits inside an attribute.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Gets or sets the Text node children which keeps null at all the time
        /// </summary>
        public List<INode> Children
        {
            get
            {
                return this.m_children;
            }

            set
            {
                this.m_children = value;
            }
        }

        /// <summary>
        /// Load the Text from a Html element
        /// </summary>
        /// <param name="element">Html Xml element</param>
        public void LoadFromHtml(XObject element)
        {
            // An XElement is never XText, so LoadText leaves Text unchanged; text is only set
            // through the constructor.
            if (element is XElement)
            {
                this.LoadText(element);
            }
        }

        /// <summary>
        /// Load The Text from a Xaml element
        /// </summary>
        /// <param name="element">Xaml Xml element</param>
        public void LoadFromXaml(XObject element)
        {
            if (element is XElement)
            {
                this.LoadText(element);
            }
        }
    }
}
