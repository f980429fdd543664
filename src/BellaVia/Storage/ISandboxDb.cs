using System;
using System.Collections.Generic;
using BellaVia.Data;

namespace BellaVia.Storage
{
    /// <summary>
    /// Access to the objects of a sandbox.
    /// </summary>
    public interface ISandboxDb : IDisposable
    {
        /// <summary>
        /// Performs the following Query:
        /// 
        /// Select Count(*) from Objects where guid1 == {0} and guid2 == {1}; num found is either 0 or 1
        /// </summary>
        bool HasObject(Guid guid);

        /// <summary>
        /// Performs the following Query:
        /// 
        /// Select guid1 from Objects where guid1 = {0} and guid2 = {1} and resourceType = {2};
        /// </summary>
        bool HasObjectBlob(Guid guid, BlobResourceType resType);

        /// <summary>
        /// Performs the following Query:
        /// 
        /// select BlobResourceType from Objects;
        /// </summary>
        /// <returns>A list of all objects resource types in this database</returns>
        IList<ObjectResourceType> GetAvailableObjectResourceTypes();

        /// <summary>
        /// Performs the following Query:
        ///
        /// select BlobResourceType from Objects where Guid1 = {0} AND Guid2 = {1} )
        /// </summary>
        /// <returns>All existing blob types of an object.</returns>
        IList<BlobResourceType> GetAvailableBlobResourceTypesForObject(Guid guid);

        /// <summary>
        /// Performs the following Query:
        /// 
        /// select Guid1, Guid2 from Objects where BlobResType = {0};
        /// </summary>
        /// <returns>All existing object guids with the given resource type.</returns>
        IList<Guid> GetAvailableObjectGuids(ObjectResourceType resType);

        /// <summary>
        /// Performs the following Query:
        /// 
        /// select count(distinct Guid1, Guid2) from Objects where BlobResType = {0};
        /// </summary>
        /// <returns>The number of objects in this table for given objResType.</returns>
        uint GetNumberOfObjects(ObjectResourceType objResType);

        /// <summary>
        /// Performs the following Query:
        /// "select * from MetaLoc where Guid1 = {0} and Guid2 = {1};"
        /// </summary>
        /// <returns>The meta data type of the object</returns>
        IMetadata GetObjectMetadata(Guid objectGuid);

        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of values.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<int?> listValues, long metadataId);
        
        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of values.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<string> listValues, long metadataId);
        
        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of values.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<double?> listValues, long metadataId);
        
        ///<summary>
        /// Gets an object type from this sandbox.
        ///</summary>
        ///<param name="listGuids">List of guids</param>
        ///<param name="listValues">List of values.</param>
        ///<returns>Returns true, if the object exists and has the right type.</returns>
        bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<byte[]> listValues, long metadataId);

        /// <summary>
        /// Removes a single object
        /// </summary>
        /// <remarks>Doesn't remove child objects!</remarks>
        void RemoveObject(Guid guid);

        ///<summary>
        /// Removes a list of objects
        ///</summary>
        ///<param name="guids">The guids of the objects to remove</param>
        ///<param name="suppressSecurityChecks">If false, the objects will not delete 
        /// checkout objects if they are contained in a checkpoint</param>
        void RemoveObjects(IList<Guid> guids, bool suppressSecurityChecks);

        /// <summary>
        /// Removes a single object and removes all object, that are targets of existing parent/child links going from this object.
        /// </summary>
        void RemoveObjectAndChildObjects(Guid guid);

        ///<summary>
        /// Copy all members of the parent sandbox into this sandbox.
        ///</summary>
        ///<param name="parentSandbox">The sandbox to use for copping</param>
        void CopyParentSandboxMembers(Guid parentSandbox);

        /// <summary>
        /// Determines wether this object has any children.
        /// </summary>
        /// <param name="guid">The object's guid</param>
        /// <param name="relationType">The type of relation, e.g. for Modules SimulationModuleDependency</param>
        bool HasChildObjects(Guid guid, RelationTypeValue relationType);

        /// <summary>
        /// Determines wether this object has any parents.
        /// </summary>
        /// <param name="guid">The object's guid</param>
        /// <param name="relationType">The type of relation, e.g. for Modules SimulationModuleDependency</param>
        bool HasParentObjects(Guid guid, RelationTypeValue relationType);

        /// <summary>
        /// Get All child object guids of a given object.
        /// 
        /// Performs the following Query:
        ///     Select Guid2, Guid3 from ObjectRelation where Guid1 = {0} and Guid2 = {1} and RelationType = {2};
        /// </summary>
        /// <param name="guid">The object guid</param>
        /// <param name="relationType">The type of relation, e.g. for Modules SimulationModuleDependency</param>
        List<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType);

        /// <summary>
        /// Get All child object guids of a given object and its resource type.
        /// 
        /// Performs the following Query:
        ///     Select Guid2, Guid3 from ObjectRelation where Guid1 = {0} and Guid2 = {1} and RelationType = {2} and BlobResourceType(joined from Objects) = {3};
        /// </summary>
        /// <param name="guid">The object guid</param>
        /// <param name="relationType">The type of relation, e.g. for Modules SimulationModuleDependency</param>
        /// <param name="objectType">The resource type of the child objects</param>
        List<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType, ObjectResourceType objectType);

        /// <summary>
        /// Get All parent object guids of a given object.
        /// 
        /// Performs the following Query:
        ///     Select Guid2, Guid3 from ObjectRelation where Guid1 = {0} and Guid2 = {1} and RelationType = {2};
        /// </summary>
        /// <param name="guid">The object guid</param>
        /// <param name="relationType">The type of relation, e.g. for Modules SimulationModuleDependency</param>
        List<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType);

        /// <summary>
        /// Get All parent object guids of a given object and its resource type.
        /// 
        /// Performs the following Query:
        ///     Select Guid2, Guid3 from ObjectRelation where Guid2 = {0} and Guid3 = {1} and RelationType = {2} and BlobResourceType(joined from Objects) = {3};
        /// </summary>
        /// <param name="guid">The object guid</param>
        /// <param name="relationType">The type of relation, e.g. for Modules SimulationModuleDependency</param>
        /// <param name="objectType">The resource type of the child objects</param>
        List<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType, ObjectResourceType objectType);
    }
}
