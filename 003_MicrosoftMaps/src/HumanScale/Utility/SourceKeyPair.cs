using System;

namespace Microsoft.Maps.HumanScale.Utility
{
    /// <summary>
    /// Class used to store a pair of a source and corresponding key.
    /// </summary>
    /// <typeparam name="TSource">Type of source.</typeparam>
    /// <typeparam name="TKey">Type of key for association.</typeparam>
    public class SourceKeyPair<TSource, TKey> : IEquatable<SourceKeyPair<TSource, TKey>>
    {
        /// <summary>
        /// Source.
        /// </summary>
        private TSource source;

        /// <summary>
        /// Key associated with source.
        /// </summary>
        private TKey key;

        /// <summary>
        /// Initializes a new instance of the SourceKeyPair class.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="key">Key to be associated with the source.</param>
        public SourceKeyPair(TSource source, TKey key)
        {
            // Fields are assigned only here, so the hash code stays stable while the pair is used
            // as a dictionary or set key. Both values must be non-null, since Equals and
            // GetHashCode call their members.
            this.source = source;
            this.key = key;
        }

        /// <summary>
        /// Sees if this instance corresponds to another instance of the same class.
        /// </summary>
        /// <param name="obj">Another instance of the class.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // A null or a different type gives false through the as-cast.
            return Equals(obj as SourceKeyPair<TSource, TKey>);
        }

        /// <summary>
        /// Gets the hash code of this object's state.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Equal pairs have equal hashes because Equals compares the same two fields.
            return this.source.GetHashCode() ^ this.key.GetHashCode();
        }

        /// <summary>
        /// Sees if this instance corresponds to another instance of the same class.
        /// </summary>
        /// <param name="other">Another instance of the class.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public bool Equals(SourceKeyPair<TSource, TKey> other)
        {
            return other != null && other.source.Equals(this.source) && other.key.Equals(this.key);
        }
    }
}
