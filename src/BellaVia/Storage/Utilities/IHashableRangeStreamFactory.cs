namespace BellaVia.Storage.Utilities
{
    ///<summary>
    /// Factory for the <see cref="HashableRangeStream"/>
    ///</summary>
    public interface IHashableRangeStreamFactory
    {
        ///<summary>
        /// Creates a <see cref="HashableRangeStream"/>
        ///</summary>
        ///<param name="stream">Underlying stream to wrap</param>
        HashableRangeStream Create(HashableStream stream);
    }
}
