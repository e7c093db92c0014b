/*
 * Builds one facet entry and stores it in a facets dictionary, replacing any entry already stored
 * under the same name. Values that are bool, int, float or double, and any value whose media type
 * is "xml" in any letter case, are wrapped as they are. Other values are wrapped together with
 * their name and media type.
 */
using System;
using FenleRo.Rin.ContentBrowserDataModel;

namespace FenleRo.Rin.RinDataMapper
{
    public static class DataMapperHelper
    {
        public static void  CreateFacet<T>(string facetName, string facetMediaType, 
            T value, ref ESDataDictionary facetsDictionary)
        {
            // Simple types for facet - they do not have info.
            
            ESDataObject facet = null;
            // A string value is not in this list, so it takes the complex branch unless the media
            // type is "xml".
            if (value is bool || value is int  || value is float ||
                value is double || string.Compare(facetMediaType, "xml", StringComparison.CurrentCultureIgnoreCase) == 0)
            {               
                facet = new ESDataObject(value);
            }
            else
            {
                // Store the complex value object
                var complexFacet = new ESDataDictionary();
                complexFacet.Add("Name", new ESDataObject(facetName));
                complexFacet.Add("Value", new ESDataObject(value));
                complexFacet.Add("MediaType", new ESDataObject(facetMediaType));
                facet = new ESDataObject(complexFacet);
            }

            // Store the facet in the facets dictionary
            if (facetsDictionary.ContainsKey(facetName))
            {
                // Overwriting here means persisting the same facet name again keeps only the
                // latest value.
                facetsDictionary[facetName] = facet;
            }
            else
            { 
                facetsDictionary.Add(facetName, facet);
            }
        }
    }

}
