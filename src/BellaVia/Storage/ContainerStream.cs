/*
 * Reads, appends to and creates one stream of a container. Each blob is written at the end of the
 * stream as an entry header, a body and an entry footer, while an index database records the
 * stream ID, offset, size and checksum of every blob. Each constructor obtains the stream header:
 * the read and append constructors read it through the index, and the create constructor writes
 * it. The append and create paths start a running checksum stream that collects every entry footer
 * checksum. Dispose then ends a writable session by appending a session footer that holds that
 * running hash. TransferBlobData copies all indexed blobs, in offset order, into a journal and
 * points the index at the new copies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BellaVia.Data;
using BellaVia.Storage.Utilities;
using Common.Logging;

namespace BellaVia.Storage
{
	/// <summary>
	/// A BellaVia.Storage Container.
	/// </summary>
	/// <remarks>
	/// Implements container read/write.
	/// </remarks>
	internal class ContainerStream : IDisposable
	{
		/// <summary>
		/// Writes an entry body between the entry header and the entry footer that
		/// StreamObjectHelper writes around it.
		/// </summary>
		private delegate void DoStreamObject(HashableBinaryWriter writer);

		//----------------------------------------------------------------------
		#region Object constructors and destructors
		/// <summary>
		/// Exception safe. Constructor for opening a stream for reading.
		/// </summary>
		/// <param name="singleDb"></param>
		/// <param name="reader">The reader.</param>
		/// <param name="csWriteStream">The streaming of data for hashi checksum checks.</param>
		public ContainerStream(ISingleDatabase singleDb, HashableBinaryReader reader, HashableStream csWriteStream)
		{
			// No writer is stored here, so AddObject throws for this instance and Dispose writes
			// no session footer.
			try
			{
				m_SingleDb = singleDb;

				m_Reader = reader;
				m_Writer = null;
				m_SandboxGuid = Guid.Empty; // No sandbox dirs active
				m_csWriteStream = csWriteStream;
				// Read-only instances carry -1 as their data-source ID.
				m_DataSourceID = -1;

				ReadHeader(out m_Header, reader);
				// Only counts and logs the session footers; unlike the append constructor, it
				// feeds no footer checksum into csWriteStream.
				LogSessionFooter();
			}
			catch (Exception ex)
			{
				// Closes the reader before rethrowing, so a failed open does not keep the stream
				// open.
				Dispose(true);
				m_Log.Error(Container.Properties.Resources.ResCStream_CannotOpenRead, ex);
				throw; // Throw same
			}
		}

		/// <summary>
		/// Exception safe. Constructor for opening a stream for appending.
		/// </summary>
		/// <param name="singleDb"></param>
		/// <param name="reader">The reader.</param>
		/// <param name="writer">The writer.</param>
		/// <param name="csWriteStream">The streaming of data for hashi checksum checks.</param>
		/// <param name="dataSourceID">The ID for the data source.</param>
		/// <param name="sandboxGuid">The sandbox directory identification.</param>
		public ContainerStream(ISingleDatabase singleDb, HashableBinaryReader reader, HashableBinaryWriter writer, HashableStream csWriteStream, long dataSourceID, Guid sandboxGuid)
		{
			try
			{
				m_SingleDb = singleDb;

				m_Reader = reader;
				m_Writer = writer;
				m_SandboxGuid = sandboxGuid;
				m_csWriteStream = csWriteStream;
				// Hashing starts before ReadSessionFooter writes the previous session's checksums
				// into csWriteStream, so the new session hash begins with them.
				m_csWriteStream.StartHash();
				m_DataSourceID = dataSourceID;

				ReadHeader(out m_Header, reader);
				// Must follow ReadHeader, because the session footer's checksum length comes from
				// the stream header.
				ReadSessionFooter(m_Header.ChecksumLength);
			}
			catch (Exception ex)
			{
				Dispose(true);
				m_Log.Error(Container.Properties.Resources.ResCStream_CannotOpenReadWrite, ex);
				throw; // Throw same
			}
		}

		/// <summary>
		/// Exception safe. Constructor for creating a new stream.
		/// </summary>
		/// <param name="singleDb"></param>
		/// <param name="reader">The reader.</param>
		/// <param name="writer">The writer.</param>
		/// <param name="csWriteStream">The streaming of data for hashi checksum checks.</param>
		/// <param name="dataSourceID">The ID for the data source.</param>
		/// <param name="guidContainer">The ID of the container.</param>
		/// <param name="streamID">The stream ID.</param>
		/// <param name="buildInfo">The build info.</param>
		/// <param name="csLength">The checksum length.</param>
		/// <param name="guidCS">The ID for the checksum.</param>
		/// <param name="guidCompressor">The ID of the compressor.</param>
		/// <param name="sandboxGuid">The sandbox directory identification.</param>
		public ContainerStream(ISingleDatabase singleDb, HashableBinaryReader reader, HashableBinaryWriter writer, HashableStream csWriteStream, long dataSourceID, Guid guidContainer, uint streamID, string buildInfo, int csLength, Guid guidCS, Guid guidCompressor, Guid sandboxGuid)
		{
			try
			{
				m_SingleDb = singleDb;

				m_Reader = reader;
				m_Writer = writer;
				m_SandboxGuid = sandboxGuid;
				m_csWriteStream = csWriteStream;
				m_csWriteStream.StartHash();
				m_DataSourceID = dataSourceID;
				// A fresh object ID for the header entry, passed by ref through StreamObject into
				// the entry header.
				Guid guidHeader = Guid.NewGuid();

				m_Header = new StreamHeader(guidContainer, streamID, buildInfo, csLength, guidCS, guidCompressor);

				// The header is written like any other entry at the end of the stream, so its
				// entry checksum also goes into csWriteStream.
				BlobLocationData location = StreamObject(ContainerConstants.StreamHeaderObjResType, ContainerConstants.StreamHeaderBlobResType, delegate(HashableBinaryWriter localWriter)
				{
					m_Header.Serialize(localWriter);
				}, ref guidHeader);
				// Indexed under the header/footer session GUID rather than the sandbox GUID, which
				// is the key GetHeaderLocation searches.
				m_SingleDb.AddObject(ContainerConstants.HeaderFooterSessionGuid, guidHeader, ContainerConstants.StreamHeaderObjResType, ContainerConstants.StreamHeaderBlobResType, location, null, null);
			}
			catch (Exception ex)
			{
				// Closes the reader and writer directly rather than calling Dispose(true), so no
				// session footer is appended after a failed header write.
				if (null != m_Writer)
				{
					m_Writer.Close();
				}
				if (null != m_Reader)
				{
					m_Reader.Close();
				}
				m_Log.Error(string.Format(Container.Properties.Resources.ResCStream_CannotCreateGuidStream, guidContainer.ToString(), streamID), ex);
				throw; // Throw same
			}
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~ContainerStream()
		{
			Dispose(false);
		}
		#endregion


		//----------------------------------------------------------------------
		#region Object IDisposable members
		/// <summary>
		/// Client call to release resources and calls the protected Dispose().
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Protected method for releasing and cleaning up all contained resources.
		/// </summary>
		/// <param name="isDisposing">If true called from user code, else from destructor.</param>
		protected virtual void Dispose(bool isDisposing)
		{
			//Check for multiple disposes
			if (m_AlreadyDisposed)
				return;

			//If called from user program
			if (isDisposing)
			{
				// A session footer is added only when a writer, an index and a checksum stream are
				// all present. An open transaction is rolled back first, so the footer's index
				// entry is added after the rollback rather than inside the transaction.
				if ((null != m_Writer) && (null != m_SingleDb) && (null != m_csWriteStream))
				{
					try
					{
						if (m_SingleDb.HasOpenTransaction())
						{
							m_SingleDb.RollbackTransaction();
						}
						AddSessionFooter();
					}
					catch (Exception ex)
					{
						//This exception is not thrown again, disposing must not throw
						Trace.TraceError(ex.Message);
						// Errors are logged as fatal and swallowed, and the writer is still closed
						// afterwards.
						string sMsg = string.Format(Container.Properties.Resources.ResCStream_DisposeFailed, ex.Message);
						m_Log.Fatal(sMsg);
						InternalErrorLog.Instance.AddFatalError(sMsg);
					}
					m_Writer.Close();
				}

				if (null != m_Reader)
				{
					m_Reader.Close();
				}
			}

			// Also set on the finalizer path, where the reader and writer are not touched.
			m_AlreadyDisposed = true;
		}
		#endregion


		//----------------------------------------------------------------------
		#region Object private members

		static readonly Common.Logging.ILog m_Log = Common.Logging.LogManager.GetLogger("BellaVia.Storage.Container");
		static readonly Common.Logging.ILog m_LogPerf = Common.Logging.LogManager.GetLogger("BellaVia.Storage.Container.Performance");


		readonly ISingleDatabase m_SingleDb;

		readonly HashableBinaryReader m_Reader;
		readonly HashableBinaryWriter m_Writer;
		/// <summary>
		/// Running checksum stream: every entry footer checksum written through this instance is
		/// appended to it, and its hash becomes the session footer's checksum.
		/// </summary>
		readonly HashableStream m_csWriteStream;

		readonly long m_DataSourceID;
		readonly Guid m_SandboxGuid;
		/// <summary>
		/// Read in the read and append constructors and built in the create constructor; all the
		/// header properties below forward to it.
		/// </summary>
		readonly StreamHeader m_Header;
		/// <summary>
		/// Ensures AddSessionFooter writes at most one session footer per instance.
		/// </summary>
		bool m_SessionFooterWritten;
		bool m_AlreadyDisposed;
		#endregion


		//----------------------------------------------------------------------
		#region Object public members
		/// <summary>
		/// Exception safe.
		/// </summary>
		/// <param name="objReader">The reader doing the populating of the data.</param>
		/// <param name="location">The location of the object.</param>
		/// <returns>Returns the blob resource type of the read object.</returns>
		public BlobResourceType GetBlob(IObjectReader objReader, BlobLocationData location)
		{
			EntryHeader localHeader;
			// location.Offset points at the body start, and ReadHeaderHelper steps back a fixed
			// header size to reach the entry header.
			ReadHeaderHelper(out localHeader, m_Reader, location.Offset);

			EntryFooter footer;
			// The footer is read with throwing enabled, so a checksum or size mismatch raises
			// after objReader has already consumed the body.
			GetBlobHelper(out footer, m_Reader, objReader, location.BlobSize);

			if (m_Log.IsDebugEnabled)
			{
				m_Log.Debug(string.Format(Container.Properties.Resources.ResCStream_GetBlobHeader, localHeader.ObjectGuid, localHeader.ObjectResType, localHeader.BlobResType, localHeader.BinarySize));
			}

			return localHeader.BlobResType;
		}

		/// <summary>
		/// Writes a single blob as one entry and indexes it under the sandbox GUID with its
		/// metadata and relations.
		/// </summary>
		public void AddObject(Guid objectGuid, ObjectResourceType objResType, BlobResourceType blobResType, IObjectWriter objWriter, IMetadata metadata, IEnumerable<GuidRelation> relations)
		{
			AddObjectPrecondition(metadata, relations);
			BlobLocationData location = StreamObject(objResType, blobResType, delegate(HashableBinaryWriter localWriter)
			{
				localWriter.SetWriteBegin();
				objWriter.Write(localWriter.BaseStream);
				localWriter.ClearWriteBegin();
			}, ref objectGuid);
			m_SingleDb.AddObject(m_SandboxGuid, objectGuid, objResType, blobResType, location, metadata, relations);
		}

		/// <summary>
		/// Writes one entry per pair, all sharing objectGuid, and indexes them in a single call
		/// after all the entries are written. A repeated blob type throws in Dictionary.Add after
		/// earlier entries are already in the stream.
		/// </summary>
		public void AddObject(Guid objectGuid, ObjectResourceType objResType, IEnumerable<KeyValuePair<BlobResourceType, IObjectWriter>> blobResTypeBlobPairs, IMetadata metadata, IEnumerable<GuidRelation> relations)
		{
			AddObjectPrecondition(metadata, relations);
			Dictionary<BlobResourceType, BlobLocationData> locations = new Dictionary<BlobResourceType, BlobLocationData>(5);
			using (IEnumerator<KeyValuePair<BlobResourceType, IObjectWriter>> enumerator = blobResTypeBlobPairs.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{

					locations.Add(enumerator.Current.Key, StreamObject(objResType, enumerator.Current.Key, delegate(HashableBinaryWriter localWriter)
					{
						localWriter.SetWriteBegin();
						// The delegate runs inside StreamObject before the next MoveNext, so
						// enumerator.Current is still the pair being written.
						enumerator.Current.Value.Write(localWriter.BaseStream);
						localWriter.ClearWriteBegin();
					}, ref objectGuid));

				}
			}
			m_SingleDb.AddObject(m_SandboxGuid, objectGuid, objResType, locations, metadata, relations);
		}

		//----------------------------------------------------------------------
		public void StartTransaction()
		{
			// The transaction methods act only on the index database; nothing here removes stream
			// bytes after a rollback.
			m_SingleDb.StartTransaction();
		}

		public void CommitTransaction()
		{
			m_SingleDb.CommitTransaction();
		}

		public void RollbackTransaction()
		{
			m_SingleDb.RollbackTransaction();
		}

		public bool HasTransaction
		{
			get
			{
				return m_SingleDb.HasOpenTransaction();
			}
		}

		//----------------------------------------------------------------------
		public long DataSourceID
		{
			get
			{
				return m_DataSourceID;
			}
		}

		public ContainerFormat Format
		{
			get
			{
				return m_Header.Format;
			}
		}

		public ContainerVersion Version
		{
			get
			{
				return m_Header.Version;
			}
		}

		public Guid GuidContainer
		{
			get
			{
				return m_Header.GuidContainer;
			}
		}

		public uint StreamID
		{
			get
			{
				return m_Header.StreamID;
			}
		}

		public string BuildInfo
		{
			get
			{
				return m_Header.BuildInfo;
			}
		}

		public string CreateDateTime
		{
			get
			{
				return m_Header.CreateDateTime;
			}
		}

		public int ChecksumLength
		{
			get
			{
				return m_Header.ChecksumLength;
			}
		}

		public Guid GuidChecksum
		{
			get
			{
				return m_Header.GuidChecksum;
			}
		}

		public Guid GuidCompressor
		{
			get
			{
				return m_Header.GuidCompressor;
			}
		}

		public Dictionary<int, string> ExtendedInfo
		{
			get
			{
				return m_Header.ExtendedInfo;
			}
		}
		public void TransferBlobData(HashableBinaryWriter journalBinaryWriter, HashableStream csWriteStream)
		{
			// Throws before touching the index when the journal writer has no base stream.
			if (null == journalBinaryWriter.BaseStream)
			{
				throw new InvalidOperationException(string.Format(Container.Properties.Resources.ResCStream_JournalInvalid, StreamID));
			}
			m_Log.Info(string.Format(Container.Properties.Resources.ResCStream_TransferBlob));

			// Invalid index entries are removed first, so only the remaining locations are copied.
			m_SingleDb.RemoveInvalidContainerIndexEntries();
			List<BlobLocationExData> listLocations = m_SingleDb.GetBlobLocations();
			m_Log.Info(string.Format(Container.Properties.Resources.ResCStream_TransferBlobLocations, listLocations.Count));

			// Copying in offset order keeps the original entry order, so each session footer
			// follows the entries it covers.
			listLocations.Sort(CompareBlobLocationOffset);

			// This hash covers the journal entries written from here up to the first session
			// footer copied.
			csWriteStream.StartHash();
			foreach (BlobLocationExData location in listLocations)
			{
				DoStreamObject doStreamObj = null;

				EntryHeader localHeader;
				ReadHeaderHelper(out localHeader, m_Reader, location.Offset);
				EntryFooter readFooter;

				if (m_Log.IsDebugEnabled)
				{
					m_Log.Debug(string.Format(Container.Properties.Resources.ResCStream_TransferBlobHeader, localHeader.ObjectGuid, localHeader.ObjectResType, localHeader.BlobResType, localHeader.BinarySize));
				}

				if (ContainerConstants.SessionFooterObjResType == localHeader.ObjectResType)
				{
					SessionFooter sFooter;
					// Session footers are not copied raw; they are re-read so that a footer with a
					// new checksum can be written.
					ReadSessionFooterHelper(ref localHeader, out readFooter, out sFooter, m_Reader, m_Header.ChecksumLength);
					// The footer gets the hash of the journal entries since the previous footer,
					// then hashing restarts for the next session, seeded with this footer's
					// checksums as on append; the process info is kept.
					SessionFooter updatedSFooter = new SessionFooter(sFooter.DataSourceID, csWriteStream.StopHash(), sFooter.ProcessInfo);
					csWriteStream.StartHash();
					// Seeds the next session with the new session footer checksum;
					// StreamObjectHelper then adds the entry footer checksum. This is the same
					// order in which ReadSessionFooter seeds an append.
					csWriteStream.Write(updatedSFooter.Checksum, 0, updatedSFooter.Checksum.Length);

					doStreamObj = delegate(HashableBinaryWriter localWriter)
					{
						updatedSFooter.Serialize(localWriter);
					};
				}
				else
				{
					// The whole body is buffered in memory and then written out again through the
					// delegate.
					BlobReaderWriter blobRW = new BlobReaderWriter((int)location.BlobSize);
					GetBlobHelper(out readFooter, m_Reader, blobRW, location.BlobSize);

					doStreamObj = delegate(HashableBinaryWriter localWriter)
					{
						localWriter.SetWriteBegin();
						blobRW.Write(localWriter.BaseStream);
						localWriter.ClearWriteBegin();
					};
				}

				CheckEntryHeaderFooter(location, localHeader, readFooter); // Checks are done before finalizing

				// readFooter is reused: serializing it on the journal writer replaces its size and
				// checksum, and these go into newLocation.
				BlobLocationData newLocation = StreamObjectHelper(ref localHeader, ref readFooter, StreamID, journalBinaryWriter, csWriteStream, doStreamObj);
				// Points the index at the copy in the journal, keyed by the object GUID and blob
				// type from the entry header.
				m_SingleDb.UpdateBlobLocation(localHeader.ObjectGuid, localHeader.BlobResType, newLocation);
			}
		}

		public void ShrinkSingleDatabase()
		{
			m_SingleDb.ShrinkDatabase();
		}
		#endregion


		//----------------------------------------------------------------------
		#region Object static methods
		public static void GetHeaderInfo(out Guid hashID, out Guid compressionID, Stream stream, ISingleDatabase singleDatabase)
		{
			// Set at start of file
			long curPos = stream.Position;
			stream.Seek(0, SeekOrigin.Begin);

			// Reads the header bytes into a separate buffer through a plain BinaryReader, so no
			// hashing or entry footer check takes place. The caller's position is restored at the
			// end.
			BlobLocationData location = GetHeaderLocation(singleDatabase);

			// Read header
			stream.Seek(location.Offset, SeekOrigin.Begin);
			byte[] rawData = new byte[location.BlobSize];
			// Any short read is treated as a corrupt header.
			if (rawData.Length != stream.Read(rawData, 0, rawData.Length))
			{
				throw new InvalidDataException(Container.Properties.Resources.ResCStream_CorruptHeader);
			}

			MemoryStream memStream = new MemoryStream(rawData);
			using (BinaryReader reader = new BinaryReader(memStream))
			{
				StreamHeader header = StreamHeader.DeserializeVersion1(reader);
				hashID = header.GuidChecksum;
				compressionID = header.GuidCompressor;
			}

			// Set at read position again
			stream.Seek(curPos, SeekOrigin.Begin);
		}

		/// <summary>
		/// Exactly one header object must be indexed under the session GUID; zero or several throw.
		/// </summary>
		static BlobLocationData GetHeaderLocation(ISingleDatabase singleDatabase)
		{
			// Find header
			List<Guid> listObjects = singleDatabase.GetAvailableObjectGuids(ContainerConstants.StreamHeaderObjResType, ContainerConstants.HeaderFooterSessionGuid);
			if (0 == listObjects.Count)
			{
				throw new InvalidDataException(Container.Properties.Resources.ResCStream_NoHeader);
			}
			if (1 < listObjects.Count)
			{
				throw new InvalidDataException(Container.Properties.Resources.ResCStream_TooManyHeaders);
			}

			return singleDatabase.GetBlob(listObjects[0], ContainerConstants.StreamHeaderBlobResType);
		}

		/// <summary>
		/// Reads from the reader's current position rather than seeking. The entry header is read
		/// and discarded, and the index supplies the header body's length.
		/// </summary>
		void ReadHeader(out StreamHeader header, HashableBinaryReader reader)
		{
			// Find header
			BlobLocationData location = GetHeaderLocation(m_SingleDb);

			// Read header
			EntryHeader.Deserialize(reader);
			header = StreamHeader.Deserialize(reader, location.BlobSize);

			// Read footer, ensure "footer exists", not that checksum is correct
			long entryPos = reader.BaseStream.Position;
			// Waits until the stream holds the whole entry footer, whose size depends on the
			// checksum length just read from the header.
			ReadWriteUtilities.WaitForBytesInStream(reader.BaseStream, entryPos + ReadWriteUtilities.GetEntryFooterSize(header.ChecksumLength));
			// Throws on a checksum mismatch as well as on a missing footer.
			EntryFooter.Deserialize(reader, true);
		}

		/// <summary>
		/// Returns the session footer GUIDs so that ReadSessionFooter can reuse the lookup;
		/// read-only opens use it only for logging.
		/// </summary>
		List<Guid> LogSessionFooter()
		{
			List<Guid> listObjects = m_SingleDb.GetAvailableObjectGuids(ContainerConstants.SessionFooterObjResType, ContainerConstants.HeaderFooterSessionGuid);
			if (m_Log.IsDebugEnabled)
			{
				m_Log.Debug(string.Format(Container.Properties.Resources.ResCStream_NumberSessionFooter, listObjects.Count, StreamID));
			}

			return listObjects;
		}

		void ReadSessionFooter(int checksumLength)
		{
			// Find footer
			List<Guid> listObjects = LogSessionFooter();
			List<long> listFooterOffsets = new List<long>(listObjects.Count);
			foreach (Guid guid in listObjects)
			{
				BlobLocationData location = m_SingleDb.GetBlob(guid, ContainerConstants.SessionFooterBlobResType);
				listFooterOffsets.Add(location.Offset);
			}

			listFooterOffsets.Sort(); // Assume container is actually written from start to end

			if (0 < listFooterOffsets.Count)
			{
				// Pick last footer
				EntryHeader header;
				// Only the footer at the highest offset is read; its entry header lies just before
				// that offset.
				ReadHeaderHelper(out header, m_Reader, listFooterOffsets[listFooterOffsets.Count - 1]);

				EntryFooter footer;
				SessionFooter sessionFooter;
				ReadSessionFooterHelper(ref header, out footer, out sessionFooter, m_Reader, checksumLength);

				// Add footer to checksum stream at stream startup
				m_csWriteStream.Write(sessionFooter.Checksum, 0, sessionFooter.Checksum.Length);
				m_csWriteStream.Write(footer.Checksum, 0, footer.Checksum.Length);
			}
			else
			{
				// With no earlier footer, the new session hash starts empty.
				m_Log.Info(string.Format(Container.Properties.Resources.ResCStream_NoSessionFooter, StreamID));
			}
		}

		void AddSessionFooter()
		{
			if (!m_SessionFooterWritten)
			{
				Guid guidFooter = Guid.NewGuid();
				// StopHash ends the session hash, which covers the seed from the previous footer
				// and every entry checksum written since StartHash.
				SessionFooter footer = new SessionFooter(DataSourceID, m_csWriteStream.StopHash());
				BlobLocationData location = StreamObject(ContainerConstants.SessionFooterObjResType, ContainerConstants.SessionFooterBlobResType, delegate(HashableBinaryWriter localWriter)
				{
					footer.Serialize(localWriter);
				}, ref guidFooter);
				m_SingleDb.AddObject(ContainerConstants.HeaderFooterSessionGuid, guidFooter, ContainerConstants.SessionFooterObjResType, ContainerConstants.SessionFooterBlobResType, location, null, null);

				// Set only after both the stream write and the index entry succeed, so an
				// exception lets a later call try again.
				m_SessionFooterWritten = true;
			}
		}
		#endregion


		//----------------------------------------------------------------------
		#region Object private methods
		void AddObjectPrecondition(IMetadata metadata, IEnumerable<GuidRelation> relations)
		{
			// Read-only instances have no writer, so every add throws NotSupportedException.
			if (null == m_Writer)
			{
				throw new NotSupportedException(Container.Properties.Resources.ResCStream_CannotWriteInvalidMode);
			}
		}

		BlobLocationData StreamObject(ObjectResourceType objectResType, BlobResourceType blobResType, DoStreamObject doStreamObj, ref Guid guid)
		{
			EntryHeader header = new EntryHeader(objectResType, blobResType, guid);
			// Starts with size zero; the real size and checksum are filled in when
			// StreamObjectHelper serializes the footer.
			EntryFooter footer = new EntryFooter(0);

			if (m_Log.IsDebugEnabled)
			{
				m_Log.Debug(string.Format(Container.Properties.Resources.ResCStream_AddBlobHeader, header.ObjectGuid, header.ObjectResType, header.BlobResType, header.BinarySize));
			}

			return StreamObjectHelper(ref header, ref footer, StreamID, m_Writer, m_csWriteStream, doStreamObj);
		}

		static BlobLocationData StreamObjectHelper(ref EntryHeader header, ref EntryFooter footer, uint streamID, HashableBinaryWriter writer, HashableStream csWriteStream, DoStreamObject doStreamObj)
		{
			// Always appends at the end of the stream, whatever the current position.
			writer.BaseStream.Seek(0, SeekOrigin.End);
			header.Serialize(writer);
			// The body's start offset, which readers later step back from to find the entry
			// header.
			long offset = writer.BaseStream.Position;
			doStreamObj(writer);

			footer.Serialize(writer); // Will update checksum as well
			writer.Flush();
			// Each entry checksum is appended to the running checksum stream, so a later session
			// footer covers it.
			csWriteStream.Write(footer.Checksum, 0, footer.Checksum.Length);
			csWriteStream.Flush();

			// The returned size is the footer's counted entry size, which CheckEntryHeaderFooter
			// compares with the index during transfer.
			return new BlobLocationData(streamID, offset, footer.EntrySize, footer.Checksum);
		}

		static void ReadHeaderHelper(out EntryHeader header, HashableBinaryReader reader, long offset)
		{
			// Offsets point past the entry header, so the seek starts EntryHeaderSize bytes
			// earlier; offset 1000 with an H-byte header seeks to 1000 − H.
			reader.BaseStream.Seek(offset - ReadWriteUtilities.EntryHeaderSize, SeekOrigin.Begin);
			header = EntryHeader.Deserialize(reader);
		}

		static void GetBlobHelper(out EntryFooter footer, HashableBinaryReader reader, IObjectReader objReader, long size)
		{
			// The read range is set to the body size while objReader runs and is cleared before
			// the footer is read.
			reader.SetReadRange(size);
			objReader.Read(reader.BaseStream);
			reader.ClearReadRange();

			footer = EntryFooter.Deserialize(reader, true);
		}

		static void ReadSessionFooterHelper(ref EntryHeader header, out EntryFooter footer, out SessionFooter sessionFooter, HashableBinaryReader reader, int checksumLength)
		{
			// Both resource types must match the session footer constants; otherwise it throws
			// before reading any footer bytes.
			if ((header.ObjectResType != ContainerConstants.SessionFooterObjResType) || (header.BlobResType != ContainerConstants.SessionFooterBlobResType))
			{
				throw new InvalidDataException(Container.Properties.Resources.ResCStream_InvalidSessionFooter);
			}

			// Read footer, ensure "footer exists", not that checksum is correct
			sessionFooter = SessionFooter.Deserialize(reader, checksumLength);
			footer = EntryFooter.Deserialize(reader, true);
		}

		static void CheckEntryHeaderFooter(BlobLocationExData location, EntryHeader header, EntryFooter footer)
		{
			// The index entry and the stream must agree on object GUID, blob type and size. A
			// mismatch throws before anything is written to the journal for that entry.
			if (header.ObjectGuid != location.Guid)
			{
				string sMsg = string.Format(Container.Properties.Resources.ResCStream_MismatchHeaderGuid, location.Guid, header.ObjectGuid);
				throw new InvalidDataException(sMsg);
			}
			if (header.BlobResType.Value != location.BlobResType) // Not allowed to mismatch
			{
				string sMsg = string.Format(Container.Properties.Resources.ResCStream_MismatchHeaderBlobRes, location.BlobResType, header.BlobResType);
				throw new InvalidDataException(sMsg);
			}
			if (footer.EntrySize != location.BlobSize)
			{
				string sMsg = string.Format(Container.Properties.Resources.ResCStream_MismatchHeaderBlobSize, location.BlobSize, footer.EntrySize);
				throw new InvalidDataException(sMsg);
			}
		}
		#endregion

		static int CompareBlobLocationOffset(BlobLocationExData left, BlobLocationExData right)
		{
			// Sorts ascending by stream offset for List.Sort.
			return left.Offset.CompareTo(right.Offset);
		}
	}
}
