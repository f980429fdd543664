using System;

namespace BellaVia.Storage
{
    /// <summary>
    /// Interface representing a entry for a bellavia repository
    /// </summary>
    public interface IRepositoryEntry : IEquatable<IRepositoryEntry>
    {
        /// <summary>
        /// Name to display
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Guid of the repository
        /// </summary>
        Guid RepositoryGuid { get; }

        /// <summary>
        /// Path to the repository
        /// </summary>
        string RepositoryPath { get; }

        /// <summary>
        /// Path to the streams and containers within the repository
        /// </summary>
        string RepositoryDataPath { get; }

        /// <summary>
        /// Path to user data within the repository. The path and all subdirectories can be read and written from any user and is usually accessable by all users
        /// </summary>
        string RepositoryUserPath { get; }

        /// <summary>
        /// Short description of the repository
        /// </summary>
        string Description { get; }
    }
}
