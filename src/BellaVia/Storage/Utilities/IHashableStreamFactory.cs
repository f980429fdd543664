using System;
using System.IO;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Factory for <see cref="HashableStream"/>
    /// </summary>
    public interface IHashableStreamFactory
    {
        /// <summary>
        /// Creates a new instance of <see cref="HashableStream"/> However, it might return null with certain implementations, if the operation is not supported.
        /// </summary>
        /// <param name="stream">Underlying stream</param>
        /// <returns>Returns a hash stream</returns>
        HashableStream Create(Stream stream);

        ///<summary>
        /// the id of the hashing algorithm
        ///</summary>
        // ReSharper disable InconsistentNaming
        Guid HashAlgorithmIdentifier { get; }
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Descriptive name of the hash algorithm
        /// </summary>
        string HashAlgorithmDescription { get; }

        ///<summary>
        /// An integer value indicating the hash size in bytes
        ///</summary>
        int HashSizeValue { get; }
    }
}
