using System;
using BellaVia.Data;
using BellaVia.Storage.Properties;
using Common.Logging;
using System.Collections.Generic;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    /// <summary>
    /// Access sandboxes in a project's database.
    /// </summary>
    public class SandboxInfoInProjectDatabase : ISandboxInfoInProjectDatabase
    {
        // public
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="projectGuid">Guid of project this database belongs to.</param>
        /// <param name="guidHelper">GuidHelper to convert guids into ints and back.</param>
        /// <param name="srDatabaseCommon">Common methods for easy access to sqlite.</param>
        public SandboxInfoInProjectDatabase(Guid projectGuid, IGuidHelper guidHelper, SharedDisposeReference<DatabaseCommon> srDatabaseCommon)
        {
            // The instance takes its own reference on the shared database wrapper here and gives
            // it back in Dispose(true), so several managers can share one connection and the last
            // release closes it.
            m_ProjectGuid = projectGuid;
            m_GuidHelper = guidHelper;
            m_srDatabaseCommon = srDatabaseCommon;
            m_srDatabaseCommon.AddRef();
        }

        #region IDisposable Members

        /// <summary>
        /// Standard IDisposable.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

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
            // The Ref check keeps a second release from happening when the shared wrapper has
            // already been emptied; a finalizer path (isDisposing false) never touches the managed
            // wrapper.
            if (isDisposing && m_srDatabaseCommon.Ref != null)
            {
                // Release database reference.
                m_srDatabaseCommon.Release();
            }
            // Set even when nothing was released, so repeated Dispose calls are no-ops.
            m_AlreadyDisposed = true;
        }

        #endregion

        #region ISandboxInfoInProjectDatabase Members

        /// <summary>
        /// Return a metadata interface for given sandbox.
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox to return metadata for.</param>
        /// <returns>Metadata of selected sandbox.</returns>
        public IMetadata GetSandboxMetadata(Guid sandboxGuid)
        {
            // No guid conversion here; the shared database helper takes the sandbox guid as is.
            return m_srDatabaseCommon.Ref.GetMetadata(sandboxGuid);
        }

        /// <summary>
        /// Return the sandbox type for given sandbox guid.
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox to get sandbox type for.</param>
        /// <returns>The sandbox's type.</returns>
        public SandboxTypeValue GetSandboxType(Guid sandboxGuid)
        {
            // Both facts come from one row, so the unused out value is read and dropped rather
            // than issuing a second query.
            bool hasCheckpoint;
            SandboxTypeValue sandboxType;
            GetSandboxInfo(sandboxGuid, out sandboxType, out hasCheckpoint);
            return sandboxType;
        }

        /// <summary>
        /// Returns true if sandbox has a checkpoint, else false. For checkpoint sandboxes return true.
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox to get info for.</param>
        /// <returns>Result.</returns>
        public bool SandboxHasCheckpoint(Guid sandboxGuid)
        {
            bool hasCheckpoint;
            SandboxTypeValue sandboxType;
            GetSandboxInfo(sandboxGuid, out sandboxType, out hasCheckpoint);
            return hasCheckpoint;
        }

        /// <summary>
        /// Get the list of parent sandboxes for given sandbox.
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox to get info for.</param>
        /// <returns>List of parent sandbox guids.</returns>
        public List<Guid> GetParentSandboxes(Guid sandboxGuid)
        {
            // Use common function to find parents.
            long guidA;
            long guidB;
            // A guid is stored as two 64-bit columns, so every lookup splits it into the pair
            // bound as @guida and @guidb.
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);
            // m_ObjectList is a single reused buffer for all methods of this instance, so it must
            // be cleared before each query and the instance is not meant for concurrent calls.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            // The method name passed last is the label for the performance log, which writes to
            // the logger named after this type plus ".Performance".
            return m_srDatabaseCommon.Ref.ListGuids(SProjectDatabaseStrings.SelectParentsForSandboxStatement, m_ObjectList, m_LogPerf, "GetParentSandboxes");
        }

        /// <summary>
        /// Get the list of child sandboxes for given sandbox.
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox to get info for.</param>
        /// <returns>List of child sandbox guids.</returns>
        public List<Guid> GetChildSandboxes(Guid sandboxGuid)
        {
            // Use common function to find children.
            long guidA;
            long guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            return m_srDatabaseCommon.Ref.ListGuids(SProjectDatabaseStrings.SelectChildrenStatement, m_ObjectList, m_LogPerf, "GetChildSandboxes");
        }
        /// <summary>
        /// Call this function in order to mark a sandbox as a checkpoint.
        /// </summary>
        /// <param name="sandboxGuid">The sandbox that shall be marked.</param>
        public void UpdateCheckpointSandbox(Guid sandboxGuid)
        {
            // Convert guid to two ints.
            long sandboxA;
            long sandboxB;
            // Marks the sandbox through the optional-transaction path, so it joins a transaction
            // already started on the shared database, if any.
            m_GuidHelper.GuidToInt(out sandboxA, out sandboxB, sandboxGuid);

            // Set-up parameters.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, sandboxA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, sandboxB));

            // Execute.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.UpdateCheckpointStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(cmd);
            }
        }
        #endregion

        #region Helper functions
        // Helper function for GetSandboxType.
        private void GetSandboxInfo(Guid sandboxGuid, out SandboxTypeValue sandboxType, out bool hasCheckpoint)
        {
            // Convert guid to two ints.
            Int64 sandboxIdA;
            Int64 sandboxIdB;
            // Shared by GetSandboxType and SandboxHasCheckpoint; it throws
            // InvalidOperationException when no row or more than one row matches, so both callers
            // never return a default value.
            m_GuidHelper.GuidToInt(out sandboxIdA, out sandboxIdB, sandboxGuid);

            // Set-up parameters.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, sandboxIdA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, sandboxIdB));

            // Open command.
            using (System.Data.Common.DbCommand cmd = m_srDatabaseCommon.Ref.CreateCommand())
            {
                cmd.CommandText = SProjectDatabaseStrings.SelectSandboxInfoStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);
                
                // Execute & read.
                using (System.Data.IDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Read value.
                        Int64 resultType = (Int64)reader[0];
                        bool resultHasCheckpoint = (bool)reader[1];

                        // Convert and write result.
                        sandboxType = (SandboxTypeValue)resultType;
                        hasCheckpoint = resultHasCheckpoint;

                        // Make sure that there are not two results with the same guid.
                        if (reader.Read())
                        {
                            string err = string.Format(Resources.ResIDb_SandboxGuidNotUnique, this.m_ProjectGuid.ToString(), sandboxGuid.ToString());
                            m_Log.Error(err);
                            throw new InvalidOperationException(err);
                        }
                    }
                    else
                    {
                        // No result.
                        string err = string.Format(Resources.ResIDb_NoSandboxForGuid, sandboxGuid.ToString(), this.m_ProjectGuid.ToString());
                        m_Log.Error(err);
                        throw new InvalidOperationException(err);
                    }
                }
            }
        }

        #endregion

        private static readonly ILog m_Log = LogManager.GetLogger(typeof(SandboxInfoInProjectDatabase));
        private static readonly ILog m_LogPerf = LogManager.GetLogger(typeof(SandboxInfoInProjectDatabase).ToString() + ".Performance");

        private readonly Guid m_ProjectGuid;
        private readonly IGuidHelper m_GuidHelper;
        private readonly SharedDisposeReference<DatabaseCommon> m_srDatabaseCommon;
        private bool m_AlreadyDisposed = false;

        private readonly List<KeyValuePair<string, object>> m_ObjectList = new List<KeyValuePair<string, object>>();
    }
}
