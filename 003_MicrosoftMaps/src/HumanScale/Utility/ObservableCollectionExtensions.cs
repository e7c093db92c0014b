using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extension and helper methods for observable collection.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds items to the ObservableCollection.
        /// </summary>
        /// <typeparam name="T">Type of the items in the list.</typeparam>
        /// <param name="observableCollection">Observable collection.</param>
        /// <param name="items">Items to add to the collection.</param>
        public static void AddRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> items)
        {
            if (observableCollection == null)
            {
                throw new ArgumentNullException("observableCollection");
                }

            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Each Add raises its own CollectionChanged notification, so N items produce N events.
            // If enumerating items throws, earlier items stay added.
            foreach (T item in items)
            {
                observableCollection.Add(item);
            }
        }
    }
}
