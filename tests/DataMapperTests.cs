/*
 * Checks the data mapper end to end. The factory is found in a MEF catalog of the mapper's
 * assembly and turns a media file and a layout file into a data source. That source holds
 * collection, item and layout dictionaries. Facet persistence writes the attribute-marked
 * properties of an artifact back into a data source. Media and Layout are written to a new temp
 * file for each use. Tests build data sources by hand with SetItemData before AddNewItem, and
 * check the nested ESDataDictionary shapes by key order and value.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using FenleRo.Rin.ContentBrowserDataModel;
using FenleRo.Rin.RinDataMapper;
using FenleRo.Rin.RinPlayerContracts;
using Xunit;

public class DataMapperTests
{
    /// <summary>
    /// m1 has every field plus an Int32 facet and an xml facet whose value is escaped markup. m2
    /// has only Id and Title, so missing fields can be checked to add no keys.
    /// </summary>
    const string Media = @"<ContentBrowser><ContentCollection><Title>Harbour</Title>
  <RinMedia><Id>m1</Id><Title>Lighthouse</Title><Description>Pier end</Description><Location>North</Location>
    <ThumbnailMedia Src='t1.jpg' /><LargeMedia Src='l1.jpg' />
    <Facet><Name>Year</Name><Value>1998</Value><MediaType>Int32</MediaType></Facet>
    <Facet><Name>Caption</Name><Value>&lt;b/&gt;</Value><MediaType>xml</MediaType></Facet></RinMedia>
  <RinMedia><Id>m2</Id><Title>Boats</Title></RinMedia>
</ContentCollection></ContentBrowser>";

    /// <summary>
    /// All groups and sorts but has no FilterBy. Water filters by media ids, with one include and
    /// one exclude.
    /// </summary>
    const string Layout = @"<ContentBrowser><ContentUI><SelectedTemplate>Grid</SelectedTemplate><Groups>
  <Group><Name>All</Name><GroupBy>Year</GroupBy><OrderBy>Title</OrderBy></Group>
  <Group><Name>Water</Name><FilterBy><Includes><Item><MediaRefId>m1</MediaRefId></Item></Includes>
    <Excludes><Item><MediaRefId>m2</MediaRefId></Item></Excludes></FilterBy></Group>
</Groups></ContentUI></ContentBrowser>";

    static string Write(string xml)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, xml);
        return path;
    }

    /// <summary>
    /// Title keeps its property name, Year is stored as Taken, and Author is stored as By with its
    /// own value type and marked non-nullable. NotAFacet has no Facet attribute, and Id names the
    /// item the facets go to.
    /// </summary>
    class Note : IEmbeddedArtifact
    {
        public string Id { get; set; }
        [Facet] public string Title { get; set; }
        [Facet(Name = "Taken")] public int Year { get; set; }
        [Facet(Name = "By", ValueType = "Person", IsNonNullable = true)] public string Author { get; set; }
        public string NotAFacet { get; set; }
    }

    /// <summary>
    /// Gives the source an empty item dictionary, then adds one empty item and hands back its
    /// generated key through id.
    /// </summary>
    static RinDataSource SourceWithItem(out string id)
    {
        var source = new RinDataSource();
        source.SetItemData(new ESDataDictionary());
        id = source.AddNewItem(new ESDataDictionary());
        return source;
    }

    [Fact]
    public void FactoryFoundThroughMef_MapsItemsFacetsCollectionAndGroups()
    {
        IRinDataSource data;
        using (var catalog = new AssemblyCatalog(typeof(WxmlDataMapperFactory).Assembly))
        using (var container = new CompositionContainer(catalog))
        {
            // Single fails if no export, or more than one, has this Id, so this also checks that
            // the factory is exported exactly once.
            var factory = (IRinDataMapperFactory)container.GetExportedValues<IFactory>()
                .Single(f => f.Id == "FenleRo.Rin.RinDataMapper.WxmlDataMapper");
            // The first path is the media file, the second the layout file.
            data = factory.CreateInstance(Write(Media), Write(Layout)).GetDataSource();
        }

        Assert.Equal("Harbour", data.CollectionData["Title"].StringValue);
        Assert.Equal(new[] { "m1", "m2" }, data.ItemData.Keys.ToArray());
        var m1 = data.ItemData["m1"].DictionaryValue;
        Assert.Equal("Lighthouse", m1["Title"].StringValue);
        Assert.Equal("Pier end", m1["Description"].StringValue);
        Assert.Equal("North", m1["Location"].StringValue);
        Assert.Equal("t1.jpg", m1["ThumbnailMedia"].StringValue);
        Assert.Equal("l1.jpg", m1["LargeMedia"].StringValue);
        // A typed facet stays a dictionary of Value and MediaType, while the xml facet is expected
        // as bare, unescaped text.
        Assert.Equal("1998", m1["Year"].DictionaryValue["Value"].StringValue);
        Assert.Equal("Int32", m1["Year"].DictionaryValue["MediaType"].StringValue);
        Assert.Equal("<b/>", m1["Caption"].StringValue);
        // m2 gains no keys for the fields it lacks.
        Assert.Equal(new[] { "Id", "Title" }, data.ItemData["m2"].DictionaryValue.Keys.ToArray());

        Assert.Equal("Grid", data.LayoutData["SelectedTemplate"].StringValue);
        var groups = data.LayoutData["Groups"].ListValue;
        Assert.Equal(2, groups.Count);
        Assert.Equal("Year", groups[0].DictionaryValue["GroupBy"].StringValue);
        Assert.Equal("Title", groups[0].DictionaryValue["OrderBy"].StringValue);
        // Reading FilterBy of the All group is expected to give null rather than throw.
        Assert.Null(groups[0].DictionaryValue["FilterBy"]);
        // Find picks the group by its Name entry rather than by position.
        var filter = groups.Find("Name", "Water").DictionaryValue["FilterBy"].DictionaryValue;
        Assert.Equal("m1", filter["Includes"].ListValue.Single().StringValue);
        Assert.Equal("m2", filter["Excludes"].ListValue.Single().StringValue);
    }

    [Fact]
    public void MissingOrForeignFile_FailsPlainly()
    {
        // A fresh Guid name gives a path that no file has.
        string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        // Assert.Throws matches the exact type, so a wrapped or derived exception would fail.
        Assert.Throws<FileNotFoundException>(() => new WxmlDataMapper(missing, Write(Layout)).GetDataSource());
        // The layout file is no media file: it has no ContentCollection.
        Assert.Throws<InvalidDataException>(() => new WxmlDataMapper(Write(Layout), Write(Layout)).GetDataSource());
    }

    [Fact]
    public void PersistAttributes_WritesFacetsWithNameAndTypeFallbacks()
    {
        string id;
        var source = SourceWithItem(out id);
        // NotAFacet lacks the Facet attribute, so it must not appear among the stored keys.
        EAPropertiesParser.PersistAttributes(new Note { Id = id, Title = "Dusk", Year = 2011, Author = "Ann", NotAFacet = "x" }, source);

        var item = source.ItemData[id].DictionaryValue;
        // Keys are expected in declaration order, each under its facet name.
        Assert.Equal(new[] { "Title", "Taken", "By" }, item.Keys.ToArray());
        Assert.Equal("Dusk", item["Title"].DictionaryValue["Value"].StringValue);
        // With no ValueType, the MediaType falls back to String, the property type's name.
        Assert.Equal("String", item["Title"].DictionaryValue["MediaType"].StringValue);
        // An int is stored bare, so its type shows on the value.
        Assert.Equal(2011, item["Taken"].IntegerValue);
        Assert.Equal("Int32", item["Taken"].ValueTypeString);
        // A given ValueType wins over the property type.
        Assert.Equal("Person", item["By"].DictionaryValue["MediaType"].StringValue);
    }

    [Theory]
    [InlineData(null)]
    [InlineData(" ")]
    public void PersistAttributes_EmptyNonNullableRemovesStoredFacet(string author)
    {
        string id;
        var source = SourceWithItem(out id);
        // Ann is stored first so there is a By facet to remove. Both null and a blank string count
        // as empty for the non-nullable Author.
        EAPropertiesParser.PersistAttributes(new Note { Id = id, Author = "Ann" }, source);
        EAPropertiesParser.PersistAttributes(new Note { Id = id, Author = author }, source);
        Assert.False(source.ItemData[id].DictionaryValue.ContainsKey("By"));
    }

    [Fact]
    public void PersistAttributes_ArtifactNotInDataSourceThrows()
    {
        string id;
        var source = SourceWithItem(out id);
        // Assert.Throws<Exception> needs exactly System.Exception, and the message is expected to
        // name the unknown id.
        var ex = Assert.Throws<Exception>(() => EAPropertiesParser.PersistAttributes(new Note { Id = "elsewhere", Title = "T" }, source));
        Assert.Contains("elsewhere", ex.Message);
        // Nothing is written to the existing item when the id does not match it.
        Assert.Empty(source.ItemData[id].DictionaryValue);
    }

    /// <summary>
    /// Numbers and bools are expected bare even under String. XmL still storing text bare means the
    /// xml media type is matched regardless of case.
    /// </summary>
    [Theory]
    [InlineData(3, "String")]
    [InlineData(true, "String")]
    [InlineData(2.5, "String")]
    [InlineData("<b/>", "XmL")]
    public void CreateFacet_StoresNumbersBoolsAndXmlBare(object value, string mediaType)
    {
        var facets = new ESDataDictionary();
        // CreateFacet takes the dictionary by ref, so the test reads whatever facets refers to
        // afterwards.
        DataMapperHelper.CreateFacet("F", mediaType, value, ref facets);
        Assert.Equal(value, facets["F"].Value);
    }

    [Fact]
    public void CreateFacet_WrapsOtherValuesAndOverwrites()
    {
        var facets = new ESDataDictionary();
        DataMapperHelper.CreateFacet("Kind", "String", "Boat", ref facets);
        var wrapped = facets["Kind"].DictionaryValue;
        // A wrapped facet repeats its own name, then holds the value and media type, in that key
        // order.
        Assert.Equal(new[] { "Name", "Value", "MediaType" }, wrapped.Keys.ToArray());
        Assert.Equal(new[] { "Kind", "Boat", "String" }, wrapped.Values.Select(v => v.StringValue).ToArray());

        // Writing the same name again replaces the entry rather than adding one, and an int turns
        // the wrapped facet into a bare value.
        DataMapperHelper.CreateFacet("Kind", "Int32", 4, ref facets);
        Assert.Single(facets);
        Assert.Equal(4, facets["Kind"].IntegerValue);
    }

    [Fact]
    public void AddNewItem_StoresFacetsUnderFreshGuid()
    {
        var source = new RinDataSource();
        source.SetItemData(new ESDataDictionary());
        var facets = new ESDataDictionary();
        // AddNewItem is expected to store the given dictionary itself, not a copy, under a key
        // that parses as a Guid and differs on each call.
        string first = source.AddNewItem(facets);
        string second = source.AddNewItem(new ESDataDictionary());

        Guid parsed;
        Assert.True(Guid.TryParse(first, out parsed));
        Assert.NotEqual(first, second);
        Assert.Same(facets, source.ItemData[first].DictionaryValue);
    }
}
