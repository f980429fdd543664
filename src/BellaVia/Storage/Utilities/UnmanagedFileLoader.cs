using System;
using System.IO;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Opens files without throwing when they cannot be opened.
    /// </summary>
    public static class UnmanagedFileLoader
    {
        /// <summary>
        /// Opens a file stream.
        /// </summary>
        /// <returns>True if the file was opened; otherwise false and <paramref name="fileStream"/> is null.</returns>
        public static bool GetFileStreamNoThrow(out FileStream fileStream, string fileName, FileMode mode, FileAccess access, FileShare share)
        {
            try
            {
                fileStream = new FileStream(fileName, mode, access, share);
                return true;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            fileStream = null;
            return false;
        }
    }
}
