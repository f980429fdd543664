/*
 * Wraps one hashable stream twice over. A RangeStreamImpl built on it takes every range and Stream
 * call, while StartHash and StopHash go straight to the hashable stream itself. The class keeps no
 * state beyond the two references: range settings and position live in the range stream, and the
 * hash lives in the hashable stream.
 */
using System.IO;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Range stream over a hashable stream; hashing is forwarded to the hashable stream.
    /// </summary>
    internal class HashableRangeStreamImpl : HashableRangeStream
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="stream">Underlying hashable stream.</param>
        public HashableRangeStreamImpl(HashableStream stream)
        {
            // Both fields refer to the same underlying stream: the range stream reads and writes
            // through it, while hashing is started and stopped on it directly.
            m_RangeStream = new RangeStreamImpl(stream);
            m_HashableStream = stream;
        }

        public override void StartHash() { m_HashableStream.StartHash(); }
        public override byte[] StopHash() { return m_HashableStream.StopHash(); }

        public override void SetReadRange(long rangeLength) { m_RangeStream.SetReadRange(rangeLength); }
        public override void ClearReadRange() { m_RangeStream.ClearReadRange(); }
        public override long ReadRangeBegin { get { return m_RangeStream.ReadRangeBegin; } }
        public override long ReadRangeLength { get { return m_RangeStream.ReadRangeLength; } }
        public override void SetWriteBegin() { m_RangeStream.SetWriteBegin(); }
        public override void ClearWriteBegin() { m_RangeStream.ClearWriteBegin(); }
        public override long WriteBegin { get { return m_RangeStream.WriteBegin; } }

        public override bool CanRead { get { return m_RangeStream.CanRead; } }
        public override bool CanSeek { get { return m_RangeStream.CanSeek; } }
        public override bool CanWrite { get { return m_RangeStream.CanWrite; } }
        public override void Flush() { m_RangeStream.Flush(); }
        public override long Length { get { return m_RangeStream.Length; } }
        public override long Position
        {
            get { return m_RangeStream.Position; }
            set { m_RangeStream.Position = value; }
        }
        public override int Read(byte[] buffer, int offset, int count) { return m_RangeStream.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return m_RangeStream.Seek(offset, origin); }
        public override void SetLength(long length) { m_RangeStream.SetLength(length); }
        public override void Write(byte[] buffer, int offset, int count) { m_RangeStream.Write(buffer, offset, count); }

        /// <summary>
        /// Disposing this wrapper also closes the wrapped stream.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            try
            {
                // The range stream is disposed only on an explicit dispose; on the finalizer path,
                // with isDisposing false, other managed objects are left alone.
                if (isDisposing)
                {
                    m_RangeStream.Dispose();
                }
            }
            finally
            {
                // Sits in finally so the base cleanup runs even if disposing the range stream
                // throws.
                base.Dispose(isDisposing);
            }
        }

        private readonly RangeStreamImpl m_RangeStream;
        private readonly HashableStream m_HashableStream;
    }
}
