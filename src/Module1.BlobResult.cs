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
	internal unsafe static BellaVia.Storage.ISandbox CreateResultSandbox(BellaVia.BlobResult.CProjectAdapter* e, gs.Guid* parentGuid, std.MetaDataEntryVector* metaDataEntries, [MarshalAs(UnmanagedType.U1)] bool withReferences)
	{
		nint p = new IntPtr(*(int*)((nint)e + 4));
		gs.Runtime.InteropServices.GCHandle gCHandle = (gs.Runtime.InteropServices.GCHandle)p;
		BellaVia.Storage.ISProject project = (BellaVia.Storage.ISProject)gCHandle.Target;
		gs.Collections.Generic.Dictionary<long, int> intEntries = new gs.Collections.Generic.Dictionary<long, int>();
		gs.Collections.Generic.Dictionary<long, string> stringEntries = new gs.Collections.Generic.Dictionary<long, string>();
		gs.Collections.Generic.Dictionary<long, double> doubleEntries = new gs.Collections.Generic.Dictionary<long, double>();
		gs.Collections.Generic.Dictionary<long, byte[]> blobEntries = new gs.Collections.Generic.Dictionary<long, byte[]>();
		uint num = MetaDataEntryVectorSize(metaDataEntries);
		for (uint num2 = 0u; num2 < num; num2++)
		{
			// Elements are 8-byte shared pointers from first on; the entry pointer is their first word.
			BELLAVIA.BLOBRESULT.IMetaDataEntry* ptr = GetMetaDataEntry((boost.MetaDataEntrySharedPtr*)(*(int*)((nint)metaDataEntries + 4) + (int)num2 * 8));
			int num3 = *(int*)ptr;
			string text = ToManagedString(((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, std.basic_string*>)(*(int*)(num3 + 4)))(ptr));
			long key = project.RegisterMetadataStrings(text, text);
			switch (((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, BELLAVIA.BLOBRESULT.EMetaDataType>)(*(int*)(num3 + 8)))(ptr))
			{
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_INT:
				intEntries[key] = ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, int>)(*(int*)(num3 + 12)))(ptr);
				break;
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_DOUBLE:
				doubleEntries[key] = ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, double>)(*(int*)(num3 + 16)))(ptr);
				break;
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_STRING:
				stringEntries[key] = ToManagedString(((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, std.basic_string*>)(*(int*)(num3 + 20)))(ptr));
				break;
			case BELLAVIA.BLOBRESULT.EMetaDataType.META_BLOB:
			{
				std.ByteVector* e2 = ((delegate* unmanaged[Thiscall]<BELLAVIA.BLOBRESULT.IMetaDataEntry*, std.ByteVector*>)(*(int*)(num3 + 24)))(ptr);
				byte[] array = new byte[ByteVectorSize(e2)];
				if (array.Length != 0)
				{
					Marshal.Copy(new IntPtr(*(int*)((nint)e2 + 4)), array, 0, array.Length);
				}
				blobEntries[key] = array;
				break;
			}
			}
		}
		nint p2 = new IntPtr(*(int*)((nint)e + 8));
		gs.Runtime.InteropServices.GCHandle gCHandle2 = (gs.Runtime.InteropServices.GCHandle)p2;
		BellaVia.Data.IMetadata metadata = ((BellaVia.Data.IMetadataFactory)gCHandle2.Target).Create(intEntries, stringEntries, doubleEntries, blobEntries);
		nint p3 = new IntPtr(*(int*)((nint)e + 12));
		gs.Runtime.InteropServices.GCHandle gCHandle3 = (gs.Runtime.InteropServices.GCHandle)p3;
		gs.Reflection.AssemblyName name = typeof(Module1).Assembly.GetName();
		BellaVia.Storage.IDataSource dataSource = ((BellaVia.Storage.IDataSourceFactory)gCHandle3.Target).Create(name.Name, name.Version.ToString(), gs.Environment.UserName, "", "", "");
		BellaVia.Storage.ISandbox result;
		if (withReferences)
		{
			result = project.CreateSandboxCopyOf(*parentGuid, metadata, dataSource);
		}
		else
		{
			gs.Collections.Generic.List<gs.Guid> list = new gs.Collections.Generic.List<gs.Guid>();
			if (*parentGuid != gs.Guid.Empty)
			{
				list.Add(*parentGuid);
			}
			result = project.CreateSandbox(metadata, list, dataSource);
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
	internal unsafe static void HandleOStreamException(BellaVia.BlobResult.CManagedOStreamAdapter* e, gs.Exception ex)
	{
		*(int*)((nint)e + 4) = (int)BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Bad;
	}

	/// <summary>
	/// The input side's counterpart of HandleOStreamException: the native reader finds the Bad state and the call
	/// returns its default or the count read so far.
	/// </summary>
	internal unsafe static void HandleIStreamException(BellaVia.BlobResult.CManagedIStreamAdapter* e, gs.Exception ex)
	{
		*(int*)((nint)e + 4) = (int)BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Bad;
	}

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamVoidEntry(BellaVia.BlobResult.CManagedOStreamAdapter* e);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe delegate bool OStreamBoolEntry(BellaVia.BlobResult.CManagedOStreamAdapter* e);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate long OStreamLongEntry(BellaVia.BlobResult.CManagedOStreamAdapter* e);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamSetLengthEntry(BellaVia.BlobResult.CManagedOStreamAdapter* e, long* length);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamSeekEntry(BellaVia.BlobResult.CManagedOStreamAdapter* e, long* position, gs.IO.SeekOrigin origin);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void OStreamWriteEntry(BellaVia.BlobResult.CManagedOStreamAdapter* e, byte* src, uint length);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void IStreamVoidEntry(BellaVia.BlobResult.CManagedIStreamAdapter* e);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe delegate bool IStreamBoolEntry(BellaVia.BlobResult.CManagedIStreamAdapter* e);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate long IStreamLongEntry(BellaVia.BlobResult.CManagedIStreamAdapter* e);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void IStreamSeekEntry(BellaVia.BlobResult.CManagedIStreamAdapter* e, long* position, gs.IO.SeekOrigin origin);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate uint IStreamReadEntry(BellaVia.BlobResult.CManagedIStreamAdapter* e, byte* dst, uint length);

	[UnmanagedFunctionPointer(CallingConvention.ThisCall)]
	internal unsafe delegate void IStreamSkipEntry(BellaVia.BlobResult.CManagedIStreamAdapter* e, uint length);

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
	internal unsafe static BellaVia.BlobResult.CManagedOStreamAdapter* ConstructOStreamAdapter(BellaVia.BlobResult.CManagedOStreamAdapter* e, gs.IO.Stream s)
	{
		ConstructOBinaryBase((BELLAVIA.BFL.GENERIC.OBinaryBase*)e, BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, 0);
		*(int*)e = BellaVia.BlobResult.CManagedOStreamAdapter.vftable;
		InitStreamHandle((StreamRoot*)((nint)e + 8), new gs.IO.BufferedStream(s));
		return e;
	}

	/// <summary>
	/// Like ConstructOStreamAdapter over an input binary base; the first byte is read at once into
	/// the look-ahead at offset 12.
	/// </summary>
	internal unsafe static BellaVia.BlobResult.CManagedIStreamAdapter* ConstructIStreamAdapter(BellaVia.BlobResult.CManagedIStreamAdapter* e, gs.IO.Stream s)
	{
		ConstructIBinaryBase((BELLAVIA.BFL.GENERIC.IBinaryBase*)e, BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, 0);
		*(int*)e = BellaVia.BlobResult.CManagedIStreamAdapter.vftable;
		InitStreamHandle((StreamRoot*)((nint)e + 8), new gs.IO.BufferedStream(s));
		*(int*)((nint)e + 12) = StreamTarget((StreamRoot*)((nint)e + 8)).ReadByte();
		return e;
	}

	/// <summary>
	/// Flushes what is still buffered to the caller's stream, which stays open, frees the stream
	/// handle and runs the base destructor.
	/// </summary>
	internal unsafe static void DestructOStreamAdapter(BellaVia.BlobResult.CManagedOStreamAdapter* e)
	{
		OStreamFlush(e);
		FreeStreamHandle((StreamRoot*)((nint)e + 8));
		DestroyOBinaryBase((BELLAVIA.BFL.GENERIC.OBinaryBase*)e);
	}

	internal unsafe static void DestructIStreamAdapter(BellaVia.BlobResult.CManagedIStreamAdapter* e)
	{
		FreeStreamHandle((StreamRoot*)((nint)e + 8));
		DestroyIBinaryBase((BELLAVIA.BFL.GENERIC.IBinaryBase*)e);
	}

	/// <summary>
	/// The members are torn down in reverse order: the log, the data-source factory, the metadata
	/// factory and the project. Each holder disposes what it owns, so the project is disposed here,
	/// and then frees its handle.
	/// </summary>
	internal unsafe static void DestructProjectAdapter(BellaVia.BlobResult.CProjectAdapter* e)
	{
		ResetLog((msclr.AutoLogRoot*)((nint)e + 16), null);
		FreeLogHandle((LogRoot*)((nint)e + 16));
		ResetDataSourceFactory((msclr.AutoDataSourceFactoryRoot*)((nint)e + 12), null);
		FreeDataSourceFactoryRoot((DataSourceFactoryRoot*)((nint)e + 12));
		ResetMetadataFactory((msclr.AutoMetadataFactoryRoot*)((nint)e + 8), null);
		FreeMetadataFactoryRoot((MetadataFactoryRoot*)((nint)e + 8));
		ResetProject((msclr.AutoProjectRoot*)((nint)e + 4), null);
		FreeProjectRoot((ProjectRoot*)((nint)e + 4));
	}
}
