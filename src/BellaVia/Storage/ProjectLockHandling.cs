/*
 * Coordinates access to a project directory through a lock file named "SyncHelper" that is kept
 * open in a FileStream. LockProject reopens that file with no sharing, so the holder is the only
 * writer. UnlockProject, and LockProject when locking fails, fall back to a read handle that lets
 * others read and write. IsReadOnly probes by briefly opening the file for read-write while
 * sharing only reads, and reports read-only when that open fails.
 */
using System;
using System.IO;
using BellaVia.Storage.Utilities;
using Common.Logging;

namespace BellaVia.Storage
{
    public class ProjectLockHandling : IProjectLockHandling, IDisposable
    {
        private readonly Guid m_ProjectGuid;
        private readonly string m_ProjectDir;
        private FileStream m_LockStream;
        private bool m_AlreadyDisposed;

        static readonly ILog m_Log = LogManager.GetLogger(typeof (ProjectLockHandling));
        private static readonly string m_LockfileName = "SyncHelper";

        public ProjectLockHandling(Guid projectGuid, string projectDir)
        {
            m_ProjectGuid = projectGuid;
            m_ProjectDir = projectDir;
        }

        #region IProjectLockHandling Members

        ~ProjectLockHandling()
        {
            // Passes false so the finalizer does not touch the managed lock stream, which may
            // already have been finalized.
            Dispose(false);
        }

        public Guid ProjectGuid
        {
            get { return m_ProjectGuid; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (m_AlreadyDisposed)
            {
                return;
            }
            if (isDisposing)
            {
                if (m_LockStream != null)
                {
                    m_LockStream.Dispose();
                }
            }
            m_AlreadyDisposed = true;
        }

        public bool IsReadOnly()
        {
            FileStream fileStream;
            string fileName = Path.Combine(m_ProjectDir, m_LockfileName);
            // OpenOrCreate creates the lock file if it is missing. FileShare.Read makes the open
            // fail while another handle holds write access or refuses sharing.
            bool success = UnmanagedFileLoader.GetFileStreamNoThrow(out fileStream, fileName, FileMode.OpenOrCreate,
                                                                    FileAccess.ReadWrite, FileShare.Read);
            if (success)
            {
                fileStream.Dispose();
            }
            return !success;
        }

        public void LockProject()
        {
            try
            {
                LockTheLockerForExclusiveWrite();

                m_Log.Info(string.Format(Properties.Resources.ResPrj_LockPrjWrite));
            }
            catch (Exception)
            {
                // The exclusive attempt has already disposed the previous stream, so a shared read
                // handle is reacquired before the exception is rethrown.
                LockTheLockerForNonexclusiveRead();

                m_Log.Info(string.Format(Properties.Resources.ResPrj_LockPrjNonExclusiveRead));

                throw;
            }
        }

        public void UnlockProject()
        {
            LockTheLockerForNonexclusiveRead();

            m_Log.Info(string.Format(Properties.Resources.ResPrj_LockPrjNonExclusiveRead));
        }

        #endregion

        #region

        private void LockTheLockerForExclusiveWrite()
        {
            string filename = Path.Combine(m_ProjectDir, m_LockfileName);
            // The existing handle must be closed first, because the exclusive open would otherwise
            // conflict with it.
            if (m_LockStream != null)
            {
                m_LockStream.Dispose();
                m_LockStream = null;
            }
            // FileMode.Open fails if the file does not exist yet. It is created only by the read
            // path or by IsReadOnly.
            bool success = UnmanagedFileLoader.GetFileStreamNoThrow(out m_LockStream, filename, FileMode.Open,
                                                                    FileAccess.ReadWrite,
                                                                    FileShare.None);
            if (!success)
            {
                string msg = string.Format(Properties.Resources.ResPrj_CannotLockLockfile, m_ProjectGuid);
                m_Log.Error(msg);
                throw new InvalidOperationException(msg);
            }
        }

        private void LockTheLockerForNonexclusiveRead()
        {
            if (m_LockStream != null)
            {
                m_LockStream.Dispose();
                m_LockStream = null;
            }
            string filename = Path.Combine(m_ProjectDir, m_LockfileName);
            // Unlike the NoThrow helper, this constructor throws on failure, leaving m_LockStream
            // null.
            m_LockStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
        }

        #endregion
    }
}
