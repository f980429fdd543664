/*
 * Supplies the fixed SQL text and parameter names that the storage classes put into a DbCommand.
 * Each public static property returns one private constant, except CreateMetadata, which joins
 * four table definitions each time it is read. A guid is stored as two bigint columns, so the
 * statements filter and insert on a GuidA/GuidB pair. The callers in this document split a guid
 * with GuidToInt and bind the two longs under ParameterNameGuidA and ParameterNameGuidB. The
 * parameter-name properties give the exact placeholder spelling, including the leading @, that the
 * statement text must contain for a bound value to reach it.
 */
using System.Text;

namespace BellaVia.Storage
{
    /// <summary>
    /// This is a list of string constants used for sqlite statements.
    /// </summary>
    public sealed class DatabaseCommonStrings
    {
        #region Creation

        /// <summary>
        /// Create statement for tables PROJECT.
        /// </summary>
        public static string CreateProjectGuid
        {
            // The Project table holds one project guid split into two bigint halves, and
            // SelectProjectGuidStatement reads them back.
            get{return c_CreateProjectGuid;}
        }
        

        /// <summary>
        /// Create statement for tables METADATA<i>xxx</i>.
        /// </summary>
        public static string CreateMetadata
        {
            get
            {
                // Each CREATE TABLE text ends with a semicolon, so the result is one command
                // string holding four statements, in the order Int, Double, String, Blob. The
                // tables have no keys or references between them, so the order does not affect the
                // outcome. A new builder is made on every get, so each read returns a fresh
                // string.
                StringBuilder sb = new StringBuilder();
                sb.Append(c_CreateMetadataInt);
                sb.Append(c_CreateMetadataDouble);
                sb.Append(c_CreateMetadataString);
                sb.Append(c_CreateMetadataBlob);
                return sb.ToString();
            }
        }
        #endregion

        #region Select Statements
        /// <summary>
        /// Select to read Project guid table (PROJECT) for single file dbs.
        /// </summary>
        public static string SelectProjectGuidStatement
        {
            // There is no WHERE clause, so every row of Project comes back, with projectGuidA at
            // reader index 0 and projectGuidB at index 1.
            get { return c_SelectProjectGuid; }
        }

        /// <summary>
        /// Select to read int metadata for a sandbox.
        /// </summary>
        public static string SelectMetadataIntForGuidStatement
        {
            // Expects @guida and @guidb to be bound, which are the values of ParameterNameGuidA
            // and ParameterNameGuidB. Each row gives MetaDataId at index 0 and the int Value at
            // index 1. A sandbox with no int metadata yields no rows.
            get { return c_SelectMetadataInt; }
        }

        /// <summary>
        /// Select to read string metadata for a sandbox.
        /// </summary>
        public static string SelectMetadataStringForGuidStatement
        {
            // Takes the same two parameters and returns the same column order as the int select;
            // only the table and the Value type differ.
            get { return c_SelectMetadataString; }
        }

        /// <summary>
        /// Select to read double metadata for a sandbox.
        /// </summary>
        public static string SelectMetadataDoubleForGuidStatement
        {
            get { return c_SelectMetadataDouble; }
        }

        /// <summary>
        /// Select to read blob metadata for a sandbox.
        /// </summary>
        public static string SelectMetadataBlobForGuidStatement
        {
            get { return c_SelectMetadataBlob; }
        }
        #endregion

        #region Insert Statements.
        /// <summary>
        /// Insert to a Project guid table (PROJECT).
        /// </summary>
        public static string InsertProjectGuidStatement
        {
            // The Project table has no key, so each execution adds another row, and
            // SelectProjectGuidStatement then returns all of them.
            get { return c_InsertProjectGuid; }
        }

        /// <summary>
        /// Insert into int metadata table for a sandbox.
        /// </summary>
        public static string InsertMetadataIntStatement
        {
            // Binds four values under @guida, @guidb, @mid and @val, which are the names returned
            // by ParameterNameGuidA, ParameterNameGuidB, ParameterNameMetaId and
            // ParameterNameValue. No column is unique, so inserting the same MetaDataId twice for
            // one sandbox stores two rows, and the select then returns both.
            get { return c_InsertMetadataInt; }
        }

        /// <summary>
        /// Insert into string metadata table for a sandbox.
        /// </summary>
        public static string InsertMetadataStringStatement
        {
            get { return c_InsertMetadataString; }
        }

