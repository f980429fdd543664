/*
 * Runs one pass of a project adapter from start to end. It fills the adapter's native slots, then
 * creates, checkpoints, reopens, extends and deletes sandboxes through it. It then writes a small
 * byte array through an output stream adapter and reads it back through an input adapter. Every
 * Module1 sandbox call takes the same adapter pointer, so the adapter must stay allocated until it
 * is freed at the end.
 */
using System;
using System.IO;
using BellaVia.BlobResult;
using BellaVia.Data;
using BellaVia.Storage;

namespace BellaVia.Example {
  /// <summary>
  /// The native host's part of the bridge: it lays out the project adapter in native memory as
  /// the 32-bit caller did (read-only flag +0, project +4, metadata factory +8, data-source
  /// factory +12, log +16), builds the stream adapters through the module's constructors and
  /// calls the module. The adapter owns the project: its teardown disposes it.
  /// </summary>
  internal static unsafe class BridgeExample {
    internal static void Run(ISProject project) {
      // Twenty bytes hold five 4-byte slots, at offsets 0, 4, 8, 12 and 16.
      CProjectAdapter* adapter = (CProjectAdapter*)Module1.@new(20u);
      *(byte*)adapter = 0;
      Module1.InitProjectHandle((msclr.AutoProjectRoot*)((byte*)adapter + 4), project);
      Module1.InitMetadataFactoryHandle((msclr.AutoMetadataFactoryRoot*)((byte*)adapter + 8), new MetadataFactory());
      Module1.InitDataSourceFactoryHandle((msclr.AutoDataSourceFactoryRoot*)((byte*)adapter + 12), new DataSourceFactory());
      Module1.InitLogRoot((msclr.AutoLogRoot*)((byte*)adapter + 16), Common.Logging.LogManager.GetLogger("BridgeExample"));
      std.MetaDataEntryVector* entries = stackalloc std.MetaDataEntryVector[1];
      Module1.InitMetaDataEntryVector(entries);

      // The result is filled in the first using block and is read again when reopening and when
      // creating with references.
      Guid parent = Guid.Empty, result;
      using (ISandbox sandbox = Module1.CreateSandbox(adapter, &parent, entries)) {
        result = sandbox.SandboxGuid;
        sandbox.CheckpointSandbox();
        Console.WriteLine("result sandbox {0} created, checkpoint {1}", result, sandbox.HasCheckpoint);
      }
      // Taking the address of result reinterprets its 16 bytes as the module's Guid type.
      using (ISandbox sandbox = Module1.OpenSandboxReadOnly(adapter, (BELLAVIA.BFL.GENERIC.Guid*)&result)) {
        Console.WriteLine("opened read-only: mode {0}", sandbox.Mode);
      }
      Console.Write("metadata strings:");
      foreach (var entry in Module1.GetAllMetadataStrings(adapter)) {
        Console.Write(" {0}={1}", entry.Key, entry.Value.Key);
      }
      Console.WriteLine();
      // A checkpointed sandbox stays; the one deleted is a result that refers to it.
      Guid child;
      using (ISandbox sandbox = Module1.CreateSandboxWithReferences(adapter, &result, entries)) {
        child = sandbox.SandboxGuid;
        Console.WriteLine("result {0} created with references to {1}", child, sandbox.GetParentSandboxes()[0]);
      }
      // Deleting happens after the using block has already disposed the sandbox object.
      Module1.DeleteSandbox(adapter, &child);
      Console.WriteLine("deleted {0}; sandboxes left: {1}", child, project.GetSandboxes().Count);

      *(byte*)adapter = 1;
      // Once the flag at offset 0 is 1, only CBlobResultExceptionManaged is caught, so any other
      // exception type leaves Run.
      try {
        Module1.CreateSandbox(adapter, &parent, entries);
      }
      catch (CBlobResultExceptionManaged e) {
        Console.WriteLine("read-only adapter refused: {0} ({1})", e.ErrorCode, e.Message);
      }

      CManagedOStreamAdapter output;
      MemoryStream written = new MemoryStream();
      Module1.ConstructOStreamAdapter(&output, written);
      byte[] blob = { 0x42, 0x56, 0x01, 0xFF };
      fixed (byte* src = blob) {
        Module1.OStreamWrite(&output, src, (uint)blob.Length);
      }
      // The int at offset 4 is read while the output adapter is still alive, before it is
      // destroyed.
      int state = *(int*)((byte*)&output + 4);
      Module1.DestroyOStreamAdapter(&output);
      Console.WriteLine("wrote {0} bytes through the output adapter, state {1}", written.Length, state);

      CManagedIStreamAdapter input;
      // ToArray copies the written bytes into a new stream, so reading starts at position zero.
      Module1.ConstructIStreamAdapter(&input, new MemoryStream(written.ToArray()));
      byte[] read = new byte[blob.Length];
      uint count;
      fixed (byte* dst = read) {
        count = Module1.IStreamRead(&input, dst, (uint)read.Length);
      }
      Console.WriteLine("read {0} bytes back through the input adapter: {1}, at end {2}", count, BitConverter.ToString(read), Module1.IStreamAtEnd(&input));
      Module1.DestroyIStreamAdapter(&input);

      // This comes last, because every earlier sandbox call uses the adapter.
      Module1.DeleteProjectAdapter(adapter);
      Console.WriteLine("project adapter freed");
    }
  }
}
