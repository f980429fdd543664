using System;
using System.Collections.Generic;
using BellaVia.Data;

namespace BellaVia.Storage
{
    /// <summary>
    /// Provides access to the sandbox informations of a sandbox in the project database
    /// </summary>
    public interface ISandboxInfoInProjectDatabase : IDisposable
    {
        /// <summary>
        /// Performs the following query:
        /// select * from MetaLoc where GUID1 = {0} and GUID2 = {1};
        /// </summary>
        /// <returns>A deserialized metadata of a sandbox guid.</returns>
        IMetadata GetSandboxMetadata(Guid sandboxGuid);

        /// <summary>
        /// Performs the following query:
        ///
        /// select Type from SandboxInfo where GUID1 = {0} and GUID2 = {1};
        /// </summary>
        /// <returns>Returns the sandbox type for a given guid.</returns>
        SandboxTypeValue GetSandboxType(Guid sandboxGuid);

        /// <summary>
        /// Performs the following query:
        ///
        /// select DateTimeCheckout from SandboxInfo where GUID1 = {0} and GUID2 = {1};
        /// 
        /// </summary>
        /// <returns>Is the DateTimeCheckout of the requested sandbox empty?</returns>
        bool SandboxHasCheckpoint(Guid sandboxGuid);

        /// <summary>
        /// Performs the following query:
        ///
        /// select Guid3 from SandboxParent where GUID1 = {0} and GUID2 = {1};
        /// 
        /// </summary>
        /// <returns>Returns a list of parent sandboxes.</returns>
        List<Guid> GetParentSandboxes(Guid sandboxGuid);

        /// <summary>
        /// Performs the following query:
        ///
        /// select GUID1, GUID2 from SandboxParent where Guid3 = {0} and GUID1 <> Guid3;
        /// 
        /// </summary>
        /// <returns>Returns a list of child sandboxes.</returns>
        List<Guid> GetChildSandboxes(Guid sandboxGuid);

        /// <summary>
        /// Performs the following query:
        ///
        /// update SandboxInfo set DateTimeCheckout = {0} where GUID1 = {1} and GUID2 = {2};
        /// </summary>
        /// <param name="sandboxGuid">Updates that sandbox to now</param>
        void UpdateCheckpointSandbox(Guid sandboxGuid);
    }
}
