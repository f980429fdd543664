using System;

namespace BellaVia.Storage
{
    /// <summary>
    /// Factory for creating instances of IStreamFactory
    /// </summary>
    public interface IStreamFactoryFactory
    {
        /// <summary>
        /// Creates a stream factory rooted at the given path for one container guid.
        /// </summary>
        IStreamFactory CreateStreamFactory(string path, Guid containerGuid);
    }
}
