/*
 * Represents one sandbox of a project. It routes object queries and removals to a SandboxDb, blob
 * reads, adds and transactions to a container, and sandbox-level facts (type, parents, children,
 * metadata, checkpoint) to the shared sandbox project database. The constructor takes one count on
 * each shared reference it keeps, builds the SandboxDb and container, and caches whether a
 * checkpoint exists. The add, remove, transaction and checkpoint methods first call
 * CheckModeAndCheckpoint, which refuses them in ReadOnly mode or once a checkpoint is recorded.
 * Dispose gives back the references and disposes the owned objects exactly once.
 */
namespace BellaVia.Storage
{
    using System.Collections.Generic;
  using System;
using System.IO;
  using Common.Logging;
using System.Diagnostics;
  /// <summary>
  ///  A Sandbox -  contains the Database describing which objects are contais IS-369
  /// </summary>
  internal class Sandbox
    : ISandbox
    , IDisposable
  {

    #region Attributes
      private readonly System.Guid m_RepositoryGuid;

      private readonly string m_RepositoryPath;

      private readonly System.Guid m_ProjectGuid;

      private readonly string m_ProjectSubdir;

      private readonly System.Guid m_SandboxGuid;

      private readonly SandboxModeValue m_SandboxMode;

      private readonly IDataSource m_DataSource;

      /// <summary>
      /// Shared with other owners; this instance adds one count in the constructor and gives it
      /// back in Dispose, so both must stay paired.
      /// </summary>
      private readonly SharedDisposeReference<IStreamMgr> m_srStreamMgr;

      /// <summary>
      /// Same ownership rule as m_srStreamMgr: AddRef on construction, Release on Dispose.
      /// </summary>
      private readonly SharedDisposeReference<ISandboxInfoInProjectDatabase> m_srSandboxProjectDb;

      private readonly ISandboxDb m_SandboxDb;

      private readonly IContainer m_Container;

      private static readonly ILog m_Log = LogManager.GetLogger(typeof(Sandbox));

      /// <summary>
      /// Cached checkpoint state, read once in the constructor and set again by CheckpointSandbox;
      /// CheckModeAndCheckpoint relies on this field, while the HasCheckpoint property asks the
      /// database each time.
      /// </summary>
      private bool m_HasCheckpoint;

      /// <summary>
      /// Set by the first Dispose call so later calls, including the finalizer, do nothing.
      /// </summary>
      private bool m_AlreadyDisposed;

    #endregion

    #region Construction

    /// <param name="repositoryPath"> path to the directory where the project files (InProject.dd) resides in subdir c_strDotD</param>
    /// <param name="projectSubdir">relative subdirectory below projectPath where the project files (InProject.dd) resides</param>
    public Sandbox(System.Guid repositoryGuid,
      string repositoryPath,
      System.Guid projectGuid, 
      string projectSubdir, 
      System.Guid sandboxGuid, 
      SandboxModeValue mode, 
      long dataSourceId,
      IDataSource dataSource, 
      SharedDisposeReference<IStreamMgr> srStreamMgr,
      SharedDisposeReference<IProjectLockHandling> srProjectLockHandling,
      SharedDisposeReference<ISandboxInfoInProjectDatabase> srSandboxProjectDb)
    {
      m_RepositoryGuid = repositoryGuid;
      m_RepositoryPath = repositoryPath;
      m_ProjectGuid = projectGuid;
      m_ProjectSubdir = projectSubdir;
      m_SandboxGuid = sandboxGuid;
      m_SandboxMode = mode;
      m_DataSource = dataSource;

      m_Log.Debug(string.Format(Properties.Resources.ResPrj_SandboxCreated, repositoryPath, projectSubdir, mode.ToString(), sandboxGuid.ToString(), m_RepositoryGuid));

      // Any failure below disposes what was already built and rethrows, so a half-built sandbox
      // does not keep references counted.
      try
      {
        // Each reference is stored before AddRef so Dispose can find it; Dispose skips fields
        // still null when an earlier step threw.
        m_srStreamMgr = srStreamMgr;
        m_srStreamMgr.AddRef();
        m_srSandboxProjectDb = srSandboxProjectDb;
        m_srSandboxProjectDb.AddRef();

        // The SandboxDb works over the same stream manager as the container, keyed by this
        // sandbox's guid.
        m_SandboxDb = new SandboxDb(this.m_SandboxGuid, m_srStreamMgr);

      IContainerFactory containerFactory = new ContainerFactory();
      // The container gets the project directory as repository path plus subdirectory. Lock
      // handling is passed on without an AddRef here, so this class never releases it.
      m_Container = containerFactory.CreateContainer(Path.Combine(m_RepositoryPath,m_ProjectSubdir),
        m_ProjectGuid,
        m_SandboxGuid,
        m_SandboxMode,
        dataSourceId,
        m_srStreamMgr,
          srProjectLockHandling);

        // Captured once; a checkpoint made later through another instance is not seen by this
        // cached value.
        m_HasCheckpoint = m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(m_SandboxGuid);
      }
      catch (Exception exc)
      {
        string strMessage = String.Format(Properties.Resources.ResPrj_ExceptionInConstructor, sandboxGuid);
        m_Log.Error(strMessage, exc);
        System.Diagnostics.Trace.TraceError(exc.Message);
        // Releases and disposes whatever was assigned; the finalizer that runs later finds
        // m_AlreadyDisposed set and returns at once.
        Dispose(true);
        throw;
      } 
    }
    #endregion

    # region Destruction
        /// <summary>
        /// Destructor
        /// </summary>
        ~Sandbox()
        {
            // Passing false skips the managed cleanup, so on this path only the disposed flag gets
            // set.
            Dispose(false);
        }

        /// <summary>
        /// Dispose connections and statements
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup is done, so the finalizer no longer needs to run.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method that does the actual Disposing depending on the parameter.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // Guards against a second Release on the shared references, which would drop counts
            // held by other owners.
            if (m_AlreadyDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                // Null checks cover a constructor that failed before every field was assigned.
                if (m_srStreamMgr != null)
                  m_srStreamMgr.Release();

                if (m_srSandboxProjectDb != null)
                  m_srSandboxProjectDb.Release();

                if (m_SandboxDb != null)
                    m_SandboxDb.Dispose();
                if (m_Container != null)
                    m_Container.Dispose();
            }

            // Reached on both the dispose and finalizer paths.
            m_AlreadyDisposed = true;
        }

