#region


#endregion

namespace BellaVia.Storage
{
    /// <summary>
    /// Opening mode.
    /// </summary>
    public enum SingleDatabaseMode
    {
        /// <summary>
        /// Open only for reading. Do not change anything or the next opening of the datafile will fail.
        /// </summary>
        ReadOnly,
        /// <summary>
        /// Open also for writing.
        /// </summary>
        ReadWrite,
    }
}
