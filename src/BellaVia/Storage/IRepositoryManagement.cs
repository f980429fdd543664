using System;
using System.Collections.Generic;

namespace BellaVia.Storage
{
    /// <summary>
    /// Interface to handle all mounted repositories
    /// </summary>
    public interface IRepositoryManagement
    {
        /// <summary>
        /// List with all mounted machine-local repositories
        /// </summary>
        List<IRepositoryEntry> MountedMachineRepositories { get; }

        /// <summary>
        /// List with all mounted global user repositories
        /// </summary>
        List<IRepositoryEntry> MountedUserRepositories { get; }

        /// <summary>
        /// Removes a machine-local repository
        /// </summary>
        /// <param name="repositoryGuid">Guid referencing the repository to remove</param>
        void UnmountMachineRepository(Guid repositoryGuid);

        /// <summary>
        /// Removes a global user repository
        /// </summary>
        /// <param name="repositoryGuid">Guid referencing the repository to remove</param>
        void UnmountUserRepository(Guid repositoryGuid);

        /// <summary>
        /// Adds a machine-wide repository
        /// </summary>
        /// <param name="entry">The entry to add</param>
        void MountMachineRepository(IRepositoryEntry entry);

        /// <summary>
        /// Adds a user-wide repository
        /// </summary>
        /// <param name="entry">The entry to add</param>
        void MountUserRepository(IRepositoryEntry entry);

        /// <summary>
        /// Returns the data for given repositoryGuid
        /// </summary>
        /// <param name="guid">Guid referencing a repository, which is mounted</param>
        /// <returns>Entry containing the properties of the repository</returns>
        IRepositoryEntry GetRepositoryEntry(Guid guid);

        /// <summary>
        /// Saves a list of all machine-local repositories
        /// 
        /// This is needed, when the order of all mounted repositories has changed.
        /// </summary>
        void SaveMountedMachineRepositories();

        /// <summary>
        /// Saves a list of all user-global repositories
        /// 
        /// This is needed, when the order of all mounted repositories has changed.
        /// </summary>
        void SaveMountedUserRepositories();

        /// <summary>
        /// Creates a new *empty* repository without checking the location.
        /// </summary>
        /// <param name="directory">Destination</param>
        /// <param name="repositoryName">Name of the repository</param>
        /// <param name="description">Description of the repository</param>
        /// <returns>Returns the newly created repository entry</returns>
        IRepositoryEntry CreateNewRepositoryUnsafe(string directory, string repositoryName, string description);

        /// <summary>
        /// Returns the repository entry based on the tags found for the bellavia repository
        /// </summary>
        /// <param name="path">Path to the repository</param>
        /// <returns>The repository object or null, when unknown</returns>
        IRepositoryEntry GetRepositoryEntryForPath(string path);
    }
}
