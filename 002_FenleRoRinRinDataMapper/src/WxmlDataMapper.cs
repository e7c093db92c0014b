using System.IO;
using System.Linq;
using System.Xml.Linq;
using FenleRo.Rin.ContentBrowserDataModel;
using FenleRo.Rin.RinPlayerContracts;

namespace FenleRo.Rin.RinDataMapper
{
    /// <summary>
    /// Maps the content browser XML into a RinDataSource. The media file holds
    /// ContentBrowser/ContentCollection with a RinMedia element per item; the layout file holds
    /// ContentBrowser/ContentUI with the SelectedTemplate and the Groups. Every value is the text of
    /// a child element, except Src, an attribute of ThumbnailMedia and LargeMedia.
    /// </summary>
    public class WxmlDataMapper : IRinDataMapper
    {
        private readonly string _mediaFileUri;

        private readonly string _layoutUri;

        private RinDataSource _dataSource;

        public WxmlDataMapper(string mediaFileUri, string layoutUri)
        {
            _mediaFileUri = mediaFileUri;
            _layoutUri = layoutUri;
        }

        /// <summary>
        /// Reads both files on the first call; a file that is missing or not content browser XML
        /// throws here.
        /// </summary>
        public IRinDataSource GetDataSource()
        {
            if (_dataSource == null)
            {
                XElement collection = LoadSection(_mediaFileUri, WxmlTagNames.S_RIN_ITEM_COLLECTION_TAG);
                XElement layout = LoadSection(_layoutUri, WxmlTagNames.S_CONTENT_LAYOUT_TAG);

                var dataSource = new RinDataSource();
                dataSource.SetCollectionData(MapCollection(collection));
                dataSource.SetItemData(MapItems(collection));
                dataSource.SetLayoutData(MapLayout(layout));
                _dataSource = dataSource;
            }
            return _dataSource;
        }

        private static XElement LoadSection(string uri, string sectionTag)
        {
            XElement section = XDocument.Load(uri).Elements(WxmlTagNames.S_ROOT_TAG).Elements(sectionTag).FirstOrDefault();
            if (section == null)
                throw new InvalidDataException(string.Format("{0} has no {1}/{2} element.",
                    uri, WxmlTagNames.S_ROOT_TAG, sectionTag));
            return section;
        }

        private static ESDataDictionary MapCollection(XElement collection)
        {
            var collectionData = new ESDataDictionary();
            CopyText(collection, collectionData, WxmlTagNames.S_ID_TAG, WxmlTagNames.S_TITLE, WxmlTagNames.S_DESCRIPTION);
            return collectionData;
        }

        /// <summary>
        /// An entry per RinMedia keyed by its Id, holding its texts, its media sources and its facets
        /// side by side; a repeated Id throws.
        /// </summary>
        private static ESDataDictionary MapItems(XElement collection)
        {
            var itemData = new ESDataDictionary();
            foreach (XElement media in collection.Elements(WxmlTagNames.S_RIN_ITEM_TAG))
            {
                var item = new ESDataDictionary();
                CopyText(media, item, WxmlTagNames.S_ID_TAG, WxmlTagNames.S_TITLE, WxmlTagNames.S_DESCRIPTION, WxmlTagNames.S_LOCATION);
                foreach (string sourceTag in new[] { WxmlTagNames.S_THUMBNAIL, WxmlTagNames.S_LARGEMEDIA })
                {
                    XElement source = media.Element(sourceTag);
                    if (source != null)
                        item.Add(sourceTag, new ESDataObject((string)source.Attribute(WxmlTagNames.S_SRC_ATTR_NAME)));
                }
                foreach (XElement facet in media.Elements(WxmlTagNames.S_FACET))
                {
                    DataMapperHelper.CreateFacet((string)facet.Element(WxmlTagNames.S_NAME),
                        (string)facet.Element(WxmlTagNames.S_FACET_TYPE),
                        (string)facet.Element(WxmlTagNames.S_FACET_VALUE), ref item);
                }
                itemData.Add((string)media.Element(WxmlTagNames.S_ID_TAG), new ESDataObject(item));
            }
            return itemData;
        }

        /// <summary>
        /// The selected template and a list of groups, each with its name, group-by and order-by and
        /// a filter whose Includes and Excludes list the MediaRefIds of their Items.
        /// </summary>
        private static ESDataDictionary MapLayout(XElement layout)
        {
            var layoutData = new ESDataDictionary();
            CopyText(layout, layoutData, WxmlTagNames.S_SELECTED_TEMPLATE_TAG);

            var groups = new ESDataList();
            foreach (XElement group in layout.Elements(WxmlTagNames.S_GROUPS_TAG).Elements(WxmlTagNames.S_GROUP_TAG))
            {
                var groupData = new ESDataDictionary();
                CopyText(group, groupData, WxmlTagNames.S_NAME, WxmlTagNames.S_GROUPBY, WxmlTagNames.S_ORDERBY);
                XElement filter = group.Element(WxmlTagNames.S_FILTERBY);
                if (filter != null)
                {
                    var filterData = new ESDataDictionary();
                    foreach (string listTag in new[] { WxmlTagNames.S_INCLUDES, WxmlTagNames.S_EXCLUDES })
                    {
                        filterData.Add(listTag, new ESDataObject(new ESDataList(
                            filter.Elements(listTag).Elements(WxmlTagNames.S_ITEM).Elements(WxmlTagNames.S_MEDIAREF_ID)
                                .Select(id => new ESDataObject(id.Value)))));
                    }
                    groupData.Add(WxmlTagNames.S_FILTERBY, new ESDataObject(filterData));
                }
                groups.Add(new ESDataObject(groupData));
            }
            layoutData.Add(WxmlTagNames.S_GROUPS_TAG, new ESDataObject(groups));
            return layoutData;
        }

        /// <summary>Copies the text of each named child element that is present, under its name.</summary>
        private static void CopyText(XElement parent, ESDataDictionary target, params string[] tags)
        {
            foreach (string tag in tags)
            {
                XElement element = parent.Element(tag);
                if (element != null)
                    target.Add(tag, new ESDataObject(element.Value));
            }
        }
    }
}