    #endregion Destruction

    #region Methods and Properties

    public SandboxModeValue Mode 
    { 
      get { return m_SandboxMode; }
    }

    public BellaVia.Data.IMetadata GetSandboxMetadata()
    {
      return m_srSandboxProjectDb.Ref.GetSandboxMetadata(m_SandboxGuid);
    }

    public IDataSource DataSource
    {
      get { return m_DataSource; }
    }

    public bool HasObject(System.Guid objectGuid)
    {
      return m_SandboxDb.HasObject(objectGuid);
    }

    public bool HasObjectBlob(System.Guid objectGuid, BlobResourceType blobResType)
    {
      return m_SandboxDb.HasObjectBlob(objectGuid, blobResType);
    }

    public IList<ObjectResourceType> GetAvailableObjectResourceTypes()
    {
      return m_SandboxDb.GetAvailableObjectResourceTypes();
    }

    public IList<BlobResourceType> GetAvailableBlobResourceTypesForObject(System.Guid objectGuid)
    {
      return m_SandboxDb.GetAvailableBlobResourceTypesForObject(objectGuid);
    }

    public IList<System.Guid> GetAvailableObjectGuids(ObjectResourceType resType)
    {
      return m_SandboxDb.GetAvailableObjectGuids(resType);
    }

    public uint GetNumberOfObjects(ObjectResourceType objResType)
    {
        return m_SandboxDb.GetNumberOfObjects(objResType);
    }

    public BellaVia.Data.IMetadata GetObjectMetadata(System.Guid objectGuid)
    {
        return m_SandboxDb.GetObjectMetadata(objectGuid);
    }

    /// <summary>
    /// Get values for objects in sandbox and return whether null value occured
    /// </summary>
    public bool GetMetadataValueFor(IList<System.Guid> listGuids, ref IList<Nullable<int>> listValues, long metadataId)
    {
        return m_SandboxDb.GetMetadataValueFor(listGuids, ref listValues, metadataId);
    }

