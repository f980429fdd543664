using System;

namespace BellaVia.Storage
{
	/// <summary>
	/// This class contains some static information about how the code names 
	/// streams or projects on the file system.
	/// </summary>
	public sealed class NamingConvention
	{
        #region Contstructor

        /// <summary>
        /// A private constructor for this utility class
        /// </summary>
        private NamingConvention()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The primary extension for container files. Stream data is stored 
        /// in containers with this extension, which is the default extension for container files.
        /// </summary>
        public static string ExtensionContainer
        {
            get
            {
                return s_ExtensionContainer;
            }
        }
        /// <summary>
        /// Every container file name in this class ends in this suffix, so a name built here for a
        /// journal or backup container also ends in ".mcf"; telling them apart means checking the
        /// longer suffixes first.
        /// </summary>
        private static string s_ExtensionContainer = ".mcf";

        /// <summary>
        /// The extension for journaling containers
        /// </summary>
        public static string JournalExtensionContainer
        {
            get
            {
                return s_JournalExtensionContainer;
            }
        }
        /// <summary>
        /// Appended straight after the stream id, with no extra separator in front of it.
        /// </summary>
        private static string s_JournalExtensionContainer = "_journal.mcf";

        /// <summary>
        /// The extension for back up containers
        /// </summary>
        public static string BackupExtensionContainer
        {
            get
            {
                return s_BackupExtensionContainer;
            }
        }
        private static string s_BackupExtensionContainer = "_bak.mcf";

        /// <summary>
        /// The primary extension for index files. 
        /// The index file belongs to a container file and tells where a certain
        /// block of stream data has been stored in the container.
        /// </summary>
        public static string ExtensionIndex
        {
            get
            {
                return s_ExtensionIndex;
            }
        }
        /// <summary>
        /// Index names share the ".mcf" start, so "x.mcf_idx" does not end with ".mcf" but does
        /// contain it.
        /// </summary>
        private static string s_ExtensionIndex = ".mcf_idx";
        
        /// <summary>
        /// This is the underscore, a separator between GUID and stream id.
        /// </summary>
        public static string Underscore
        {
            get
            {
                return s_Underscore;
            }
        }
        private static string s_Underscore = "_";

        /// <summary>
        /// The file name of the project description file.
        /// </summary>
        public static string ProjectFileName
        {
            get
            {
                return s_ProjectFileName;
            }
        }
        /// <summary>
        /// Only this file name is defined here; nothing in these files combines it with a folder or
        /// adds an extension to it.
        /// </summary>
        private static string s_ProjectFileName = "Storage";

        #endregion

        #region Methods

        /// <summary>
        /// Use this method to create the name of a stream index file in a rigorous manner
        /// </summary>
        /// <param name="projectGuid">The project GUID</param>
        /// <param name="streamID">The ID of the stream within the project</param>
        /// <returns>The index file's name</returns>
        public static string GetStreamIndexName(Guid projectGuid, UInt32 streamID)
        {
            // The "D" format gives 36 characters with hyphens and no braces, and the id is written
            // in decimal, e.g. "…-000000000000_7.mcf_idx" for stream 7.
            return projectGuid.ToString("D") + s_Underscore + streamID.ToString() + s_ExtensionIndex;
        }

        /// <summary>
        /// Use this method to create the name of a stream container file in a rigorous manner
        /// </summary>
        /// <param name="projectGuid">The project GUID</param>
        /// <param name="streamID">The ID of the stream within the project</param>
        /// <returns>The container file's name</returns>
        public static string GetStreamContainerName(Guid projectGuid, UInt32 streamID)
        {
            // Same pattern as the index name, so the container and index for one stream differ
            // only in their extension.
            return projectGuid.ToString("D") + s_Underscore + streamID.ToString() + s_ExtensionContainer;
        }

        /// <summary>
        /// Use this method to create the name of a journal stream container file in a rigorous manner
        /// </summary>
        /// <param name="projectGuid">The project GUID</param>
        /// <param name="streamID">The ID of the stream within the project</param>
        /// <returns>The container file's name</returns>
        public static string GetJournalStreamContainerName(Guid projectGuid, UInt32 streamID)
        {
            // With a stream id of 12 this yields "<guid>_12_journal.mcf", so the id is followed by
            // two underscores' worth of separators in total.
            return projectGuid.ToString("D") + s_Underscore + streamID.ToString() + s_JournalExtensionContainer;
        }

        /// <summary>
        /// Use this method to create the name of a backup stream container file in a rigorous manner
        /// </summary>
        /// <param name="projectGuid">The project GUID</param>
        /// <param name="streamID">The ID of the stream within the project</param>
        /// <returns>The container file's name</returns>
        public static string GetBackupStreamContainerName(Guid projectGuid, UInt32 streamID)
        {
            // The ToString() of a UInt32 uses the current culture, but the result has only digits,
            // so names stay the same on every machine.
            return projectGuid.ToString("D") + s_Underscore + streamID.ToString() + s_BackupExtensionContainer;
        }

        #endregion
    }
}
