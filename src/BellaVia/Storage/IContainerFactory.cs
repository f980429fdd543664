using System;

namespace BellaVia.Storage
{
    /// <summary>
    /// Factory for creating containers.
    /// </summary>
    public interface IContainerFactory
    {
        /// <summary>
        /// Creates a container of the specific type
        /// </summary>
        /// <param name="path">The path to the container</param>
        /// <param name="projectGuid">The guid of the project</param>
        /// <param name="sandboxGuid">The guid of the checkout or checkpoint</param>
        /// <param name="mode">The type of start: New container or open existing one.</param>
        /// <param name="dataSourceId">The datasource identification for the container.</param>
        /// <param name="srStreamMgr">The stream mgr which contains all used streams by this container.</param>
        /// <param name="srProjectLockHandling">The lock handling of the project.</param>
        /// <returns>based on the implementation a container is returned</returns>
        IContainer CreateContainer(string path, Guid projectGuid, Guid sandboxGuid, SandboxModeValue mode, long dataSourceId, SharedDisposeReference<IStreamMgr> srStreamMgr, SharedDisposeReference<IProjectLockHandling> srProjectLockHandling);
    }

    /// <summary>
    /// Factory for creating a <see cref="IDeleteSandboxInfo"/>.
    /// </summary>
    /// <remarks>This interface should remain internal. Access should only be granted for <see cref="BellaVia.Utilities.StaticFactory"/>.</remarks>
    public interface IDeleteSandboxInfoFactoryInternal
    {
        ///<summary>
        /// Creates a <see cref="IDeleteSandboxInfo"/>.
        ///</summary>
        ///<param name="dateTime">A string indicating the date the sandbox was deleted.</param>
        ///<returns>Returns a <see cref="IDeleteSandboxInfo"/>.</returns>
        IDeleteSandboxInfo Create(string dateTime);
    }

    /// <summary>
    /// Factory for the sandbox databases of a project.
    /// </summary>
    public interface IProjectDbFactory
    {
        /// <summary>
        /// A factory function for accessing all sandbox databases
        /// </summary>
        ISandboxDb CreateSandboxDb(Guid sandboxGuid);
    }
}
