#region

using System;
using System.Collections.Generic;
using BellaVia.Data;
using BellaVia.Storage;
using BellaVia.Storage.Properties;
using BellaVia.Storage.Utilities;
using Common.Logging;

#endregion

namespace BellaVia.Storage
{
    /// <summary>
    /// View on data of single databases.
    /// </summary>
    public class SandboxDb : ISandboxDb, IDisposable
    {
        #region member variables

        private Guid m_ThisSandboxGuid;
        private uint m_LastSuccessfulSingleDatabase;
        private readonly uint c_NotFoundStreamId;
        private static readonly ILog m_Log = LogManager.GetLogger("BellaVia.Storage.Sandbox");
        private readonly IAlgorithm m_Algorithm;
        /// <summary>
        /// Reference to container of all single databases (not to be confused with stream: a set of sandboxes).
        /// </summary>
        private readonly SharedDisposeReference<IStreamMgr> m_srStreamMgr;
        /// <summary>
        /// Dictionary of all single database handlers.
        /// </summary>
        private readonly IDictionary<uint, ISingleDatabase> m_SingleDatabases;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sandboxGuid">Guid of sandbox</param>
        /// <param name="srStreamMgr">Link to container for all single dbs</param>
        public SandboxDb(Guid sandboxGuid, SharedDisposeReference<IStreamMgr> srStreamMgr)
        {
            m_ThisSandboxGuid = sandboxGuid;
            m_Algorithm = new Algorithm();
            m_srStreamMgr = srStreamMgr;
            // The stream manager is shared; the reference count is raised here and released again
            // in Dispose.
            m_srStreamMgr.AddRef();
            // This keeps the manager's own dictionary, not a copy, so entries added by a refresh
            // are seen here.
            m_SingleDatabases = m_srStreamMgr.Ref.ListOfSingleDbs;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Called for cleanup.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool m_AlreadyDisposed;

        /// <summary>
        /// Called for cleanup. Should be called only by Dispose() or finaliser.
        /// </summary>
        /// <param name="isDisposing">Dispose() called, not finaliser.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // A second Dispose returns at once, so the shared reference is released only once.
            if (m_AlreadyDisposed)
                return;
            if (isDisposing)
            {
                // Managed references are released only from Dispose(); the finaliser path leaves
                // them untouched.
                if (m_srStreamMgr != null)
                    m_srStreamMgr.Release();
            }
            m_AlreadyDisposed = true;
        }

        #endregion

        #region ISandboxDb

        /// <summary>
        /// Determines whether an object of this Guid exists.
        /// </summary>
        /// <param name="guid">Guid of object</param>
        /// <returns>Determines whether an object of this Guid exists.</returns>
        public bool HasObject(Guid guid)
        {
            return HasObjectOptionalRefresh(guid, true);
        }

