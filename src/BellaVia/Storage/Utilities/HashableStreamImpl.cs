using System;
using System.IO;
using System.Security.Cryptography;
using BellaVia.Storage.Utilities.Properties;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Implementation of BellaVia.Storage.Helper.HashableStream.
    /// </summary>
    internal class HashableStreamImpl : HashableStream
    {
        
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="stream">Original stream.</param>
        /// <param name="hashAlgorithm">Algorytm for calculating message digest.</param>
        public HashableStreamImpl(Stream stream, HashAlgorithm hashAlgorithm)
        {
            // Both arguments are checked first so that no later member has to test for null.
            if (null == stream)
            {
                throw new System.ArgumentNullException("stream");
            }
            if (null == hashAlgorithm)
            {
                throw new System.ArgumentNullException("hashAlgorithm");
            }
            m_Stream = stream;
            m_HashAlgorithm = hashAlgorithm;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~HashableStreamImpl()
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
                // Reports false while hashing, because moving the position would make the digest
                // miss or repeat bytes.
                return !m_HashActive && m_Stream.CanSeek; 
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
        /// Gets underlaying stream length.
        /// </summary>
        /// <returns>Result of base stream Length method.</returns>
        public override long Length 
        { 
            get 
            {
                return m_Stream.Length; 
            }
        }

        /// <summary>
        /// Gets or sets position in underlaying stream.
        /// </summary>
        public override long Position 
        { 
            get 
            {
                return m_Stream.Position; 
            }
            set 
            {
                // A position change while hashing would break the byte order the digest depends
                // on, so it is refused.
                if (m_HashActive)
                {
                    throw new System.InvalidOperationException(Resources.ResHashStream_ChangePositionDuringHash);
                }
                else
                {
                    m_Stream.Position = value; 
                }
            }
        }

        /// <summary>
        /// Reads data from base stream.
        /// Transforms the data using hashalgorithm if StartHash was called befor
        /// and StopHash has not been called.
        /// </summary>
        /// <param name="buffer">Destination buffer.</param>
        /// <param name="offset">Offset in destination buffer.</param>
        /// <param name="count">Number of bytes to read.</param>
        /// <returns>Nummber of actually read bytes.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int result;

            // The base stream may return fewer bytes than asked, or zero at the end.
            result = m_Stream.Read(buffer, offset, count);

            if (m_HashActive)
            {
                // Only the bytes actually read are hashed; the output buffer is the input buffer,
                // so the data is left as it was.
                m_HashAlgorithm.TransformBlock(buffer, offset, result, buffer, offset);
            }

            return result;
        }

        /// <summary>
        /// Seeks baseStream.
        /// </summary>
        /// <param name="offset">The offset to seed to.</param>
        /// <param name="origin">The origin to seek from.</param>
        /// <returns>Number of actual bytes which the stream was seeked to.</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Seeking is refused while hashing so the digest covers exactly the bytes read or
            // written in order.
            if (m_HashActive)
            {
                throw new System.InvalidOperationException(Resources.ResHashStream_SeekDuringHash);
            }
            return m_Stream.Seek(offset, origin);
        }

        /// <summary>
        /// Sets base stream length.
        /// </summary>
        /// <param name="length">New length of stream.</param>
        public override void SetLength(long length)
        {
            if (m_HashActive)
            {
                throw new System.InvalidOperationException(Resources.ResHashStream_ChangeLengthDuringHash);
            }
            m_Stream.SetLength(length);
        }

        /// <summary>
        /// Writes data to the underlying stream.
        /// Transforms the data using hashalgorithm if StartHash was called befor
        /// and StopHash has not been called.
        /// </summary>
        /// <param name="buffer">Data to write.</param>
        /// <param name="offset">Buffer offset.</param>
        /// <param name="count">Number of bytes to write.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Bytes are hashed before they are written, so a failed write still leaves them in the
            // digest.
            if (m_HashActive)
            {
                m_HashAlgorithm.TransformBlock(buffer, offset, count, buffer, offset);
            }
            m_Stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Initializes HashAlgorithm and starts transforming reads and writes.
        /// </summary>
        public override void StartHash()
        {
            // The algorithm is reset only after the active check, so calling StartHash twice
            // keeps the digest already in progress.
            if (m_HashActive)
            {
                throw new System.InvalidOperationException(Resources.ResHashStream_HashAlreadyStarted);
            }
            else
            {
                m_HashAlgorithm.Initialize();
                m_HashActive = true;
            }
        }

        /// <summary>
        /// Stops HashAlgorithm transformation of reads and writes to underlying stream.
        /// </summary>
        /// <returns>Hash value.</returns>
        public override byte[] StopHash()
        {
            // StopHash without a matching StartHash throws instead of returning a stale digest.
            if (!m_HashActive)
            {
                throw new System.InvalidOperationException(Resources.ResHasStream_HashNotStarted);
            }
            else
            {
                m_HashActive = false;
            }
            // An empty final block closes the computation so that Hash becomes readable.
            this.m_HashAlgorithm.TransformFinalBlock(m_DummyBuffer, 0, 0);
            return m_HashAlgorithm.Hash;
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
                        // Disposing this wrapper also closes the wrapped stream, so the caller
                        // must not use it afterwards.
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
        /// Underlaying stream.
        /// </summary>
        private readonly System.IO.Stream m_Stream;
        /// <summary>
        /// Current hash algorithm.
        /// </summary>
        private readonly HashAlgorithm m_HashAlgorithm;
        /// <summary>
        /// Hashing flag.
        /// </summary>
        private bool m_HashActive;
        /// <summary>
        /// The dispose flag.
        /// </summary>
        private bool m_AlreadyDisposed;
        /// <summary>
        /// To avoid creating new arrays.
        /// </summary>
        private readonly byte[] m_DummyBuffer = new byte[0];
    }

}
