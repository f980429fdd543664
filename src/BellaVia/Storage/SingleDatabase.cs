/*
 * Keeps the index database of a single stream. The index records where each blob sits in the
 * stream (offset and size), which objects belong to which sandboxes, the relations between
 * objects, and the metadata attached to them. The constructor opens the index file for a project
 * and stream. If the file is new, it creates the tables, and in every case it checks that the
 * stored project guid is the expected one. Public methods then turn each Guid into two longs
 * through IGuidHelper, fill the shared parameter list m_ObjectList and run one prepared statement
 * through DatabaseCommon. Because every call clears and refills that one list, a call that runs
 * another query first (HasObjectBlob, AddObjectByReference, UpdateBlobLocation) must build its own
 * parameters only after that query returns. Most public methods throw once the instance is
 * disposed.
 */
namespace BellaVia.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Diagnostics;
    using System.IO;
    using BellaVia.Data;
    using BellaVia.Storage.Utilities;
    using Common.Logging;
    using Properties;
    using Wintellect.PowerCollections;

    /// <summary>
    /// Owns its DatabaseCommon and disposes it in Dispose. The finalizer never touches it.
    /// </summary>
    public class SingleDatabase : ISingleDatabase, IDisposable
    {
        /// <summary>
        /// Error log; each InvalidOperationException built from a lookup that found the wrong
        /// number of rows is logged here before it is thrown.
        /// </summary>
        private static readonly ILog m_Log = LogManager.GetLogger("BellaVia.Storage.StreamInfo");
        /// <summary>
        /// Timing log. It is passed to ListGuids, and GetAllMetadataValues writes query and read
        /// durations to it only when debug output is enabled.
        /// </summary>
        private static readonly ILog m_LogPerf = LogManager.GetLogger("BellaVia.Storage.StreamInfo.Performance");
        /// <summary>
        /// Shared parameter scratch list of name/value pairs. Each method clears it and adds
        /// parameters in order before handing it to DatabaseCommon, so its contents are valid only
        /// until the next method starts filling it.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> m_ObjectList = new List<KeyValuePair<string, object>>();
        /// <summary>
        /// Stream this index belongs to. AddContainerIndex rejects locations from any other stream,
        /// and GetBlob stamps it into each location it returns.
        /// </summary>
        private readonly uint m_MyStreamId;
        private readonly DatabaseCommon m_DatabaseCommon;
        private readonly IGuidHelper m_GuidHelper;
        private readonly IMetadataFactory m_MetadataFactory;
        private readonly IAlgorithm m_Algorithm;
        /// <summary>
        /// Set once by Dispose(bool). It makes later Dispose calls do nothing and makes
        /// CheckDisposed throw.
        /// </summary>
        private bool m_AlreadyDisposed;
        /// <summary>
        /// Starts at 1 and is replaced in the constructor by the version read from the file.
        /// </summary>
        private int m_DatabaseVersion = 1;

        public SingleDatabase(Guid expectedProjectGuid, string directory, uint streamId, IGuidHelper guidHelper, IMetadataFactory metadataFactory)
        {
            // Any failure below, including a project guid mismatch, disposes whatever was built so
            // far and rethrows. The caller never gets a half-initialised instance.
            try
            {
                m_Algorithm = new Algorithm();
                m_GuidHelper = guidHelper;
                m_MetadataFactory = metadataFactory;
                m_MyStreamId = streamId;

                // The file name is derived from both the project guid and the stream id, so each
                // stream of a project gets its own index file in the directory.
                var indexName = NamingConvention.GetStreamIndexName(expectedProjectGuid, streamId);
                var indexFilename = Path.Combine(directory, indexName);

                var create = false;
                // Whether the file exists is recorded before DatabaseCommon is constructed on that
                // path. This decides whether the schema must be written.
                var fileInfo = new FileInfo(indexFilename);

                if (false == fileInfo.Exists)
                {
                    create = true;
                }

                m_DatabaseCommon = new DatabaseCommon(indexFilename, m_GuidHelper, m_MetadataFactory);

                if (create)
                {
                    // Only a file that did not exist gets the schema and project guid. An existing
                    // file is opened as is and never recreated.
                    CreateTables(expectedProjectGuid);
                }

                // Read after CreateTables, so a freshly created file reports the version its
                // schema statements stored.
                m_DatabaseVersion = m_DatabaseCommon.GetSingleDbVersion();

                // GetProjectGuid also throws unless exactly one project guid row exists. Reaching
                // the comparison therefore means the file holds a single guid; if it differs from
                // the guid used to build the file name, the constructor fails.
                var projectGuid = GetProjectGuid();
                if (projectGuid != expectedProjectGuid)
                {
                    var exceptionMessage = string.Format(Resources.ResIDb_FoundUnexpectedProjectGuid, projectGuid.ToString(), expectedProjectGuid.ToString(), streamId);
                    m_Log.Error(exceptionMessage);
                    throw new InvalidOperationException(exceptionMessage);
                }
            }
            catch
            {
                // If the exception came before m_DatabaseCommon was assigned, the field is still
                // null; Dispose(bool) checks for that before disposing it.
                Dispose();
                throw;
            }
        }

        ~SingleDatabase()
        {
            // Passes false, so finalization only sets the disposed flag and leaves the managed
            // DatabaseCommon alone.
            Dispose(false);
        }

        /// <summary>
        /// Reads the single project guid from the file. Zero rows or more than one are both
        /// reported as an error with the count found. For example, two rows give a message carrying
        /// 2.
        /// </summary>
        private Guid GetProjectGuid()
        {
            // A fresh empty list is used instead of m_ObjectList because this statement takes no
            // parameters.
            var empty = new List<KeyValuePair<string, object>>();
            var listGuids = m_DatabaseCommon.ListGuids(DatabaseCommonStrings.SelectProjectGuidStatement, empty, m_LogPerf, "ProjectGuid");

            if (listGuids.Count != 1)
            {
                var exceptionMessage = string.Format(Resources.ResIDb_ProjectGuidNotUnique, listGuids.Count);
                m_Log.Error(exceptionMessage);
                throw new InvalidOperationException(exceptionMessage);
            }

            return listGuids[0];
        }

        /// <summary>
        /// Writes the version 1 schema, then the project guid row that GetProjectGuid later
        /// requires to be unique. This runs only for a newly created file.
        /// </summary>
        private void CreateTables(Guid projectGuid)
        {
            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.SingleDbCreateStatementsV1();
                cmd.ExecuteNonQuery();
                // The insert builds and disposes its own command; the schema command here is used
                // only for the create statements.
                InsertProjectGuid(projectGuid);
            }
        }

        private void InsertProjectGuid(Guid projectGuid)
        {
            long guidA, guidB;
            // Splits the Guid into the two long values that the tables store in place of a Guid.
            // IntToGuid rebuilds the Guid from the same pair when rows are read back.
            m_GuidHelper.GuidToInt(out guidA, out guidB, projectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseCommonStrings.InsertProjectGuidStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Inserts one blob location row for an object. The stream check runs before the parameter
        /// list is touched or any row is written. For example, an instance for stream 2 given a
        /// location from stream 5 throws ArgumentException and inserts nothing.
        /// </summary>
        private void AddContainerIndex(long guidA, long guidB, BlobResourceType blobResType, BlobLocationData location)
        {
            if (location.StreamID != m_MyStreamId)
            {
                throw new ArgumentException(string.Format(Resources.ResIDb_InvalidStreamId, m_MyStreamId, location.StreamID));
            }

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            // The resource type is stored as its Value, and the blob's offset and size come from
            // the location.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameBlobResource, blobResType.Value));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOffset, location.Offset));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameSize, location.BlobSize));

            m_DatabaseCommon.InsertNewData(DatabaseStrings.InsertContainerIndexStatement, m_ObjectList);
        }

        /// <summary>
        /// A null metadata argument is skipped silently, so objects may be added without metadata.
        /// </summary>
        private void AddMetadata(Guid guid, IMetadata metadata)
        {
            if (null != metadata)
            {
                m_DatabaseCommon.AddMetadata(guid, metadata);
            }
        }

        // ReSharper disable RedundantNameQualifier
        private void AddRelation(long guidA, long guidB, long otherGuidA, long otherGuidB, BellaVia.Storage.RelationTypeValue relationTypeTyped)
            // ReSharper restore RedundantNameQualifier
        {
            // The relation type is stored as its int value; GetChildObjects and GetParentObjects
            // filter on this type column.
            var relationType = (int) relationTypeTyped;
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, otherGuidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, otherGuidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameType, relationType));
            m_DatabaseCommon.InsertNewData(DatabaseStrings.InsertRelationStatement, m_ObjectList);
        }

        /// <summary>
        /// Writes one relation row from this object to each related Guid. A null sequence writes
        /// nothing; an empty one does the same.
        /// </summary>
        private void AddRelations(long guidA, long guidB, IEnumerable<GuidRelation> relations)
        {
            if (null != relations)
            {
                foreach (var rel in relations)
                {
                    long otherGuidA, otherGuidB;
                    m_GuidHelper.GuidToInt(out otherGuidA, out otherGuidB, rel.OtherGuid);
                    AddRelation(guidA, guidB, otherGuidA, otherGuidB, rel.RelationType);
                }
            }
        }

        /// <summary>
        /// Binds the sandbox as GuidA/B and the object as OtherGuidA/B, then runs the given
        /// statement. It returns InsertNewData's integer result, which RemoveObject treats as
        /// "something happened" when non-zero. The ref parameters are only read.
        /// </summary>
        private int SandboxMemberTableCommon(ref Guid sandboxGuid, ref Guid objectGuid, string statement)
        {
            long sandA, sandB;
            m_GuidHelper.GuidToInt(out sandA, out sandB, sandboxGuid);

            long objA, objB;
            m_GuidHelper.GuidToInt(out objA, out objB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, sandA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, sandB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, objA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, objB));

            return m_DatabaseCommon.InsertNewData(statement, m_ObjectList);
        }

        /// <summary>
        /// Writes the membership row that ties an object to a sandbox together with the object's
        /// resource type. The sandbox goes in GuidA/B and the object in OtherGuidA/B.
        /// </summary>
        private void AddObjectToSandbox(Guid sandboxGuid, Guid objectGuid, ObjectResourceType objResType)
        {
            long sandA, sandB;
            m_GuidHelper.GuidToInt(out sandA, out sandB, sandboxGuid);

            long objA, objB;
            m_GuidHelper.GuidToInt(out objA, out objB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, sandA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, sandB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, objA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, objB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameObjectResource, objResType.Value));

            m_DatabaseCommon.InsertNewData(DatabaseStrings.InsertSandboxMemberWithObjectTypeStatement, m_ObjectList);
        }

        /// <summary>
        /// Fills listValues by position, so that listValues[i] is the value for listGuids[i]
        /// wherever one exists, and returns whether any position was filled. Positions with no
        /// match keep whatever they held before. For example, listGuids [g1, g2, g3] with stored
        /// values g3→7 and g9→4 sets only listValues[2] = 7 and returns true.
        /// </summary>
        private bool GetMetadataValue<T>(IList<Guid> listGuids, ref IList<T> listValues, long metadataId, string statement)
        {
            var foundAny = false;
            // A null list is created and enlarged to listGuids.Count so that the indexed writes
            // below stay in range. A caller-supplied list must already hold at least that many
            // slots, or the indexer throws.
            if (null == listValues)
            {
                listValues = new List<T>(listGuids.Count);
                m_Algorithm.EnlargeNonInitialized(listValues, listGuids.Count);
            }

            IList<Guid> searchResultGuids = new List<Guid>(listGuids.Count);
            IList<T> searchResultValues = new List<T>(listGuids.Count);
            // An empty request runs no query and returns false.
            if (listGuids.Count > 0)
            {
                // Every value stored under this metadata id is fetched, not only the requested
                // guids. The matching then happens in memory through the dictionary.
                GetAllMetadataValues(ref searchResultGuids, ref searchResultValues, metadataId, statement);

                if (0 != searchResultGuids.Count)
                {
                    var dictionary = new Dictionary<Guid, T>(searchResultGuids.Count);

                    var count = searchResultValues.Count;
                    for (var ii = 0; ii < count; ++ii)
                    {
                        // Dictionary.Add throws if the query returns the same guid twice, so the
                        // statement must yield at most one value per guid.
                        dictionary.Add(searchResultGuids[ii], searchResultValues[ii]);
                    }

                    var guidCount = listGuids.Count;
                    for (int ii = 0; ii < guidCount; ++ii)
                    {
                        var guid = listGuids[ii];
                        // Guids present in the database but not requested, such as g9 in the
                        // example, are ignored.
                        if (dictionary.ContainsKey(guid))
                        {
                            foundAny = true;
                            listValues[ii] = dictionary[guid];
                        }
                    }
                }
            }

            return foundAny;
        }

        /// <summary>
        /// Appends to the two lists without clearing them; row i of the result lands at index i of
        /// both lists. Column 0 and column 1 are the two halves of the guid and column 2 is the
        /// value. The value is unboxed straight to T, so the statement chosen for T must return a
        /// compatible type.
        /// </summary>
        private void GetAllMetadataValues<T>(ref IList<Guid> listGuids, ref IList<T> listValues, long metadataId, string statement)
        {
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameMetaId, metadataId));
            Stopwatch watch = null;
            // The stopwatch exists only with debug logging on. It first measures the time to
            // execute the query, then is reset to measure reading the rows.
            if (m_LogPerf.IsDebugEnabled)
            {
                watch = new Stopwatch();
                watch.Start();
            }

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = statement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                using (var reader = m_DatabaseCommon.OptionalTransactionExecuteReader(cmd))
                {
                    if (m_LogPerf.IsDebugEnabled)
                    {
                        m_LogPerf.Debug(string.Format(Resources.ResIDb_QueryMetadataPerformance, typeof (T), watch.ElapsedMilliseconds, statement));
                        watch.Reset();
                        watch.Start();
                    }

                    while (reader.Read())
                    {
                        var guidA = (long) reader[0];
                        var guidB = (long) reader[1];

                        var value = (T) reader[2];

                        var guid = m_GuidHelper.IntToGuid(guidA, guidB);
                        listGuids.Add(guid);
                        listValues.Add(value);
                    }

                    if (m_LogPerf.IsDebugEnabled)
                    {
                        m_LogPerf.Debug(string.Format(Resources.ResIDb_ReadMetadataPerformance, watch.ElapsedMilliseconds, statement));
                        watch.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the object's resource type from its sandbox membership rows. numFound reports
        /// how many values GetFirstValueFor counted. Any count other than exactly 1 makes the
        /// result 0, whatever value was read.
        /// </summary>
        public long GetObjectResourceTypeForGuid(Guid objectGuid, out int numFound)
        {
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            numFound = 0;
            var objResource = m_DatabaseCommon.GetFirstValueFor(ref numFound, DatabaseStrings.SelectObjectResourceFromSandboxMemberStatement, m_ObjectList);

            if (1 != numFound)
            {
                objResource = 0;
            }

            return objResource;
        }

        /// <summary>
        /// Writes, in order, the blob index row, the metadata, the relations and the membership
        /// row. The stream check in AddContainerIndex comes first, so a wrong stream throws before
        /// anything is written. A later failure leaves the earlier rows unless the caller wrapped
        /// the call in StartTransaction and RollbackTransaction.
        /// </summary>
        public void AddObject(Guid sandboxGuid, Guid objectGuid, ObjectResourceType objResType, BlobResourceType blobResType, BlobLocationData location, IMetadata metadata, IEnumerable<GuidRelation> relations)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);
            AddContainerIndex(guidA, guidB, blobResType, location);
            AddMetadata(objectGuid, metadata);
            AddRelations(guidA, guidB, relations);
            AddObjectToSandbox(sandboxGuid, objectGuid, objResType);
        }

        /// <summary>
        /// Same as the single-blob overload, but it writes one index row per blob. An empty
        /// sequence throws ArgumentException after the loop, by which point no row has been
        /// written. A pair from the wrong stream partway through throws with the earlier pairs
        /// already inserted.
        /// </summary>
        public void AddObject(Guid sandboxGuid, Guid objectGuid, ObjectResourceType objResType, IEnumerable<KeyValuePair<BlobResourceType, BlobLocationData>> blobResTypeLocationPairs, IMetadata metadata, IEnumerable<GuidRelation> relations)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);

            var count = 0;
            foreach (var blobResTypeLocationPair in blobResTypeLocationPairs)
            {
                AddContainerIndex(guidA, guidB, blobResTypeLocationPair.Key, blobResTypeLocationPair.Value);
                ++count;
            }

            if (0 == count)
            {
                throw new ArgumentException(Resources.ResIDb_EmptyCollectionRestypeBlobLocation);
            }

            AddMetadata(objectGuid, metadata);
            AddRelations(guidA, guidB, relations);
            AddObjectToSandbox(sandboxGuid, objectGuid, objResType);
        }

        /// <summary>
        /// Adds an existing object to another sandbox without writing blob, metadata or relation
        /// rows. The object's resource type is copied from its existing membership, and the lookup
        /// must find exactly one value or the call logs and throws.
        /// </summary>
        public void AddObjectByReference(Guid sandboxGuid, Guid objectGuid)
        {
            CheckDisposed();
            int numFound;
            var objResType = GetObjectResourceTypeForGuid(objectGuid, out numFound);

            if (1 != numFound)
            {
                var exceptionMessage = string.Format(Resources.ResIDb_ObjectResourceTypeNotUnique, numFound);
                m_Log.Error(exceptionMessage);
                throw new InvalidOperationException(exceptionMessage);
            }

            // m_ObjectList is refilled only here, after GetObjectResourceTypeForGuid has finished
            // with its own parameters in the same list.
            long sandA, sandB;
            m_GuidHelper.GuidToInt(out sandA, out sandB, sandboxGuid);

            long objA, objB;
            m_GuidHelper.GuidToInt(out objA, out objB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, sandA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, sandB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, objA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, objB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameObjectResource, objResType));

            m_DatabaseCommon.InsertNewData(DatabaseStrings.InsertSandboxMemberWithObjectTypeStatement, m_ObjectList);
        }

        /// <summary>
        /// Deletes the membership row of the object in the sandbox. It returns true when the
        /// statement reports a non-zero result. Blob index rows are not touched here.
        /// </summary>
        public bool RemoveObject(Guid sandboxGuid, Guid objectGuid)
        {
            CheckDisposed();
            return (0 != SandboxMemberTableCommon(ref sandboxGuid, ref objectGuid, DatabaseStrings.DeleteSandboxMemberStatement));
        }

        /// <summary>
        /// Replaces all parameters of the command with one parameter per pair, in list order, using
        /// the key as the parameter name and the value as given.
        /// </summary>
        public static void SetDbCmdParameter(List<KeyValuePair<string, object>> arguments, DbCommand cmd)
        {
            cmd.Parameters.Clear();
            foreach (var savedValue in arguments)
            {
                var parameter = cmd.CreateParameter();
                parameter.Value = savedValue.Value;
                parameter.ParameterName = savedValue.Key;
                cmd.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// True when the count of membership rows is above zero. The binding order here is the
        /// object in GuidA/B and the sandbox in OtherGuidA/B, the reverse of AddObjectToSandbox;
        /// the count statement depends on that order.
        /// </summary>
        public bool HasObject(Guid guid, Guid sandboxGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

            long sandA, sandB;
            m_GuidHelper.GuidToInt(out sandA, out sandB, sandboxGuid);

            var numFound = 0;

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, sandA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, sandB));

            return 0 < m_DatabaseCommon.GetFirstValueFor(ref numFound, DatabaseStrings.CountSandboxMemberForObjectGuidAndSandboxGuidStatement, m_ObjectList);
        }

        public bool HasObjectBlob(Guid guid, BlobResourceType blobResType, Guid sandboxGuid)
        {
            CheckDisposed();
            // HasObject runs first and uses m_ObjectList itself, so the list is rebuilt below only
            // after it returns.
            if (false == HasObject(guid, sandboxGuid))
            {
                return false;
            }

            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

            var numFound = 0;

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameBlobResource, blobResType.Value));

            // Exactly one index row for this object and blob type counts as present; zero rows or
            // two rows both give false.
            return 1L == m_DatabaseCommon.GetFirstValueFor(ref numFound, DatabaseStrings.CountBlobsForBlobResourceAndObjectGuidStatement, m_ObjectList);
        }

        public List<ObjectResourceType> GetAvailableObjectResourceTypesForSandbox(Guid sandboxGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            // The column arrives as a long and is narrowed to ushort before becoming a
            // ResourceTypeValue. In an unchecked context only the low 16 bits survive; for
            // example, 70000 would become 4464.
            return m_DatabaseCommon.ListTableColumn(DatabaseStrings.ListObjectResourceTypeStatement, m_ObjectList, value => new ObjectResourceType((ResourceTypeValue) (ushort)(long) value));
        }

        public List<BlobResourceType> GetAvailableBlobResourceTypesForObject(Guid objectGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            // Same narrowing as for object types, applied to each blob type stored for the object
            // regardless of sandbox.
            return m_DatabaseCommon.ListTableColumn(DatabaseStrings.ListBlobResourceTypeForGuidStatement, m_ObjectList, value => new BlobResourceType((ResourceTypeValue) (ushort)(long) value));
        }

        public List<Guid> GetAvailableObjectGuids(ObjectResourceType resType, Guid sandboxGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);

            m_ObjectList.Clear();
            // The resource type is bound before the sandbox halves; names, not positions, tie
            // these to the statement.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameObjectResource, resType.Value));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            return m_DatabaseCommon.ListGuids(DatabaseStrings.ListObjectGuidsForObjectResourceTypeAndSandboxGuidStatement, m_ObjectList, m_LogPerf, "GetAvailableObjects");
        }

        public uint GetNumberOfObjects(ObjectResourceType objResType, Guid sandboxGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameObjectResource, objResType.Value));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            var numFound = 0;
            // The count is cast to uint, so the statement must return a non-negative count.
            return (uint)m_DatabaseCommon.GetFirstValueFor(ref numFound, DatabaseStrings.CountObjectsForObjectTypeAndSandboxStatement, m_ObjectList);
        }

        public IMetadata GetObjectMetadata(Guid objectGuid)
        {
            CheckDisposed();
            // Metadata is read through DatabaseCommon, which also wrote it in AddMetadata.
            return m_DatabaseCommon.GetMetadata(objectGuid);
        }

        /// <summary>
        /// Returns the stored offset and size of one blob of an object. The match must be unique:
        /// no row throws "not found" and a second row throws "not unique". The result always
        /// carries this instance's stream id.
        /// </summary>
        public BlobLocationData GetBlob(Guid guid, BlobResourceType blobResType)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameBlobResource, blobResType.Value));

            long offset;
            long blobSize;

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.SelectBlobLocationStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                using (var reader = m_DatabaseCommon.OptionalTransactionExecuteReader(cmd))
                {
                    if (reader.Read())
                    {
                        offset = reader.GetInt64(0);
                        blobSize = reader.GetInt64(1);

                        // A second Read is only used to detect a duplicate; its row is never
                        // consumed.
                        if (reader.Read())
                        {
                            throw new InvalidOperationException(string.Format(Resources.ResIDb_BlobNotUnique, guid, blobResType));
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(Resources.ResIDb_BlobNotFound, guid, blobResType));
                    }
                }
            }

            return new BlobLocationData(m_MyStreamId, offset, blobSize, null);
        }

        /// <summary>
        /// Copies the members of the parent sandbox into the new sandbox within a transaction of
        /// its own. The commit happens only after the statement succeeds, and any exception rolls
        /// back before being rethrown.
        /// </summary>
        public void CopyParentSandboxMembers(Guid newSandboxGuid, Guid parentGuid)
        {
            CheckDisposed();
            long newSandboxA, newSandboxB;
            m_GuidHelper.GuidToInt(out newSandboxA, out newSandboxB, newSandboxGuid);

            long parentGuidA, parentGuidB;
            m_GuidHelper.GuidToInt(out parentGuidA, out parentGuidB, parentGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, newSandboxA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, newSandboxB));
            // ResourceTypeValue.Sandbox is bound as the object resource parameter alongside both
            // sandbox guids.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameObjectResource, ResourceTypeValue.Sandbox));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, parentGuidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, parentGuidB));

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.CopySandboxMemberStatement;
                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);
                m_DatabaseCommon.StartTransaction();
                try
                {
                    m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
                    m_DatabaseCommon.CommitTransaction();
                }
                catch
                {
                    m_DatabaseCommon.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the index creation statement; DropIndex runs its counterpart.
        /// </summary>
        public void CreateIndex()
        {
            CheckDisposed();
            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.CreateIndexStatement;
                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        public void DropIndex()
        {
            CheckDisposed();
            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.DropIndexStatement;
                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Counts blobs of the given sandbox that other sandboxes also use, with the header/footer
        /// session guid bound as a second sandbox for the statement. Any non-zero count returns
        /// true.
        /// </summary>
        public bool AreBlobsUsedByOtherSandboxes(Guid sandboxToCheck)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandboxToCheck);

            long sandHeaderFooterA, sandHeaderFooterB;
            m_GuidHelper.GuidToInt(out sandHeaderFooterA, out sandHeaderFooterB, SpecialGuids.HeaderFooterSessionGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidA, sandHeaderFooterA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOtherGuidB, sandHeaderFooterB));
            var numFound = 0;

            return 0L != m_DatabaseCommon.GetFirstValueFor(ref numFound, DatabaseStrings.CountBlobsUsedByOtherSandboxesStatement, m_ObjectList);
        }

        /// <summary>
        /// Deletes rows that refer to the given sandbox, bound with the Sandbox resource type so
        /// that the statement can restrict itself to sandbox references.
        /// </summary>
        public void RemoveReferenceToSandbox(Guid sandbox)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, sandbox);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameObjectResource, ResourceTypeValue.Sandbox));

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.DeleteReferencesToSandboxStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Called first by most public methods. The message includes the stream id to show which
        /// index was used after disposal.
        /// </summary>
        private void CheckDisposed()
        {
            if (m_AlreadyDisposed)
            {
                throw new InvalidOperationException(string.Format(Resources.ResIDb_AlreadyDisposed, m_MyStreamId));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released DatabaseCommon, so finalization is suppressed;
            // the finalizer would only set the flag again.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // A second call returns at once, so Dispose can run from the constructor's catch and
            // again from a caller.
            if (m_AlreadyDisposed)
            {
                return;
            }

            // DatabaseCommon is disposed only on an explicit Dispose, never from the finalizer.
            // The flag is set in both cases.
            if (isDisposing)
            {
                if (null != m_DatabaseCommon)
                {
                    m_DatabaseCommon.Dispose();
                }
            }

            m_AlreadyDisposed = true;
        }

        /// <summary>
        /// Each overload picks the select statement matching its value type and shares
        /// GetMetadataValue's positional fill. The four overloads differ only in T and statement.
        /// </summary>
        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<int?> listValues, long metadataId)
        {
            CheckDisposed();
            return GetMetadataValue(listGuids, ref listValues, metadataId, DatabaseStrings.SelectMetadataIntForSandboxStatement);
        }

        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<double?> listValues, long metadataId)
        {
            CheckDisposed();
            return GetMetadataValue(listGuids, ref listValues, metadataId, DatabaseStrings.SelectMetadataDoubleForSandboxStatement);
        }

        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<string> listValues, long metadataId)
        {
            CheckDisposed();
            return GetMetadataValue(listGuids, ref listValues, metadataId, DatabaseStrings.SelectMetadataStringForSandboxStatement);
        }

        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<byte[]> listValues, long metadataId)
        {
            CheckDisposed();
            return GetMetadataValue(listGuids, ref listValues, metadataId, DatabaseStrings.SelectMetadataBlobForSandboxStatement);
        }

        /// <summary>
        /// Returns the number of sandboxes the object belongs to. The count query must report
        /// exactly one result, or the call logs and throws.
        /// </summary>
        public int NumSandboxesForObject(Guid objectGuid)
        {
            CheckDisposed();
            long objectGuidA, objectGuidB;
            m_GuidHelper.GuidToInt(out objectGuidA, out objectGuidB, objectGuid);

            var numFound = 0;

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, objectGuidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, objectGuidB));

            var numSandboxes = m_DatabaseCommon.GetFirstValueFor(ref numFound, DatabaseStrings.CountSandboxesForObjectStatement, m_ObjectList);
            if (1 != numFound)
            {
                var exceptionMessage = string.Format(Resources.ResIDb_CountNotUnique, numFound);
                m_Log.Error(exceptionMessage);
                throw new InvalidOperationException(exceptionMessage);
            }

            // Narrowed from long to int for callers.
            return (int) numSandboxes;
        }

        /// <summary>
        /// This and the three transaction methods below pass straight to DatabaseCommon without
        /// calling CheckDisposed.
        /// </summary>
        public void StartTransaction()
        {
            m_DatabaseCommon.StartTransaction();
        }

        public void CommitTransaction()
        {
            m_DatabaseCommon.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            m_DatabaseCommon.RollbackTransaction();
        }

        public bool HasOpenTransaction()
        {
            return m_DatabaseCommon.HasOpenTransaction();
        }

        /// <summary>
        /// Deletes the relation rows that link this object to its parents, bound by the object's
        /// guid only.
        /// </summary>
        public void RemoveRelationsToParentsOf(Guid objectGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.RemoveRelationsToParentsOfStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Deletes the relation rows that link this object to its children, bound by the object's
        /// guid only.
        /// </summary>
        public void RemoveRelationsToChildOf(Guid objectGuid)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.RemoveRelationsToChildrenOfStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        public List<Guid> GetChildObjects(Guid guid)
        {
            // Lists every child guid of the object, with no filter on relation type.
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

            return m_DatabaseCommon.ListGuids(DatabaseStrings.SelectChildRelationGuidsStatement, m_ObjectList, m_LogPerf, "GetChildObjects");
        }

        // ReSharper disable RedundantNameQualifier
        public List<Guid> GetChildObjects(Guid guid, BellaVia.Storage.RelationTypeValue relationType)
            // ReSharper restore RedundantNameQualifier
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            // Adds the relation type as a third parameter, so only children linked by that type
            // are returned.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameType, relationType));

            return m_DatabaseCommon.ListGuids(DatabaseStrings.SelectChildRelationGuidsWithTypeStatement, m_ObjectList, m_LogPerf, "GetChildObjects");
        }

        // ReSharper disable RedundantNameQualifier
        public List<Guid> GetParentObjects(Guid guid, BellaVia.Storage.RelationTypeValue relationType)
            // ReSharper restore RedundantNameQualifier
        {
            // Mirror of the typed GetChildObjects; the parent statement returns the guids on the
            // other side of matching relations.
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameType, relationType));

            return m_DatabaseCommon.ListGuids(DatabaseStrings.SelectParentRelationGuidsWithTypeStatement, m_ObjectList, m_LogPerf, "GetChildObjects");
        }

        /// <summary>
        /// Reads every row of the container index. Column 0 and column 1 rebuild the object guid;
        /// columns 2 to 4 are the blob resource type, offset and size. An empty index gives an
        /// empty list.
        /// </summary>
        public List<BlobLocationExData> GetBlobLocations()
        {
            CheckDisposed();

            var locations = new List<BlobLocationExData>();
            m_ObjectList.Clear();

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.SelectAllBlobLocationStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                using (var reader = m_DatabaseCommon.OptionalTransactionExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        var blobGuidA = reader.GetInt64(0);
                        var blobGuidB = reader.GetInt64(1);
                        var blobGuid = m_GuidHelper.IntToGuid(blobGuidA, blobGuidB);
                        var blobResType = reader.GetInt64(2);
                        var offset = reader.GetInt64(3);
                        var blobSize = reader.GetInt64(4);

                        var locationEx = new BlobLocationExData(blobGuid, blobResType, offset, blobSize);
                        locations.Add(locationEx);
                    }
                }
            }

            return locations;
        }

        /// <summary>
        /// Splits every index row into blobs whose object is still in use and blobs whose object is
        /// not. The in-use guids are sorted once so that each blob can be tested by binary search.
        /// </summary>
        private void GetLocationsUsedAndUnused(out List<BlobLocationExData> usedLocations, out List<BlobLocationExData> unusedLocations)
        {
            var allBlobLocations = GetBlobLocations();
            var allGuidsInUse = GetObjectsInUse();

            // Add Headers and Footers. They will always exist.
            allGuidsInUse.Add(SpecialGuids.HeaderFooterSessionGuid);
            // The sort is required for the BinarySearch below, which assumes ascending order under
            // the same default Guid comparison.
            allGuidsInUse.Sort();

            // Partition reorders allBlobLocations in place so that rows whose guid is in use come
            // first. It returns the index of the first row that is not. For example, rows for
            // guids [y, h, x] with x and the header/footer guid h in use end up as x and h first,
            // with the index 2 and y left as unused.
            var firstUnusedIdx = Algorithms.Partition(allBlobLocations, blob =>
                                                                        {
                                                                            var foundIndex = allGuidsInUse.BinarySearch(blob.Guid);
                                                                            return foundIndex >= 0;
                                                                        });

            var currentlyUsedLocations = allBlobLocations.GetRange(0, firstUnusedIdx);
            var currentlyUnusedLocations = new List<BlobLocationExData>();
            // When every row is in use, the unused list stays empty.
            if (firstUnusedIdx < allBlobLocations.Count)
            {
                currentlyUnusedLocations = allBlobLocations.GetRange(firstUnusedIdx, allBlobLocations.Count - firstUnusedIdx);
            }

            usedLocations = currentlyUsedLocations;
            unusedLocations = currentlyUnusedLocations;
        }

        /// <summary>
        /// Sums the sizes of the blobs whose objects are no longer in use. For example, unused
        /// blobs of 100 and 250 bytes give 350. Nothing is deleted here.
        /// </summary>
        public long CalculateSizeRemovableBlobs()
        {
            CheckDisposed();
            List<BlobLocationExData> currentlyUsedLocations, currentlyUnusedLocations;
            GetLocationsUsedAndUnused(out currentlyUsedLocations, out currentlyUnusedLocations);
            var count = currentlyUnusedLocations.Count;

            var sumSize = 0L;
            for (var ii = 0; ii < count; ++ii)
            {
                sumSize += currentlyUnusedLocations[ii].BlobSize;
            }
            return sumSize;
        }

        /// <summary>
        /// Deletes the index rows of blobs whose objects are no longer in use, using the same split
        /// as CalculateSizeRemovableBlobs. Only the object guid is bound, not the resource type or
        /// offset, so an object with several unused blobs gets one delete per blob row.
        /// </summary>
        public void RemoveInvalidContainerIndexEntries()
        {
            CheckDisposed();

            List<BlobLocationExData> currentlyUsedLocations, currentlyUnusedLocations;
            GetLocationsUsedAndUnused(out currentlyUsedLocations, out currentlyUnusedLocations);

            foreach (var unused in currentlyUnusedLocations)
            {
                var guid = unused.Guid;
                long guidA, guidB;
                m_GuidHelper.GuidToInt(out guidA, out guidB, guid);

                m_ObjectList.Clear();
                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
                m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));

                using (var cmd = m_DatabaseCommon.CreateCommand())
                {
                    cmd.CommandText = DatabaseStrings.DeleteContainerIndexForGuidStatement;

                    DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                    m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// Moves a known blob to a new offset without changing its size. GetBlob throws if the blob
        /// is unknown or duplicated. A different size throws before any write; for example, stored
        /// 4096 against new 4000 fails, while 4096 at a new offset is updated.
        /// </summary>
        public void UpdateBlobLocation(Guid objectGuid, BlobResourceType blobResType, BlobLocationData location)
        {
            CheckDisposed();
            long guidA, guidB;
            m_GuidHelper.GuidToInt(out guidA, out guidB, objectGuid);

            // This blob location must already be known. If it is not, the caller has done something wrong. We leave the stream
            // in a consistent state and throw an exception. If the blob location was not correctly given to the caller, then a 
            // previous commit has not been correct or not done correctly.
            var knownLocation = GetBlob(objectGuid, blobResType);

            if (knownLocation.BlobSize != location.BlobSize)
            {
                throw new InvalidOperationException(string.Format(Resources.ResIDb_BlobSizeChanged, knownLocation.BlobSize, location.BlobSize));
            }

            // Rebuilt only now because GetBlob above filled m_ObjectList with its own parameters;
            // filling it earlier would have lost these values.
            m_ObjectList.Clear();
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidA, guidA));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameGuidB, guidB));
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameOffset, location.Offset));
            // Only the offset is written; the size check above keeps the stored size valid for the
            // new location.
            m_ObjectList.Add(new KeyValuePair<string, object>(DatabaseCommonStrings.ParameterNameBlobResource, blobResType.Value));

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.UpdateContainerIndexForGuidStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                m_DatabaseCommon.OptionalTransactionExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Reads, without parameters, the guid of every object the in-use statement reports.
        /// GetLocationsUsedAndUnused sorts the list afterwards, so the row order here does not
        /// matter.
        /// </summary>
        private List<Guid> GetObjectsInUse()
        {
            var existingObjects = new List<Guid>();
            m_ObjectList.Clear();

            using (var cmd = m_DatabaseCommon.CreateCommand())
            {
                cmd.CommandText = DatabaseStrings.AllObjectGuidsInUseStatement;

                DatabaseCommon.SetDbCmdParameter(m_ObjectList, cmd);

                using (var reader = m_DatabaseCommon.OptionalTransactionExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        var objectGuidA = reader.GetInt64(0);
                        var objectGuidB = reader.GetInt64(1);
                        var objectGuid = m_GuidHelper.IntToGuid(objectGuidA, objectGuidB);
                        existingObjects.Add(objectGuid);
                    }
                }
            }

            return existingObjects;
        }

        public void ShrinkDatabase()
        {
            CheckDisposed();

            // Compaction is left to DatabaseCommon. This call only guards against use after
            // disposal.
            m_DatabaseCommon.ShrinkDatabase();
        }
    }
}
