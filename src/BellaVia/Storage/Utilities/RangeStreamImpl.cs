using System;
using System.IO;
using BellaVia.Storage.Utilities.Properties;

namespace BellaVia.Storage.Utilities
{

    /// <summary>
    /// Implementation of BellaVia.Storage.Helper.RangeStream.
    /// </summary>
    internal class RangeStreamImpl : RangeStream
    {
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="stream">Underlying stream.</param>
        public RangeStreamImpl(Stream stream)
        {
            // The argument is checked here so that no later member has to test for null.
            if (null == stream)
            {
                throw new System.ArgumentNullException("stream");
            }
            m_Stream = stream;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~RangeStreamImpl()
        {
            // Runs from the finalizer with false, so the wrapped stream is not closed here.
            this.Dispose(false);
        }

        /// <summary>
        /// Check whether the stream can be read.
        /// </summary>
        /// <returns>Result of base stream CanRead method.</returns>
        public override bool CanRead
        {
            get
            {
                return m_Stream.CanRead;
            }
        }

        /// <summary>
        /// Check whether the stream can be seeked.
        /// </summary>
        /// <returns>Result of base stream CanSeek method.</returns>
        public override bool CanSeek
        {
            get
            {
                return m_Stream.CanSeek;
            }
        }

        /// <summary>
        /// Check whether the stream can be written.
        /// </summary>
        /// <returns>Result of base stream CanWrite method.</returns>
        public override bool CanWrite
        {
            get
            {
                return m_Stream.CanWrite;
            }
        }

        /// <summary>
        /// Flushes the underlying stream.
        /// </summary>
        public override void Flush()
        {
            m_Stream.Flush();
        }

        /// <summary>
        /// Gets the length of the stream.
        /// </summary>
        public override long Length
        {
            get
            {
                // With a read range the length is the range size, for example a range of 100 bytes
                // starting at 40 in a 500-byte stream reports 100.
                if (m_HasReadRange)
                {
                    return m_ReadRangeLength;
                }
                if (m_HasWriteBegin)
                {
                    // Example: a write begin at 40 in a 500-byte stream reports a length of 460.
                    return m_Stream.Length - m_WriteBegin;
                }
                return m_Stream.Length;
            }
        }

        /// <summary>
        /// Gets or sets the current position in the stream.
        /// It is set relative the begin of the range.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown when new value is outside the range.</exception>
        /// <returns>Relative posistion in the stream. </returns>
        public override long Position
        {
            get
            {
                if (m_HasReadRange)
                {
                    // Positions are relative to the range start, so base position 40 with a range
                    // begin of 40 reports 0.
                    return m_Stream.Position - m_ReadRangeBegin;
                }
                if (m_HasWriteBegin)
                {
                    return m_Stream.Position - m_WriteBegin;
                }
                return m_Stream.Position;
            }
            set
            {
                if (m_HasReadRange)
                {
                    // The value may equal the range length, which places the stream just past the
                    // last byte of the range.
                    if (value < 0 || value > m_ReadRangeLength)
                    {
                        throw new System.InvalidOperationException(Resources.ResRangeStream_PositionOutsideRange);
                    }
                    // Example: a value of 10 with a range begin of 40 sets the base position to
                    // 50.
                    m_Stream.Position = value + m_ReadRangeBegin;
                }
                else if (m_HasWriteBegin)
                {
                    // Only negative values are refused, because writing may grow the stream past
                    // its current end.
                    if (value < 0)
                    {
                        throw new System.InvalidOperationException(Resources.ResRangeStream_PositionBeforeWriteBegin);
                    }
                    m_Stream.Position = value + m_WriteBegin;
                }
                else
                {
                    m_Stream.Position = value;
                }
            }
        }

        /// <summary>
        /// Reads data to the stream.
        /// If range is set reads at most the number of bytes in the read-range.
        /// Otherwise reads the number of bytes given in count.
        /// </summary>
        /// <param name="buffer">Destination buffer.</param>
        /// <param name="offset">Offset in destination buffer.</param>
        /// <param name="count">Number of bytes to read.</param>
        /// <returns>Number of actual read bytes.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int actualRead = 0;
            if (m_HasReadRange)
            {
                // Bytes left equal the range end minus the base position, for example begin 40,
                // length 100 and position 90 give 50. The cast to int assumes the remaining range
                // fits in an int.
                int bytesLeft = (int)(m_ReadRangeLength + m_ReadRangeBegin - m_Stream.Position);
                // Reads are clipped at the range end, so a read at the end returns 0 as at end of
                // stream.
                if (count > bytesLeft)
                {
                    actualRead = m_Stream.Read(buffer, offset, bytesLeft);
                }
                else
                {
                    actualRead = m_Stream.Read(buffer, offset, count);
                }

            }
            else
            {
                actualRead = m_Stream.Read(buffer, offset, count);
            }
            return actualRead;
        }

