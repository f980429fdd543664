/*
 * Defines two small records that are written after container entries. The session footer holds a
 * data-source ID, a process name and a checksum. The entry footer ends each entry with its counted
 * length and hash. Both are read back with a format check that throws on any value other than
 * format 1. The entry footer works with the hashable reader and writer: its reading constructor
 * and its Serialize both stop the length count and the hash that the caller started earlier. They
 * must therefore run directly after the entry body.
 */
using System;
using System.IO;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
	/// <summary>
	/// Session footer definition.
	/// </summary>
	public struct SessionFooter : IContainerEntry
	{
		private readonly SessionFooterFormat m_e32Format;
		private readonly uint m_ui32Reserve;
		private readonly long m_i64DataSourceID;
		private readonly string m_strProcessInfo;
		/// <summary>
		/// Never null after any constructor, because a null argument becomes an empty array, so
		/// Serialize and BinarySize can use it directly.
		/// </summary>
		private readonly byte[] m_checksum;

		//----------------------------------------------------------------------
		public SessionFooter(long dataSourceID, byte[] checksum, string sProcessInfo)
		{
			// Writing always stamps format 1, which is the only format the reading constructor
			// accepts.
			m_e32Format = SessionFooterFormat.SESSION_FOOTER_FORMAT_1;
			m_ui32Reserve = 0;
			m_i64DataSourceID = dataSourceID;
			m_strProcessInfo = sProcessInfo;
			if (null == checksum)
			{
				m_checksum = new byte[0];
			}
			else
			{
				m_checksum = checksum;
			}
		}

		/// <summary>
		/// Same as the three-argument constructor, but the process info is the file name of the
		/// current process's main module.
		/// </summary>
		public SessionFooter(long dataSourceID, byte[] checksum)
		{
			m_e32Format = SessionFooterFormat.SESSION_FOOTER_FORMAT_1;
			m_ui32Reserve = 0;
			m_i64DataSourceID = dataSourceID;
			m_strProcessInfo = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
			if (null == checksum)
			{
				m_checksum = new byte[0];
			}
			else
			{
				m_checksum = checksum;
			}
		}

		/// <summary>
		/// Reads fields in the order Serialize writes them: a 4-byte format, a 4-byte reserve, an
		/// 8-byte data-source ID and a length-prefixed string. Then come exactly csLength checksum
		/// bytes, a length that the record itself does not supply.
		/// </summary>
		SessionFooter(BinaryReader reader, int csLength)
		{
			m_e32Format = (SessionFooterFormat)reader.ReadUInt32();
			// Throws as soon as the stored format differs from format 1, before any later field is
			// read.
			ReadWriteUtilities.VerifyFormatAndThrow((uint)m_e32Format, (uint)SessionFooterFormat.SESSION_FOOTER_FORMAT_1);
			m_ui32Reserve = reader.ReadUInt32();
			m_i64DataSourceID = reader.ReadInt64();
			m_strProcessInfo = reader.ReadString();
			m_checksum = reader.ReadBytes(csLength);
		}

		/// <summary>
		/// Exception safe.
		/// </summary>
		/// <param name="reader">The pre-read reader.</param>
		/// <param name="csLength">Checksum length.</param>
		/// <returns>Returns a SessionFooter.</returns>
		public static SessionFooter Deserialize(BinaryReader reader, int csLength)
		{
				// Consumes one session footer from the reader's current position; ContainerStream
				// passes the stream header's checksum length as csLength.
				return new SessionFooter(reader, csLength);
		}
		
		//----------------------------------------------------------------------
		public SessionFooterFormat Format
		{
			get
			{
				return m_e32Format;
			}
		}

		public long DataSourceID
		{
			get
			{
				return m_i64DataSourceID;
			}
		}

		public string ProcessInfo
		{
			get
			{
				return m_strProcessInfo;
			}
		}

		public byte[] Checksum
		{
			get
			{
				return m_checksum;
			}
		}

		public int BinarySize
		{
			get
			{
				// The 16 bytes are the fixed fields (4 format, 4 reserve, 8 data-source ID); the
				// string and the checksum are added on top. For example, a 20-byte checksum gives
				// 36 plus the string's encoded size.
				int size = 16 + ReadWriteUtilities.GetBinaryStringSize(m_strProcessInfo);
				if (null != m_checksum)
				{
					size += m_checksum.Length;
				}
				return size;
			}
		}

		//----------------------------------------------------------------------
		public void Serialize(HashableBinaryWriter writer)
		{
			writer.Write((uint)m_e32Format);
			writer.Write(m_ui32Reserve);
			writer.Write(m_i64DataSourceID);
			writer.Write(m_strProcessInfo);
			writer.Write(m_checksum);
		}
	}
	
	/// <summary>
	/// Entry footer definition.
	/// </summary>
	public struct EntryFooter : IContainerEntry
	{
		readonly EntryFooterFormat m_e16Format;
		readonly ushort m_ui16Reserve;
		/// <summary>
		/// Set when the footer is serialized or read; the size-only constructor stores only a
		/// starting value.
		/// </summary>
		long m_i64EntrySize;
		byte[] m_checksum;
		/// <summary>
		/// True after Serialize, or after reading when the stored checksum equals the computed
		/// hash.
		/// </summary>
		bool m_checksumCorrect;

		//----------------------------------------------------------------------
		public EntryFooter(long entrySizeInit)
		{
			m_e16Format = EntryFooterFormat.ENTRY_FOOTER_FORMAT_1;
			m_ui16Reserve = 0;
			m_i64EntrySize = entrySizeInit;
			m_checksum = null;
			m_checksumCorrect = false;
		}

		/// <summary>
		/// The reader must sit right after an entry body with length counting and hashing active.
		/// The length count is stopped first, so the count excludes the footer's own bytes.
		/// </summary>
		EntryFooter(HashableBinaryReader reader)
		{
			long entrySizeCalculated = reader.StopLengthCalculation();

			m_e16Format = (EntryFooterFormat)reader.ReadUInt16();
			ReadWriteUtilities.VerifyFormatAndThrow((ushort)m_e16Format, (ushort)EntryFooterFormat.ENTRY_FOOTER_FORMAT_1);
			m_ui16Reserve = reader.ReadUInt16();
			m_i64EntrySize = reader.ReadInt64();
			// Throws when the stored size differs from the counted one, for example 100 bytes
			// counted against 96 stored.
			ReadWriteUtilities.VerifyEntrySizeAndThrow(entrySizeCalculated, m_i64EntrySize);

			// The hash stops after the format, reserve and size fields, so these are hashed but
			// the checksum is not. The hash length decides how many checksum bytes are read next.
			byte[] hashed = reader.StopHash();
			if (null != hashed)
			{
				m_checksum = reader.ReadBytes(hashed.Length);
			}
			else
			{
				// If no hash was running, no checksum bytes are read and the footer holds an empty
				// array.
				m_checksum = new byte[0];
			}
			// The comparison does not throw, so Deserialize can decide whether a mismatch is
			// fatal.
			m_checksumCorrect = ReadWriteUtilities.VerifyChecksumNoThrow(hashed, m_checksum);
		}

		/// <summary>
		/// Exception safe.
		/// </summary>
		/// <param name="reader">The pre-read reader.</param>
		/// <param name="throwOnChecksumMismatch">Set to true to make this method throw checksum mismatches.</param>
		/// <returns>Returns the EntryFooter.</returns>
		public static EntryFooter Deserialize(HashableBinaryReader reader, bool throwOnChecksumMismatch)
		{
				EntryFooter footer = new EntryFooter(reader);
				// With throwOnChecksumMismatch false, a damaged entry still returns and
				// ChecksumCorrect reports the mismatch.
				if (throwOnChecksumMismatch && !footer.ChecksumCorrect)
				{
					throw new InvalidDataException(Container.Properties.Resources.ResCStream_FooterChecksumMismatch);
				}

				return footer;
		}

		//----------------------------------------------------------------------
		public EntryFooterFormat Format
		{
			get
			{
				return m_e16Format;
			}
		}

		public long EntrySize
		{
			get
			{
				return m_i64EntrySize;
			}
		}

		public byte[] Checksum
		{
			get
			{
				return m_checksum;
			}
		}

		public bool ChecksumCorrect
		{
			get
			{
				return m_checksumCorrect;
			}
		}

		public int BinarySize
		{
			get
			{
				// A footer built with the size-only constructor has no checksum yet, so its size
				// counts zero checksum bytes.
				if (null != m_checksum)
				{
					return ReadWriteUtilities.GetEntryFooterSize(m_checksum.Length);
				}
				else
				{
					return ReadWriteUtilities.GetEntryFooterSize(0);
				}
			}
		}

		//----------------------------------------------------------------------
		public void Serialize(BinaryWriter writer)
		{
		}

		/// <summary>
		/// Mirrors the reading constructor. The length count stops first, so the stored size
		/// excludes the footer; format, reserve and size then go into the hash. Finally the hash is
		/// stopped and appended, and StreamObjectHelper reads it back through Checksum.
		/// </summary>
		public void Serialize(HashableBinaryWriter writer)
		{
			m_i64EntrySize = writer.StopLengthCalculation();
			writer.Write((ushort)m_e16Format);
			writer.Write(m_ui16Reserve);
			writer.Write(m_i64EntrySize);
			m_checksum = writer.StopHash();
			writer.Write(m_checksum);
			// Marked correct because the checksum was just computed from the bytes written.
			m_checksumCorrect = true;
		}
	}
}
