using System;
using System.Collections.Generic;
using System.IO;
using BellaVia.Data;
using BellaVia.Storage;
using BellaVia.Storage.Utilities;
using Xunit;

namespace BellaVia.Tests
{
    public class StorageRoundTripTests : IDisposable
    {
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "bv-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try { Directory.Delete(m_Dir, true); } catch (IOException) { }
        }

        [Fact]
        public void ObjectWithTwoBlobsAndMetadataSurvivesCheckpointAndReadOnlyOpen()
        {
            var projectGuid = Guid.NewGuid();
            var blobA = new BlobResourceType(ResourceTypeValue.Data);
            var blobB = new BlobResourceType((ResourceTypeValue)7);
            Guid sandboxGuid, objectGuid = Guid.NewGuid();
            using (var project = new SProject(Guid.NewGuid(), m_Dir, projectGuid, "p", new ProjectMetadata(), true, new MetadataFactory(), new GuidHelper()))
            {
                long id = project.RegisterMetadataStrings("name", "Name");
                using (var sandbox = project.CreateSandbox(null, new Guid[0], new DataSource("test", "1.0.0.0", "user", "org", "1", "2")))
                {
                    sandboxGuid = sandbox.SandboxGuid;
                    sandbox.AddObject(objectGuid, new ObjectResourceType((ResourceTypeValue)5),
                        new[] { Pair(blobA, "first"), Pair(blobB, "second blob") },
                        Meta(id, "value"), new GuidRelation[0]);
                    sandbox.CheckpointSandbox();
                }
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
                {
                    Assert.Equal("first", Read(sandbox, objectGuid, blobA));
                    Assert.Equal("second blob", Read(sandbox, objectGuid, blobB));
                    Assert.Equal("value", sandbox.GetObjectMetadata(objectGuid).StringEntries[id]);
                }
            }
        }

        internal static IMetadata Meta(long id, string value)
        {
            return new Metadata(new Dictionary<long, int>(), new Dictionary<long, string> { { id, value } },
                new Dictionary<long, double>(), new Dictionary<long, byte[]>());
        }

        internal static KeyValuePair<BlobResourceType, IObjectWriter> Pair(BlobResourceType type, string text)
        {
            return new KeyValuePair<BlobResourceType, IObjectWriter>(type, new TextBlob(text));
        }

        internal static string Read(ISandbox sandbox, Guid objectGuid, BlobResourceType type)
        {
            var reader = new TextBlob(null);
            sandbox.GetBlob(reader, objectGuid, type);
            return reader.Text;
        }

        /// <summary>
        /// A blob of UTF-8 text.
        /// </summary>
        internal class TextBlob : IObjectReader, IObjectWriter
        {
            public string Text;
            public TextBlob(string text) { Text = text; }
            public void Write(Stream s) { var b = System.Text.Encoding.UTF8.GetBytes(Text); s.Write(b, 0, b.Length); }
            public void Read(Stream s) { Text = new StreamReader(s).ReadToEnd(); }
        }
    }
}
