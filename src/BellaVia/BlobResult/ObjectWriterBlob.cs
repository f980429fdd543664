/*
 * Writes the whole byte array passed at construction to a stream in one call; the array is kept by
 * reference, not copied.
 */
using System.IO;
using BellaVia.Storage;

namespace BellaVia.BlobResult
{
    public class ObjectWriterBlob : IObjectWriter
    {
        private byte[] m_pBuffer;

        public ObjectWriterBlob(byte[] pBuffer)
        {
            m_pBuffer = pBuffer;
        }

        public virtual void Write(Stream writeStream)
        {
            writeStream.Write(m_pBuffer, 0, m_pBuffer.Length);
        }
    }
}
