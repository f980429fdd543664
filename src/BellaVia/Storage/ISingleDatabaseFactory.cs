namespace BellaVia.Storage
{
    /// <summary>
    /// Factory for the databases of single streams.
    /// </summary>
    public interface ISingleDatabaseFactory
    {
        /// <summary>
        /// Creates the database of the given stream.
        /// </summary>
        ISingleDatabase CreateSingleDatabase(uint streamID);
    }
}
