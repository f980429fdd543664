using System.Text;

namespace BellaVia.Storage
{
    /// <summary>
    /// Class holding all SQL statements and SQL create statements for projects.
    /// </summary>
    internal class SProjectDatabaseStrings
    {
        #region Create statements
        /// <summary>
        /// SQL statement for creating the version table.
        /// </summary>
        private const string createVersion = "create table VersionInfo (version bigint);insert into VersionInfo values (1);";
        /// <summary>
        /// SQL statement for setting the cache to 20000.
        /// </summary>
        private const string setCache = "PRAGMA default_cache_size=20000;";
        /// <summary>
        /// SQL statement for creating the list streams table.
        /// </summary>
        private const string createListStreams = "create table ListStreams (Stream bigint UNIQUE, StreamLocked BOOL, SandboxGuidA bigint, SandboxGuidB bigint);";
        /// <summary>
        /// SQL statement for creating the sandbox info table.
        /// </summary>
        private const string createSandboxInfo = "create table SandboxInfo (sandboxGuidA bigint NOT NULL, sandboxGuidB bigint NOT NULL, sandboxType integer, hasCheckpoint BOOL);";
        /// <summary>
        /// SQL statement for creating the sandbox parents table.
        /// </summary>
        private const string createSandboxParents = "CREATE TABLE SandboxParents(sandboxGuidA bigint NOT NULL, sandboxGuidB bigint NOT NULL, parentGuidA bigint NOT NULL,  parentGuidB bigint NOT NULL );";
        /// <summary>
        /// SQL statement for creating the datasources table.
        /// </summary>
        private const string createDataSources = "create table DataSources(DataSourceId bigint PRIMARY KEY, ProgramName TEXT not null, ProgramVersion TEXT, RegisteredUser TEXT, RegisteredOrganization TEXT, SerialNumber TEXT, LicenseNumber TEXT);";
        /// <summary>
        /// SQL statement for creating the sandbox datasource table.
        /// </summary>
        private const string createSandboxDatasource = "create table SandboxDatasource(sandboxGuidA bigint, sandboxGuidB bigint, dataSourceId bigint, UNIQUE(sandboxGuidA, sandboxGuidB));";
        /// <summary>
        /// SQL statement for creating the metadata id table.
        /// </summary>
        private const string createMetadataId = "create table MetadataId(metadataId bigint primary key, permanentName TEXT, displayName TEXT,UNIQUE(permanentName));";
        /// <summary>
        /// SQL statement for creating the tip sandbox table.
        /// </summary>
        private const string createTipSandbox = "CREATE TABLE TipSandbox(Identifier string PRIMARY KEY, SandboxGuidA bigint, SandboxGuidB bigint);";
        /// <summary>
        /// SQL statement for creating the deleted sandboxes table.
        /// </summary>
        private const string deletedSandboxInfo = "CREATE TABLE DeletedSandboxes(sandboxGuidA bigint, sandboxGuidB bigint,user TEXT,date TEXT,reason TEXT);";
        #endregion

        #region Version updates
        /// <summary>
        /// SQL statement for setting the version to 2.
        /// </summary>
        private const string updateVersion2 = "UPDATE VersionInfo SET version=2;";
        #endregion

        #region SQL statements
        /// <summary>
        /// SQL statement for locking/unlocking a stream.
        /// </summary>
        private const string c_UpdateStream = "UPDATE ListStreams SET StreamLocked=@streamlock where Stream=@stream;";
        /// <summary>
        /// SQL statement for adding a checkpointflag to the sandboxinfo.
        /// </summary>
        private const string c_UpdateSandboxInfo = "UPDATE SandboxInfo SET hasCheckpoint=1 where [sandboxGuidA]=@guidA and [sandboxGuidB]=@guidB;";
        /// <summary>
        /// SQL statement for updating the tip sandbox.
        /// </summary>
        private const string c_UpdateTipSandbox = "update TipSandbox set SandboxGuidA=@guidA, SandboxGuidB=@guidB where [Identifier]=@identifier;";
        /// <summary>
        /// SQL statement for counting the number of checkedout streams in the datafile.
        /// </summary>
        private const string c_CountLockedStreams = "select count(*) from ListStreams where StreamLocked=1;";
        /// <summary>
        /// SQL statement for counting the number of streams in the datafile.
        /// </summary>
        private const string c_CountStreams = "select count(*) from ListStreams;";

