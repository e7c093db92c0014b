using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Extends the Collection class with additional methods.
    /// </summary>
    /// <typeparam name="T">Type of the collection items.</typeparam>
    public class Collection<T> : System.Collections.ObjectModel.Collection<T>
    {
        /// <summary>
        /// Initializes a new instance of the Collection class that is empty and has the default initial capacity.
        /// </summary>
        public Collection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Collection class as a wrapper for the specified list.
        /// </summary>
        /// <param name="list">The list that is wrapped by the new collection.</param>
        public Collection(IList<T> list) : base(list)
        {
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the Collection&lt;T&gt;.
        /// </summary>
        /// <param name="items">The collection whose elements should be added to the end of the Collection&lt;T&gt;.</param>
        public void AddRange(IEnumerable<T> items)
        {
            // Items are added one at a time through base.Add, so InsertItem overrides in derived
            // classes see each item. With the wrapping constructor, items go into the wrapped
            // list.
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            foreach (T item in items)
            {
                base.Add(item);
            }
        }
    }
}
