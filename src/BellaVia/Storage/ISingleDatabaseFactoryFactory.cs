using System;

namespace BellaVia.Storage
{
    /// <summary>
    /// Factory for creating instances of ISingleDatabaseFactory
    /// </summary>
    public interface ISingleDatabaseFactoryFactory
    {
        /// <summary>
        /// Produces a factory whose databases are created per stream id under the given path.
        /// </summary>
        ISingleDatabaseFactory CreateSingleDatabaseFactory(string path, Guid projectGuid);
    }
}
