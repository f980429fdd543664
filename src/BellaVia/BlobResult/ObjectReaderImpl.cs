using System.IO;
using BellaVia.Storage;
using BELLAVIA.BFL.GENERIC;
using BELLAVIA.BLOBRESULT;

namespace BellaVia.BlobResult
{
    /// <summary>
    /// Keeps the native reader pointer as given; nothing here frees it, so the native object must
    /// outlive this adapter.
    /// </summary>
    public class ObjectReaderImpl : BellaVia.Storage.IObjectReader
    {
        unsafe private BELLAVIA.BLOBRESULT.IObjectReader* m_ObjectReader;

        unsafe public ObjectReaderImpl(BELLAVIA.BLOBRESULT.IObjectReader* objectReader)
        {
            m_ObjectReader = objectReader;
        }

        /// <summary>
        /// Hands the native reader an input stream adapter around the stream; its Read is the
        /// reader's second virtual function.
        /// </summary>
        public unsafe virtual void Read(Stream readStream)
        {
            CManagedIStreamAdapter adapter;
            Module1.ConstructIStreamAdapter(&adapter, readStream);
            try {
                ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IObjectReader*, IBinaryBase*, void>)(*(int*)(*(int*)m_ObjectReader + 4)))(m_ObjectReader, (IBinaryBase*)&adapter);
            } finally {
                Module1.DestroyIStreamAdapter(&adapter);
            }
        }
    }
}
