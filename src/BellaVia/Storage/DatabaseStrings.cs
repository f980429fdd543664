/*
 * Holds the SQL text for a container database and hands it out through static read-only
 * properties, so the class is never instantiated or changed at run time.
 * SingleDbCreateStatementsV1 builds the schema script, and every other member returns one fixed
 * statement whose named parameters, such as @guida or @objres, the caller binds before running it.
 * Each object or sandbox id is stored as two bigint halves, GuidA and GuidB, and every lookup
 * matches both halves. ContainerIndex maps an object and a blob resource type to an offset and
 * size, SandboxMember links sandboxes to objects, and Relations holds typed from-to links between
 * objects.
 */
using System.Text;

namespace BellaVia.Storage
{
    /// <summary>
    /// Class holding all SQL statements and SQL create statements for projects/archives.
    /// </summary>
    internal class DatabaseStrings
    {
        #region Create statements
        /// <summary>
        /// SQL statement for creating the version table.
        /// </summary>
        private const string createVersion = "create table VersionInfo (version bigint);insert into VersionInfo values (1);";
        /// <summary>
        /// SQL statement for creating the container info table.
        /// </summary>
        private const string createContainerInfo = "CREATE TABLE ContainerInfo( ContainerGuid text NOT NULL, CompressionType bigint NOT NULL );";
        /// <summary>
        /// SQL statement for creating the container index table.
        /// </summary>
        private const string createContainerIndex = "CREATE TABLE ContainerIndex(GuidA bigint NOT NULL, GuidB bigint NOT NULL, BlobResType bigint NOT NULL,Offset bigint NOT NULL, BlobSize bigint NOT NULL);";
        /// <summary>
        /// SQL statement for creating the sandbox member table.
        /// </summary>
        private const string createSandboxMemberTable = "CREATE TABLE SandboxMember(SandboxGuidA bigint NOT NULL, SandboxGuidB bigint NOT NULL, ObjectGuidA bigint NOT NULL, ObjectGuidB bigint NOT NULL, ObjectResType bigint NOT NULL);";
        /// <summary>
        /// SQL statement for creating the relations table.
        /// </summary>
        private const string createRelations = "CREATE TABLE Relations(FromGuidA bigint NOT NULL, FromGuidB bigint NOT NULL, ToGuidA bigint NOT NULL, ToGuidB bigint NOT NULL, RelationType int NOT NULL );";
        /// <summary>
        /// Sets the cache.
        /// </summary>
        private const string setCache = "PRAGMA default_cache_size=20000;";
        #endregion

        #region SQL statements
        /// <summary>
        /// SQL statement for inserting container index.
        /// </summary>
        private const string c_InsertContainerIndex = "insert into ContainerIndex([GuidA],[GuidB],[BlobResType],[Offset],[BlobSize]) values (@guida,@guidb,@blobres,@off,@siz);";
        /// <summary>
        /// SQL statement for updating container index.
        /// </summary>
        private const string c_UpdateContainerIndex = "update ContainerIndex set [Offset]=@off where [GuidA]=@guida and [GuidB]=@guidb and [BlobResType]=@blobres;";
        /// <summary>
        /// SQL statement for inserting a relation.
        /// </summary>
        private const string c_InsertRelation = "insert into Relations ([FromGuidA],[FromGuidB],[ToGuidA],[ToGuidB],[RelationType]) values (@guida,@guidb,@oguida,@oguidb, @type);";
        /// <summary>
        /// SQL statement for inserting sandbox member with objectypeobjectype.
        /// </summary>
        private const string c_InsertSandboxMemberWithObjectType = "insert into SandboxMember ([SandboxGuidA],[SandboxGuidB],[ObjectGuidA],[ObjectGuidB],[ObjectResType])values (@guida,@guidb,@oguida,@oguidb,@objres)";
        /// <summary>
        /// SQL statement for deleting a sandbox member.
        /// </summary>
        private const string c_DeleteSandboxMember = "delete from SandboxMember where [SandboxGuidA] = @guida and [SandboxGuidB] = @guidb and [ObjectGuidA] = @oguida and [ObjectGuidB] = @oguidb;";
        /// <summary>
        /// SQL statement for copying sandbox member from one sandbox to another.
        /// </summary>
        private const string c_InsertCopyOfSandboxMember = "insert into SandboxMember ([SandboxGuidA],[SandboxGuidB],[ObjectGuidA],[ObjectGuidB],[ObjectResType]) select @guidA,@guidB,[ObjectGuidA],[ObjectGuidB],[ObjectResType] from SandboxMember where [SandboxGuidA]=@oguidA and [SandboxGuidB]=@oguidB and [ObjectResType]<>@objres;";
        /// <summary>
        /// SQL statement for deleting container index by guid.
        /// </summary>
        private const string c_DeleteContainerIndexForGuid = "delete from ContainerIndex where [GuidA] = @guida and [GuidB] = @guidb;";
        /// <summary>
        /// SQL statement for indexing container index.
        /// </summary>
        private const string c_IndexContainerIndex = "create index if not exists idxContainerIndex on ContainerIndex (GuidA,GuidB,BlobResType);";
        /// <summary>
        /// SQL statement for indexing sandboxmember.
        /// </summary>
        private const string c_IndexSandboxMember = "create index if not exists idxSandboxMember on SandboxMember (SandboxGuidA,SandboxGuidB,ObjectGuidA,ObjectGuidB);";
        /// <summary>
        /// SQL statement for removing indices on container index.
        /// </summary>
        private const string c_RemoveIndexContainerIndex = "drop index if exists idxContainerIndex;";
        /// <summary>
        /// SQL statement for removing index on sandbox member.
        /// </summary>
        private const string c_RemoveIndexSandboxMember = "drop index if exists idxSandboxMember;";
        #endregion

