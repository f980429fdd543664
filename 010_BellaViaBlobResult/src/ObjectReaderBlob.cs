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
    }
}