        /// <summary>
        /// Seek in the stream.
        /// </summary>
        /// <param name="offset">The offset to seed to.</param>
        /// <param name="origin">The origin to seek from.</param>
        /// <returns>Number of actual bytes which the stream was seeked to.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when origine is not SeekOrigin.Begin and there range is set.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the posistion is outside the read-range.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the posistion is before the write-begin posistion.</exception>
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Relative origins are refused while a range or write begin is set, because the offset
            // checks below work only on absolute offsets.
            if (origin != SeekOrigin.Begin)
            {
                if (m_HasReadRange || m_HasWriteBegin)
                {
                    throw new System.InvalidOperationException(Resources.ResRangeStream_SeekingOnlyFromStreamBegin);
                }
            }

            long result;
            if (m_HasReadRange)
            {
                if (offset < 0 || offset > m_ReadRangeLength)
                {
                    throw new System.InvalidOperationException(Resources.ResRangeStream_SeekOffsetOutsideReadRange);
                }
                // The offset is moved into base-stream coordinates and the result moved back, for
                // example offset 10 with begin 40 seeks to 50 and returns 10.
                result = m_Stream.Seek(offset + m_ReadRangeBegin, origin) - m_ReadRangeBegin;
            }
            else if (m_HasWriteBegin)
            {
                if (offset < 0)
                {
                    throw new System.InvalidOperationException(Resources.ResRangeStream_SeekOffsetBeforeWriteBegin);
                }
                // The write begin is applied the same way, so offset 0 seeks to the position that
                // was current when SetWriteBegin was called.
                result = m_Stream.Seek(offset + m_WriteBegin, origin) - m_WriteBegin;
            }
            else
            {
                result = m_Stream.Seek(offset, origin);
            }
            return result;
        }

