using System.IO;
using BellaVia.Storage;
using BELLAVIA.BFL.GENERIC;
using std;
using System.Runtime.CompilerServices;

namespace BellaVia.BlobResult
{
    /// <summary>
    /// Holds a native heap binary pointer; nothing here frees it, so the heap must outlive the
    /// reader.
    /// </summary>
    public class ObjectReaderHeapBinary : IObjectReader
    {
        unsafe private OHeapBinary* m_oBinary;

        unsafe public ObjectReaderHeapBinary(OHeapBinary* oBinary)
        {
            m_oBinary = oBinary;
        }

        /// <summary>
        /// Replaces the bytes of the native heap binary with the stream's, one byte at a time
        /// through a buffer.
        /// </summary>
        public unsafe virtual void Read(Stream readStream)
        {
            BufferedStream ibs = new BufferedStream(readStream);

            byte* pBuffer;
            int iRead;
            int iByte;
            ByteVector* pVector;

            pVector = (ByteVector*)((byte*)m_oBinary + 8);
            iRead = (int)readStream.Length;

            // The old bytes are freed and room for the whole stream is bought; last is moved to
            // the end of that room, so the vector's size is the stream length.
            Module1.ByteVectorTidy(pVector);
            if (Module1.ByteVectorBuy(pVector, (uint)iRead)) {
                *(int*)((byte*)pVector + 8) = *(int*)((byte*)pVector + 12);
            }
            pBuffer = Module1.GetHeapBinaryData(m_oBinary);

            while (iRead != 0) {
                iByte = ibs.ReadByte();
                if (iByte == -1) {
                    break;
                }
                *pBuffer = (byte)iByte;
                pBuffer++;
                iRead--;
            }
            // A stream that ends early leaves the vector at the bytes actually read.
            *(int*)((byte*)pVector + 8) -= iRead;
        }
    }
}
