using System;
using System.Security.Cryptography;

namespace BellaVia.Storage.Utilities
 {
    /// <summary>
    /// Implementation of HashAlgorithm, 32 bits CRC32.
    /// </summary>
    internal class CRC_HashAlgorithm : HashAlgorithm
    {

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            // Empty blocks, such as the final block from StopHash, are skipped and leave the CRC
            // state unchanged.
            if (cbSize > 0)
            {
                this.m_Crc.Calculate(array, ibStart, cbSize);
            }
        }

        /// <summary>
        /// Finishing calculation of hash.
        /// </summary>
        protected override byte[] HashFinal()
        {
            // The four bytes come out in the machine's byte order, little-endian on common
            // hardware.
            return System.BitConverter.GetBytes(this.m_Crc.CrcValue);
        }

        /// <summary>
        /// Initializing the HashAlgorithm.
        /// </summary>
        public override void Initialize()
        {
            // Resets the CRC state so each StartHash begins a fresh checksum.
            this.m_Crc.Initialize();
        }

        /// <summary>
        /// CRC object used for calculation.
        /// </summary>
        private CRC32 m_Crc = new CRC32();
    }
}
