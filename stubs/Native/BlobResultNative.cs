// Stand-in for the native result interface (BELLAVIA::BLOBRESULT) and for the native layouts of
// the bridge's own BellaVia::BlobResult classes. Interfaces are one vtable pointer; the
// adapters' fields are read by offset as noted.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BELLAVIA.BLOBRESULT
{
	/// <summary>Error codes of the native result interface.</summary>
	public enum EBlobResultError
	{
		ERR_STORAGE_NO_CHANGES_TO_COMMIT = 1,
		ERR_ROOTFOLDER_HEADER_CORRUPTED = 2
	}

	/// <summary>Type of the value a metadata entry holds.</summary>
	internal enum EMetaDataType
	{
		META_INT,
		META_DOUBLE,
		META_STRING,
		META_BLOB
	}

	/// <summary>CBlobResultException: std::exception, error code +12, message std::string +16.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 44)]
	[NativeCppClass]
	internal struct CBlobResultException
	{
	}

	/// <summary>IBlobResult: vtable pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct IBlobResult
	{
	}

	/// <summary>
	/// IMetaDataEntry: vtable pointer. Slots: +0 destructor, +4 const std::string&amp; GetName(),
	/// +8 EMetaDataType GetType(), +12 int GetIntValue(), +16 double GetDoubleValue(),
	/// +20 const std::string&amp; GetStringValue(), +24 const std::vector&lt;unsigned char&gt;&amp; GetBlobValue().
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct IMetaDataEntry
	{
	}

	/// <summary>IObjectReader: vtable pointer. Slots: +0 destructor, +4 void Read(IBinaryBase&amp;).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	public struct IObjectReader
	{
	}

	/// <summary>IObjectWriter: vtable pointer. Slots: +0 destructor, +4 void Write(OBinaryBase&amp;).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	public struct IObjectWriter
	{
	}
}

namespace BellaVia.BlobResult
{
	/// <summary>
	/// CProjectAdapter: read-only flag (byte) +0, project +4, metadata factory +8, data source
	/// factory +12, log +16; each handle a GCHandle kept as a 32-bit int.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 20)]
	[NativeCppClass]
	internal struct CProjectAdapter
	{
	}

	/// <summary>CManagedOStreamAdapter: an OBinaryBase (vtable +0, state +4), stream handle +8.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct CManagedOStreamAdapter
	{
		/// <summary>Address of the class's vtable: the module's own table of entry points.</summary>
		internal static int vftable = Module1.OStreamAdapterVtable();
	}

	/// <summary>
	/// CManagedIStreamAdapter: an IBinaryBase (vtable +0, state +4), stream handle +8, look-ahead
	/// byte as an int +12 (-1 at end of stream).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct CManagedIStreamAdapter
	{
		/// <summary>Address of the class's vtable: the module's own table of entry points.</summary>
		internal static int vftable = Module1.IStreamAdapterVtable();
	}

	/// <summary>CResultDescriptionImpl: vtable, project and result Guid, metadata entry vector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 52)]
	[NativeCppClass]
	internal struct CResultDescriptionImpl
	{
	}

	/// <summary>ResTypeHandler: GCHandle of an ObjectResourceType.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct ResTypeHandler
	{
	}

	namespace StaticLinkage
	{
		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[NativeCppClass]
		internal struct DummyBlobResultExceptionManaged
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[NativeCppClass]
		internal struct DummyObjectReaderImpl
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[NativeCppClass]
		internal struct DummyObjectWriterImpl
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[NativeCppClass]
		internal struct DummyObjectReaderHeapBinary
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 1)]
		[NativeCppClass]
		internal struct DummyObjectWriterHeapBinary
		{
		}
	}
}
