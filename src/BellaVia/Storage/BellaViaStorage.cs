namespace BellaVia.Storage {

using System;
using System.IO;
using System.Collections.Generic;

using BellaVia.Data;

/// <summary>
/// Value describing the type of information that can be parsed from a string.
/// </summary>
public enum ParsedTypeFromStringValue {
    // general cases
    /// <summary>
    /// The string does not describe a valid known GUID.
    /// </summary>
    None = 0,
    /// <summary>
    /// The given GUID is the GUID of a repository.
    /// </summary>
    Repository,
    /// <summary>
    /// The given GUID is the GUID of a project in a repository.
    /// </summary>
    Project,
    /// <summary>
    /// The given GUID is the GUID of a sandbox in a project.
    /// </summary>
    Sandbox,
    // DirectoryBasedStorage
    /// <summary>
    /// The given GUID is either the GUID of a repository or the GUID of a project in a certain 
    /// repository that is stored in the ".D" directory.
    /// </summary>
    ProjectDotD,
    /// <summary>
    /// The given GUID is the GUID of a sandbox within a project stored in the ".D" directory.
    /// </summary>
    SandboxDotD
};

/// <summary>
/// Struct containing the GUIDs and metainformation for some string representation.
/// </summary>
public struct ParsedInformationFromString {
    /// <summary>
    /// A default-constructed instance has Type equal to None (0) and all three GUIDs equal to
    /// Guid.Empty, which matches the result for a string that describes no known GUID.
    /// </summary>
    private ParsedTypeFromStringValue m_Type;
    /// <summary>
    /// For the ProjectDotD type, this GUID may identify either a repository or a project, so
    /// callers must not assume it always names a repository.
    /// </summary>
    private Guid m_RepositoryGuid;
    /// <summary>
    /// Which GUIDs are meaningful depends on Type. For example, for Repository only this struct's
    /// repository GUID is expected to be filled, and the project and sandbox GUIDs keep whatever
    /// value they were given.
    /// </summary>
    private Guid m_ProjectGuid;
    /// <summary>
    /// This is filled for Sandbox and SandboxDotD results. For the other types it remains at its
    /// default unless set explicitly.
    /// </summary>
    private Guid m_SandboxGuid;

    /// <summary>
    /// Type of the given/parsed GUID.
    /// </summary>
    public ParsedTypeFromStringValue Type {
        // Type is not tied to the GUID fields, so setting it does not clear or check them.
        get { return m_Type; }
        // This struct is mutable and is returned by value. Changing a copy returned from a parser
        // does not affect any other copy.
        set { m_Type = value; }
    }

    /// <summary>
    /// GUID of the parsed repository.
    /// </summary>
    public Guid RepositoryGuid {
        // No consistency is enforced between this GUID and Type, so callers should check Type
        // before relying on it.
        get { return m_RepositoryGuid; }
        // This accepts any value, including Guid.Empty.
        set { m_RepositoryGuid = value; }
    }

    /// <summary>
    /// GUID of the parsed project.
    /// </summary>
    public Guid ProjectGuid {
        // This is only meaningful when Type indicates a project or a sandbox, since sandboxes live
        // in projects.
        get { return m_ProjectGuid; }
        // This accepts any value without validation.
        set { m_ProjectGuid = value; }
    }

    /// <summary>
    /// GUID of the parsed sandbox.
    /// </summary>
    public Guid SandboxGuid {
        // This is only meaningful when Type is Sandbox or SandboxDotD.
        get { return m_SandboxGuid; }
        // This accepts any value without validation, including Guid.Empty.
        set { m_SandboxGuid = value; }
    }
}

/// <summary>
/// Relation of an object to another object.
/// </summary>
public struct GuidRelation : IEquatable<GuidRelation> {
    /// <summary>
    /// The default value of the struct has Guid.Empty here, so an uninitialised relation still
    /// compares and hashes like a relation to the empty GUID.
    /// </summary>
    private Guid m_Guid;
    /// <summary>
    /// This participates in equality but not in the hash code.
    /// </summary>
    private RelationTypeValue m_RelationType;

    /// <summary>
    /// GUID of other object.
    /// </summary>
    public Guid OtherGuid {
        // The field is named m_Guid but is exposed as OtherGuid. It holds the GUID of the related
        // object, not of the object that owns the relation.
        get { return m_Guid; }
        // This is a mutable struct. Setting the property on a copy, such as an element read out of
        // a list, leaves the stored element unchanged.
        set { m_Guid = value; }
    }

    /// <summary>
    /// Type of the relation.
    /// </summary>
    public RelationTypeValue RelationType {
        // No range check is made, so any value cast to RelationTypeValue is accepted.
        get { return m_RelationType; }
        // Changing the relation type leaves the hash code unchanged, while equality with other
        // values may change.
        set { m_RelationType = value; }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="otherGuid">GUID of related object.</param>
    /// <param name="relationType">Relation type.</param>
    public GuidRelation(Guid otherGuid, RelationTypeValue relationType) {
        // No value is validated, so Guid.Empty or any relation type value is stored as given.
        m_Guid = otherGuid;
        m_RelationType = relationType;
    }

    /// <summary>
    /// Compares objects for equivalency.
    /// </summary>
    /// <param name="obj">Object to compare.</param>
    /// <returns>Returns <b>true</b> if the objects were equal.</returns>
    public override bool Equals(object obj) {
        // The exact runtime type is compared rather than tested with "is", so a boxed value of any
        // other type returns false instead of reaching the unboxing cast below.
        if (null == obj || GetType() != obj.GetType()) {
            return false;
        }

        // The unboxing cast cannot fail here because the type check above has already matched
        // GuidRelation exactly.
        var p = (GuidRelation)obj;
        // This forwards to the typed overload so both Equals paths apply the same two-field rule.
        return Equals(p);
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>Hash code of the other object's GUID.</returns>
    public override int GetHashCode() {
        // Only the GUID feeds the hash, which keeps it consistent with Equals because equal
        // relations always share a GUID. Two relations to the same object with different relation
        // types land in the same hash bucket but still compare unequal, so hashed sets and
        // dictionaries keep both.
        return m_Guid.GetHashCode();
    }

    /// <summary>
    /// Performs value comparison between two objects.
    /// </summary>
    /// <param name="other">Object to compare.</param>
    /// <returns><c>true</c> if objects are equal.</returns>
    public bool Equals(GuidRelation other) {
        // Both fields must match, so a relation is identified by the pair of other GUID and
        // relation type, not by the GUID alone.
        return (m_Guid == other.m_Guid) && (m_RelationType == other.m_RelationType);
    }

    /// <summary>
    /// Performs comparison of two objects.
    /// </summary>
    /// <param name="left">Left object.</param>
    /// <param name="right">Right object.</param>
    /// <returns><c>true</c> if objects are equal.</returns>
    public static bool operator ==(GuidRelation left, GuidRelation right) {
        // Both operators delegate to Equals(GuidRelation), so == and != always agree with Equals
        // and with each other.
        return left.Equals(right);
    }

    /// <summary>
    /// Performs comparison of two objects.
    /// </summary>
    /// <param name="left">Left object.</param>
    /// <param name="right">Right object.</param>
    /// <returns><c>true</c> if objects are *NOT* equal.</returns>
    public static bool operator !=(GuidRelation left, GuidRelation right) {
        // This is defined as the exact negation of Equals, so no pair can be both equal and
        // unequal.
        return !left.Equals(right);
    }
}

/// <summary>
/// Constant DataSource names.
/// </summary>
public enum DataSourceConstantValue : long {
    /// <summary>
    /// Invalid datasource constant.
    /// </summary>
    InvalidDataSource = -1,
    /// <summary>
    /// No specific datasource constant.
    /// </summary>
    None = 0
};

/// <summary>
/// Interface for data sources.
/// </summary>
public interface IDataSource {
    /// <summary>
    /// Program name of the data source.
    /// </summary>
    string ProgramName { get; }

    /// <summary>
    /// Program version of the data source.
    /// </summary>
    string ProgramVersion { get; }

    /// <summary>
    /// Name of the registered user of the data source.
    /// </summary>
    string RegisteredUser { get; }

    /// <summary>
    /// Registered organization of the data source.
    /// </summary>
    string RegisteredOrganization { get; }

    /// <summary>
    /// Serial number of the software product of the data source.
    /// </summary>
    string SerialNumber { get; }

    /// <summary>
    /// License number of the software product of the data source.
    /// </summary>
    string LicenseNumber { get; }
}

/// <summary>
/// Factory interface for data source object.
/// </summary>
public interface IDataSourceFactory {
    /// <summary>
    /// Creates a new object of the IDataSource interface.
    /// </summary>
    /// <param name="programName">Name of program.</param>
    /// <param name="programVersion">Version of program.</param>
    /// <param name="registeredUser">Name of registered user.</param>
    /// <param name="registeredOrganization">Organization of registered user.</param>
    /// <param name="serialNumber">Serial number of program.</param>
    /// <param name="licenseNumber">License number of program.</param>
    /// <returns>New datasource object.</returns>
    IDataSource Create(string programName,
                       string programVersion,
                       string registeredUser,
                       string registeredOrganization,
                       string serialNumber,
                       string licenseNumber);
}

/// <summary>
/// Generic project interface.
/// </summary>
public interface ISProject : IDisposable {
    /// <summary>
    /// Global unique identification of the repository this project belongs to.
    /// </summary>
    Guid RepositoryGuid { get; }

    /// <summary>
    /// Global unique identification of this project.
    /// </summary>
    Guid ProjectGuid { get; }

    /// <summary>
    /// Creates a new sandbox with full meta information object.
    /// </summary>
    /// <param name="metadata">Meta information of the sandbox.</param>
    /// <param name="parentGuids">Parent sandboxes or empty.</param>
    /// <param name="dataSource">Object describing source of creation.</param>
    /// <param name="sandboxType">Type of sandbox.</param>
    /// <returns>The object of the new created sandbox.</returns>
    ISandbox CreateSandbox(IMetadata metadata, IEnumerable<Guid> parentGuids, IDataSource dataSource, SandboxTypeValue sandboxType);

    /// <summary>
    /// Creates a new sandbox of type Standard.
    /// </summary>
    /// <param name="metadata">Meta information of the sandbox.</param>
    /// <param name="parentGuids">GUIDs of parent sandboxes.</param>
    /// <param name="dataSource">Object describing source of creation.</param>
    /// <returns>The object of the new created sandbox.</returns>
    ISandbox CreateSandbox(IMetadata metadata,
                           IEnumerable<Guid> parentGuids,
                           IDataSource dataSource);

    /// <summary>
    /// Creates a copy of an existing sandbox with new sandbox meta information and datasource.
    /// </summary>
    /// <param name="parentGuid">GUID of the parent sandbox.</param>
    /// <param name="metadata">New meta information of copied sandbox.</param>
    /// <param name="dataSource">Datasource of copied sandbox.</param>
    /// <returns>The object of the copied sandbox.</returns>
    ISandbox CreateSandboxCopyOf(Guid parentGuid, IMetadata metadata, IDataSource dataSource);

    /// <summary>
    /// Opens a sandbox of given mode.
    /// </summary>
    /// <param name="sandboxGuid">GUID of sandbox.</param>
    /// <param name="mode">Sandbox mode.</param>
    /// <returns>The object of sandbox.</returns>
    ISandbox OpenSandbox(Guid sandboxGuid, SandboxModeValue mode);

    /// <summary>
    /// Gets all GUIDs of root sandboxes, i.e. sandboxes without parents.
    /// </summary>
    /// <returns>GUIDs of root sandboxes.</returns>
    IList<Guid> GetRootSandboxes();

    /// <summary>
    /// Gets sandboxes stored in the project by metadata.
    /// </summary>
    /// <param name="metaInfoName">Name of metadata.</param>
    /// <param name="metaInfoValue">Value of metadata.</param>
    /// <returns>List of fitting sandboxes.</returns>
    IList<Guid> GetSandboxes(string metaInfoName, string metaInfoValue);

    /// <summary>
    /// Get GUIDs of all sandboxes in the project.
    /// </summary>
    /// <returns>GUIDs of all sandboxes.</returns>
    IList<Guid> GetSandboxes();

    /// <summary>
    /// Gets all sandbox metainformation from the project.
    /// </summary>
    /// <returns>GUID-Metadata Dictionary.</returns>
    Dictionary<Guid, IMetadata> GetSandboxMetaInfo();

    /// <summary>
    /// Get type of a stored sandbox.
    /// </summary>
    /// <returns>Type of sandbox.</returns>
    SandboxTypeValue GetSandboxType(Guid sandboxGuid);

    /// <summary>
    /// Gets all sandboxes that have parents.
    /// </summary>
    /// <returns>GUID-GUID list.</returns>
    Dictionary<Guid, IList<Guid>> GetSandboxesWithParents();

    /// <summary>
    /// Deletes an existing sandbox (overwrite).
    /// </summary>
    /// <param name="sandboxGuid">GUID to existing sandbox to delete.</param>
    void DeleteSandbox(Guid sandboxGuid);

    /// <summary>
    /// Deletes an existing sandbox in the project (checkpoint).
    /// </summary>
    /// <param name="sandboxGuid">GUID to existing sandbox to delete.</param>
    /// <param name="deleteInfo">Deletion information.</param>
    void DeleteSandboxWithCheckpoint(Guid sandboxGuid, IDeleteSandboxInfo deleteInfo);

    /// <summary>
    /// Gets a dictionary of all deleted sandoxes and their deletion infos.
    /// </summary>
    /// <returns>Dictionary of sandbox GUIDs and their deletion infos.</returns>
    IDictionary<Guid, IDeleteSandboxInfo> GetDeletedSandboxes();

    /// <summary>
    /// Get project metadata.
    /// </summary>
    /// <returns>Metadata of project.</returns>
    IMetadata GetProjectMetadata();

    /// <summary>
    /// Registers strings for metadata in the project.
    /// </summary>
    /// <param name="permanentName">Permanent name of the identifier (must be unique within the project).</param>
    /// <param name="displayName">Display name of the identifier (must be unique within the project).</param>
    /// <returns>Runtime id of string.</returns>
    /// <remarks>Does <b>NOT</b> check for uniqueness of permanent name.</remarks>
    Int64 RegisterMetadataStrings(string permanentName, string displayName);

    /// <summary>
    /// Checks whether or not a certain string is registered for metadata.
    /// </summary>
    /// <param name="permanentName">String to be checked for.</param>
    /// <returns><c>true</c> if string is registered.</returns>
    bool HasMetadataString(string permanentName);
    
    /// <summary>
    /// Gets the metadata ID for a certain identifier.
    /// </summary>
    /// <param name="permanentName">Identifier to get ID for.</param>
    /// <returns>Identifier ID.</returns>
    Int64 GetMetadataStringId(string permanentName);

    /// <summary>
    /// Gets a dictionary of all registered names and their IDs.
    /// </summary>
    /// <returns>Dictionary with IDs and Name-DisplayName pairs.</returns>
    Dictionary<Int64, KeyValuePair<string, string>> GetAllMetadataStrings();

    /// <summary>
    /// Gets whether or not the project is read-only.
    /// </summary>
    /// <returns><c>true</c> if read-only, <c>false</c> if not.</returns>
    bool IsReadOnly();

    /// <summary>
    /// Gets whether or not a specific sandbox is checkpointed (= final) or not.
    /// </summary>
    /// <param name="sandboxGuid">GUID of sandbox.</param>
    /// <returns><c>true</c> if the sandbox has a checkpoint.</returns>
    bool SandboxHasCheckpoint(Guid sandboxGuid);

    /// <summary>
    /// Starts a transaction.
    /// </summary>
    void StartTransaction();

    /// <summary>
    /// Commits the transaction.
    /// </summary>
    void CommitTransaction();

    /// <summary>
    /// Rolls back a transaction.
    /// </summary>
    void RollbackTransaction();

    /// <summary>
    /// Performs a shrink if possible and needed.
    /// </summary>
    void Shrink();

    /// <summary>
    /// Defines or redefines a tip sandbox.
    /// </summary>
    /// <param name="identification">Name of tip sandbox.</param>
    /// <param name="sandboxGuid">GUID of sandbox.</param> 
    void SetTipSandbox(string identification, Guid sandboxGuid);

    /// <summary>
    /// Checks whether or not a given named sandbox is defined.
    /// </summary>
    /// <param name="identification">Name of sandbox to check for.</param>
    /// <returns><c>true</c> if defined.</returns>
    bool HasTipSandbox(string identification);

    /// <summary>
    /// Gets the GUID of a named tip sandbox.
    /// </summary>
    /// <param name="identification">Name of tip sandbox.</param>
    /// <returns>GUID of given tip sandbox.</returns>
    Guid GetTipSandbox(string identification);

    /// <summary>
    /// Gets a dictionary mapping all defined tip sandboxes to their GUIDs.
    /// </summary>
    /// <returns>Dictionary mapping tip sandbox names to GUIDs.</returns>
    IDictionary<string, Guid> RetrieveAllTipSandboxes();
}

/// <summary>
/// Project factory interface.
/// </summary>
public interface ISProjectFactory {
    /// <summary>
    /// Extracts all GUIDs from a string representation.
    /// </summary>
    /// <param name="textualRepresentation">String representation.</param>
    /// <returns>Extracted GUIDs with additional metainformation.</returns>
    ParsedInformationFromString ExtractGuids(string textualRepresentation);

    /// <summary>
    /// Creates the textual representation of the given set of GUIDs.
    /// </summary>
    /// <param name="repositoryGuid">GUID of repository.</param>
    /// <param name="projectGuid">GUID of project.</param>
    /// <param name="sandboxGuid">GUID of sandbox.</param>
    /// <returns>Textual representation.</returns>
    string CreateTextualRepresentation(Guid repositoryGuid, Guid projectGuid, Guid sandboxGuid);

    /// <summary>
    /// Opens a project with the given GUIDs.
    /// </summary>
    /// <param name="repositoryGuid">GUID of repository of project.</param>
    /// <param name="projectGuid">GUID of project.</param>
    /// <returns>Project object.</returns>
    ISProject OpenProject(Guid repositoryGuid, Guid projectGuid);

    /// <summary>
    /// Creates a new project.
    /// </summary>
    /// <param name="repositoryGuid">GUID of repository the project will be stored in.</param>
    /// <param name="metadata">Metadata of the project.</param>
    /// <param name="hierarchy">Hierarchy of project (i.e. identifications of project created).</param>
    /// <param name="projectDisplayName">Name of project to display.</param>
    /// <returns>ISProject object (if no exception was thrown).</returns>
    ISProject CreateProject(Guid repositoryGuid,
                            IProjectMetadata metadata,
                            IEnumerable<string> hierarchy,
                            string projectDisplayName);
}

/// <summary>
/// Project in .D directory interface.
/// </summary>
public interface ISProjectInDotDDirectoryFactory {
    /// <summary>
    /// Opens a project out of the ".D" directory structure.
    /// </summary>
    /// <param name="path">Path to ".D" directory.</param>
    /// <returns>Project object.</returns>
    ISProject OpenProject(string path);

    /// <summary>
    /// Creates a new project as the ".D" directory structure.
    /// </summary>
    /// <param name="path">Path to ".D" directory.</param>
    /// <param name="metadata">Metadata of the project.</param>
    /// <returns>Project object.</returns>
    ISProject CreateProject(string path, IProjectMetadata metadata);
}

/// <summary>
/// Sandbox interface.
/// </summary>
public interface ISandbox : IDisposable {
    /// <summary>
    /// GUID of the project this sandbox belongs to.
    /// </summary>
    Guid ProjectGuid { get; }

    /// <summary>
    /// GUID of this sandbox.
    /// </summary>
    Guid SandboxGuid { get; }

    /// <summary>
    /// Returns the mode of this sandbox.
    /// </summary>
    SandboxModeValue Mode { get; }

    /// <summary>
    /// Returns the type of this sandbox.
    /// </summary>
    SandboxTypeValue SandboxType { get; }

    /// <summary>
    /// Returns the datasource of this sandbox.
    /// </summary>
    IDataSource DataSource { get; }

    /// <summary>
    /// Returns whether or not this sandbox is in a transaction.
    /// </summary>
    bool HasTransaction { get; }

    /// <summary>
    /// Checks whether or not an object with the given GUID exists (by checking for any Meta-Blob).
    /// </summary>
    /// <param name="guid">GUID of object to check for.</param>
    /// <returns><c>true</c> if an object with the given GUID exists.</returns>
    bool HasObject(Guid guid);

    /// <summary>
    /// Checks whether or not an object with the given GUID and blob type exists.
    /// </summary>
    /// <param name="guid">GUID of the object to check for.</param>
    /// <param name="blobResType">BLOB constant to check for.</param>
    /// <returns><c>true</c> if the object exists.</returns>
    bool HasObjectBlob(Guid guid, BlobResourceType blobResType);

    /// <summary>
    /// Gets a list of all available object resource types.
    /// </summary>
    /// <returns>List of object resource types.</returns>
    IList<ObjectResourceType> GetAvailableObjectResourceTypes();

    /// <summary>
    /// Gets all available blob resource types for an object with the given GUID.
    /// </summary>
    /// <param name="guid">GUID of the object to check.</param>
    /// <returns>List of blob resource types.</returns>
    IList<BlobResourceType> GetAvailableBlobResourceTypesForObject(Guid guid);

    /// <summary>
    /// Gets all available object GUIDs for the given object resource type.
    /// </summary>
    /// <param name="objResType">Object resource type.</param>
    /// <returns>List of object GUIDs.</returns>
    IList<Guid> GetAvailableObjectGuids(ObjectResourceType objResType);

    /// <summary>
    /// Gets the number of objects of the given resource type.
    /// </summary>
    /// <param name="objResType">An object resource type.</param>
    /// <returns>Number of objects of the given type.</returns>
    uint GetNumberOfObjects(ObjectResourceType objResType);

    /// <summary>
    /// Get a full metadata map from a sandbox, i.e. object identifier, values and data types.
    /// </summary>
    /// <returns>Metadata of the sandbox.</returns>
    IMetadata GetSandboxMetadata();

    /// <summary>
    /// Get a full metadata map from an object, i.e. object identifier, values and data types.
    /// </summary>
    /// <param name="guid">GUID of object.</param>
    /// <returns>Metadata of the object.</returns>
    IMetadata GetObjectMetadata(Guid guid);

    /// <summary>
    /// Batch mode of a metadata query for sandbox or object metadata for integers.
    /// </summary>
    /// <param name="listGuids">List of object GUIDs to get metadata for.</param>
    /// <param name="metadataId">Runtime ID of metadata.</param>
    /// <param name="listValues">Metadata values.</param>
    /// <returns><c>true</c> if there was at least one value found.</returns>
    bool GetMetadataValueFor(IList<Guid> listGuids,
                             ref IList<Int32?> listValues,
                             Int64 metadataId);

    /// <summary>
    /// Batch mode of a metadata query for sandbox or object metadata for strings.
    /// </summary>
    /// <param name="listGuids">List of object GUIDs to get metadata for.</param>
    /// <param name="metadataId">Runtime ID of metadata.</param>
    /// <param name="listValues">Metadata values.</param>
    /// <returns><c>true</c> if there was at least one value found.</returns>
    bool GetMetadataValueFor(IList<Guid> listGuids,
                             ref IList<String> listValues,
                             Int64 metadataId);

    /// <summary>
    /// Batch mode of a metadata query for sandbox or object metadata for byte arrays / images.
    /// </summary>
    /// <param name="listGuids">List of object GUIDs to get metadata for.</param>
    /// <param name="metadataId">Runtime ID of metadata.</param>
    /// <param name="listValues">Metadata values.</param>
    /// <returns><c>true</c> if there was at least one value found.</returns>
    bool GetMetadataValueFor(IList<Guid> listGuids,
                             ref IList<Byte[]> listValues,
                             Int64 metadataId);

    /// <summary>
    /// Batch mode of a metadata query for sandbox or object metadata for doubles.
    /// </summary>
    /// <param name="listGuids">List of object GUIDs to get metadata for.</param>
    /// <param name="metadataId">Runtime ID of metadata.</param>
    /// <param name="listValues">Metadata values.</param>
    /// <returns><c>true</c> if there was at least one value found.</returns>
    bool GetMetadataValueFor(IList<Guid> listGuids,
                             ref IList<Double?> listValues,
                             Int64 metadataId);

    /// <summary>
    /// Fetches a BLOB triple or simple ResourceTypeValue.Data container from the sandbox.
    /// </summary>
    /// <param name="objReader">Reader for the object resource.</param>
    /// <param name="guid">GUID of object.</param>
    void GetBlob(IObjectReader objReader,
                 Guid guid);

    /// <summary>
    /// Fetches BLOB containers of a certain type from the sandbox.
    /// </summary>
    /// <param name="objReader">Reader for the object resource.</param>
    /// <param name="guid">GUID of object.</param>
    /// <param name="blobResType">Type of BLOB container to fetch.</param>
    void GetBlob(IObjectReader objReader,
                 Guid guid,
                 BlobResourceType blobResType);

    /// <summary>
    /// Adds an object (one BLOB) to the repository.
    /// </summary>
    /// <param name="resType">Repository type of BLOB container.</param>
    /// <param name="writer">Writer object for BLOB.</param>
    /// <param name="metadata">Metadata of BLOB container.</param>
    /// <param name="relations">Relations of object to other objects.</param>
    /// <returns>GUID of created object.</returns>
    /// <exception cref="BellaVia.Exceptions.CouldNotCreateNewBlobResourceException">
    /// Thrown if BLOB file could not be written.
    /// </exception>
    Guid AddObject(ObjectResourceType resType,
                   IObjectWriter writer,
                   IMetadata metadata,
                   IEnumerable<GuidRelation> relations);

    /// <summary>
    /// Adds an object (multiple BLOBs) to the repository.
    /// </summary>
    /// <param name="resType">Repository type of BLOB container.</param>
    /// <param name="blobResTypeBlobPairs">ResourceType/BLOB writer pairs.</param>
    /// <param name="metadata">Metadata of BLOB container.</param>
    /// <param name="relations">Relations of object to other objects.</param>
    /// <returns>GUID of created object.</returns>
    Guid AddObject(ObjectResourceType resType,
                   IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> blobResTypeBlobPairs,
                   IMetadata metadata,
                   IEnumerable<GuidRelation> relations);

    /// <summary>
    /// Adds an object (one BLOB) to the repository using a defined GUID.
    /// </summary>
    /// <param name="objectGuid">GUID of object to be created.</param>
    /// <param name="resType">Repository type of BLOB container.</param>
    /// <param name="writer">Writer object for BLOB.</param>
    /// <param name="metadata">Metadata of BLOB container.</param>
    /// <param name="relations">Relations of object to other objects.</param>
    /// <returns>GUID of created object.</returns>
    /// <exception cref="BellaVia.Exceptions.CouldNotCreateNewBlobResourceException">
    /// Thrown if BLOB file could not be written.
    /// </exception>
    Guid AddObject(Guid objectGuid,
                   ObjectResourceType resType,
                   IObjectWriter writer,
                   IMetadata metadata,
                   IEnumerable<GuidRelation> relations);

    /// <summary>
    /// Adds an object (multiple BLOBs) to the repository using a defined GUID.
    /// </summary>
    /// <param name="objectGuid">GUID of object to be created.</param>
    /// <param name="resType">Repository type of BLOB container.</param>
    /// <param name="blobResTypeBlobPairs">ResourceType/BLOB writer pairs.</param>
    /// <param name="metadata">Metadata of BLOB container.</param>
    /// <param name="relations">Relations of object to other objects.</param>
    /// <returns>GUID of created object.</returns>
    /// <exception cref="BellaVia.Exceptions.CouldNotCreateNewBlobResourceException">
    /// Thrown if BLOB file could not be written.
    /// </exception>
    Guid AddObject(Guid objectGuid,
                   ObjectResourceType resType,
                   IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> blobResTypeBlobPairs,
                   IMetadata metadata,
                   IEnumerable<GuidRelation> relations);

    /// <summary>
    /// Starts a transaction.
    /// </summary>
    void StartTransaction();

    /// <summary>
    /// Commits the transaction.
    /// </summary>
    void CommitTransaction();

    /// <summary>
    /// Rolls back a transaction.
    /// </summary>
    void RollbackTransaction();

    /// <summary>
    /// Returns whether or not this sandbox has a checkpoint or not.
    /// </summary>
    bool HasCheckpoint { get; }

    /// <summary>
    /// Convert a sandbox to a final one without the chance to edit it any further.
    /// </summary>
    void CheckpointSandbox();

    /// <summary>
    /// Gets the GUIDs of all parent sandboxes.
    /// </summary>
    /// <returns>List of parent sandbox GUIDs.</returns>
    IList<Guid> GetParentSandboxes();

    /// <summary>
    /// Gets the GUIDs of all child sandboxes.
    /// </summary>
    /// <returns>List of child sandbox GUIDs.</returns>
    IList<Guid> GetChildSandboxes();

    /// <summary>
    /// Checks whether or not a given object has parents of a given relation type.
    /// </summary>
    /// <param name="guid">Object to check.</param>
    /// <param name="relationType">Relation type of parents.</param>
    /// <returns><c>true</c> if the object has parents.</returns>
    bool HasParentObjects(Guid guid, RelationTypeValue relationType);

    /// <summary>
    /// Returns a list of GUIDs for all parents for a given relation type.
    /// </summary>
    /// <param name="guid">GUID of object.</param>
    /// <param name="relationType">Relation type.</param>
    /// <returns>List of parent GUIDs.</returns>
    IList<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType);

    /// <summary>
    /// Returns a list of GUIDs for all parents for a given relation type and object resource type.
    /// </summary>
    /// <param name="guid">GUID of object.</param>
    /// <param name="relationType">Relation type.</param>
    /// <param name="objectType">Type of resource type.</param>
    /// <returns>List of parent GUIDs.</returns>
    IList<Guid> GetParentObjects(Guid guid, RelationTypeValue relationType, ObjectResourceType objectType);

    /// <summary>
    /// Checks whether or not a given object has children of a given relation type.
    /// </summary>
    /// <param name="guid">Object to check.</param>
    /// <param name="relationType">Relation type of children.</param>
    /// <returns><c>true</c> if the object has children.</returns>
    bool HasChildObjects(Guid guid, RelationTypeValue relationType);

    /// <summary>
    /// Returns a list of GUIDs for all children for a given relation type.
    /// </summary>
    /// <param name="guid">GUID of object.</param>
    /// <param name="relationType">Relation type.</param>
    /// <returns>List of children GUIDs.</returns>
    IList<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType);

    /// <summary>
    /// Returns a list of GUIDs for all children for a given relation type and a given object type.
    /// </summary>
    /// <param name="guid">GUID of object.</param>
    /// <param name="relationType">Relation type.</param>
    /// <param name="objectType">Type of resource type.</param>
    /// <returns>List of children GUIDs.</returns>
    IList<Guid> GetChildObjects(Guid guid, RelationTypeValue relationType, ObjectResourceType objectType);

    /// <summary>
    /// Removes an object.
    /// </summary>
    /// <param name="guid">Object to remove.</param>
    void RemoveObject(Guid guid);

    /// <summary>
    /// Removes a list of objects.
    /// </summary>
    /// <param name="guids">GUIDs of objects to remove.</param>
    void RemoveObjects(IList<Guid> guids);

    /// <summary>
    /// Removes a list of objects *WITHOUT* running any security checks.
    /// </summary>
    /// <param name="guids">GUIDs of objects to remove.</param>
    void RemoveObjectsNoSecurityChecks(IList<Guid> guids);

    /// <summary>
    /// Removes an object and all of its children.
    /// </summary>
    /// <param name="guid">Object to remove.</param>
    void RemoveObjectAndChildObjects(Guid guid);

    /// <summary>
    /// Performs a shrink if needed and possible.
    /// </summary>
    void Shrink();
}

/// <summary>
/// Factory interface for project metadata objects.
/// </summary>
public interface IProjectMetadataFactory {
    /// <summary>
    /// Creates a new IProjectMetadata object.
    /// </summary>
    /// <returns>IProjectMetadata object.</returns>
    IProjectMetadata Create();

    /// <summary>
    /// Creates a new IProjectMetadata object loaded from a stream.
    /// </summary>
    /// <param name="source">Source stream to read project metadata from.</param>
    /// <returns>IProjectMetadata object.</returns>
    IProjectMetadata CreateFromStream(Stream source);
}

/// <summary>
/// Format description file for a project.
/// </summary>
public interface IProjectMetadata {
    /// <summary>
    /// Serializes the project description into a stream.
    /// </summary>
    /// <param name="destination">Stream object to serialize to.</param>
    void Serialize(Stream destination);

    /// <summary>
    /// Sets all integer entries of the project description.
    /// </summary>
    /// <param name="entries">Dictionary with attribute/value/displayattribute pairs.</param>
    void Set(IDictionary<string, KeyValuePair<string, Int32>> entries);

    /// <summary>
    /// Sets all string entries of the project description.
    /// </summary>
    /// <param name="entries">Dictionary with attribute/value/displayattribute pairs.</param>
    void Set(IDictionary<string, KeyValuePair<string, string>> entries);

    /// <summary>
    /// Sets all double entries of the project description.
    /// </summary>
    /// <param name="entries">Dictionary with attribute/value/displayattribute pairs.</param>
    void Set(IDictionary<string, KeyValuePair<string, Double>> entries);


    /// <summary>
    /// Returns a list with all integer entries of the project description.
    /// </summary>
    IDictionary<string, KeyValuePair<string, Int32>> IntEntries { get; }

    /// <summary>
    /// Returns a list with all string entries of the project description.
    /// </summary>
    IDictionary<string, KeyValuePair<string, string>> StringEntries { get; }

    /// <summary>
    /// Returns a list with all double entries of the project description.
    /// </summary>
    IDictionary<string, KeyValuePair<string, Double>> DoubleEntries { get; }
}

/// <summary>
/// Interface for object readers.
/// </summary>
public interface IObjectReader {
    /// <summary>
    /// Reads the stream.
    /// </summary>
    /// <param name="readStream">Source stream.</param>
    void Read(Stream readStream);
}

/// <summary>
/// Interface for object writers.
/// </summary>
public interface IObjectWriter {
    /// <summary>
    /// Writes the stream.
    /// </summary>
    /// <param name="writeStream">Destination stream.</param>
    void Write(Stream writeStream);
}

/// <summary>
/// Deletion information object interface.
/// </summary>
public interface IDeleteSandboxInfo {
    /// <summary>
    /// Returns whether or not the object is still writable or not.
    /// The user should make the object only readable after the information was
    /// filled into the project database.
    /// </summary>
    /// <returns><c>true</c> if the object is still writable.</returns>
    bool IsWritable();

    /// <summary>
    /// Makes the object read-only.
    /// </summary>
    void MakeReadOnly();

    /// <summary>
    /// Gets and sets the user.
    /// </summary>
    String User { get; set; }

    /// <summary>
    /// Gets the date.
    /// </summary>
    String Date { get; }

    /// <summary>
    /// Gets and sets the deletion reason.
    /// </summary>
    String Reason { get; set; }
}

/// <summary>
/// Deletion information object factory interface.
/// </summary>
public interface IDeleteSandboxInfoFactory {
    /// <summary>
    /// Creates a new empty sandbox deletion information object.
    /// </summary>
    /// <returns>New deletion information object.</returns>
    IDeleteSandboxInfo Create();
}

} // namespace BellaVia.Storage
