/*
 * Uses reflection to copy the facet-tagged properties of an embedded artifact into that artifact's
 * facets dictionary. The data-source overload looks up the dictionary by the artifact's Id and
 * throws if it is missing, so the item must already be in ItemData. The ref overload checks each
 * public property for a FacetAttribute and works out a facet name and media type. It then removes
 * the facet when a non-nullable value is empty, or passes a normalized value to
 * DataMapperHelper.CreateFacet.
 */
using System;
using System.Collections.Generic;
using FenleRo.Rin.ContentBrowserDataModel;
using FenleRo.Rin.RinPlayerContracts;
using System.Reflection;
using System.Linq;

namespace FenleRo.Rin.RinDataMapper
{

    public class EAPropertiesParser
    {

        public static void PersistAttributes(IEmbeddedArtifact artifact, IRinDataSource rinDataSource)
        {
            ESDataDictionary facetsDictionary = null;

            if (rinDataSource.ItemData.ContainsKey(artifact.Id))
            {
                facetsDictionary = rinDataSource.ItemData[artifact.Id].DictionaryValue;

            }
            else
                throw new Exception(string.Format("The rindatasource does not contain the given artifact {0}." +
                    "Please add it to the datasource first before persisting its properties", artifact.Id));

            PersistAttributes(artifact, ref facetsDictionary);
            
        }


        public static void PersistAttributes(IEmbeddedArtifact artifact, ref ESDataDictionary facetsDictionary)
        {
            // The artifact's runtime type is used, so properties declared on the concrete class
            // are included, not only those on the interface.
            PropertyInfo[] properties = artifact.GetType().GetProperties();
            string name = string.Empty;
            string mediaType = string.Empty;
            foreach (PropertyInfo p in properties)
            {
                 // With inherit set to true, attributes on base-class declarations also count, and
                 // only the first FacetAttribute found is used.
                 var facet = p.GetCustomAttributes(typeof(FacetAttribute), true).FirstOrDefault() as FacetAttribute;
                 if (facet != null)
                 {
                     // A blank attribute Name falls back to the property name. A blank ValueType
                     // falls back to the type name with every "System." removed, so an Int32
                     // property gives "Int32".
                     name = !string.IsNullOrWhiteSpace(facet.Name) ? facet.Name : p.Name;
                     mediaType = !string.IsNullOrWhiteSpace(facet.ValueType) ? facet.ValueType :
                         p.PropertyType.ToString().Replace("System.", string.Empty);
                 
                     
                     object value = p.GetValue(artifact, null);
                     // The test uses ToString, so a whitespace-only string counts as empty. A
                     // non-string value whose ToString is blank also counts as empty.
                     if (facet.IsNonNullable && (value == null || string.IsNullOrWhiteSpace(value.ToString())))
                     {
                        // remove existing facet since this is empty and non nullable
                         if (facetsDictionary.ContainsKey(name))
                             facetsDictionary.Remove(name);                     
                     }
                     else
                     {
                        // ChangeType to string to make for better uniformity 
                         if (value != null && !(value is bool) && !(value is int) && !(value is double) && !(value is string))
                             value = value.ToString();
                         // Every value other than bool, int, double and string has already been
                         // turned into a string, so a float arrives here as a string.
                         DataMapperHelper.CreateFacet(name, mediaType,
                             value, ref facetsDictionary);
                     }

                 }

            }
            
        }
       
    }
}
