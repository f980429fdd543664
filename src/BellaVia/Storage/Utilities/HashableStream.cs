using System;
using System.IO;
using BellaVia.Storage.Properties;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Common helpers for working with a Stream AND calculate the MD5Hash for the bytes read or written from or to the dispatched stream.
    /// </summary>
    public abstract class HashableStream : Stream
    {
        /// <summary>
        /// Starts the MD5Hash-Generation.
        /// </summary>
        public abstract void StartHash();

        /// <summary>
        /// Stops the MD5Hash-Generation.
        /// </summary>
        /// <returns>Returns the MD5Hash for the bytes written so far.</returns>
        /// <exception cref="InvalidOperationException">if <see cref="StartHash"/> was never called.</exception>
        public abstract byte[] StopHash();
    }
}
