using System.IO;
using BellaVia.Storage;

namespace BellaVia.BlobResult
{
    public class ObjectReaderBlob : IObjectReader
    {
        private byte[] m_pBuffer;

        public ObjectReaderBlob()
        {

        }

        /// <summary>
        /// Returns the held array itself, not a copy.
        /// </summary>
        public byte[] Blob {
            get { return m_pBuffer; }
        }

        public virtual void Read(Stream readStream)
        {
            // The whole stream is read as one block into a new array.
            m_pBuffer = new byte[readStream.Length];
            readStream.Read(m_pBuffer, 0, m_pBuffer.Length);
        }
    }
}
