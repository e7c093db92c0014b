/*
 * Holds the string constants for element and attribute names in the WXML content browser format.
 * They are grouped by root and collections, facets, identifiers, text fields, grouping and
 * ordering, filtering, and media items.
 */
using FenleRo.Rin.DataModel;
using FenleRo.Rin.RinPlayerContracts;

namespace FenleRo.Rin.RinDataMapper
{
    /// <summary>
    /// These are const values, so they are compiled into callers, and changing one requires
    /// rebuilding the assemblies that use it.
    /// </summary>
    public struct WxmlTagNames
    {
        public const string S_ROOT_TAG = "ContentBrowser";
        public const string S_RIN_ITEM_COLLECTION_TAG = "ContentCollection";
        public const string S_RIN_ITEM_TAG = "RinMedia";
        public const string S_CONTENT_LAYOUT_TAG = "ContentUI";
        public const string S_GROUPS_TAG = "Groups"; 
        public const string S_GROUP_TAG = "Group";
        public const string S_SELECTED_TEMPLATE_TAG = "SelectedTemplate";

        public const string S_FACET = "Facet";
        public const string S_NAME = "Name";
        public const string S_FACET_VALUE = "Value";
        public const string S_FACET_TYPE = "MediaType";

        /// <summary>
        /// Holds the same text as S_SRC, so either constant matches the same Src name.
        /// </summary>
        public const string S_SRC_ATTR_NAME = "Src";

        public const string S_ID_TAG = "Id";
        public const string S_MEDIAREF_ID = "MediaRefId";

        public const string S_TITLE = "Title";
        public const string S_DESCRIPTION = "Description";
        public const string S_LOCATION = "Location";

        public const string S_GROUPBY = "GroupBy";
        public const string S_ORDERBY = "OrderBy";

        public const string S_FILTERBY = "FilterBy";
        public const string S_INCLUDES = "Includes";
        public const string S_EXCLUDES = "Excludes";

        public const string S_ITEM = "Item";
        public const string S_THUMBNAIL = "ThumbnailMedia";
        public const string S_SRC = "Src";
        public const string S_LARGEMEDIA = "LargeMedia";

        /// <summary>
        /// Equal in value to S_DESCRIPTION, so both refer to Description.
        /// </summary>
        public const string S_DESC = "Description";

    }
}
