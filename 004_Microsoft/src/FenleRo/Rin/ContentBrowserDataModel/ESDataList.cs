namespace FenleRo.Rin.ContentBrowserDataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A list of element involving
    /// </summary>
    public class ESDataList : List<ESDataObject>
    {
        /// <summary>
        /// Initializes a new instance of the ESDataList class.
        /// </summary>
        public ESDataList() :
            base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ESDataList class.
        /// </summary>
        /// <param name="capacity">Initial capacity of the list</param>
        public ESDataList(int capacity) :
            base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ESDataList class.
        /// </summary>
        /// <param name="collection">Elements copied into the list</param>
        public ESDataList(IEnumerable<ESDataObject> collection) :
            base(collection)
        {
        }

        /// <summary>
        /// FInding the matching valueID which is in THis List
        /// </summary>
        /// <param name="id">ID to be located in this List as ESDataObject</param>
        /// <param name="matchingValue">As the return value matched with $matchingValue</param>
        /// <returns>ESDataObject</returns>
        public ESDataObject Find(string id, string matchingValue)
        {
            // Elements that are not dictionaries are skipped, and so are entries missing id,
            // through the indexer's null return; the first match wins.
            var item = (from i in this where (i.Value is ESDataDictionary) && (i.DictionaryValue[id] != null) && (i.DictionaryValue[id].StringValue != null) && i.DictionaryValue[id].StringValue.Equals(matchingValue) select i).FirstOrDefault();
            return item;
        }
    }
}
