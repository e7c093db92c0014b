namespace Microsoft.Research.Rin.Authoring.Utility
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml;

    /// <summary>
    /// The node interface
    /// </summary>
    public interface INode
    {
        /// <summary>
        /// Gets or sets the Children which used to store the source xml format data
        /// </summary>
        List<INode> Children
        {
            // Containers create an empty list in their constructor; TextNode leaves it null.
            get;
            set;
        }

        /// <summary>
        /// Helper function to get the items out from the Html format and store them into the Children lists
        /// </summary>
        /// <param name="element">Xml Element</param>
        void LoadFromHtml(XObject element);

        /// <summary>
        /// Helper function to get the items out from the Xaml format and store them into the Children lists
        /// </summary>
        /// <param name="element">Xml Element</param>
        void LoadFromXaml(XObject element);

        /// <summary>
        /// Conversion funtion
        /// </summary>
        /// <returns>Html format string</returns>
        string ToHtmlString();

        /// <summary>
        /// Conversion function
        /// </summary>
        /// <returns>xaml format string</returns>
        string ToXamlString();
    }
}
