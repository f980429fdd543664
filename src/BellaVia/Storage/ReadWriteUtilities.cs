/*
 * Static helpers for the container binary format: checks that throw on a format, size or checksum
 * mismatch, waiting for a stream to grow, skipping bytes, and the binary sizes of GUIDs, strings,
 * entry headers and footers.
 */
using System;
using System.IO;

namespace BellaVia.Storage
{
    public sealed class ReadWriteUtilities
    {
        /// <summary>
        /// WaitForBytesInStream waits at most 10 times for 500 ms, so it gives up after about 5
        /// seconds.
        /// </summary>
        private static int s_maxWait = 10;
        private static int s_waitTimeHeader = 500; // [ms]
        private static MemoryStream s_memStream = new MemoryStream();
        private static BinaryWriter s_binWriter = new BinaryWriter(s_memStream);
        private static Guid s_emptyGuid = new Guid();

        private ReadWriteUtilities()
        {}

        public static void VerifyFormatAndThrow<T>(T formatValue, T expectedValue)
            where T: IEquatable<T>
        {
            if (false == formatValue.Equals(expectedValue))
            { throw new InvalidDataException(Container.Properties.Resources.ResCStream_FormatMismatch); }
        }

        public static void VerifyEntrySizeAndThrow(long value, long expectedValue)
        {
            if (value != expectedValue)
            { throw new Exception(string.Format(Container.Properties.Resources.ResCStream_BinaryEntrySizeMismatch, value, expectedValue)); }
        }

        /// <summary>
        /// Compares byte by byte; null on either side or differing lengths give false, and two
        /// empty arrays give true.
        /// </summary>
        public static bool VerifyChecksumNoThrow(byte[] checksum, byte[] expectedChecksum)
        {
            // checksum byte[]{0,4,5,0}
            //             != byte[]{0,2,5,0}
            // verify both lists contain same number of elements e.g. CheckSum(byte[] length == 0)
            if (null == checksum ||
                null == expectedChecksum)
            { return false; }

            if (checksum.Length != expectedChecksum.Length)
            { return false; }

            for (int i=0; i < checksum.Length; ++i)
            {
                if (false == checksum[i].Equals(expectedChecksum[i]))
                { return false; }
            }

            return true;
        }

        public static void VerifyChecksumAndThrow(byte[] checksum, byte[] expectedChecksum)
        {
            if (false == VerifyChecksumNoThrow(checksum, expectedChecksum))
            { throw new InvalidDataException(Container.Properties.Resources.ResCStream_EntryFooterChecksumMismatch); }
        }

        /// <summary>
        /// Polls stream.Length instead of reading, and throws TimeoutException if fewer than
        /// minBytes are present after the last wait.
        /// </summary>
        public static void WaitForBytesInStream(Stream stream, long minBytes)
        {
            for (int numWait = 0; minBytes > stream.Length && numWait < s_maxWait; ++numWait)
            { System.Threading.Thread.Sleep(s_waitTimeHeader); }
            if (minBytes > stream.Length)
            { throw new TimeoutException(string.Format(Container.Properties.Resources.ResCStream_BytesMissing, stream.Length, minBytes)); }
        }

        // Note : Memory expensive but convenient (function will run seldom)
        public static int GetBinaryStringSize(string value)
        {
            // Writes the string into the shared memory stream from position 0 and returns the end
            // position, which is the BinaryWriter length prefix plus the UTF-8 bytes; e.g. "0.0"
            // gives 1 + 3 = 4.
            s_memStream.Seek(0, SeekOrigin.Begin);
            s_binWriter.Write(value);
            return (int)(s_memStream.Position);
        }

        /// <summary>
        /// 16, the length of a GUID's byte array.
        /// </summary>
        public static int BinaryGuidSize
        { get { return s_emptyGuid.ToByteArray().Length; } }

        public static int EntryHeaderSize
        { get { return 8 + BinaryGuidSize; } }

        /// <summary>
        /// Fixed 12 bytes plus the checksum, e.g. a 32-byte checksum gives 44.
        /// </summary>
        public static int GetEntryFooterSize(int checksumLength)
        { return 12 + checksumLength; }

        /// <summary>
        /// Skips bytes by reading them one at a time. It returns true only if exactly toRead bytes
        /// were read, so 0 gives true, and a negative count, a null stream or an early end of
        /// stream give false.
        /// </summary>
        public static bool ReadBytesFromStream(System.IO.Stream stream, long toRead)
        {
            bool readComplete = false;
            if (null != stream && toRead > -1)
            {
                long i = 0;
                for (; i < toRead && -1 != stream.ReadByte(); ++i)
                {}
                if (i == toRead)
                { readComplete = true; }
            }
            return readComplete;
        }
    }
}
