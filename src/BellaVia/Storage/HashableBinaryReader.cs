/*
 * Binary reader over a HashableRangeStream: it forwards hashing and read-range calls to that
 * stream and measures how many bytes were read between two points.
 */
using System;
using System.IO;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    // Extends BinaryReader class capabilities to
    // support HashableRangeStream methods.
    public class HashableBinaryReader : BinaryReader
    {
        private readonly HashableRangeStream m_hashStream;
        private long m_startPosition;
        public HashableBinaryReader(HashableRangeStream hashStream) : base (hashStream)
        {
            m_hashStream = hashStream;
            m_startPosition = 0;
        }

        public void StartHash()
        {
            m_hashStream.StartHash();
        }
        public byte[] StopHash()
        {
            return m_hashStream.StopHash();
        }

        public void StartLengthCalculation()
        {
            m_startPosition = m_hashStream.Position;
        }
        /// <summary>
        /// Returns Position minus the recorded start and resets the start to 0; e.g. a start at 100
        /// and a position of 140 give 40. It throws if the stored start is 0, which it treats as no
        /// start recorded.
        /// </summary>
        public long StopLengthCalculation()
        {
            if (0 == m_startPosition)
            { throw new Exception(Container.Properties.Resources.ResCStream_LengthCalculationStopWithoutStart); }
            var length = m_hashStream.Position - m_startPosition;
            m_startPosition = 0;
            return length;
        }

        public void SetReadRange(long rangeLength)
        {
            m_hashStream.SetReadRange(rangeLength);
        }
        public void ClearReadRange()
        {
            m_hashStream.ClearReadRange();
        }

        public long ReadRangeBegin
        { get { return m_hashStream.ReadRangeBegin; } }

        public long ReadRangeLength
        { get { return m_hashStream.ReadRangeLength; } }
    }
}
