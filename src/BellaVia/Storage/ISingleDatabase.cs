using System;
using System.Collections.Generic;
using BellaVia.Data;

namespace BellaVia.Storage
{
    /// <summary>
    /// Interface for communicating with the directory database
    /// </summary>
    public interface ISingleDatabase : IDisposable
    {
        /// <summary>
        /// starts a new database transaction. If successful, you have to make a call to
        /// CommitTransaction or RollbackTransaction.
        /// </summary>
        void StartTransaction();

        /// <summary>
        /// commit the current database transaction if it has one.
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// rollback the current database transaction if it has one.
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// determine whether the database has a pending commit
        /// </summary>
        bool HasOpenTransaction();

        ///<summary>
        /// Adds an object to the database.
        /// Because an object can be in more than one stream, each stream could have its own database.
        /// The stream identifier is not needed, because it's the database pipe for that stream.
        ///</summary>
        ///<param name="sandboxGuid">The sandbox, in which the object should be in</param>
        ///<param name="objectGuid">The objects guid</param>
        ///<param name="objResType">Object resource type</param>
        ///<param name="blobResType">Blob resource type</param>
        ///<param name="location">The physical location of the object</param>
        ///<param name="metadata">The metadata of the objects</param>
        void AddObject(Guid sandboxGuid, Guid objectGuid, ObjectResourceType objResType, BlobResourceType blobResType, BlobLocationData location, IMetadata metadata, IEnumerable<GuidRelation> relations);

        ///<summary>
        /// Adds an object multi blob to the database.
        /// Because an object can be in more than one stream, each stream could have its own database.
        /// The stream identifier is not needed, because it's the database pipe for that stream.
        ///</summary>
        ///<param name="sandboxGuid">The sandbox, in which the object should be in</param>
        ///<param name="objectGuid">The objects guid</param>
        ///<param name="objResType">Object resource type</param>
        ///<param name="resTypeLocationPairs">Pairs of blob resource type and the physical location of the object</param>
        ///<param name="metadata">The metadata of the objects</param>
        void AddObject(Guid sandboxGuid, Guid objectGuid, ObjectResourceType objResType, IEnumerable<KeyValuePair<BlobResourceType, BlobLocationData>> resTypeLocationPairs, IMetadata metadata, IEnumerable<GuidRelation> relations);

        ///<summary>
        /// Adds an object by reference
        ///</summary>
        ///<param name="sandboxGuid">The sandbox, in which the object should be in</param>
        ///<param name="objectGuid">The objects guid</param>
        void AddObjectByReference(Guid sandboxGuid, Guid objectGuid);

        ///<summary>
        /// Copies all contents from the parent sandbox into this one
        ///</summary>
        ///<param name="newSandboxGuid">Guid of the denuded sandbox</param>
        ///<param name="parentGuid">Guid of the parent sandbox</param>
        void CopyParentSandboxMembers(Guid newSandboxGuid, Guid parentGuid);

        /// <summary>
        /// Removes the stream/object guid - object guid definition.
        /// </summary>
        /// <param name="sandboxGuid">The sandbox for which this object should be removed</param>
        /// <param name="objectGuid">The guid of the object that should be deleted</param>
        /// <returns>Returns true, if reference was successfully and no other reference to the stream was available. Returns false, if the reference was removed but another object uses it.</returns>
        bool RemoveObject(Guid sandboxGuid, Guid objectGuid);

        /// <param name="objectGuid">The object guid for which all relations to parent objects should be removed</param>
        void RemoveRelationsToParentsOf(Guid objectGuid);

        /// <param name="objectGuid">The object guid for which all relations to child objects should be removed</param>
        void RemoveRelationsToChildOf(Guid objectGuid);

        /// <summary>
        /// Checks wether the object is already stored in this sandbox
        /// </summary>
        /// <param name="guid">The guid of the object to check</param>
        /// <param name="sandboxGuid">The sandbox to query for the object</param>
        /// <returns>Returns true, if the object already exists in this sandbox</returns>
        bool HasObject(Guid guid, Guid sandboxGuid);

        /// <param name="guid">The guid of the object to query</param>
        /// <param name="resType">The resource type of the object to query</param>
        /// <param name="sandboxGuid">The sandbox of the object to query</param>
        bool HasObjectBlob(Guid guid, BlobResourceType resType, Guid sandboxGuid);

        ///<summary>
        /// Returns a list of object resource types that are available in this sandbox.
        ///</summary>
        ///<param name="sandboxGuid">The sandbox to query</param>
        ///<returns>Returns a list of object resource types</returns>
        List<ObjectResourceType> GetAvailableObjectResourceTypesForSandbox(Guid sandboxGuid);

