using System;
using System.IO;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Common helpers for working with a RangeStream
    /// </summary>
    public abstract class RangeStream : Stream
    {
        /// <summary>
        /// Sets the range for every read operation done on this instance.
        /// </summary>
        /// <param name="rangeLength">Must be greater or equal to 0. Specifies how many bytes to read.</param>
        /// <exception cref="ArgumentException">if the <paramref name="rangeLength"/> parameter is less than 0</exception>
        public abstract void SetReadRange(long rangeLength);

        /// <summary>
        /// Clears the read range and makes all read and write operations available for the whole stream.
        /// </summary>
        public abstract void ClearReadRange();

        /// <summary>
        /// Gets the read range beginning.
        /// </summary>
        /// <value>The read range beginning.</value>
        public abstract long ReadRangeBegin { get; }

        /// <summary>
        /// Returns the read range length.
        /// </summary>
        /// <value>The length of the read range.</value>
        public abstract long ReadRangeLength { get; }

        /// <summary>
        /// Opens a write area (see <see cref="Stream.Write"/> and <see cref="Stream.Position"/>) at the current position.
        /// </summary>
        /// <exception cref="InvalidOperationException">if a write area is already opened.</exception>
        public abstract void SetWriteBegin();

        /// <summary>
        /// Clears a previously opened write area.
        /// </summary>
        /// <remarks>Write operations are again possible on the whole stream.</remarks>
        public abstract void ClearWriteBegin();

        /// <summary>
        /// Returns the position where the current write operation begins.
        /// </summary>
        public abstract long WriteBegin { get; }
    }

    /// <summary>
    /// Common helpers for working with a RangeStream AND calculate the MD5Hash for the bytes read or written from or to the dispatched stream.
    /// </summary>
    public abstract class HashableRangeStream : RangeStream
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