        /// <summary>
        /// The private constructor stops instances from being created, since every member is
        /// static.
        /// </summary>
        private DatabaseStrings()
        {
        }

        #region Create statement(s) for database
        /// <summary>
        /// Gets create statement for creating a project database.
        /// </summary>
        public static string SingleDbCreateStatementsV1()
        {
            // Joins the statements into one script in a fixed order, so it must be run as a single
            // multi-statement command.
            StringBuilder dbString = new StringBuilder();
            dbString.Append("BEGIN TRANSACTION;");
            // Creates VersionInfo and also inserts the row with version 1, which
            // SelectDbVersionStatement later reads back.
            dbString.Append(createVersion);
            // The same shared fragment is used by the project schema builder in
            // SProjectDatabaseStrings.
            dbString.Append(DatabaseCommonStrings.CreateProjectGuid);
            dbString.Append(createContainerInfo);
            dbString.Append(createContainerIndex);
            dbString.Append(createSandboxMemberTable);
            dbString.Append(createRelations);
            // The MetadataInt, MetadataDouble, MetadataString and MetadataBlob selects below read
            // tables that no create statement in this class defines, so they depend on this shared
            // fragment.
            dbString.Append(DatabaseCommonStrings.CreateMetadata);
            dbString.Append(setCache);
            dbString.Append("COMMIT;");

            // The result is a new string on each call. Running it against a database that already
            // has these tables fails, because the CREATE TABLE statements have no "if not exists".
            return dbString.ToString();
        }
        #endregion

        #region Properties

