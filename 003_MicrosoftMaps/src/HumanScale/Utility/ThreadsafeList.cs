using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// A threadsafe, generic, linear list.
    /// </summary>
    /// <typeparam name="T">The type of item stored in the list.</typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Threadsafe")]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class ThreadsafeList<T> : IList<T>, IList
    {
        /// <summary>
        /// The inner list also serves as the lock object, so every member that locks uses this same
        /// monitor.
        /// </summary>
        private List<T> list;

        /// <summary>
        /// Initializes a new instance of the ThreadsafeList class.
        /// </summary>
        public ThreadsafeList()
        {
            this.list = new List<T>();
        }

        /// <summary>
        /// Initializes a new instance of the ThreadsafeList class with an initial capacity.
        /// </summary>
        /// <param name="capacity">The capacity assigned to the new list.</param>
        public ThreadsafeList(int capacity)
        {
            // List<T> throws ArgumentOutOfRangeException for a negative capacity.
            this.list = new List<T>(capacity);
        }

        /// <summary>
        /// The capacity, or size, of the list.
        /// </summary>
        public int Capacity
        {
            get
            {
                return this.list.Capacity;
            }

            set
            {
                lock (this.list)
                {
                    this.list.Capacity = value;
                }
            }
        }

        /// <summary>
        /// The number of items stored in the list.
        /// </summary>
        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the value at the given index.
        /// </summary>
        /// <param name="index">The index of the list item to get or set.</param>
        /// <returns>The value of the item at the index.</returns>
        public T this[int index]
        {
            get
            {
                // The indexer locks even for a single read, so it cannot see the list partway
                // through a resize by another thread.
                lock (this.list)
                {
                    return this.list[index];
                }
            }

            set
            {
                lock (this.list)
                {
                    this.list[index] = value;
                }
            }
        }

        /// <summary>
        /// Adds an object to the end of the list.
        /// </summary>
        /// <param name="item">The object added to the list.</param>
        public void Add(T item)
        {
            lock (this.list)
            {
                this.list.Add(item);
            }
        }

        /// <summary>
        /// Adds all of the items in the specified enumerable collection to the list.
        /// </summary>
        /// <param name="collection">The enumerable collection of items to add to the end of this list.</param>
        /// <remarks>
        /// Items are added to the list in the order that they are enumerated within the enumerable collection.
        /// </remarks>
        public void AddRange(IEnumerable<T> collection)
        {
            lock (this.list)
            {
                // The source collection is enumerated while the lock is held, so other threads
                // wait until every item has been appended.
                this.list.AddRange(collection);
            }
        }

        /// <summary>
        /// Returns a read-only wrapper for the current collection.
        /// </summary>
        /// <returns>A read-only wrapper reference for the current collection.</returns>
        public ReadOnlyCollection<T> AsReadOnly()
        {
            // The wrapper sits on the same inner list, so it shows later changes instead of
            // copying the items.
            lock (this.list)
            {
                return this.list.AsReadOnly();
            }
        }

        /// <summary>
        /// Searches the entire sorted list for an element using the default comparer and returns the zero-based index of the element.
        /// </summary>
        /// <param name="item">The item to locate. The value can be null.</param>
        /// <returns>
        /// The zero-based index of item in the sorted list, if item is found;
        /// otherwise, a negative number that is the bitwise complement of the index of the next element that is larger
        /// than item or, if there is no larger element, the bitwise complement of Count.
        /// </returns>
        public int BinarySearch(T item)
        {
            // The result is meaningful only if the list is already sorted by the default comparer.
            // The lock does not keep it sorted between calls.
            lock (this.list)
            {
                return this.list.BinarySearch(item);
            }
        }

        /// <summary>
        /// Searches the entire sorted list for an element using the specified comparer and returns the zero-based index of the element.
        /// </summary>
        /// <param name="item">The object to locate. The value can be null.</param>
        /// <param name="comparer">The IComparer implementation to use when comparing elements, or null to use the default comparer Default.</param>
        /// <returns>
        /// The zero-based index of item in the sorted list, if item is found;
        /// otherwise, a negative number that is the bitwise complement of the index of the next element that is larger
        /// than item or, if there is no larger element, the bitwise complement of Count.
        /// </returns>
        public int BinarySearch(T item, IComparer<T> comparer)
        {
            lock (this.list)
            {
                return this.list.BinarySearch(item, comparer);
            }
        }

        /// <summary>
        /// Searches a range of elements in the sorted list for an element using the specified comparer and returns the zero-based index of the element.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to search.</param>
        /// <param name="count">The length of the range to search.</param>
        /// <param name="item">The object to locate. The value can be null.</param>
        /// <param name="comparer">The IComparer implementation to use when comparing elements.</param>
        /// <returns>
        /// The zero-based index of item in the sorted list, if item is found;
        /// otherwise, a negative number that is the bitwise complement of the index of the next element that is larger
        /// than item or, if there is no larger element, the bitwise complement of Count.
        /// </returns>
        public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
        {
            // Index and count must describe a valid range of the list, or List<T> throws.
            lock (this.list)
            {
                return this.list.BinarySearch(index, count, item, comparer);
            }
        }

        /// <summary>
        /// Removes all elements from the list.
        /// </summary>
        public void Clear()
        {
            lock (this.list)
            {
                this.list.Clear();
            }
        }

        /// <summary>
        /// Determines whether an element is in the list.
        /// </summary>
        /// <param name="item">The object to locate in the list. The value can be null.</param>
        /// <returns>true if item is found in the list; otherwise, false.</returns>
        public bool Contains(T item)
        {
            lock (this.list)
            {
                return this.list.Contains(item);
            }
        }

        /// <summary>
        /// Copies the entire list to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from list.</param>
        public void CopyTo(T[] array)
        {
            lock (this.list)
            {
                this.list.CopyTo(array);
            }
        }

        /// <summary>
        /// Copies the entire list to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from list.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (this.list)
            {
                this.list.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Copies a range of elements from the list to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="index">The zero-based index in the source list at which copying begins.</param>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from list.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        /// <param name="count">The number of elements to copy.</param>
        public void CopyTo(int index, T[] array, int arrayIndex, int count)
        {
            lock (this.list)
            {
                this.list.CopyTo(index, array, arrayIndex, count);
            }
        }

        /// <summary>
        /// Performs the specified action on each element of the list.
        /// </summary>
        /// <param name="action">The Action delegate to perform on each element of the list.</param>
        public void ForEach(Action<T> action)
        {
            // The action runs while the lock is held. Other threads block until every element has
            // been visited. Monitor locks are reentrant, so the same thread can still call into
            // this list from the action.
            lock (this.list)
            {
                this.list.ForEach(action);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a copy of the items in the list.
        /// Snapshot iteration allows for threadsafe iteration of the list.
        /// </summary>
        /// <returns>An enumerator that represents a snapshot of the items in the list at the time of this call.</returns>
        public Enumerator GetEnumerator()
        {
            // The items are copied to an array under the lock, and enumeration then walks the
            // copy. Iteration needs no lock, and changes made during a foreach never reach the
            // enumerator.
            lock (this.list)
            {
                return new Enumerator(this.list.ToArray());
            }
        }

        // Explicit interface implementations

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // This gives generic callers the same snapshot enumeration as the public method.
            lock (this.list)
            {
                return new Enumerator(this.list.ToArray());
            }
        }

        /// <summary>
        /// The cast reaches the non-generic CopyTo, which accepts an untyped Array.
        /// </summary>
        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            lock (this.list)
            {
                ((ICollection)this.list).CopyTo(array, arrayIndex);
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return ((ICollection)this.list).SyncRoot;
            }
        }

        /// <summary>
        /// This returns the boxed snapshot enumerator, so non-generic foreach also iterates a copy.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// List&lt;T&gt; rejects an item that is not a T with ArgumentException. It returns the
        /// index at which the item was added.
        /// </summary>
        int IList.Add(object item)
        {
            lock (this.list)
            {
                return ((IList)this.list).Add(item);
            }
        }

        bool IList.Contains(object item)
        {
            lock (this.list)
            {
                return ((IList)this.list).Contains(item);
            }
        }

        int IList.IndexOf(object item)
        {
            lock (this.list)
            {
                return ((IList)this.list).IndexOf(item);
            }
        }

        void IList.Insert(int index, object item)
        {
            lock (this.list)
            {
                ((IList)this.list).Insert(index, item);
            }
        }

        void IList.Remove(object item)
        {
            lock (this.list)
            {
                ((IList)this.list).Remove(item);
            }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get
            {
                // This goes through the typed indexer, which takes the lock itself.
                return this[index];
            }

            set
            {
                lock (this.list)
                {
                    ((IList)this.list)[index] = value;
                }
            }
        }

        /// <summary>
        /// GetRange returns a new list holding the selected elements, so changes to that list do
        /// not affect this one.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<T> GetRange(int index, int count)
        {
            lock (this.list)
            {
                return this.list.GetRange(index, count);
            }
        }

        public int IndexOf(T item)
        {
            lock (this.list)
            {
                return this.list.IndexOf(item);
            }
        }

        /// <summary>
        /// The search runs from index to the end of the list.
        /// </summary>
        public int IndexOf(T item, int index)
        {
            lock (this.list)
            {
                return this.list.IndexOf(item, index);
            }
        }

        public int IndexOf(T item, int index, int count)
        {
            lock (this.list)
            {
                return this.list.IndexOf(item, index, count);
            }
        }

        /// <summary>
        /// Inserts an element into the list at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert. The value can be null.</param>
        public void Insert(int index, T item)
        {
            lock (this.list)
            {
                this.list.Insert(index, item);
            }
        }

        /// <summary>
        /// Inserts the elements of a collection into the list at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the new elements should be inserted.</param>
        /// <param name="collection">The collection whose elements should be inserted into the list.</param>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            lock (this.list)
            {
                this.list.InsertRange(index, collection);
            }
        }

        /// <summary>
        /// Returns the index of the last occurrence of a value in the list.
        /// </summary>
        /// <param name="item">The value the search for.</param>
        /// <returns>The zero-based index of the last occurrence of item.</returns>
        public int LastIndexOf(T item)
        {
            lock (this.list)
            {
                return this.list.LastIndexOf(item);
            }
        }

        /// <summary>
        /// Returns the index of the last occurrence of a value in the list.
        /// </summary>
        /// <param name="item">The value to search for.</param>
        /// <param name="index">The zero-based index at which the backward search starts.</param>
        /// <returns>The zero-based index of the last occurrence of item.</returns>
        public int LastIndexOf(T item, int index)
        {
            // The search runs backward from index toward the start of the list.
            lock (this.list)
            {
                return this.list.LastIndexOf(item, index);
            }
        }

        /// <summary>
        /// Returns the index of the last occurrence of a value in the list.
        /// </summary>
        /// <param name="item">The value to search for.</param>
        /// <param name="index">The zero-based index at which the backward search starts.</param>
        /// <param name="count">The number of elements in the section to search.</param>
        /// <returns>The zero-based index of the last occurrence of item.</returns>
        public int LastIndexOf(T item, int index, int count)
        {
            lock (this.list)
            {
                return this.list.LastIndexOf(item, index, count);
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the list.
        /// </summary>
        /// <param name="item">The object to remove from the list. The value can be null.</param>
        /// <returns>true if item is successfully removed; otherwise, false.</returns>
        public bool Remove(T item)
        {
            lock (this.list)
            {
                return this.list.Remove(item);
            }
        }

        /// <summary>
        /// Removes the element at the specified index of the list.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            lock (this.list)
            {
                this.list.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes a range of elements from the list.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            lock (this.list)
            {
                this.list.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// Reverses the order of the items in the list.
        /// </summary>
        public void Reverse()
        {
            lock (this.list)
            {
                this.list.Reverse();
            }
        }

        /// <summary>
        /// Reverses the elements in a range of the list.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to reverse.</param>
        /// <param name="count">The number of elements in the range to reverse.</param>
        public void Reverse(int index, int count)
        {
            lock (this.list)
            {
                this.list.Reverse(index, count);
            }
        }

        /// <summary>
        /// Sorts the list.
        /// </summary>
        public void Sort()
        {
            lock (this.list)
            {
                this.list.Sort();
            }
        }

        /// <summary>
        /// Sorts the list using the specified comparer.
        /// </summary>
        /// <param name="comparison">The comparison delegate defining the sorting algorithm.</param>
        public void Sort(Comparison<T> comparison)
        {
            lock (this.list)
            {
                this.list.Sort(comparison);
            }
        }

        /// <summary>
        /// Sorts the elements in a range of the list using the specified comparer.
        /// </summary>
        /// <param name="comparer">The comparer implementation to use when comparing the elements of the list.</param>
        public void Sort(IComparer<T> comparer)
        {
            lock (this.list)
            {
                this.list.Sort(comparer);
            }
        }

        /// <summary>
        /// Sorts the elements in a range of the list using the specified comparer.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to sort.</param>
        /// <param name="count">The length of the range to sort.</param>
        /// <param name="comparer">The comparer implementation to use when comparing the elements of the list.</param>
        public void Sort(int index, int count, IComparer<T> comparer)
        {
            lock (this.list)
            {
                // Only the elements from index to index + count - 1 are sorted. The rest keep
                // their order.
                this.list.Sort(index, count, comparer);
            }
        }

        /// <summary>
        /// Returns an array of elements that is a snapshot of the elements in the list.
        /// </summary>
        /// <returns>An array of elements that is a snapshot of the elements in the list at the time of this call.</returns>
        public T[] ToArray()
        {
            lock (this.list)
            {
                return this.list.ToArray();
            }
        }

        /// <summary>
        /// Sets the capacity of the list, removing any unused items.
        /// </summary>
        public void TrimExcess()
        {
            lock (this.list)
            {
                this.list.TrimExcess();
            }
        }

        /// <summary>
        /// Supports a simplistic enumeration of items stored within a ThreadsafeList.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
        public struct Enumerator : IEnumerator<T>
        {
            /// <summary>
            /// This is the snapshot taken when the enumerator was created. It is never refreshed.
            /// </summary>
            private T[] items;
            private int index;

            /// <summary>
            /// Initializes a new instance of the Enumerator struct.
            /// </summary>
            /// <param name="items">The array of items to enumerate.</param>
            internal Enumerator(T[] items)
            {
                // Starting at -1 puts the enumerator before the first item, so the first MoveNext
                // lands on index 0.
                this.index = -1;
                this.items = items;
            }

            /// <summary>
            /// There is nothing to release, because the enumerator holds only an array and holds no
            /// lock.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// Gets the current item in the enumeration. May cause an exception if MoveNext has not been previously called.
            /// </summary>
            public T Current
            {
                get
                {
                    // Reading Current before MoveNext, or after MoveNext has returned false,
                    // indexes outside the array and throws.
                    return this.items[this.index];
                }
            }

            /// <summary>
            /// Moves this instance to the next position in the enumerator.
            /// </summary>
            /// <returns>True if the items contain another item. False if the items are exhausted and a new enumerator is needed.</returns>
            public bool MoveNext()
            {
                // Each call advances the index, even past the end. MoveNext keeps returning false
                // once the items are exhausted.
                this.index++;

                return this.index < this.items.Length;
            }

            void IEnumerator.Reset()
            {
                // Reset rewinds over the same snapshot, so it does not pick up changes made to the
                // list since the enumerator was created.
                this.index = -1;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }
        }
    }
}
