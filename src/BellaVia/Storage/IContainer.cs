using System;
using System.Collections.Generic;
using BellaVia.Data;

namespace BellaVia.Storage
{
    /// <summary>
    /// A container storing the blobs and the metadata of objects.
    /// </summary>
    public interface IContainer : IDisposable
    {
        /// <summary>
        /// Reads a blob of an object.
        /// </summary>
        /// <param name="objReader">The reader receiving the blob data</param>
        /// <param name="guid">The guid of the object</param>
        /// <param name="blobResType">The blob resource type to read</param>
        void GetBlob(IObjectReader objReader, Guid guid, BlobResourceType blobResType);

        /// <summary>
        /// Adds an object with a single blob.
        /// </summary>
        /// <param name="objectGuid">The objects guid</param>
        /// <param name="objResType">Object resource type</param>
        /// <param name="blobResType">Blob resource type</param>
        /// <param name="writer">The writer providing the blob data</param>
        /// <param name="metadata">The metadata of the object</param>
        /// <param name="relations">The relations of the object</param>
        void AddObject(Guid objectGuid, ObjectResourceType objResType, BlobResourceType blobResType, IObjectWriter writer, IMetadata metadata, IEnumerable<GuidRelation> relations);

        /// <summary>
        /// Adds an object with multiple blobs.
        /// </summary>
        /// <param name="objectGuid">The objects guid</param>
        /// <param name="objResType">Object resource type</param>
        /// <param name="resTypeBlobPairs">Pairs of blob resource type and the writer providing the blob data</param>
        /// <param name="metadata">The metadata of the object</param>
        /// <param name="relations">The relations of the object</param>
        void AddObject(Guid objectGuid, ObjectResourceType objResType, IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> resTypeBlobPairs, IMetadata metadata, IEnumerable<GuidRelation> relations);

        /// <summary>
        /// Shrinks the container.
        /// </summary>
        void Shrink();

        /// <summary>
        /// Starts a transaction
        /// </summary>
        void StartTransaction();

        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Rolls back the current transaction.
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// Returns true, if a transaction is open.
        /// </summary>
        bool HasTransaction { get; }
    }
}
