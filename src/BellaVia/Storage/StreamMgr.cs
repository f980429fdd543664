using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BellaVia.Data;
using BellaVia.Storage.Properties;
using BellaVia.Storage.Utilities;
using Common.Logging;
using System.IO;


namespace BellaVia.Storage
{
    /// <summary>
    /// This class is a stream manager for a single project.
    /// </summary>
    public class StreamMgr : IStreamMgr
    {
        // Public
        /// <summary>
        /// Standard Constructor.
        /// </summary>
        /// <param name="projectGuid">Project guid.</param>
        /// <param name="projectDir">Project dir.</param>
        /// <param name="guidHelper">GuidHelper for int to guid conversion.</param>
        /// <param name="metadataFactory">MetadataFactory to instanciate metadata objects.</param>
        /// <param name="srDatabaseCommon">DatabaseCommon to access SQLite driver and helper functions.</param>
        public StreamMgr(Guid projectGuid, string projectDir, IGuidHelper guidHelper, IMetadataFactory metadataFactory, SharedDisposeReference<DatabaseCommon> srDatabaseCommon)
        {
            // Takes a reference on the shared database wrapper; Dispose(true) releases it together
            // with all cached single databases.
            m_ProjectGuid = projectGuid;
            m_ProjectDir = projectDir;
            m_srDatabaseCommon = srDatabaseCommon;
            m_srDatabaseCommon.AddRef();
            m_GuidHelper = guidHelper;
            m_MetadataFactory = metadataFactory;
        }

        /// <summary>
        /// Standard Destructor.
        /// </summary>
        ~StreamMgr()
        {
            // Finalizer path only marks the object disposed; managed references are not touched
            // because they may already be finalized.
            Dispose(false);
        }

        #region IStreamMgr Members

        /// <summary>
        /// Standard IDisposable.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stream base directory.
        /// </summary>
        public string StreamBaseDirectory
        { get { return m_ProjectDir; } }

        /// <summary>
        /// Start a transaction on the project's database.
        /// </summary>
        public void StartProjectDbTransaction()
        {
            m_srDatabaseCommon.Ref.StartTransaction();
        }

        /// <summary>
        /// Commit a transaction on the project's database.
        /// </summary>
        public void CommitProjectDbTransaction()
        {
            m_srDatabaseCommon.Ref.CommitTransaction();
        }

        /// <summary>
        /// Rollback a transaction on the project's database.
        /// </summary>
        public void RollbackProjectDbTransaction()
        {
            m_srDatabaseCommon.Ref.RollbackTransaction();
        }

        /// <summary>
        /// The number of streams of this project.
        /// </summary>
        /// <returns>Number of streams of this project.</returns>
        public Int64 NumberOfStreams()
        {
            return CommonCountStream(SProjectDatabaseStrings.CountStreamStatement);
        }

        /// <summary>
        /// The number of locked streams of this project.
        /// </summary>
        /// <returns>Number of locked streams of this project.</returns>
        public Int64 NumberOfLockedStreams()
        {
            return CommonCountStream(SProjectDatabaseStrings.CountLockedStreamStatement);
        }

        /// <summary>
        /// Returns the max streamID used this far for this project. Returns 0 if no streams exist.
        /// </summary>
        /// <returns>Max stream ID.</returns>
        public Int64 GetMaxUsedStreamID()
        {
            // The count is checked first so an empty stream table returns 0 instead of relying on
            // what the max statement yields with no rows.
            if (NumberOfStreams() > 0)
            {
                m_ObjectList.Clear();
                int numEntries = 0;
                Int64 res = m_srDatabaseCommon.Ref.GetFirstValueFor(ref numEntries, SProjectDatabaseStrings.MaxStreamIdStatement, m_ObjectList);
                // No value read counts as no streams, for example when a stream is removed between
                // the count and the max query.
                if (numEntries == 0)
                {
                    return 0;
                }
                return res;
            }
            return 0;
        }

        /// <summary>
        /// Lock a stream.
        /// </summary>
        /// <param name="streamID">Stream id to lock.</param>
        public void LockStream(uint streamID)
        {
            // Throws ArgumentException if the stream is already locked or does not exist; the log
            // line is written only after a successful change.
            DoLockUnlock(streamID, true);

            m_Log.Info(string.Format(Resources.ResIDb_LockStream, streamID));
        }