        /// <summary>
        /// Checks the last database that matched first, then all databases. The refresh flag lets
        /// callers that have just refreshed the list skip a second refresh.
        /// </summary>
        private bool HasObjectOptionalRefresh(Guid guid, bool refreshIfNeeded)
        {
            bool found = false;
            // Both fields start at zero, so before the first hit no cached database is tried.
            if (m_LastSuccessfulSingleDatabase != c_NotFoundStreamId)
                found = m_SingleDatabases[m_LastSuccessfulSingleDatabase].HasObject(guid, m_ThisSandboxGuid);
            if (found == false)
            {
                if (refreshIfNeeded)
                    m_srStreamMgr.Ref.RefreshListOfSingleDbs();
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    if (pair.Value.HasObject(guid, m_ThisSandboxGuid))
                    {
                        // The hit is cached so that later lookups of objects in the same file need
                        // one query.
                        m_LastSuccessfulSingleDatabase = pair.Key;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Determines whether an object of this Guid and the given resource type exists or not.
        /// </summary>
        /// <param name="guid">Guid of object</param>
        /// <param name="blobResType">Type of resource</param>
        /// <returns>Determines whether an object of this Guid and the given resource type exists or not</returns>
        public bool HasObjectBlob(Guid guid, BlobResourceType blobResType)
        {
            bool found = false;
            if (m_LastSuccessfulSingleDatabase != c_NotFoundStreamId)
                found = m_SingleDatabases[m_LastSuccessfulSingleDatabase].HasObjectBlob(guid, blobResType, m_ThisSandboxGuid);
            if (found == false)
            {
                m_srStreamMgr.Ref.RefreshListOfSingleDbs();
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    if (pair.Value.HasObjectBlob(guid, blobResType, m_ThisSandboxGuid))
                    {
                        m_LastSuccessfulSingleDatabase = pair.Key;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Returns the available resource types, e. g. systems, templates, load to sensor. Only object resource types in this collection will be contained in the next
        /// call to GetAvailableObjectGuids
        /// </summary>
        /// <returns>The available resource types</returns>
        public IList<ObjectResourceType> GetAvailableObjectResourceTypes()
        {
            List<ObjectResourceType> list = new List<ObjectResourceType>();
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                list.AddRange(pair.Value.GetAvailableObjectResourceTypesForSandbox(m_ThisSandboxGuid));
            }
            // Several databases may report the same type; sorting puts duplicates next to each
            // other so that Unique can drop them, for example [3, 1, 3] becomes [1, 3].
            list.Sort();
            m_Algorithm.Unique(list);
            return list;
        }

        /// <summary>
        /// Returns the available sub object resource types for object e. g. analysers for systems.
        /// </summary>
        /// <param name="objectGuid">Object to get the sub object resource types for</param>
        /// <returns>The available sub object resource types</returns>
        public IList<BlobResourceType> GetAvailableBlobResourceTypesForObject(Guid objectGuid)
        {
            return FindSingleDatabaseFor(objectGuid).GetAvailableBlobResourceTypesForObject(objectGuid);
        }

        /// <summary>
        /// Returns the available objects for resource type.
        /// </summary>
        /// <param name="resType">Resource type to look for</param>
        /// <returns>The available objects for resource type</returns>
        public IList<Guid> GetAvailableObjectGuids(ObjectResourceType resType)
        {
            List<Guid> list = new List<Guid>();
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                list.AddRange(pair.Value.GetAvailableObjectGuids(resType, m_ThisSandboxGuid));
            }
            // No duplicate removal is done here, unlike for the resource types.
            return list;
        }

        /// <summary>
        /// Returns the number of objects stored for the resource type.
        /// </summary>
        /// <param name="objResType">Object resource type.</param>
        /// <returns>Number of objects of resource type</returns>
        public uint GetNumberOfObjects(ObjectResourceType objResType)
        {
            uint num = 0;
            // The list is not refreshed here, so databases added since the last refresh are not
            // counted.
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                num += pair.Value.GetNumberOfObjects(objResType, m_ThisSandboxGuid);
            }
            return num;
        }

        /// <summary>
        /// Returns the metadata for the guid.
        /// </summary>
        /// <param name="objectGuid">Guid of object</param>
        /// <returns>Metadata for the guid</returns>
        public IMetadata GetObjectMetadata(Guid objectGuid)
        {
            return FindSingleDatabaseFor(objectGuid).GetObjectMetadata(objectGuid);
        }

        /// <summary>
        /// Returns true if at least one metadata value has been supplied. listValues and listGuids have the same length and the metadata values at position
        /// 4 in listValues is for the GUID at position 4 in listGuids. Metadata values may be null so this must be checked
        /// </summary>
        /// <param name="listGuids">List of GUIDs to get the metadata for</param>
        /// <param name="listValues">List of metadata values for the GUIDs (cleared at start of call)</param>
        /// <param name="metadataId">Id of requested metadata column (=member number in metadata classes)</param>
        /// <returns>true if at least one metadata value has been supplied</returns>
        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<int?> listValues, long metadataId)
        {
            bool supplied = false;
            // Only the first guid is checked for presence in this sandbox; an empty list returns
            // false without querying any database.
            if ((listGuids.Count > 0) && HasObject(listGuids[0]))
            {
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    // Each database fills in the values it holds and the results are combined with
                    // OR, so true means at least one database supplied a value.
                    supplied |= pair.Value.GetMetadataValueFor(listGuids, ref listValues, metadataId);
                }
            }
            return supplied;
        }

        /// <summary>
        /// Returns true if at least one metadata value has been supplied. listValues and listGuids have the same length and the metadata values at position
        /// 4 in listValues is for the GUID at position 4 in listGuids. Metadata values may be null so this must be checked
        /// </summary>
        /// <param name="listGuids">List of GUIDs to get the metadata for</param>
        /// <param name="listValues">List of metadata values for the GUIDs (cleared at start of call)</param>
        /// <param name="metadataId">Id of requested metadata column (=member number in metadata classes)</param>
        /// <returns>true if at least one metadata value has been supplied</returns>
        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<string> listValues, long metadataId)
        {
            bool supplied = false;
            if ((listGuids.Count > 0) && HasObject(listGuids[0]))
            {
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    supplied |= pair.Value.GetMetadataValueFor(listGuids, ref listValues, metadataId);
                }
            }
            return supplied;
        }

