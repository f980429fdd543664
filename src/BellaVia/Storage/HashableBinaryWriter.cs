/*
 * Writing counterpart of HashableBinaryReader: it forwards hashing and write-begin calls to the
 * shared HashableRangeStream and measures bytes written between StartLengthCalculation and
 * StopLengthCalculation.
 */
using System;
using System.IO;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    // Extends BinaryWriter class capabilities to
    // support HashableRangeStream methods.
    public class HashableBinaryWriter : BinaryWriter
    {
        private readonly HashableRangeStream m_hashStream;
        private long m_startPosition;
        public HashableBinaryWriter(HashableRangeStream hashStream) : base (hashStream)
        {
            m_hashStream = hashStream;
            m_startPosition = 0L;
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
        /// Position minus the recorded start, e.g. 24 to 88 gives 64, then the start resets to 0 so
        /// the next measurement needs a new start; it throws when no start was recorded.
        /// </summary>
        public long StopLengthCalculation()
        {
            if (0 == m_startPosition)
            { throw new Exception(Container.Properties.Resources.ResCStream_LengthCalculationStopWithoutStart); }
            var length = m_hashStream.Position - m_startPosition;
            m_startPosition = 0;
            return length;
        }

        public void SetWriteBegin()
        {
            m_hashStream.SetWriteBegin();
        }
        public void ClearWriteBegin()
        {
            m_hashStream.ClearWriteBegin();
        }

        public long WriteBegin
        { get { return m_hashStream.WriteBegin; } }
    }
}
