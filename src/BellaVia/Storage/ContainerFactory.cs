namespace BellaVia.Storage
{
  using BellaVia.Storage.Utilities;
  using System;
  using System.Diagnostics.CodeAnalysis;

  /// <summary>
  /// Container factory
  /// </summary>
  public class ContainerFactory : IContainerFactory
  {
    /// <summary>
    /// Creates a container for the given sandbox.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="projectGuid">The project unique identifier.</param>
    /// <param name="sandboxGuid">The sandbox unique identifier.</param>
    /// <param name="mode">The mode.</param>
    /// <param name="dataSourceId">The data source identifier.</param>
    /// <param name="srStreamMgr">The sr stream manager.</param>
    /// <param name="srProjectLockHandling">The sr project lock handling.</param>
    /// <returns>The container.</returns>
    public IContainer CreateContainer(string path, Guid projectGuid, Guid sandboxGuid, SandboxModeValue mode, long dataSourceId, SharedDisposeReference<IStreamMgr> srStreamMgr, SharedDisposeReference<IProjectLockHandling> srProjectLockHandling)
    {
      // The factory holds its own reference on the stream manager, so the container and factory
      // can be released independently.
      IStreamFactory factory = new StreamFactory(path, projectGuid, srStreamMgr);

      // Every container built here hashes its streams with CRC32.
      Guid uuidHashClassID = BellaVia.Storage.Utilities.HashableStream_HashID.HashID_CRC32;

      IHashableStreamFactoryFactory hashableStreamFactoryFactory = new HashableStreamFactoryFactory();
      IHashableRangeStreamFactory hashableRangeStreamFactory = new HashableRangeStreamFactory();

      var configuration =
        new ContainerImplementationConfiguration(
        factory, uuidHashClassID,
        hashableStreamFactoryFactory,
        hashableRangeStreamFactory,
        srStreamMgr,
        srProjectLockHandling);



      // Passes an empty Guid as the last argument, so the container is created without one.
      return new ContainerImpl(configuration, sandboxGuid, mode, dataSourceId, Guid.Empty);
    }
  }
}