        /// <summary>
        /// Returns true if at least one metadata value has been supplied. listValues and listGuids have the same length and the metadata values at position
        /// 4 in listValues is for the GUID at position 4 in listGuids. Metadata values may be null so this must be checked
        /// </summary>
        /// <param name="listGuids">List of GUIDs to get the metadata for</param>
        /// <param name="listValues">List of metadata values for the GUIDs (cleared at start of call)</param>
        /// <param name="metadataId">Id of requested metadata column (=member number in metadata classes)</param>
        /// <returns>true if at least one metadata value has been supplied</returns>
        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<double?> listValues, long metadataId)
        {
            bool supplied = false;
            if ((listGuids.Count > 0) && HasObject(listGuids[0]))
            {
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    supplied |= pair.Value.GetMetadataValueFor(listGuids, ref listValues, metadataId);
                }
            }
            return supplied;
        }

        /// <summary>
        /// Returns true if at least one metadata value has been supplied. listValues and listGuids have the same length and the metadata values at position
        /// 4 in listValues is for the GUID at position 4 in listGuids. Metadata values may be null so this must be checked
        /// </summary>
        /// <param name="listGuids">List of GUIDs to get the metadata for</param>
        /// <param name="listValues">List of metadata values for the GUIDs (cleared at start of call)</param>
        /// <param name="metadataId">Id of requested metadata column (=member number in metadata classes)</param>
        /// <returns>true if at least one metadata value has been supplied</returns>
        public bool GetMetadataValueFor(IList<Guid> listGuids, ref IList<byte[]> listValues, long metadataId)
        {
            bool supplied = false;
            if ((listGuids.Count > 0) && HasObject(listGuids[0]))
            {
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    supplied |= pair.Value.GetMetadataValueFor(listGuids, ref listValues, metadataId);
                }
            }
            return supplied;
        }

        /// <summary>
        /// Remove an object.
        /// </summary>
        /// <param name="objectGuid">GUID of the object to remove.</param>
        public void RemoveObject(Guid objectGuid)
        {
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            if (HasObjectOptionalRefresh(objectGuid, false) == false)
            {
                throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectNotFoundInSandbox, objectGuid, m_ThisSandboxGuid));
            }
            // Children are gathered from all databases, because a parent and its child may be
            // stored in different files.
            List<Guid> childGuids = GetChildObjectsNoRefresh(objectGuid);
            if (childGuids.Count > 0)
            {
                // Same rule as in RemoveObjects: with children present, removal is allowed only if
                // the object is held by more than one sandbox and no child is in this sandbox.
                if (NumSandboxesForObjectNoRefresh(objectGuid) == 1)
                {
                    throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectHasChildren1, objectGuid));
                }
                foreach (Guid child in childGuids)
                {
                    if (HasObjectOptionalRefresh(child, false))
                    {
                        throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectHasChildren2, objectGuid));
                    }
                }
            }
            ISingleDatabase database = FindSingleDatabaseFor(objectGuid);
            database.RemoveObject(m_ThisSandboxGuid, objectGuid);
            // Relations are kept while another sandbox still holds the object in this database.
            if (!ObjectIsInAnySandbox(objectGuid, database))
            {
                database.RemoveRelationsToParentsOf(objectGuid);
            }
        }

        /// <summary>
        /// Remove objects. If one GUID of the last is not found an InvalidOperationException is thrown. You can check this by calling HasObject before.
        /// 
        /// For removing thousands of objects you should use suppressSecurityChecks=true and call CreateIndex before, to be fast. If you use 
        /// suppressSecurityChecks=true and one Guid to remove is not found, an InvalidOperationException is thrown and some objects are removed. This are
        /// the objects which are removed before the broken one. All objects after the broken one will not be removed.
        /// </summary>
        /// <param name="guids">List of GUIDs of the objects to remove.</param>
        /// <param name="suppressSecurityChecks">False: a object is not deleted if it has children, true: remove fast.</param>
        public void RemoveObjects(IList<Guid> guids, bool suppressSecurityChecks)
        {
            // remove objects which should be removed, then remove relations
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            // With checks on, every guid is validated before anything is removed, so a failure
            // throws with nothing changed.
            if (suppressSecurityChecks == false)
            {
                foreach (Guid g in guids)
                {
                    if (HasObjectOptionalRefresh(g, false) == false)
                    {
                        throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectNotFoundInSandbox, g, m_ThisSandboxGuid));
                    }
                    List<Guid> childGuids = GetChildObjectsNoRefresh(g);
                    if (childGuids.Count > 0)
                    {
                        // If this sandbox is the only one holding the object, its children would
                        // be left without a parent, so removal is refused.
                        if (NumSandboxesForObjectNoRefresh(g) == 1)
                        {
                            throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectHasChildren1, g));
                        }
                        foreach (Guid child in childGuids)
                        {
                            // The object is shared with other sandboxes, but a child still in this
                            // sandbox would lose its parent here, so removal is refused too.
                            if (HasObjectOptionalRefresh(child, false))
                            {
                                throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectHasChildren2, g));
                            }
                        }
                    }
                }
            }
            // One flag per input guid, all false at first; a guid counts as handled once any
            // database has removed it.
            int guidsCount = guids.Count;
            List<bool> removed = new List<bool>(guidsCount);
            for (int i = 0; i < guidsCount; ++i)
                removed.Add(false);
            if (suppressSecurityChecks)
            {
                List<ISingleDatabase> dbs = new List<ISingleDatabase>(m_SingleDatabases.Count);
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    dbs.Add(pair.Value);
                }
                while (dbs.Count > 0)
                {
                    // Finds the first guid not yet removed; it decides which database is tried
                    // next. Earlier entries are skipped because each pass removes every guid that
                    // database holds.
                    int indexNotRemoved = removed.FindIndex(delegate(bool alreadyRemoved)
                                                                {
                                                                    return alreadyRemoved == false;
                                                                });
                    if (-1 == indexNotRemoved)
                        break;
                    ISingleDatabase database = null;
                    for (int dbsIndex = 0; dbsIndex < dbs.Count; ++dbsIndex)
                    {
                        // Only databases not yet used are searched, so each database gets at most
                        // one pass and the loop ends after at most as many passes as there are
                        // databases.
                        if (dbs[dbsIndex].HasObject(guids[indexNotRemoved], m_ThisSandboxGuid))
                        {
                            database = dbs[dbsIndex];
                            // Taking the database out of the candidate list means a later guid it
                            // failed to remove leads to the exception below rather than to a
                            // second pass over it.
                            dbs.RemoveAt(dbsIndex);
                            break;
                        }
                    }
                    // Reached when no unused database holds the guid. Objects removed in earlier
                    // passes stay removed and the guids after this one stay in place.
                    if (database == null)
                    {
                        throw new InvalidOperationException(string.Format(Resources.ResIDb_StreamNotFound, guids[indexNotRemoved]));
                    }
                    // a database was found
                    bool startedTransaction = false;
                    // A transaction already opened by the caller is reused, not committed here, so
                    // the caller keeps control over commit or rollback.
                    if (database.HasOpenTransaction() == false)
                    {
                        database.StartTransaction();
                        startedTransaction = true;
                    }
                    else
                    {
                        // Inside the caller's transaction an index is built for this pass and
                        // dropped again after it; in a transaction started here no index is
                        // created.
                        database.CreateIndex();
                    }
                    // Starts at the first unremoved guid; every entry before it is already true.
                    for (int i = indexNotRemoved; i < guidsCount; ++i)
                    {
                        if (removed[i])
                            continue;
                        Guid g = guids[i];
                        // The database's own result is stored, so a guid it does not hold stays
                        // false and is left for a later pass over another database.
                        removed[i] = database.RemoveObject(m_ThisSandboxGuid, g);
                    }
                    if (startedTransaction)
                        database.CommitTransaction();
                    else
                    {
                        database.DropIndex();
                    }
                }
                // The fast path ends here. Relations to parents are not removed on this path,
                // unlike the checked path below.
                return;
            }
            // this code is only reached if suppressSecurityChecks == false
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                ISingleDatabase database = pair.Value;
                bool startedTransaction = false;
                if (database.HasOpenTransaction() == false)
                {
                    database.StartTransaction();
                    startedTransaction = true;
                }
                for (int i = 0; i < guidsCount; ++i)
                {
                    if (removed[i])
                        continue;
                    Guid g = guids[i];
                    // Each guid is removed from the first database that holds it for this sandbox;
                    // later databases skip it because its flag is set.
                    if (database.HasObject(g, m_ThisSandboxGuid))
                    {
                        database.RemoveObject(m_ThisSandboxGuid, g);
                        removed[i] = true;
                        // Parent relations are dropped only when no sandbox in this database still
                        // holds the object, so other sandboxes keep their links.
                        if (!ObjectIsInAnySandbox(g, database))
                        {
                            database.RemoveRelationsToParentsOf(g);
                        }
                    }
                }
                // Only a transaction opened by this method is committed here; a caller's
                // transaction is left open.
                if (startedTransaction)
                    database.CommitTransaction();
            }
        }

        /// <summary>
        /// Remove an object and child objects recursive.
        /// </summary>
        /// <param name="objectGuid">GUID of the object to remove.</param>
        public void RemoveObjectAndChildObjects(Guid objectGuid)
        {
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            if (HasObjectOptionalRefresh(objectGuid, false) == false)
            {
                throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectNotFoundInSandbox, objectGuid, m_ThisSandboxGuid));
            }
            // start transactions on all databases
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            // Every database gets a transaction, because the recursion may remove children from
            // any of them. Either all are committed or all are rolled back.
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                pair.Value.StartTransaction();
            }
            bool commitTransaction = false;
            try
            {
                // The first argument stays the top-level guid through the recursion and is only
                // used in error messages.
                DoRemoveObjectAndChildObjects(objectGuid, objectGuid);
                commitTransaction = true;
            }
            finally
            {
                // The commit flag is set only when the whole recursion returned, so any exception
                // rolls back every database.
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    if (commitTransaction)
                        pair.Value.CommitTransaction();
                    else
                        pair.Value.RollbackTransaction();
                }
            }
        }

        private void DoRemoveObjectAndChildObjects(Guid topLevelObjectToDelete, Guid objectToDelete)
        {
            // Counted before the children are removed, so the count still includes this sandbox. A
            // value of 1 means this sandbox is the only holder.
            int numSandboxes = NumSandboxesForObjectNoRefresh(objectToDelete);
            List<Guid> childGuids = GetChildObjectsNoRefresh(objectToDelete);
            foreach (Guid child in childGuids)
            {
                // A child still in this sandbox is removed first, depth-first, so a parent is
                // never removed before its children.
                if (HasObjectOptionalRefresh(child, false))
                {
                    DoRemoveObjectAndChildObjects(topLevelObjectToDelete, child);
                }
                else
                {
                    // A child missing from this sandbox while the parent is held only here would
                    // be left without a parent, so the whole removal is aborted and rolled back.
                    if (numSandboxes == 1)
                    {
                        throw new InvalidOperationException(string.Format(Resources.ResIDb_ChildNotInSandbox,
                            topLevelObjectToDelete, child, m_ThisSandboxGuid, objectToDelete));
                    }
                    // Zero or fewer sandboxes for an object that was found in this sandbox does
                    // not match any expected state, so the removal is aborted.
                    if (numSandboxes <= 0)
                    {
                        throw new InvalidOperationException(string.Format(Resources.ResIDb_UnexpectedSituation,
                            topLevelObjectToDelete, child, m_ThisSandboxGuid, objectToDelete, numSandboxes));
                    }
                }
            }
            ISingleDatabase database = FindSingleDatabaseFor(objectToDelete);
            database.RemoveObject(m_ThisSandboxGuid, objectToDelete);
            // Parent relations go only when this sandbox was the sole holder; objects shared with
            // other sandboxes keep their links.
            if (numSandboxes == 1)
            {
                database.RemoveRelationsToParentsOf(objectToDelete);
            }
        }

        /// <summary>
        /// Copies parent sandbox members to sandbox.
        /// </summary>
        /// <param name="parentSandbox">Guid of parent sandbox</param>
        public void CopyParentSandboxMembers(Guid parentSandbox)
        {
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                // Only databases that hold something for the parent sandbox are asked to copy,
                // which skips files without members of it.
                if (pair.Value.GetAvailableObjectResourceTypesForSandbox(parentSandbox).Count > 0)
                {
                    pair.Value.CopyParentSandboxMembers(m_ThisSandboxGuid, parentSandbox);
                }
            }
        }

        /// <summary>
        /// Returns a single database where the object guid exists.
        /// </summary>
        /// <param name="objectGuid">Guid of object to search for in single dbs</param>
        /// <returns>Found single database</returns>
        private ISingleDatabase FindSingleDatabaseFor(Guid objectGuid)
        {
            // maybe the last used single db has what we want
            if (m_LastSuccessfulSingleDatabase != c_NotFoundStreamId && m_SingleDatabases[m_LastSuccessfulSingleDatabase].HasObject(objectGuid, m_ThisSandboxGuid))
            {
                return m_SingleDatabases[m_LastSuccessfulSingleDatabase];
            }
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            // look in every single database
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                // The cached database was already checked above, so it is skipped.
                if (pair.Key == m_LastSuccessfulSingleDatabase)
                    continue;
                if (pair.Value.HasObject(objectGuid, m_ThisSandboxGuid))
                {
                    m_LastSuccessfulSingleDatabase = pair.Key;
                    return pair.Value;
                }
            }
            // Thrown when no database holds the object for this sandbox, even after a refresh.
            throw new InvalidOperationException(string.Format(Resources.ResIDb_ObjectNotFoundInSandbox, objectGuid, m_ThisSandboxGuid));
        }

        /// <summary>
        /// Check if object has child objects of specified relation type.
        /// </summary>
        /// <param name="guid">Guid of the object to check</param>
        /// <param name="relationType">Relation type to check</param>
        /// <returns>Object has child objects</returns>
        public bool HasChildObjects(Guid guid, RelationTypeValue relationType)
        {
            return GetChildObjects(guid, relationType).Count > 0;
        }

        /// <summary>
        /// Check if object has parent objects of specified relation type.
        /// </summary>
        /// <param name="guid">Guid of the object to check</param>
        /// <param name="relationType">Relation type to check</param>
        /// <returns>Object has parent objects</returns>
        public bool HasParentObjects(Guid guid, RelationTypeValue relationType)
        {
            return GetParentObjects(guid, relationType).Count > 0;
        }

        /// <summary>
        /// Gets the children of the GUID specified.
        /// </summary>
        /// <param name="guid">Guid of the object to search for children</param>
        /// <param name="relationType">Type of relation to search for</param>
        /// <returns>Children of specified guid</returns>
        public List<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType)
        {
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            // Throws ArgumentException and logs it if the object is not in this sandbox; the list
            // was refreshed just before, so no second refresh is needed.
            CheckForGuidInSandboxNoRefreshOfStreams(guid);
            // search childs
            List<Guid> res = new List<Guid>();
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                res.AddRange(pair.Value.GetChildObjects(guid, relationType));
            }
            return res;
        }
        /// <summary>
        /// Gets the children of the GUID specified.
        /// </summary>
        /// <param name="guid">Guid of the object to search for children</param>
        /// <returns>Children of specified guid</returns>
        private List<Guid> GetChildObjectsNoRefresh(Guid guid)
        {
            // search childs
            List<Guid> res = new List<Guid>();
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                res.AddRange(pair.Value.GetChildObjects(guid));
            }
            return res;
        }

        /// <summary>
        /// Gets the parents of the GUID specified.
        /// </summary>
        /// <param name="guid">Guid of the object to search for parents</param>
        /// <param name="relationType">Type of relation to search for</param>
        /// <returns>Parents of specified guid</returns>
        public List<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType)
        {
            List<Guid> res = new List<Guid>();
            m_srStreamMgr.Ref.RefreshListOfSingleDbs();
            CheckForGuidInSandboxNoRefreshOfStreams(guid);
            // search parents
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                res.AddRange(pair.Value.GetParentObjects(guid, relationType));
            }
            return res;
        }

        private void CheckForGuidInSandboxNoRefreshOfStreams(Guid guid)
        {
            if (HasObjectOptionalRefresh(guid, false) == false)
            {
                string msg = string.Format(Resources.ResIDb_ObjectNotFoundInSandbox, guid.ToString(), m_ThisSandboxGuid.ToString());
                m_Log.Error(msg);
                throw new ArgumentException(msg);
            }
        }

        /// <summary>
        /// Get the parents of the GUID specified.
        /// </summary>
        /// <param name="guid">Guid of the object to search for parents</param>
        /// <param name="relationType">Type of relation to search for</param>
        /// <param name="objectType">Type of object</param>
        /// <returns>Parents of specified guid</returns>
        public List<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType, ObjectResourceType objectType)
        {
            List<Guid> parents = GetParentObjects(guid, relationType);
            List<Guid> res = new List<Guid>();
            int count;
            foreach (Guid parentGuid in parents)
            {
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    long resourceType = pair.Value.GetObjectResourceTypeForGuid(parentGuid, out count);
                    // A parent is kept only when a database reports the requested type with a
                    // count of exactly one.
                    if ((objectType.Value == (ulong)resourceType) && (count == 1))
                    {
                        res.Add(parentGuid);
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Get the children of the GUID specified.
        /// </summary>
        /// <param name="guid">Guid of the object to search for children</param>
        /// <param name="relationType">Type of relation to search for</param>
        /// <param name="objectType">Type of object</param>
        /// <returns>Children of specified guid</returns>
        public List<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType, ObjectResourceType objectType)
        {
            List<Guid> children = GetChildObjects(guid, relationType);
            List<Guid> res = new List<Guid>();
            int count;
            foreach (Guid childGuid in children)
            {
                foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
                {
                    long resourceType = pair.Value.GetObjectResourceTypeForGuid(childGuid, out count);
                    // A child is kept only when a database reports the requested type with a count
                    // of exactly one; the inner loop stops at the first such database.
                    if ((objectType.Value == (ulong)resourceType) && (count == 1))
                    {
                        res.Add(childGuid);
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Checks if an object is part of any sandbox.
        /// </summary>
        /// <param name="objectGuid">GUID of object to check</param>
        /// <param name="dbToCheck">Database to check</param>
        /// <returns>True, if at least one sandbox contains this object.</returns>
        private bool ObjectIsInAnySandbox(Guid objectGuid, ISingleDatabase dbToCheck)
        {
            // Counts sandboxes only in the given database, not across all files.
            return 0 != dbToCheck.NumSandboxesForObject(objectGuid);
        }

        /// <summary>
        /// Get the number of sandboxes in this stream which hold the object with the specified GUID.
        /// </summary>
        /// <param name="objectGuid">GUID of object to check</param>
        /// <returns>Number of sandboxes found</returns>
        /// <remarks>0 if no sandbox contains the object</remarks>
        private int NumSandboxesForObjectNoRefresh(Guid objectGuid)
        {
            int count = 0;
            foreach (KeyValuePair<uint, ISingleDatabase> pair in m_SingleDatabases)
            {
                // Sums over all databases without refreshing, so callers must refresh the list
                // first.
                count += pair.Value.NumSandboxesForObject(objectGuid);
            }
            return count;
        }

        #endregion
    }
}
