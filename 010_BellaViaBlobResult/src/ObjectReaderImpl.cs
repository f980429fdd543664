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
    }
}
