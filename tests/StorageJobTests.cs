/*
 * Runs the storage jobs end to end through the public factories and interfaces, each test on
 * projects in one temporary repository. The constructor creates the repository, mounts it as a
 * user repository and saves the mounted list, so a freshly created RepositoryManagement in a test
 * sees it; Dispose unmounts, saves and deletes the folder. Tests build projects with CreateProject
 * and write and read objects as UTF-8 text through TextBlob. Some tests damage container or
 * database bytes on disk to check that the damage is reported and that files and locks are
 * released afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BellaVia.Data;
using BellaVia.Storage;
using Xunit;

namespace BellaVia.Tests
{
    /// <summary>
    /// The storage jobs, each through the factories and interfaces a caller uses.
    /// </summary>
    public class StorageJobTests : IDisposable
    {
        /// <summary>
        /// s_Obj and s_Other are two distinct object types, so counts and GUID lists by type can
        /// tell objects apart; s_Data is the blob type under which a single-writer AddObject is
        /// read back.
        /// </summary>
        static readonly ObjectResourceType s_Obj = new ObjectResourceType((ResourceTypeValue)5);
        static readonly ObjectResourceType s_Other = new ObjectResourceType((ResourceTypeValue)6);
        static readonly BlobResourceType s_Data = new BlobResourceType(ResourceTypeValue.Data);
        /// <summary>
        /// The fourth argument is what a sandbox later reports as RegisteredOrganization, as
        /// ProjectMetadataStringsAndDataSources checks.
        /// </summary>
        static readonly IDataSource s_Source = new DataSourceFactory().Create("test", "1.0.0.0", "user", "org", "1", "2");

        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "bv-" + Guid.NewGuid().ToString("N"));
        readonly IRepositoryManagement m_Management = RepositoryManagementFactory.Create();
        readonly IRepositoryEntry m_Repository;

        public StorageJobTests()
        {
            m_Repository = m_Management.CreateNewRepositoryUnsafe(m_Dir, "repo", "test repository");
            m_Management.MountUserRepository(m_Repository);
            m_Management.SaveMountedUserRepositories();
        }

        public void Dispose()
        {
            // A fresh management loads the saved list, unmounts the repository and saves, so the
            // saved list keeps no entry for a folder that is about to be deleted.
            var management = RepositoryManagementFactory.Create();
            management.UnmountUserRepository(m_Repository.RepositoryGuid);
            management.SaveMountedUserRepositories();
            try { Directory.Delete(m_Dir, true); } catch (IOException) { }
        }

        ISProject CreateProject(string name = "project")
        {
            var metadata = new ProjectMetadataFactory().Create();
            metadata.Set(new Dictionary<string, KeyValuePair<string, string>> { { "owner", new KeyValuePair<string, string>("Owner", "me") } });
            // Every project sits under the segments a and b with the given name and carries an
            // owner entry whose value is me; two projects with the same name in one test are
            // refused.
            return new SProjectFactory().CreateProject(m_Repository.RepositoryGuid, metadata, new[] { "a", "b" }, name);
        }

        [Fact]
        public void RepositoriesAreMountedSavedAndFoundByGuidAndPath()
        {
            // A second management reads the saved mounted list, which holds the repository because
            // the constructor saved it.
            var reloaded = RepositoryManagementFactory.Create();
            Assert.Equal(m_Repository, reloaded.GetRepositoryEntry(m_Repository.RepositoryGuid));
            Assert.Contains(m_Repository, reloaded.MountedUserRepositories);
            Assert.Equal(m_Repository.RepositoryGuid, reloaded.GetRepositoryEntryForPath(m_Repository.RepositoryPath).RepositoryGuid);

            // This unmount is not saved, so the saved list still holds the repository for Dispose
            // to remove.
            reloaded.UnmountUserRepository(m_Repository.RepositoryGuid);
            Assert.Throws<ArgumentException>(() => reloaded.GetRepositoryEntry(m_Repository.RepositoryGuid));
            // After the unmount, lookup by GUID throws ArgumentException, lookup by path throws
            // InvalidOperationException, and creating a repository in the existing folder is
            // refused.
            Assert.Throws<InvalidOperationException>(() => reloaded.GetRepositoryEntryForPath(m_Dir));
            Assert.Throws<ArgumentException>(() => reloaded.CreateNewRepositoryUnsafe(m_Dir, "repo", ""));
        }

        [Fact]
        public void ProjectIsCreatedWithCookieReopenedAndLockedForASecondWriter()
        {
            Guid projectGuid;
            using (var project = CreateProject())
            {
                projectGuid = project.ProjectGuid;
                Guid cookieGuid;
                IProjectMetadata cookieMetadata;
                // The cookie lies in the user path under a, b and the project name, and holds the
                // project's GUID and metadata.
                ProjectCookie.ReadCookie(Path.Combine(m_Repository.RepositoryUserPath, "a", "b", "project"),
                    new ProjectMetadataFactory(), out cookieGuid, out cookieMetadata);
                Assert.Equal(projectGuid, cookieGuid);
                Assert.Equal("me", cookieMetadata.StringEntries["owner"].Value);
                // A duplicate name must be refused without leaving a new folder in the data path,
                // so the folder count is taken before the call and compared after it.
                int folders = Directory.GetDirectories(m_Repository.RepositoryDataPath).Length;
                Assert.Throws<ArgumentException>(() => CreateProject());
                Assert.Equal(folders, Directory.GetDirectories(m_Repository.RepositoryDataPath).Length);

                Guid sandboxGuid;
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    sandboxGuid = sandbox.SandboxGuid;
                }
                // While the first project is open, a second opener of the same project cannot
                // delete a sandbox.
                using (var second = new SProjectFactory().OpenProject(m_Repository.RepositoryGuid, projectGuid))
                {
                    Assert.Throws<InvalidOperationException>(() => second.DeleteSandbox(sandboxGuid));
                }
            }
            // Once the first project is disposed its lock is gone, and a new open is writable.
            using (var project = new SProjectFactory().OpenProject(m_Repository.RepositoryGuid, projectGuid))
            {
                Assert.Equal(projectGuid, project.ProjectGuid);
                Assert.False(project.IsReadOnly());
            }
            Assert.Throws<ArgumentException>(() => new SProjectFactory().OpenProject(m_Repository.RepositoryGuid, Guid.NewGuid()));
        }

        [Fact]
        public void ProjectInDotDDirectoryIsCreatedAndOpened()
        {
            string path = Path.Combine(m_Dir, "run.D");
            Directory.CreateDirectory(path);
            var factory = new SProjectInDotDDirectoryFactory();
            // Opening before creation and creating twice are both refused; CheckExists sees the
            // project the factory created in the folder.
            Assert.Throws<ArgumentException>(() => factory.OpenProject(path));
            Guid projectGuid;
            using (var project = factory.CreateProject(path, new ProjectMetadata()))
            {
                projectGuid = project.ProjectGuid;
            }
            Assert.True(ProjectInDotDUtilities.CheckExists(path));
            Assert.Throws<ArgumentException>(() => factory.CreateProject(path, new ProjectMetadata()));
            using (var project = factory.OpenProject(path))
            {
                Assert.Equal(projectGuid, project.ProjectGuid);
            }
        }

        [Fact]
        public void TextualRepresentationRoundTripsEveryKind()
        {
            var factory = new SProjectFactory();
            Guid r = Guid.NewGuid(), p = Guid.NewGuid(), s = Guid.NewGuid();
            // Each case gives the repository, project and sandbox GUIDs and the kind they should
            // parse back as. The DotD kinds repeat the project GUID as the repository GUID, and
            // Guid.Empty fills a part that is absent.
            var cases = new[]
            {
                Tuple.Create(r, Guid.Empty, Guid.Empty, ParsedTypeFromStringValue.Repository),
                Tuple.Create(r, p, Guid.Empty, ParsedTypeFromStringValue.Project),
                Tuple.Create(r, p, s, ParsedTypeFromStringValue.Sandbox),
                Tuple.Create(p, p, Guid.Empty, ParsedTypeFromStringValue.ProjectDotD),
                Tuple.Create(p, p, s, ParsedTypeFromStringValue.SandboxDotD),
            };
            foreach (var c in cases)
            {
                var parsed = factory.ExtractGuids(factory.CreateTextualRepresentation(c.Item1, c.Item2, c.Item3));
                Assert.Equal(c.Item4, parsed.Type);
                Assert.Equal(new[] { c.Item1, c.Item2, c.Item3 }, new[] { parsed.RepositoryGuid, parsed.ProjectGuid, parsed.SandboxGuid });
            }
            Assert.Equal(ParsedTypeFromStringValue.None, factory.ExtractGuids("no guid").Type);
            // Text with no GUID, or with four GUIDs where at most three parts exist, parses as
            // None.
            Assert.Equal(ParsedTypeFromStringValue.None, factory.ExtractGuids(r + "/" + p + "/" + s + "/" + s).Type);
        }

        [Fact]
        public void SandboxesHoldObjectsWithBlobsMetadataAndRelationsAndAreReadBack()
        {
            using (var project = CreateProject())
            {
                long name = project.RegisterMetadataStrings("name", "Name");
                long count = project.RegisterMetadataStrings("count", "Count");
                Guid parent, child, root;
                // The root sandbox carries the string entry name = first, which GetSandboxes finds
                // later.
                using (var sandbox = project.CreateSandbox(Meta(name, "first"), new Guid[0], s_Source))
                {
                    root = sandbox.SandboxGuid;
                    sandbox.StartTransaction();
                    parent = sandbox.AddObject(s_Obj, new TextBlob("parent"), Meta(name, "p"), new GuidRelation[0]);
                    // The child gets two blobs of different types, int, double and byte-array
                    // metadata under the count id with no string entries, and a Parent relation to
                    // parent.
                    child = sandbox.AddObject(s_Other, new[] { Pair(s_Data, "child"), Pair(new BlobResourceType((ResourceTypeValue)9), "extra") },
                        new Metadata(new Dictionary<long, int> { { count, 3 } }, null, new Dictionary<long, double> { { count, 1.5 } }, new Dictionary<long, byte[]> { { count, new byte[] { 1, 2 } } }),
                        new[] { new GuidRelation(parent, RelationTypeValue.Parent) });
                    // Only the committed transaction stays; the object added in the second
                    // transaction is rolled back, so parent is the only s_Obj object read back
                    // later.
                    sandbox.CommitTransaction();
                    sandbox.StartTransaction();
                    sandbox.AddObject(s_Obj, new TextBlob("rolled back"), null, new GuidRelation[0]);
                    sandbox.RollbackTransaction();
                    sandbox.CheckpointSandbox();
                    // After a checkpoint the sandbox accepts no more objects.
                    Assert.Throws<InvalidOperationException>(() => sandbox.AddObject(s_Obj, new TextBlob("late"), null, new GuidRelation[0]));
                }
                project.SetTipSandbox("tip", root);
                Guid copy;
                // This sandbox names root as its parent, and the next one is a copy of root;
                // neither appears among the root sandboxes checked below.
                using (var sandbox = project.CreateSandbox(Meta(name, "second"), new[] { root }, s_Source))
                {
                    sandbox.AddObject(s_Obj, new TextBlob("more"), null, new GuidRelation[0]);
                    sandbox.CheckpointSandbox();
                }
                using (var sandbox = project.CreateSandboxCopyOf(root, null, s_Source))
                {
                    copy = sandbox.SandboxGuid;
                    sandbox.CheckpointSandbox();
                }

                Assert.Equal(root, project.GetTipSandbox("tip"));
                Assert.Equal(new[] { root }, project.GetRootSandboxes());
                Assert.Equal(new[] { root }, project.GetSandboxes("name", "first"));
                // The second sandbox is found by its string value in the meta info of all
                // sandboxes.
                Assert.Equal("second", project.GetSandboxMetaInfo().Values.Select(m => m.StringEntries.Values.FirstOrDefault()).Single(v => v == "second"));
                using (var sandbox = project.OpenSandbox(root, SandboxModeValue.Read))
                {
                    Assert.Equal("child", Read(sandbox, child, s_Data));
                    // parent was added with a single writer, yet it reads back under s_Data like
                    // the child's s_Data blob.
                    Assert.Equal("parent", Read(sandbox, parent, s_Data));
                    Assert.Equal(2, sandbox.GetAvailableBlobResourceTypesForObject(child).Count);
                    Assert.Equal(new[] { parent }, sandbox.GetAvailableObjectGuids(s_Obj));
                    Assert.Equal(1u, sandbox.GetNumberOfObjects(s_Other));
                    Assert.Equal(new[] { parent }, sandbox.GetParentObjects(child, RelationTypeValue.Parent));
                    Assert.Equal(new[] { child }, sandbox.GetChildObjects(parent, RelationTypeValue.Parent));
                    Assert.Equal("first", sandbox.GetSandboxMetadata().StringEntries[name]);
                    var metadata = sandbox.GetObjectMetadata(child);
                    Assert.Equal(3, metadata.IntEntries[count]);
                    Assert.Equal(1.5, metadata.DoubleEntries[count]);
                    IList<int?> values = null;
                    // Values come back in the order of the GUIDs asked for: child has 3 under
                    // count, while parent has no int entry there, so its slot is null.
                    Assert.True(sandbox.GetMetadataValueFor(new[] { child, parent }, ref values, count));
                    Assert.Equal(new int?[] { 3, null }, values);
                    // A sandbox opened for reading refuses additions, and an unknown object GUID
                    // makes reading fail.
                    Assert.Throws<InvalidOperationException>(() => sandbox.AddObject(s_Obj, new TextBlob("x"), null, new GuidRelation[0]));
                    Assert.ThrowsAny<Exception>(() => Read(sandbox, Guid.NewGuid(), s_Data));
                }
                using (var sandbox = project.OpenSandbox(copy, SandboxModeValue.Read))
                {
                    Assert.Equal("child", Read(sandbox, child, s_Data));
                }
            }
        }

        [Fact]
        public void ObjectsAreRemovedOneManyAndWithChildren()
        {
            using (var project = CreateProject())
            using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
            {
                var a = sandbox.AddObject(s_Obj, new TextBlob("a"), null, new GuidRelation[0]);
                var b = sandbox.AddObject(s_Obj, new TextBlob("b"), null, new GuidRelation[0]);
                var c = sandbox.AddObject(s_Obj, new TextBlob("c"), null, new GuidRelation[0]);
                var parent = sandbox.AddObject(s_Obj, new TextBlob("p"), null, new GuidRelation[0]);
                var child = sandbox.AddObject(s_Obj, new TextBlob("c"), null, new[] { new GuidRelation(parent, RelationTypeValue.Parent) });

                // child still holds a Parent relation to parent, so removing parent alone is
                // refused; RemoveObjectAndChildObjects removes both.
                Assert.Throws<InvalidOperationException>(() => sandbox.RemoveObject(parent));
                sandbox.RemoveObject(a);
                sandbox.RemoveObjects(new[] { b, c });
                sandbox.RemoveObjectAndChildObjects(parent);
                Assert.False(sandbox.HasObject(a) || sandbox.HasObject(b) || sandbox.HasObject(parent) || sandbox.HasObject(child));
                // All five objects are gone, so the count of s_Obj is 0.
                Assert.Equal(0u, sandbox.GetNumberOfObjects(s_Obj));
            }
        }

        [Fact]
        public void SandboxesAreDeletedAndDeletionsWithCheckpointListed()
        {
            using (var project = CreateProject())
            {
                Guid plain, checkpointed;
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    plain = sandbox.SandboxGuid;
                }
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    checkpointed = sandbox.SandboxGuid;
                    sandbox.AddObject(s_Obj, new TextBlob("kept"), null, new GuidRelation[0]);
                    sandbox.CheckpointSandbox();
                }
                // The first sandbox's container carries the number 1. While another handle holds
                // it open, DeleteSandbox throws; once that handle is closed, the same call
                // succeeds.
                string plainContainer = Path.Combine(m_Repository.RepositoryDataPath, project.ProjectGuid.ToString(), NamingConvention.GetStreamContainerName(project.ProjectGuid, 1));
                using (new FileStream(plainContainer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Assert.Throws<InvalidOperationException>(() => project.DeleteSandbox(plain));
                }
                project.DeleteSandbox(plain);
                Assert.DoesNotContain(plain, project.GetSandboxes());

                var info = new DeleteSandboxInfoFactory().Create();
                info.User = "tester";
                info.Reason = "obsolete";
                // A checkpointed sandbox is deleted with the given user and reason, and
                // GetDeletedSandboxes lists it with both.
                project.DeleteSandboxWithCheckpoint(checkpointed, info);
                var deleted = project.GetDeletedSandboxes();
                Assert.Equal("tester", deleted[checkpointed].User);
                Assert.Equal("obsolete", deleted[checkpointed].Reason);
            }
        }

        [Fact]
        public void ProjectMetadataStringsAndDataSources()
        {
            using (var project = CreateProject())
            {
                long id = project.RegisterMetadataStrings("perm", "Display");
                // Registering the same name and display string again returns the same id.
                Assert.Equal(id, project.RegisterMetadataStrings("perm", "Display"));
                Assert.True(project.HasMetadataString("perm"));
                Assert.Equal(id, project.GetMetadataStringId("perm"));
                Assert.Equal(new KeyValuePair<string, string>("perm", "Display"), project.GetAllMetadataStrings()[id]);
                Assert.Throws<ArgumentException>(() => project.GetMetadataStringId("none"));
                // The owner entry set by CreateProject is found in the project metadata through
                // the id of its name.
                Assert.Equal("me", project.GetProjectMetadata().StringEntries[project.GetMetadataStringId("owner")]);

                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    Assert.Equal("org", sandbox.DataSource.RegisteredOrganization);
                }

                var stream = new MemoryStream();
                var metadata = new ProjectMetadataFactory().Create();
                metadata.Set(new Dictionary<string, KeyValuePair<string, int>> { { "n", new KeyValuePair<string, int>("N", 4) } });
                // Project metadata round-trips through a stream; eight zero bytes are not valid
                // serialized metadata and raise InvalidDataException.
                metadata.Serialize(stream);
                stream.Position = 0;
                Assert.Equal(4, new ProjectMetadataFactory().CreateFromStream(stream).IntEntries["n"].Value);
                Assert.Throws<InvalidDataException>(() => new ProjectMetadataFactory().CreateFromStream(new MemoryStream(new byte[8])));
            }
        }

        [Fact]
        public void SandboxAndProjectAreShrunk()
        {
            using (var project = CreateProject())
            {
                Guid sandboxGuid;
                string container;
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    sandboxGuid = sandbox.SandboxGuid;
                    // The 100000-character blob is removed before shrinking. The container
                    // therefore holds dead space that Shrink must give back, while both blobs of
                    // small stay readable.
                    var big = sandbox.AddObject(s_Obj, new TextBlob(new string('x', 100000)), null, new GuidRelation[0]);
                    var small = sandbox.AddObject(s_Obj, new[] { Pair(s_Data, "small"), Pair(new BlobResourceType((ResourceTypeValue)9), "note") }, null, new GuidRelation[0]);
                    sandbox.RemoveObject(big);
                    container = Directory.GetFiles(Path.Combine(m_Repository.RepositoryDataPath, project.ProjectGuid.ToString()), "*.mcf").Single();
                    long before = new FileInfo(container).Length;
                    sandbox.Shrink();
                    Assert.True(new FileInfo(container).Length < before);
                    Assert.Equal("small", Read(sandbox, small, s_Data));
                    Assert.Equal("note", Read(sandbox, small, new BlobResourceType((ResourceTypeValue)9)));
                    // A second large blob is added and removed before the checkpoint, so the
                    // project shrink below also has space to reclaim.
                    var again = sandbox.AddObject(s_Obj, new TextBlob(new string('y', 100000)), null, new GuidRelation[0]);
                    sandbox.RemoveObject(again);
                    sandbox.CheckpointSandbox();
                }
                long beforeProject = new FileInfo(container).Length;
                project.Shrink();
                Assert.True(new FileInfo(container).Length < beforeProject);
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
                {
                    // Only small remains after both shrinks.
                    Assert.Equal(1u, sandbox.GetNumberOfObjects(s_Obj));
                }

                // A container of two sessions with nothing to drop comes out of a shrink as it was.
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    sandboxGuid = sandbox.SandboxGuid;
                    sandbox.AddObject(s_Obj, new TextBlob("one"), null, new GuidRelation[0]);
                }
                // Reopening read-write adds a second session to the same container, which is the
                // second .mcf file in the folder.
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.ReadWriteAccess))
                {
                    sandbox.AddObject(s_Obj, new TextBlob("two"), null, new GuidRelation[0]);
                }
                string twoSessions = Directory.GetFiles(Path.GetDirectoryName(container), "*.mcf").Single(f => f != container);
                // The bytes are taken before the shrink and compared with the file after it.
                byte[] written = File.ReadAllBytes(twoSessions);
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
                {
                    sandbox.Shrink();
                }
                Assert.Equal(written, File.ReadAllBytes(twoSessions));
            }
        }

        [Fact]
        public void FailedShrinkFreesTheProjectAndKeepsTheWriter()
        {
            using (var project = CreateProject())
            {
                Guid sandboxGuid, late;
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    sandboxGuid = sandbox.SandboxGuid;
                    sandbox.AddObject(s_Obj, new TextBlob("payload to damage"), null, new GuidRelation[0]);
                }
                string container = Directory.GetFiles(Path.Combine(m_Repository.RepositoryDataPath, project.ProjectGuid.ToString()), "*.mcf").Single();
                byte[] bytes = File.ReadAllBytes(container);
                // Flipping every bit of the first payload byte damages the stored blob without
                // changing the file's length; the sandbox was never checkpointed and is reopened
                // read-write.
                bytes[IndexOf(bytes, System.Text.Encoding.UTF8.GetBytes("payload"))] ^= 0xFF;
                File.WriteAllBytes(container, bytes);
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.ReadWriteAccess))
                {
                    // The failed shrink must not hold on to the project: a second open of it right
                    // after succeeds, and the same sandbox still accepts and stores a new object.
                    Assert.Throws<InvalidDataException>(() => sandbox.Shrink());
                    using (new SProjectFactory().OpenProject(m_Repository.RepositoryGuid, project.ProjectGuid))
                    {
                    }
                    late = sandbox.AddObject(s_Obj, new TextBlob("late"), null, new GuidRelation[0]);
                }
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
                {
                    Assert.Equal("late", Read(sandbox, late, s_Data));
                }
            }
        }

        [Fact]
        public void DamagedContainerIsReported()
        {
            using (var project = CreateProject())
            {
                Guid sandboxGuid, objectGuid;
                using (var sandbox = project.CreateSandbox(null, new Guid[0], s_Source))
                {
                    sandboxGuid = sandbox.SandboxGuid;
                    objectGuid = sandbox.AddObject(s_Obj, new TextBlob("payload to damage"), null, new GuidRelation[0]);
                    sandbox.CheckpointSandbox();
                }
                string container = Directory.GetFiles(Path.Combine(m_Repository.RepositoryDataPath, project.ProjectGuid.ToString()), "*.mcf").Single();
                byte[] bytes = File.ReadAllBytes(container);
                int at = IndexOf(bytes, System.Text.Encoding.UTF8.GetBytes("payload"));
                // XOR with 0xFF flips every bit and a second XOR restores the byte, so 0x70
                // becomes 0x8F and then 0x70 again; the first flip damages the payload, and the
                // second undoes it before the next damage.
                bytes[at] ^= 0xFF;
                File.WriteAllBytes(container, bytes);
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
                {
                    Assert.Throws<InvalidDataException>(() => Read(sandbox, objectGuid, s_Data));
                }
                bytes[at] ^= 0xFF;
                // The next damage hits the first occurrence of the four bytes BitConverter gives
                // for 0xBFACF001, held in format; with that byte flipped, shrinking the sandbox is
                // reported as InvalidDataException.
                int format = IndexOf(bytes, BitConverter.GetBytes(0xBFACF001u));
                bytes[format] ^= 0xFF;
                File.WriteAllBytes(container, bytes);
                using (var sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
                {
                    Assert.Throws<InvalidDataException>(() => sandbox.Shrink());
                }
            }
        }

        [Fact]
        public void DamagedProjectDatabaseIsReportedAndReleased()
        {
            Guid projectGuid;
            using (var project = CreateProject())
            {
                projectGuid = project.ProjectGuid;
            }
            string database = Path.Combine(m_Repository.RepositoryDataPath, projectGuid.ToString(), NamingConvention.ProjectFileName + NamingConvention.ExtensionIndex);
            // File.OpenWrite starts at byte 0 without truncating, so the first 100 bytes of the
            // project database become zeros and the rest stays.
            using (var file = File.OpenWrite(database))
            {
                file.Write(new byte[100], 0, 100);
            }
            Assert.ThrowsAny<Exception>(() => new SProjectFactory().OpenProject(m_Repository.RepositoryGuid, projectGuid));
            // The failed open must not leave the database file open in this process.
            Assert.DoesNotContain(database, OpenFiles());
            // A reference left taken is reported from its finalizer, which must not end the process.
            LeaveAReferenceTaken();
            // Collecting and then waiting for finalizers makes that finalizer run inside this
            // test.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Without inlining, the object is created in its own frame, so nothing in the test's frame
        /// keeps it reachable at GC.Collect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void LeaveAReferenceTaken()
        {
            new SharedDisposeReference<MemoryStream>(new MemoryStream());
        }

        [DllImport("libc")]
        static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// The files this process holds open.
        /// </summary>
        static IEnumerable<string> OpenFiles()
        {
            var buffer = new byte[4096];
            // On Linux each entry in /proc/self/fd links to what that descriptor has open.
            // readlink returns the target's length without a terminating zero, or -1 on failure,
            // which the length check skips. Targets longer than the buffer come back cut short.
            foreach (var fd in Directory.GetFiles("/proc/self/fd"))
            {
                int length = readlink(fd, buffer, buffer.Length);
                if (length > 0) yield return System.Text.Encoding.UTF8.GetString(buffer, 0, length);
            }
        }

        static IMetadata Meta(long id, string value)
        {
            // Only the string dictionary has an entry; the int, double and byte-array dictionaries
            // are empty.
            return new Metadata(new Dictionary<long, int>(), new Dictionary<long, string> { { id, value } },
                new Dictionary<long, double>(), new Dictionary<long, byte[]>());
        }

        static KeyValuePair<BlobResourceType, IObjectWriter> Pair(BlobResourceType type, string text)
        {
            return new KeyValuePair<BlobResourceType, IObjectWriter>(type, new TextBlob(text));
        }

        static string Read(ISandbox sandbox, Guid objectGuid, BlobResourceType type)
        {
            // The reader starts with no text; GetBlob hands it the blob stream, and Read fills
            // Text.
            var reader = new TextBlob(null);
            sandbox.GetBlob(reader, objectGuid, type);
            return reader.Text;
        }

        /// <summary>
        /// A blob of UTF-8 text.
        /// </summary>
        class TextBlob : IObjectReader, IObjectWriter
        {
            public string Text;
            public TextBlob(string text) { Text = text; }
            /// <summary>
            /// Writes the UTF-8 bytes of Text; Read decodes the whole stream to its end, so the two
            /// round-trip any text.
            /// </summary>
            public void Write(Stream s) { var b = System.Text.Encoding.UTF8.GetBytes(Text); s.Write(b, 0, b.Length); }
            public void Read(Stream s) { Text = new StreamReader(s).ReadToEnd(); }
        }

        static int IndexOf(byte[] haystack, byte[] needle)
        {
            // A plain forward search that returns the first index where needle matches, or -1; for
            // haystack 1,2,3,2,3 and needle 2,3 it returns 1.
            for (int i = 0; i + needle.Length <= haystack.Length; ++i)
            {
                if (haystack.Skip(i).Take(needle.Length).SequenceEqual(needle)) return i;
            }
            return -1;
        }
    }
}