        ///<summary>
        /// Returns a list of blob resource types for the given object guid
        ///</summary>
        ///<param name="objectGuid">The guid of the object to query</param>
        ///<returns>Returns a list of blob resource types</returns>
        List<BlobResourceType> GetAvailableBlobResourceTypesForObject(Guid objectGuid);

        ///<summary>
        /// Returns a list of guids of objects with the specified type and in the specified sandbox
        ///</summary>
        ///<param name="objResType">The object resource type to query</param>
        ///<param name="sandboxGuid">The sandbox to query.</param>
        ///<returns>Returns a list of object guids</returns>
        List<Guid> GetAvailableObjectGuids(ObjectResourceType objResType, Guid sandboxGuid);

        ///<summary>
        /// Returns a number of objects with the given object resource type
        ///</summary>
        ///<param name="objResType">The object resource type to query</param>
        ///<param name="sandboxGuid">The sandbox to query</param>
        ///<returns>Returns the number of objects</returns>
        uint GetNumberOfObjects(ObjectResourceType objResType, Guid sandboxGuid);
        
        /// <summary>
        /// Returns the metadata of an object
        /// </summary>
        /// <param name="objectGuid">The guid of the object to query for metadata</param>
        /// <returns>A Metadata object, which contains all metadata information about the given object.</returns>
        IMetadata GetObjectMetadata(Guid objectGuid);

        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of object types.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<int?> listValues, long metadataId);

        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of object types.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<string> listValues, long metadataId);

        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of object types.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<double?> listValues, long metadataId);

        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of object types.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<byte[]> listValues, long metadataId);

        ///<summary>
        /// Returns blob informations
        ///</summary>
        ///<param name="guid">The guid of the object to query</param>
        ///<param name="blobResType">the blob resource type to query</param>
        ///<returns>Returns the blob location data, which says, where the blob data is located.</returns>
        BlobLocationData GetBlob(Guid guid, BlobResourceType blobResType);

        /// <summary>
        /// Paired with DropIndex.
        /// </summary>
        void CreateIndex();

        void DropIndex();

        ///<summary>
        /// Returns the number of sandboxes, that do use the given object.
        ///</summary>
        ///<param name="objectGuid">The object guid to query</param>
        ///<returns>Returns the number of sandboxes, the object is used together with</returns>
        int NumSandboxesForObject(Guid objectGuid);

        ///<summary>
        /// Gets the child objects of an object guid.
        ///</summary>
        ///<param name="guid">The guid of the object whose child objects should be returned.</param>
        ///<returns>Returns the guids of the child objects</returns>
        List<Guid> GetChildObjects(Guid guid);

        /// <summary>
        /// Overload filtered to one relation type; the single-argument version does not filter by
        /// relation.
        /// </summary>
        List<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType);

        List<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType);

        /// <summary>
        /// This function determines the type of the given object guid
        ///
        /// Performs the following Query:
        /// select blobResType from Objects where guid1 = {0} and guid2 = {1};
        /// </summary>
        /// <param name="numFound">Returns the number of objects that were found. Should only ever be used in debugging builds</param>
        /// <returns>The object resource type of the guid given, or -1 if the object isn't stored in this database</returns>
        long GetObjectResourceTypeForGuid(Guid objectGuid, out int numFound);

        ///<summary>
        /// Returns true, if any other sandbox than the dispatched sandbox is using one of the blobs this sandbox does use.
        ///</summary>
        ///<param name="sandboxToCheck">The sandbox to check</param>
        ///<returns>Returns true, if any other sandbox is using one of the blobs this sandbox uses.</returns>
        bool AreBlobsUsedByOtherSandboxes(Guid sandboxToCheck);

        ///<summary>
        /// Removes all references the sandbox has. If the file is not used anymore, it's removed from the file as well.
        ///</summary>
        ///<param name="sandbox">The sandbox to remove</param>
        void RemoveReferenceToSandbox(Guid sandbox);

        ///<summary>
        /// Gets a list of all object/blob combination and their location in the storage.
        /// This will be used by AddNextObject, to read out the data and add them to the second container.
        ///</summary>
        List<BlobLocationExData> GetBlobLocations();

        /// <summary>
        /// Returns a size as a long, for blobs that could be removed.
        /// </summary>
        long CalculateSizeRemovableBlobs();

        void RemoveInvalidContainerIndexEntries();

        /// <summary>
        /// Replaces the stored location of one blob of an object.
        /// </summary>
        void UpdateBlobLocation(Guid objectGuid, BlobResourceType blobResType, BlobLocationData location);

        ///<summary>
        /// Shrinks this database.
        ///</summary>
        void ShrinkDatabase();
    }
}
