using System;
using System.Data;
using System.IO;
using Common.Logging;

using System.Collections.Generic;
using BellaVia.Data;
using BellaVia.Storage;
using System.Diagnostics;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
  /// <summary>
  /// see ISProject
  /// <p/>
  /// A Project contains the access functionality for a single project.
  /// It provides methods to create sandboxes that contain project data.
  /// It is represented by a file on the file system.
  /// </summary>
  public class SProject : ISProject
  {
    private static readonly string c_SProjectFile =
      NamingConvention.ProjectFileName + NamingConvention.ExtensionIndex;

    private static readonly ILog m_Log = LogManager.GetLogger(typeof (SProject));

    private static readonly ILog m_LogPerf = LogManager.GetLogger(
      (typeof (SProject)) + ".Performance");

    private const int c_DatabaseVersion1 = 1;
    private const int c_DatabaseVersion2 = 2;

    private readonly Guid m_RepositoryGuid;
    private readonly string m_RepositoryPath;
    private readonly Guid m_ProjectGuid;
    private readonly string m_ProjectSubdir;
    private readonly string m_ProjectDir;
    private readonly IMetadataFactory m_MetadataFactory;
    private readonly IGuidHelper m_GuidHelper;

    /// <summary>
    /// Overwritten with the stored version when opening or creating; version 1 means the
    /// deleted-sandbox tables are missing.
    /// </summary>
    private int m_CurrentDatabaseVersion = c_DatabaseVersion1; // just a default
    public enum ProjectOpenMode
    {
      Open,
      Create
    }

    private readonly ISProjectDatabase m_ProjectDb;

    private readonly SharedDisposeReference<IStreamMgr> m_srStreamMgr;
    private readonly SharedDisposeReference<IProjectLockHandling> m_srProjectLockHandling;
    private readonly SharedDisposeReference<ISandboxInfoInProjectDatabase> m_srSandboxProjectDb;

    private bool m_AlreadyDisposed;

    /// <summary>
    /// Called when a project is opened for another sandbox.
    /// A project can only be opened for an existing sandbox.
    /// </summary>
    public SProject(Guid repositoryGuid, string repositoryPath,
      Guid projectGuid, string projectSubdir, IMetadataFactory metadataFactory,
      IGuidHelper guidHelper )
 
    {
      try
      {
        m_Log.Debug(String.Format(Properties.Resources.ResPrj_OpenExistingProject,
          projectGuid, repositoryGuid));

        m_MetadataFactory = metadataFactory;
        m_GuidHelper = guidHelper;

        m_RepositoryGuid = repositoryGuid;
        m_RepositoryPath = repositoryPath;

        m_ProjectGuid = projectGuid;
        m_ProjectSubdir = projectSubdir;
        m_ProjectDir = Path.Combine(m_RepositoryPath, m_ProjectSubdir);

        string projectInfoFile = Path.Combine(m_ProjectDir, c_SProjectFile);

        CheckProjectDirAndFile(projectInfoFile, ref repositoryGuid, ref projectGuid, 
          ProjectOpenMode.Open, false);

        InitInterfaces(out m_ProjectDb, out m_srStreamMgr, out m_srProjectLockHandling,
          out m_srSandboxProjectDb, projectInfoFile, true);

        // Guards against a directory whose project database belongs to another project, for
        // example a wrong subdir.
        if (m_ProjectDb.GetProjectGuid() != m_ProjectGuid)
        {
          string s = String.Format(Properties.Resources.ResPrj_UnexpectedProjectGuid, 
            m_ProjectDb.GetProjectGuid(), projectGuid);
          m_Log.Error(s);
          throw new InvalidOperationException(s);
        }

        m_srStreamMgr.Ref.RefreshListOfSingleDbs();

        // InitInterfaces leaves the project locked, so the lock is released only after setup
        // succeeds; on failure Dispose releases the lock holder.
        m_srProjectLockHandling.Ref.UnlockProject();
      }
      catch
      {
        Dispose();
        throw;
      }
    }

    /// <summary>
    /// Called when a new project is created or if another sandbox for the same
    /// project is opened, again.
    /// </summary>
    public SProject(Guid repositoryGuid, string repositoryPath,
      Guid projectGuid, string projectSubdir,
      IProjectMetadata metadata, bool checkForNewProject, IMetadataFactory metadataFactory, IGuidHelper guidHelper)
    {
      try
      {
        m_Log.Debug(String.Format(Properties.Resources.ResPrj_CreateProject,
          projectGuid, repositoryGuid));

        m_MetadataFactory = metadataFactory;
        m_GuidHelper = guidHelper;

        m_RepositoryGuid = repositoryGuid;
        m_RepositoryPath = repositoryPath;

        m_ProjectGuid = projectGuid;
        m_ProjectSubdir = projectSubdir;
        m_ProjectDir = Path.Combine(m_RepositoryPath, m_ProjectSubdir);

        string projectInfoFile = Path.Combine(m_ProjectDir, c_SProjectFile);

        // Checked before CheckProjectDirAndFile creates the directory and before InitInterfaces,
        // because opening the database may create the file.
        bool alreadyExisted = File.Exists(projectInfoFile);

        CheckProjectDirAndFile(projectInfoFile, 
          ref repositoryGuid, ref projectGuid, ProjectOpenMode.Create, checkForNewProject);

        InitInterfaces(out m_ProjectDb, out m_srStreamMgr, out m_srProjectLockHandling,
          out m_srSandboxProjectDb,
          projectInfoFile, false);

        // Tables are created only for a new file; an existing project keeps its stored version,
        // which may still be 1.
        if (!alreadyExisted)
        {
          m_ProjectDb.CreateTablesV1();
          m_ProjectDb.CreateTablesV2();
        }

        m_CurrentDatabaseVersion = m_ProjectDb.GetProjectDbVersion();

        // The project guid and the project metadata are written in one transaction.
        m_ProjectDb.StartTransaction();
        m_ProjectDb.InsertProjectGuid(m_ProjectGuid);

        SetMetadata(metadata);

        m_ProjectDb.CommitTransaction();

        m_srStreamMgr.Ref.RefreshListOfSingleDbs();

        m_srProjectLockHandling.Ref.UnlockProject();
      }
      catch
      {
        Dispose();
        throw;
      }
    }

    ~SProject()
    {
      Dispose(false);
    }

    /// <summary>
    /// Should be called to free the project object. This will commit any pending 
    /// transaction and release all other resources. Access to other methods may 
    /// have side effects after the object has been disposed.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing)
    {
      // Makes repeated Dispose calls and the finalizer after Dispose do nothing.
      if (m_AlreadyDisposed)
      {
        return;
      }

      // Managed components are released only on explicit Dispose; the finalizer does not touch
      // objects that may already be finalized.
      if (isDisposing)
      {
        if (m_ProjectDb != null)
        {
          m_ProjectDb.Dispose();
        }

        if (m_srStreamMgr != null)
        {
          m_srStreamMgr.Release();
        }

        if (m_srProjectLockHandling != null)
        {
          m_srProjectLockHandling.Release();
        }

        if (m_srSandboxProjectDb != null)
        {
          m_srSandboxProjectDb.Release();
        }
      }

      m_AlreadyDisposed = true;
    }

    public void StartTransaction()
    {
      m_ProjectDb.StartTransaction();
    }

    public void CommitTransaction()
    {
      m_ProjectDb.CommitTransaction();
    }

    public void RollbackTransaction()
    {
      m_ProjectDb.RollbackTransaction();
    }

    public ISandbox CreateSandbox(IMetadata metadata, IEnumerable<Guid> parentGuids, 
      IDataSource dataSource)
    {
      return CreateSandbox(metadata, parentGuids, dataSource, SandboxTypeValue.Standard);
    }

    /// <summary>
    /// Called to create a sandbox
    /// </summary>
    /// <param name="metadata">Some information about the sandbox </param>
    /// <param name="parentGuids">The parent of the sandbox (if any) .</param>
    /// <param name="dataSource">The data source that was used to generate the data.</param>
    /// <param name="sandboxType">The type of the sandbox.</param>
    /// <returns>An interface to the new sandbox</returns>
    public ISandbox CreateSandbox(IMetadata metadata, IEnumerable<Guid> parentGuids, 
      IDataSource dataSource, SandboxTypeValue sandboxType)
    {
      return CreateSandboxHelper(metadata, parentGuids, dataSource, sandboxType);
    }

    public ISandbox CreateSandboxCopyOf(Guid parentGuid, IMetadata metadata, IDataSource dataSource)
    {
      m_Log.Debug(String.Format(Properties.Resources.ResPrj_CopySandbox,
        m_ProjectGuid, m_RepositoryGuid, parentGuid));

      List<Guid> parentList = new List<Guid>();
      parentList.Add(parentGuid);

      Sandbox sandbox = null;
      try
      {
        sandbox = CreateSandboxHelper(metadata, parentList, dataSource, SandboxTypeValue.Standard);
        // If the member copy fails, the new sandbox is disposed, but its database rows from
        // CreateSandboxHelper remain.
        sandbox.CopyParentSandboxMembers(parentGuid);
      }
      catch
      {
        if (sandbox != null)
        {
          sandbox.Dispose();
        }
        throw;
      }
      return sandbox;
    }

    public ISandbox OpenSandbox(Guid sandboxGuid, SandboxModeValue mode)
    {
      long dataSourceId;
      if (!m_ProjectDb.GetDataSourceIdForSandbox(out dataSourceId, sandboxGuid))
      {
        string s = String.Format(Properties.Resources.ResPrj_SandboxDoesNotExist,
          sandboxGuid, m_ProjectGuid);
        m_Log.Error(s);
        throw new InvalidOperationException(s);
      }


      // A sandbox with a checkpoint can only be read; write access is refused.
      if (mode == SandboxModeValue.Write &&
          m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(sandboxGuid))
      {
        string s = String.Format(Properties.Resources.ResPrj_SandboxWriteFailedCheckpoint,
          m_ProjectGuid, sandboxGuid);
        m_Log.Error(s);
        throw new InvalidOperationException(s);
      }

      return new Sandbox(m_RepositoryGuid, m_RepositoryPath, m_ProjectGuid, 
        m_ProjectSubdir, sandboxGuid, mode, dataSourceId, 
        m_ProjectDb.GetDataSource(dataSourceId), m_srStreamMgr, 
        m_srProjectLockHandling, m_srSandboxProjectDb);
      
    }

    public Guid RepositoryGuid
    {
      get { return m_RepositoryGuid; }
    }

    public Guid ProjectGuid
    {
      get { return m_ProjectGuid; }
    }

    public IList<Guid> GetSandboxes()
    {
      return m_ProjectDb.GetSandboxes();
    }

    public IList<Guid> GetSandboxes(string metaInfoName, string metaInfoValue)
    {
      return m_ProjectDb.GetSandboxes(metaInfoName, metaInfoValue);
    }

    public SandboxTypeValue GetSandboxType(Guid sandboxGuid)
    {
      return m_srSandboxProjectDb.Ref.GetSandboxType(sandboxGuid);
    }

    public Dictionary<Guid, IMetadata> GetSandboxMetaInfo()
    {
      IDictionary<Guid, long> sbDataSource = m_ProjectDb.GetSandboxesAndDataSources();

      Dictionary<Guid, IMetadata> metaInfo = new Dictionary<Guid, IMetadata>();

      foreach (KeyValuePair<Guid, long> kv in sbDataSource)
      {
        IMetadata mi = m_ProjectDb.GetMetadata(kv.Key);

        metaInfo.Add(kv.Key, mi);
      }

      return metaInfo;
    }

    public Dictionary<Guid, IList<Guid>> GetSandboxesWithParents()
    {
      return m_ProjectDb.GetSandboxesWithParents();
    }

    public IMetadata GetProjectMetadata()
    {
      return m_ProjectDb.GetMetadata(m_ProjectGuid);
    }

    public Dictionary<ISandbox, IDataSource> GetSandboxDataSource()
    {
      IDictionary<Guid, long> sbDataSource = m_ProjectDb.GetSandboxesAndDataSources();

      Dictionary<ISandbox, IDataSource> allSandboxData = new Dictionary<ISandbox, IDataSource>();

      foreach (KeyValuePair<Guid, long> kv in sbDataSource)
      {
        IDataSource datasource = m_ProjectDb.GetDataSource(kv.Value);

        ISandbox sandbox = new Sandbox(m_RepositoryGuid, m_RepositoryPath, 
          m_ProjectGuid,  m_ProjectSubdir, kv.Key, SandboxModeValue.Read,
          kv.Value, datasource, m_srStreamMgr, m_srProjectLockHandling, m_srSandboxProjectDb);

        allSandboxData.Add(sandbox, datasource);
      }

      return allSandboxData;
    }

    public IList<Guid> GetRootSandboxes()
    {
      return m_ProjectDb.GetRootSandboxes();
    }

    public long RegisterMetadataStrings(string permanentName, string displayName)
    {
      return InsertMetadataNameIfNotExistsAndReturnId(permanentName, displayName);
    }

    public bool HasMetadataString(string permanentName)
    {
      long id;
      
      bool exists = false;
      
      if (m_ProjectDb.HasMetadataId(out id, permanentName))
      {
        exists = true;
      }
      
      return exists;
    }

    public long GetMetadataStringId(string permanentName)
    {
      long id;
      
      if (!m_ProjectDb.HasMetadataId(out id, permanentName))
      {
        string s = String.Format(Properties.Resources.ResPrj_MetadataNotRegistered,
          permanentName, m_ProjectGuid);
        m_Log.Error(s);
        throw new ArgumentException(s);
      }
      
      return id;
    }

    public Dictionary<long, KeyValuePair<string, string>> GetAllMetadataStrings()
    {
      return m_ProjectDb.GetAllMetadataStrings();
    }

    /// <summary>
    /// Deletes a sandbox. Deletion is very restricted. There must not be any
    /// other sandbox that refers to a write-interval of that sandbox.
    /// The sandbox must not be modified and not be a parent element of any other 
    /// sandbox.
    /// </summary>
    /// <param name="sandboxToDelete">The sandbox to delete.</param>
    public void DeleteSandbox(Guid sandboxToDelete)
    {
      m_Log.Info(String.Format(Properties.Resources.ResPrj_DeleteSandbox,
        m_ProjectGuid, sandboxToDelete));

      // check whether the sandbox is maybe required as a tip sandbox for 
      // this project
      CheckTipSandboxForDeleteSandbox(sandboxToDelete);

      Dictionary<uint, StreamState> streamsOfSandbox = null;
      Dictionary<uint, ISingleDatabase> singleDbsOfSandbox = null;

      // now the project is locked - there shall be no problems with concurrent
      // access anymore...
      m_srProjectLockHandling.Ref.LockProject();
      try
      {
        // check that the sandbox does not have a locked checkpoint...
        if (m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(sandboxToDelete))
        {
          string s = String.Format(
            Properties.Resources.ResPrj_DeleteSandboxFailedCheckpoint,
            m_ProjectGuid, sandboxToDelete);
          m_Log.Error(s);
          throw new InvalidOperationException(s);
        }
   
        // get all streams of sandbox
        m_srStreamMgr.Ref.RefreshListOfSingleDbs();
        streamsOfSandbox = m_srStreamMgr.Ref.GetStreamStatesForSandbox(sandboxToDelete);

        // check whether all streams of sandbox are unused
        CheckAllStreamsAreUnlocked(sandboxToDelete, streamsOfSandbox);
      }
      catch (Exception)
      {
        // The project lock is released on failure; no streams are locked yet at this point.
        m_srProjectLockHandling.Ref.UnlockProject();
        throw;
      }

      // From here on the project lock is held and the streams are being locked, so any failure
      // must release both and reload the single database list, since some databases may already
      // have been removed from the stream manager.
      try
      {
        // lock all streams of that sandbox, otherwise checks could be invalid 
        LockStreamsOfSandbox(streamsOfSandbox);

        // ensure single dbs are opened in streammgr
        singleDbsOfSandbox =
          GetSingleDbsOfSandbox(ref sandboxToDelete, streamsOfSandbox);

        CheckBlobReferencesForForeignSandboxes(sandboxToDelete, singleDbsOfSandbox);

        // close all the dbs of sandbox to delete...
        foreach (var kvPair in singleDbsOfSandbox)
        {
          // remove from streammgr and dispose them
          m_srStreamMgr.Ref.RemoveSingleDb(kvPair.Key);
          kvPair.Value.Dispose();
        }
      }
      catch (Exception)
      {
        m_srProjectLockHandling.Ref.UnlockProject();
        UnLockStreamsOfSandbox(streamsOfSandbox);
        m_srStreamMgr.Ref.RefreshListOfSingleDbs();
        throw;
      }
      {
        {
          Dictionary<string, FileStream> allFilesOfSandbox = null;
          // The project stays locked for this whole block, and the finally releases it whether or
          // not the files were deleted. On failure the catch closes the files still open and
          // unlocks the streams, so the sandbox can be opened or deleted again.
          try
          {
            // open all files for exclusive read - we could not use any new 
            // single database, because the project was locked...
            allFilesOfSandbox =
              OpenAllFilesOfSandboxForExclusiveRead(ref sandboxToDelete, streamsOfSandbox);

            // sanitize all read-only flags
            RemoveAllReadOnlyFlags(allFilesOfSandbox);

            // remove the globalunblobinfo..
            m_ProjectDb.RemoveAllReferencesToSandbox(sandboxToDelete);

            IDictionary<uint, ISingleDatabase> singleDbs = m_srStreamMgr.Ref.ListOfSingleDbs;
            // .. and remove all the blobuinfo of that sandbox that may still be in other
            // single databases
            foreach (var kvPair in singleDbs)
            {
              kvPair.Value.RemoveReferenceToSandbox(sandboxToDelete);
            }

            // now delete all files ...
            foreach (var kvPair in allFilesOfSandbox)
            {
              // Each handle must be disposed before File.Delete, because the file is still open
              // with FileShare.None.
              kvPair.Value.Dispose();
              File.Delete(kvPair.Key);
            }
          }
          catch (Exception)
          {
            if (null != allFilesOfSandbox)
            {
              foreach (var kvPair in allFilesOfSandbox)
              {
                kvPair.Value.Dispose();
              }
            }
            UnLockStreamsOfSandbox(streamsOfSandbox);
            throw;
          }
          finally
          {
            m_srProjectLockHandling.Ref.UnlockProject();
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
          }
        }
      }
    }

    private void CheckTipSandboxForDeleteSandbox(Guid sandboxToDelete)
    {
      // A sandbox that is the tip for any identification cannot be deleted; Data[1] marks this
      // cause for callers.
      IDictionary<string, Guid> tipSb = RetrieveAllTipSandboxes();
      if (tipSb.Values.Contains(sandboxToDelete))
      {
        string s = String.Format(Properties.Resources.ResPrj_DeleteSandboxTipSandbox,
          m_ProjectGuid, sandboxToDelete);
        m_Log.Error(s);
        Exception ex = new InvalidOperationException(s);
        ex.Data.Add(1, "tip sandbox");
        throw ex;
      }
    }

    /// <summary>
    /// Returns whether this object is read-only. This is the case for instance
    /// if another project object locks it for updating the project structure...
    /// <p/>
    /// Most probable this information will rarely used. The problem in this
    /// lock scenario, is not that a sandbox can be opened for another sandbox. 
    /// This might be the case while a sandbox is copied. 
    /// The real problem is, the the underlying sdb-file is locked and you cannot
    /// resize/copy it for writing. Therefore, we provide this function.
    /// A normal user will not use it for most projects.
    /// </summary>
    /// <returns>Whether the project is read-only.</returns>
    public bool IsReadOnly()
    {
      return m_srProjectLockHandling.Ref.IsReadOnly();
    }

    /// <summary>
    /// Shrinks the containers of each sandbox that holds blobs no object uses any more; a
    /// read-only project is left as it is.
    /// </summary>
    public void Shrink()
    {
      if (IsReadOnly())
      {
        return;
      }
      m_srStreamMgr.Ref.RefreshListOfSingleDbs();
      IDictionary<uint, ISingleDatabase> allSingleDbs = m_srStreamMgr.Ref.ListOfSingleDbs;
      foreach (Guid sandboxGuid in GetSandboxes())
      {
        bool needed = false;
        foreach (uint streamID in m_srStreamMgr.Ref.GetStreamStatesForSandbox(sandboxGuid).Keys)
        {
          needed |= allSingleDbs.ContainsKey(streamID) && allSingleDbs[streamID].CalculateSizeRemovableBlobs() > 0;
        }
        if (needed)
        {
          using (ISandbox sb = OpenSandbox(sandboxGuid, SandboxModeValue.Read))
          {
            sb.Shrink();
          }
        }
      }
    }


    private void CheckProjectDirAndFile(string projectInfoFile, ref Guid repositoryGuid,
      ref Guid projectGuid, ProjectOpenMode projectOpenMode, bool checkForNewProject)
    {
      // check for existing project...
      if (projectOpenMode == ProjectOpenMode.Open)
      {
        if (!Directory.Exists(m_ProjectDir))
        {
          m_Log.Error(String.Format(Properties.Resources.ResPrj_ProjectPathDoesNotExist,
            m_ProjectDir, m_ProjectGuid, m_RepositoryGuid));
          throw new ArgumentException(String.Format(
            Properties.Resources.ResPrj_ProjectPathDoesNotExist,
            m_RepositoryGuid, m_ProjectGuid, m_ProjectDir));
        }

        if (!File.Exists(projectInfoFile))
        {
          m_Log.Error(String.Format(Properties.Resources.ResPrj_ProjectFileMissing,
            projectInfoFile, m_ProjectGuid, m_RepositoryGuid));
          throw new ArgumentException(String.Format(
            Properties.Resources.ResPrj_ProjectFileMissing,
            m_ProjectGuid, m_RepositoryGuid, projectInfoFile));
        }
      }
      else
      {
        // With checkForNewProject false an existing directory is reused, which allows reopening;
        // CreateDirectory does nothing when the directory already exists.
        if (checkForNewProject && Directory.Exists(m_ProjectDir))
        {
          m_Log.Error(String.Format(Properties.Resources.ResPrj_ProjectDirectoryAlreadyExists,
            m_ProjectDir, m_ProjectGuid, m_RepositoryGuid));
          throw new ArgumentException(String.Format(
            Properties.Resources.ResPrj_ProjectPathAlreadyExists,
            m_RepositoryGuid, m_ProjectGuid, m_ProjectDir));
        }
        Directory.CreateDirectory(m_ProjectDir);
      }
    }

    private void InitInterfaces(out ISProjectDatabase projectDb,
      out SharedDisposeReference<IStreamMgr> srStreamMgr,
      out SharedDisposeReference<IProjectLockHandling> srProjectLockHandling,
      out SharedDisposeReference<ISandboxInfoInProjectDatabase> srSandboxProjectDb,
      string projectInfoFile, bool bOpenExisting)
    {
      DatabaseCommon dbCommon = null;
      SharedDisposeReference<DatabaseCommon> srDbCommon = null;
      projectDb = null;

      IStreamMgr streamMgr = null;
      srStreamMgr = null;

      IProjectLockHandling projectLockHandling = null;

      srProjectLockHandling = null;
      ISandboxInfoInProjectDatabase sandboxProjectDb = null;
      srSandboxProjectDb = null;
      try
      {
        projectLockHandling = new ProjectLockHandling(m_ProjectGuid, m_ProjectDir);
        srProjectLockHandling = new SharedDisposeReference<IProjectLockHandling>(
          projectLockHandling);

        // A new project cannot be created when the lock handling reports the project as read-only.
        if (!bOpenExisting && srProjectLockHandling.Ref.IsReadOnly())
        {
          throw new ReadOnlyException(
            Properties.Resources.ResPrj_CannotCreateProjectDestReadonly);
        }

        dbCommon = new DatabaseCommon(projectInfoFile, m_GuidHelper, m_MetadataFactory);
        srDbCommon = new SharedDisposeReference<DatabaseCommon>(dbCommon);

        projectDb = new SProjectDatabase(m_GuidHelper, srDbCommon, bOpenExisting);

        streamMgr = new StreamMgr(m_ProjectGuid, m_ProjectDir, m_GuidHelper, m_MetadataFactory,
          srDbCommon);
        srStreamMgr = new SharedDisposeReference<IStreamMgr>(streamMgr);

        sandboxProjectDb = new SandboxInfoInProjectDatabase(m_ProjectGuid, m_GuidHelper, 
          srDbCommon);
        srSandboxProjectDb = new SharedDisposeReference<ISandboxInfoInProjectDatabase>(
          sandboxProjectDb);

        // For a new project the version is read after its tables exist, in the constructor.
        if (bOpenExisting)
        {
          m_CurrentDatabaseVersion = srDbCommon.Ref.GetProjectDbVersion();
        }

      }
      catch (Exception e)
      {
        string s = String.Format(Properties.Resources.ResPrj_ProjectInitFailed,
          m_ProjectGuid, e.Message);
        m_Log.Error(s);

        // on error, release all resources, so garbage collector does not have
        // to do it - otherwise race conditions may occur that will cause
        // exceptions about missing files while other processes try to operate...
        if (projectDb != null)
        {
          projectDb.Dispose();
          projectDb = null;
        }

        if (srStreamMgr != null)
        {
          srStreamMgr.Release();
          srStreamMgr = null;
        }

        if (srProjectLockHandling != null)
        {
          srProjectLockHandling.Release();
          srProjectLockHandling = null;
        }

        if (srSandboxProjectDb != null)
        {
          srSandboxProjectDb.Release();
          srSandboxProjectDb = null;
        }

        throw;
      }
      finally
      {
        // Each consumer holds its own shared reference to dbCommon, so this local reference is
        // always released, on success as well as failure.
        if (srDbCommon != null)
        {
          srDbCommon.Release();
        }
      }
    }

    private void SetMetadata(IProjectMetadata projectMetadata)
    {
      IDictionary<long, int> intEntries = GetMetadataFromProjectMetadata(projectMetadata.IntEntries);
      IDictionary<long, double> doubleEntries = GetMetadataFromProjectMetadata(projectMetadata.DoubleEntries);
      IDictionary<long, string> stringEntries = GetMetadataFromProjectMetadata(projectMetadata.StringEntries);
      // Project metadata has no binary entries, so an empty map is passed.
      IDictionary<long, byte[]> data = new Dictionary<long, byte[]>();

      IMetadata metadata = m_MetadataFactory.Create(intEntries, stringEntries, doubleEntries, data);

      m_ProjectDb.AddMetadata(m_ProjectGuid, metadata);
    }

    private IDictionary<long, T> GetMetadataFromProjectMetadata<T>(
      IDictionary<string, KeyValuePair<string, T>> projectMetadata)
    {
      Dictionary<long, T> metadata = new Dictionary<long, T>();

      foreach (KeyValuePair<string, KeyValuePair<string, T>> kv in projectMetadata)
      {
        string permanentName = kv.Key;
        string displayName = kv.Value.Key;
        T value = kv.Value.Value;

        // Registering an existing permanent name returns its id, so repeated names map to the same
        // key; if a name occurred twice, Add would throw.
        long stringId = RegisterMetadataStrings(permanentName, displayName);
        metadata.Add(stringId, value);
      }
      return metadata;
    }

    private Sandbox CreateSandboxHelper(IMetadata metadata, IEnumerable<Guid> parentGuids, 
      IDataSource dataSource, SandboxTypeValue sandboxType)
    {
      string s;
      if (dataSource == null)
      {
        s = String.Format(Properties.Resources.ResPrj_DataSourceNull, m_ProjectGuid);
        m_Log.Fatal(s);
        throw new ArgumentException(s);
      }

      // get a new guid and prepare project database for next sandbox...
      Guid newGuid = Guid.NewGuid();

      long newDatasourceId;
      try
      {
        m_ProjectDb.StartTransaction();

        if (parentGuids != null)
        {
          foreach (Guid parentGuid in parentGuids)
          {
            // A parent is accepted only if it has a checkpoint or is itself a checkpoint sandbox,
            // so a parent cannot change after a child depends on it.
            if (!m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(parentGuid) && 
              m_srSandboxProjectDb.Ref.GetSandboxType(parentGuid) != SandboxTypeValue.Checkpoint)
            {
              s = String.Format(Properties.Resources.ResPrj_ParentSandboxNotAllowed,
                m_ProjectGuid, m_RepositoryGuid, parentGuid);
              m_Log.Error(s);
              throw new InvalidOperationException(s);
            }
          }
        }

        m_ProjectDb.AddMetadata(newGuid, metadata);

        // A null parentGuids creates a root sandbox with no parent rows.
        AddSandboxParents(newGuid, parentGuids);

        // Identical data sources share one row, so the existing id is reused.
        newDatasourceId = InsertDatasourceIfNotExistsAndReturnId(dataSource);
        m_ProjectDb.InsertSandboxDatasource(newGuid, newDatasourceId);

        m_ProjectDb.InsertSandboxInfo(newGuid, sandboxType);
        m_ProjectDb.CommitTransaction();

      }
      catch
      {
        // Any failure undoes the metadata, parents and data source rows written so far.
        m_ProjectDb.RollbackTransaction();
        throw;
      }

      // open a shared sandbox in write mode for updating
      return new Sandbox(m_RepositoryGuid, m_RepositoryPath, m_ProjectGuid, 
        m_ProjectSubdir, newGuid, SandboxModeValue.Write, newDatasourceId, 
        m_ProjectDb.GetDataSource(newDatasourceId), m_srStreamMgr, 
        m_srProjectLockHandling, m_srSandboxProjectDb);
    }

    private void AddSandboxParents(Guid sandboxGuid, IEnumerable<Guid> parentGuids)
    {
      if (parentGuids != null)
      {
        long sandboxGuidA;
        long sandboxGuidB;
        m_GuidHelper.GuidToInt(out sandboxGuidA, out sandboxGuidB, sandboxGuid);

        foreach (Guid parentGuid in parentGuids)
        {
          m_ProjectDb.AddSandboxParent(sandboxGuidA, sandboxGuidB, parentGuid);
        }
      }
    }

    private long InsertDatasourceIfNotExistsAndReturnId(IDataSource datasource)
    {
      long datasourceId;
      if (!m_ProjectDb.HasDataSource(out datasourceId, datasource))
      {
        m_ProjectDb.InsertDataSource(datasource);

        // The row is read back after insertion to get its id; if it still cannot be found, an
        // exception is thrown.
        if (!m_ProjectDb.HasDataSource(out datasourceId, datasource))
        {
          string s = String.Format(Properties.Resources.ResPrj_InsertDatasourceFailed,
            datasource.ProgramName, datasource.ProgramVersion, m_ProjectGuid);
          m_Log.Error(s);
          throw new InvalidOperationException(s);
        }
      }
      return datasourceId;
    }

    private long InsertMetadataNameIfNotExistsAndReturnId(string permanentName, 
      string displayName)
    {
      long id;
      if (!m_ProjectDb.HasMetadataId(out id, permanentName))
      {
        m_ProjectDb.InsertMetadataId(permanentName, displayName);

        // The id is read back after insertion; if the name still cannot be found, an exception is
        // thrown.
        if (!m_ProjectDb.HasMetadataId(out id, permanentName))
        {
          string s = String.Format(Properties.Resources.ResPrj_InsertMetadataFailed, 
            m_ProjectGuid, permanentName, displayName);
          m_Log.Error(s);
          throw new InvalidOperationException(s);
        }
      }
      return id;
    }


    private void LockStreamsOfSandbox(Dictionary<uint, StreamState> streamsOfSandbox)
    {
      foreach (KeyValuePair<uint, StreamState> streamState in streamsOfSandbox)
      {
        m_srStreamMgr.Ref.LockStream(streamState.Key);
      }
    }

    private void UnLockStreamsOfSandbox(Dictionary<uint, StreamState> streamsOfSandbox)
    {
      foreach (KeyValuePair<uint, StreamState> streamState in streamsOfSandbox)
      {
        m_srStreamMgr.Ref.UnlockStream(streamState.Key);
      }
    }

    private Dictionary<string, FileStream> OpenAllFilesOfSandboxForExclusiveRead(
      ref Guid sandboxToDelete, 
      Dictionary<uint, StreamState> streamsOfSandbox)
    {
      Dictionary<string, FileStream> allFilesOfSandbox = new Dictionary<string, FileStream>();
      foreach (var kvPair in streamsOfSandbox)
      {
        string filenameStreamIndex =
          NamingConvention.GetStreamIndexName(m_ProjectGuid, kvPair.Key);
        filenameStreamIndex = Path.Combine(m_ProjectDir, filenameStreamIndex);

        string filenameStreamContainer =
          NamingConvention.GetStreamContainerName(m_ProjectGuid, kvPair.Key);
        filenameStreamContainer = Path.Combine(m_ProjectDir, filenameStreamContainer);

        FileStream fsStreamIndex;
        FileStream fsStreamContainer;

        bool fileStreamIndexOk = UnmanagedFileLoader.GetFileStreamNoThrow(out fsStreamIndex, filenameStreamIndex,
          FileMode.Open, FileAccess.Read, FileShare.None);
        bool fileStreamContainerOk = UnmanagedFileLoader.GetFileStreamNoThrow(out fsStreamContainer, filenameStreamContainer,
          FileMode.Open, FileAccess.Read, FileShare.None);
        
        // If either file of any stream cannot be opened exclusively, every handle opened so far is
        // released and the delete is aborted, so no files are deleted.
        if (!fileStreamIndexOk || !fileStreamContainerOk)
        {
          // not all files could be opened exclusively. Unfortunately there are further
          // references to single data bases. 
          foreach (var openedFile in allFilesOfSandbox)
          {
            openedFile.Value.Dispose();
          }
          allFilesOfSandbox.Clear();
          // The one file of this stream that did open is released too.
          if (fileStreamIndexOk)
          {
            fsStreamIndex.Dispose();
          }
          if (fileStreamContainerOk)
          {
            fsStreamContainer.Dispose();
          }

          // Names the file that failed; when both fail, the index file is reported.
          string conflictingStreamFile = (fileStreamIndexOk ? filenameStreamContainer : filenameStreamIndex);
          string s = String.Format(Properties.Resources.ResPrj_CannotDeleteSandboxFileNotExclusive,
            m_ProjectGuid, sandboxToDelete, conflictingStreamFile);
          m_Log.Error(s);
          throw new InvalidOperationException(s);
        }
        allFilesOfSandbox.Add(filenameStreamIndex, fsStreamIndex);
        allFilesOfSandbox.Add(filenameStreamContainer, fsStreamContainer);
      }
      return allFilesOfSandbox;
    }

    private void CheckBlobReferencesForForeignSandboxes(Guid sandboxToDelete, 
      Dictionary<uint, ISingleDatabase> dbsOfSandbox)
    {
      foreach (KeyValuePair<uint, ISingleDatabase> singleDb in dbsOfSandbox)
      {
        if (singleDb.Value.AreBlobsUsedByOtherSandboxes(sandboxToDelete))
        {
          string s = String.Format(Properties.Resources.ResPrj_CannotDeleteSandboxBlobsAreReused, 
            m_ProjectGuid, sandboxToDelete);
          m_Log.Fatal(s);
          throw new InvalidOperationException(s);
        }
      }
    }

    private Dictionary<uint, ISingleDatabase> GetSingleDbsOfSandbox(ref Guid sandboxToDelete,
      Dictionary<uint, StreamState> streamsOfSandbox)
    {
      IDictionary<uint, ISingleDatabase> allSingleDbs = m_srStreamMgr.Ref.ListOfSingleDbs;

      Dictionary<uint, ISingleDatabase> dbsOfSandbox = new Dictionary<uint, ISingleDatabase>();

      foreach (KeyValuePair<uint, StreamState> kv in streamsOfSandbox)
      {
        // Every stream of the sandbox must have a single database loaded; a missing one aborts the
        // delete before anything is removed.
        if (allSingleDbs.ContainsKey(kv.Key))
        {
          dbsOfSandbox.Add(kv.Key, allSingleDbs[kv.Key]);
        }
        else
        {
          string s = String.Format(Properties.Resources.ResPrj_CannotDeleteSandboxUnexpectedPart,
            m_ProjectGuid, sandboxToDelete, kv.Key);
          m_Log.Fatal(s);
          throw new InvalidOperationException(s);
        }
      }
      return dbsOfSandbox;
    }


    private void CheckAllStreamsAreUnlocked(Guid sandboxToDelete,
      Dictionary<uint, StreamState> streamsOfSandbox)
    {
      bool streamsAreUnlocked = true;
      foreach (KeyValuePair<uint, StreamState> streamState in streamsOfSandbox)
      {
        // Any stream that is not Unlocked, in any state, blocks deletion.
        if (StreamState.IsNotLocked != streamState.Value)
        {
          streamsAreUnlocked = false;
          break;
        }
      }
      

      if (!streamsAreUnlocked)
      {
        string s = String.Format(Properties.Resources.ResPrj_CannotDeleteSandboxPartLocked,
          m_ProjectGuid, sandboxToDelete);
        m_Log.Error(s);
        throw new InvalidOperationException(s);
      }
    }


    private void RemoveAllReadOnlyFlags(Dictionary<string, FileStream> allFiles)
    {
      foreach (var kvPair in allFiles)
      {
        FileAttributes attr = File.GetAttributes(kvPair.Key);
        // File.Delete fails on read-only files, so the flag is cleared first.
        attr &= ~(FileAttributes.ReadOnly);
        File.SetAttributes(kvPair.Key, attr);
      }

    }

    public Guid GetTipSandbox(string identification)
    {
      return m_ProjectDb.GetTipSandbox(identification);
    }

    public bool HasTipSandbox(string identification)
    {
      return m_ProjectDb.HasTipSandbox(identification);
    }

    public IDictionary<string, Guid> RetrieveAllTipSandboxes()
    {
      return m_ProjectDb.RetrieveAllTipSandboxes();
    }

    public void SetTipSandbox(string identification, Guid sandboxGuid)
    {
      m_ProjectDb.SetTipSandbox(identification, sandboxGuid);
    }

    /// <summary>
    /// Returns true if a sandbox has a checkpoint. Sandboxes with a checkpoint
    /// cannot be modified anymore. Therefore this method is relevant for 
    /// cases in which a sandbox shall be modified. The checkpoint property
    /// is located in the project database.
    /// </summary>
    /// <param name="sandboxGuid">Sandbox to check...</param>
    /// <returns>Whether the sandbox has a checkpoint...</returns>
    public bool SandboxHasCheckpoint(Guid sandboxGuid)
    {
      return m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(sandboxGuid);
    }

    /// <summary>
    /// Deletes a sandbox that has a checkpoint. This method is much less restricted
    /// than the simple delete sandbox. 
    /// </summary>
    public void DeleteSandboxWithCheckpoint(Guid sandboxToDelete, IDeleteSandboxInfo deleteInfo)
    {
      m_Log.Info(String.Format(Properties.Resources.ResPrj_DeleteSandboxWithCheckpoint,
        m_ProjectGuid, sandboxToDelete));

      // A version 1 project database has no table for deleted sandboxes, so the version 2 tables
      // are created before the sandbox is marked deleted.
      UpdateDatabaseSchema();

      // check whether the sandbox is maybe required as a tip sandbox for 
      // this project
      CheckTipSandboxForDeleteSandbox(sandboxToDelete);
      // Rejects a sandbox already marked deleted, so it is not marked deleted twice.
      CheckForNonDeleted(sandboxToDelete);

      // Only a sandbox with a checkpoint takes this path; sandboxes without one must go through
      // DeleteSandbox. Data[1] lets callers tell this case apart from the others.
      if (!m_srSandboxProjectDb.Ref.SandboxHasCheckpoint(sandboxToDelete))
      {
        string s = String.Format(Properties.Resources.Culture, Properties.Resources.ResPrj_SandboxNoCheckPoint,
          sandboxToDelete, m_ProjectGuid);
        Exception ex = new InvalidOperationException(s);
        ex.Data.Add(1, "no checkpoint");
        throw ex;
      }


      Dictionary<uint, StreamState> streamsOfSandbox = null;

      m_srProjectLockHandling.Ref.LockProject();
      try
      {
        m_srStreamMgr.Ref.RefreshListOfSingleDbs();
        streamsOfSandbox = m_srStreamMgr.Ref.GetStreamStatesForSandbox(sandboxToDelete);

        CheckAllStreamsAreUnlocked(sandboxToDelete, streamsOfSandbox);
      }
      catch (Exception)
      {
        m_srProjectLockHandling.Ref.UnlockProject();
        throw;
      }

      IDictionary<uint, ISingleDatabase> allSingleDbs = new Dictionary<uint, ISingleDatabase>();
      ICollection<uint> startedTransactionOn = new List<uint>();
      
      try
      {
        allSingleDbs = m_srStreamMgr.Ref.ListOfSingleDbs;
        startedTransactionOn = new List<uint>(allSingleDbs.Count);
        // we expect all single databases to be unlocked, therefore they cannot be changed...
        foreach (KeyValuePair<uint, ISingleDatabase> kvPair in allSingleDbs)
        {
          // Every single database of the project gets a transaction, not just those of the
          // sandbox, because any of them may hold references to the sandbox being deleted.
          kvPair.Value.StartTransaction();
          startedTransactionOn.Add(kvPair.Key);
        }

        // remove references to all streams and prepare all stream databases
        foreach (KeyValuePair<uint, ISingleDatabase> kvPair in allSingleDbs)
        {
          kvPair.Value.RemoveReferenceToSandbox(sandboxToDelete);
        }

        // now insert DeleteInformation into project database...
        m_ProjectDb.MarkSandboxDeleted(sandboxToDelete, deleteInfo);

        // everything went well, so commit all those changes with writing checkpoint
        // to files...
        foreach (KeyValuePair<uint, ISingleDatabase> kvPair in allSingleDbs)
        {
          kvPair.Value.CommitTransaction();
          // Removing the key as each commit succeeds keeps the rollback in the catch block from
          // touching a database that has already committed.
          startedTransactionOn.Remove(kvPair.Key);
        }

        // this commits space for sandbox deleted..
        using (ISandbox sb = OpenSandbox(sandboxToDelete, SandboxModeValue.Read))
        {
          sb.Shrink();
        }
      }
      catch
      {
        // Rolls back only the single databases whose transaction was started and not yet
        // committed; a failure after some commits leaves those commits in place, because committed
        // keys are removed from this list.
        foreach (uint singleDbInTransaction in startedTransactionOn)
        {
          ISingleDatabase singleDb = allSingleDbs[singleDbInTransaction];
          singleDb.RollbackTransaction();
        }
        throw;
      }
      finally
      {
        m_srProjectLockHandling.Ref.UnlockProject();
      }
    }

    /// <summary>
    /// Returns all sandboxes which are deleted...
    /// </summary>
    /// <returns>The deleted sandboxes with their delete information.</returns>
    public IDictionary<Guid, IDeleteSandboxInfo> GetDeletedSandboxes()
    {
      // A version 1 database has no deleted-sandbox tables, so an empty result is returned instead
      // of querying tables that do not exist.
      if (m_CurrentDatabaseVersion > c_DatabaseVersion1)
      {
        return m_ProjectDb.GetDeletedSandboxes(new DeleteSandboxInfoFactory());
      }
      return new Dictionary<Guid, IDeleteSandboxInfo>();
    }

    private void CheckForNonDeleted(Guid sandboxGuid)
    {
      IDictionary<Guid, IDeleteSandboxInfo> deletedSandboxes = GetDeletedSandboxes();
      if (deletedSandboxes.ContainsKey(sandboxGuid))
      {
        string s = String.Format(
          Properties.Resources.Culture, 
          Properties.Resources.ResPrj_SandboxAlreadyDeleted,
          sandboxGuid, m_ProjectGuid);
        m_Log.Error(s);
        Exception ex = new InvalidOperationException(s);
        ex.Data.Add(1, "already deleted");
        throw ex;
      }
    }

    private void UpdateDatabaseSchema()
    {
      if (c_DatabaseVersion1 == m_CurrentDatabaseVersion)
      {
        m_ProjectDb.CreateTablesV2();
        m_CurrentDatabaseVersion = c_DatabaseVersion2;
      }
    }

    /// <summary>
    /// Returns the database version of the loaded project.
    /// </summary>
    /// <returns>The project database version.</returns>
    public int GetProjectVersion()
    {
      return m_ProjectDb.GetProjectDbVersion();
    }

  }
}
