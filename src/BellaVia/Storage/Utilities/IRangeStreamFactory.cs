using System.IO;

namespace BellaVia.Storage.Utilities
{
    ///<summary>
    /// Factory for the <see cref="RangeStream"/>
    ///</summary>
    public interface IRangeStreamFactory
    {
        /// <summary>
        /// Creates a <see cref="RangeStream"/>
        /// </summary>
        /// <param name="stream">The underlying IO.Stream</param>
        /// <returns>Returns a RangeStream or null, if the RangeStream was not supported by the underlying stream implementation</returns>
        RangeStream Create(Stream stream);
    }
}
