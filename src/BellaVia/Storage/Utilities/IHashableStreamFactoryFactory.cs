using System;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Factory for creating instances of IHashableStreamFactory
    /// </summary>
    public interface IHashableStreamFactoryFactory
    {
        /// <summary>
        /// Returns an instance of IHashableStreamFactory
        /// </summary>
        /// <param name="hashAlgorithmIdentifier">The id of the hash Algorithm</param>
        IHashableStreamFactory Create(Guid hashAlgorithmIdentifier);
    }
}
