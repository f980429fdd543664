using System;
using System.IO;

namespace BellaVia.Storage
{
    /// <summary>
    /// Factory for the streams of a container.
    /// </summary>
    public interface IStreamFactory : IDisposable
    {
        /// <summary>
        /// Guid of the container whose streams this factory creates.
        /// </summary>
        Guid ContainerGuid { get; }
        /// <summary>
        /// Creates a read only stream.
        /// </summary>
        /// <param name="streamID">The stream id</param>
        Stream CreateReadOnlyStream(uint streamID);

        /// <summary>
        /// Creates a read / write stream. This should only be called, when the project is opened in readOnly mode.
        /// </summary>
        /// <param name="streamID">Returns the stream id of the newly created (or the last stream with space) stream</param>
        /// <param name="bCreateNew">True, if a new stream was created. False if an old stream is used.</param>
        /// <param name="sandboxGuid">Guid of the sandbox the stream should be saved in (maintenance only)</param>
        /// <returns>A Stream instance</returns>
        Stream CreateReadWriteStream(out uint streamID, out bool bCreateNew, Guid sandboxGuid);

        /// <summary>
        /// Creates a write journal stream. The stream is NOT registered with the streammgr and can NOT and SHOULD NOT be rolled back.
        /// </summary>
        /// <param name="streamID">The stream id</param>
        Stream CreateJournalWriteStream(uint streamID);

        /// <summary>
        /// The journal stream of the given id is created by CreateJournalWriteStream; this call is
        /// its counterpart.
        /// </summary>
        void CommitJournalWriteStream(uint streamID);
    }
}
