using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Generic sorted collection.
    /// </summary>
    /// <typeparam name="T">Type of the items in the collection.</typeparam>
    public sealed class SortedCollection<T> : IList<T>, IList where T : IComparable<T>
    {
        /// <summary>
        /// A shared zero-length buffer means empty collections allocate nothing. It is never
        /// written, because Add grows capacity first.
        /// </summary>
        private static readonly T[] emptyArray = new T[0];
        /// <summary>
        /// Slots [0, size) hold items in ascending CompareTo order; slots from size on are
        /// default(T). Items must not change their comparison result while stored, or binary
        /// searches fail.
        /// </summary>
        private T[] items;
        private int size;
        /// <summary>
        /// Incremented by every change so live enumerators can detect modification.
        /// </summary>
        private int version;

        /// <summary>
        /// Initializes a new instance of the <see cref="SortedCollection{T}"/> class.
        /// </summary>
        /// <remarks>
        /// The items will be stored in an ascending sorted order.
        /// </remarks>
        public SortedCollection()
        {
            items = emptyArray;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortedCollection{T}"/> class with a given capacity.
        /// </summary>
        /// <param name="capacity">Collection capacity.</param>
        /// <remarks>
        /// The items will be stored in an ascending sorted order.
        /// </remarks>
        public SortedCollection(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }
            items = new T[capacity];
        }

        /// <summary>
        /// Adds an item into the collection.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void Add(T item)
        {
            // Grow before shifting so there is room for one more slot.
            if (size == items.Length)
            {
                EnsureCapacity(size + 1);
            }

            // binary search
            int pos = Array.BinarySearch(items, 0, size, item);
            // BinarySearch returns the complement of the insertion point when the item is absent.
            // Example: items 1, 3, 5 and item 4 give ~2, so 5 shifts to index 3 and 4 goes to
            // index 2. Duplicates are allowed and go to the index of whichever equal item the
            // search found.
            if (pos < 0)
            {
                pos = ~pos;
            }

            // Shifts the tail right by one. Copies nothing when inserting at the end.
            Array.Copy(items, pos, items, pos + 1, size - pos);
            items[pos] = item;
            size++;
            version++;
        }

        /// <summary>
        /// Adds several items from an enumerable.
        /// </summary>
        /// <param name="items">Enumerable to add the elements from.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "items")]
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            foreach (T item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Tells whether the item is in the collection.
        /// </summary>
        /// <param name="item">Item to locate in the collection.</param>
        /// <returns>True, if the item is in the collection, false otherwise.</returns>
        public bool Contains(T item)
        {
            // Here a match means CompareTo returns 0, not Equals.
            return Array.BinarySearch(items, 0, size, item) >= 0;
        }

        /// <summary>
        /// Removes an item from collection.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns>True, if the item was removed, false if it was not in the collection.</returns>
        public bool Remove(T item)
        {
            // With duplicates, only one matching item is removed: whichever one the search finds.
            int pos = Array.BinarySearch(items, 0, size, item);
            if (pos >= 0)
            {
                RemoveAt(pos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes an item from collection.
        /// </summary>
        /// <param name="index">Index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= size)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            // Shift the remaining items in the collection.
            size--;
            // size was already decremented, so size - index is the count of items after the
            // removed one.
            if (index < size)
            {
                Array.Copy(items, index + 1, items, index, size - index);
            }

            // Free the unreferenced object.
            items[size] = default(T);
            version++;
        }

        /// <summary>
        /// Gets the item at a specified index.
        /// </summary>
        /// <param name="index">Index of the item in the collection.</param>
        /// <returns>The item requested.</returns>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= size)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return items[index];
            }
            set
            {
                // Assigning by index could break the sort order, so items enter only through Add.
                throw new InvalidOperationException("Must call Add() to insert items");
            }
        }

        /// <summary>
        /// Determines the index of a specified item in the collection.
        /// </summary>
        /// <param name="item">Item to locate.</param>
        /// <returns>The index of the item, -1 if not found.</returns>
        public int IndexOf(T item)
        {
            // With duplicates, the returned index may be any of the equal items, not necessarily
            // the first.
            int position = Array.BinarySearch(items, 0, size, item);
            if (position < 0)
            {
                return -1;
            }
            return position;
        }

        /// <summary>
        /// Gets a count of the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return size;
            }
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            if (size > 0)
            {
                Array.Clear(items, 0, size);
                size = 0;
            }
            // The version changes even when the collection was already empty, so enumerators fail
            // after any Clear.
            version++;
        }

        /// <summary>
        /// Transforms the collection to an array.
        /// </summary>
        /// <returns>Array of the items.</returns>
        public T[] ToArray()
        {
            // Returns a copy; later changes to the collection do not affect it.
            T[] destination = new T[size];
            Array.Copy(items, 0, destination, 0, size);
            return destination;
        }

        /// <summary>
        /// Gets or sets the collection's capacity.
        /// </summary>
        public int Capacity
        {
            get
            {
                return items.Length;
            }
            set
            {
                if (value != items.Length)
                {
                    // Shrinking below Count would drop items.
                    if (value < size)
                    {
                        throw new ArgumentOutOfRangeException("value");
                    }

                    if (value > 0)
                    {
                        T[] destinationArray = new T[value];
                        if (size > 0)
                        {
                            Array.Copy(items, 0, destinationArray, 0, size);
                        }
                        items = destinationArray;
                    }
                    else
                    {
                        // A capacity of zero reuses the shared empty array.
                        items = emptyArray;
                    }
                }
            }
        }

        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        /// <returns>Enumerator over the items.</returns>
        public Enumerator<T> GetEnumerator()
        {
            return new SortedCollection<T>.Enumerator<T>(this);
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Enumerator for the iteration of the collection.
        /// </summary>
        /// <typeparam name="TEnum">Type of the items.</typeparam>
        [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
        public struct Enumerator<TEnum> : IEnumerator<TEnum> where TEnum : IComparable<TEnum>
        {
            private SortedCollection<TEnum> list;
            private int index;
            private int version;
            private TEnum current;

            /// <summary>
            /// Captures the collection's version, so any later change makes MoveNext and Reset
            /// throw. Being a struct, each copy keeps its own position.
            /// </summary>
            internal Enumerator(SortedCollection<TEnum> list)
            {
                this.list = list;
                this.index = 0;
                version = list.version;
                current = default(TEnum);
            }

            /// <summary>
            /// Dispose for released resources.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// Moves the enumerator to the next item.
            /// </summary>
            /// <returns>True, if successful, false otherwise.</returns>
            public bool MoveNext()
            {
                if (version != list.version)
                {
                    throw new InvalidOperationException("Collection changed");
                }

                if (index < list.size)
                {
                    current = list.items[index];
                    index++;
                    return true;
                }

                // size + 1 marks the end state, which the non-generic Current uses to reject
                // access.
                index = list.size + 1;
                current = default(TEnum);
                return false;
            }

            void System.Collections.IEnumerator.Reset()
            {
                if (version != list.version)
                {
                    throw new InvalidOperationException("Collection changed");
                }

                index = 0;
                current = default(TEnum);
            }

            /// <summary>
            /// Gets the current item.
            /// </summary>
            public TEnum Current
            {
                get
                {
                    return current;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    // Index 0 means before the first item and size + 1 means past the end. The
                    // generic Current returns default(TEnum) in both cases instead of throwing.
                    if (index == 0 || index == list.size + 1)
                    {
                        throw new InvalidOperationException("No current element");
                    }
                    return Current;
                }
            }
        }


        #region Interface Support
        /// <summary>
        /// Copies the items of the collection to an array.
        /// </summary>
        /// <param name="array">Destination array.</param>
        /// <param name="arrayIndex">Index in the destination array to start copying at.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies only the stored items, in sorted order. array must have room for Count items
            // starting at arrayIndex.
            Array.Copy(this.items, 0, array, arrayIndex, this.size);
        }

        /// <summary>
        /// Determine the array has the proper capacity for the index.
        /// </summary>
        /// <param name="min">Minimum capacity required.</param>
        private void EnsureCapacity(int min)
        {
            if (this.items.Length < min)
            {
                // Capacity doubles starting at 4 (0, 4, 8, 16), or jumps straight to min when
                // doubling is not enough.
                int newCapacity = (this.items.Length == 0) ? 4 : (this.items.Length * 2);
                if (newCapacity < min)
                {
                    newCapacity = min;
                }
                Capacity = newCapacity;
            }
        }


        #region IEnumerable<T>

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new SortedCollection<T>.Enumerator<T>(this);
        }
        #endregion

        #region ICollection<T>

        void System.Collections.ICollection.CopyTo(Array array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new SortedCollection<T>.Enumerator<T>(this);
        }

        #endregion

        #region IList

        int System.Collections.IList.Add(object item)
        {
            // The non-generic members taking object are not supported; use the typed members
            // instead.
            throw new NotSupportedException();
        }

        bool System.Collections.IList.Contains(object item)
        {
            throw new NotSupportedException();
        }

        int System.Collections.IList.IndexOf(object item)
        {
            throw new NotSupportedException();
        }

        void System.Collections.IList.Insert(int index, object item)
        {
            throw new NotSupportedException();
        }

        void System.Collections.IList.Remove(object item)
        {
            throw new NotSupportedException();
        }

        bool System.Collections.IList.IsFixedSize
        {
            get { return false; }
        }

        object System.Collections.IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region ICollection

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return false; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { return null; }
        }
        #endregion

        #region IList<T>
        void System.Collections.Generic.IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        #endregion
        #endregion
    }
}
