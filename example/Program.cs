/*
 * Runs the storage end to end against a throwaway repository. Main creates and mounts a
 * repository, then creates a project in it. It hands the project to RunStorage and the bridge
 * example, then runs the method set example in the same work folder. RunStorage writes two related
 * objects into a sandbox, reads them back through a second sandbox opened for reading, and deletes
 * that sandbox. The unmount and save sit in a finally block, so they run even when a step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BellaVia.Data;
using BellaVia.Storage;

namespace BellaVia.Example
{
    /// <summary>
    /// Uses the storage as a caller does and prints what it reads back.
    /// </summary>
    internal static class Program
    {
        static int Main(string[] args)
        {
            // With no argument the work folder is a new name under the temp path; the GUID in "N"
            // form (32 hex digits, no dashes) keeps runs apart.
            string workDir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "bellavia-example-" + Guid.NewGuid().ToString("N"));

            IRepositoryManagement management = RepositoryManagementFactory.Create();
            IRepositoryEntry repository = management.CreateNewRepositoryUnsafe(workDir, "Repository", "example repository");
            management.MountUserRepository(repository);
            management.SaveMountedUserRepositories();
            Console.WriteLine("repository {0} at {1}", repository.RepositoryGuid, repository.RepositoryPath);
            try
            {
                IProjectMetadata projectMetadata = new ProjectMetadataFactory().Create();
                projectMetadata.Set(new Dictionary<string, KeyValuePair<string, string>> { { "owner", new KeyValuePair<string, string>("Owner", Environment.UserName) } });
                var projectFactory = new SProjectFactory();
                // The project is disposed at the end of this block, and MethodSetExample runs
                // after it using only the work folder.
                using (ISProject project = projectFactory.CreateProject(repository.RepositoryGuid, projectMetadata, new[] { "Examples" }, "Example project"))
                {
                    // A new project GUID differs from the repository GUID and the sandbox is
                    // Guid.Empty, so the text takes the "repository/project" form with no sandbox
                    // part.
                    Console.WriteLine("project {0}", projectFactory.CreateTextualRepresentation(repository.RepositoryGuid, project.ProjectGuid, Guid.Empty));
                    RunStorage(project);
                    // The bridge's project adapter owns the project and disposes it in its teardown.
                    BridgeExample.Run(project);
                }
                MethodSetExample.Run(workDir);
            }
            finally
            {
                management.UnmountUserRepository(repository.RepositoryGuid);
                management.SaveMountedUserRepositories();
            }
            return 0;
        }

        static void RunStorage(ISProject project)
        {
            // The returned id keys the name in each metadata map below and looks the names up
            // again when reading.
            long nameId = project.RegisterMetadataStrings("name", "Name");
            var objectType = new ObjectResourceType((ResourceTypeValue)100);
            var data = new BlobResourceType(ResourceTypeValue.Data);
            var note = new BlobResourceType((ResourceTypeValue)2);
            IDataSource source = new DataSourceFactory().Create("BellaVia.Example", "1.0.0.0", Environment.UserName, "", "", "");

            Guid sandboxGuid, parent, child;
            using (ISandbox sandbox = project.CreateSandbox(Metadata(nameId, "run 1"), new Guid[0], source))
            {
                sandboxGuid = sandbox.SandboxGuid;
                parent = sandbox.AddObject(objectType, new[] { Blob(data, "parent data"), Blob(note, "parent note") }, Metadata(nameId, "parent"), new GuidRelation[0]);
                // Blob(...).Value keeps just the writer for the single-blob overload; the Parent
                // relation names the object added first, which the check below reads back.
                child = sandbox.AddObject(objectType, Blob(data, "child data").Value, Metadata(nameId, "child"), new[] { new GuidRelation(parent, RelationTypeValue.Parent) });
                sandbox.CheckpointSandbox();
            }
            // Reading goes through a second sandbox opened by GUID in read mode, after the writing
            // one was checkpointed and disposed.
            using (ISandbox sandbox = project.OpenSandbox(sandboxGuid, SandboxModeValue.Read))
            {
                Console.WriteLine("sandbox {0} \"{1}\": {2} objects", sandboxGuid, sandbox.GetSandboxMetadata().StringEntries[nameId], sandbox.GetNumberOfObjects(objectType));
                foreach (Guid guid in sandbox.GetAvailableObjectGuids(objectType))
                {
                    foreach (BlobResourceType blobType in sandbox.GetAvailableBlobResourceTypesForObject(guid))
                    {
                        // Made with null Text and filled by GetBlob through Read.
                        var reader = new TextBlob(null);
                        sandbox.GetBlob(reader, guid, blobType);
                        Console.WriteLine("  {0} \"{1}\" blob {2}: {3}", guid, sandbox.GetObjectMetadata(guid).StringEntries[nameId], blobType, reader.Text);
                    }
                }
                // Index 0 takes the first parent returned; "?" is printed when it is not the
                // parent GUID.
                Console.WriteLine("  parent of child: {0}", sandbox.GetParentObjects(child, RelationTypeValue.Parent)[0] == parent ? "parent" : "?");
            }
            IDeleteSandboxInfo info = new DeleteSandboxInfoFactory().Create();
            info.User = Environment.UserName;
            info.Reason = "example finished";
            project.DeleteSandboxWithCheckpoint(sandboxGuid, info);
            foreach (KeyValuePair<Guid, IDeleteSandboxInfo> deleted in project.GetDeletedSandboxes())
            {
                Console.WriteLine("deleted sandbox {0} by {1}: {2}", deleted.Key, deleted.Value.User, deleted.Value.Reason);
            }
        }

        /// <summary>
        /// Only the string map is set; the int, double and blob maps are passed as null, and
        /// Metadata holds them as given.
        /// </summary>
        static IMetadata Metadata(long id, string value)
        {
            return new MetadataFactory().Create(null, new Dictionary<long, string> { { id, value } }, null, null);
        }

        static KeyValuePair<BlobResourceType, IObjectWriter> Blob(BlobResourceType type, string text)
        {
            return new KeyValuePair<BlobResourceType, IObjectWriter>(type, new TextBlob(text));
        }

        /// <summary>
        /// A blob of UTF-8 text.
        /// </summary>
        sealed class TextBlob : IObjectReader, IObjectWriter
        {
            public string Text;

            public TextBlob(string text)
            {
                Text = text;
            }

            public void Write(Stream writeStream)
            {
                // GetBytes writes no byte order mark, and a null Text throws here, so an instance
                // made for reading must not be written.
                byte[] bytes = Encoding.UTF8.GetBytes(Text);
                writeStream.Write(bytes, 0, bytes.Length);
            }

            public void Read(Stream readStream)
            {
                // The StreamReader is not disposed, so the stream stays open for the caller.
                Text = new StreamReader(readStream, Encoding.UTF8).ReadToEnd();
            }
        }
    }
}