        /// <summary>
        /// Only static members are used, so the private constructor keeps callers from creating
        /// instances.
        /// </summary>
        private SProjectDatabaseStrings()
        {
        }

        /// <summary>
        /// Gets the SQL select statement for all locked streams for a sandbox.
        /// </summary>
        public static string SelectLockedStreamsForSandboxStatement
        {
            get { return c_SelectLockedStreamsForSandbox; }
        }
        /// <summary>
        /// Gets the SQL select statement for all streams in the datafile.
        /// </summary>
        public static string SelectStreamsStatement
        {
            get { return c_SelectStreams; }
        }
        /// <summary>
        /// Gets the SQL select statement for checking the stream state.
        /// </summary>
        public static string SelectStreamLockStatement
        {
            get { return c_SelectStreamLock; }
        }
        /// <summary>
        /// Gets the SQL select statement for all sandboxes in the datafile with their parents.
        /// </summary>
        public static string SelectSandboxesWithParentsStatement
        {
            get { return c_SelectSandboxesWithParents; }
        }
        /// <summary>
        /// Gets the SQL select statement for the id of a datasource.
        /// </summary>
        public static string SelectDataSourceIdStatement
        {
            get { return c_SelectDataSourceId; }
        }
        /// <summary>
        /// Gets the SQL select statement for the datasource for an id.
        /// </summary>
        public static string SelectDataSourceDataForIdStatement
        {
            get { return c_SelectDataSourceData; }
        }
        /// <summary>
        /// Gets the SQL select statement for the datasource of a sandbox.
        /// </summary>
        public static string SelectDataSourceForSandboxStatement
        {
            get { return c_SelectDataSourceForSandbox; }
        }
        /// <summary>
        /// Gets the SQL select statement for all sandboxes datasources in the datafile.
        /// </summary>
        public static string SelectAllSandboxesStatement
        {
            get { return c_SelectAllSandboxes; }
        }
        /// <summary>
        /// Gets the SQL select statement for the metadataid of a permananet name.
        /// </summary>
        public static string SelectMetadataIdForPermanentNameStatement
        {
            get { return c_SelectMetadataIdForPermanentName; }
        }
        /// <summary>
        /// Gets the SQL select statement for sandboxinfo.
        /// </summary>
        public static string SelectSandboxInfoStatement
        {
            get { return c_SelectSandboxInfo; }
        }
        /// <summary>
        /// Gets the SQL select statement for all root sandboxes in the datafile. The root sandboxes are the sandboxes without parents.
        /// </summary>
        public static string SelectRootSandboxesStatement
        {
            get { return c_SelectRootSandboxes; }
        }
        /// <summary>
        /// Gets the SQL select statement for the sandboxes whose string metadata of a permanent name has a value.
        /// </summary>
        public static string SelectSandboxesForMetadataStringStatement
        {
            get { return c_SelectSandboxesForMetadataString; }
        }
        /// <summary>
        /// Gets the SQL select statement for all parents of a sandbox.
        /// </summary>
        public static string SelectParentsForSandboxStatement
        {
            get { return c_SelectParentsForSandbox; }
        }
        /// <summary>
        /// Gets the SQL select statement for all children of a sandbox.
        /// </summary>
        public static string SelectChildrenStatement
        {
            get { return c_SelectSandboxChildren; }
        }
        /// <summary>
        /// Gets the SQL select statement for all metadataids in the datafile.
        /// </summary>
        public static string SelectAllMetadataIdStatement
        {
            get { return c_SelectAllMetadataId; }
        }
        /// <summary>
        /// Gets the SQL select statement for all tip sandboxes in the datafile.
        /// </summary>
        public static string SelectAllTipSandboxesStatement
        {
            get { return c_SelectAllTipSandboxes; }
        }
        /// <summary>
        /// Gets the SQL select statement for all deleted sandboxes in the datafile.
        /// </summary>
        public static string SelectAllDeletedSandboxesStatement
        {
            get { return c_SelectAllDeletedSandboxes; }
        }
        /// <summary>
        /// Gets the SQL update statement for a stream.
        /// </summary>
        public static string UpdateStreamStatement
        {
            get { return c_UpdateStream; }
        }
        /// <summary>
        /// Gets the SQL update statement for a checkpoint.
        /// </summary>
        public static string UpdateCheckpointStatement
        {
            get { return c_UpdateSandboxInfo; }
        }
        /// <summary>
        /// Gets the SQL update statement for a tip sandbox.
        /// </summary>
        public static string UpdateTipSandboxStatement
        {
            get { return c_UpdateTipSandbox; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a sandbox state.
        /// </summary>
        public static string InsertSandboxStateStatement
        {
            get { return c_InsertSandboxState; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a stream state.
        /// </summary>
        public static string InsertStreamStatement
        {
            get { return c_InsertStream; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a sandbox-parent relation.
        /// </summary>
        public static string InsertSandboxParentStatement
        {
            get { return c_InsertSandboxParent; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a reference to a datasource.
        /// </summary>
        public static string InsertDataSourceStatement
        {
            get { return c_InsertDataSource; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a sandbox-datasource relation.
        /// </summary>
        public static string InsertSandboxDatasourceStatement
        {
            get { return c_InsertSandboxDatasource; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a metadataid.
        /// </summary>
        public static string InsertMetadataIdStatement
        {
            get { return c_InsertMetadataId; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a tip sandbox.
        /// </summary>
        public static string InsertTipSandboxStatement
        {
            get { return c_InsertTipSandbox; }
        }
        /// <summary>
        /// Gets the SQL insert statement for a deleted sandbox.
        /// </summary>
        public static string InsertDeleteSandboxStatement
        {
            get { return c_InsertDeleteSandbox; }
        }
        /// <summary>
        /// Gets the SQL count statement for number of locked streams.
        /// </summary>
        public static string CountLockedStreamStatement
        {
            get { return c_CountLockedStreams; }
        }
        /// <summary>
        /// Gets the SQL count statement for number of streams.
        /// </summary>
        public static string CountStreamStatement
        {
            get { return c_CountStreams; }
        }
        /// <summary>
        /// Gets the SQL delete statement for a sandbox.
        /// </summary>
        public static string RemoveReferencesToSandboxStatement
        {
            get { return c_RemoveReferencesToSandbox; }
        }
        #endregion

        #region Create statement(s) for database

        /// <summary>
        /// Gets create statement for creating a project database.
        /// </summary>
        public static string ProjectDbCreateStatementsV1()
        {
            // The whole version 1 schema is created in a single transaction, so a failing
            // statement leaves no half-built database once the transaction is rolled back.
            StringBuilder projectString = new StringBuilder();
            projectString.Append("BEGIN TRANSACTION;");
            // VersionInfo starts at 1 here, and ProjectDbCreateStatementsV2 raises it to 2, so the
            // V2 script has to run after this one.
            projectString.Append(createVersion);
            // CreateProjectGuid and CreateMetadata come from DatabaseCommonStrings and are shared
            // with the single-database schema in DatabaseStrings.
            projectString.Append(DatabaseCommonStrings.CreateProjectGuid);
            projectString.Append(createListStreams);
            projectString.Append(createSandboxInfo);
            projectString.Append(DatabaseCommonStrings.CreateMetadata);
            projectString.Append(createSandboxParents);
            projectString.Append(createDataSources);
            projectString.Append(createSandboxDatasource);
            projectString.Append(createMetadataId);
            projectString.Append(createTipSandbox);
            projectString.Append(setCache);
            projectString.Append("COMMIT;");

            return projectString.ToString();
        }
        /// <summary>
        /// Gets create statement for creating the tip sandbox table.
        /// </summary>
        public static string ProjectDbCreateStatementTipSandbox()
        {
            // This creates only the TipSandbox table. It is run on its own, and because the
            // statement has no "if not exists", it fails when the table is already there.
            StringBuilder projectString = new StringBuilder();
            projectString.Append("BEGIN TRANSACTION;");
            projectString.Append(createTipSandbox);
            projectString.Append("COMMIT;");

            return projectString.ToString();
        }

        public static string ProjectDbCreateStatementsV2()
        {
            // This upgrade sets the version to 2 and adds DeletedSandboxes in one transaction, so
            // the version number cannot change unless the table is created too.
            StringBuilder projectString = new StringBuilder();
            projectString.Append("BEGIN TRANSACTION;");
            projectString.Append(updateVersion2);
            projectString.Append(deletedSandboxInfo);
            projectString.Append("COMMIT;");

            return projectString.ToString();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the SQL select statement for the maximum stream id in the datafile.
        /// </summary>
        public static string MaxStreamIdStatement
        {
            get { return c_MaxStreamId; }
        }
        /// <summary>
        /// Gets the SQL select statement for select the version of the datafile.
        /// </summary>
        public static string SelectDbVersionStatement
        {
            get { return c_SelectDbVersion; }
        }
        /// <summary>
        /// Gets the SQL select statement for all streams for a sandbox.
        /// </summary>
        public static string SelectStreamStatesForSandboxStatement
        {
            get { return c_SelectStreamStatesForSandbox; }
        }
        #endregion
        
        #region SQL statements
        // If version is changed remember to update ProjectDbCreateStatementsVX.
        private static string c_SelectDbVersion = "select [version] from VersionInfo;";
        private static string c_SelectStreams = "select [Stream],[StreamLocked] from ListStreams;";
        private static string c_SelectStreamLock = "select [StreamLocked] from ListStreams where [Stream]=@stream;";
        private static string c_SelectStreamStatesForSandbox = "select [Stream],[StreamLocked] from ListStreams where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidB;";
        private static string c_SelectLockedStreamsForSandbox = "select [Stream] from ListStreams where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidB and StreamLocked=1;";

        /// <summary>
        /// max() returns NULL when ListStreams is empty, so callers must handle a null result
        /// before deriving the next stream id.
        /// </summary>
        private static string c_MaxStreamId = "select max([Stream]) from ListStreams;";

        /// <summary>
        /// Every column is compared with '=', and NULL never equals NULL in SQL, so a data source
        /// stored with any NULL field can never be found by this query.
        /// </summary>
        private static string c_SelectDataSourceId = "select [DataSourceId] from DataSources where [ProgramName]=@prgname and [ProgramVersion]=@prgversion and [RegisteredUser]=@reguser and [RegisteredOrganization]=@regorg and [SerialNumber]=@serial and [LicenseNumber]=@license;";
        private static string c_SelectDataSourceData = "select [ProgramName],[ProgramVersion],[RegisteredUser],[RegisteredOrganization],[SerialNumber],[LicenseNumber] from DataSources where [DataSourceId]=@id;";
        private static string c_SelectDataSourceForSandbox = "select [dataSourceId] from SandboxDatasource where [sandboxGuidA]=@guidA and [sandboxGuidB]=@guidB;";
        private static string c_SelectAllSandboxes = "select [sandboxGuidA],[sandboxGuidB],[dataSourceId] from SandboxDatasource;";
        private static string c_SelectSandboxesWithParents = "select [sandboxGuidA],[sandboxGuidB],[parentGuidA],[parentGuidB] from SandboxParents;";
        
        private static string c_SelectMetadataIdForPermanentName = "select [metadataId] from MetadataId where [permanentName]=@perm;";
        private static string c_SelectSandboxesForMetadataString = "select si.[sandboxGuidA],si.[sandboxGuidB] from SandboxInfo si, MetaDataString ms, MetadataId mi where ms.[GuidA]=si.[sandboxGuidA] and ms.[GuidB]=si.[sandboxGuidB] and ms.[MetaDataId]=mi.[metadataId] and mi.[permanentName]=@perm and ms.[Value]=@val;";
        private static string c_SelectSandboxInfo = "select [sandboxType],[hasCheckpoint] from SandboxInfo where [sandboxGuidA]=@guidA and [sandboxGuidB]=@guidB;";
        /// <summary>
        /// Root sandboxes are the SandboxInfo rows that have no entry at all in SandboxParents. A
        /// sandbox with two parents appears in SandboxParents twice, but it is still excluded only
        /// once.
        /// </summary>
        private static string c_SelectRootSandboxes = "select [sandboxGuidA],[sandboxGuidB] from SandboxInfo si where NOT EXISTS (select * from SandboxParents sp where si.SandboxGuidA=sp.SandboxGuidA and si.SandboxGuidB=sp.SandboxGuidB);";
        private static string c_SelectParentsForSandbox = "select [parentGuidA],[parentGuidB] from SandboxParents where [sandboxGuidA]=@guidA and [sandboxGuidB]=@guidB;";
        private static string c_SelectSandboxChildren = "select [sandboxGuidA],[sandboxGuidB] from SandboxParents where [parentGuidA]=@guidA and [parentGuidB]=@guidB;";
        private static string c_SelectAllMetadataId = "select [metadataId],[permanentName],[displayName] from MetadataId;";
        private static string c_SelectAllTipSandboxes = "select [Identifier],[sandboxGuidA],[sandboxGuidB] from TipSandbox;";
        private static string c_SelectAllDeletedSandboxes = "select [sandboxGuidA],[sandboxGuidB],[date],[user],[reason] from DeletedSandboxes;";

        /// <summary>
        /// Stream is declared UNIQUE, so inserting a stream number that already exists fails.
        /// </summary>
        private static string c_InsertStream = "insert into ListStreams([Stream],[StreamLocked],[SandboxGuidA],[SandboxGuidB]) values(@stream,@streamlock,@guidA,@guidB);";
        /// <summary>
        /// SandboxInfo has no unique constraint, so inserting the same sandbox twice creates
        /// duplicate rows.
        /// </summary>
        private static string c_InsertSandboxState = "insert into SandboxInfo([sandboxGuidA],[sandboxGuidB],[sandboxType],[hasCheckpoint]) values(@guidA,@guidB,@sandboxType,@hasCheckpoint);";
        private static string c_InsertSandboxParent = "insert into SandboxParents([sandboxGuidA],[sandboxGuidB],[parentGuidA],[parentGuidB]) values(@guidA,@guidB,@oguidA,@oguidB);";
        /// <summary>
        /// The new id is the row count plus one. For example, with 3 rows the new id is 4. If a row
        /// were ever deleted, the next insert could reuse an existing id and fail on the primary
        /// key.
        /// </summary>
        private static string c_InsertDataSource = "insert into DataSources([DataSourceId], [ProgramName], [ProgramVersion], [RegisteredUser], [RegisteredOrganization], [SerialNumber], [LicenseNumber])values((select count(*) from DataSources)+1,@prgname,@prgversion,@reguser,@regorg,@serial,@license);";
        /// <summary>
        /// SandboxDatasource is unique on the guid pair, so a sandbox can be linked to only one
        /// data source, and a second insert for it fails.
        /// </summary>
        private static string c_InsertSandboxDatasource = "insert into SandboxDatasource([sandboxGuidA],[sandboxGuidB],[dataSourceId]) values (@guidA,@guidB,@id);";
        /// <summary>
        /// The id is the row count plus one, the same scheme as for data sources. A permanent name
        /// that already exists breaks the UNIQUE constraint and makes the insert fail.
        /// </summary>
        private static string c_InsertMetadataId = "insert into MetadataId([metadataId],[permanentName],[displayName]) values((select count(*) from MetadataId)+1,@perm,@disp);";
        /// <summary>
        /// Identifier is the primary key, so an existing tip must be changed with
        /// UpdateTipSandboxStatement instead of being inserted again.
        /// </summary>
        private static string c_InsertTipSandbox = "insert into TipSandbox([Identifier],[SandboxGuidA],[SandboxGuidB]) values(@identifier,@guidA,@guidB);";
        private static string c_InsertDeleteSandbox = "insert into DeletedSandboxes([sandboxGuidA],[sandboxGuidB],[user],[date],[reason]) values(@guidA,@guidB,@user,@date,@reason);";

        private static string c_RemoveReferencesToSandbox = "delete from ListStreams where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidb;delete from SandboxInfo where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidb;delete from SandboxParents where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidb;delete from SandboxDatasource where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidb;delete from MetadataInt where [GuidA]=@guidA and [GuidB]=@guidb;delete from MetadataString where [GuidA]=@guidA and [GuidB]=@guidb;delete from MetadataDouble where [GuidA]=@guidA and [GuidB]=@guidb;delete from MetadataBlob where [GuidA]=@guidA and [GuidB]=@guidb;";

        #endregion

        #region Column names
        /// <summary>
        /// The column-name properties give the DataSources column names, for reading values by name
        /// from the data source query results.
        /// </summary>
        public static string ColumnProgramName
        {
            get { return c_ColumnProgramName; }
        }
        public static string ColumnProgramVersion
        {
            get { return c_ColumnProgramVersion; }
        }
        public static string ColumnRegisteredUser
        {
            get { return c_ColumnRegisteredUser; }
        }
        public static string ColumnRegisteredOrganization
        {
            get { return c_ColumnRegisteredOrganization; }
        }
        public static string ColumnSerialNumber
        {
            get { return c_ColumnSerialNumber; }
        }
        public static string ColumnLicenseNumber
        {
            get { return c_ColumnLicenseNumber; }
        }
        private const string c_ColumnProgramName = "ProgramName";
        private const string c_ColumnProgramVersion = "ProgramVersion";
        private const string c_ColumnRegisteredUser = "RegisteredUser";
        private const string c_ColumnRegisteredOrganization = "RegisteredOrganization";
        private const string c_ColumnSerialNumber = "SerialNumber";
        private const string c_ColumnLicenseNumber = "LicenseNumber";
        #endregion
    }
}
