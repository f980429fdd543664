/*
 * Manages the container streams of one sandbox. It keeps at most one read/write ContainerStream,
 * opened only in ReadWriteAccess mode, and caches read-only ContainerStreams by stream ID as blobs
 * are requested. A blob read first finds the single database that holds the blob, then reads it
 * through the cached or newly opened stream for that database's ID. Writes and transaction calls
 * go only to the read/write stream. Shrink closes the read/write stream, rewrites every stream of
 * the sandbox into a journal under a project lock, then empties the cache and reopens the
 * read/write stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BellaVia.Data;
using BellaVia.Storage.Utilities;
using Common.Logging;

namespace BellaVia.Storage
{
    public class ContainerImpl : IContainer, IDisposable
    {
        private static readonly ILog m_Log = LogManager.GetLogger("BellaVia.Storage.Container");
        private static readonly ILog m_LogPerf = LogManager.GetLogger("BellaVia.Storage.Container.Performance");
        /// <summary>
        /// Initial capacity of the stream dictionary; it grows past five entries when more streams
        /// are opened.
        /// </summary>
        private static readonly int s_ReserveDicIDStream = 5;
        /// <summary>
        /// Turns a hash size in bits into a checksum length in bytes, e.g. 256 / 8 = 32.
        /// </summary>
        private static readonly int s_BitsPerByte = 8; //[bits]


        private readonly ContainerImplementationConfiguration m_ImplConfig;

        private readonly long m_DataSourceID;
        private readonly string m_BuildInfo;
        private readonly Guid m_GuidCompressor;

        /// <summary>
        /// Also stored in m_DicIdContainerStream under its stream ID, so blob reads from that
        /// stream reuse this object instead of opening a second one.
        /// </summary>
        private ContainerStream m_ContainerStreamRW; // read/write access to container stream if the sandbox is opened in read/write mode (else null)

        private readonly Guid m_SandboxGuid;
        /// <summary>
        /// Cache of opened ContainerStream objects by stream ID, holding both the read-only ones
        /// made by GetContainerStreamR and the read/write one made by InitRWStream; its entries are
        /// disposed and removed on Dispose and after every Shrink.
        /// </summary>
        private readonly Dictionary<uint, ContainerStream> m_DicIdContainerStream;
        private readonly SandboxModeValue m_Mode;

        /// <summary>
        /// Neither this field nor c_NotFoundStreamId is assigned before use, so both start at 0 and
        /// the first GetBlobLocation call skips the cached lookup and scans all single databases.
        /// </summary>
        private uint m_LastSuccessfulSingleDatabase; // cache optimization to reduce lookup time (no need to reload single databases from disk/network)
        private readonly uint c_NotFoundStreamId; // stream Id is never equal '0'
        private bool m_AlreadyDisposed;

        /// <summary>
        /// The read/write stream is opened here only in ReadWriteAccess mode; in other modes
        /// streams are opened lazily when a blob is first read. If opening fails, the object
        /// disposes what it acquired, including the configuration, and rethrows, so the caller
        /// never receives a half-built instance.
        /// </summary>
        public ContainerImpl(ContainerImplementationConfiguration implConfig,
                             Guid sandboxGuid,
                             SandboxModeValue mode,
                             long dataSourceID,
                             Guid guidCompressor)
        {
            m_ImplConfig = implConfig;
            m_SandboxGuid = sandboxGuid;

            m_DataSourceID = dataSourceID;
            m_BuildInfo = "0.0";
            m_GuidCompressor = guidCompressor;

            m_DicIdContainerStream = new Dictionary<uint, ContainerStream>(s_ReserveDicIDStream);
            m_Mode = mode;

            try
            {
                if (SandboxModeValue.ReadWriteAccess == m_Mode)
                { InitRWStream(out m_ContainerStreamRW); }

                if (m_Log.IsDebugEnabled)
                { m_Log.Debug(string.Format(Container.Properties.Resources.ResContainer_DbgContainerCreated, dataSourceID, guidCompressor)); }
            }
            catch(Exception ex)
            {
                var message = string.Format(Container.Properties.Resources.ResContainer_ExceptionWhileCreate, sandboxGuid);
                m_Log.Error(message, ex);
                Trace.TraceError(ex.Message);

                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// The finalizer path releases nothing itself: Dispose(false) skips the cleanup block and
        /// only marks the object disposed.
        /// </summary>
        ~ContainerImpl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call returns at once. On the managed path the read/write stream is closed
        /// before its lock is released, and the lock is released only while the stream manager
        /// still reports it as locked. Cleanup errors are logged as fatal and recorded instead of
        /// thrown, and the object counts as disposed either way.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (false != m_AlreadyDisposed)
            { return; }
            if (isDisposing)
            {
                try // finalizer never throws
                {
                    if (null != m_ContainerStreamRW && null != m_ImplConfig)
                    {
                        var streamID = m_ContainerStreamRW.StreamID;
                        m_ContainerStreamRW.Dispose();
                        if (StreamState.IsLocked == m_ImplConfig.StreamMgr.GetStreamState(streamID))
                        { m_ImplConfig.StreamMgr.UnlockStream(streamID); }
                    }
                    if (null != m_DicIdContainerStream)
                    {
                        foreach(var pair in m_DicIdContainerStream)
                        {
                            if (null != pair.Value)
                            { pair.Value.Dispose(); }
                        }
                        m_DicIdContainerStream.Clear();
                    }
                    // The configuration belongs to this instance and is disposed with it, so it
                    // cannot be shared with another ContainerImpl after this point.
                    if (null != m_ImplConfig)
                    { m_ImplConfig.Dispose(); }
                }
                // never throw an exception in finalizer
                catch(Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    var errorString = string.Format(Container.Properties.Resources.ResContainer_DisposeFailed, ex.Message);
                    m_Log.Fatal(errorString);
                    InternalErrorLog.Instance.AddFatalError(errorString);

                }
            }
            m_AlreadyDisposed = true;
        }

        /// <summary>
        /// Resolves the single database and stream ID that hold the blob, then reads it through the
        /// ContainerStream for that ID; the stream may be the read/write one if the blob lives in
        /// that database.
        /// </summary>
        public void GetBlob(IObjectReader objReader, Guid guid, BlobResourceType blobResType)
        {
            BlobLocationData blobLoc = GetBlobLocation(m_SandboxGuid, guid, blobResType);

            ContainerStream containerStream = GetContainerStreamR(blobLoc.StreamID);
            containerStream.GetBlob(objReader, blobLoc);
        }

        /// <summary>
        /// Writes go only through the read/write stream; without one (any mode other than
        /// ReadWriteAccess) this throws NotSupportedException.
        /// </summary>
        public void AddObject(Guid objectGuid,
                              ObjectResourceType objResType,
                              BlobResourceType blobResType,
                              IObjectWriter writer,
                              IMetadata metadata,
                              IEnumerable<GuidRelation> relations)
        {
            if (null != m_ContainerStreamRW)
            {
                m_ContainerStreamRW.AddObject(objectGuid, objResType, blobResType, writer, metadata, relations);
            }
            else
            {
                throw new NotSupportedException(Container.Properties.Resources.ResContainer_NotInReadWriteMode);
            }
        }

        /// <summary>
        /// Same rule as the single-blob overload, but stores several blob types for one object in a
        /// single call.
        /// </summary>
        public void AddObject(Guid objectGuid,
                              ObjectResourceType objResType,
                              IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> blobResTypeBlobPairs,
                              IMetadata metadata,
                              IEnumerable<GuidRelation> relations)
        {

            if (null != m_ContainerStreamRW)
            {
                m_ContainerStreamRW.AddObject(objectGuid, objResType, blobResTypeBlobPairs, metadata, relations);
            }
            else
            {
                throw new NotSupportedException(Container.Properties.Resources.ResContainer_NotInReadWriteMode);
            }
        }

        /// <summary>
        /// Shrinks each stream of the sandbox in turn while the project is locked. It throws if
        /// this instance has an open transaction or if any stream is still locked after the
        /// instance's own read/write stream has been released. The first stream that fails stops
        /// the loop, and its exception propagates only after the finally block has restored state.
        /// </summary>
        public void Shrink()
        {
            if (HasTransaction)
            { throw new InvalidOperationException(string.Format(Container.Properties.Resources.ResContainer_TransactionOnShrink, m_SandboxGuid)); }

            // The project stays locked until every stream has been shrunk; if a stream fails, the
            // finally still frees the project lock.
            m_ImplConfig.ProjectLockHandling.LockProject();
            try
            {
                uint streamID = UInt32.MaxValue;
                // free up currently open stream (if in read/write mode)
                if (null != m_ContainerStreamRW)
                {
                    // The own read/write stream is closed, unlocked and uncached first, so it is
                    // not reported as locked below and gets rewritten like every other stream.
                    streamID = m_ContainerStreamRW.StreamID;
                    m_ContainerStreamRW.Dispose();
                    m_ImplConfig.StreamMgr.UnlockStream(streamID);
                    m_DicIdContainerStream.Remove(streamID);
                }

                Dictionary<uint, StreamState> streamStateDictionary = m_ImplConfig.StreamMgr.GetStreamStatesForSandbox(m_SandboxGuid);

                // shrink all single databases for the given sandbox
                foreach(var streamStatePair in streamStateDictionary)
                {
                    // No shrink of the sandbox is allowed at the moment if one of the streams is currently used
                    if (StreamState.IsLocked == streamStatePair.Value)
                    { throw new InvalidOperationException(string.Format(Container.Properties.Resources.ResContainer_InvalidStreamState, streamStatePair.Key)); }

                    m_Log.Info(string.Format(Container.Properties.Resources.ResContainer_Shrink, streamStatePair.Key));

                    // Declared outside the try so the catch can roll back and close whatever had
                    // been opened when the failure happened.
                    ContainerStream containerStreamRW = null;
                    Stream journalStream = null;
                    try
                    {
                        // open read/write access to the stream
                        containerStreamRW = GetContainerStreamR(streamStatePair.Key);

                        // The stream comes from GetContainerStreamR, so it is the read-only kind
                        // and is now cached; the transaction gives the catch something to roll
                        // back if copying fails.
                        containerStreamRW.StartTransaction();

                        // create stream for new container file
                        var hashStreamFactory = m_ImplConfig.HashStreamFactoryFactory.Create(containerStreamRW.GuidChecksum);
                        // The hash factory above uses the algorithm named in the source stream's
                        // header (GuidChecksum), so the journal keeps the checksum type of the
                        // file it replaces.
                        journalStream = m_ImplConfig.ContainerStreamFactory.CreateJournalWriteStream(streamStatePair.Key);

                        // all checksum writes go to nowhere, checksum is written to header last
                        var outputHashStream = hashStreamFactory.Create(journalStream);
                        // Output chain: writer, then range stream, then hash stream, then journal
                        // stream, so every byte written is hashed on its way into the journal.
                        var hashRangeStreamForWriter = m_ImplConfig.HashRangeStreamFactory.Create(outputHashStream);
                        var hashableBinaryWriter = new HashableBinaryWriter(hashRangeStreamForWriter);
                        var nullHashableStream = hashStreamFactory.Create(Stream.Null);

                        // Receives the journal writer and a hash stream over Stream.Null for the
                        // checksum output.
                        containerStreamRW.TransferBlobData(hashableBinaryWriter, nullHashableStream);

                        // Order matters here: commit, close the input, close the output writer,
                        // and only then hand the complete journal back to the factory with
                        // CommitJournalWriteStream.
                        containerStreamRW.CommitTransaction();

                        // Close inputstream (close underlying I/O)
                        containerStreamRW.Dispose();
                        // Close output stream
                        hashableBinaryWriter.Close();

                        m_ImplConfig.ContainerStreamFactory.CommitJournalWriteStream(streamStatePair.Key);

                        containerStreamRW.ShrinkSingleDatabase();
                    }
                    catch(Exception ex)
                    {
                        // Logged as fatal and rethrown; the outer finally still empties the cache,
                        // unlocks the project and reopens the read/write stream.
                        m_Log.Fatal(string.Format(Container.Properties.Resources.ResContainer_ShrinkFailed, streamStatePair.Key), ex);
                        // The index keeps its old offsets and the journal file is closed.
                        if (null != containerStreamRW && containerStreamRW.HasTransaction)
                        { containerStreamRW.RollbackTransaction(); }
                        if (null != journalStream)
                        { journalStream.Dispose(); }
                        throw;
                    }
                }
            }
            finally
            {
                // Cached stream objects are all invalid after a shrink, or may point at
                // half-rewritten files after a failed one, so they are disposed and removed from
                // the dictionary.
                foreach(var pair in m_DicIdContainerStream)
                { pair.Value.Dispose(); }
                m_DicIdContainerStream.Clear();
                // free up project lock, also when a stream could not be shrunk
                m_ImplConfig.ProjectLockHandling.UnlockProject();

                // Reopens the read/write stream closed at the start, so the instance can still
                // write after a shrink, whether it succeeded or failed.
                if (SandboxModeValue.ReadWriteAccess == m_Mode)
                { InitRWStream(out m_ContainerStreamRW); }
            }
        }

        /// <summary>
        /// The three transaction calls forward to the read/write stream and do nothing when there
        /// is none, so callers in read-only mode get no error.
        /// </summary>
        public void StartTransaction()
        {
            if (null != m_ContainerStreamRW)
            {
                m_ContainerStreamRW.StartTransaction();
            }
        }
        public void CommitTransaction()
        {
            if (null != m_ContainerStreamRW)
            {
                m_ContainerStreamRW.CommitTransaction();
            }
        }
        public void RollbackTransaction()
        {
            if (null != m_ContainerStreamRW)
            {
                m_ContainerStreamRW.RollbackTransaction();
            }
        }

        /// <summary>
        /// Always false when no read/write stream is open.
        /// </summary>
        public bool HasTransaction
        {
            get { return null != m_ContainerStreamRW && m_ContainerStreamRW.HasTransaction; }
        }

        /// <summary>
        /// The factory picks and opens a read/write stream for the sandbox and reports its ID and
        /// whether it was just created. A new stream uses the configured current hash algorithm and
        /// receives its header values here. An existing stream has its header read first so that
        /// its own hash algorithm is kept. The result is added to the stream dictionary, and
        /// Dictionary.Add throws if that ID is already cached.
        /// </summary>
        private void InitRWStream(out ContainerStream containerStreamRW)
        {
            // open stream for reading and writing and create new matching container stream object
            bool newlyCreatedStream;
            uint openedStreamID;
            Stream inputStream = m_ImplConfig.ContainerStreamFactory.CreateReadWriteStream(out openedStreamID, out newlyCreatedStream, m_SandboxGuid);

            ISingleDatabase associatedSingleDb = m_ImplConfig.StreamMgr.ListOfSingleDbs[openedStreamID];

            IHashableStreamFactory hashableStreamFactory = null;
            if (newlyCreatedStream)
            { hashableStreamFactory = m_ImplConfig.HashStreamFactoryFactory.Create(m_ImplConfig.CurrentHashID); }
            else
            {
                Guid existingHashID;
                Guid existingCompressorID;
                ContainerStream.GetHeaderInfo(out existingHashID, out existingCompressorID, inputStream, associatedSingleDb);
                hashableStreamFactory = m_ImplConfig.HashStreamFactoryFactory.Create(existingHashID);
            }

            // The reader and the writer below wrap this one HashableRangeStream, so they share its
            // position over the same input stream.
            var inputHashStream = hashableStreamFactory.Create(inputStream);
            var rangeInputHashStream = m_ImplConfig.HashRangeStreamFactory.Create(inputHashStream);

            var hashableBinaryReader = new HashableBinaryReader(rangeInputHashStream);

            // all checksum writes go to nowhere, updated checksum is written to header after each CommitTransaction call
            var nullHashStream = hashableStreamFactory.Create(Stream.Null);

            var binaryWriter = new HashableBinaryWriter(rangeInputHashStream);

            // NOTE: if we let the BinaryWriter dispose the HashableStream we get
            // an exception in hash algorithms only if protobuf serializer is used
            if (newlyCreatedStream)
            {
                var containerGuid = m_ImplConfig.ContainerStreamFactory.ContainerGuid;
                // Checksum length in bytes, e.g. a 256-bit hash gives 32.
                var checksumLength = hashableStreamFactory.HashSizeValue / s_BitsPerByte;
                var guidChecksum = hashableStreamFactory.HashAlgorithmIdentifier;
                containerStreamRW = new ContainerStream(associatedSingleDb,
                                                        hashableBinaryReader,
                                                        binaryWriter,
                                                        nullHashStream,
                                                        m_DataSourceID,
                                                        containerGuid,
                                                        openedStreamID,
                                                        m_BuildInfo,
                                                        checksumLength,
                                                        guidChecksum,
                                                        m_GuidCompressor,
                                                        m_SandboxGuid);
            }
            else
            {
                // existing container file, so number of bytes available in the container is already known. 
                containerStreamRW = new ContainerStream(associatedSingleDb, hashableBinaryReader, binaryWriter, nullHashStream, m_DataSourceID, m_SandboxGuid);
            }
            // store opened container stream object that allows read/write access to streamID
            if (null != containerStreamRW)
            { m_DicIdContainerStream.Add(openedStreamID, containerStreamRW); }
        }

        /// <summary>
        /// Returns the cached ContainerStream for the ID, which may be the read/write one.
        /// Otherwise it opens the stream read-only and reads its header to choose the hash
        /// algorithm the file was written with. It then builds a reader-only ContainerStream and
        /// caches it until Dispose or Shrink empties the dictionary.
        /// </summary>
        private ContainerStream GetContainerStreamR(uint streamID)
        {
            ContainerStream containerStream;
            if (false == m_DicIdContainerStream.TryGetValue(streamID, out containerStream))
            {
                // create new container stream object for read only access
                Stream inputStream = m_ImplConfig.ContainerStreamFactory.CreateReadOnlyStream(streamID);

                ISingleDatabase associatedSingleDb = m_ImplConfig.StreamMgr.ListOfSingleDbs[streamID];

                Guid existingHashID;
                Guid existingCompressorID;
                ContainerStream.GetHeaderInfo(out existingHashID, out existingCompressorID, inputStream, associatedSingleDb);
                var hashableStreamFactory = m_ImplConfig.HashStreamFactoryFactory.Create(existingHashID);
                var inputHashStream = hashableStreamFactory.Create(inputStream);
                var rangeInputHashStream = m_ImplConfig.HashRangeStreamFactory.Create(inputHashStream);

                var hashableBinaryReader = new HashableBinaryReader(rangeInputHashStream);

                // the value is not used since the stream is read only if Create() is called
                var nullHashStream = hashableStreamFactory.Create(Stream.Null);

                containerStream = new ContainerStream(associatedSingleDb, hashableBinaryReader, nullHashStream);

                m_DicIdContainerStream.Add(streamID, containerStream);
            }
            return containerStream;
        }

        /// <summary>
        /// First tries the single database that held the last match. On a miss it refreshes the
        /// stream manager's list, scans the single databases and takes the first one that has the
        /// blob, remembering its key for the next call. Example: a blob found in database 3 sets
        /// the cache to 3, so a later blob also in 3 needs no refresh or scan.
        /// </summary>
        private BlobLocationData GetBlobLocation(Guid sandboxGuid, Guid objectGuid, BlobResourceType blobResType)
        {
            bool foundObject = false;
            IDictionary<uint, ISingleDatabase> listOfSingleDbs = m_ImplConfig.StreamMgr.ListOfSingleDbs;
            // try faster 'cache' lookup first
            if (m_LastSuccessfulSingleDatabase != c_NotFoundStreamId
                && listOfSingleDbs.ContainsKey(m_LastSuccessfulSingleDatabase))
            { foundObject = listOfSingleDbs[m_LastSuccessfulSingleDatabase].HasObjectBlob(objectGuid, blobResType, sandboxGuid); }
            if (false == foundObject) // cache miss
            {
                // update single databases cache
                m_ImplConfig.StreamMgr.RefreshListOfSingleDbs();
                foreach(var singleDbPair in listOfSingleDbs)
                {
                    var singleDb = singleDbPair.Value;
                    if (singleDb.HasObjectBlob(objectGuid, blobResType, sandboxGuid))
                    {
                        m_LastSuccessfulSingleDatabase = singleDbPair.Key;
                        {
                            foundObject = true;
                            break;
                        }
                    }
                }
            }

            // throw exception if both attempts failed
            if (false == foundObject)
            {
                // The message names the project, object, blob type and sandbox before
                // InvalidOperationException is thrown.
                var error = string.Format(Container.Properties.Resources.ResContainer_ObjectNotFound, m_ImplConfig.ProjectLockHandling.ProjectGuid, objectGuid, blobResType.Value, sandboxGuid);
                m_Log.Error(error);
                throw new InvalidOperationException(error);
            }
            return listOfSingleDbs[m_LastSuccessfulSingleDatabase].GetBlob(objectGuid, blobResType);
        }

    }
}
