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
            // The whole stream is read into a new array, one Read after another until it ends.
            m_pBuffer = new byte[readStream.Length];
            int offset = 0, count;
            while (offset < m_pBuffer.Length && (count = readStream.Read(m_pBuffer, offset, m_pBuffer.Length - offset)) > 0)
            {
                offset += count;
            }
        }
    }
}
