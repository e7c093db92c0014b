// Stand-in for the player's data-mapper contracts (FenleRo.Rin.RinPlayerContracts): the interfaces and
// attribute that the data-mapper plug-in and its host call, nothing more.
using System;
using FenleRo.Rin.ContentBrowserDataModel;

namespace FenleRo.Rin.RinPlayerContracts
{
    /// <summary>What a plug-in factory exports; the player picks a factory by its Id.</summary>
    public interface IFactory
    {
        string Id { get; }
    }

    public interface IRinDataMapperFactory
    {
        IRinDataMapper CreateInstance(string mediaFileUri, string layoutUri);
    }

    public interface IRinDataMapper
    {
        /// <summary>The data source mapped from the media and layout files.</summary>
        IRinDataSource GetDataSource();
    }

    public interface IRinDataSource
    {
        ESDataDictionary CollectionData { get; }
        ESDataDictionary LayoutData { get; }
        ESDataDictionary ItemData { get; }
    }

    public interface IWritableRinDataSource : IRinDataSource
    {
        /// <summary>Adds an item holding the given facets and returns its new id.</summary>
        string AddNewItem(ESDataDictionary facetDictionary);
    }

    public interface IEmbeddedArtifact
    {
        string Id { get; }
    }

    /// <summary>Marks a property of an artifact that is persisted as a facet.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FacetAttribute : Attribute
    {
        public string Name { get; set; }
        public string ValueType { get; set; }
        public bool IsNonNullable { get; set; }
    }
}
