/*
 * Holds the collection, layout and item dictionaries for a data source. Each Set method replaces
 * the stored reference, and each property returns that same instance. SetItemData must run before
 * AddNewItem, because AddNewItem writes into ItemData.
 */
using System;
using FenleRo.Rin.ContentBrowserDataModel;
using FenleRo.Rin.RinPlayerContracts;

namespace FenleRo.Rin.RinDataMapper
{
    public class RinDataSource : IWritableRinDataSource
    {
        private ESDataDictionary _collectionData;

        private ESDataDictionary _layoutData;

        private ESDataDictionary _itemData;

        public ESDataDictionary CollectionData
        {
            get { return _collectionData; }
        }

        public ESDataDictionary LayoutData
        {
            get { return _layoutData; }
        }

        public ESDataDictionary ItemData
        {
            get { return _itemData; }
        }


        public void SetCollectionData(ESDataDictionary collectionData)
        {
            _collectionData = collectionData;
        }


        public void SetLayoutData(ESDataDictionary layoutData)
        {
            _layoutData = layoutData;
        }


        public void SetItemData(ESDataDictionary itemData)
        {
            _itemData = itemData;
        }



        public string AddNewItem(ESDataDictionary facetDictionary)
        {
            // A new Guid string becomes the item's key, and callers need the returned id to find
            // the item in ItemData later.
            string actualId = Guid.NewGuid().ToString();
            ItemData.Add(actualId, new ESDataObject(facetDictionary));
            return actualId;

        }
    }
}
