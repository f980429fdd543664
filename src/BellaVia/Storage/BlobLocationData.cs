using System;
using BellaVia.Storage.Properties;

namespace BellaVia.Storage
{
    /// <summary>
    /// Contains the blob location.
    /// </summary>
    public struct BlobLocationData : IEquatable<BlobLocationData>
    {
        /// <summary>
        /// Identifies the stream holding the blob; the offset and size are positions within that
        /// stream.
        /// </summary>
        private uint m_ui32StreamID;
        private long m_ui64Offset;
        private long m_ui64BlobSize;
        private byte[] m_Checksum;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlobLocationData"/> struct.
        /// </summary>
        /// <param name="streamID">The stream ID.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="blobSize">Size of the blob.</param>
        /// <param name="checksum">The checksum.</param>
        public BlobLocationData(uint streamID, long offset, long blobSize, byte[] checksum)
        {
            m_ui32StreamID = streamID;
            m_ui64Offset = offset;
            m_ui64BlobSize = blobSize;
            // The array is kept by reference, so later changes to the caller's array show through
            // Checksum.
            m_Checksum = checksum;
        }

        /// <summary>
        /// Returns the stream id
        /// </summary>
        public uint StreamID
        {
            get
            {
                return m_ui32StreamID;
            }
        }

        /// <summary>
        /// Returns the offset
        /// </summary>
        public long Offset
        {
            get
            {
                return m_ui64Offset;
            }
        }

        /// <summary>
        /// Returns the blob size
        /// </summary>
        public long BlobSize
        {
            get
            {
                return m_ui64BlobSize;
            }
        }

        /// <summary>
        /// Returns the checksum
        /// </summary>
        public byte[] Checksum
        {
            get
            {
                return m_Checksum;
            }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// True if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(BlobLocationData other)
        {
            // The checksum is compared by content, not by reference.
            return m_ui32StreamID == other.m_ui32StreamID && m_ui64Offset == other.m_ui64Offset && m_ui64BlobSize == other.m_ui64BlobSize && ChecksumValueEqual(m_Checksum, other.m_Checksum);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // GetType already matched above, so this unboxing cast cannot fail.
            return Equals((BlobLocationData)obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// Always thrown.
        /// 
        /// Because for hash function we need the checksum, a location object can not be hashed without the checksum.
        /// </exception>
        public override int GetHashCode()
        {
            // Always throws, so this struct cannot be a key in hash-based collections.
            throw new NotSupportedException(string.Format(Resources.ResII_TypeNotSupportedForHashContainer, GetType().Name));
        }

        private static bool ChecksumValueEqual(byte[] lhs, byte[] rhs)
        {
            // Covers both the same array and both being null, which count as equal.
            if (lhs == rhs)
            {
                return true;
            }

            // One null and one non-null, or arrays of different length, are never equal.
            if (lhs == null || rhs == null || lhs.Length != rhs.Length)
            {
                return false;
            }

            for (int i = 0; i < lhs.Length; i++)
            {
                if (lhs[i] != rhs[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
