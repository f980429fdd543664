/*
 * Fixed-size 24-byte header that precedes each entry: the format, a reserved value and the object
 * and blob resource types as four 16-bit values, then the object GUID. Serialize starts the
 * writer's hash before the first field and starts length calculation after the last one, and
 * Deserialize does the same on the reader.
 */
using System;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    public struct EntryHeader : IContainerEntry
    {

        private readonly EntryHeaderFormat m_e16Format;
        private readonly ushort m_ui16Reserve;
        private readonly ObjectResourceType m_ObjectResType;
        private readonly BlobResourceType m_BlobResType;
        private readonly Guid m_ObjectGuid;

        /// <summary>
        /// New headers always carry format 1 and a zero reserved value.
        /// </summary>
        public EntryHeader(ObjectResourceType objectResType, BlobResourceType blobResType, Guid objectGuid)
        {
            m_e16Format = EntryHeaderFormat.ENTRY_HEADER_FORMAT_1;
            m_ui16Reserve = 0;
            m_ObjectResType = objectResType;
            m_BlobResType = blobResType;
            m_ObjectGuid = objectGuid;
        }

        /// <summary>
        /// Reads fields in the order Serialize writes them; a format other than
        /// ENTRY_HEADER_FORMAT_1 throws InvalidDataException before any further field is read.
        /// </summary>
        private EntryHeader(HashableBinaryReader reader)
        {
            m_e16Format = (EntryHeaderFormat)reader.ReadUInt16();

            ReadWriteUtilities.VerifyFormatAndThrow<UInt16>((UInt16)m_e16Format,
                                                           (UInt16)EntryHeaderFormat.ENTRY_HEADER_FORMAT_1);

            m_ui16Reserve = reader.ReadUInt16();

            m_ObjectResType = new ObjectResourceType((ResourceTypeValue)reader.ReadUInt16());
            m_BlobResType = new BlobResourceType((ResourceTypeValue)reader.ReadUInt16());

            m_ObjectGuid = new Guid(reader.ReadBytes(ReadWriteUtilities.BinaryGuidSize));
        }

        /// <summary>
        /// The hash covers the header bytes, and length calculation begins where the header ends,
        /// so a later StopLengthCalculation measures only what follows the header.
        /// </summary>
        public static EntryHeader Deserialize(HashableBinaryReader reader)
        {
            reader.StartHash();
            var header = new EntryHeader(reader);
            reader.StartLengthCalculation();
            return header;
        }

        public ObjectResourceType ObjectResType
        { get { return m_ObjectResType; } }

        public BlobResourceType BlobResType
        { get { return m_BlobResType; } }

        public Guid ObjectGuid
        { get { return m_ObjectGuid; } }

        public EntryHeaderFormat Format
        { get { return m_e16Format; } }

        /// <summary>
        /// 2 + 2 + 2 + 2 bytes plus a 16-byte GUID gives 24 for every header.
        /// </summary>
        public int BinarySize
        { get { return ReadWriteUtilities.EntryHeaderSize; } }

        public void Serialize(HashableBinaryWriter writer)
        {
            writer.StartHash();
            writer.Write((UInt16)m_e16Format);
            writer.Write(m_ui16Reserve);
            writer.Write(m_ObjectResType.Value);
            writer.Write(m_BlobResType.Value);
            writer.Write(m_ObjectGuid.ToByteArray());

            writer.StartLengthCalculation();
        }
    }
}
