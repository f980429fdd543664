/*
 * Drives the bridge functions in Module1 from C# through raw pointers, as the native host does,
 * against a project in a fresh temporary folder. Native memory comes from Module1.@new and is
 * returned through Module1.delete, DeleteProjectAdapter or the stream adapter destroy functions,
 * with each test releasing what it allocates. The tests cover several areas: sandbox creation,
 * read-only open, references and deletion through a project adapter; blob bytes through the output
 * and input stream adapters; the errors a read-only or project-less adapter gives; and how the
 * input adapter reports end and position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BellaVia.BlobResult;
using BellaVia.Data;
using BellaVia.Storage;
using Xunit;

namespace BellaVia.Tests
{
    /// <summary>
    /// The bridge as its native host uses it: the host lays out the project adapter (read-only
    /// flag +0, project +4, factories +8 and +12, log +16), has Module1 build the stream adapters
    /// (state +4, look-ahead +12) and calls Module1.
    /// </summary>
    public unsafe class BridgeTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder named with a fresh GUID, so runs share no files.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "bv-" + Guid.NewGuid().ToString("N"));
        readonly SProject m_Project;
        /// <summary>
        /// Set up once by InitMetaDataEntryVector and passed wherever a creation call takes
        /// metadata entries; it is freed in Dispose.
        /// </summary>
        readonly IntPtr m_NoEntries = (IntPtr)Module1.InitMetaDataEntryVector((std.MetaDataEntryVector*)Module1.@new(16u));

        public BridgeTests()
        {
            m_Project = new SProject(Guid.NewGuid(), m_Dir, Guid.NewGuid(), "p", new ProjectMetadata(), true, new MetadataFactory(), new GuidHelper());
        }

        public void Dispose()
        {
            // The project is disposed so its files are released before the folder is deleted; an
            // IOException on delete is ignored so cleanup never fails a test.
            Module1.delete((void*)m_NoEntries);
            m_Project.Dispose();
            try { Directory.Delete(m_Dir, true); } catch (IOException) { }
        }

        internal static CProjectAdapter* Adapter(ISProject project, bool readOnly)
        {
            // Twenty bytes hold the one-byte flag in the first four-byte slot, followed by four
            // four-byte handles; the caller frees the block with DeleteProjectAdapter.
            CProjectAdapter* e = (CProjectAdapter*)Module1.@new(20u);
            *(byte*)e = readOnly ? (byte)1 : (byte)0;
            Module1.InitProjectHandle((msclr.AutoProjectRoot*)((byte*)e + 4), project);
            Module1.InitMetadataFactoryHandle((msclr.AutoMetadataFactoryRoot*)((byte*)e + 8), new MetadataFactory());
            Module1.InitDataSourceFactoryHandle((msclr.AutoDataSourceFactoryRoot*)((byte*)e + 12), new DataSourceFactory());
            Module1.InitLogRoot((msclr.AutoLogRoot*)((byte*)e + 16), Common.Logging.LogManager.GetLogger("bridge"));
            return e;
        }

        [Fact]
        public void ResultSandboxIsCreatedOpenedReadOnlyWithReferencesAndDeleted()
        {
            long id = m_Project.RegisterMetadataStrings("name", "Name");
            CProjectAdapter* e = Adapter(m_Project, false);
            Guid none = Guid.Empty, parent, child;
            using (ISandbox sandbox = Module1.CreateSandbox(e, &none, (std.MetaDataEntryVector*)m_NoEntries))
            {
                parent = sandbox.SandboxGuid;
                // The checkpoint is what lets the next call open the sandbox read-only;
                // SandboxWithoutCheckpointIsRefusedOnReadOnlyOpen shows the open failing without
                // it.
                sandbox.CheckpointSandbox();
            }
            using (ISandbox sandbox = Module1.OpenSandboxReadOnly(e, (BELLAVIA.BFL.GENERIC.Guid*)&parent))
            {
                Assert.Equal(SandboxModeValue.Read, sandbox.Mode);
            }
            using (ISandbox sandbox = Module1.CreateSandboxWithReferences(e, &parent, (std.MetaDataEntryVector*)m_NoEntries))
            {
                child = sandbox.SandboxGuid;
                Assert.Equal(new[] { parent }, sandbox.GetParentSandboxes());
            }
            // Deleting the child leaves the parent as the project's only sandbox.
            Module1.DeleteSandbox(e, &child);
            Assert.Equal(new[] { parent }, m_Project.GetSandboxes());
            Assert.Equal("Name", Module1.GetAllMetadataStrings(e)[id].Value);
            Module1.DeleteProjectAdapter(e);
        }

        [Fact]
        public void BlobStreamsThroughTheOutputAndInputAdapters()
        {
            CManagedOStreamAdapter o;
            CManagedIStreamAdapter i;
            var target = new MemoryStream();
            Module1.ConstructOStreamAdapter(&o, target);
            byte[] blob = { 1, 2, 3, 250 };
            fixed (byte* src = blob) { Module1.OStreamWrite(&o, src, 4u); }
            // The output adapter is destroyed before target is read back, and a fresh MemoryStream
            // over those bytes feeds the input adapter.
            Module1.DestroyOStreamAdapter(&o);

            Module1.ConstructIStreamAdapter(&i, new MemoryStream(target.ToArray()));
            byte[] read = new byte[4];
            fixed (byte* dst = read) { Assert.Equal(4u, Module1.IStreamRead(&i, dst, 4u)); }
            Assert.Equal(blob, read);
            Assert.True(Module1.IStreamAtEnd(&i));
            Module1.DestroyIStreamAdapter(&i);
        }

        [Fact]
        public void ByteArrayIsWrittenAndReadBackAsABlob()
        {
            var data = new BlobResourceType(ResourceTypeValue.Data);
            byte[] blob = { 9, 8, 7, 6, 5 };
            var reader = new ObjectReaderBlob();
            using (ISandbox sandbox = m_Project.CreateSandbox(null, new Guid[0], new DataSourceFactory().Create("t", "1", "u", "o", "s", "l")))
            {
                Guid objectGuid = sandbox.AddObject(new ObjectResourceType((ResourceTypeValue)5),
                    new[] { new KeyValuePair<BlobResourceType, IObjectWriter>(data, new ObjectWriterBlob(blob)) }, null, new GuidRelation[0]);
                sandbox.GetBlob(reader, objectGuid, data);
            }
            Assert.Equal(blob, reader.Blob);
        }

        [Fact]
        public void ByteArrayIsReadWholeFromAStreamOfShortReads()
        {
            byte[] blob = new byte[10000];
            // The fixed seed gives the same 10000 bytes on every run.
            new Random(3).NextBytes(blob);
            var reader = new ObjectReaderBlob();
            reader.Read(new ShortReads(blob));
            Assert.Equal(blob, reader.Blob);
        }

        sealed class ShortReads : MemoryStream
        {
            public ShortReads(byte[] data) : base(data) { }
            /// <summary>
            /// Each read returns at most 1000 bytes, so 10000 bytes take at least ten reads and the
            /// reader must keep going until the stream ends.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 1000)); }
        }

        [Fact]
        public void WithoutProjectNothingIsOpened()
        {
            CProjectAdapter* e = Adapter(null, false);
            Guid guid = Guid.NewGuid();
            // With no project in the adapter, the open returns null rather than throwing.
            Assert.Null(Module1.OpenSandboxReadOnly(e, (BELLAVIA.BFL.GENERIC.Guid*)&guid));
            Module1.DeleteProjectAdapter(e);
        }

        [Fact]
        public void ReadOnlyAdapterRefusesToCreateAndDelete()
        {
            IntPtr e = (IntPtr)Adapter(m_Project, true);
            // The GUID lives in native memory because C# does not allow taking the address of a
            // local that a lambda captures; e is held as an IntPtr and cast inside the lambdas.
            IntPtr none = (IntPtr)Module1.@new(16u);
            *(Guid*)none = Guid.Empty;
            var error = Assert.Throws<CBlobResultExceptionManaged>(() => { Module1.CreateSandbox((CProjectAdapter*)e, (Guid*)none, (std.MetaDataEntryVector*)m_NoEntries); });
            // A read-only adapter refuses creation with this code and throws on deletion too, so
            // the project ends with no sandboxes.
            Assert.Equal(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_STORAGE_NO_CHANGES_TO_COMMIT, error.ErrorCode);
            Assert.Throws<CBlobResultExceptionManaged>(() => Module1.DeleteSandbox((CProjectAdapter*)e, (Guid*)none));
            Assert.Empty(m_Project.GetSandboxes());
            Module1.delete((void*)none);
            Module1.DeleteProjectAdapter((CProjectAdapter*)e);
        }

        [Fact]
        public void SandboxWithoutCheckpointIsRefusedOnReadOnlyOpen()
        {
            IntPtr e = (IntPtr)Adapter(m_Project, false);
            IntPtr guid = (IntPtr)Module1.@new(16u);
            *(Guid*)guid = Guid.Empty;
            // The same 16-byte block first holds the empty GUID for creation and then receives the
            // new sandbox's GUID for the open.
            using (ISandbox sandbox = Module1.CreateSandbox((CProjectAdapter*)e, (Guid*)guid, (std.MetaDataEntryVector*)m_NoEntries)) { *(Guid*)guid = sandbox.SandboxGuid; }
            var error = Assert.Throws<CBlobResultExceptionManaged>(() => { Module1.OpenSandboxReadOnly((CProjectAdapter*)e, (BELLAVIA.BFL.GENERIC.Guid*)guid); });
            // The sandbox was never checkpointed, so a read-only open reports its root folder
            // header as corrupted.
            Assert.Equal(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_ROOTFOLDER_HEADER_CORRUPTED, error.ErrorCode);
            Module1.delete((void*)guid);
            Module1.DeleteProjectAdapter((CProjectAdapter*)e);
        }

        [Fact]
        public void ValueHandleReadsBackTheStoredValue()
        {
            CrtImplementationDetails.ObjectRoot handle;
            Module1.InitValueHandle(&handle, 42);
            // The int is boxed on the way in, so it is compared as a boxed 42.
            Assert.Equal((object)42, Module1.GetValueHandle(&handle));
        }

        [Fact]
        public void StreamErrorIsRecordedAsBadStateForTheNativeSide()
        {
            CManagedOStreamAdapter o;
            // The MemoryStream is not writable, so the one-byte write fails inside the adapter;
            // the failure shows as the state value at offset 4 going from Good to Bad, not as an
            // exception.
            Module1.ConstructOStreamAdapter(&o, new MemoryStream(new byte[4], false));
            Assert.Equal((int)BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, *(int*)((byte*)&o + 4));
            byte b = 1;
            Module1.OStreamWrite(&o, &b, 1u);
            Assert.Equal((int)BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Bad, *(int*)((byte*)&o + 4));
            Module1.DestroyOStreamAdapter(&o);
        }

        [Fact]
        public void LookAheadEndsAShortReadAndThenReadsNothing()
        {
            CManagedIStreamAdapter i;
            Module1.ConstructIStreamAdapter(&i, new MemoryStream(new byte[] { 4, 5 }));
            byte* dst = stackalloc byte[8];
            // Asking for 8 bytes of a 2-byte stream returns 2, and the look-ahead then marks the
            // end, so the next read copies 0.
            Assert.Equal(2u, Module1.IStreamRead(&i, dst, 8u));
            Assert.True(Module1.IStreamAtEnd(&i));
            Assert.Equal(0u, Module1.IStreamRead(&i, dst, 8u));
            Module1.DestroyIStreamAdapter(&i);
        }

        [Fact]
        public void EmptyReadCopiesNothingAndPositionAtEndIsTheStreams()
        {
            CManagedIStreamAdapter i;
            Module1.ConstructIStreamAdapter(&i, new MemoryStream(new byte[] { 4, 5, 6 }));
            byte* dst = stackalloc byte[4];
            dst[0] = 0;
            // A zero-length read leaves dst untouched and the position at 0; after all three bytes
            // are read, the position is 3, the stream's own.
            Assert.Equal(0u, Module1.IStreamRead(&i, dst, 0u));
            Assert.Equal(0, dst[0]);
            Assert.Equal(0L, Module1.IStreamPosition(&i));
            Assert.Equal(3u, Module1.IStreamRead(&i, dst, 4u));
            Assert.Equal(3L, Module1.IStreamPosition(&i));
            Module1.DestroyIStreamAdapter(&i);
        }
    }
}
