using System.IO;
using BellaVia.Storage;
using BELLAVIA.BFL.GENERIC;
using BELLAVIA.BLOBRESULT;

namespace BellaVia.BlobResult
{
    /// <summary>
    /// Keeps the native writer pointer as given; nothing here frees it, so it must stay valid while
    /// this adapter is used.
    /// </summary>
    public class ObjectWriterImpl : BellaVia.Storage.IObjectWriter
    {
        unsafe private BELLAVIA.BLOBRESULT.IObjectWriter* m_ObjectWriter;

        unsafe public ObjectWriterImpl(BELLAVIA.BLOBRESULT.IObjectWriter* objectWriter)
        {
            m_ObjectWriter = objectWriter;
        }

        /// <summary>
        /// Hands the native writer an output stream adapter around the stream; its Write is the
        /// writer's second virtual function. The adapter's teardown flushes into the stream.
        /// </summary>
        public unsafe virtual void Write(Stream writeStream)
        {
            CManagedOStreamAdapter adapter;
            Module1.ConstructOStreamAdapter(&adapter, writeStream);
            try {
                ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IObjectWriter*, OBinaryBase*, void>)(*(int*)(*(int*)m_ObjectWriter + 4)))(m_ObjectWriter, (OBinaryBase*)&adapter);
            } finally {
                Module1.DestroyOStreamAdapter(&adapter);
            }
        }
    }
}
