// Stand-in for the player's data model (FenleRo.Rin.DataModel): the stream data and keyframes that
// the player hands an experience stream.
using System.Collections.Generic;
using System.Xml.Linq;

namespace FenleRo.Rin.DataModel
{
    /// <summary>
    /// A stream's data: its keyframe sequences by name; the one named DefaultKeyframeSequenceName
    /// is used where no name is given.
    /// </summary>
    public class ExperienceStreamData
    {
        public Dictionary<string, List<KeyframeData>> KeyframeSequences = new Dictionary<string, List<KeyframeData>>();
        public string DefaultKeyframeSequenceName = "";
    }

    public class KeyframeData
    {
        public KeyframeHeader Header = new KeyframeHeader();
        public Dictionary<string, XElement> Data = new Dictionary<string, XElement>();
    }

    public class KeyframeHeader
    {
        /// <summary>Offset in the narrative, in seconds.</summary>
        public double Offset;
    }

    public static class XElementExtensions
    {
        public static string GetAttributeValue(this XElement element, string name, string defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute != null ? attribute.Value : defaultValue;
        }
    }
}
