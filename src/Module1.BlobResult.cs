using System;
using System.Runtime.InteropServices;

using gs = global::System;


internal partial class Module1
{
	/// <summary>
	/// Creates the result sandbox in the adapter's project. Each metadata entry's name is
	/// registered as a metadata string and its value kept under that id; the metadata factory at
	/// offset 8 makes the metadata and the data-source factory at offset 12 the data source. With
	/// references the sandbox is a copy of the parent that refers to the parent's objects; without,
	/// the parent is only its parent sandbox, and an empty parent Guid gives a root sandbox.
	/// </summary>
	internal unsafe static BellaVia.Storage.ISandbox CreateResultSandbox(BellaVia.BlobResult.CProjectAdapter* adapter, gs.Guid* parentGuid, std.MetaDataEntryVector* metaDataEntries, [MarshalAs(UnmanagedType.U1)] bool withReferences)
	{
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)adapter + 4));
		BellaVia.Storage.ISProject project = (BellaVia.Storage.ISProject)projectHandle.Target;
		gs.Collections.Generic.Dictionary<long, int> intEntries = new gs.Collections.Generic.Dictionary<long, int>();
		gs.Collections.Generic.Dictionary<long, string> stringEntries = new gs.Collections.Generic.Dictionary<long, string>();
		gs.Collections.Generic.Dictionary<long, double> doubleEntries = new gs.Collections.Generic.Dictionary<long, double>();
		gs.Collections.Generic.Dictionary<long, byte[]> blobEntries = new gs.Collections.Generic.Dictionary<long, byte[]>();
		uint entryCount = MetaDataEntryVectorSize(metaDataEntries);
		for (uint i = 0u; i < entryCount; i++)
		{
			// Elements are 8-byte shared pointers from first on; the entry pointer is their first word.
			BELLAVIA.BLOBRESULT.IMetaDataEntry* entry = GetMetaDataEntry((boost.MetaDataEntrySharedPtr*)(*(int*)((nint)metaDataEntries + 4) + (int)i * 8));
			int vtable = *(int*)entry;
			string name = ToManagedString(((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, std.basic_string*>)(*(int*)(vtable + 4)))(entry));
			long key = project.RegisterMetadataStrings(name, name);
			switch (((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, BELLAVIA.BLOBRESULT.EMetaDataType>)(*(int*)(vtable + 8)))(entry))
			{
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_INT:
				intEntries[key] = ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, int>)(*(int*)(vtable + 12)))(entry);
				break;
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_DOUBLE:
				doubleEntries[key] = ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, double>)(*(int*)(vtable + 16)))(entry);
				break;
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_STRING:
				stringEntries[key] = ToManagedString(((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, std.basic_string*>)(*(int*)(vtable + 20)))(entry));
				break;
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_BLOB:
			{
				std.ByteVector* blobVector = ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, std.ByteVector*>)(*(int*)(vtable + 24)))(entry);
				byte[] blob = new byte[ByteVectorSize(blobVector)];
				if (blob.Length != 0)
				{
					Marshal.Copy(new IntPtr(*(int*)((nint)blobVector + 4)), blob, 0, blob.Length);
				}
				blobEntries[key] = blob;
				break;
			}
			}
		}
		gs.Runtime.InteropServices.GCHandle metadataFactoryHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)adapter + 8));
		BellaVia.Data.IMetadata metadata = ((BellaVia.Data.IMetadataFactory)metadataFactoryHandle.Target).Create(intEntries, stringEntries, doubleEntries, blobEntries);
		gs.Runtime.InteropServices.GCHandle dataSourceFactoryHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)adapter + 12));
		gs.Reflection.AssemblyName assemblyName = typeof(Module1).Assembly.GetName();
		BellaVia.Storage.IDataSource dataSource = ((BellaVia.Storage.IDataSourceFactory)dataSourceFactoryHandle.Target).Create(assemblyName.Name, assemblyName.Version.ToString(), gs.Environment.UserName, "", "", "");
		BellaVia.Storage.ISandbox result;
		if (withReferences)
		{
			result = project.CreateSandboxCopyOf(*parentGuid, metadata, dataSource);
		}
		else
		{
			gs.Collections.Generic.List<gs.Guid> parents = new gs.Collections.Generic.List<gs.Guid>();
			if (*parentGuid != gs.Guid.Empty)
			{
				parents.Add(*parentGuid);
			}
			result = project.CreateSandbox(metadata, parents, dataSource);
		}
		return result;
	}

	/// <summary>
	/// The native Guid holds the 16 bytes of a GUID: Data1, Data2, Data3, then Data4[8].
	/// </summary>
	internal unsafe static gs.Guid ToManagedGuid(BELLAVIA.BFL.GENERIC.Guid* guid)
	{
		return new gs.Guid(*(int*)guid, *(short*)((nint)guid + 4), *(short*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
	}

	/// <summary>
	/// A stream exception is recorded as the Bad state of the binary base at offset 4, where the
	/// native writer finds it; the call then returns its default.
	/// </summary>
	internal unsafe static void HandleOStreamException(BellaVia.BlobResult.CManagedOStreamAdapter* adapter, gs.Exception ex)
	{
		*(int*)((nint)adapter + 4) = (int)BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Bad;
	}

	/// <summary>
	/// The input side's counterpart of HandleOStreamException: the native reader finds the Bad state and the call
	/// returns its default or the count read so far.
	/// </summary>
	internal unsafe static void HandleIStreamException(BellaVia.BlobResult.CManagedIStreamAdapter* adapter, gs.Exception ex)
	{
		*(int*)((nint)adapter + 4) = (int)BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Bad;
	}

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamVoidEntry(BellaVia.BlobResult.CManagedOStreamAdapter* adapter);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe delegate bool OStreamBoolEntry(BellaVia.BlobResult.CManagedOStreamAdapter* adapter);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate long OStreamLongEntry(BellaVia.BlobResult.CManagedOStreamAdapter* adapter);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamSetLengthEntry(BellaVia.BlobResult.CManagedOStreamAdapter* adapter, long* length);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamSeekEntry(BellaVia.BlobResult.CManagedOStreamAdapter* adapter, long* position, gs.IO.SeekOrigin origin);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamWriteEntry(BellaVia.BlobResult.CManagedOStreamAdapter* adapter, byte* src, uint length);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void IStreamVoidEntry(BellaVia.BlobResult.CManagedIStreamAdapter* adapter);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe delegate bool IStreamBoolEntry(BellaVia.BlobResult.CManagedIStreamAdapter* adapter);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate long IStreamLongEntry(BellaVia.BlobResult.CManagedIStreamAdapter* adapter);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void IStreamSeekEntry(BellaVia.BlobResult.CManagedIStreamAdapter* adapter, long* position, gs.IO.SeekOrigin origin);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate uint IStreamReadEntry(BellaVia.BlobResult.CManagedIStreamAdapter* adapter, byte* dst, uint length);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void IStreamSkipEntry(BellaVia.BlobResult.CManagedIStreamAdapter* adapter, uint length);

	/// <summary>
	/// The output adapter's vtable: its destructor and stream functions in OBinaryBase's slot order.
	/// </summary>
	internal unsafe static int OStreamAdapterVtable()
	{
		return BuildVtable(new OStreamVoidEntry(DestroyOStreamAdapter), new OStreamBoolEntry(OStreamCanSeek),
			new OStreamLongEntry(OStreamLength), new OStreamLongEntry(OStreamPosition), new OStreamSetLengthEntry(OStreamSetLength),
			new OStreamVoidEntry(OStreamFlush), new OStreamSeekEntry(OStreamSeek), new OStreamWriteEntry(OStreamWrite));
	}

	/// <summary>
	/// The input adapter's vtable: its destructor and stream functions in IBinaryBase's slot order.
	/// </summary>
	internal unsafe static int IStreamAdapterVtable()
	{
		return BuildVtable(new IStreamVoidEntry(DestroyIStreamAdapter), new IStreamBoolEntry(IStreamCanSeek),
			new IStreamLongEntry(IStreamLength), new IStreamLongEntry(IStreamPosition), new IStreamSeekEntry(IStreamSeek),
			new IStreamReadEntry(IStreamRead), new IStreamSkipEntry(IStreamSkip), new IStreamBoolEntry(IStreamAtEnd));
	}

	/// <summary>
	/// Lays the entry points out as 4-byte slots in native memory that stays for the process's
	/// life; a handle keeps their delegates alive as long.
	/// </summary>
	internal unsafe static int BuildVtable(params gs.Delegate[] slots)
	{
		GCHandle.Alloc(slots);
		int* table = (int*)Marshal.AllocHGlobal(slots.Length * 4);
		for (int i = 0; i < slots.Length; i++)
		{
			table[i] = (int)Marshal.GetFunctionPointerForDelegate(slots[i]).ToPointer();
		}
		return (int)table;
	}

	/// <summary>
	/// Wraps the stream in a BufferedStream held at offset 8 over a fresh output binary base.
	/// </summary>
	internal unsafe static BellaVia.BlobResult.CManagedOStreamAdapter* ConstructOStreamAdapter(BellaVia.BlobResult.CManagedOStreamAdapter* adapter, gs.IO.Stream stream)
	{
		ConstructOBinaryBase((BELLAVIA.BFL.GENERIC.OBinaryBase*)adapter, BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, 0);
		*(int*)adapter = BellaVia.BlobResult.CManagedOStreamAdapter.vftable;
		InitStreamHandle((StreamRoot*)((nint)adapter + 8), new gs.IO.BufferedStream(stream));
		return adapter;
	}

	/// <summary>
	/// Like ConstructOStreamAdapter over an input binary base; the first byte is read at once into
	/// the look-ahead at offset 12.
	/// </summary>
	internal unsafe static BellaVia.BlobResult.CManagedIStreamAdapter* ConstructIStreamAdapter(BellaVia.BlobResult.CManagedIStreamAdapter* adapter, gs.IO.Stream stream)
	{
		ConstructIBinaryBase((BELLAVIA.BFL.GENERIC.IBinaryBase*)adapter, BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, 0);
		*(int*)adapter = BellaVia.BlobResult.CManagedIStreamAdapter.vftable;
		InitStreamHandle((StreamRoot*)((nint)adapter + 8), new gs.IO.BufferedStream(stream));
		*(int*)((nint)adapter + 12) = StreamTarget((StreamRoot*)((nint)adapter + 8)).ReadByte();
		return adapter;
	}

	/// <summary>
	/// Flushes what is still buffered to the caller's stream, which stays open, frees the stream
	/// handle and runs the base destructor.
	/// </summary>
	internal unsafe static void DestructOStreamAdapter(BellaVia.BlobResult.CManagedOStreamAdapter* adapter)
	{
		OStreamFlush(adapter);
		FreeStreamHandle((StreamRoot*)((nint)adapter + 8));
		DestroyOBinaryBase((BELLAVIA.BFL.GENERIC.OBinaryBase*)adapter);
	}

	internal unsafe static void DestructIStreamAdapter(BellaVia.BlobResult.CManagedIStreamAdapter* adapter)
	{
		FreeStreamHandle((StreamRoot*)((nint)adapter + 8));
		DestroyIBinaryBase((BELLAVIA.BFL.GENERIC.IBinaryBase*)adapter);
	}

	/// <summary>
	/// The members are torn down in reverse order: the log, the data-source factory, the metadata
	/// factory and the project. Each holder disposes what it owns, so the project is disposed here,
	/// and then frees its handle.
	/// </summary>
	internal unsafe static void DestructProjectAdapter(BellaVia.BlobResult.CProjectAdapter* adapter)
	{
		ResetLog((msclr.AutoLogRoot*)((nint)adapter + 16), null);
		FreeLogHandle((LogRoot*)((nint)adapter + 16));
		ResetDataSourceFactory((msclr.AutoDataSourceFactoryRoot*)((nint)adapter + 12), null);
		FreeDataSourceFactoryRoot((DataSourceFactoryRoot*)((nint)adapter + 12));
		ResetMetadataFactory((msclr.AutoMetadataFactoryRoot*)((nint)adapter + 8), null);
		FreeMetadataFactoryRoot((MetadataFactoryRoot*)((nint)adapter + 8));
		ResetProject((msclr.AutoProjectRoot*)((nint)adapter + 4), null);
		FreeProjectRoot((ProjectRoot*)((nint)adapter + 4));
	}
}
