namespace BellaVia.Storage
{
  using BellaVia.Storage.Properties;
  using BellaVia.Storage.Utilities;
  using Common.Logging;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;

  /// <summary>
  /// Creates streams stored as files in a container directory.
  /// </summary>
  public class StreamFactory : IStreamFactory, IDisposable
  {
    private string m_Path;
    private Guid m_ContainerGuid;
    private static char[] s_Trim = new char[] { '\\', ' ' };
    /// <summary>
    /// Extra free space, in bytes, required beyond the stream's size before a journal is created; a
    /// 5,000,000 byte stream needs 6,000,000 bytes free.
    /// </summary>
    private static long s_PaddingBytes = 1000000;

    private SharedDisposeReference<IStreamMgr> m_srStreamMgr;
    private bool m_AlreadyDisposed = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="StreamFactory"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    public StreamFactory(string path, Guid containerGuid, SharedDisposeReference<IStreamMgr> srStreamMgr)
    {
      // Trailing backslashes and spaces are removed, so "C:\\data\\ " becomes "C:\\data" before
      // paths are combined.
      m_Path = path.TrimEnd(s_Trim);
      m_ContainerGuid = containerGuid;

      if (!Directory.Exists(m_Path))
      {
        throw new ArgumentException(string.Format(Resources.ResIntF_ContainerDirectoryDoesNotExist, m_Path));
      }

      m_srStreamMgr = srStreamMgr;
      // Paired with the Release in Dispose; every constructed factory must be disposed or the
      // reference is held until finalization, where it is not released.
      m_srStreamMgr.AddRef();
    }

