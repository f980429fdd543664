using System;
using System.Collections.Generic;
using BellaVia.Data;

namespace BellaVia.Storage
{
    /// <summary>
    /// Communication with the database handler
    /// </summary>
    public interface ISProjectDatabase : IDisposable
    {
        /// <summary>
        /// Performs the following Query:
        /// create table ProjectInfo
        ///     (
        ///     ID integer primary key,
        ///     GUID1 integer NOT NULL,
        ///     GUID2 integer NOT NULL
        ///     );
        /// </summary>
        void CreateTablesV1();

        /// <summary>
        /// Performs the following Query:
        /// create table MetaStrings
        ///     (
        ///     ID integer primary key,
        ///     ShortText TEXT,
        ///     FullText TEXT
        ///     );
        ///
        /// slows down insert: create index IDGUID21 on MetaLoc(GUID2, GUID1);
        /// create index IDGUID11 on MetaLoc(GUID1, D);
        /// create index IDGUID12 on MetaLoc(GUID1, D21, D22);
        /// create index IDGUID101 on MetaLoc(GUID10, D11);
        /// create index IDGUID102 on MetaLoc(GUID10, D21, D22);
        /// create index IDGUID21 on MetaLoc(GUID20, D11);
        /// create index IDGUID22 on MetaLoc(GUID20, D21, D22);
        /// create index IDGUID301 on MetaLoc(GUID30, D11);
        /// create index IDGUID302 on MetaLoc(GUID30, D21, D22);
        /// create table MetaLoc
        ///     (
        ///     GUID1 integer NOT NULL PRIMARY KEY,
        ///     GUID2 integer NOT NULL,
        ///     MetaType integer NOT NULL,
        ///     D11 integer,
        ///     D21 integer,
        ///     D22 integer,
        ///     D3 BLOB
        ///   );
        ///
        /// </summary>
        void CreateTablesV2();

        /// <summary>
        /// Start a transaction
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
        /// Tries to find the project guid.
        /// </summary>
        /// <returns>Returns the project guid</returns>
        Guid GetProjectGuid();

        /// <summary>
        /// Inserts the project guid in the database
        /// </summary>
        /// <param name="projectGuid">The project guid</param>
        void InsertProjectGuid(Guid projectGuid);

        /// <summary>
        /// Tries to read the project database version
        /// </summary>
        /// <returns>Returns the project database version. Returns 1 if none was explicitly stored.</returns>
        int GetProjectDbVersion();

        /// <summary>
        /// Performs the following Query:
        /// select ID, ShortText, FullText from MetaStrings;
        /// </summary>
        Dictionary<long, KeyValuePair<string, string>> GetAllMetadataStrings();

        /// <summary>
        /// Performs the following Query:
        /// select * from MetaLoc where GUID1 = guid;
        /// </summary>
        /// <param name="guid">The guid to look up</param>
        /// <returns>A metadata object that contains all metadata variables of the given guid.</returns>
        IMetadata GetMetadata(Guid guid);

        /// <summary>
        /// Add a metadata at the given guid
        /// </summary>
        /// <param name="guid">guid of the object</param>
        /// <param name="metadata">the metadata object to serialize</param>
        void AddMetadata(Guid guid, IMetadata metadata);

        /// <summary>
        /// Performs the following query:
        ///
        /// select ID from MetaStrings where ShortText == permanantName;
        /// 
        /// Only, if it found any rows, metaId is set to the first ID, and the method returns
        /// true. Otherwise, false is returned.
        /// 
        /// </summary>
        /// <returns>try to find the metaId corresponding to the permanentName</returns>
        bool HasMetadataId(out long metadataId, string permanentName);

        /// <summary>
        /// Performs the following query:
        /// insert into MetaStrings(ShortText, FullText) values (?, ?);
        /// </summary>
        /// <param name="permanentName">The persistent name of the meta data</param>
        /// <param name="displayName">The name for the user interface</param>
        void InsertMetadataId(string permanentName, string displayName);

        /// <summary>
        /// Performs the following Query:
        /// select GUID1 from Sandboxes where Type == "{0}";
        /// </summary>
        /// <returns>the root sandbox guid</returns>
        List<Guid> GetRootSandboxes();

        /// <summary>
        /// Performs the following Query:
        ///
        /// select * from SandboxInfo;
        /// </summary>
        /// <returns>All sandbox guids, known in this project.</returns>
        List<Guid> GetSandboxes();

        /// <summary>
        /// Returns the sandboxes whose string metadata of the given permanent name has the given value.
        /// </summary>
        List<Guid> GetSandboxes(string metaInfoName, string metaInfoValue);

        /// <summary>
        /// Performs the following query:
        ///
        /// select Guid1, Guid2, Guid3 from SandboxParent where Guid1 == guidvalue or Guid2 == guidvalue;
        /// 
        /// </summary>
        /// <returns>A dictionary with all sandboxes and their parent sandboxes as its values</returns>
        Dictionary<Guid, IList<Guid>> GetSandboxesWithParents();

        /// <summary>
        /// Performs the following Query:
        ///
        /// select GUID1, DataSource.Guid from SandboxInfo JOIN DataSource using(DataType) where GUID1 == ? or GUID2 == ?;;
        /// </summary>
        /// <returns>A dictionary with all sandboxes and their data sources as its values</returns>
        IDictionary<Guid, long> GetSandboxesAndDataSources();

