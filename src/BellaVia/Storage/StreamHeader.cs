/*
 * Header of a container stream: format, version, container GUID, stream ID, build info, creation
 * time, checksum length and algorithm GUID, compressor GUID, and an int-to-string extension
 * dictionary. Serialize writes these in field order and the private reading constructor reads them
 * back in the same order, so the two must change together. BinarySize computes the encoded length
 * field by field. Deserialize uses a given header size to wait until enough bytes exist and then
 * skips any the parser left unread.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BellaVia.Storage
{
    public struct StreamHeader : IContainerEntry
    {

        private readonly ContainerFormat m_e32Format;
        private readonly ContainerVersion m_e32Version;
        private readonly Guid m_guidContainer;
        private readonly uint m_ui32StreamID;
        private readonly string m_strBuildInfo;
        private readonly string m_strISODateTime;
        private readonly int m_i32CSLength;
        private readonly Guid m_guidCS;
        private readonly Guid m_guidCompressor;
        private readonly Dictionary<int,string> m_dicReserve;

        /// <summary>
        /// Sets format and version to the current constants, stamps the local creation time in
        /// round-trip format, and starts with an empty extension dictionary.
        /// </summary>
        public StreamHeader(
            Guid guidContainer,
            uint streamID, string buildInfo,
            int csLength, Guid guidCS, Guid guidCompressor)
        {
            m_e32Format = ContainerFormat.CONTAINER_FORMAT;
            m_e32Version = ContainerVersion.CONTAINER_VERSION_1;
            m_guidContainer = guidContainer;
            m_ui32StreamID = streamID;
            m_strBuildInfo = buildInfo;
            m_strISODateTime = DateTime.Now.ToString("o"); // ISO 8601
            m_i32CSLength = csLength;
            m_guidCS = guidCS;
            m_guidCompressor = guidCompressor;
            m_dicReserve = new Dictionary<int, string>();
        }

        /// <summary>
        /// The format is checked before anything else is read, and a mismatch throws
        /// InvalidDataException; the two strings use BinaryReader's length prefix, matching the
        /// Write(string) calls in Serialize.
        /// </summary>
        private StreamHeader(BinaryReader reader) // throws exceptions
        {
            m_e32Format = (ContainerFormat)reader.ReadUInt32();
            ReadWriteUtilities.VerifyFormatAndThrow<UInt32>((UInt32)m_e32Format,
                                                            (UInt32)ContainerFormat.CONTAINER_FORMAT);

            m_e32Version = (ContainerVersion)reader.ReadUInt32();
            m_guidContainer = new Guid(reader.ReadBytes(ReadWriteUtilities.BinaryGuidSize));
            m_ui32StreamID = reader.ReadUInt32();
            m_strBuildInfo = reader.ReadString();   // read length-prefixed utf8
            m_strISODateTime = reader.ReadString(); // read length-prefixed utf8
            m_i32CSLength = reader.ReadInt32();
            m_guidCS = new Guid(reader.ReadBytes(ReadWriteUtilities.BinaryGuidSize));
            m_guidCompressor = new Guid(reader.ReadBytes(ReadWriteUtilities.BinaryGuidSize));
            DeserializeDictionary(out m_dicReserve, reader);
        }

        public static StreamHeader DeserializeVersion1(BinaryReader reader)
        {
            return new StreamHeader(reader);
        }

        /// <summary>
        /// binarySizeStreamHeader is the number of bytes the header occupies in the stream. The
        /// call blocks until the stream holds start plus size bytes, within WaitForBytesInStream's
        /// limit. Example: a header starting at 0 with size 120, whose parsing ends at 112, has its
        /// remaining 8 bytes skipped so the reader is left at 120.
        /// </summary>
        public static StreamHeader Deserialize(BinaryReader reader, long binarySizeStreamHeader)
        {
            // wait for minimum bytes in input stream to be available
            long startPos = reader.BaseStream.Position;
            ReadWriteUtilities.WaitForBytesInStream(reader.BaseStream, startPos + binarySizeStreamHeader);

            var retVal = DeserializeVersion1(reader);

            // ignore reading of n-bytes in case not all data was consumed
            ReadWriteUtilities.ReadBytesFromStream(reader.BaseStream, binarySizeStreamHeader + startPos - reader.BaseStream.Position);
            return retVal;
        }

        public ContainerFormat Format
        { get { return m_e32Format; } }

        public ContainerVersion Version
        { get { return m_e32Version; } }

        public Guid GuidContainer
        { get { return m_guidContainer; } }

        public uint StreamID
        { get { return m_ui32StreamID; } }

        public String BuildInfo
        { get { return m_strBuildInfo; } }

        public String CreateDateTime
        { get { return m_strISODateTime; } }

        public int ChecksumLength
        { get { return m_i32CSLength; } }

        public Guid GuidChecksum
        { get { return m_guidCS; } }

        public Guid GuidCompressor
        { get { return m_guidCompressor; } }

        public Dictionary<int, String> ExtendedInfo
        { get { return m_dicReserve; } }

        /// <summary>
        /// Must match what Serialize writes. With no extension entries, the fixed parts total 68
        /// bytes: three 16-byte GUIDs, four 4-byte integers and the 4-byte dictionary count. Both
        /// encoded strings are added to that.
        /// </summary>
        public int BinarySize
        {
            get
            {
                return 4                                                  // UInt32 Format
                       + 4                                                // UInt32 Version
                       + ReadWriteUtilities.BinaryGuidSize                // Guid   GuidContainer
                       + 4                                                // UInt32 ui32StreamID
                       + ReadWriteUtilities.GetBinaryStringSize(m_strBuildInfo)  // String BuildInfo
                       + ReadWriteUtilities.GetBinaryStringSize(m_strISODateTime) // String CreateDateTime
                       + sizeof(Int32)                                    // Int32  ChecksumLength
                       + ReadWriteUtilities.BinaryGuidSize                // Guid   GuidChecksum
                       + ReadWriteUtilities.BinaryGuidSize                // Guid   GuidCompressor
                       + BinarySizeDictionary();
            }
        }

        public void Serialize(HashableBinaryWriter writer)
        {
            writer.Write((UInt32)m_e32Format);
            writer.Write((UInt32)m_e32Version);
            writer.Write(m_guidContainer.ToByteArray());
            writer.Write(m_ui32StreamID);
            writer.Write(m_strBuildInfo);     // write length-prefixed utf8
            writer.Write(m_strISODateTime);   // write length-prefixed utf8
            writer.Write(m_i32CSLength);
            writer.Write(m_guidCS.ToByteArray());
            writer.Write(m_guidCompressor.ToByteArray());
            SerializeDictionary(m_dicReserve, writer);
        }

        /// <summary>
        /// 4 bytes for the count, plus a 4-byte key and the encoded value for each entry; e.g. one
        /// entry with value "ab" adds 4 + 3 = 7.
        /// </summary>
        private int BinarySizeDictionary()
        {
            int size = 4;   // Dictionary size

            foreach(var kvPair in m_dicReserve)
            {
                size += sizeof(Int32) +
                        ReadWriteUtilities.GetBinaryStringSize(kvPair.Value);
            }
            return size;
        }

        /// <summary>
        /// Layout: an Int32 count, then a key and a length-prefixed string for each entry, in the
        /// dictionary's enumeration order.
        /// </summary>
        private static void SerializeDictionary(Dictionary<int,string> dic, HashableBinaryWriter writer)
        {
            writer.Write(dic.Count);
            foreach(var kvPair in dic)
            {
                writer.Write(kvPair.Key);
                writer.Write(kvPair.Value); // write length-prefixed utf8
            }
        }

        /// <summary>
        /// Reads the count and then that many entries; a repeated key makes Dictionary.Add throw
        /// ArgumentException, and a negative count makes the capacity constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void DeserializeDictionary(out Dictionary<int, String> dic, BinaryReader reader)
        {
            var count = reader.ReadInt32();
            dic = new Dictionary<int, String>(count);
            for (int i = 0; i < count; ++i)
            {
                var key = reader.ReadInt32();
                var val = reader.ReadString(); // read length-prefixed utf8
                dic.Add(key, val);
            }
        }
    }
}