    /// <summary>
    /// Get values for objects in sandbox and return whether null value occured
    /// </summary>
    public bool GetMetadataValueFor(IList<System.Guid> listGuids, ref IList<String> listValues, long metadataId)
    {
        return m_SandboxDb.GetMetadataValueFor(listGuids, ref listValues, metadataId);
    }

    /// <summary>
    /// Get values for objects in sandbox and return whether null value occured
    /// </summary>
    public bool GetMetadataValueFor(IList<System.Guid> listGuids, ref IList<Byte[]> listValues, long metadataId)
    {
        return m_SandboxDb.GetMetadataValueFor(listGuids, ref listValues, metadataId);
    }

    /// <summary>
    /// Get values for objects in sandbox and return whether null value occured
    /// </summary>
    public bool GetMetadataValueFor(IList<System.Guid> listGuids, ref IList<Double?> listValues, long metadataId)
    {
        return m_SandboxDb.GetMetadataValueFor(listGuids, ref listValues, metadataId);
    }
    
    public void GetBlob(BellaVia.Storage.IObjectReader objReader, System.Guid objectGuid)
    {
      // Without a blob type, the Data blob is read.
      GetBlob(objReader, objectGuid, new BlobResourceType(ResourceTypeValue.Data));
    }

    public void GetBlob(BellaVia.Storage.IObjectReader objReader, System.Guid objectGuid, BlobResourceType blobResType)
    {
        m_Container.GetBlob(objReader, objectGuid, blobResType);
    }

    public System.Guid AddObject(System.Guid objectGuid,
      ObjectResourceType objResType, 
      IObjectWriter writer, 
      BellaVia.Data.IMetadata metadata,
      IEnumerable<GuidRelation> relations)
    {
        // Refuses the write before the container is touched when the sandbox is read-only or
        // checkpointed.
        CheckModeAndCheckpoint();

        // A single writer is always stored as the Data blob of the object.
        m_Container.AddObject(objectGuid, 
            objResType, 
            new BlobResourceType(ResourceTypeValue.Data), 
            writer, 
            metadata,
            relations);
        m_Log.Debug(string.Format(Properties.Resources.ResPrj_ObjectAddedToSandbox, m_SandboxGuid, objectGuid));
        // Returns the caller's guid unchanged; only the overloads without a guid create one.
        return objectGuid;
    }

    public System.Guid AddObject(ObjectResourceType objResType, 
      IObjectWriter writer, 
      BellaVia.Data.IMetadata metadata,
      IEnumerable<GuidRelation> relations)
    {
        // A fresh guid is generated and, through the overload above, returned to the caller as the
        // new object's id.
        return AddObject(System.Guid.NewGuid(), 
            objResType, 
            writer, 
            metadata,
            relations);
    }

    public System.Guid AddObject(System.Guid objectGuid,
      ObjectResourceType objResType,
      IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> blobResTypeBlobPairs,
      BellaVia.Data.IMetadata metadata, 
      IEnumerable<GuidRelation> relations)
    {
        // Same guard as the single-writer overload; here each pair supplies its own blob type and
        // writer.
        CheckModeAndCheckpoint();
        m_Container.AddObject(objectGuid, objResType, blobResTypeBlobPairs,
            metadata, relations);
        m_Log.Debug(string.Format(Properties.Resources.ResPrj_ObjectAddedToSandbox, m_SandboxGuid, objectGuid));
        return objectGuid;
    }

    public System.Guid AddObject(ObjectResourceType objResType,
      IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> blobResTypeBlobPairs,
      BellaVia.Data.IMetadata metadata,
      IEnumerable<GuidRelation> relations)
    {
        // Generates the guid for the multi-blob overload.
        return AddObject(System.Guid.NewGuid(),
            objResType,
            blobResTypeBlobPairs,
            metadata,
            relations);
    }
    
    public void RemoveObject(System.Guid objectGuid)
    {
        // Logged before the guard, so a refused removal still shows up in the debug log.
        m_Log.Debug(string.Format(Properties.Resources.ResPrj_ObjectRemovedFromSandbox, objectGuid, m_SandboxGuid));
        CheckModeAndCheckpoint();
        m_SandboxDb.RemoveObject(objectGuid);
    }