        public static string InsertContainerIndexStatement
        {
            get { return c_InsertContainerIndex; }
        }
        /// <summary>
        /// Matches rows on GuidA, GuidB and BlobResType, the same three columns that
        /// idxContainerIndex covers.
        /// </summary>
        public static string UpdateContainerIndexForGuidStatement
        {
            // Only Offset changes, for the one blob resource type of the object.
            get { return c_UpdateContainerIndex; }
        }
        public static string InsertRelationStatement
        {
            get { return c_InsertRelation; }
        }
        public static string InsertSandboxMemberWithObjectTypeStatement
        {
            get { return c_InsertSandboxMemberWithObjectType; }
        }
        public static string DeleteSandboxMemberStatement
        {
            get { return c_DeleteSandboxMember; }
        }
        public static string CopySandboxMemberStatement
        {
            get { return c_InsertCopyOfSandboxMember; }
        }
        /// <summary>
        /// Removes the index rows for every blob resource type of the object, not just one type.
        /// </summary>
        public static string DeleteContainerIndexForGuidStatement
        {
            get { return c_DeleteContainerIndexForGuid; }
        }
        /// <summary>
        /// Treats From as the child and To as the parent: it returns the To ids of every row whose
        /// From is the given object.
        /// </summary>
        public static string SelectParentRelationGuidsStatement
        {
            get { return c_SelectParentRelationGuids; }
        }
        public static string SelectParentRelationGuidsWithTypeStatement
        {
            get { return c_SelectParentRelationGuidsWithType; }
        }
        /// <summary>
        /// The reverse of the parent query: it returns the From ids of every row that points To the
        /// given object.
        /// </summary>
        public static string SelectChildRelationGuidsStatement
        {
            get { return c_SelectChildRelationGuids; }
        }
        public static string SelectChildRelationGuidsWithTypeStatement
        {
            get { return c_SelectChildRelationGuidsWithType; }
        }
        /// <summary>
        /// Counts how many SandboxMember rows name the object, so a result of zero means that no
        /// sandbox lists it.
        /// </summary>
        public static string CountSandboxesForObjectStatement
        {
            get { return c_CountSandboxesForObject; }
        }
        public static string CountObjectsForObjectTypeAndSandboxStatement
        {
            get { return c_CountObjectsForObjectTypeAndSandbox; }
        }
        public static string CountBlobsUsedByOtherSandboxesStatement
        {
            get { return c_CountBlobsUsedByOtherSandboxes; }
        }
        public static string CountSandboxMemberForObjectGuidAndSandboxGuidStatement
        {
            get { return c_CountSandboxMemberForObjectGuidAndSandboxGuid; }
        }
        /// <summary>
        /// Counts ContainerIndex rows for one object and blob resource type. The table has no
        /// unique constraint, so the result is not limited to 0 or 1.
        /// </summary>
        public static string CountBlobsForBlobResourceAndObjectGuidStatement
        {
            get { return c_CountIndexEntriesForBlobResourceAndObjectGuid; }
        }
        /// <summary>
        /// Returns each object resource type present in the sandbox once, because of DISTINCT.
        /// </summary>
        public static string ListObjectResourceTypeStatement
        {
            get { return c_SelectObjectResourceFromSandboxMemberForSandboxGuid; }
        }
        /// <summary>
        /// GROUP BY returns each blob resource type of the object once, in ascending order.
        /// </summary>
        public static string ListBlobResourceTypeForGuidStatement
        {
            get { return c_SelectBlobResourceTypesForGuid; }
        }
        public static string ListObjectGuidsForObjectResourceTypeAndSandboxGuidStatement
        {
            get { return c_SelectObjectGuidsForObjectResourceTypeAndSandbox; }
        }
        /// <summary>
        /// Returns the Offset and BlobSize columns, in that order, for one object and blob resource
        /// type.
        /// </summary>
        public static string SelectBlobLocationStatement
        {
            get { return c_SelectBlobLocation; }
        }
        /// <summary>
        /// Reads the whole ContainerIndex with no filter, returning the key columns followed by the
        /// location columns.
        /// </summary>
        public static string SelectAllBlobLocationStatement
        {
            get { return c_SelectAllBlobLocation; }
        }
        public static string SelectMetadataIntForSandboxStatement
        {
            get { return c_SelectMetadataIntForSandbox; }
        }
        public static string SelectMetadataDoubleForSandboxStatement
        {
            get { return c_SelectMetadataDoubleForSandbox; }
        }
        public static string SelectMetadataStringForSandboxStatement
        {
            get { return c_SelectMetadataStringForSandbox; }
        }
        public static string SelectMetadataBlobForSandboxStatement
        {
            get { return c_SelectMetadataBlobForSandbox; }
        }
        public static string SelectDbVersionStatement
        {
            get { return c_SelectDbVersion; }
        }
        public static string SelectObjectResourceFromSandboxMemberStatement
        {
            get { return c_SelectObjectResourceFromSandboxMemberForObjectGuid; }
        }
        /// <summary>
        /// Returns each object id pair that is a member of at least one sandbox once, across all
        /// sandboxes.
        /// </summary>
        public static string AllObjectGuidsInUseStatement
        {
            get { return c_AllObjectGuidsInUse; }
        }
        #endregion

        #region Drop indices
        public static string CreateIndexStatement
        {
            // The two statements each end in ';', so the joined text is two commands. "if not
            // exists" lets the pair run again without error.
            get { return c_IndexContainerIndex + c_IndexSandboxMember; }
        }
        public static string DropIndexStatement
        {
            // Pairs with CreateIndexStatement. "if exists" makes the drop do nothing when an index
            // is already missing.
            get { return c_RemoveIndexContainerIndex + c_RemoveIndexSandboxMember; }
        }
        #endregion

        #region Delete statements
        public static string DeleteReferencesToSandboxStatement
        {
            get { return c_DeleteReferencesToSandbox; }
        }
        /// <summary>
        /// Deletes the rows where the object is the From side, that is its links to its parents in
        /// the reading used by the select statements.
        /// </summary>
        public static string RemoveRelationsToParentsOfStatement
        {
            get { return c_RemoveRelationsToParentsOf; }
        }
        /// <summary>
        /// Deletes the rows where the object is the To side, which removes the links held by its
        /// children.
        /// </summary>
        public static string RemoveRelationsToChildrenOfStatement
        {
            get { return c_RemoveRelationsToChildrenOf; }
        }
        #endregion

