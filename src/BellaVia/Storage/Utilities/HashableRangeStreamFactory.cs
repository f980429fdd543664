namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Implementation of BellaVia.Storage.HashableRangeStreamFactory.
    /// </summary>
    public class HashableRangeStreamFactory : IHashableRangeStreamFactory
    {
        /// <summary>
        /// Create a range hashable stream.
        /// </summary>
        /// <param name="stream">Existing hashable stream.</param>
        /// <returns>New hashable range stream.</returns>
        public HashableRangeStream Create(HashableStream stream)
        {
            // Wraps an existing hashable stream, so hashing and range limits can be used together
            // on the same data.
            return new HashableRangeStreamImpl(stream);
        }
    }
}