        /// <summary>
        /// Insert into double metadata table for a sandbox.
        /// </summary>
        public static string InsertMetadataDoubleStatement
        {
            get { return c_InsertMetadataDouble; }
        }

        /// <summary>
        /// Insert into blob metadata table for a sandbox.
        /// </summary>
        public static string InsertMetadataBlobStatement
        {
            get { return c_InsertMetadataBlob; }
        }

		#endregion

        #region Parameter names.
        /// <summary>
        /// The callers pair this name with the first half of a split guid in a KeyValuePair list
        /// and pass the list to DatabaseCommon.SetDbCmdParameter. The name must match the
        /// placeholder in the command text exactly.
        /// </summary>
        public static string ParameterNameGuidA
        {
            get { return c_GuidAString; }
        }

        public static string ParameterNameGuidB
        {
            get { return c_GuidBString; }
        }

        public static string ParameterNameOtherGuidA
        {
            get { return c_OtherGuidAString; }
        }

        public static string ParameterNameOtherGuidB
        {
            get { return c_OtherGuidBString; }
        }

        public static string ParameterNameBlobResource
        {
            get { return c_BlobResString; }
        }

        public static string ParameterNameObjectResource
        {
            get { return c_ObjectResString; }
        }

        public static string ParameterNameOffset
        {
            get { return c_OffString; }
        }

        public static string ParameterNameSize
        {
            get { return c_SizString; }
        }

        public static string ParameterNameDisplayName
        {
            get { return c_DispString; }
        }

        public static string ParameterNamePermanentName
        {
            get { return c_PermString; }
        }

        /// <summary>
        /// Together with ParameterNameValue, this supplies the last two placeholders of the
        /// metadata insert statements.
        /// </summary>
        public static string ParameterNameMetaId
        {
            get { return c_MidString; }
        }

        /// <summary>
        /// The bound object must suit the table's Value column: an int, a string, a double or a
        /// byte blob. All four columns are NOT NULL, so a null value makes the insert fail.
        /// </summary>
        public static string ParameterNameValue
        {
            get { return c_ValString; }
        }

        public static string ParameterNameType
        {
            get { return c_TypeString; }
        }

        public static string ParameterNameLock
        {
            get { return c_LockString; }
        }

        public static string ParameterNameStream
        {
            get { return c_StreamString; }
        }

        public static string ParameterNameProgramVersion
        {
            get { return c_PrgVersionString; }
        }

        public static string ParameterNameProgramName
        {
            get { return c_PrgNameString; }
        }

        public static string ParameterNameRegUser
        {
            get { return c_RegUserString; }
        }

        public static string ParameterNameRegOrganization
        {
            get { return c_RegOrgString; }
        }

        public static string ParameterNameSerial
        {
            get { return c_SerialString; }
        }

        public static string ParameterNameLicense
        {
            get { return c_LicenseString; }
        }

        public static string ParameterNameId
        {
            get { return c_IdString; }
        }

        public static string ParameterNameSandboxType
        {
            get { return c_SandboxTypeString; }
        }

        public static string ParameterNameHasCheckpoint
        {
            get { return c_HasCheckpointString; }
        }

        public static string ParameterNameIdentifier
        {
            get { return c_IdentifierString; }
        }

        public static string ParameterNameUser
        {
            get { return c_UserString; }
        }

        public static string ParameterNameDate
        {
            get { return c_DateString; }
        }

        public static string ParameterNameReason
        {
            get { return c_ReasonString; }
        }
        #endregion

        #region Misc operations.
        /// <summary>
        /// Statement to vacuum a database.
        /// </summary>
        public static string VacuumStatement
        {
            // VACUUM rebuilds the SQLite file to reclaim free pages. SQLite refuses it while a
            // transaction is open, so it must not run between StartTransaction and
            // CommitTransaction.
            get { return c_Vacuum; }
        }
        #endregion
        #region Variables
        /// <summary>
        /// Every member is static, so no instance is needed. The private constructor, together with
        /// sealed, blocks both construction and subclassing.
        /// </summary>
        private DatabaseCommonStrings() { }

        private const string c_CreateProjectGuid = "create table Project (projectGuidA bigint NOT NULL, projectGuidB bigint NOT NULL);";
        private const string c_SelectProjectGuid = "select [projectGuidA],[projectGuidB] from Project;";
        private const string c_InsertProjectGuid = "insert into Project([projectGuidA],[projectGuidB]) values(@guidA,@guidB);";