        /// <summary>
        /// Unlock a stream.
        /// </summary>
        /// <param name="streamID">Stream id to unlock.</param>
        public void UnlockStream(uint streamID)
        {
            DoLockUnlock(streamID, false);

            m_Log.Info(string.Format(Resources.ResIDb_UnlockStream, streamID));
        }

        /// <summary>
        /// Get the state of a stream.
        /// </summary>
        /// <param name="streamID">Stream id to see info for.</param>
        /// <returns>State of stream.</returns>
        public StreamState GetStreamState(uint streamID)
        {
            // Default value.
            bool locked = true;

            // Create list.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameStream, streamID));

            // Open command.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.SelectStreamLockStatement;
                
                // Set-up parameter.
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);
                
                // Execute and retrieve data.
                using (IDataReader reader = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(cmd))
                {
                    // Exactly one row is expected per stream id: none gives NonExistant, two or
                    // more throw InvalidOperationException.
                    if (reader.Read())
                    {
                        // Read data for first and only row.
                        locked = (bool)reader[0];
                        
                        // Make sure that only a single row is returned.
                        if (reader.Read())
                        {
                            string err = string.Format(Resources.ResIDb_ProjectStreamNotUnique, this.m_ProjectGuid.ToString(), streamID);
                            m_Log.Fatal(err);
                            throw new System.InvalidOperationException(err);
                        }
                    }
                    else
                    {
                        // No result, stream not found.
                        return StreamState.DoesNotExist;
                    }
                }
            }

