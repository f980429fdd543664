/*
 * Declares the operations over a container's streams, each identified by a uint stream id:
 * counting them, locking and unlocking them, reading their states overall and per sandbox, and
 * registering new ids for a sandbox. It also exposes one single database per stream and brackets
 * project database work in transactions.
 */
using System;
using System.Collections.Generic;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    /// <summary>
    /// Manages the streams of a container and their databases.
    /// </summary>
    public interface IStreamMgr : IDisposable
    {
        string StreamBaseDirectory { get; }

        void StartProjectDbTransaction();
        void CommitProjectDbTransaction();
        void RollbackProjectDbTransaction();

        long NumberOfStreams();
        long NumberOfLockedStreams();
        long GetMaxUsedStreamID();

        void LockStream(uint streamID);

        void UnlockStream(uint streamID);

        StreamState GetStreamState(uint streamID);
        Dictionary<uint, StreamState> GetStreamStatesForSandbox(Guid sandboxGuid);
        List<uint> GetLockedStreamsOfSandbox(Guid sandboxGuid);

        int GetNumberOfActiveStreams(List<uint> listOfStreams);

        void RegisterNewStreamIdForSandbox(Guid sandboxGuid, uint streamId, bool locked);

        bool RefreshListOfSingleDbs();
        /// <summary>
        /// Keyed by uint stream id, the same id type that BlobLocationData.StreamID and
        /// ISingleDatabaseFactory.CreateSingleDatabase use.
        /// </summary>
        IDictionary<uint, ISingleDatabase> ListOfSingleDbs { get; }

        void RemoveSingleDb(uint streamID);
    }
}
