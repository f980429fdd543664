using System;
using System.IO;
using System.Text;
using Common.Logging;
using BellaVia.Storage.Properties;
using System.Collections.Generic;

namespace BellaVia.Storage
{
	/// <summary>
	/// Not for API users.
	/// This class is in charge for creating and reading project cookies.
	/// </summary>
	public sealed class ProjectCookie
	{
        private ProjectCookie()
        {
        }

        /// <summary>
        /// Our logger
        /// </summary>
        private static readonly ILog m_Log = LogManager.GetLogger(typeof(ProjectCookie));

        /// <summary>
        /// Create and cookie file.
        /// </summary>
        /// <param name="projectDisplayName">The Display Name of the project, which is given by the user and displayed in UIs</param>
        /// <param name="displayDirectory">The directory (subdirectory tree) the cookie file will be placed in. (Only UI Hiearchy)</param>
        /// <param name="projectGuid">The Guid of the project we want to create a cookile for.</param>
        /// <param name="metadata">Internal project cookie metadata.</param>
        /// <param name="hierarchy">The user hierarchy we describe (SampleA\SampleB\SampleC)</param>
        public static void CreateCookie(string projectDisplayName, string displayDirectory, Guid projectGuid, 
            IProjectMetadata metadata, IEnumerable<string> hierarchy)
        {
            // An empty hierarchy leaves hierarchyPath empty, so the cookie goes straight into
            // displayDirectory. A rooted element makes Path.Combine discard what came before it.
            string hierarchyPath = "";
            foreach (string sub in hierarchy)
            {
                hierarchyPath = Path.Combine(hierarchyPath, sub);
            }

            // combine paths
            displayDirectory = Path.Combine(displayDirectory, hierarchyPath);

            // Directory.CreateDirectory succeeds when the folder already exists. An IOException
            // here also covers a file that has the same name as the folder.
            try
            {
                // Do "nothing", if already exists, no problem
                Directory.CreateDirectory(displayDirectory);
            }
            catch (IOException e)
            {
                string msg = String.Format(Resources.ResCore_DirectoryReadonlyProjectExists, projectDisplayName, hierarchyPath);
                string logMsg = msg + "\n" + e.Message;
                m_Log.Error(logMsg);
                throw new ArgumentException(msg);
            }
 
			// create the full path and filename of the cookie
            string fullCookiePath = Path.Combine(displayDirectory, projectDisplayName);

            // Check if this file already existed, throw an exception in this case
            if (File.Exists(fullCookiePath))
            {
                string msg = String.Format(Resources.ResCore_ProjectAlreadyExists, projectDisplayName, hierarchyPath);
                m_Log.Error(msg);
                throw new ArgumentException(msg);
            }
            else
            {
                // CreateNew also guards against a file created after the Exists check, by throwing
                // IOException instead of overwriting it.
                using (FileStream fs = new FileStream(fullCookiePath, FileMode.CreateNew, FileAccess.Write))
                {
                    // The writer is never flushed. The Guid string stays ahead of the metadata
                    // only because the BinaryWriter writes straight to fs.
                    var writer = new BinaryWriter(fs);
                    // The Guid is written in "D" form with a length prefix; ReadCookie reads it
                    // back with ReadString.
                    writer.Write(projectGuid.ToString());
                    metadata.Serialize(fs);
                }
            }
        }

        /// <summary>
        /// This method reads a cookie from its disc-based storage.
        /// </summary>
        /// <param name="fileName">The full file name of the cookie.</param>
        /// <param name="projectMetadataFactory">The factory creating the metadata from the cookie's stream.</param>
        /// <param name="projectGuid">The Guid of the project read from the cookie.</param>
		/// <param name="metadata">Internal project cookie metadata.</param>
        public static void ReadCookie(string fileName, IProjectMetadataFactory projectMetadataFactory, out Guid projectGuid, out IProjectMetadata metadata)
        {
            if(null == projectMetadataFactory)
                throw new ArgumentNullException("projectMetadataFactory");

            if (!File.Exists(fileName))
            {
                var msg = String.Format(Resources.ResCore_FileNotExists, fileName);
                m_Log.Error(msg);
                throw new ArgumentException(msg);
            }

            using (FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // read first string
                using (BinaryReader r = new BinaryReader(f, new UTF8Encoding(), true))
                {
                    string projectGuidString = r.ReadString();
                    // The Guid constructor throws FormatException when the text is not a valid
                    // Guid.
                    projectGuid = new Guid(projectGuidString);
                }
                metadata = projectMetadataFactory.CreateFromStream(f);
            }
        }
	}
}