        /// <summary>
        /// Performs the following Query:
        ///
        /// select DataType from SandboxInfo where Guid1 == ? or Guid2 == ?;
        /// If only one row is returned, dataSourceId is set to DataType and the method returns true.
        /// Otherwise it returns false;
        /// </summary>
        /// <param name="dataSourceId">The datasource guid of the sandbox</param>
        /// <param name="sandboxGuid">The sands box guid for which the datasource guid should be returned.</param>
        /// <returns>false if the source typeGuid was not found or too much typeGuids where returned.</returns>
        bool GetDataSourceIdForSandbox(out long dataSourceId, Guid sandboxGuid);

        ///<summary>
        /// Gets all deleted sandboxes.
        ///</summary>
        ///<param name="deleteInfoFactory">Factory for creating the delete sandbox info objects.</param>
        ///<returns>Returns a dictionary of guids for deleted sandboxes and their delete sandbox info object.</returns>
        IDictionary<Guid, IDeleteSandboxInfo> GetDeletedSandboxes(IDeleteSandboxInfoFactoryInternal deleteInfoFactory);

        /// <summary>
        /// Performs the following query:
        ///
        /// INSERT INTO SandboxInfo(GUID1, GUID2, Type, DataType, DateTimeCheckout)
        ///                                    values (?, ?, ?, ?, ?);
        /// </summary>
        /// <param name="sandboxGuid">The guid of the sandbox which should be added</param>
        /// <param name="sandboxType">The type of the sandbox (checkout or checkpoint)</param>
        void InsertSandboxInfo(Guid sandboxGuid, SandboxTypeValue sandboxType);

        ///<summary>
        /// Performs the following query:
        ///
        /// insert into SandboxParent (Guid1, Guid2, Guid3)
        ///     values(?, ?, ?);
        ///</summary>
        ///<param name="guidA">The first part of the sandboxguid for which this parent should be added</param>
        ///<param name="guidB">the second part of the sandboxguid for which this parent should be added</param>
        ///<param name="parentGuid">The guid of the parent</param>
        void AddSandboxParent(long guidA, long guidB, Guid parentGuid);

        /// <summary>
        /// Performs the following query:
        ///
        /// delete from SandboxParent where GUID1 == ? or GUID2 == ?;
        /// </summary>
        /// <param name="sandbox">The sandbox for which all references from the parents should be removed</param>
        void RemoveAllReferencesToSandbox(Guid sandbox);

        ///<summary>
        /// Performs the following query:
        ///
        /// insert into DeletedInfo (GUID1, GUID2, DateTime)
        ///     values(?, ?, ?);
        ///</summary>
        ///<param name="sandboxGuid">The guid of the deleted sandbox.</param>
        ///<param name="deleteInfo">Data about the sandbox deletion.</param>
        void MarkSandboxDeleted(Guid sandboxGuid, IDeleteSandboxInfo deleteInfo);

        /// <summary>
        /// Performs the following query:
        ///
        /// select ID from DataSource where Name = ? and BackendDescription = ? and LoaderGuid = ?;
        /// 
        /// </summary>
        /// <returns>Returns the id of the datasource if found.</returns>
        bool HasDataSource(out long dataSourceId, IDataSource datasource);

        /// <summary>
        /// Performs the following query: 
        ///
        /// select DataSourceInfo, Name, BackendDescription, LoaderGuid from DataSource where ID = ?;
        ///
        /// </summary>
        /// <returns>Returns the IDataSource for the given ID.</returns>
        IDataSource GetDataSource(long dataSourceId);

        /// <summary>
        /// Performs the following Query:
        ///
        /// insert into DataSource (Name, BackendDescription, LoaderGuid, DataSourceInfo) values (?, ?, ?, ?)
        /// or
        /// insert into DataSource (Name, BackendDescription, LoaderGuid, DataSourceInfo)
        ///   select ?, ?, ?, ?
        ///   except
        ///   select ?, ?, ?, ?;
        /// </summary>
        void InsertDataSource(IDataSource datasource);

        /// <summary>
        /// Performs the following query:
        ///
        /// delete from SandboxDatasource where SandboxGuid1 = ?, SandboxGuid2 = ?;
        /// 
        /// and inserts
        /// 
        /// insert into SandboxDatasource (SandboxGuid1, SandboxGuid2, DataSourceId) values(?, ?, ?);
        /// </summary>
        void InsertSandboxDatasource(Guid sandboxGuid, long dataSourceId);

        /// <summary>
        /// Performs the following query:
        /// "select SandboxGuid from TipSandboxes where Identification = ?;
        /// </summary>
        /// <returns>Returns the guid of the sandbox</returns>
        Guid GetTipSandbox(string identification);

        /// <summary>
        /// Performs the following query:
        /// "select SandboxGuid from TipSandboxes where Identification = ?;
        /// </summary>
        /// <returns>Returns true if sandboxguid was found</returns>
        bool HasTipSandbox(string identification);

        /// <summary>
        /// Performs the following query:
        /// select * from TipSandboxes;
        /// </summary>
        /// <returns>Identification v Guid</returns>
        IDictionary<string, Guid> RetrieveAllTipSandboxes();

        /// <summary>
        /// Performs the following queries:
        /// delete from TipSandboxes where Identification = ?;
        /// insert into TipSandboxes (Identification, SandboxGuid) values(?, ?);
        /// </summary>
        void SetTipSandbox(string identification, Guid sandboxGuid);
    }
}
