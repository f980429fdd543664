/*
 * Keeps one fixed-size byte buffer that Read fills from a stream and Write copies out to a stream,
 * so one instance moves a blob of known length between streams. The buffer starts as zeros, so a
 * Write before any Read emits blobSize zero bytes.
 */
using System.IO;
using System;
using Container.Properties;

namespace BellaVia.Storage
{
    /// <summary>
    /// A IObjectReader and IObjectWriter that reads blobs from and writes blobs out to a stream.
    /// </summary>
    internal class BlobReaderWriter : IObjectReader, IObjectWriter
    {
        private byte[] m_Blob;

        public BlobReaderWriter(int blobSize)
        {
            m_Blob = new byte[blobSize];
        }

        #region IObjectReader Members

        public void Read(Stream readStream)
        {
            // A single Read call must return the whole buffer length. With a 16-byte blob, a read
            // that yields 10 bytes raises InvalidOperationException, and its message carries the
            // expected and actual counts.
            int read = readStream.Read(m_Blob, 0, m_Blob.Length);

            if (m_Blob.Length != read)
            {
                string error = string.Format(Resources.ResBlobRW_SizeMismatch, m_Blob.Length, read);
                throw new InvalidOperationException(error);
            }
        }

        #endregion

        #region IObjectWriter Members

        public void Write(Stream writeStream)
        {
            writeStream.Write(m_Blob, 0, m_Blob.Length);
        }

        #endregion
    }
}