        /// <summary>
        /// Set the length of the underlying stream.
        /// </summary>
        /// <param name="length">New length.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when a read-range already has been set.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when a wriet-begin already has been set.</exception>
        public override void SetLength(long length)
        {
            // Changing the length could move the end of the base stream under a range or write
            // begin that has already been set.
            if (m_HasReadRange)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_ChangeLengthWhenReadRange);
            }
            if (m_HasWriteBegin)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_ChangeLengthWhenWriteRange);
            }
            m_Stream.SetLength(length);
        }

        /// <summary>
        /// Write to stream.
        /// If write-begin is set it is presumed the write begins at the write-begin posistion.
        /// </summary>
        /// <param name="buffer">Source data.</param>
        /// <param name="offset">Offset in the source buffer.</param>
        /// <param name="count">The number of bytes to writ.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes are not checked against the write begin; the checks apply only when Position
            // or Seek are used.
            m_Stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Set a range in the stream which defines where reads are allowed.
        /// After the range has been set reads are only possible in this range.
        /// When the range a read returns the number of bytes actually in
        /// the read range. 
        /// </summary>
        /// <param name="rangeLength">The number of bytes to read from the base stream.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when a read-range already has been set.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when a write-begin already has been set.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when the range would be outside the base stream.</exception>
        public override void SetReadRange(long rangeLength)
        {
            // Only one read range at a time, and never together with a write begin, so positions
            // always have a single base.
            if (m_HasReadRange)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_ReadRangeExists);
            }
            if (m_HasWriteBegin)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_ReadRangeWhileWriteOffset);
            }
            // The whole range must already exist in the base stream, for example position 40 with
            // length 100 needs at least 140 bytes.
            if (m_Stream.Length < m_Stream.Position + rangeLength)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_ReadRangeTooLarge);
            }
            // The range starts at the current base position, so position the stream before
            // calling.
            m_ReadRangeBegin = m_Stream.Position;
            m_ReadRangeLength = rangeLength;
            m_HasReadRange = true;
        }

        /// <summary>
        /// Clear the read-range.
        /// </summary>
        public override void ClearReadRange()
        {
            // Clearing returns the stream to plain base-stream positions and lengths.
            m_ReadRangeBegin = 0;
            m_ReadRangeLength = 0;
            m_HasReadRange = false;
        }

        /// <summary>
        /// Gets the read-range begin posistion.
        /// </summary>
        /// <returns>Posistion where read-range starts.</returns>
        public override long ReadRangeBegin
        {
            get
            {
                return m_ReadRangeBegin;
            }
        }

        /// <summary>
        /// Gets the read-range length.
        /// </summary>
        /// <returns>Length of the read-range.</returns>
        public override long ReadRangeLength
        {
            get
            {
                return m_ReadRangeLength;
            }
        }

        /// <summary>
        /// Set the write-begin posistion in the base stream.
        /// An offset is added to all posistions for read and write and the base
        /// posistion is removed for all posistions.
        /// An error is returned when a posistion in write before the write begin is given.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown when a write-begin already has been set.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when a read-range already has been set.</exception>
        public override void SetWriteBegin()
        {
            if (m_HasWriteBegin)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_WriteOffsetExists);
            }
            if (m_HasReadRange)
            {
                throw new System.InvalidOperationException(Resources.ResRangeStream_WriteOffsetWhileReadRange);
            }
            m_HasWriteBegin = true;
            // Captures the current base position; later positions and lengths are measured from
            // here.
            m_WriteBegin = m_Stream.Position;
        }

        /// <summary>
        /// Clear the write-begin offset in the base stream.
        /// </summary>
        public override void ClearWriteBegin()
        {
            // Clearing returns the stream to plain base-stream positions and lengths.
            m_HasWriteBegin = false;
            m_WriteBegin = 0;
        }

        /// <summary>
        /// Gets the write-offset in the base stream.
        /// </summary>
        /// <returns>Write-offset.</returns>
        public override long WriteBegin 
        {
            get
            {
                return m_WriteBegin;
            }
        }

        /// <summary>
        /// Gets the underlying stream.
        /// </summary>
        /// <returns>Underlying stream.</returns>
        public System.IO.Stream BaseStream
        {
            get
            {
                return m_Stream;
            }
        }

        /// <summary>
        /// Release unmanaged resources.
        /// </summary>
        /// <param name="isDisposing">True if dispose from user-code.</param>
        protected override void Dispose(bool isDisposing)
        {
            try
            {
                if (!m_AlreadyDisposed)
                {
                    // release managed resources
                    if (isDisposing)
                    {
                        // Disposing this wrapper also closes the wrapped stream.
                        m_Stream.Close();
                    }
                    // an release unmanaged resource
                    m_AlreadyDisposed = true;
                }
            }
            finally
            {
                base.Dispose(isDisposing);
            }
        }

        /// <summary>
        /// The underlying stream.
        /// </summary>
        private readonly System.IO.Stream m_Stream;
        /// <summary>
        /// Read-range flag.
        /// </summary>
        private bool m_HasReadRange;
        /// <summary>
        /// Read-range begin.
        /// </summary>
        private long m_ReadRangeBegin;
        /// <summary>
        /// Read-range length;
        /// </summary>
        private long m_ReadRangeLength;
        /// <summary>
        /// Write-begin flag.
        /// </summary>
        private bool m_HasWriteBegin;
        /// <summary>
        /// Write-begin posistion.
        /// </summary>
        private long m_WriteBegin;
        /// <summary>
        /// The dispose-flag.
        /// </summary>
        private bool m_AlreadyDisposed;
    }

}
