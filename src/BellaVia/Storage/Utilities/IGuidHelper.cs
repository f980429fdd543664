using System;

namespace BellaVia.Storage.Utilities
{
    ///<summary>
    /// Returns a guid by combining two integers
    ///</summary>
    public interface IGuidHelper
    {
        /// <summary>
        /// Converts a GUID to guidA and guidB
        /// </summary>
        /// <param name="guidA">The first part of the guid (0-7. byte)... </param>
        /// <param name="guidB">The second part of the guid (8-15. byte)</param>
        /// <param name="guid">The source guid</param>
        void GuidToInt(out long guidA, out long guidB, Guid guid);

        /// <summary>
        /// Converts int guids to guids
        /// </summary>
        /// <param name="guidA">The first part of the guid (0-7. byte)</param>
        /// <param name="guidB">The second part of the guid (8-15. byte)</param>
        /// <returns>Returns the equal guid</returns>
        Guid IntToGuid(long guidA, long guidB);

    }
}
