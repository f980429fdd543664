using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Common.Logging;
using System.Globalization;
using BellaVia.Storage.Properties;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    /// <summary>
    /// The database interface for the project database.
    /// </summary>
    public class SProjectDatabase : ISProjectDatabase, IDisposable
    {
        #region Attributes

        private static readonly ILog m_Log = LogManager.GetLogger(typeof(SProjectDatabase));
        private static readonly ILog m_LogPerf = LogManager.GetLogger(typeof(SProjectDatabase).ToString() + ".Performance");

        /// <summary>
        /// The guid of the project
        /// </summary>
        private Guid m_ProjectGuid;

        /// <summary>
        /// Helper for dealing with guids
        /// </summary>
        private readonly IGuidHelper m_GuidHelper;

        /// <summary>
        /// Reference for the shared db.
        /// </summary>
        private readonly SharedDisposeReference<DatabaseCommon> m_srDatabaseCommon;

        /// <summary>
        /// Is sandbox already disposed?
        /// </summary>
        private bool m_AlreadyDisposed;

        /// <summary>
        /// Reused list of command parameters.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> m_ObjectList = new List<KeyValuePair<string, object>>();

        #endregion

        #region Constructor dtor

        /// <summary>
        /// Initializes a new instance of the <see cref="SProjectDatabase"/> class.
        /// </summary>
        /// <param name="guidHelper">The GUID helper.</param>
        /// <param name="srDatabaseCommon">The sr database common.</param>
        /// <param name="bOpenExisting">if set to <c>true</c> [b open existing].</param>
        public SProjectDatabase(IGuidHelper guidHelper, SharedDisposeReference<DatabaseCommon> srDatabaseCommon, bool bOpenExisting)
        {
            m_GuidHelper = guidHelper;
            m_srDatabaseCommon = srDatabaseCommon;
            // AddRef is taken here and balanced by the Release in Dispose(true), so the shared
            // database stays open while this instance is alive.
            m_srDatabaseCommon.AddRef();
            // When opening an existing store, the project guid is read right away, and the
            // constructor throws unless exactly one project guid row exists, releasing the
            // reference it took first. For a new store it stays Guid.Empty until InsertProjectGuid
            // is called.
            try
            {
                m_ProjectGuid = bOpenExisting ? GetProjectGuid() : Guid.Empty;
            }
            catch
            {
                m_srDatabaseCommon.Release();
                throw;
            }
        }

        /// <summary>
        /// Dtor.
        /// Disposable type implementation according to vsts help.
        /// </summary>
        ~SProjectDatabase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="isDisposing"><c>true</c> if called from Dispose; <c>false</c> if called from the finalizer.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_AlreadyDisposed)
            {
                return;
            }
            // free other state (managed objects).
            if (isDisposing && m_srDatabaseCommon.Ref != null)
            {
                m_srDatabaseCommon.Release();
            }

            // Setting the flag after release makes repeated Dispose calls no-ops, so the reference
            // count is decremented at most once.
            m_AlreadyDisposed = true;
        }

        #endregion

        #region General

        /// <summary>
        /// Creates the needed tables for the project database
        /// </summary>
        public void CreateTablesV1()
        {
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                // The V1, V2 and tip table statements are separate, so a store can be upgraded
                // step by step. The tip table can also be created on demand by InsertTipSandbox.
                command.CommandText = SProjectDatabaseStrings.ProjectDbCreateStatementsV1();
                command.ExecuteNonQuery();
            }
        }

        public void CreateTableTipSandbox()
        {
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.ProjectDbCreateStatementTipSandbox();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the needed tables for the project database
        /// </summary>
        public void CreateTablesV2()
        {
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.ProjectDbCreateStatementsV2();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Starts the transaction.
        /// </summary>
        public void StartTransaction()
        {
            // Transactions live on the shared DatabaseCommon, so every holder of the same
            // reference takes part in the one open transaction.
            m_srDatabaseCommon.Ref.StartTransaction();
        }

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        public void CommitTransaction()
        {
            m_srDatabaseCommon.Ref.CommitTransaction();
        }

        /// <summary>
        /// Rolls back the transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            m_srDatabaseCommon.Ref.RollbackTransaction();
        }

        #endregion

        #region ProjectGuid

        /// <summary>
        /// Gets the project GUID from the database.
        /// </summary>
        /// <returns>The project Guid</returns>
        public Guid GetProjectGuid()
        {
            // A fresh empty parameter list is used here instead of m_ObjectList, because this
            // method runs from the constructor and needs no parameters.
            List<KeyValuePair<string, object>> parameterList = new List<KeyValuePair<string, object>>();
            List<Guid> guidList = m_srDatabaseCommon.Ref.ListGuids(DatabaseCommonStrings.SelectProjectGuidStatement, parameterList, m_LogPerf, "ProjectGuid");
            // Zero rows, as in a database created with bOpenExisting false before
            // InsertProjectGuid, and more than one row are both treated as errors.
            if (guidList.Count != 1)
            {
                string sMsg = String.Format(Resources.ResIDb_ProjectGuidNotUnique, guidList.Count);
                m_Log.Error(sMsg);
                throw new InvalidOperationException(sMsg);
            }
            return guidList[0];
        }

        /// <summary>
        /// Inserts a project guid into the database.
        /// </summary>
        /// <param name="projectGuid">The project GUID.</param>
        public void InsertProjectGuid(Guid projectGuid)
        {
            long id;
            long version;
            m_GuidHelper.GuidToInt(out id, out version, projectGuid);

            // m_ObjectList is shared by every method and cleared before each use. Two calls on the
            // same instance from different threads would mix their parameters.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));


            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = DatabaseCommonStrings.InsertProjectGuidStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
            // The cached guid is updated only after the insert succeeded. If the insert throws,
            // the previous value stays.
            m_ProjectGuid = projectGuid;
        }

        #endregion

        #region MetadataId

        /// <summary>
        /// Retrieves a Metadata Object from the database.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <returns>Found Metadata Object.</returns>
        public BellaVia.Data.IMetadata GetMetadata(Guid guid)
        {
            return m_srDatabaseCommon.Ref.GetMetadata(guid);
        }

        /// <summary>
        /// Adds the metadata to the project.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        /// <param name="metadata">The metadata.</param>
        public void AddMetadata(Guid guid, BellaVia.Data.IMetadata metadata)
        {
            m_srDatabaseCommon.Ref.AddMetadata(guid, metadata);
        }

        /// <summary>
        /// Returns a Dictionary Of all Metadata Ids and Strings found in the project database.
        /// </summary>
        /// <returns>A dictionary with the MetadataId as the key, and the KeyValuePair of PermanentName and DisplayName as Value.</returns>
        public Dictionary<long, KeyValuePair<string, string>> GetAllMetadataStrings()
        {
            Dictionary<long, KeyValuePair<string, string>> retval = new Dictionary<long, KeyValuePair<string, string>>();
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectAllMetadataIdStatement;
                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    while (dr.Read())
                    {
                        long metadataId = (long)dr[0];
                        string permanentName = (string)dr[1];
                        string displayName = (string)dr[2];
                        // A duplicate metadata id in the result makes Dictionary.Add throw.
                        retval.Add(metadataId, new KeyValuePair<string, string>(permanentName, displayName));
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Determines whether the database has a specified metadata id and if so, the id.
        /// </summary>
        /// <param name="metadataId">The metadata id.</param>
        /// <param name="permanentName">Name of the permanent.</param>
        /// <returns>
        /// 	<c>true</c> if the database has the specified metadata id; otherwise, <c>false</c>.
        /// </returns>
        public bool HasMetadataId(out long metadataId, string permanentName)
        {
            bool bRetVal = false;
            // metadataId is 0 whenever false is returned.
            metadataId = 0;

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNamePermanentName, permanentName));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectMetadataIdForPermanentNameStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    if (dr.Read())
                    {
                        bRetVal = true;
                        metadataId = (long)dr[0];
                        // A second row for the same permanent name means the metadata table is
                        // inconsistent. The method throws rather than picking one id.
                        if (dr.Read())
                        {
                            string sMsg = String.Format(Resources.ResIDb_MetadataIdNotUnique, m_ProjectGuid, permanentName);
                            m_Log.Fatal(sMsg);
                            throw new InvalidOperationException(sMsg);
                        }
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Inserts into MetadataId.
        /// </summary>
        /// <param name="permanentName">Name of the permanent.</param>
        /// <param name="displayName">Display name.</param>
        public void InsertMetadataId(string permanentName, string displayName)
        {
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNamePermanentName, permanentName));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameDisplayName, displayName));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.InsertMetadataIdStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }
        #endregion

        #region Insert and retrive Sandboxes

        /// <summary>
        /// Returns the List with the RootSandboxes
        /// </summary>
        /// <returns>A list of guids</returns>
        public List<Guid> GetRootSandboxes()
        {
            m_ObjectList.Clear();
            return m_srDatabaseCommon.Ref.ListGuids(SProjectDatabaseStrings.SelectRootSandboxesStatement, m_ObjectList, m_LogPerf, "RootSandboxes");
        }

        /// <summary>
        /// Returns the sandboxes whose string metadata of the given permanent name has the given value
        /// </summary>
        /// <returns>A list of guids</returns>
        public List<Guid> GetSandboxes(string metaInfoName, string metaInfoValue)
        {
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNamePermanentName, metaInfoName));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameValue, metaInfoValue));
            return m_srDatabaseCommon.Ref.ListGuids(SProjectDatabaseStrings.SelectSandboxesForMetadataStringStatement, m_ObjectList, m_LogPerf, "SandboxesForMetadataString");
        }

        /// <summary>
        /// Returns the List with all sandboxes
        /// </summary>
        /// <returns>List of guids</returns>
        public List<Guid> GetSandboxes()
        {
            List<Guid> guids = new List<Guid>();
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectAllSandboxesStatement;

                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    while (dr.Read())
                    {
                        long objectid = (long)dr[0];
                        long version = (long)dr[1];
                        // The data source column is read but not used here. This method shares its
                        // select statement with GetSandboxesAndDataSources.
                        long dataSourceId = (long)dr[2];

                        Guid guid = m_GuidHelper.IntToGuid(objectid, version);
                        guids.Add(guid);
                    }
                }
            }
            return guids;
        }

        /// <summary>
        /// Gets the sandboxes with its parent.
        /// </summary>
        /// <returns>Dictionary with the guids and their parent.</returns>
        public Dictionary<Guid, IList<Guid>> GetSandboxesWithParents()
        {
            Dictionary<Guid, IList<Guid>> guids = new Dictionary<Guid, IList<Guid>>();
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectSandboxesWithParentsStatement;

                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    while (dr.Read())
                    {
                        long childId = (long)dr[0];
                        long childVersion = (long)dr[1];
                        long parentId = (long)dr[2];
                        long parentVersion = (long)dr[3];

                        Guid child = m_GuidHelper.IntToGuid(childId, childVersion);
                        Guid parent = m_GuidHelper.IntToGuid(parentId, parentVersion);
                        // A sandbox with several parents gets one list holding all of them, in
                        // reader order. Sandboxes without any parent row do not appear in the
                        // result.
                        if (!guids.ContainsKey(child))
                        {
                            guids.Add(child, new List<Guid>());
                        }
                        guids[child].Add(parent);
                    }
                }
            }
            return guids;
        }

        /// <summary>
        /// Returns a dictionary with the sandboxes and their associated datasources
        /// </summary>
        /// <returns>A dictionary with key Guid of the sandbox, and the long is the id of the datasource.</returns>
        public IDictionary<Guid, long> GetSandboxesAndDataSources()
        {
            Dictionary<Guid, long> retval = new Dictionary<Guid, long>();
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectAllSandboxesStatement;

                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    while (dr.Read())
                    {
                        long objectid = (long)dr[0];
                        long version = (long)dr[1];
                        long dataSourceId = (long)dr[2];

                        Guid guid = m_GuidHelper.IntToGuid(objectid, version);
                        // Add throws if the same sandbox guid appears in two rows, for example
                        // when it is linked to two data sources.
                        retval.Add(guid, dataSourceId);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Retrieves the id for the data source to which the <paramref name="sandboxGuid"/> belongs to.
        /// </summary>
        /// <param name="dataSourceId">The id of the found datasource, 0 if not found</param>
        /// <param name="sandboxGuid">The sandbox guid to query.</param>
        /// <returns>
        /// True if the database is aware of the guid, false if it is not.
        /// </returns>
        public bool GetDataSourceIdForSandbox(out long dataSourceId, Guid sandboxGuid)
        {
            bool bRetVal = false;
            long id;
            long version;

            m_GuidHelper.GuidToInt(out id, out version, sandboxGuid);
            // dataSourceId stays 0 when the sandbox is unknown, and the return value is false.
            dataSourceId = 0;

            m_ObjectList.Clear();

            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectDataSourceForSandboxStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    if (dr.Read())
                    {
                        bRetVal = true;
                        dataSourceId = (long)dr[0];
                        // More than one data source row for one sandbox is treated as a fatal
                        // inconsistency.
                        if (dr.Read())
                        {
                            string sMsg = String.Format(Resources.ResIDb_SandboxGuidNotUnique, m_ProjectGuid, sandboxGuid.ToString());
                            m_Log.Fatal(sMsg);
                            throw new InvalidOperationException(sMsg);
                        }
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Inserts the sandbox guid into the database.
        /// </summary>
        /// <param name="sandboxGuid">The sandbox GUID.</param>
        /// <param name="sandboxType">Type of the sandbox.</param>
        public void InsertSandboxInfo(Guid sandboxGuid, SandboxTypeValue sandboxType)
        {
            long id;
            long version;

            m_GuidHelper.GuidToInt(out id, out version, sandboxGuid);

            m_ObjectList.Clear();

            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameSandboxType, (int)sandboxType));
            // New sandboxes always start without a checkpoint.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameHasCheckpoint, false));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.InsertSandboxStateStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }


        /// <summary>
        /// Adds a sandbox/parent pair to the database
        /// </summary>
        /// <param name="guidA">The first sandbox guid a.</param>
        /// <param name="guidB">The first sandbox guid b.</param>
        /// <param name="parentGuid">The parent sandbxo guid (only the parent).</param>
        public void AddSandboxParent(long guidA, long guidB, Guid parentGuid)
        {
            // The child is passed already split into its two long parts, while the parent is
            // passed as a Guid and split here.
            long parA;
            long parB;

            m_GuidHelper.GuidToInt(out parA, out parB, parentGuid);

            m_ObjectList.Clear();

            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, parA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, parB));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.InsertSandboxParentStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// This Method will remove all parent/child references for the given sandbox.
        /// Because foreign keys exists this call removes more entries as the sandbox
        /// itself for it is connected to moniker and objects.
        /// This method will not delete any object data.
        /// </summary>
        /// <param name="sandbox">The sandbox.</param>
        public void RemoveAllReferencesToSandbox(Guid sandbox)
        {
            long id;
            long version;

            m_GuidHelper.GuidToInt(out id, out version, sandbox);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.RemoveReferencesToSandboxStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                // Rows tied to the sandbox by foreign keys may be removed as well, depending on
                // the schema, but object data is not deleted.
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Determines whether the database has the specified data source info.
        /// </summary>
        /// <param name="dataSourceId">The data source id of the found data source.</param>
        /// <param name="datasource">The data source.</param>
        /// <returns>
        /// 	<c>true</c> if the specified data source is already in the database other wise, <c>false</c>.
        /// </returns>
        public bool HasDataSource(out long dataSourceId, IDataSource datasource)
        {
            bool retval = false;
            dataSourceId = 0;
            m_ObjectList.Clear();
            // A data source is matched on all six fields together. Two installations that differ
            // in any single field are treated as distinct records.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameProgramName, datasource.ProgramName));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameProgramVersion, datasource.ProgramVersion));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameRegUser, datasource.RegisteredUser));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameRegOrganization, datasource.RegisteredOrganization));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameSerial, datasource.SerialNumber));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameLicense, datasource.LicenseNumber));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectDataSourceIdStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    if (dr.Read())
                    {
                        retval = true;
                        dataSourceId = (long)dr[0];
                        // Two rows with identical fields mean the data source table holds
                        // duplicates, and that is reported as an error.
                        if (dr.Read())
                        {
                            string sMsg = String.Format(Resources.ResIDb_DatasourceNotUnique, datasource.ProgramName, datasource.ProgramVersion,
                                                        datasource.RegisteredUser, datasource.RegisteredOrganization, datasource.SerialNumber,
                                                        datasource.LicenseNumber, m_ProjectGuid);
                            m_Log.Error(sMsg);
                            throw new InvalidOperationException(sMsg);
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Reads the Datasource for a known id
        /// </summary>
        /// <param name="dataSourceId">The id.</param>
        /// <returns>The Datasource or null, if an id was not found.</returns>
        public IDataSource GetDataSource(long dataSourceId)
        {
            IDataSource retval = null;
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameId, dataSourceId));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectDataSourceDataForIdStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                using (IDataReader dr = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    // An unknown id leaves retval null instead of throwing.
                    if (dr.Read())
                    {
                        // Columns are read by name here, while the other readers in this class use
                        // column positions. A NULL value in any of these columns makes the string
                        // cast throw.
                        string sProgName = (string)dr[SProjectDatabaseStrings.ColumnProgramName];
                        string sProgVer = (string)dr[SProjectDatabaseStrings.ColumnProgramVersion];
                        string sRegUser = (string)dr[SProjectDatabaseStrings.ColumnRegisteredUser];
                        string sRegOrg = (string)dr[SProjectDatabaseStrings.ColumnRegisteredOrganization];
                        string sSerial = (string)dr[SProjectDatabaseStrings.ColumnSerialNumber];
                        string sLicence = (string)dr[SProjectDatabaseStrings.ColumnLicenseNumber];
                        retval = new DataSource(sProgName, sProgVer, sRegUser, sRegOrg, sSerial, sLicence);
                        if (dr.Read())
                        {
                            string sMsg = String.Format(Resources.ResIDb_DatasourceForIdNotUnique, m_ProjectGuid, dataSourceId);
                            m_Log.Fatal(sMsg);
                            throw new InvalidOperationException(sMsg);
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Inserts the specified data source into the database
        /// </summary>
        /// <param name="datasource">The data source.</param>
        public void InsertDataSource(IDataSource datasource)
        {
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameProgramName, datasource.ProgramName));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameProgramVersion, datasource.ProgramVersion));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameRegUser, datasource.RegisteredUser));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameRegOrganization, datasource.RegisteredOrganization));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameSerial, datasource.SerialNumber));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameLicense, datasource.LicenseNumber));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.InsertDataSourceStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Inserts into SandboxDatasource.
        /// </summary>
        /// <param name="sandboxGuid">The sandbox guid.</param>
        /// <param name="dataSourceId">The data source id.</param>
        public void InsertSandboxDatasource(Guid sandboxGuid, long dataSourceId)
        {
            long id;
            long version;

            m_GuidHelper.GuidToInt(out id, out version, sandboxGuid);

            m_ObjectList.Clear();

            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameId, dataSourceId));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.InsertSandboxDatasourceStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }
        #endregion

        #region Tip sandboxes

        /// <summary>
        /// Retrieves the sandbox with the given <paramref name="identification"/>.
        /// </summary>
        /// <param name="identification">The identification.</param>
        /// <returns>
        /// The sandbox guid.
        /// </returns>
        public Guid GetTipSandbox(string identification)
        {
            IDictionary<string, Guid> tipSandboxes = GetAllTipSandboxes();
            // Every call rereads all tip rows from the database. An unknown identification raises
            // ArgumentException rather than returning Guid.Empty.
            if (!tipSandboxes.ContainsKey(identification))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, Resources.ResIDb_NoTipSandbox, identification));
            }
            return tipSandboxes[identification];
        }

        /// <summary>
        /// Determines whether the database has a tip sandbox with the specified identification string.
        /// </summary>
        /// <param name="identification">The identification.</param>
        /// <returns>
        /// 	<c>true</c> if there is a tip sandbox for the specified identification; otherwise, <c>false</c>.
        /// </returns>
        public bool HasTipSandbox(string identification)
        {
            IDictionary<string, Guid> tipSandboxes = GetAllTipSandboxes();
            // A missing TipSandbox table makes this return false, because GetAllTipSandboxes
            // yields an empty dictionary in that case.
            return tipSandboxes.ContainsKey(identification);
        }

        /// <summary>
        /// Gets all pairs of identification and sandbox Guid
        /// </summary>
        /// <returns>
        /// List of all pairs.
        /// </returns>
        public IDictionary<string, Guid> RetrieveAllTipSandboxes()
        {
            return GetAllTipSandboxes();
        }

        /// <summary>
        /// Sets or inserts a tip sandbox and identification string pair.
        /// </summary>
        /// <param name="identification">The identification.</param>
        /// <param name="sandboxGuid">The sandbox GUID.</param>
        /// <exception cref="ArgumentException">is thrown if the sandbox guid is not available.</exception>
        public void SetTipSandbox(string identification, Guid sandboxGuid)
        {
            // Check consistence: only sandboxes that are in the database can be set as tip.
            List<Guid> guids = GetSandboxes();
            // The sandbox must already be listed by GetSandboxes. Otherwise an ArgumentException
            // is thrown and no tip row is written.
            if (!guids.Contains(sandboxGuid))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, Resources.ResIDb_NoSandboxForGuid, sandboxGuid, m_ProjectGuid));
            }
            // Whether to update or insert depends on the current tip table contents. Because
            // GetAllTipSandboxes returns empty when the table is missing, that case always takes
            // the insert path, which then creates the table.
            if (HasTipSandbox(identification))
            {
                UpdateTipSandbox(identification, sandboxGuid);
            }
            else
            {
                InsertTipSandbox(identification, sandboxGuid);
            }
        }


        /// <summary>
        /// Inserts the sandbox tip setting into the database. 
        /// If there is no tip sandbox table, the method creates it and finally inserts the sandbox tip setting.
        /// </summary>
        private void InsertTipSandbox(string identification, Guid sandboxGuid)
        {
            try
            {
                DoInsertTipSandbox(identification, sandboxGuid);
            }
            catch (Exception lException)
            {
                string lMessage = String.Format(Resources.ResIDb_ProjectTipSandboxInsert, m_ProjectGuid);
                m_Log.Info(lMessage, lException);
                // Any failure whose message does not mention the TipSandbox table is passed on
                // unchanged. Only a missing-table failure falls through to create the table and
                // retry once.
                if (!lException.Message.Contains("TipSandbox"))
                {
                    throw;
                }

                // this old database does not have the TipSandbox table; create it!
                CreateTableTipSandbox();

                // insert the tip sandbox again; this time now the table is there!
                DoInsertTipSandbox(identification, sandboxGuid);

                lMessage = String.Format(Resources.ResIDb_ProjectTipSandboxInsertSecond, m_ProjectGuid);
                m_Log.Info(lMessage, lException);
            }
        }

        /// <summary>
        /// Inserts the sandbox tip setting into the database.
        /// </summary>
        private void DoInsertTipSandbox(string identification, Guid sandboxGuid)
        {
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                long id;
                long version;

                m_GuidHelper.GuidToInt(out id, out version, sandboxGuid);

                m_ObjectList.Clear();

                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));
                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameIdentifier, identification));

                command.CommandText = SProjectDatabaseStrings.InsertTipSandboxStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                // This runs through command.ExecuteNonQuery directly rather than
                // OptionalTransactionExecuteNonQuery, unlike the other inserts in this class.
                command.ExecuteNonQuery();
            }
        }

        private void UpdateTipSandbox(string identification, Guid sandboxGuid)
        {
            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                long id;
                long version;

                m_GuidHelper.GuidToInt(out id, out version, sandboxGuid);

                m_ObjectList.Clear();

                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));
                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameIdentifier, identification));

                command.CommandText = SProjectDatabaseStrings.UpdateTipSandboxStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Retrieves the all sandbox tips setting from the database.
        /// </summary>
        private Dictionary<string, Guid> GetAllTipSandboxes()
        {
            Dictionary<string, Guid> dRetval = new Dictionary<string, Guid>();
            try
            {
                using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
                {
                    command.CommandText = SProjectDatabaseStrings.SelectAllTipSandboxesStatement;
                    using (IDataReader dataReader = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                    {
                        while (dataReader.Read())
                        {
                            string identification = (string)dataReader[0];
                            long id = (long)dataReader[1];
                            long version = (long)dataReader[2];
                            Guid guid = m_GuidHelper.IntToGuid(id, version);
                            // Dictionary.Add throws ArgumentException if two rows carry the same
                            // identification, so duplicate identifiers in the table surface as an
                            // exception here.
                            dRetval.Add(identification, guid);
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                // A missing TipSandbox table is treated as "no tip sandboxes" and yields an empty
                // dictionary, so databases without the table can still be read. Every other
                // failure is logged as an error and rethrown.
                if (!lException.Message.Contains("TipSandbox"))
                {
                    string lMessage = String.Format(Resources.ResIDb_ProjectTipSandboxQueryOther, m_ProjectGuid);
                    m_Log.Error(lMessage, lException);
                    throw;
                }
                string lMessageMissingTable = String.Format(Resources.ResIDb_ProjectTipSandboxQueryTableMissing, m_ProjectGuid);
                m_Log.Info(lMessageMissingTable, lException);
            }
            return dRetval;
        }

        #endregion

        #region DeleteSandboxInfo

        /// <summary>
        /// Retrieves the all deleted sandboxes on a given projectstore.
        /// </summary>
        /// <param name="deleteInfoFactory">A factory that create IDeleteSandboxInfo objects.</param>
        /// <returns>
        /// A dictionary with the key Guid and the value DeleteSandboxInfo object
        /// </returns>
        public IDictionary<Guid, IDeleteSandboxInfo> GetDeletedSandboxes(IDeleteSandboxInfoFactoryInternal deleteInfoFactory)
        {
            IDictionary<Guid, IDeleteSandboxInfo> retVals = new Dictionary<Guid, IDeleteSandboxInfo>();

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.SelectAllDeletedSandboxesStatement;
                using (IDataReader dataReader = m_srDatabaseCommon.Ref.OptionalTransactionExecuteReader(command))
                {
                    while (dataReader.Read())
                    {
                        //[GuidObjectId] INTEGER , [GuidObjectVersion] INTEGER , [Date] VARCHAR, [User] VARCHAR, [Reason] VARCHAR
                        //         0                           1                          2           3           4                    
                        long id = (long)dataReader[0];
                        long version = (long)dataReader[1];
                        string date = (string)dataReader[2];
                        // The factory builds the info from the stored date string. User and reason
                        // are filled in afterwards from columns 3 and 4.
                        IDeleteSandboxInfo newDelInfo = deleteInfoFactory.Create(date);
                        newDelInfo.User = (string)dataReader[3];
                        newDelInfo.Reason = (string)dataReader[4];

                        Guid guid = m_GuidHelper.IntToGuid(id, version);
                        // Add throws if one sandbox was marked deleted more than once, so each
                        // sandbox should have at most one delete row.
                        retVals.Add(guid, newDelInfo);
                    }
                }
            }

            return retVals;
        }


        /// <summary>
        /// Marks the sandbox deleted.
        /// </summary>
        /// <param name="sandboxGuid">The sandbox GUID.</param>
        /// <param name="deleteInfo">The delete info.</param>
        public void MarkSandboxDeleted(Guid sandboxGuid, IDeleteSandboxInfo deleteInfo)
        {
            // Only deleteInfo is checked for null. Its User, Date and Reason are passed on as they
            // are.
            if (deleteInfo == null)
            {
                throw new ArgumentNullException("deleteInfo");
            }

            long id;
            long version;

            m_GuidHelper.GuidToInt(out id, out version, sandboxGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, id));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, version));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameUser, deleteInfo.User));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameDate, deleteInfo.Date));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameReason, deleteInfo.Reason));

            using (DbCommand command = m_srDatabaseCommon.Ref.CreateCommand())
            {
                command.CommandText = SProjectDatabaseStrings.InsertDeleteSandboxStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, command);
                m_srDatabaseCommon.Ref.OptionalTransactionExecuteNonQuery(command);
            }
        }
        #endregion

        #region Get info about db files

        /// <summary>
        /// Gets the project db version
        /// </summary>
        /// <returns>The project db version</returns>
        public int GetProjectDbVersion()
        {
            return m_srDatabaseCommon.Ref.GetProjectDbVersion();
        }

        #endregion
    }
}