            // Return result.
            return locked ? StreamState.IsLocked : StreamState.IsNotLocked;
        }

        /// <summary>
        /// Get all streams of a sandbox and check wheater they are locked or not.
        /// </summary>
        /// <param name="sandboxGuid">Stream states for streams of this sandbox are returned.</param>
        /// <returns>Dictionary with streamid, locked pairs for all streams of given sandbox.</returns>
        public Dictionary<UInt32, StreamState> GetStreamStatesForSandbox(Guid sandboxGuid)
        {
            // Result variable.
            Dictionary<UInt32, StreamState> states = new Dictionary<UInt32, StreamState>();

            // prepare parameters
            Int64 guidA;
            Int64 guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            // Open command.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.SelectStreamStatesForSandboxStatement;

                // Set-up parameter.
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);
                
                // Execute and retrieve data.
                using (IDataReader reader = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(cmd))
                {
                    // Dictionary.Add throws ArgumentException if the query returns the same stream
                    // id twice.
                    while (reader.Read())
                    {
                        // Ids are read as 64-bit and narrowed to 32-bit unchecked; values above
                        // uint.MaxValue would wrap silently.
                        UInt32 streamID = (UInt32)(Int64)reader[0];
                        bool locked = (bool)reader[1];
                        states.Add(streamID, locked ? StreamState.IsLocked : StreamState.IsNotLocked);
                    }
                }
            }
            return states;
        }

        /// <summary>
        /// Get all locked streams for given sandbox.
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox to return streams for.</param>
        /// <returns>List of locked streams for given sandbox,</returns>
        public List<UInt32> GetLockedStreamsOfSandbox(Guid sandboxGuid)
        {
            // List to return.
            List<UInt32> lockedList = new List<uint>();

            // prepare parameters.
            long guidA;
            long guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);
            
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            // Open & prepare command.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.SelectLockedStreamsForSandboxStatement;

                // Set-up parameter.
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                // Execute and retrieve data.
                using (IDataReader reader = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(cmd))
                {
                    // Iterate results.
                    while (reader.Read())
                    {
                        UInt32 streamID = (UInt32)(long)reader[0];
                        lockedList.Add(streamID);
                    }
                }
            }
            return lockedList;
        }

        /// <summary>
        /// Checks if the streams in listOfStreams can be deleted by trying to open them.
        /// </summary>
        /// <param name="listOfStreams">List of streams to check if they can be delete.</param>
        /// <returns>Returns how many streams are NOT deletable.</returns>
        public int GetNumberOfActiveStreams(List<UInt32> listOfStreams)
        {
            // A stream counts as active when its container file cannot be opened for reading with
            // read sharing, which is taken as another process or handle holding it; an empty list
            // returns 0.
            int retval = 0;

            // Check if all streams can be deleted by trying to open them.
            FileStream fs = null;
            foreach (UInt32 streamId in listOfStreams)
            {
                string streamFileName = NamingConvention.GetStreamContainerName(m_ProjectGuid, streamId);
                // The container file name comes from the project guid and stream id and lives
                // directly in the project directory.
                streamFileName = Path.Combine(m_ProjectDir, streamFileName);
                
                if (!UnmanagedFileLoader.GetFileStreamNoThrow(out fs, streamFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Stream is already used, cannot be opened.
                    retval++;
                }
                else
                {
                    // Opened => stream is deletable.
                    // Close file to get rid of handles.
                    fs.Dispose();
                }
            }

            return retval;
        }

        /// <summary>
        /// Registers a new stream.
        /// </summary>
        /// <param name="sandboxGuid">Sandbox guid of stream.</param>
        /// <param name="streamId">Stream id of stream.</param>
        /// <param name="locked">Is stream's state read-only or read-write?</param>
        public void RegisterNewStreamIdForSandbox(Guid sandboxGuid, UInt32 streamId, bool locked)
        {
            // Split guid into ints.
            Int64 guidA;
            Int64 guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);

            // New command.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameStream, streamId));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameLock, locked));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            // Open command.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.InsertStreamStatement;
                
                // Setup parameter.
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);
                
                // Execute
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(cmd);
            }

            // Refresh wrappers.
            RefreshListOfSingleDbs();

            m_Log.Info(string.Format(Resources.ResIDb_CreateNewStream, sandboxGuid, streamId));
        }

        /// <summary>
        /// Refreshes the list of single dbs.
        /// </summary>
        public bool RefreshListOfSingleDbs()
        {
            bool retChanged = false;
            // Only adds wrappers for streams not yet cached; streams deleted from the table are
            // not removed here, use RemoveSingleDb for that. Returns true when at least one
            // wrapper was added.
            foreach (var stream in GetStreams())
            {
                // Check if stream has already been instanciated.
                if (!m_SingleDatabases.ContainsKey(stream.Key))
                {
                    m_SingleDatabases.Add(stream.Key, new SingleDatabase(m_ProjectGuid, m_ProjectDir, stream.Key, m_GuidHelper, m_MetadataFactory));
                    retChanged = true;
                }
            }
            return retChanged;
        }

        /// <summary>
        /// Gets the list of all singledb streams. If this collection is changed you need to call RefreshListOfSingleDbs().
        /// </summary>
        /// <value>List of ISngleDatabase objects.</value>
        public IDictionary<UInt32, ISingleDatabase> ListOfSingleDbs
        {
            get { return m_SingleDatabases; }
        }

        /// <summary>
        /// Removes a single database from the internal list without deleting the file.
        /// </summary>
        /// <param name="streamID">Id of stream to remove.</param>
        public void RemoveSingleDb(UInt32 streamID)
        {
            // The removed wrapper is not disposed here; the caller owns it from now on. Removing
            // an unknown id is a no-op.
            m_SingleDatabases.Remove(streamID);
        }
        #endregion

        #region Helper functions.
        /// <summary>
        /// Standard Cleanup.
        /// </summary>
        /// <param name="isDisposing">True if called from Dispose.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_AlreadyDisposed)
            {
                return;
            }
            // Cached single databases are disposed only on explicit Dispose, since in a finalizer
            // they may already be gone.
            if (isDisposing)
            {
                // Release database reference.
                if (m_srDatabaseCommon.Ref != null)
                {
                    m_srDatabaseCommon.Release();
                }

                // Dispose all instanciated singledbs.
                foreach (KeyValuePair<UInt32, ISingleDatabase> singleDb in m_SingleDatabases)
                {
                    singleDb.Value.Dispose();
                }
                m_SingleDatabases.Clear();
            }

            m_AlreadyDisposed = true;
        }

        /// <summary>
        /// Helper function for LockStream/UnlockStream.
        /// </summary>
        /// <param name="streamID">Stream id to lock or unlock.</param>
        /// <param name="toLock">If true, lock stream, if false unlock.</param>
        private void DoLockUnlock(uint streamID, bool toLock)
        {
            // commit turns true only after the update ran; any exception, including the state
            // checks below, leads to rollback in the finally block.
            bool commit = false;
            try
            {
                // Start transaction, we are going to do a update.
                m_srDatabaseCommon.Ref.StartTransaction();

                // Read the current state of this stream from db.
                StreamState state = GetStreamState(streamID);

                // If new state is the same as the current state... fail.
                if (state == (toLock ? StreamState.IsLocked : StreamState.IsNotLocked))
                {
                    string err = string.Format(Resources.ResIDb_StreamAlreadyInDesiredState, this.m_ProjectGuid.ToString(), streamID, toLock);
                    m_Log.Error(err);
                    throw new ArgumentException(err);
                }

                // If stream does not exist... fail.
                if (state == StreamState.DoesNotExist)
                {
                    string err = string.Format(Resources.ResIDb_StreamDoesNotExist, this.m_ProjectGuid.ToString(), streamID);
                    m_Log.Error(err);
                    throw new ArgumentException(err);
                }

                // Toggle stream state.
                if (state != StreamState.DoesNotExist)
                {
                    m_ObjectList.Clear();
                    m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameLock, toLock));
                    m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameStream, streamID));

                    // Open command.
                    using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
                    {
                        // Update statement.
                        cmd.CommandText = SProjectDatabaseStrings.UpdateStreamStatement;

                        // Instanciate parameter.
                        DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                        // Execute.
                        m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(cmd);
                    }

                    commit = true;
                }
            }
            finally
            {
                // Commit or rollback.
                if (commit)
                {
                    m_srDatabaseCommon.Ref.CommitTransaction();
                }
                else
                {
                    m_srDatabaseCommon.Ref.RollbackTransaction();
                }
            }
        }

        // Retrieves the list of streams.
        private IDictionary<uint, bool> GetStreams()
        {
            // Prepare return variable
            IDictionary<uint, bool> retDict = new Dictionary<uint, bool>();

            // Open command.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.SelectStreamsStatement;
                
                // Execute and retrieve data.
                using (IDataReader reader = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        // Convert values.
                        Int64 i64streamId = (Int64)reader[0];
                        bool locked = (bool)reader[1];

                        // Insert values.
                        retDict.Add(new KeyValuePair<uint, bool>((uint)i64streamId, locked));
                    }
                }
            }

            // Return.
            return retDict;
        }

        // Count values with given statement.
        private Int64 CommonCountStream(string statement)
        {
            m_ObjectList.Clear();
            int numEntries = 0;
            Int64 res = m_srDatabaseCommon.Ref.GetFirstValueFor(ref numEntries, statement, m_ObjectList);
            // A count statement must yield exactly one value; anything else is logged as fatal and
            // thrown, so callers never see a partial count.
            if (numEntries != 1)
            {
                string err = string.Format(Resources.ResIDb_CountUnexpectedResult, this.m_ProjectGuid.ToString(), numEntries);
                m_Log.Fatal(err);
                throw new InvalidOperationException(err);
            }
            return res;
        }

        #endregion
        #region Variables
        private static readonly ILog m_Log = LogManager.GetLogger(typeof(StreamMgr));

        // Variables.
        private readonly Guid m_ProjectGuid;
        private readonly string m_ProjectDir;
        private readonly SharedDisposeReference<DatabaseCommon> m_srDatabaseCommon;
        private readonly IGuidHelper m_GuidHelper;
        private readonly IMetadataFactory m_MetadataFactory;
        private bool m_AlreadyDisposed = false;

        // Single dbs.
        private readonly Dictionary<UInt32, ISingleDatabase> m_SingleDatabases = new Dictionary<uint, ISingleDatabase>();

        // list used to read metadata.
        private readonly List<KeyValuePair<string, object>> m_ObjectList = new List<KeyValuePair<string, object>>();

        #endregion
    }
}
