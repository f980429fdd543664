namespace BellaVia.Storage
{
    /// <summary>
    /// State of a stream.
    /// </summary>
    public enum StreamState
    {
        /// <summary>
        /// Default value, distinct from all real states.
        /// </summary>
        None,
        DoesNotExist,
        IsNotLocked,
        IsLocked
    }
}
