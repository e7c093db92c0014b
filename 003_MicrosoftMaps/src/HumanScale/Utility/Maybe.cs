using System;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// A wrapper whose implicit cast to its value is safe on a null instance.
    /// </summary>
    /// <remarks>
    /// Casting a null Maybe instance yields the default value instead of throwing a NullReferenceException.
    /// </remarks>
    /// <typeparam name="T">The type of value to monadically cast to.</typeparam>
    public class Maybe<T> where T : class
    {
        /// <summary>
        /// The value stored in this instance.
        /// </summary>
        private T value;

        /// <summary>
        /// Initializes a new instance of the Maybe class.
        /// </summary>
        /// <param name="value">The value argument for which this instance stands.</param>
        internal Maybe(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// Indicates the value of a Maybe instance of this type.
        /// </summary>
        /// <param name="maybe">The Maybe instance to retrieve the value of.</param>
        /// <returns>The value of the Maybe instance.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates")]
        public static implicit operator T(Maybe<T> maybe)
        {
            // A null Maybe casts to default(T), which is null because T is a reference type.
            if (maybe != null)
            {
                return maybe.value;
            }
            else
            {
                return default(T);
            }
        }
    }

    /// <summary>
    /// Supports Maybe creation for helper class methods.
    /// </summary>
    public static class Maybe
    {
        /// <summary>
        /// Creates a Maybe instance for the input value.
        /// </summary>
        /// <typeparam name="T">The type of value to create a Maybe type for.</typeparam>
        /// <param name="value">The value to create the Maybe instance for.</param>
        /// <returns>The Maybe instance created for the value.</returns>
        public static Maybe<T> From<T>(T value) where T : class
        {
            // A null value is accepted, and its Maybe also casts back to null.
            return new Maybe<T>(value);
        }
    }
}
