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
    }
}
