using System;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Implementation of IHashableStreamFactoryFactory.
    /// </summary>
    public class HashableStreamFactoryFactory : IHashableStreamFactoryFactory
    {
        /// <summary>
        /// Returns the factory for the given hash algorithm.
        /// </summary>
        /// <param name="hashAlgorithmIdentifier">The id of the hash algorithm.</param>
        /// <exception cref="ArgumentException">if the algorithm is unknown.</exception>
        public IHashableStreamFactory Create(Guid hashAlgorithmIdentifier)
        {
            if (HashableStream_HashID.HashID_CRC32 == hashAlgorithmIdentifier)
            {
                return new HashableStreamFactoryCRC32();
            }
            throw new ArgumentException(hashAlgorithmIdentifier.ToString(), "hashAlgorithmIdentifier");
        }
    }
}