        #region SQL statements
        // If version is changed remember to update SingleDbCreateStatementsVX.
        private static string c_CountIndexEntriesForBlobResourceAndObjectGuid = "select count(*) from ContainerIndex where [BlobResType]=@blobres and [GuidA]=@guida and [GuidB]=@guidb";
        private static string c_SelectBlobResourceTypesForGuid = "select [BlobResType] from ContainerIndex where [GuidA]=@guida and [GuidB]=@guidb group by [BlobResType] order by [BlobResType] asc;";
        private static string c_SelectObjectGuidsForObjectResourceTypeAndSandbox = "select [ObjectGuidA],[ObjectGuidB]  from SandboxMember where [ObjectResType]=@objres and [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidb;";
        private static string c_SelectBlobLocation = "select [Offset],[BlobSize] from ContainerIndex where [GuidA]=@guida and [GuidB]=@guidb and [BlobResType]=@blobres;";
        private static string c_SelectAllBlobLocation = "select [GuidA],[GuidB],[BlobResType],[Offset],[BlobSize] from ContainerIndex;";
        private static string c_SelectMetadataIntForSandbox = "select [GuidA],[GuidB],[Value] from MetadataInt where [MetaDataId]=@mid;";
        private static string c_SelectMetadataDoubleForSandbox = "select [GuidA],[GuidB],[Value] from MetadataDouble where [MetaDataId]=@mid;";
        private static string c_SelectMetadataStringForSandbox = "select [GuidA],[GuidB],[Value] from MetadataString where [MetaDataId]=@mid;";
        private static string c_SelectMetadataBlobForSandbox = "select [GuidA],[GuidB],[Value] from MetadataBlob where [MetaDataId]=@mid;";
        private static string c_SelectParentRelationGuids = "select [ToGuidA],[ToGuidB] from Relations where [FromGuidA]=@guidA and [FromGuidB]=@guidb;";
        private static string c_SelectParentRelationGuidsWithType = "select [ToGuidA],[ToGuidB] from Relations where [FromGuidA]=@guidA and [FromGuidB]=@guidb and [RelationType]=@type;";
        private static string c_SelectChildRelationGuids = "select [FromGuidA],[FromGuidB] from Relations where [ToGuidA]=@guidA and [ToGuidB]=@guidb;";
        private static string c_SelectChildRelationGuidsWithType = "select [FromGuidA],[FromGuidB] from Relations where [ToGuidA]=@guidA and [ToGuidB]=@guidb and [RelationType]=@type;";
        private static string c_SelectDbVersion = "select [version] from VersionInfo;";
        private static string c_SelectObjectResourceFromSandboxMemberForObjectGuid = "select DISTINCT [ObjectResType] from sandboxmember where [ObjectGuidA]=@guida and [ObjectGuidB]=@guidb;";
        private static string c_SelectObjectResourceFromSandboxMemberForSandboxGuid = "select DISTINCT [ObjectResType] from SandboxMember where [SandboxGuidA]=@guidA and [SandboxGuidB]=@guidb;";

        private static string c_CountSandboxMemberForObjectGuidAndSandboxGuid = "select count(*) from SandboxMember where [SandboxGuidA]=@oguidA and [SandboxGuidB]=@oguidb and [ObjectGuidA]=@guida and [ObjectGuidB]=@guidb;";
        private static string c_CountBlobsUsedByOtherSandboxes = "select count(*) from SandboxMember where ([SandboxGuidA]!=@guidA or [SandboxGuidB]!=@guidb) and ([SandboxGuidA]!=@oguidA or [SandboxGuidB]!=@oguidb);";
        /// <summary>
        /// Counts the members of one object resource type within one sandbox.
        /// </summary>
        private static string c_CountObjectsForObjectTypeAndSandbox = "select count(*) from sandboxmember where [SandboxGuidA]=@guida and [SandboxGuidB]=@guidb and [ObjectResType]=@objres;";
        private static string c_CountSandboxesForObject = "select count(*) from SandboxMember where [ObjectGuidA]=@guida and [ObjectGuidB]=@guidb;";
        /// <summary>
        /// DISTINCT collapses an object that belongs to several sandboxes into a single row.
        /// </summary>
        private static string c_AllObjectGuidsInUse = "select DISTINCT [ObjectGuidA],[ObjectGuidB] from SandboxMember;";
        /// <summary>
        /// Only SandboxMember is touched, so the ContainerIndex and Relations rows for the
        /// sandbox's objects remain.
        /// </summary>
        private static string c_DeleteReferencesToSandbox = "delete from SandboxMember where [SandboxGuidA]=@guida and [SandboxGuidB]=@guidb and [ObjectResType]<>@objres;";
        private static string c_RemoveRelationsToParentsOf = "delete from Relations where [FromGuidA]=@guida and [FromGuidB]=@guidb;";
        /// <summary>
        /// Paired with the statement above, running both removes every relation that names the
        /// object on either side.
        /// </summary>
        private static string c_RemoveRelationsToChildrenOf = "delete from Relations where [ToGuidA]=@guida and [ToGuidB]=@guidb;";
        #endregion
    }
}