    public void RemoveObjects(IList<System.Guid> guids)
    {
        m_Log.Debug(string.Format(Properties.Resources.ResPrj_ObjectsRemovedFromSandbox, guids.Count, m_SandboxGuid));
        CheckModeAndCheckpoint();
        // Differs from RemoveObjectsNoSecurityChecks only in passing false as the second argument.
        m_SandboxDb.RemoveObjects(guids, false);
    }

    public void RemoveObjectsNoSecurityChecks(IList<System.Guid> guids)
    {
        m_Log.Debug(string.Format(Properties.Resources.ResPrj_ObjectsRemovedFromSandboxNoSecurityChecks, guids.Count, m_SandboxGuid));
        CheckModeAndCheckpoint();
        // Same path as RemoveObjects but with true as the second argument; the mode and checkpoint
        // guard still applies.
        m_SandboxDb.RemoveObjects(guids, true);
    }

    public void RemoveObjectAndChildObjects(System.Guid guid)
    {
        m_Log.Debug(string.Format(Properties.Resources.ResPrj_ObjectRemovedFromSandboxRecursive, guid, m_SandboxGuid));
        CheckModeAndCheckpoint();
        // The SandboxDb removes the object together with its child objects.
        m_SandboxDb.RemoveObjectAndChildObjects(guid);
    }

    public void Shrink()
    {
      // Not guarded by CheckModeAndCheckpoint, so it runs on read-only and checkpointed sandboxes
      // too.
      m_Container.Shrink();
    }

    public System.Guid ProjectGuid
    {
      get { return m_ProjectGuid; }
    }

    public System.Guid SandboxGuid
    {
      get { return m_SandboxGuid; }
    }

    public SandboxTypeValue SandboxType
    {
      get {
        // Read from the project database on every access; nothing is cached.
        return m_srSandboxProjectDb.Ref.GetSandboxType(m_SandboxGuid);
      }
    }

    public bool HasCheckpoint
    {
        get {
            // Asks the database each time, so it can report true while the cached m_HasCheckpoint
            // used for write checks is still false.
            return m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(m_SandboxGuid);
        }
    }

      public void CheckpointSandbox()
      {
          // Fails first on read-only mode or on the cached checkpoint flag; the database check
          // below catches a checkpoint this instance has not cached.
          CheckModeAndCheckpoint();

          // Check wheter ther is no checkpoint
          if (m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(m_SandboxGuid))
          {
              String message = string.Format(Properties.Resources.ResPrj_SandboxAlreadyCheckpoint, m_ProjectGuid.ToString(), m_SandboxGuid);
              m_Log.Error(message);
              throw new InvalidOperationException(message);
          }

          // Check whether there is only one active lock on required Streams
          var requiredStreams = m_srStreamMgr.Ref.GetLockedStreamsOfSandbox(m_SandboxGuid);
          // One locked stream passes straight through. With several, the checkpoint proceeds only
          // if exactly one is active: three locks with one active logs two inactive and continues,
          // while three locks with two active throws.
          if (requiredStreams.Count != 1)
          {
              if (m_srStreamMgr.Ref.GetNumberOfActiveStreams(requiredStreams) != 1)
              {
                  String message = string.Format(Properties.Resources.ResPrj_SandboxCheckpointTooManyLocks, m_ProjectGuid, m_SandboxGuid, requiredStreams.Count);
                  m_Log.Error(message);
                  throw new InvalidOperationException(message);
              }
              else
              {
                  String message = String.Format(Properties.Resources.ResPrj_SandboxInactiveLocks, m_ProjectGuid.ToString(), m_SandboxGuid, requiredStreams.Count - 1);
                  m_Log.Info(message);
              }
          }

          // UpdateCheckpointSandbox
          m_srSandboxProjectDb.Ref.UpdateCheckpointSandbox(m_SandboxGuid);

          // Create index for each SingleDB
          var streamStatesThisSandbox = m_srStreamMgr.Ref.GetStreamStatesForSandbox(m_SandboxGuid);
          // Refreshed before reading the list so single databases added since the last refresh are
          // present. The lookup below throws if a stream key has no entry.
          m_srStreamMgr.Ref.RefreshListOfSingleDbs();
          IDictionary<UInt32, ISingleDatabase> singleDbs = m_srStreamMgr.Ref.ListOfSingleDbs;
          foreach (var currentStreamState in streamStatesThisSandbox)
          {
              // Each single database holding a stream of this sandbox gets an index. These run
              // after the database already records the checkpoint.
              singleDbs[currentStreamState.Key].CreateIndex();
          }
          m_Log.Debug(string.Format(Properties.Resources.ResPrj_SandboxCheckpoint, m_SandboxGuid));
          // Set only after every index is built, so later writes through this instance are
          // refused.
          m_HasCheckpoint = true;
      }

