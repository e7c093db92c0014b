namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Run --> style of the text 
    /// </summary>
    public class Run : INode
    {
        /// <summary>
        /// Font style string declaration
        /// </summary>
        private const string Style = "FontStyle";

        /// <summary>
        /// Font weight style string decl;aration
        /// </summary>
        private const string Weight = "FontWeight";

        /// <summary>
        /// Italic Style string declaration
        /// </summary>
        private const string Italics = "Italic";

        /// <summary>
        /// Bold Style string declaration
        /// </summary>
        private const string Bold = "Bold";

        /// <summary>
        /// Normal style or weight string declaration
        /// </summary>
        private const string Normal = "Normal";

        /// <summary>
        /// Gets or sets Font style
        /// </summary>
        public string FontStyle { get; set; }

        /// <summary>
        /// Gets or sets Font Weight
        /// </summary>
        public string FontWeight { get; set; }

        /// <summary>
        /// Initializes a new instance of the Run class.
        /// </summary>
        /// <param name="element">Xml Element</param>
        /// <param name="isXaml">Xml format flag sign</param>
        public Run(XElement element, bool isXaml)
        {
            // Children must exist before loading because both loaders and the nested-tag merge
            // append to it.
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
        /// Gets or sets the Run Xml elements
        /// </summary>
        public List<INode> Children { get; set; }

        /// <summary>
        /// LoadFromHtml Method is to load the Run node within a Paragraph
        /// </summary>
        /// <param name="element">XObject form</param>
        public void LoadFromHtml(XObject element)
        {
            if (element is XElement)
            {
                XElement elementNode = element as XElement;

                // ToLower makes "I" and "B" count, unlike the case-sensitive dispatch in
                // DataParser.
                switch (elementNode.Name.ToString().ToLower())
                {
                    case "i":
                        this.FontStyle = Run.Italics;
                        break;
                    case "b":
                        this.FontWeight = Run.Bold;
                        break;
                }

                foreach (XNode n in elementNode.Nodes())
                {
                    bool toContinue = false;

                    // A nested tag of the other kind that is the only node, as in <b><i>x</i></b>,
                    // is folded into this run: both styles are set and the inner children are added
                    // directly, so one Run holds bold and italic. Beside other nodes it stays a
                    // child Run.
                    if (n is XElement)
                    {
                        XElement xElement = (XElement)n;

                        switch (xElement.Name.LocalName)
                        {
                            case "i":
                                // The merge needs the outer style already set; a nested tag of the
                                // same kind, or <i> inside <i>, is added as a separate child Run.
                                if (!string.IsNullOrEmpty(this.FontWeight) && elementNode.Nodes().Count() == 1)
                                {
                                    this.FontStyle = Run.Italics;
                                    toContinue = true;
                                    foreach (XNode innerNode in xElement.Nodes())
                                    {
                                        this.Children.Add(DataParser.LoadChildFromHtmlNode(innerNode));
                                    }

                                    break;
                                }
                                else
                                {
                                    break;
                                }

                            case "b":
                                if (!string.IsNullOrEmpty(this.FontStyle) && elementNode.Nodes().Count() == 1)
                                {
                                    this.FontWeight = Run.Bold;
                                    toContinue = true;
                                    foreach (XNode innerNode in xElement.Nodes())
                                    {
                                        this.Children.Add(DataParser.LoadChildFromHtmlNode(innerNode));
                                    }

                                    break;
                                }
                                else
                                {
                                    break;
                                }
                        }
                    }

                    // A merged tag has already contributed its children, so adding it again as a
                    // node would duplicate its text.
                    if (toContinue)
                    {
                        continue;
                    }

                    this.Children.Add(DataParser.LoadChildFromHtmlNode(n));
                }
            }
        }

        /// <summary>
        /// LoadFromXaml Method is to load the Run node within a paragraph
        /// </summary>
        /// <param name="elementNode">XObject Form</param>
        public void LoadFromXaml(XObject elementNode)
        {
            if (elementNode is XElement)
            {
                XElement element = elementNode as XElement;
                // A missing attribute becomes empty, not null, and ToXamlString then omits it.
                this.FontStyle = element.Attribute(Run.Style) != null ? element.Attribute(Run.Style).Value : string.Empty;
                this.FontWeight = element.Attribute(Run.Weight) != null ? element.Attribute(Run.Weight).Value : string.Empty;

                foreach (XNode n in element.Nodes())
                {
                    this.Children.Add(DataParser.LoadChildFromXamlNode(n));
                }
            }
        }

        /// <summary>
        /// Transform to Html type of string
        /// </summary>
        /// <returns>html format string</returns>
        public string ToHtmlString()
        {
            // Any non-empty style value other than "Normal" turns into <i>, and likewise any weight
            // into <b>.
            string iTextFormat;
            if (!string.IsNullOrEmpty(this.FontStyle) && this.FontStyle != Run.Normal)
            {
                iTextFormat = "<i>{0}</i>";
            }
            else
            {
                iTextFormat = string.Empty;
            }

            string bTextFormat;
            if (!string.IsNullOrEmpty(this.FontWeight) && this.FontWeight != Run.Normal)
            {
                bTextFormat = "<b>{0}</b>";
            }
            else
            {
                bTextFormat = string.Empty;
            }

            // With both styles set the bold format is nested in the italic one: "<i>{0}</i>" with
            // "<b>{0}</b>" gives "<i><b>{0}</b></i>".
            string format = (!string.IsNullOrEmpty(iTextFormat) && !string.IsNullOrEmpty(bTextFormat)) ? string.Format(iTextFormat, bTextFormat) : (!string.IsNullOrEmpty(iTextFormat)) ? iTextFormat : bTextFormat;
            if (string.IsNullOrEmpty(format))
            {
                // A run with neither style emits its children unwrapped.
                format = "{0}";
            }

            StringBuilder inSide = new StringBuilder();
            foreach (var item in this.Children)
            {
                inSide.Append(item.ToHtmlString());
            }

            return string.Format(format, inSide.ToString());
        }

        /// <summary>
        /// Transform to Xaml type of string
        /// </summary>
        /// <returns>Xaml foramt string</returns>
        public string ToXamlString()
        {
            // Empty style parts leave extra spaces between Run and xml:space, which XML parsers
            // accept.
            string runFormat = "<Run {0} {1} xml:space=\"preserve\">{2}</Run>";
            string formatStyle = "FontStyle= \"{0}\"";
            string formatWeight = "FontWeight= \"{0}\"";
            if (!string.IsNullOrEmpty(this.FontStyle))
            {
                formatStyle = string.Format(formatStyle, Run.EscapeAttribute(this.FontStyle));
            }
            else
            {
                formatStyle = string.Empty;
            }

            if (!string.IsNullOrEmpty(this.FontWeight))
            {
                formatWeight = string.Format(formatWeight, Run.EscapeAttribute(this.FontWeight));
            }
            else
            {
                formatWeight = string.Empty;
            }

            StringBuilder inSide = new StringBuilder();
            foreach (var item in this.Children)
            {
                inSide.Append(item.ToXamlString());
            }

            return string.Format(runFormat, formatStyle, formatWeight, inSide.ToString());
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
    }
}
