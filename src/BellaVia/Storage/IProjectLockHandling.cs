using System;

namespace BellaVia.Storage
{
    /// <summary>
    /// This interface should only be used by the IContainer interface. No other public method uses this.
    /// </summary>
    public interface IProjectLockHandling : IDisposable
    {
        /// <summary>
        /// Returns the guid of the project.
        /// </summary>
        // ReSharper disable InconsistentNaming
        Guid ProjectGuid { get; }
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Returns, wether the project was opened up in ReadOnly or in ReadWrite mode.
        /// </summary>
        /// <returns>true for ReadOnly, false for ReadWrite</returns>
        bool IsReadOnly();

        /// <summary>
        /// Locks the .lock file. All other processes trying to do the same locked this will receive an exception.
        /// </summary>
        void LockProject();

        /// <summary>
        /// Unlocks the .lock file.
        /// </summary>
        void UnlockProject();
    }
}
