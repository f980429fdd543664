namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Standard reflected CRC-32 (polynomial 0xEDB88320), calculated block by block.
    /// </summary>
    internal class CRC32
    {
        /// <summary>
        /// Constructor, starts with a fresh checksum.
        /// </summary>
        public CRC32()
        {
            Initialize();
        }

        /// <summary>
        /// Resets the checksum.
        /// </summary>
        public void Initialize()
        {
            m_Crc = 0xFFFFFFFF;
        }

        /// <summary>
        /// Adds the given bytes to the checksum.
        /// </summary>
        public void Calculate(byte[] array, int start, int size)
        {
            for (int i = start; i < start + size; ++i)
            {
                m_Crc = s_Table[(m_Crc ^ array[i]) & 0xFF] ^ (m_Crc >> 8);
            }
        }

        /// <summary>
        /// The checksum of the bytes added so far.
        /// </summary>
        public uint CrcValue
        {
            get
            {
                return m_Crc ^ 0xFFFFFFFF;
            }
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; ++n)
            {
                uint c = n;
                for (int k = 0; k < 8; ++k)
                {
                    c = (0 != (c & 1)) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                table[n] = c;
            }
            return table;
        }

        private static readonly uint[] s_Table = CreateTable();
        private uint m_Crc;
    }
}
