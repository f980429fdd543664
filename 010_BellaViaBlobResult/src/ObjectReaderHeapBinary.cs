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
    }
}
