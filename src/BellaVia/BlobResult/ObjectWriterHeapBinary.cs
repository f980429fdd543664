/*
 * Copies a native heap binary's bytes to a stream, one byte at a time through a buffer. The count
 * is the vector's last pointer minus its first, both read from the vector 8 bytes into the binary;
 * a null first means empty.
 */
using System.IO;
using BellaVia.Storage;
using BELLAVIA.BFL.GENERIC;
using std;

namespace BellaVia.BlobResult
{
    public class ObjectWriterHeapBinary : IObjectWriter
    {
        unsafe private OHeapBinary* m_oBinary;

        unsafe public ObjectWriterHeapBinary(OHeapBinary* oBinary)
        {
            m_oBinary = oBinary;
        }

        public unsafe virtual void Write(Stream writeStream)
        {
            BufferedStream obs = new BufferedStream(writeStream);

            byte* pBuffer;
            int iFirst;
            int iWrite;
            ByteVector* pVector;

            // access the internal structure of the blob result and get the item which is actually used
            pBuffer = Module1.GetHeapBinaryData(m_oBinary);
            pVector = (ByteVector*)((byte*)m_oBinary + 8);

            iFirst = *(int*)((byte*)pVector + 4);

            if (iFirst == 0) {
                iWrite = 0;
            } else { 
                // For example, a first of 4096 and a last of 4112 give 16 bytes.
                iWrite = *(int*)((byte*)pVector + 8) - iFirst;
            }


            if (iWrite != 0) {
                while (iWrite != 0) {
                    obs.WriteByte(*pBuffer);
                    pBuffer++;
                    iWrite--;
                }
            }
            // Without this flush the bytes could stay in the buffer, which is never disposed.
            obs.Flush();

        }
    }
}