    ~StreamFactory()
    {
      Dispose(false);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="isDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool isDisposing)
    {
      // Makes Dispose idempotent so the shared reference is released at most once.
      if (m_AlreadyDisposed)
      {
        return;
      }

      // The shared reference is released only on explicit Dispose, never from the finalizer,
      // because it may already be collected then.
      if (isDisposing)
      {
        if (m_srStreamMgr != null)
        {
          m_srStreamMgr.Release();
        }
      }

      m_AlreadyDisposed = true;
    }

    /// <summary>
    /// Gets the container unique identifier.
    /// </summary>
    /// <value>The container unique identifier.</value>
    public Guid ContainerGuid
    {
      get
      {
        return m_ContainerGuid;
      }
    }

    /// <summary>
    /// Creates the read only stream.
    /// </summary>
    /// <param name="streamID">The stream ID.</param>
    /// <returns></returns>
    public Stream CreateReadOnlyStream(uint streamID)
    {
      string filename = GetFilenameForStream(streamID);
      Stream s = null;

      StreamState state = m_srStreamMgr.Ref.GetStreamState(streamID);

      // Any state other than DoesNotExist is treated as having a file on disk;
      // FileShare.ReadWrite lets a writer keep the file open while it is read.
      if (StreamState.DoesNotExist != state)
      {
        s = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        m_Log.Info(string.Format(Resources.ResIntF_OpenStreamRead, filename));
      }
      else
      {
        // Thrown when the project database has no file for this stream ID in this container.
        throw new ArgumentException(string.Format(Resources.ResIntF_StreamDoesNotExist, m_ContainerGuid, streamID));
      }

      return s;
    }

    /// <summary>
    /// Creates a read write stream.
    /// </summary>
    /// <param name="streamID">The stream ID.</param>
    /// <returns></returns>
    public Stream CreateReadWriteStream(out uint streamID, out bool bCreateNew, Guid sandboxGuid)
    {
      streamID = 0;
      FileStream fstreamReadWrite = null;
      bool hasExistingStreamID = false;
      bCreateNew = false;

      // Are there already streams created to write in this sandbox
      //     - if so, it must contain an IsNotLocked stream, because
      //             a Sandbox cannot have more than one writeable stream, when
      //             it was successfully committed
      //  loop through streams in project, find sandboxes that match with this Sandbox Guid
      //    and whose state is IsNotLocked...    
      //
      foreach (KeyValuePair<uint, StreamState> kvpStreamIDAndState in m_srStreamMgr.Ref.GetStreamStatesForSandbox(sandboxGuid))
      {
        if (StreamState.IsNotLocked == kvpStreamIDAndState.Value)
        {
          string filename = GetFilenameForStream(kvpStreamIDAndState.Key);
          // A stream whose file cannot be opened, for example because another writer holds it, is
          // skipped and the next IsNotLocked stream is tried.
          if (UnmanagedFileLoader.GetFileStreamNoThrow(out fstreamReadWrite, filename, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
          {
            streamID = kvpStreamIDAndState.Key;
            // Locks the stream in the database only after the file was opened, so a failed open
            // leaves no lock behind.
            m_srStreamMgr.Ref.LockStream(streamID);
            hasExistingStreamID = true;
            m_Log.Info(string.Format(Resources.ResIntF_OpenStreamRW, streamID));
            break;
          }
        }
      }

      if (false == hasExistingStreamID)
      {
        // Otherwise, create a new read-write stream for us.
        fstreamReadWrite = CreateReadWriteStreamNew(out streamID, sandboxGuid);
        m_Log.Info(string.Format(Resources.ResIntF_CreateStreamRW, streamID));
        // Tells the caller the stream is new and empty rather than reopened with earlier content.
        bCreateNew = true;
      }
      if (null == fstreamReadWrite)
      {
        throw new InvalidOperationException(string.Format(Resources.ResIntF_InvalidReadWriteStream, m_Path));
      }

      return fstreamReadWrite;
    }

    public Stream CreateJournalWriteStream(uint streamID)
    {
      long numberOfBytesNeeded = s_PaddingBytes;
      // Stays at -1 when disk info cannot be read, and the space check below is then skipped.
      long numberOfBytesAvailable = -1;

      try
      {
        // First check that we have disk space
        string filename = GetFilenameForStream(streamID);

        FileInfo fileInfo = new FileInfo(filename);
        // Throws FileNotFoundException if the stream file is missing; only ArgumentException is
        // caught below.
        numberOfBytesNeeded += fileInfo.Length;

        DriveInfo driveInfo = new DriveInfo(Directory.GetDirectoryRoot(filename));
        numberOfBytesAvailable = driveInfo.AvailableFreeSpace;

      }
      catch (ArgumentException)
      {
        // drop off, will be handled in FileDiskSpaceManager (if there's an issue)
      }

      // We found some valid disk info, also a full disk...
      if (0 <= numberOfBytesAvailable)
      {
        // Check that there's room for the file + padding
        if (numberOfBytesNeeded > numberOfBytesAvailable)
        {
          throw new InvalidOperationException(string.Format(Resources.ResIntF_DiskSpaceShrink, numberOfBytesAvailable));
        }
      }

      string filenameJournal = GetJournalFilenameForStream(streamID);

      // A leftover journal means an earlier write was not committed; it is never overwritten here.
      if (File.Exists(filenameJournal))
      {
        throw new InvalidOperationException(string.Format(Resources.ResIntF_JournalExist, filenameJournal));
      }

      m_Log.Info(string.Format(Resources.ResIntF_CreateJournalStream, filenameJournal));
      // CreateNew and FileShare.None keep a second writer from creating or opening the same
      // journal.
      return new FileStream(filenameJournal, FileMode.CreateNew, FileAccess.Write, FileShare.None);
    }

    public void CommitJournalWriteStream(uint streamID)
    {
      // Commit order: the journal replaces the stream, the old stream goes to the backup file,
      // then the backup is deleted.
      string filename = GetFilenameForStream(streamID);
      string filenameJournal = GetJournalFilenameForStream(streamID);
      string filenameBackup = GetBackupFilenameForStream(streamID);
      try
      {
        // Backup previous original
        File.Replace(filenameJournal, filename, filenameBackup);

        // Remove backup
        File.Delete(filenameBackup);

        m_Log.Info(string.Format(Resources.ResIntF_CreateCommitJournal, filenameJournal));


      }
      catch (Exception)
      {
        // Restores the old stream only when the replace moved it to backup but left no stream
        // file; the caller still receives the failure.
        if (File.Exists(filenameBackup) && !File.Exists(filename))
        {
          // try to recover (will at least allow us to deplete resources)
          File.Move(filenameBackup, filename);
        }
        // Report the failure
        throw new InvalidOperationException(Resources.ResIntF_JournalCommitFailed);
      }
    }

    private string GetFilenameForStream(uint streamID)
    {
      string filename = NamingConvention.GetStreamContainerName(m_ContainerGuid, streamID);
      filename = Path.Combine(m_Path, filename);
      return filename;
    }

    private string GetFilenameForIndex(uint streamID)
    {
      string filename = NamingConvention.GetStreamIndexName(m_ContainerGuid, streamID);
      filename = Path.Combine(m_Path, filename);
      return filename;
    }

    private string GetJournalFilenameForStream(uint streamID)
    {
      string filename = NamingConvention.GetJournalStreamContainerName(m_ContainerGuid, streamID);
      filename = Path.Combine(m_Path, filename);
      return filename;
    }

    private string GetBackupFilenameForStream(uint streamID)
    {
      string filename = NamingConvention.GetBackupStreamContainerName(m_ContainerGuid, streamID);
      filename = Path.Combine(m_Path, filename);
      return filename;
    }

    private FileStream CreateReadWriteStreamNew(out uint streamID, Guid sandboxGuid)
    {
      FileStream fstreamReadWrite = null;
      streamID = 0;

      // Otherwise, create a new read-write stream
      try
      {
        // Start a database transaction
        m_srStreamMgr.Ref.StartProjectDbTransaction();

        // Starts one above the highest ID in the database; an ID whose stream or index file
        // already exists on disk is logged and skipped.
        streamID = (uint)m_srStreamMgr.Ref.GetMaxUsedStreamID() + 1;

        string filename;
        while (true)
        {
          filename = GetFilenameForStream(streamID);

          // Ensure that filename does not exist on disk (both streams and indecies)
          string indexfilename = GetFilenameForIndex(streamID);

          if (!File.Exists(filename) && !File.Exists(indexfilename))
          {
            // Registers the ID inside the open transaction, before the file exists; any failure up
            // to the commit rolls the registration back.
            m_srStreamMgr.Ref.RegisterNewStreamIdForSandbox(sandboxGuid, streamID, true);
            break;
          }
          m_Log.Error(string.Format(Resources.ResIntF_UnexpectedExistingFile, streamID));
          streamID++;
        }

        // CreateNew fails if a file appeared since the existence check, which rolls back the
        // registration.
        fstreamReadWrite = new FileStream(filename, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
        // If anything threw an exception between our stream-claim begin and our
        //   commit, rollback to allow the stream guid to be reused.
        m_srStreamMgr.Ref.CommitProjectDbTransaction();
      }
      catch (Exception ex)
      {
        m_Log.Error(string.Format(Resources.ResIntF_ErrorCreateRWStream, sandboxGuid, streamID), ex);

        m_srStreamMgr.Ref.RollbackProjectDbTransaction();
        if (null != fstreamReadWrite)
        {
          fstreamReadWrite.Dispose();
        }
        throw;
      }
      return fstreamReadWrite;
    }

    private static readonly ILog m_Log = LogManager.GetLogger("BellaVia.Storage.StreamFactory");
  }
}
