using System;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// HashableStream reserved hash ID:s and names.
    /// </summary>
    public sealed class HashableStream_HashID
    {
        /// <summary>
        /// Construct a new instance.
        /// Intentionally not available.
        /// </summary>
        private HashableStream_HashID()
        {
        }
        /// <summary>
        /// Gets the Guid for the MD5 hash algorithm.
        /// </summary>
        public static Guid HashID_MD5
        {
            get
            {
                // These identifiers are what saved data refers to, so changing one would stop
                // existing files from matching their algorithm.
                return m_HashID_MD5;
            }
        }
        /// <summary>
        /// Gets the description ("MD5") for the MD5 hash algorithm.
        /// </summary>
        public static string HashDesc_MD5
        {
            get
            {
                // The description is plain text for display; identification goes through the Guid.
                return m_HashDesc_MD5;
            }
        }
        /// <summary>
        /// The Guid for the MD5 hash algoritm.
        /// </summary>
        private static Guid m_HashID_MD5 = new Guid("48D95395-3E38-44A5-8B0C-0250B1831F85");
        /// <summary>
        /// Description of MD5 (="MD5").
        /// </summary>
        private static string m_HashDesc_MD5 = "MD5";

        /// <summary>
        /// Gets the Guid for the SHA1 hash algorithm.
        /// </summary>
        public static Guid HashID_SHA1
        {
            get
            {
                // Each algorithm has its own fixed Guid; no two may be the same, or loaders could
                // not tell the algorithms apart.
                return m_HashID_SHA1;
            }
        }
        /// <summary>
        /// Gets the description ("SHA1") for the SHA1 hash algorithm.
        /// </summary>
        public static string HashDesc_SHA1
        {
            get
            {
                return m_HashDesc_SHA1;
            }
        }
        /// <summary>
        /// The Guid for the SHA1 hash algoritm.
        /// </summary>
        private static Guid m_HashID_SHA1 = new Guid("6CD3E18D-8E49-4101-BD81-27CBA6C27FBD");
        /// <summary>
        /// Description of SHA1 (="SHA1").
        /// </summary>
        private static string m_HashDesc_SHA1 = "SHA1";

        /// <summary>
        /// Gets the Guid for the CRC32 hash algoritm.
        /// </summary>
        public static Guid HashID_CRC32
        {
            get
            {
                // Returned by HashableStreamFactoryCRC32.HashAlgorithmIdentifier, so this value
                // and that factory must stay in step.
                return m_HashID_CRC32;
            }
        }
        /// <summary>
        /// Gets the description ("CRC32") for the CRC32 hash algorithm.
        /// </summary>
        public static string HashDesc_CRC32
        {
            get
            {
                return m_HashDesc_CRC32;
            }
        }
        /// <summary>
        /// The Guid for the CRC32 hash algoritm.
        /// </summary>
        private static Guid m_HashID_CRC32 = new Guid("14F64CA1-3AC3-465B-B703-919D96ACF156");
        /// <summary>
        /// Description of CRC32 (="CRC32").
        /// </summary>
        private static string m_HashDesc_CRC32 = "CRC32";


        /// <summary>
        /// Gets the Guid for the NOP hash algoritm.
        /// </summary>
        public static Guid HashID_NOP
        {
            get
            {
                // A separate identifier is kept for the NOP entry so it is never taken for a real
                // digest.
                return m_HashID_NOP;
            }
        }
        /// <summary>
        /// Gets the description ("NOP") for the NOP algorithm.
        /// </summary>
        public static string HashDesc_NOP
        {
            get
            {
                // Like the others, the text is for display only and is not used to match
                // algorithms.
                return m_HashDesc_NOP;
            }
        }
        /// <summary>
        /// The Guid for the NOP hash algoritm.
        /// </summary>
        private static Guid m_HashID_NOP = new Guid("7EF682C8-4E91-4343-9FE8-16D876A42202");
        /// <summary>
        /// Description of NOP (="NOP").
        /// </summary>
        private static string m_HashDesc_NOP = "NOP";
    }
}