        /// <summary>
        /// The four metadata tables differ only in the Value column type: int, TEXT, DOUBLE or
        /// BLOB. In every table, all four columns are NOT NULL.
        /// </summary>
        private const string c_CreateMetadataInt = "CREATE TABLE MetaDataInt(GuidA bigint NOT NULL, GuidB bigint NOT NULL, MetaDataId bigint NOT NULL, Value int NOT NULL);";
        private const string c_CreateMetadataString = "CREATE TABLE MetaDataString(GuidA bigint NOT NULL, GuidB bigint NOT NULL, MetaDataId bigint NOT NULL, Value TEXT NOT NULL);";
        private const string c_CreateMetadataDouble = "CREATE TABLE MetaDataDouble(GuidA bigint NOT NULL, GuidB bigint NOT NULL, MetaDataId bigint NOT NULL, Value DOUBLE NOT NULL);";
        private const string c_CreateMetadataBlob = "CREATE TABLE MetaDataBlob(GuidA bigint NOT NULL, GuidB bigint NOT NULL, MetaDataId bigint NOT NULL, Value BLOB NOT NULL);";

        private const string c_SelectMetadataInt = "select [MetaDataId],[Value] from MetaDataInt where [GuidA]=@guida and [GuidB]=@guidb;";
        private const string c_SelectMetadataString = "select [MetaDataId],[Value] from MetaDataString where [GuidA]=@guida and [GuidB]=@guidb;";
        private const string c_SelectMetadataDouble = "select [MetaDataId],[Value] from MetaDataDouble where [GuidA]=@guida and [GuidB]=@guidb;";
        private const string c_SelectMetadataBlob = "select [MetaDataId],[Value] from MetaDataBlob where [GuidA]=@guida and [GuidB]=@guidb;";

        /// <summary>
        /// The table and column names here use different letter case from the CREATE statements.
        /// SQLite matches identifiers without regard to case, so these statements still address the
        /// tables created above.
        /// </summary>
        private const string c_InsertMetadataInt = "insert into MetadataInt ([GuidA],[GuidB],[MetadataId],[Value]) values (@guida,@guidb,@mid,@val);";
        private const string c_InsertMetadataString = "insert into MetadataString ([GuidA],[GuidB],[MetadataId],[Value]) values (@guida,@guidb,@mid,@val);";
        private const string c_InsertMetadataDouble = "insert into MetadataDouble ([GuidA],[GuidB],[MetadataId],[Value]) values (@guida,@guidb,@mid,@val);";
        private const string c_InsertMetadataBlob = "insert into MetadataBlob ([GuidA],[GuidB],[MetadataId],[Value]) values (@guida,@guidb,@mid,@val);";

        /// <summary>
        /// Each name carries its leading @, so the same string serves as both the placeholder in
        /// statement text and the DbParameter name, with no prefix added at bind time.
        /// </summary>
        private const string c_GuidAString = "@guida";
        private const string c_GuidBString = "@guidb";
        private const string c_OtherGuidAString = "@oguida";
        private const string c_OtherGuidBString = "@oguidb";
        private const string c_BlobResString = "@blobres";
        private const string c_ObjectResString = "@objres";
        private const string c_OffString = "@off";
        private const string c_SizString = "@siz";
        private const string c_DispString = "@disp";
        private const string c_PermString = "@perm";
        private const string c_MidString = "@mid";
        private const string c_ValString = "@val";
        private const string c_TypeString = "@type";


        private const string c_LockString = "@streamlock";
        private const string c_StreamString = "@stream";

        private const string c_PrgVersionString = "@prgversion";
        private const string c_PrgNameString = "@prgname";
        private const string c_RegUserString = "@reguser";
        private const string c_RegOrgString = "@regorg";
        private const string c_SerialString = "@serial";
        private const string c_LicenseString = "@license";

        private const string c_IdString = "@id";

        private const string c_SandboxTypeString = "@sandboxType";
        private const string c_HasCheckpointString = "@hasCheckpoint";
        private const string c_IdentifierString = "@identifier";
        private const string c_UserString = "@user";
        private const string c_DateString = "@date";
        private const string c_ReasonString = "@reason";
        private const string c_Vacuum = "vacuum;";

        #endregion
    }
}