    public IList<System.Guid> GetParentSandboxes()
    {
            return m_srSandboxProjectDb.Ref.GetParentSandboxes(m_SandboxGuid);
    }

    public IList<System.Guid> GetChildSandboxes()
    {
      return m_srSandboxProjectDb.Ref.GetChildSandboxes(m_SandboxGuid);
    }

    public IList<System.Guid> GetChildObjects(System.Guid guid, RelationTypeValue relationType)
    {
      return m_SandboxDb.GetChildObjects(guid, relationType);
    }

    public IList<System.Guid> GetChildObjects(System.Guid guid, RelationTypeValue relationType, ObjectResourceType objectType)
    {
      return m_SandboxDb.GetChildObjects(guid, relationType, objectType);
    }

    public IList<System.Guid> GetParentObjects(System.Guid guid, RelationTypeValue relationType)
    {
      return m_SandboxDb.GetParentObjects(guid, relationType);
    }

    public IList<System.Guid> GetParentObjects(System.Guid guid, RelationTypeValue relationType, BellaVia.Storage.ObjectResourceType objectType)
    {
      return m_SandboxDb.GetParentObjects(guid, relationType, objectType);
    }

    public bool HasChildObjects(System.Guid guid, RelationTypeValue relationType)
    {
      return m_SandboxDb.HasChildObjects(guid, relationType);
    }

    public bool HasParentObjects(System.Guid guid, RelationTypeValue relationType)
    {
      return m_SandboxDb.HasParentObjects(guid, relationType);
    }

    public void StartTransaction()
    {
      // Starting, committing and rolling back are all refused on read-only or checkpointed
      // sandboxes.
      CheckModeAndCheckpoint();
      m_Container.StartTransaction();
    }

    public void CommitTransaction()
    {
      CheckModeAndCheckpoint();
      m_Container.CommitTransaction();
    }

    public void RollbackTransaction()
    {
      CheckModeAndCheckpoint();
      m_Container.RollbackTransaction();
    }

    public bool HasTransaction
    {
      // Delegates to the container, which tracks the transaction state.
      get { return m_Container.HasTransaction; }
    }

    /// <summary>
    /// Mode is checked before the checkpoint, so a read-only sandbox reports the read-only message
    /// even when it is also checkpointed. Each failure is logged as an error and thrown as
    /// InvalidOperationException.
    /// </summary>
    private void CheckModeAndCheckpoint()
    {
        // IS-1089 No writing to a checkpoint
        if (m_SandboxMode == SandboxModeValue.ReadOnly)
        {
            var message = String.Format(Properties.Resources.ResPrj_SandboxReadonly, m_SandboxGuid);
            m_Log.Error(message);
            throw new InvalidOperationException(message);
        }

        // Uses the cached flag, not a fresh database query.
        if (m_HasCheckpoint)
        {
            var message = String.Format(Properties.Resources.ResPrj_SandboxCheckpointCannotWrite, m_SandboxGuid);
            m_Log.Error(message);
            throw new InvalidOperationException(message);
        }
    }

    public void CopyParentSandboxMembers(Guid parentSandbox)
    {
      m_Log.Debug(String.Format(Properties.Resources.ResPrj_CopyMembers, parentSandbox, m_SandboxGuid));
      // Not guarded by CheckModeAndCheckpoint; the copy goes straight to the SandboxDb whatever
      // the mode or checkpoint state.
      m_SandboxDb.CopyParentSandboxMembers(parentSandbox);
    }

    #endregion Methods and Properties

  }
}
