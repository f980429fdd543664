using System;
using BellaVia.Storage.Properties;

namespace BellaVia.Storage
{
    /// <summary>
    /// Contains the full blob location.
    /// </summary>
    public struct BlobLocationExData : IEquatable<BlobLocationExData>
    {
        /// <summary>
        /// Unlike BlobLocationData this carries the object guid and blob resource type instead of a
        /// stream id and checksum.
        /// </summary>
        private Guid m_Guid;
        private long m_BlobResType;
        private long m_ui64Offset;
        private long m_ui64BlobSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlobLocationExData"/> struct.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <param name="blobResType">The blob res type.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="blobSize">Size of the blob.</param>
        public BlobLocationExData(Guid guid, long blobResType, long offset, long blobSize)
        {
            m_Guid = guid;
            m_BlobResType = blobResType;
            m_ui64Offset = offset;
            m_ui64BlobSize = blobSize;
        }

        /// <summary>
        /// Returns the guid
        /// </summary>
        public Guid Guid
        {
            get
            {
                return m_Guid;
            }
        }

        /// <summary>
        /// Returns the blob res type
        /// </summary>
        public long BlobResType
        {
            get
            {
                return m_BlobResType;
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
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// True if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(BlobLocationExData other)
        {
            // All four fields must match; there is no checksum in this type.
            return m_Guid == other.m_Guid && m_BlobResType == other.m_BlobResType && m_ui64Offset == other.m_ui64Offset && m_ui64BlobSize == other.m_ui64BlobSize;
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
            // The exact type check means a boxed BlobLocationData or any other type never compares
            // equal.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((BlobLocationExData)obj);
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
            // Always throws, so this struct cannot be used as a key in a Dictionary or HashSet.
            throw new NotSupportedException(string.Format(Resources.ResII_TypeNotSupportedForHashContainer, GetType().Name));
        }
    }
}
