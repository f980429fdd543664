/*
 * Bridges native data held in raw 32-bit memory and managed objects. Each managed object (project,
 * sandbox, logger, factories, streams, stage messages) is held through a GCHandle whose value sits
 * in an int slot that native code can keep. Native vectors, checked iterators and shared pointers
 * are read and written through fixed offsets. Project-adapter methods create, open and delete
 * sandboxes, reading a read-only byte, a project handle and a logger handle from the adapter.
 * Stream adapters wrap a BufferedStream, and the input side keeps one byte of look-ahead. The
 * module-lifetime methods share the static progress fields, the domain count and the encoded
 * exit-list pointers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

using gs = global::System;


internal partial class Module1
{
	/// <summary>
	/// Set to 1 by the first DomainUnload through Interlocked.Exchange, so later unload events skip
	/// teardown; ResetUninitialized puts it back to 0. FixedAddressValueType keeps each of these
	/// statics at one fixed address, so native code can hold a pointer to it for the life of the
	/// domain.
	/// </summary>
	[FixedAddressValueType]
	internal static int Uninitialized;

	/// <summary>
	/// Progress state for vtable setup. ResetInitializedVtables is the only code here that writes
	/// it, returning it to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedVtables;

	/// <summary>
	/// Cleared by ResetIsDefaultDomain. No method here reads it, so its meaning rests on code
	/// elsewhere in the class.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsDefaultDomain;

	/// <summary>
	/// Progress state for native setup, returned to Uninitialized by ResetInitializedNative.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedNative;

	/// <summary>
	/// Gate for DomainUnload: while it is zero an unload event does no teardown at all, and
	/// ResetInitialized sets it back to zero.
	/// </summary>
	[FixedAddressValueType]
	internal static int Initialized;

	/// <summary>
	/// Progress state for per-process setup, reset to Uninitialized by ResetInitializedPerProcess.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedPerProcess;

	/// <summary>
	/// Progress state for per-domain setup, reset to Uninitialized by ResetInitializedPerAppDomain.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedPerAppDomain;

	/// <summary>
	/// Slot count of the per-domain exit list. _initatexit_app_domain sets it to 32 when it
	/// allocates the 128-byte block.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.ObjectRoot DomainHandle;

	/// <summary>
	/// Encoded base of the per-domain exit list. _initatexit_app_domain stores the block address
	/// through _encode_pointer, so a raw read of this field is not a usable address.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Starts with the same encoded value as the begin pointer. Equal begin and end mean the
	/// per-domain list holds no entries yet.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// An extern marked Unmanaged with no DllImport, like this one, has a native body in this same
	/// image rather than an import from a named DLL.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern uint _WinMainCRTStartup();

	/// <summary>
	/// Each DllImport below binds a static method to a native export by its exact entry point.
	/// ThisCall passes the first pointer argument as the object the native member works on.
	/// SetLastError makes the runtime capture the thread's last Win32 error after each call.
	/// </summary>
	[DllImport("msvcp100.dll", EntryPoint = "??H?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBE?AV01@V?$basic_string_span@$$CBD@stdext@@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.basic_string* StringConcat(std.basic_string* p0, sbyte* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??H?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBE?AV01@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.basic_string* StringConcat(std.basic_string* p0, std.basic_string* p1);

	[DllImport("msvcp100.dll", EntryPoint = "?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBEPBDXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void StringCStr(std.basic_string* p0);

	[DllImport("msvcp100.dll", EntryPoint = "?data@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBEPBDXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern sbyte* StringData(std.basic_string* p0);

	[DllImport("msvcr100.dll", EntryPoint = "??4?$basic_ios@DU?$char_traits@D@std@@@std@@IAEAAV01@AAV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.basic_ios* BasicIosAssign(std.basic_ios* p0, std.basic_ios* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??4?$basic_stringbuf@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@AAV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.basic_stringbuf* StringBufAssign(std.basic_stringbuf* p0, std.basic_stringbuf* p1);

	[DllImport("msvcr100.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* @new(uint p0);

	[DllImport("msvcrt.dll", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("msvcrt.dll", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __CxxDetectRethrow(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern boost.MetaDataEntrySharedPtr* NumericCastMessage(boost.MetaDataEntrySharedPtr* p0, std.basic_string* p1, std.basic_string* p2, std.basic_string* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern BELLAVIA.BLOBRESULT.CBlobResultException* ConstructBlobResultException(BELLAVIA.BLOBRESULT.CBlobResultException* p0, BELLAVIA.BLOBRESULT.EBlobResultError p1, std.basic_string* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern BELLAVIA.BFL.GENERIC.Guid* ConstructGuid(BELLAVIA.BFL.GENERIC.Guid* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void DestroyGuid(BELLAVIA.BFL.GENERIC.Guid* p0);

	[DllImport("ProteinAnalysis.dll", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("msvcrt.dll", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	/// <summary>
	/// Every Tidy, Deallocate and scalar-delete helper below releases its block through this
	/// import.
	/// </summary>
	[DllImport("msvcr100.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void delete(void* p0);

	[DllImport("msvcrt.dll", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("msvcp100.dll", EntryPoint = "?_Tidy@?$list@PAVIBlobResult@BLOBRESULT@BELLAVIA@@V?$allocator@PAVIBlobResult@BLOBRESULT@BELLAVIA@@@std@@@std@@IAEXW4_Uninitialized@3@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void ListTidy(void* p0);

	/// <summary>
	/// Called by the checked iterator, index and data helpers when a range rule is broken. Each
	/// caller goes on with its next statement afterwards, so whether execution continues is up to
	/// the handler that is installed.
	/// </summary>
	[DllImport("msvcr100.dll", EntryPoint = "_invalid_parameter_noinfo", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _invalid_parameter_noinfo();

	[DllImport("msvcrt.dll", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??0exception@std@@IAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.exception* ConstructException(std.exception* p0, std.exception* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??0exception@std@@QAE@ABQBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.exception* ConstructException(std.exception* p0, sbyte** p1);

	[DllImport("msvcp100.dll", EntryPoint = "??0exception@std@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.exception* ConstructException(std.exception* p0);

	[DllImport("msvcp100.dll", EntryPoint = "??1exception@std@@UAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void DestroyException(std.exception* p0);

	[DllImport("msvcp100.dll", EntryPoint = "??0bad_cast@std@@AAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.bad_cast* ConstructBadCast(std.bad_cast* p0, std.bad_cast* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??0bad_cast@std@@QAE@PBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.bad_cast* ConstructBadCast(std.bad_cast* p0, sbyte* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??1bad_cast@std@@UAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void DestroyBadCast(std.bad_cast* p0);

	/// <summary>
	/// CopyBytes passes the copy count as the destination size as well, so that count is the only
	/// limit this call checks.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "memmove_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern BellaVia.BlobResult.CResultDescriptionImpl* ConstructResultDescription(BellaVia.BlobResult.CResultDescriptionImpl* p0, BELLAVIA.BFL.GENERIC.Guid* p1, BELLAVIA.BFL.GENERIC.Guid* p2, std.MetaDataEntryVector* p3);

	[DllImport("msvcp100.dll", EntryPoint = "??0?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.basic_string* StringCopy(std.basic_string* p0);

	[DllImport("msvcp100.dll", EntryPoint = "?empty@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBE_NXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool StringEmpty(std.basic_string* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern BELLAVIA.BFL.GENERIC.Guid* ConstructGuidFrom(BELLAVIA.BFL.GENERIC.Guid* p0, _GUID_const* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void CopyGuidTo(BELLAVIA.BFL.GENERIC.Guid* p0, _GUID* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern BELLAVIA.BFL.GENERIC.BinaryBase* ConstructBinaryBase(BELLAVIA.BFL.GENERIC.BinaryBase* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* _getFiberPtrId();

	[DllImport("msvcr100.dll", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _amsg_exit(int p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void __security_init_cookie();

	[DllImport("kernel32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void Sleep(uint p0);

	[DllImport("msvcr100.dll", EntryPoint = "__uncaught_exception", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowModuleLoadException(string p0, gs.Exception p1);

	[DllImport("msvcp100.dll", EntryPoint = "?_Lockit_ctor@_Lockit@std@@QAE_N_J@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowModuleLoadException(string p0);

	[DllImport("msvcp100.dll", EntryPoint = "?_Lockit_dtor@_Lockit@std@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowModuleLoadFailure();

	[DllImport("msvcr100.dll", EntryPoint = "set_terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowNestedModuleLoadException(gs.Exception p0, gs.Exception p1);

	[DllImport("msvcr100.dll", EntryPoint = "set_unexpected", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void RegisterModuleUninitializer(gs.EventHandler p0);

	[DllImport("msvcr100.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _cexit();

	[DllImport("msvcrt.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("msvcrt.dll", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void terminate();

	[DllImport("msvcrt.dll", EntryPoint = "_encode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* _encode_pointer(void* p0);

	[DllImport("msvcrt.dll", EntryPoint = "_decode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* _decode_pointer(void* p0);

	[DllImport("msvcrt.dll", EntryPoint = "_encoded_null", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* _encoded_null();

	/// <summary>
	/// Clears the first word, the link to the owning container, so the iterator starts detached.
	/// </summary>
	internal unsafe static std._Iterator_base* InitIteratorBase(std._Iterator_base* e)
	{
		*(int*)e = 0;
		return e;
	}

	/// <summary>
	/// Placement form: nothing is allocated, the size argument is ignored and the caller's address
	/// comes back unchanged. The object is then built in storage the caller already owns.
	/// </summary>
	internal unsafe static void* @new(uint __unnamed000, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Matching placement delete. It frees nothing, because storage given to placement new belongs
	/// to the caller.
	/// </summary>
	internal unsafe static void delete(void* e, void* p)
	{
	}

	/// <summary>
	/// The count block pointer is the only word. Zero means no block, so the count starts out
	/// owning nothing and owes no release.
	/// </summary>
	internal unsafe static boost.detail.shared_count* InitSharedCount(boost.detail.shared_count* e)
	{
		*(int*)e = 0;
		return e;
	}

	/// <summary>
	/// Swaps the count pointers only; reference counts are not touched.
	/// </summary>
	internal unsafe static void SwapSharedCount(boost.detail.shared_count* e, boost.detail.shared_count* r)
	{
		// The old right-hand word is saved in p before it is overwritten. With block A in e and B
		// in r, the result is B in e and A in r.
		boost.detail.sp_counted_base* p = (boost.detail.sp_counted_base*)*(int*)r;
		*(int*)r = *(int*)e;
		*(int*)e = (int)p;
	}

	/// <summary>
	/// Destruction goes to the base exception destructor at the same address. Nothing beyond that
	/// base part is released here.
	/// </summary>
	internal unsafe static void DestroyBadWeakPtr(boost.bad_weak_ptr* e)
	{
		DestroyException((std.exception*)e);
	}

	internal unsafe static sbyte* LogicErrorWhat(std.logic_error* e)
	{
		// The message string sits 12 bytes into the error object. Its character buffer is returned
		// as is, with no copy, so it is usable only while the error object lives.
		return StringData((std.basic_string*)((nint)e + 12));
	}

	internal unsafe static sbyte* RuntimeErrorWhat(std.runtime_error* e)
	{
		// Same 12-byte offset as LogicErrorWhat. If either error layout changes, both readers must
		// change together.
		return StringData((std.basic_string*)((nint)e + 12));
	}

	/// <summary>
	/// The negative, positive and bad-numeric-cast destroyers all call the bad-cast destructor at
	/// the same address, so each of those objects begins with that base part.
	/// </summary>
	internal unsafe static void DestroyNegativeOverflow(boost.numeric.negative_overflow* e)
	{
		DestroyBadCast((std.bad_cast*)e);
	}

	internal unsafe static void DestroyPositiveOverflow(boost.numeric.positive_overflow* e)
	{
		DestroyBadCast((std.bad_cast*)e);
	}

	internal unsafe static void DestroyBadNumericCast(boost.numeric.bad_numeric_cast* e)
	{
		DestroyBadCast((std.bad_cast*)e);
	}

	internal unsafe static BellaVia.Storage.ObjectResourceType GetResourceType(BellaVia.BlobResult.ResTypeHandler* e)
	{
		// The handler's first word is a GCHandle value. The explicit cast revives the handle from
		// that value without allocating anything, and Target gives the held object, or null when
		// none is set.
		gs.Runtime.InteropServices.GCHandle r = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ObjectResourceType)r.Target;
	}

	/// <summary>
	/// Frees the GCHandle and zeroes the slot, so a zero slot afterwards marks a freed handle.
	/// Freeing it a second time is not supported.
	/// </summary>
	internal unsafe static void FreeResourceTypeHandle(BellaVia.BlobResult.ResTypeHandler* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Standard vector layout used throughout: first at offset 4, last at 8, end of storage at 12.
	/// Size is last minus first, and 0 when no buffer was ever allocated.
	/// </summary>
	internal unsafe static uint ByteVectorSize(std.ByteVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			// Example: with first at 0x1000 and last at 0x1010 the size is 16. Elements are single
			// bytes, so no shift is applied, unlike the 8- and 16-byte vectors.
			r = *(int*)((nint)e + 8) - (int)p;
		}
		return (uint)r;
	}

	/// <summary>
	/// The GCHandle is stored as a 32-bit int, so this layout assumes a 32-bit process.
	/// </summary>
	internal unsafe static msclr.AutoLogRoot* InitLogRoot(msclr.AutoLogRoot* e, global::Common.Logging.ILog _ptr)
	{
		// Alloc with the default Normal type keeps the logger reachable until the handle is freed,
		// even when no managed reference to it remains.
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(_ptr);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	internal unsafe static global::Common.Logging.ILog GetLog(msclr.AutoLogRoot* e)
	{
		// Read only. The handle stays allocated and stays with the root.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (global::Common.Logging.ILog)handle.Target;
	}

	internal unsafe static BellaVia.BlobResult.CProjectAdapter* GetProjectAdapter(boost.ProjectAdapterSharedPtr* e)
	{
		// The shared pointer's first word is the raw object pointer. The count block in the second
		// word is not touched, so no reference is added and the caller gets a borrowed pointer.
		return (BellaVia.BlobResult.CProjectAdapter*)*(int*)e;
	}

	internal unsafe static msclr.AutoSandboxRoot* InitSandboxRoot(msclr.AutoSandboxRoot* e, BellaVia.Storage.ISandbox _ptr)
	{
		// Same pattern as InitLogRoot: a new Normal handle per root, stored as its int value in
		// the first word.
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(_ptr);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	internal unsafe static BellaVia.Storage.ISandbox GetSandbox(msclr.AutoSandboxRoot* e)
	{
		// SandboxTarget below does the same read, so the two return the same object for the same
		// root.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ISandbox)handle.Target;
	}

	internal unsafe static BellaVia.Storage.ISandbox SandboxTarget(msclr.AutoSandboxRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ISandbox)handle.Target;
	}

	/// <summary>
	/// Turns the presence of a target into one of two marker strings rather than a bool.
	/// CreateSandbox repeats this logic inline and then tests the marker against null.
	/// </summary>
	internal unsafe static string SandboxRootAsBool(msclr.AutoSandboxRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		string safeBool;
		if ((byte)hasTarget != 0)
		{
			safeBool = msclr._detail_class._safe_true;
		}
		else
		{
			safeBool = msclr._detail_class._safe_false;
		}
		return safeBool;
	}

	/// <summary>
	/// Offset 0 is left as it was; only first, last and end are cleared. Size, capacity and Tidy
	/// then treat the vector as never allocated.
	/// </summary>
	internal unsafe static std.MetaDataEntryVector* InitMetaDataEntryVector(std.MetaDataEntryVector* e)
	{
		*(int*)((nint)e + 4) = 0;
		*(int*)((nint)e + 8) = 0;
		*(int*)((nint)e + 12) = 0;
		return e;
	}

	internal unsafe static void DestroyMetaDataEntryVector(std.MetaDataEntryVector* e)
	{
		// Destruction is Tidy alone: every live entry is released, the block is freed and the
		// three pointers end up zero.
		MetaDataEntryVectorTidy(e);
	}

	/// <summary>
	/// Allocates a handle for null so the slot is valid before a target is set; SetResourceType
	/// later retargets the same handle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ResourceTypeRoot* InitResourceTypeHandle(ResourceTypeRoot* e)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(null);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeResourceTypeRoot(ResourceTypeRoot* e)
	{
		// Same free-and-zero sequence as FreeResourceTypeHandle, here for the root that
		// InitResourceTypeHandle filled.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static ResourceTypeRoot* SetResourceType(ResourceTypeRoot* e, BellaVia.Storage.ObjectResourceType target)
	{
		// Setting Target keeps the handle value itself. Any native copy of the slot therefore sees
		// the new object without being updated.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static BellaVia.Storage.ObjectResourceType ResourceTypeTarget(ResourceTypeRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ObjectResourceType)handle.Target;
	}

	/// <summary>
	/// Both words are cleared: the object pointer at offset 0 and the count block at offset 4. The
	/// pointer starts empty with no count to release, the same two-word layout SwapSharedPtr
	/// exchanges.
	/// </summary>
	internal unsafe static boost.BlobResultSharedPtr* InitSharedPtr(boost.BlobResultSharedPtr* e)
	{
		*(int*)e = 0;
		*(int*)((nint)e + 4) = 0;
		return e;
	}

	/// <summary>
	/// Zeroes all three pointers first, so an empty vector is valid even when no allocation
	/// follows. Capacity 0 allocates nothing and returns false. Otherwise first and last both point
	/// at the new block and end points capacity bytes past it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ByteVectorBuy(std.ByteVector* e, uint _Capacity)
	{
		*(int*)((nint)e + 4) = 0;
		*(int*)((nint)e + 8) = 0;
		*(int*)((nint)e + 12) = 0;
		bool result;
		if (_Capacity == 0u)
		{
			result = false;
		}
		else
		{
			if (uint.MaxValue < _Capacity)
			{
				ByteVectorTooLong();
			}
			// The vector's own address is passed as the allocator. Example: capacity 16 with a
			// block at 0x2000 leaves first and last at 0x2000 and end at 0x2010, so size is 0 and
			// capacity 16.
			byte* p = AllocateBytes((std.ByteAllocator*)e, _Capacity);
			*(int*)((nint)e + 4) = (int)p;
			*(int*)((nint)e + 8) = (int)p;
			*(int*)((nint)e + 12) = (int)((nint)p + (int)_Capacity);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Bytes have no per-element teardown, so the range and the container argument are left
	/// untouched.
	/// </summary>
	internal unsafe static void ByteVectorDestroyRange(std.ByteVector* e, byte* _First, byte* _Last)
	{
	}

	/// <summary>
	/// The size argument is ignored; the block goes straight to the native delete import.
	/// </summary>
	internal unsafe static void ByteAllocatorDeallocate(std.ByteAllocator* e, byte* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasLog(msclr.AutoLogRoot* e)
	{
		// True only while the handle targets an object. A handle allocated with a null target, or
		// retargeted to null, reads as false.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)hasTarget != 0;
	}

	internal unsafe static LogRoot* InitLogHandle(LogRoot* e, global::Common.Logging.ILog target)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(target);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeLogHandle(LogRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	internal unsafe static global::Common.Logging.ILog LogHandleTarget(LogRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (global::Common.Logging.ILog)handle.Target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasSandbox(msclr.AutoSandboxRoot* e)
	{
		// Same null test as HasLog, applied to the sandbox root.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)hasTarget != 0;
	}

	internal unsafe static SandboxRoot* InitSandboxHandle(SandboxRoot* e, BellaVia.Storage.ISandbox target)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(target);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeSandboxHandle(SandboxRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	internal unsafe static BellaVia.Storage.ISandbox SandboxHandleTarget(SandboxRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ISandbox)handle.Target;
	}

	/// <summary>
	/// Elements here are 8 bytes wide, so byte spans are shifted right by 3. A 48-byte span holds 6
	/// elements.
	/// </summary>
	internal unsafe static uint MetaDataEntryVectorCapacity(std.MetaDataEntryVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			// Capacity reads end at offset 12 where MetaDataEntryVectorSize reads last at offset
			// 8; that is the only difference between the two.
			r = *(int*)((nint)e + 12) - (int)p >> 3;
		}
		return (uint)r;
	}

	/// <summary>
	/// Iterators are two words: the owning container, then the element pointer. The owner is
	/// cleared first and filled in only after the check that first is not past last.
	/// </summary>
	internal unsafe static std.MetaDataEntryVectorIterator* MetaDataEntryVectorBegin(std.MetaDataEntryVector* e, std.MetaDataEntryVectorIterator* p)
	{
		boost.MetaDataEntrySharedPtr* r = (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 4);
		*(int*)p = 0;
		if (!((uint)(nint)r <= (uint)(*(int*)((nint)e + 8))))
		{
			// If the handler returns, the iterator is still completed below with this container
			// and pointer.
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	/// <summary>
	/// Mirror of Begin: the element pointer is last, and the check is that first does not lie past
	/// it.
	/// </summary>
	internal unsafe static std.MetaDataEntryVectorIterator* MetaDataEntryVectorEnd(std.MetaDataEntryVector* e, std.MetaDataEntryVectorIterator* p)
	{
		boost.MetaDataEntrySharedPtr* r = (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 8);
		*(int*)p = 0;
		if (!((uint)(*(int*)((nint)e + 4)) <= (uint)(nint)r))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static uint MetaDataEntryVectorSize(std.MetaDataEntryVector* e)
	{
		// A 40-byte span between first and last gives 40 >> 3 = 5 entries. A vector with no block
		// reports 0 without reading last.
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			r = *(int*)((nint)e + 8) - (int)p >> 3;
		}
		return (uint)r;
	}

	/// <summary>
	/// 536870911 is 0xFFFFFFFF / 8, the largest count of 8-byte elements a 32-bit size can address.
	/// </summary>
	internal unsafe static uint MetaDataEntryVectorMaxSize(std.MetaDataEntryVector* e)
	{
		return 536870911u;
	}

	/// <summary>
	/// Same as ByteVectorBuy, but the end pointer moves capacity times 8 bytes. A request above the
	/// maximum element count goes to MetaDataEntryVectorTooLong before any allocation.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MetaDataEntryVectorBuy(std.MetaDataEntryVector* e, uint _Capacity)
	{
		*(int*)((nint)e + 4) = 0;
		*(int*)((nint)e + 8) = 0;
		*(int*)((nint)e + 12) = 0;
		bool result;
		if (_Capacity == 0u)
		{
			result = false;
		}
		else
		{
			if (536870911u < _Capacity)
			{
				MetaDataEntryVectorTooLong();
			}
			boost.MetaDataEntrySharedPtr* p = AllocateMetaDataEntries((std.MetaDataEntryAllocator*)e, _Capacity);
			*(int*)((nint)e + 4) = (int)p;
			*(int*)((nint)e + 8) = (int)p;
			*(int*)((nint)e + 12) = (int)((int)_Capacity * 8 + (nint)p);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The container argument is unused. Each 8-byte shared pointer in the half-open range is
	/// destroyed in place, and first equal to last does nothing.
	/// </summary>
	internal unsafe static void MetaDataEntryVectorDestroyRange(std.MetaDataEntryVector* e, boost.MetaDataEntrySharedPtr* _First, boost.MetaDataEntrySharedPtr* _Last)
	{
		boost.MetaDataEntrySharedPtr* p = _First;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyMetaDataEntrySharedPtr(p);
				p = (boost.MetaDataEntrySharedPtr*)((nint)p + 8);
			}
			while ((nint)p != (nint)_Last);
		}
	}

	/// <summary>
	/// Destroys every live element from first up to last, not up to end, then frees the block and
	/// zeroes the pointers. Calling it on an empty vector only zeroes.
	/// </summary>
	internal unsafe static void MetaDataEntryVectorTidy(std.MetaDataEntryVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		if (p != 0u)
		{
			boost.MetaDataEntrySharedPtr* r = (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 8);
			boost.MetaDataEntrySharedPtr* s = (boost.MetaDataEntrySharedPtr*)p;
			if ((nint)s != (nint)r)
			{
				do
				{
					DestroyMetaDataEntrySharedPtr(s);
					s = (boost.MetaDataEntrySharedPtr*)((nint)s + 8);
				}
				while ((nint)s != (nint)r);
			}
			// The block is freed through the first pointer read again from the vector, and only
			// after every element has been destroyed, so no element outlives its storage.
			delete((void*)*(int*)((nint)e + 4));
		}
		*(int*)((nint)e + 4) = 0;
		*(int*)((nint)e + 8) = 0;
		*(int*)((nint)e + 12) = 0;
	}

	/// <summary>
	/// Rebinding copies nothing: the source allocator is ignored and the target comes back
	/// unchanged.
	/// </summary>
	internal unsafe static std.MetaDataEntryReboundAllocator* InitMetaDataEntryReboundAllocator(std.MetaDataEntryReboundAllocator* e, std.MetaDataEntryAllocator* _Al)
	{
		return e;
	}

	/// <summary>
	/// Allocator construction and the assignment overload below only return the target; there is no
	/// state to copy.
	/// </summary>
	internal unsafe static std.MetaDataEntryAllocator* MetaDataEntryAllocator(std.MetaDataEntryAllocator* e)
	{
		return e;
	}

	[SpecialName]
	internal unsafe static std.MetaDataEntryAllocator* MetaDataEntryAllocator(std.MetaDataEntryAllocator* e, std.MetaDataEntryAllocator* p)
	{
		return e;
	}

	internal unsafe static void MetaDataEntryAllocatorDeallocate(std.MetaDataEntryAllocator* e, boost.MetaDataEntrySharedPtr* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Same checked construction as MetaDataEntryVectorBegin, for byte elements: the iterator is
	/// detached until first is checked against last.
	/// </summary>
	internal unsafe static std.ByteVectorIterator* ByteVectorBegin(std.ByteVector* e, std.ByteVectorIterator* p)
	{
		byte* r = (byte*)*(int*)((nint)e + 4);
		*(int*)p = 0;
		if (!((uint)(nint)r <= (uint)(*(int*)((nint)e + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static std.ByteVectorIterator* ByteVectorEnd(std.ByteVector* e, std.ByteVectorIterator* p)
	{
		byte* r = (byte*)*(int*)((nint)e + 8);
		*(int*)p = 0;
		if (!((uint)(*(int*)((nint)e + 4)) <= (uint)(nint)r))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	/// <summary>
	/// Byte elements allow the full 32-bit range, unlike the 8-byte vectors (536870911) and the
	/// 16-byte Guid vector (268435455).
	/// </summary>
	internal unsafe static uint ByteVectorMaxSize(std.ByteVector* e)
	{
		return uint.MaxValue;
	}

	/// <summary>
	/// Bytes need no per-element destruction, so only the block is freed before the pointers are
	/// reset.
	/// </summary>
	internal unsafe static void ByteVectorTidy(std.ByteVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		if (p != 0u)
		{
			delete((void*)p);
		}
		*(int*)((nint)e + 4) = 0;
		*(int*)((nint)e + 8) = 0;
		*(int*)((nint)e + 12) = 0;
	}

	internal unsafe static std.ByteReboundAllocator* InitByteReboundAllocator(std.ByteReboundAllocator* e, std.ByteAllocator* _Al)
	{
		return e;
	}

	[SpecialName]
	internal unsafe static std.ByteAllocator* ByteAllocatorAssign(std.ByteAllocator* e, std.ByteAllocator* p)
	{
		return e;
	}

	/// <summary>
	/// Matches MetaDataEntryVectorMaxSize, so the vector and its allocator report the same limit
	/// that MetaDataEntryVectorBuy checks.
	/// </summary>
	internal unsafe static uint MetaDataEntryAllocatorMaxSize(std.MetaDataEntryAllocator* e)
	{
		return 536870911u;
	}

	/// <summary>
	/// The pointer must lie between the container's first and last inclusive, so an end iterator is
	/// valid. A null container or an out-of-range pointer goes to _invalid_parameter_noinfo.
	/// </summary>
	internal unsafe static std.MetaDataEntryVectorIterator* InitMetaDataEntryIterator(std.MetaDataEntryVectorIterator* e, boost.MetaDataEntrySharedPtr* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	/// <summary>
	/// Both iterators must belong to the same non-null container before their distance is taken.
	/// The result counts 8-byte elements, so a gap of 24 bytes gives 3.
	/// </summary>
	internal unsafe static int MetaDataEntryIteratorDifference(std.MetaDataEntryVectorIterator* e, std.MetaDataEntryVectorConstIterator* _Right)
	{
		uint p = (uint)(*(int*)e);
		if (p == 0u || (int)p != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		// The left iterator is taken minus the right, so when the right one is ahead the count is
		// negative; a 16-byte shortfall gives -2.
		return *(int*)((nint)e + 4) - *(int*)((nint)_Right + 4) >> 3;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MetaDataEntryIteratorNotEqual(std.MetaDataEntryVectorConstIterator* e, std.MetaDataEntryVectorConstIterator* _Right)
	{
		// A detached iterator, or one from a different container, goes to the invalid-parameter
		// handler before positions are compared.
		uint p = (uint)(*(int*)e);
		if (p == 0u || (int)p != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		// The double negation inverts position equality: equal element pointers give false, and
		// any other pair gives true.
		return (byte)((byte)((*(int*)((nint)e + 4) == *(int*)((nint)_Right + 4)) ? 1 : 0) == 0 ? 1 : 0) != 0;
	}

	internal unsafe static uint ByteAllocatorMaxSize(std.ByteAllocator* e)
	{
		return uint.MaxValue;
	}

	/// <summary>
	/// Const iterators use the same two-word layout and the same inclusive first-to-last range
	/// check as the mutable ones.
	/// </summary>
	internal unsafe static std.MetaDataEntryVectorConstIterator* InitMetaDataEntryConstIterator(std.MetaDataEntryVectorConstIterator* e, boost.MetaDataEntrySharedPtr* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	internal unsafe static int MetaDataEntryConstIteratorDifference(std.MetaDataEntryVectorConstIterator* e, std.MetaDataEntryVectorConstIterator* _Right)
	{
		uint p = (uint)(*(int*)e);
		if (p == 0u || (int)p != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((nint)e + 4) - *(int*)((nint)_Right + 4) >> 3;
	}

	/// <summary>
	/// Direct equality form of the NotEqual check, with the same same-container precondition before
	/// the positions are compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MetaDataEntryConstIteratorEqual(std.MetaDataEntryVectorConstIterator* e, std.MetaDataEntryVectorConstIterator* _Right)
	{
		uint p = (uint)(*(int*)e);
		if (p == 0u || (int)p != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return (byte)((*(int*)((nint)e + 4) == *(int*)((nint)_Right + 4)) ? 1 : 0) != 0;
	}

	internal unsafe static std.ByteVectorIterator* InitByteIterator(std.ByteVectorIterator* e, byte* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	/// <summary>
	/// Zeroing the proxy's first word leaves it linked to no container.
	/// </summary>
	internal unsafe static std.MetaDataEntryVectorProxy* ClearIteratorProxy(std.MetaDataEntryVectorProxy* e)
	{
		*(int*)e = 0;
		return e;
	}

	internal unsafe static std.ByteVectorContainerBase* ClearContainerBase(std.ByteVectorContainerBase* e)
	{
		*(int*)e = 0;
		return e;
	}

	/// <summary>
	/// No-op: a byte range has nothing to destroy, whatever allocator is passed.
	/// </summary>
	internal unsafe static void DestroyByteRange(byte* _First, byte* _Last, std.ByteAllocator* _Al)
	{
	}

	/// <summary>
	/// Free-function form of MetaDataEntryVectorDestroyRange. The allocator argument is not used;
	/// the 8-byte stride and the empty-range rule are the same.
	/// </summary>
	internal unsafe static void DestroyMetaDataEntryRange(boost.MetaDataEntrySharedPtr* _First, boost.MetaDataEntrySharedPtr* _Last, std.MetaDataEntryAllocator* _Al)
	{
		boost.MetaDataEntrySharedPtr* p = _First;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyMetaDataEntrySharedPtr(p);
				p = (boost.MetaDataEntrySharedPtr*)((nint)p + 8);
			}
			while ((nint)p != (nint)_Last);
		}
	}

	/// <summary>
	/// Delegates to FillMetaDataEntries with the same half-open range and the same value pointer.
	/// </summary>
	internal unsafe static void FillMetaDataEntryRange(boost.MetaDataEntrySharedPtr* _First, boost.MetaDataEntrySharedPtr* _Last, boost.MetaDataEntrySharedPtr* _Val)
	{
		FillMetaDataEntries(_First, _Last, _Val);
	}

	/// <summary>
	/// Swaps both words of the shared pointer, the object pointer and the count block, so ownership
	/// moves intact. Swapping only one word would pair an object with another object's count.
	/// </summary>
	internal unsafe static void SwapSharedPtr(boost.BlobResultSharedPtr* e, boost.BlobResultSharedPtr* other)
	{
		boost.detail.sp_counted_base* p;
		BELLAVIA.BLOBRESULT.IBlobResult* r = (BELLAVIA.BLOBRESULT.IBlobResult*)*(int*)e;
		*(int*)e = *(int*)other;
		*(int*)other = (int)r;
		// The second half repeats the exchange for the count words at offset 4, with p holding the
		// old right-hand count block.
		p = (boost.detail.sp_counted_base*)*(int*)((nint)other + 4);
		*(int*)((nint)other + 4) = *(int*)((nint)e + 4);
		*(int*)((nint)e + 4) = (int)p;
	}

	/// <summary>
	/// Truncates without checking; run CheckIntRange first when the value might not fit.
	/// </summary>
	internal static int NarrowToInt(long s)
	{
		// Example: 5000000000 becomes 705032704, since only the low 32 bits survive the cast.
		return (int)s;
	}

	/// <summary>
	/// Classifies a 64-bit value against the int range, checking the lower bound first: -2147483649
	/// gives cNegOverflow, 2147483648 gives cPosOverflow, and 5 is in range.
	/// </summary>
	internal static boost.numeric.range_check_result CheckIntRange(long s)
	{
		boost.numeric.range_check_result result;
		boost.numeric.range_check_result result2;
		if (s < -2147483648L)
		{
			result2 = boost.numeric.range_check_result.cNegOverflow;
		}
		else
		{
			result2 = boost.numeric.range_check_result.cInRange;
		}
		result = result2;
		// The upper bound is tested only after the lower test passed, so a value reports at most
		// one kind of overflow.
		if (result2 == boost.numeric.range_check_result.cInRange)
		{
			boost.numeric.range_check_result result3;
			if (s > 2147483647L)
			{
				result3 = boost.numeric.range_check_result.cPosOverflow;
			}
			else
			{
				result3 = boost.numeric.range_check_result.cInRange;
			}
			result = result3;
		}
		return result;
	}

	/// <summary>
	/// Same two-step test as CheckIntRange, giving identical results for every input.
	/// </summary>
	internal static boost.numeric.range_check_result CheckLongToIntRange(long s)
	{
		boost.numeric.range_check_result result;
		boost.numeric.range_check_result result2;
		if (s < -2147483648L)
		{
			result2 = boost.numeric.range_check_result.cNegOverflow;
		}
		else
		{
			result2 = boost.numeric.range_check_result.cInRange;
		}
		result = result2;
		if (result2 == boost.numeric.range_check_result.cInRange)
		{
			boost.numeric.range_check_result result3;
			if (s > 2147483647L)
			{
				result3 = boost.numeric.range_check_result.cPosOverflow;
			}
			else
			{
				result3 = boost.numeric.range_check_result.cInRange;
			}
			result = result3;
		}
		return result;
	}

	/// <summary>
	/// The lower half of the range check on its own: -2147483648 itself is in range and -2147483649
	/// is cNegOverflow.
	/// </summary>
	internal static boost.numeric.range_check_result CheckIntLowerBound(long s)
	{
		boost.numeric.range_check_result result;
		if (s < -2147483648L)
		{
			result = boost.numeric.range_check_result.cNegOverflow;
		}
		else
		{
			result = boost.numeric.range_check_result.cInRange;
		}
		return result;
	}

	/// <summary>
	/// The upper half on its own: 2147483647 is the largest value still in range.
	/// </summary>
	internal static boost.numeric.range_check_result CheckIntUpperBound(long s)
	{
		boost.numeric.range_check_result result;
		if (s > 2147483647L)
		{
			result = boost.numeric.range_check_result.cPosOverflow;
		}
		else
		{
			result = boost.numeric.range_check_result.cInRange;
		}
		return result;
	}

	/// <summary>
	/// These two bounds equal the limits the range checks compare against.
	/// </summary>
	internal static int IntLowest()
	{
		return int.MinValue;
	}

	internal static int IntHighest()
	{
		return int.MaxValue;
	}

	/// <summary>
	/// Returns an empty tag whose type matches the tag parameter of the four-argument
	/// DestroyByteRange, which does nothing.
	/// </summary>
	internal unsafe static std._Scalar_ptr_iterator_tag ByteIteratorCategory(byte** e, byte** p)
	{
		std._Scalar_ptr_iterator_tag result = default(std._Scalar_ptr_iterator_tag);
		return result;
	}

	internal unsafe static void DestroyByteRange(byte* _First, byte* _Last, std.ByteAllocator* _Al, std._Scalar_ptr_iterator_tag __unnamed003)
	{
	}

	/// <summary>
	/// Returns the address stored in the slot with no container or range check.
	/// </summary>
	internal unsafe static boost.MetaDataEntrySharedPtr* UncheckedMetaDataEntryIterator(boost.MetaDataEntrySharedPtr** _It)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)_It;
	}

	internal unsafe static std.random_access_iterator_tag* MetaDataEntryIteratorTag(std.random_access_iterator_tag* e, boost.MetaDataEntrySharedPtr** p, boost.MetaDataEntrySharedPtr** r)
	{
		return e;
	}

	/// <summary>
	/// Shared-pointer elements get the non-scalar tag, which matches the tagged
	/// DestroyMetaDataEntryRange that destroys each element; bytes get the scalar tag and a no-op.
	/// </summary>
	internal unsafe static std._Nonscalar_ptr_iterator_tag MetaDataEntryPointerCategory(boost.MetaDataEntrySharedPtr** e, boost.MetaDataEntrySharedPtr** p)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	/// <summary>
	/// Tagged overload with the same loop as the untagged one. It advances _First itself instead of
	/// a local copy, which is invisible to the caller.
	/// </summary>
	internal unsafe static void DestroyMetaDataEntryRange(boost.MetaDataEntrySharedPtr* _First, boost.MetaDataEntrySharedPtr* _Last, std.MetaDataEntryAllocator* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
	{
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyMetaDataEntrySharedPtr(_First);
				_First = (boost.MetaDataEntrySharedPtr*)((nint)_First + 8);
			}
			while ((nint)_First != (nint)_Last);
		}
	}

	/// <summary>
	/// Returns an empty move-category tag and reads nothing from the pointer.
	/// </summary>
	internal unsafe static std._Undefined_move_tag MetaDataEntryMoveCategory(boost.MetaDataEntrySharedPtr** e)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	/// <summary>
	/// Swaps two raw object pointers. Unlike SwapSharedPtr there is no count word, so no ownership
	/// moves with them.
	/// </summary>
	internal unsafe static void SwapBlobResult(BELLAVIA.BLOBRESULT.IBlobResult** _Left, BELLAVIA.BLOBRESULT.IBlobResult** _Right)
	{
		BELLAVIA.BLOBRESULT.IBlobResult* e = (BELLAVIA.BLOBRESULT.IBlobResult*)*(int*)_Left;
		*(int*)_Left = *(int*)_Right;
		*(int*)_Right = (int)e;
	}

	internal unsafe static void AllocatorDestroyMetaDataEntry(std.MetaDataEntryAllocator* e, boost.MetaDataEntrySharedPtr* _Ptr)
	{
		DestroyMetaDataEntrySharedPtr(_Ptr);
	}

	/// <summary>
	/// Always null: no deleter of the requested type is exposed.
	/// </summary>
	internal unsafe static void* GetDeleter(boost.detail.cw* e, type_info* p)
	{
		return null;
	}

	/// <summary>
	/// The held adapter pointer sits at offset 12 of the count block. A null adapter is skipped, so
	/// an empty holder can be disposed.
	/// </summary>
	internal unsafe static void DisposeProjectAdapterHolder(boost.detail.ProjectAdapterCountedImpl* e)
	{
		BellaVia.BlobResult.CProjectAdapter* p = (BellaVia.BlobResult.CProjectAdapter*)*(int*)((nint)e + 12);
		if (p != null)
		{
			// The destructor runs before the storage is released, so the object is never torn down
			// after its memory is gone.
			DestructProjectAdapter(p);
			delete((void*)p);
		}
	}

	/// <summary>
	/// Same null result as the other GetDeleter overloads, whatever type is asked for.
	/// </summary>
	internal unsafe static void* GetDeleter(boost.detail.ProjectAdapterCountedImpl* e, type_info* p)
	{
		return null;
	}

	/// <summary>
	/// A standalone adapter is deleted the same way the holder disposes of one: destruct, then
	/// free, with null skipped.
	/// </summary>
	internal unsafe static void DeleteProjectAdapter(BellaVia.BlobResult.CProjectAdapter* x)
	{
		if (x != null)
		{
			DestructProjectAdapter(x);
			delete((void*)x);
		}
	}

	/// <summary>
	/// Reads the element pointer from the iterator's second word with no container or range check.
	/// </summary>
	internal unsafe static boost.MetaDataEntrySharedPtr* MetaDataEntryIteratorPointer(std.MetaDataEntryVectorIterator* _It)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)((nint)_It + 4);
	}

	internal unsafe static byte* ByteIteratorPointer(std.ByteVectorIterator* _It)
	{
		return (byte*)*(int*)((nint)_It + 4);
	}

	internal unsafe static std._Scalar_ptr_iterator_tag ByteIteratorCategory(std.ByteVectorIterator* e, byte** p)
	{
		std._Scalar_ptr_iterator_tag result = default(std._Scalar_ptr_iterator_tag);
		return result;
	}

	/// <summary>
	/// Returns dest plus the byte count, so it can be chained. A count of 0 skips memmove_s, which
	/// also makes overlapping ranges acceptable.
	/// </summary>
	internal unsafe static byte* CopyBytes(byte* _First, byte* _Last, byte* _Dest, std.ByteAllocator* __unnamed003, std._Scalar_ptr_iterator_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)
	{
		// The count is the byte distance from first to last. Copying 0x10 bytes to dest 0x5000
		// returns 0x5010.
		uint count = (uint)(int)((nint)_Last - (nint)_First);
		nint result = (int)count + (nint)_Dest;
		if (count > 0u)
		{
			memmove_s((void*)_Dest, count, (void*)_First, count);
		}
		return (byte*)result;
	}

	internal unsafe static boost.MetaDataEntrySharedPtr* UncheckedMetaDataEntryIterator(boost.MetaDataEntrySharedPtr** _It, std._Unchanged_checked_iterator_base_type_tag __unnamed001)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)_It;
	}

	internal unsafe static void DestroyMetaDataEntryAt(boost.MetaDataEntrySharedPtr* _Ptr)
	{
		DestroyMetaDataEntrySharedPtr(_Ptr);
	}

	/// <summary>
	/// Always runs the destructor. The memory is freed only when bit 0 of the flag is set, so
	/// placement-constructed objects survive.
	/// </summary>
	internal unsafe static void* DeleteProjectAdapterScalar(BellaVia.BlobResult.CProjectAdapter* e, uint p)
	{
		DestructProjectAdapter(e);
		if ((p & 1u) != 0u)
		{
			delete((void*)e);
		}
		return (void*)e;
	}

	internal unsafe static void* DeleteMetaDataEntryScalar(boost.MetaDataEntrySharedPtr* e, uint p)
	{
		// Same flag rule as the adapter form: p = 1 destroys and frees the entry, p = 0 only
		// destroys it.
		DestroyMetaDataEntrySharedPtr(e);
		if ((p & 1u) != 0u)
		{
			delete((void*)e);
		}
		return (void*)e;
	}

	internal unsafe static void* GetDeleter(boost.detail.cy* e, type_info* p)
	{
		return null;
	}

	internal unsafe static boost.MetaDataEntrySharedPtr* MetaDataEntryIteratorPointer(std.MetaDataEntryVectorIterator* _It, std._Different_checked_iterator_base_type_tag __unnamed001)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)((nint)_It + 4);
	}

	internal unsafe static byte* ByteIteratorPointer(std.ByteVectorIterator* _It, std._Different_checked_iterator_base_type_tag __unnamed001)
	{
		return (byte*)*(int*)((nint)_It + 4);
	}

	/// <summary>
	/// Dereference form: returns the element address held in the iterator's second word, the same
	/// word the pointer helpers read.
	/// </summary>
	internal unsafe static boost.MetaDataEntrySharedPtr* MetaDataEntryIteratorValue(std.MetaDataEntryVectorIterator* e)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 4);
	}

	internal unsafe static byte* ByteIteratorValue(std.ByteVectorIterator* e)
	{
		return (byte*)*(int*)((nint)e + 4);
	}

	/// <summary>
	/// The first byte of the adapter is the read-only flag; any non-zero value means read-only.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsReadOnly(BellaVia.BlobResult.CProjectAdapter* e)
	{
		return *(byte*)e != 0;
	}

	/// <summary>
	/// Creates a new sandbox under the project. The adapter's first byte is the read-only flag, the
	/// project GCHandle is at offset 4 and the logger GCHandle at offset 16. When the flag is set,
	/// nothing is created and the call throws.
	/// </summary>
	internal unsafe static BellaVia.Storage.ISandbox CreateSandbox(BellaVia.BlobResult.CProjectAdapter* e, gs.Guid* parentGuid, std.MetaDataEntryVector* metaDataEntries)
	{
		BellaVia.Storage.ISandbox result = null;
		// Each handle is read again from the adapter at each use. In every adapter method here,
		// offset 4 is the project and offset 16 the logger.
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
		int hasProject;
		if (projectHandle.Target == null)
		{
			hasProject = 0;
		}
		else
		{
			hasProject = 1;
		}
		string projectSafeBool;
		// The project Guid is only used for logging. Without a project, the empty Guid is logged
		// instead.
		if ((byte)hasProject != 0)
		{
			projectSafeBool = msclr._detail_class._safe_true;
		}
		else
		{
			projectSafeBool = msclr._detail_class._safe_false;
		}
		gs.Guid projectGuid;
		if (projectSafeBool != null)
		{
			gs.Runtime.InteropServices.GCHandle projectGuidHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
			projectGuid = ((BellaVia.Storage.ISProject)projectGuidHandle.Target).ProjectGuid;
		}
		else
		{
			projectGuid = default(gs.Guid);
		}
		// The Info line is written before the read-only test, so a rejected call still leaves a
		// trace in the log.
		gs.Runtime.InteropServices.GCHandle logHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
		((global::Common.Logging.ILog)logHandle.Target).Info(string.Concat("Create new blob result for project ", projectGuid.ToString()));
		// Creation goes through CreateResultSandbox with false here; the variant with references passes true.
		// Otherwise the two methods are the same.
		if (*(byte*)e == 0)
		{
			result = CreateResultSandbox(e, parentGuid, metaDataEntries, false);
			// The sandbox Guid is read from the returned object, so it is assigned by the store,
			// not by the caller.
			gs.Guid sandboxGuid = result.SandboxGuid;
			gs.Runtime.InteropServices.GCHandle createdLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)createdLogHandle.Target).Debug(string.Concat("New blob result object created with projectGuid ", sandboxGuid.ToString()));
		}
		else
		{
			// On the read-only path the Info message is logged before the exception is thrown, so
			// it appears even when the caller catches the error.
			gs.Runtime.InteropServices.GCHandle readOnlyLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)readOnlyLogHandle.Target).Info("No new blob result create, location is read-only");
			if (*(byte*)e != 0)
			{
				// A read-only adapter is reported with ERR_STORAGE_NO_CHANGES_TO_COMMIT, the same
				// code and projectSafeBool every write path here uses.
				throw new BellaVia.BlobResult.CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_STORAGE_NO_CHANGES_TO_COMMIT, "result is read only or cannot be created");
			}
		}
		return result;
	}

	/// <summary>
	/// Same flow as CreateSandbox except that CreateResultSandbox is called with true; keep the two in step when
	/// changing either.
	/// </summary>
	internal unsafe static BellaVia.Storage.ISandbox CreateSandboxWithReferences(BellaVia.BlobResult.CProjectAdapter* e, gs.Guid* parentGuid, std.MetaDataEntryVector* metaDataEntries)
	{
		BellaVia.Storage.ISandbox result = null;
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
		int hasProject;
		if (projectHandle.Target == null)
		{
			hasProject = 0;
		}
		else
		{
			hasProject = 1;
		}
		string projectSafeBool;
		if ((byte)hasProject != 0)
		{
			projectSafeBool = msclr._detail_class._safe_true;
		}
		else
		{
			projectSafeBool = msclr._detail_class._safe_false;
		}
		gs.Guid projectGuid;
		if (projectSafeBool != null)
		{
			gs.Runtime.InteropServices.GCHandle projectGuidHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
			projectGuid = ((BellaVia.Storage.ISProject)projectGuidHandle.Target).ProjectGuid;
		}
		else
		{
			projectGuid = default(gs.Guid);
		}
		// The log texts differ from CreateSandbox only by "with references", which tells the two
		// paths apart in the log.
		gs.Runtime.InteropServices.GCHandle logHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
		((global::Common.Logging.ILog)logHandle.Target).Info(string.Concat("Create new blob result with references for project ", projectGuid.ToString()));
		if (*(byte*)e == 0)
		{
			result = CreateResultSandbox(e, parentGuid, metaDataEntries, true);
			gs.Guid sandboxGuid = result.SandboxGuid;
			gs.Runtime.InteropServices.GCHandle createdLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)createdLogHandle.Target).Debug(string.Concat("New blob result object with references created with projectGuid ", sandboxGuid.ToString()));
		}
		else
		{
			gs.Runtime.InteropServices.GCHandle readOnlyLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)readOnlyLogHandle.Target).Info("No new blob result create, location is read-only");
			if (*(byte*)e != 0)
			{
				throw new BellaVia.BlobResult.CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_STORAGE_NO_CHANGES_TO_COMMIT, "result is read only or cannot be created");
			}
		}
		return result;
	}

	/// <summary>
	/// Without a project, this only logs and returns null instead of throwing, so callers must
	/// check for null.
	/// </summary>
	internal unsafe static BellaVia.Storage.ISandbox OpenSandboxReadOnly(BellaVia.BlobResult.CProjectAdapter* e, BELLAVIA.BFL.GENERIC.Guid* guid)
	{
		BellaVia.Storage.ISandbox result = null;
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
		int hasProject;
		if (projectHandle.Target == null)
		{
			hasProject = 0;
		}
		else
		{
			hasProject = 1;
		}
		if ((byte)((byte)((hasProject == 0) ? 1 : 0)) != 0)
		{
			gs.Runtime.InteropServices.GCHandle invalidLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)invalidLogHandle.Target).Info("Cannot open result, project is invalid");
		}
		else
		{
			// The native Guid is converted by ToManagedGuid before the store is asked to open the sandbox.
			gs.Guid sandboxGuid = ToManagedGuid(guid);
			gs.Runtime.InteropServices.GCHandle logHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)logHandle.Target).Info(string.Concat("Open (read only) of blob result ", sandboxGuid.ToString()));
			gs.Runtime.InteropServices.GCHandle openProjectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
			// The open mode is fixed to ReadOnly whatever the adapter's own read-only byte holds,
			// so this works on writable and read-only adapters alike.
			result = ((BellaVia.Storage.ISProject)openProjectHandle.Target).OpenSandbox(sandboxGuid, BellaVia.Storage.SandboxModeValue.ReadOnly);
			// A sandbox with no checkpoint is rejected as a corrupted root-folder header. The
			// opened sandbox is disposed first.
			if (!result.HasCheckpoint)
			{
				result.Dispose();
				throw new BellaVia.BlobResult.CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_ROOTFOLDER_HEADER_CORRUPTED, "result not checkpointed");
			}
			// The Debug line is written only after the checkpoint test passed, so a rejected
			// sandbox never logs as opened.
			gs.Runtime.InteropServices.GCHandle openedLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)openedLogHandle.Target).Debug(string.Concat("Opened (read only) blob result ", sandboxGuid.ToString()));
		}
		return result;
	}

	/// <summary>
	/// Deleting needs a project and a writable adapter. A missing project only logs; a read-only
	/// adapter logs and then throws.
	/// </summary>
	internal unsafe static void DeleteSandbox(BellaVia.BlobResult.CProjectAdapter* e, gs.Guid* sandboxGuid)
	{
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
		int hasProject;
		if (projectHandle.Target == null)
		{
			hasProject = 0;
		}
		else
		{
			hasProject = 1;
		}
		if ((byte)((byte)((hasProject == 0) ? 1 : 0)) != 0)
		{
			gs.Runtime.InteropServices.GCHandle invalidLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)invalidLogHandle.Target).Info("Cannot delete sandbox, project is invalid");
		}
		else
		{
			// The Guid is copied once for the log lines. The store call later reads sandboxGuid
			// again, so both read the same caller memory.
			gs.Guid guid = *sandboxGuid;
			gs.Runtime.InteropServices.GCHandle logHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)logHandle.Target).Info(string.Concat("Delete complete blob result with guid ", guid.ToString()));
			// The read-only flag is checked only after the project check, so a read-only adapter
			// with no project logs and returns without throwing.
			if (*(byte*)e == 0)
			{
				// Deletion goes to the project at offset 4, and the Debug line follows only after
				// that call returns, so a delete that throws leaves only the earlier Info line.
				gs.Runtime.InteropServices.GCHandle deleteProjectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
				((BellaVia.Storage.ISProject)deleteProjectHandle.Target).DeleteSandbox(*sandboxGuid);
				gs.Runtime.InteropServices.GCHandle deletedLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
				((global::Common.Logging.ILog)deletedLogHandle.Target).Debug(string.Concat("Deleted complete blob result with guid ", guid.ToString()));
			}
			else
			{
				gs.Runtime.InteropServices.GCHandle readOnlyLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
				((global::Common.Logging.ILog)readOnlyLogHandle.Target).Info("Blob result not deleted, location is read-only");
				if (*(byte*)e != 0)
				{
					throw new BellaVia.BlobResult.CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_STORAGE_NO_CHANGES_TO_COMMIT, "result is read only or cannot be created");
				}
			}
		}
	}

	/// <summary>
	/// Like DeleteSandbox, but records who deleted the sandbox and why through IDeleteSandboxInfo
	/// before the store deletes it.
	/// </summary>
	internal unsafe static void DeleteSandboxWithCheckpoint(BellaVia.BlobResult.CProjectAdapter* e, gs.Guid* sandboxGuid, std.basic_string* sUser, std.basic_string* sReason)
	{
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
		int hasProject;
		if (projectHandle.Target == null)
		{
			hasProject = 0;
		}
		else
		{
			hasProject = 1;
		}
		// As in DeleteSandbox, a missing project ends the call with a log line: no info object is
		// built and nothing is thrown.
		if ((byte)((byte)((hasProject == 0) ? 1 : 0)) != 0)
		{
			gs.Runtime.InteropServices.GCHandle invalidLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)invalidLogHandle.Target).Info("Cannot delete checkpointed sandbox, project is invalid");
		}
		else
		{
			gs.Guid guid = *sandboxGuid;
			gs.Runtime.InteropServices.GCHandle logHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
			((global::Common.Logging.ILog)logHandle.Target).Info(string.Concat("Delete checkpointed blob result with guid ", guid.ToString()));
			if (*(byte*)e == 0)
			{
				// A new info object from the factory carries the user and reason. It is created
				// only on the writable path, so read-only calls never build one.
				BellaVia.Storage.IDeleteSandboxInfo deleteSandboxInfo = ((BellaVia.Storage.IDeleteSandboxInfoFactory)new BellaVia.Storage.DeleteSandboxInfoFactory()).Create();
				// Empty native strings become "" rather than null; see ToManagedString.
				deleteSandboxInfo.User = ToManagedString(sUser);
				deleteSandboxInfo.Reason = ToManagedString(sReason);
				gs.Runtime.InteropServices.GCHandle deleteProjectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
				((BellaVia.Storage.ISProject)deleteProjectHandle.Target).DeleteSandboxWithCheckpoint(*sandboxGuid, deleteSandboxInfo);
				gs.Runtime.InteropServices.GCHandle deletedLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
				((global::Common.Logging.ILog)deletedLogHandle.Target).Debug(string.Concat("Deleted checkpointed blob result with guid ", guid.ToString()));
			}
			else
			{
				gs.Runtime.InteropServices.GCHandle readOnlyLogHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 16));
				((global::Common.Logging.ILog)readOnlyLogHandle.Target).Info("Checkpointed blob result not deleted, location is read-only");
				if (*(byte*)e != 0)
				{
					throw new BellaVia.BlobResult.CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_STORAGE_NO_CHANGES_TO_COMMIT, "result is read only or cannot be created");
				}
			}
		}
	}

	/// <summary>
	/// Passes the call straight to the project at offset 4 and returns its dictionary, keyed by
	/// long, with no logging and no read-only test.
	/// </summary>
	internal unsafe static gs.Collections.Generic.Dictionary<long, global::System.Collections.Generic.KeyValuePair<string, string>> GetAllMetadataStrings(BellaVia.BlobResult.CProjectAdapter* e)
	{
		gs.Runtime.InteropServices.GCHandle projectHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)((nint)e + 4));
		return ((BellaVia.Storage.ISProject)projectHandle.Target).GetAllMetadataStrings();
	}

	/// <summary>
	/// Throws for a read-only adapter and does nothing otherwise. Call it before any write to the
	/// store.
	/// </summary>
	internal unsafe static void EnsureWritable(BellaVia.BlobResult.CProjectAdapter* e)
	{
		if (*(byte*)e != 0)
		{
			throw new BellaVia.BlobResult.CBlobResultExceptionManaged(BELLAVIA.BLOBRESULT.EBlobResultError.ERR_STORAGE_NO_CHANGES_TO_COMMIT, "result is read only or cannot be created");
		}
	}

	internal unsafe static msclr.AutoProjectRoot* InitProjectHandle(msclr.AutoProjectRoot* e, BellaVia.Storage.ISProject _ptr)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(_ptr);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	internal unsafe static BellaVia.Storage.ISProject GetProject(msclr.AutoProjectRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ISProject)handle.Target;
	}

	internal unsafe static string ProjectHandleAsBool(msclr.AutoProjectRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		string safeBool;
		if ((byte)hasTarget != 0)
		{
			safeBool = msclr._detail_class._safe_true;
		}
		else
		{
			safeBool = msclr._detail_class._safe_false;
		}
		return safeBool;
	}

	/// <summary>
	/// Inverse of HasProject: true when the handle targets nothing.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ProjectHandleIsNull(msclr.AutoProjectRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)((byte)((hasTarget == 0) ? 1 : 0)) != 0;
	}

	/// <summary>
	/// Replacing the held project disposes the previous one first, then retargets the same
	/// GCHandle. Passing the object already held does nothing, so it is not disposed.
	/// </summary>
	internal unsafe static void ResetProject(msclr.AutoProjectRoot* e, BellaVia.Storage.ISProject _new_ptr)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		if (handle.Target != (object)_new_ptr)
		{
			gs.Runtime.InteropServices.GCHandle heldHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			int hasTarget;
			if (heldHandle.Target == null)
			{
				hasTarget = 0;
			}
			else
			{
				hasTarget = 1;
			}
			if ((byte)hasTarget != 0)
			{
				gs.Runtime.InteropServices.GCHandle disposeHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
				// This reset casts directly to IDisposable, so a held project that does not
				// implement it throws InvalidCastException here. The factory and logger resets use
				// 'as' and simply skip such objects.
				gs.IDisposable disposable = (gs.IDisposable)disposeHandle.Target;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			gs.Runtime.InteropServices.GCHandle retargetHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			retargetHandle.Target = _new_ptr;
		}
	}

	internal unsafe static msclr.AutoMetadataFactoryRoot* InitMetadataFactoryHandle(msclr.AutoMetadataFactoryRoot* e, BellaVia.Data.IMetadataFactory _ptr)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(_ptr);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	internal unsafe static BellaVia.Data.IMetadataFactory GetMetadataFactory(msclr.AutoMetadataFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Data.IMetadataFactory)handle.Target;
	}

	/// <summary>
	/// Same reset sequence as ResetProject, except that a held object without IDisposable is left
	/// undisposed instead of failing the cast.
	/// </summary>
	internal unsafe static void ResetMetadataFactory(msclr.AutoMetadataFactoryRoot* e, BellaVia.Data.IMetadataFactory _new_ptr)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		if (handle.Target != (object)_new_ptr)
		{
			gs.Runtime.InteropServices.GCHandle heldHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			int hasTarget;
			if (heldHandle.Target == null)
			{
				hasTarget = 0;
			}
			else
			{
				hasTarget = 1;
			}
			if ((byte)hasTarget != 0)
			{
				gs.Runtime.InteropServices.GCHandle disposeHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
				gs.IDisposable disposable = disposeHandle.Target as gs.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			gs.Runtime.InteropServices.GCHandle retargetHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			retargetHandle.Target = _new_ptr;
		}
	}

	internal unsafe static msclr.AutoDataSourceFactoryRoot* InitDataSourceFactoryHandle(msclr.AutoDataSourceFactoryRoot* e, BellaVia.Storage.IDataSourceFactory _ptr)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(_ptr);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	internal unsafe static BellaVia.Storage.IDataSourceFactory GetDataSourceFactory(msclr.AutoDataSourceFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.IDataSourceFactory)handle.Target;
	}

	/// <summary>
	/// Identical sequence to ResetMetadataFactory, for the data source factory slot.
	/// </summary>
	internal unsafe static void ResetDataSourceFactory(msclr.AutoDataSourceFactoryRoot* e, BellaVia.Storage.IDataSourceFactory _new_ptr)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		if (handle.Target != (object)_new_ptr)
		{
			gs.Runtime.InteropServices.GCHandle heldHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			int hasTarget;
			if (heldHandle.Target == null)
			{
				hasTarget = 0;
			}
			else
			{
				hasTarget = 1;
			}
			if ((byte)hasTarget != 0)
			{
				gs.Runtime.InteropServices.GCHandle disposeHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
				gs.IDisposable disposable = disposeHandle.Target as gs.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			gs.Runtime.InteropServices.GCHandle retargetHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			retargetHandle.Target = _new_ptr;
		}
	}

	/// <summary>
	/// Assignment is a reset, so the previously held logger may be disposed.
	/// </summary>
	internal unsafe static msclr.AutoLogRoot* AssignLog(msclr.AutoLogRoot* e, global::Common.Logging.ILog _right)
	{
		ResetLog(e, _right);
		return e;
	}

	internal unsafe static std.MetaDataEntryVectorConstIterator* MetaDataEntryVectorBegin(std.MetaDataEntryVector* e, std.MetaDataEntryVectorConstIterator* p)
	{
		boost.MetaDataEntrySharedPtr* r = (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 4);
		*(int*)p = 0;
		if (!((uint)(nint)r <= (uint)(*(int*)((nint)e + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static std.MetaDataEntryVectorConstIterator* MetaDataEntryVectorEnd(std.MetaDataEntryVector* e, std.MetaDataEntryVectorConstIterator* p)
	{
		boost.MetaDataEntrySharedPtr* r = (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 8);
		*(int*)p = 0;
		if (!((uint)(*(int*)((nint)e + 4)) <= (uint)(nint)r))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	/// <summary>
	/// Counts 8-byte entries of a clone vector between first and last, so a 24-byte span gives 3;
	/// no block gives 0.
	/// </summary>
	internal unsafe static uint MetaDataVectorSize(std.CloneVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			r = *(int*)((nint)e + 8) - (int)p >> 3;
		}
		return (uint)r;
	}

	/// <summary>
	/// Raw object pointer from the shared pointer's first word; no reference is taken.
	/// </summary>
	internal unsafe static BELLAVIA.BLOBRESULT.IMetaDataEntry* GetMetaDataEntry(boost.MetaDataEntrySharedPtr* e)
	{
		return (BELLAVIA.BLOBRESULT.IMetaDataEntry*)*(int*)e;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasProject(msclr.AutoProjectRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)hasTarget != 0;
	}

	/// <summary>
	/// Each root owns one handle from Alloc until its Free method zeroes the slot. The Set methods
	/// retarget that handle without replacing it.
	/// </summary>
	internal unsafe static ProjectRoot* InitProjectRoot(ProjectRoot* e, BellaVia.Storage.ISProject target)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(target);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeProjectRoot(ProjectRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static ProjectRoot* SetProjectRoot(ProjectRoot* e, BellaVia.Storage.ISProject target)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static BellaVia.Storage.ISProject ProjectRootTarget(ProjectRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.ISProject)handle.Target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasMetadataFactory(msclr.AutoMetadataFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)hasTarget != 0;
	}

	internal unsafe static MetadataFactoryRoot* InitMetadataFactoryRoot(MetadataFactoryRoot* e, BellaVia.Data.IMetadataFactory target)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(target);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeMetadataFactoryRoot(MetadataFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static MetadataFactoryRoot* SetMetadataFactoryRoot(MetadataFactoryRoot* e, BellaVia.Data.IMetadataFactory target)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static BellaVia.Data.IMetadataFactory MetadataFactoryRootTarget(MetadataFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Data.IMetadataFactory)handle.Target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasDataSourceFactory(msclr.AutoDataSourceFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		int hasTarget;
		if (handle.Target == null)
		{
			hasTarget = 0;
		}
		else
		{
			hasTarget = 1;
		}
		return (byte)hasTarget != 0;
	}

	internal unsafe static DataSourceFactoryRoot* InitDataSourceFactoryRoot(DataSourceFactoryRoot* e, BellaVia.Storage.IDataSourceFactory target)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(target);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeDataSourceFactoryRoot(DataSourceFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static DataSourceFactoryRoot* SetDataSourceFactoryRoot(DataSourceFactoryRoot* e, BellaVia.Storage.IDataSourceFactory target)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static BellaVia.Storage.IDataSourceFactory DataSourceFactoryRootTarget(DataSourceFactoryRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (BellaVia.Storage.IDataSourceFactory)handle.Target;
	}

	/// <summary>
	/// Same as AssignLog: the assignment routes through ResetLog, so the old logger may be
	/// disposed.
	/// </summary>
	internal unsafe static msclr.AutoLogRoot* AssignLogHandle(msclr.AutoLogRoot* e, global::Common.Logging.ILog _right)
	{
		ResetLog(e, _right);
		return e;
	}

	/// <summary>
	/// Capacity is end minus first in 8-byte units: a 64-byte span gives 8.
	/// </summary>
	internal unsafe static uint CloneVectorCapacity(std.CloneVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			r = *(int*)((nint)e + 12) - (int)p >> 3;
		}
		return (uint)r;
	}

	/// <summary>
	/// Checked begin for the clone vector, the same two-word construction as the other vectors.
	/// </summary>
	internal unsafe static std.CloneVectorIterator* CloneVectorBegin(std.CloneVector* e, std.CloneVectorIterator* p)
	{
		boost.CloneSharedPtr* r = (boost.CloneSharedPtr*)*(int*)((nint)e + 4);
		*(int*)p = 0;
		if (!((uint)(nint)r <= (uint)(*(int*)((nint)e + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static std.CloneVectorIterator* CloneVectorEnd(std.CloneVector* e, std.CloneVectorIterator* p)
	{
		boost.CloneSharedPtr* r = (boost.CloneSharedPtr*)*(int*)((nint)e + 8);
		*(int*)p = 0;
		if (!((uint)(*(int*)((nint)e + 4)) <= (uint)(nint)r))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	/// <summary>
	/// Guid elements are 16 bytes, so spans are shifted right by 4.
	/// </summary>
	internal unsafe static uint GuidVectorCapacity(std.GuidVector* e)
	{
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			r = *(int*)((nint)e + 12) - (int)p >> 4;
		}
		return (uint)r;
	}

	internal unsafe static std.GuidVectorIterator* GuidVectorBegin(std.GuidVector* e, std.GuidVectorIterator* p)
	{
		BELLAVIA.BFL.GENERIC.Guid* r = (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)e + 4);
		*(int*)p = 0;
		if (!((uint)(nint)r <= (uint)(*(int*)((nint)e + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static std.GuidVectorIterator* GuidVectorEnd(std.GuidVector* e, std.GuidVectorIterator* p)
	{
		BELLAVIA.BFL.GENERIC.Guid* r = (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)e + 8);
		*(int*)p = 0;
		if (!((uint)(*(int*)((nint)e + 4)) <= (uint)(nint)r))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static uint GuidVectorSize(std.GuidVector* e)
	{
		// A 48-byte span between first and last gives 48 >> 4 = 3 Guids.
		uint p = (uint)(*(int*)((nint)e + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			r = *(int*)((nint)e + 8) - (int)p >> 4;
		}
		return (uint)r;
	}

	/// <summary>
	/// Disposes the old logger when it implements IDisposable, then points the same handle at the
	/// new one. No new GCHandle is allocated, so the handle value stored natively stays valid.
	/// </summary>
	internal unsafe static void ResetLog(msclr.AutoLogRoot* e, global::Common.Logging.ILog _new_ptr)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		if (handle.Target != (object)_new_ptr)
		{
			gs.Runtime.InteropServices.GCHandle heldHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			int hasTarget;
			if (heldHandle.Target == null)
			{
				hasTarget = 0;
			}
			else
			{
				hasTarget = 1;
			}
			if ((byte)hasTarget != 0)
			{
				gs.Runtime.InteropServices.GCHandle disposeHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
				gs.IDisposable disposable = disposeHandle.Target as gs.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			gs.Runtime.InteropServices.GCHandle retargetHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			retargetHandle.Target = _new_ptr;
		}
	}

	/// <summary>
	/// Destroys each 8-byte element in [first, last) with DestroyCloneSharedPtr; an empty range does nothing.
	/// </summary>
	internal unsafe static void CloneVectorDestroyRange(std.CloneVector* e, boost.CloneSharedPtr* _First, boost.CloneSharedPtr* _Last)
	{
		boost.CloneSharedPtr* p = _First;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyCloneSharedPtr(p);
				p = (boost.CloneSharedPtr*)((nint)p + 8);
			}
			while ((nint)p != (nint)_Last);
		}
	}

	/// <summary>
	/// Runs DestroyGuid on each 16-byte element; an empty range does nothing.
	/// </summary>
	internal unsafe static void GuidVectorDestroyRange(std.GuidVector* e, BELLAVIA.BFL.GENERIC.Guid* _First, BELLAVIA.BFL.GENERIC.Guid* _Last)
	{
		BELLAVIA.BFL.GENERIC.Guid* p = _First;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyGuid(p);
				p = (BELLAVIA.BFL.GENERIC.Guid*)((nint)p + 16);
			}
			while ((nint)p != (nint)_Last);
		}
	}

	internal unsafe static std.CloneVectorIterator* InitCloneIterator(std.CloneVectorIterator* e, boost.CloneSharedPtr* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	/// <summary>
	/// Clone iterator distance in 8-byte units: a 40-byte gap gives 5, after the same-container
	/// check.
	/// </summary>
	internal unsafe static int CloneIteratorDifference(std.CloneVectorIterator* e, std.CloneVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((nint)e + 4) - *(int*)((nint)_Right + 4) >> 3;
	}

	/// <summary>
	/// This form compares with != directly, where the entry-vector form inverts an equality; both
	/// give the same result.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CloneIteratorNotEqual(std.CloneVectorConstIterator* e, std.CloneVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return (byte)(((*(int*)((nint)e + 4) != *(int*)((nint)_Right + 4))) ? 1 : 0) != 0;
	}

	internal unsafe static std.GuidVectorIterator* InitGuidIterator(std.GuidVectorIterator* e, BELLAVIA.BFL.GENERIC.Guid* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	/// <summary>
	/// The Guid variant divides by 16 instead; a 32-byte gap gives 2.
	/// </summary>
	internal unsafe static int GuidIteratorDifference(std.GuidVectorIterator* e, std.GuidVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((nint)e + 4) - *(int*)((nint)_Right + 4) >> 4;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GuidIteratorNotEqual(std.GuidVectorConstIterator* e, std.GuidVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return (byte)(((*(int*)((nint)e + 4) != *(int*)((nint)_Right + 4))) ? 1 : 0) != 0;
	}

	[DebuggerStepThrough]
	internal unsafe static LogRoot* SetLogHandle(LogRoot* e, global::Common.Logging.ILog target)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static uint CloneVectorMaxSize(std.CloneVector* e)
	{
		return 536870911u;
	}

	internal unsafe static void CloneAllocatorDeallocate(std.CloneAllocator* e, boost.CloneSharedPtr* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// 268435455 is 0xFFFFFFFF / 16, for the 16-byte Guid elements.
	/// </summary>
	internal unsafe static uint GuidVectorMaxSize(std.GuidVector* e)
	{
		return 268435455u;
	}

	internal unsafe static void GuidAllocatorDeallocate(std.GuidAllocator* e, BELLAVIA.BFL.GENERIC.Guid* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	internal unsafe static std.CloneVectorConstIterator* InitCloneConstIterator(std.CloneVectorConstIterator* e, boost.CloneSharedPtr* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	internal unsafe static int CloneConstIteratorDifference(std.CloneVectorConstIterator* e, std.CloneVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((nint)e + 4) - *(int*)((nint)_Right + 4) >> 3;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CloneConstIteratorEqual(std.CloneVectorConstIterator* e, std.CloneVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return (byte)((*(int*)((nint)e + 4) == *(int*)((nint)_Right + 4)) ? 1 : 0) != 0;
	}

	internal unsafe static std.GuidVectorConstIterator* InitGuidConstIterator(std.GuidVectorConstIterator* e, BELLAVIA.BFL.GENERIC.Guid* _Ptr, std._Container_base* _Pvector)
	{
		*(int*)e = 0;
		if (_Pvector == null || (uint)(*(int*)((nint)_Pvector + 4)) > (uint)(nint)_Ptr || !((uint)(nint)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)e = (int)_Pvector;
		*(int*)((nint)e + 4) = (int)_Ptr;
		return e;
	}

	internal unsafe static int GuidConstIteratorDifference(std.GuidVectorConstIterator* e, std.GuidVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((nint)e + 4) - *(int*)((nint)_Right + 4) >> 4;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GuidConstIteratorEqual(std.GuidVectorConstIterator* e, std.GuidVectorConstIterator* _Right)
	{
		uint num = (uint)(*(int*)e);
		if (num == 0u || (int)num != *(int*)_Right)
		{
			_invalid_parameter_noinfo();
		}
		return (byte)((*(int*)((nint)e + 4) == *(int*)((nint)_Right + 4)) ? 1 : 0) != 0;
	}

	internal unsafe static std.CloneVectorProxy* ClearCloneIteratorProxy(std.CloneVectorProxy* e)
	{
		*(int*)e = 0;
		return e;
	}

	internal unsafe static std.GuidVectorProxy* ClearGuidIteratorProxy(std.GuidVectorProxy* e)
	{
		*(int*)e = 0;
		return e;
	}

	internal unsafe static uint CloneAllocatorMaxSize(std.CloneAllocator* e)
	{
		return 536870911u;
	}

	/// <summary>
	/// Agrees with GuidVectorMaxSize, so the Guid vector and its allocator report the same limit.
	/// </summary>
	internal unsafe static uint GuidAllocatorMaxSize(std.GuidAllocator* e)
	{
		return 268435455u;
	}

	internal unsafe static void DestroyCloneRange(boost.CloneSharedPtr* _First, boost.CloneSharedPtr* _Last, std.CloneAllocator* _Al)
	{
		boost.CloneSharedPtr* p = _First;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyCloneSharedPtr(p);
				p = (boost.CloneSharedPtr*)((nint)p + 8);
			}
			while ((nint)p != (nint)_Last);
		}
	}

	/// <summary>
	/// Delegates to FillClones with the same half-open range and value pointer.
	/// </summary>
	internal unsafe static void FillCloneRange(boost.CloneSharedPtr* _First, boost.CloneSharedPtr* _Last, boost.CloneSharedPtr* _Val)
	{
		FillClones(_First, _Last, _Val);
	}

	/// <summary>
	/// Free-function form of GuidVectorDestroyRange with a 16-byte stride; the allocator argument
	/// is unused.
	/// </summary>
	internal unsafe static void DestroyGuidRange(BELLAVIA.BFL.GENERIC.Guid* _First, BELLAVIA.BFL.GENERIC.Guid* _Last, std.GuidAllocator* _Al)
	{
		BELLAVIA.BFL.GENERIC.Guid* p = _First;
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyGuid(p);
				p = (BELLAVIA.BFL.GENERIC.Guid*)((nint)p + 16);
			}
			while ((nint)p != (nint)_Last);
		}
	}

	internal unsafe static boost.CloneSharedPtr* UncheckedCloneIterator(boost.CloneSharedPtr** _It)
	{
		return (boost.CloneSharedPtr*)*(int*)_It;
	}

	internal unsafe static std.random_access_iterator_tag* CloneIteratorTag(std.random_access_iterator_tag* e, boost.CloneSharedPtr** p, boost.CloneSharedPtr** r)
	{
		return e;
	}

	internal unsafe static std._Nonscalar_ptr_iterator_tag ClonePointerCategory(boost.CloneSharedPtr** e, boost.CloneSharedPtr** p)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	internal unsafe static BELLAVIA.BFL.GENERIC.Guid* UncheckedGuidIterator(BELLAVIA.BFL.GENERIC.Guid** _It)
	{
		return (BELLAVIA.BFL.GENERIC.Guid*)*(int*)_It;
	}

	internal unsafe static std.random_access_iterator_tag* GuidIteratorTag(std.random_access_iterator_tag* e, BELLAVIA.BFL.GENERIC.Guid** p, BELLAVIA.BFL.GENERIC.Guid** r)
	{
		return e;
	}

	/// <summary>
	/// Guids get the non-scalar tag, which matches the tagged DestroyGuidRange that runs
	/// DestroyGuid on each element.
	/// </summary>
	internal unsafe static std._Nonscalar_ptr_iterator_tag GuidPointerCategory(BELLAVIA.BFL.GENERIC.Guid** e, BELLAVIA.BFL.GENERIC.Guid** p)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	internal unsafe static void DestroyCloneRange(boost.CloneSharedPtr* _First, boost.CloneSharedPtr* _Last, std.CloneAllocator* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
	{
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyCloneSharedPtr(_First);
				_First = (boost.CloneSharedPtr*)((nint)_First + 8);
			}
			while ((nint)_First != (nint)_Last);
		}
	}

	internal unsafe static std._Undefined_move_tag CloneMoveCategory(boost.CloneSharedPtr** e)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	internal unsafe static void DestroyGuidRange(BELLAVIA.BFL.GENERIC.Guid* _First, BELLAVIA.BFL.GENERIC.Guid* _Last, std.GuidAllocator* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
	{
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				DestroyGuid(_First);
				_First = (BELLAVIA.BFL.GENERIC.Guid*)((nint)_First + 16);
			}
			while ((nint)_First != (nint)_Last);
		}
	}

	internal unsafe static std._Undefined_move_tag GuidMoveCategory(BELLAVIA.BFL.GENERIC.Guid** e)
	{
		std._Undefined_move_tag result = default(std._Undefined_move_tag);
		return result;
	}

	internal unsafe static void AllocatorDestroyClone(std.CloneAllocator* e, boost.CloneSharedPtr* _Ptr)
	{
		DestroyCloneSharedPtr(_Ptr);
	}

	internal unsafe static void AllocatorDestroyGuid(std.GuidAllocator* e, BELLAVIA.BFL.GENERIC.Guid* _Ptr)
	{
		DestroyGuid(_Ptr);
	}

	internal unsafe static void* GetDeleter(boost.detail.fv* e, type_info* p)
	{
		return null;
	}

	internal unsafe static boost.CloneSharedPtr* UncheckedCloneIterator(boost.CloneSharedPtr** _It, std._Unchanged_checked_iterator_base_type_tag __unnamed001)
	{
		return (boost.CloneSharedPtr*)*(int*)_It;
	}

	internal unsafe static BELLAVIA.BFL.GENERIC.Guid* UncheckedGuidIterator(BELLAVIA.BFL.GENERIC.Guid** _It, std._Unchanged_checked_iterator_base_type_tag __unnamed001)
	{
		return (BELLAVIA.BFL.GENERIC.Guid*)*(int*)_It;
	}

	internal unsafe static void DestroyCloneAt(boost.CloneSharedPtr* _Ptr)
	{
		DestroyCloneSharedPtr(_Ptr);
	}

	internal unsafe static void DestroyGuidAt(BELLAVIA.BFL.GENERIC.Guid* _Ptr)
	{
		DestroyGuid(_Ptr);
	}

	internal unsafe static void* DeleteCloneScalar(boost.CloneSharedPtr* e, uint p)
	{
		DestroyCloneSharedPtr(e);
		if ((p & 1u) != 0u)
		{
			delete((void*)e);
		}
		return (void*)e;
	}

	/// <summary>
	/// Guid variant of the scalar delete: DestroyGuid always runs, and the block is freed only when
	/// bit 0 of p is set.
	/// </summary>
	internal unsafe static void* DeleteGuidScalar(BELLAVIA.BFL.GENERIC.Guid* e, uint p)
	{
		DestroyGuid(e);
		if ((p & 1u) != 0u)
		{
			delete((void*)e);
		}
		return (void*)e;
	}

	/// <summary>
	/// An empty std::string maps to "" without touching its buffer. Otherwise the bytes are read as
	/// a null-terminated ANSI string in the system code page.
	/// </summary>
	internal unsafe static string ToManagedString(std.basic_string* str)
	{
		string result;
		if (StringEmpty(str))
		{
			result = "";
		}
		else
		{
			// PtrToStringAnsi stops at the first zero byte, so any text after an embedded zero in
			// the native string is dropped.
			result = Marshal.PtrToStringAnsi((gs.IntPtr)(void*)StringData(str));
		}
		return result;
	}

	/// <summary>
	/// Size of the byte vector held at offset 8; 0 when nothing was allocated.
	/// </summary>
	internal unsafe static uint HeapBinarySize(BELLAVIA.BFL.GENERIC.OHeapBinary* e)
	{
		// The offsets combine: 8 + 4 reads first and 8 + 8 reads last of the embedded byte vector.
		uint p = (uint)(*(int*)((nint)e + 8 + 4));
		int r;
		if (p == 0u)
		{
			r = 0;
		}
		else
		{
			r = *(int*)((nint)e + 8 + 8) - (int)p;
		}
		return (uint)r;
	}

	/// <summary>
	/// Same reset rule as for the project: the old sandbox is disposed before the handle is
	/// retargeted, and passing the current one is ignored.
	/// </summary>
	internal unsafe static void ResetSandbox(msclr.AutoSandboxRoot* e, BellaVia.Storage.ISandbox _new_ptr)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		if (handle.Target != (object)_new_ptr)
		{
			gs.Runtime.InteropServices.GCHandle heldHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			int hasTarget;
			if (heldHandle.Target == null)
			{
				hasTarget = 0;
			}
			else
			{
				hasTarget = 1;
			}
			if ((byte)hasTarget != 0)
			{
				gs.Runtime.InteropServices.GCHandle disposeHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
				gs.IDisposable disposable = (gs.IDisposable)disposeHandle.Target;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			gs.Runtime.InteropServices.GCHandle retargetHandle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
			retargetHandle.Target = _new_ptr;
		}
	}

	internal unsafe static std.GuidVectorConstIterator* GuidVectorBegin(std.GuidVector* e, std.GuidVectorConstIterator* p)
	{
		BELLAVIA.BFL.GENERIC.Guid* r = (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)e + 4);
		*(int*)p = 0;
		if (!((uint)(nint)r <= (uint)(*(int*)((nint)e + 8))))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	internal unsafe static std.GuidVectorConstIterator* GuidVectorEnd(std.GuidVector* e, std.GuidVectorConstIterator* p)
	{
		BELLAVIA.BFL.GENERIC.Guid* r = (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)e + 8);
		*(int*)p = 0;
		if (!((uint)(*(int*)((nint)e + 4)) <= (uint)(nint)r))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)p = (int)e;
		*(int*)((nint)p + 4) = (int)r;
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static SandboxRoot* SetSandboxHandle(SandboxRoot* e, BellaVia.Storage.ISandbox target)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static boost.MetaDataEntrySharedPtr* MetaDataEntryConstIteratorPointer(std.MetaDataEntryVectorConstIterator* _It)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)((nint)_It + 4);
	}

	internal unsafe static std._Nonscalar_ptr_iterator_tag MetaDataEntryConstIteratorCategory(std.MetaDataEntryVectorConstIterator* e, boost.MetaDataEntrySharedPtr** p)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	internal unsafe static BELLAVIA.BFL.GENERIC.Guid* GuidIteratorPointer(std.GuidVectorIterator* _It)
	{
		return (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)_It + 4);
	}

	internal unsafe static boost.MetaDataEntrySharedPtr* MetaDataEntryConstIteratorPointer(std.MetaDataEntryVectorConstIterator* _It, std._Different_checked_iterator_base_type_tag __unnamed001)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)((nint)_It + 4);
	}

	internal unsafe static BELLAVIA.BFL.GENERIC.Guid* GuidIteratorPointer(std.GuidVectorIterator* _It, std._Different_checked_iterator_base_type_tag __unnamed001)
	{
		return (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)_It + 4);
	}

	internal unsafe static boost.MetaDataEntrySharedPtr* MetaDataEntryConstIteratorValue(std.MetaDataEntryVectorConstIterator* e)
	{
		return (boost.MetaDataEntrySharedPtr*)*(int*)((nint)e + 4);
	}

	internal unsafe static BELLAVIA.BFL.GENERIC.Guid* GuidIteratorValue(std.GuidVectorIterator* e)
	{
		return (BELLAVIA.BFL.GENERIC.Guid*)*(int*)((nint)e + 4);
	}

	/// <summary>
	/// This constructor and the other Init methods for the Dummy types write nothing: each returns
	/// its address unchanged.
	/// </summary>
	internal unsafe static BellaVia.BlobResult.StaticLinkage.DummyBlobResultExceptionManaged* InitDummyBlobResultException(BellaVia.BlobResult.StaticLinkage.DummyBlobResultExceptionManaged* e)
	{
		return e;
	}

	/// <summary>
	/// There is nothing to release for the base binary type.
	/// </summary>
	internal unsafe static void DestroyBinaryBase(BELLAVIA.BFL.GENERIC.BinaryBase* e)
	{
	}

	/// <summary>
	/// Teardown is handed to DestructIStreamAdapter; the output adapter below does the same with
	/// DestructOStreamAdapter.
	/// </summary>
	internal unsafe static void DestroyIStreamAdapter(BellaVia.BlobResult.CManagedIStreamAdapter* e)
	{
		DestructIStreamAdapter(e);
	}

	internal unsafe static BellaVia.BlobResult.StaticLinkage.DummyObjectReaderImpl* InitDummyObjectReader(BellaVia.BlobResult.StaticLinkage.DummyObjectReaderImpl* e)
	{
		return e;
	}

	internal unsafe static void DestroyOStreamAdapter(BellaVia.BlobResult.CManagedOStreamAdapter* e)
	{
		DestructOStreamAdapter(e);
	}

	internal unsafe static BellaVia.BlobResult.StaticLinkage.DummyObjectWriterImpl* InitDummyObjectWriter(BellaVia.BlobResult.StaticLinkage.DummyObjectWriterImpl* e)
	{
		return e;
	}

	internal unsafe static BellaVia.BlobResult.StaticLinkage.DummyObjectReaderHeapBinary* InitDummyObjectReaderHeapBinary(BellaVia.BlobResult.StaticLinkage.DummyObjectReaderHeapBinary* e)
	{
		return e;
	}

	/// <summary>
	/// The byte vector sits at offset 8 of the heap binary. An empty or never-allocated buffer
	/// yields null rather than a pointer to zero bytes.
	/// </summary>
	internal unsafe static byte* GetHeapBinaryData(BELLAVIA.BFL.GENERIC.OHeapBinary* e)
	{
		std.ByteVector* bytes = (std.ByteVector*)((nint)e + 8);
		uint first = (uint)(*(int*)((nint)bytes + 4));
		int isEmpty;
		if (first == 0u || *(int*)((nint)bytes + 8) - (int)first == 0)
		{
			isEmpty = 1;
		}
		else
		{
			isEmpty = 0;
		}
		byte* data;
		if ((byte)isEmpty != 0)
		{
			data = null;
		}
		else
		{
			uint checkedFirst = (uint)(*(int*)((nint)bytes + 4));
			if (checkedFirst == 0u || !(0u < (uint)(*(int*)((nint)bytes + 8) - (int)checkedFirst)))
			{
				_invalid_parameter_noinfo();
			}
			// The returned address is first, the element at index 0.
			data = (byte*)*(int*)((nint)bytes + 4);
		}
		return data;
	}

	internal unsafe static BellaVia.BlobResult.StaticLinkage.DummyObjectWriterHeapBinary* InitDummyObjectWriterHeapBinary(BellaVia.BlobResult.StaticLinkage.DummyObjectWriterHeapBinary* e)
	{
		return e;
	}

	/// <summary>
	/// Empty when no block exists or first equals last, so a buffer with capacity but no bytes
	/// still counts as empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ByteVectorEmpty(std.ByteVector* e)
	{
		int isEmpty;
		uint first = (uint)(*(int*)((nint)e + 4));
		if (first == 0u || *(int*)((nint)e + 8) - (int)first == 0)
		{
			isEmpty = 1;
		}
		else
		{
			isEmpty = 0;
		}
		return (byte)isEmpty != 0;
	}

	/// <summary>
	/// _Pos must be below the current size; index 0 on an empty vector is rejected.
	/// </summary>
	internal unsafe static byte* ByteVectorAt(std.ByteVector* e, uint _Pos)
	{
		uint first = (uint)(*(int*)((nint)e + 4));
		if (first == 0u || !(_Pos < (uint)(*(int*)((nint)e + 8) - (int)first)))
		{
			_invalid_parameter_noinfo();
		}
		// Example: index 3 on a 10-byte vector whose first is 0x4000 returns 0x4003.
		return (byte*)((int)_Pos + *(int*)((nint)e + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool OStreamCanSeek(BellaVia.BlobResult.CManagedOStreamAdapter* e)
	{
		bool result = false;
		// Any managed exception from the stream is passed to HandleOStreamException together with the adapter rather
		// than propagated directly. If HandleOStreamException returns, the default value false is returned.
		try
		{
			// The stream handle is read from offset 8 of the adapter on each call.
			result = StreamTarget((StreamRoot*)((nint)e + 8)).CanSeek;
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
		return result;
	}

	/// <summary>
	/// Returns 0 if the stream throws and HandleOStreamException returns normally.
	/// </summary>
	internal unsafe static long OStreamLength(BellaVia.BlobResult.CManagedOStreamAdapter* e)
	{
		long result = 0L;
		try
		{
			result = StreamTarget((StreamRoot*)((nint)e + 8)).Length;
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
		return result;
	}

	/// <summary>
	/// Unlike the input side, no look-ahead byte is held, so the stream position is reported as it
	/// is.
	/// </summary>
	internal unsafe static long OStreamPosition(BellaVia.BlobResult.CManagedOStreamAdapter* e)
	{
		long result = 0L;
		try
		{
			result = StreamTarget((StreamRoot*)((nint)e + 8)).Position;
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
		return result;
	}

	/// <summary>
	/// The new length comes by pointer and is read inside the try, so failures during the call
	/// reach HandleOStreamException.
	/// </summary>
	internal unsafe static void OStreamSetLength(BellaVia.BlobResult.CManagedOStreamAdapter* e, long* length)
	{
		try
		{
			StreamTarget((StreamRoot*)((nint)e + 8)).SetLength(*length);
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
	}

	/// <summary>
	/// Flush pushes the buffered bytes to the wrapped stream; any failure goes to
	/// HandleOStreamException.
	/// </summary>
	internal unsafe static void OStreamFlush(BellaVia.BlobResult.CManagedOStreamAdapter* e)
	{
		try
		{
			StreamTarget((StreamRoot*)((nint)e + 8)).Flush();
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
	}

	/// <summary>
	/// The position returned by Seek is discarded. Callers that need it read OStreamPosition
	/// afterwards.
	/// </summary>
	internal unsafe static void OStreamSeek(BellaVia.BlobResult.CManagedOStreamAdapter* e, long* position, SeekOrigin origin)
	{
		try
		{
			StreamTarget((StreamRoot*)((nint)e + 8)).Seek(*position, origin);
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
	}

	/// <summary>
	/// Writes one byte at a time through WriteByte; the BufferedStream does the batching. A length
	/// of 0 writes nothing. The source must hold at least length bytes.
	/// </summary>
	internal unsafe static void OStreamWrite(BellaVia.BlobResult.CManagedOStreamAdapter* e, byte* src, uint length)
	{
		try
		{
			// The stream handle sits at offset 8 in both adapter types. Every stream member here
			// reads it from there.
			gs.IO.Stream stream = GetStream((StreamRoot*)((nint)e + 8));
			uint written = 0u;
			while (true)
			{
				if (written == length)
				{
					break;
				}
				// Each pass writes *src, then advances. For length 3 the bytes src[0], src[1] and
				// src[2] are written and the counter ends at 3.
				stream.WriteByte(*src);
				src++;
				written += 1u;
			}
		}
		catch (gs.Exception ex)
		{
			HandleOStreamException(e, ex);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IStreamCanSeek(BellaVia.BlobResult.CManagedIStreamAdapter* e)
	{
		// The input adapter routes stream exceptions to HandleIStreamException, the counterpart of HandleOStreamException on the output
		// side.
		bool result = false;
		try
		{
			result = StreamTarget((StreamRoot*)((nint)e + 8)).CanSeek;
		}
		catch (gs.Exception ex)
		{
			HandleIStreamException(e, ex);
		}
		return result;
	}

	/// <summary>
	/// Length is the full stream length, not what remains after the pending look-ahead byte.
	/// </summary>
	internal unsafe static long IStreamLength(BellaVia.BlobResult.CManagedIStreamAdapter* e)
	{
		long result = 0L;
		try
		{
			result = StreamTarget((StreamRoot*)((nint)e + 8)).Length;
		}
		catch (gs.Exception ex)
		{
			HandleIStreamException(e, ex);
		}
		return result;
	}

	internal unsafe static long IStreamPosition(BellaVia.BlobResult.CManagedIStreamAdapter* e)
	{
		long result = 0L;
		try
		{
			// The underlying stream is one byte ahead while a look-ahead byte is pending at offset
			// 12, so the logical position is the stream position minus one. Stream position 10 is
			// reported as 9. At the end the stream position is the logical one.
			result = StreamTarget((StreamRoot*)((nint)e + 8)).Position - (IStreamAtEnd(e) ? 0L : 1L);
		}
		catch (gs.Exception ex)
		{
			HandleIStreamException(e, ex);
		}
		return result;
	}

	/// <summary>
	/// After seeking, one byte is read straight away so the look-ahead matches the new position.
	/// Seeking to the end leaves -1 there, so IStreamAtEnd turns true.
	/// </summary>
	internal unsafe static void IStreamSeek(BellaVia.BlobResult.CManagedIStreamAdapter* e, long* position, SeekOrigin origin)
	{
		try
		{
			StreamRoot* streamRoot = (StreamRoot*)((nint)e + 8);
			// The seek applies to the underlying stream. The byte read next becomes the
			// look-ahead, so it is the first byte IStreamRead hands out.
			StreamTarget(streamRoot).Seek(*position, origin);
			*(int*)((nint)e + 12) = StreamTarget(streamRoot).ReadByte();
		}
		catch (gs.Exception ex)
		{
			HandleIStreamException(e, ex);
		}
	}

	/// <summary>
	/// The adapter keeps one byte of look-ahead in the int at offset 12, and -1 there means the
	/// stream is exhausted. A read copies that pending byte first, fills the rest from the stream,
	/// then reads one more byte to refill the look-ahead. For example, length 4 on a stream holding
	/// "ABCDE" with 'A' pending returns 4 ("ABCD") and leaves 'E' pending.
	/// </summary>
	internal unsafe static uint IStreamRead(BellaVia.BlobResult.CManagedIStreamAdapter* e, byte* dst, uint length)
	{
		uint count = 0u;
		// When the look-ahead is already -1, or the length is 0, nothing is copied and 0 is
		// returned. Callers should treat 0 as end of data.
		bool nothingToRead = -1 == *(int*)((nint)e + 12) || length == 0u;
		uint result;
		if (nothingToRead)
		{
			result = 0u;
		}
		else
		{
			// The count starts at 1 because the pending byte is written to dst before the loop.
			count = 1u;
			try
			{
				*(sbyte*)dst = (sbyte)(*(int*)((nint)e + 12));
				// With length 1 the loop does not run: only the pending byte is copied, followed
				// by a single refill read.
				while (count < length)
				{
					// A -1 from ReadByte stops the copy early. The partial count is still
					// returned, and the refill below then stores -1 as the look-ahead.
					int nextByte = StreamTarget((StreamRoot*)((nint)e + 8)).ReadByte();
					if (-1 == nextByte)
					{
						break;
					}
					*(sbyte*)((int)count + (nint)dst) = (sbyte)nextByte;
					count += 1u;
				}
				*(int*)((nint)e + 12) = StreamTarget((StreamRoot*)((nint)e + 8)).ReadByte();
			}
			catch (gs.Exception ex)
			{
				// On a stream exception, the bytes copied so far are still counted in the result
				// after HandleIStreamException has run.
				HandleIStreamException(e, ex);
			}
			result = count;
		}
		return result;
	}

	/// <summary>
	/// Skips bytes relative to the logical position. The pending look-ahead byte counts as the
	/// first skipped byte, so only length-1 bytes are consumed from the stream before the
	/// look-ahead is refilled. Skipping 5 consumes 4 stream bytes plus one refill read.
	/// </summary>
	internal unsafe static void IStreamSkip(BellaVia.BlobResult.CManagedIStreamAdapter* e, uint length)
	{
		// A length of 0 leaves both the stream and the look-ahead untouched.
		if (length > 0u)
		{
			try
			{
				StreamRoot* streamRoot = (StreamRoot*)((nint)e + 8);
				// Seekable streams jump forward with a relative seek. Other streams are read and
				// the bytes discarded, stopping early if they run out.
				if (StreamTarget(streamRoot).CanSeek)
				{
					// The seek offset is length minus 1 as a long, so length 1 seeks by 0 and only
					// the look-ahead refill moves the stream.
					StreamTarget(streamRoot).Seek((long)(length - 1u), SeekOrigin.Current);
				}
				else
				{
					// The counter starts at 1 for the pending byte, so a length of 3 reads at most
					// 2 bytes here before the refill.
					uint skipped = 1u;
					while (skipped < length && -1 != StreamTarget(streamRoot).ReadByte())
					{
						skipped += 1u;
					}
				}
				*(int*)((nint)e + 12) = StreamTarget(streamRoot).ReadByte();
			}
			catch (gs.Exception ex)
			{
				HandleIStreamException(e, ex);
			}
		}
	}

	/// <summary>
	/// End is reported purely from the cached look-ahead; the stream itself is not queried.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IStreamAtEnd(BellaVia.BlobResult.CManagedIStreamAdapter* e)
	{
		return (byte)((-1 == *(int*)((nint)e + 12)) ? 1 : 0) != 0;
	}

	/// <summary>
	/// The root holds a BufferedStream. Both adapter types keep this root at offset 8 and reach it
	/// through GetStream or StreamTarget.
	/// </summary>
	internal unsafe static StreamRoot* InitStreamHandle(StreamRoot* e, gs.IO.BufferedStream target)
	{
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(target);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeStreamHandle(StreamRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	internal unsafe static gs.IO.BufferedStream GetStream(StreamRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (gs.IO.BufferedStream)handle.Target;
	}

	/// <summary>
	/// Same read as GetStream: both return the stream held by the root's handle.
	/// </summary>
	internal unsafe static gs.IO.BufferedStream StreamTarget(StreamRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (gs.IO.BufferedStream)handle.Target;
	}

	/// <summary>
	/// uint.MaxValue in __native_dllmain_reason means no DllMain call is in progress.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInDllMain()
	{
		int inDllMain;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			inDllMain = 0;
		}
		else
		{
			inDllMain = 1;
		}
		return (byte)inDllMain != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessAttach()
	{
		return (byte)((__native_dllmain_reason == 1u) ? 1 : 0) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessDetach()
	{
		return (byte)((__native_dllmain_reason == 0u) ? 1 : 0) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInVcclrit()
	{
		// uint.MaxValue means no such initialisation is in progress, the same marker value used
		// for __native_dllmain_reason.
		int inVcclrit;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			inVcclrit = 0;
		}
		else
		{
			inVcclrit = 1;
		}
		return (byte)inVcclrit != 0;
	}

	/// <summary>
	/// Managed code may run when no DllMain call is in progress or when the runtime host is
	/// initialising. During a DllMain call it may run only when the reason is neither process
	/// attach (1) nor process detach (0).
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		int inDllMain;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			inDllMain = 0;
		}
		else
		{
			inDllMain = 1;
		}
		bool result;
		if ((byte)inDllMain == 0)
		{
			result = true;
		}
		else
		{
			int inVcclrit;
			if (__native_vcclrit_reason == uint.MaxValue)
			{
				inVcclrit = 0;
			}
			else
			{
				inVcclrit = 1;
			}
			if ((byte)inVcclrit != 0)
			{
				result = true;
			}
			else
			{
				int isSafe;
				// Example: during a DllMain call outside the host phase, reason 2 gives true,
				// while reasons 0 and 1 give false.
				if (__native_dllmain_reason != 1u)
				{
					int notDetach;
					if (__native_dllmain_reason != 0u)
					{
						notDetach = 1;
					}
					else
					{
						notDetach = 0;
					}
					isSafe = notDetach;
				}
				else
				{
					isSafe = 0;
				}
				result = (byte)isSafe != 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Only keeps a boxed value alive and returns 0. It is the callback signature used for
	/// default-domain work.
	/// </summary>
	internal unsafe static int DefaultDomainCallback(void* cookie)
	{
		gs.GC.KeepAlive((object)2147483647);
		return 0;
	}

	/// <summary>
	/// Initialisation is needed when HasPerProcess holds and DefaultDomainInitializedPerProcess is not yet set, or when HasNative holds, DefaultDomainInitializedNative is not
	/// set and native startup has not begun.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		int needed;
		if ((HasPerProcess() && !DefaultDomainInitializedPerProcess) || (HasNative() && !DefaultDomainInitializedNative && __native_startup_state == __enative_startup_state.__uninitialized))
		{
			needed = 1;
		}
		else
		{
			needed = 0;
		}
		return (byte)needed != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeInitialized()
	{
		return NativeInitialized;
	}

	internal static void ResetInitialized()
	{
		// Once this is zero, DomainUnload ignores unload events.
		Initialized = 0;
	}

	internal static void ResetUninitialized()
	{
		// Zero lets the next DomainUnload win the exchange and run teardown again.
		Uninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		IsDefaultDomain = false;
	}

	/// <summary>
	/// Each Reset method puts one progress field back to Uninitialized with a plain store and no
	/// locking.
	/// </summary>
	internal static void ResetInitializedPerProcess()
	{
		InitializedPerProcess = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	internal static void ResetInitializedNative()
	{
		InitializedNative = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	internal static void ResetInitializedPerAppDomain()
	{
		InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	internal static void ResetInitializedVtables()
	{
		InitializedVtables = CrtImplementationDetails.Progress.State.Uninitialized;
	}

	/// <summary>
	/// The stage message is set before InitializeDefaultDomain runs, so a failure there is reported against
	/// default-domain start-up.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* e)
	{
		SetMessage((MessageRoot*)e, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	/// <summary>
	/// DomainUnload is registered as the handler for domain unload.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* e)
	{
		SetMessage((MessageRoot*)e, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new gs.EventHandler(DomainUnload));
	}

	internal static void CleanupAppDomain()
	{
		// Runs the per-domain exit callbacks only. Cleanup handles the last-domain teardown
		// separately through UninitializeDefaultDomain.
		_app_exit_callback();
	}

	/// <summary>
	/// Process exit runs the process-wide callbacks, and the C runtime is shut down only if NativeCrtStarted
	/// shows it was started from here. Native startup state is then marked uninitialised so that a
	/// later load can start it again.
	/// </summary>
	internal unsafe static int ProcessExitCallback(void* cookie)
	{
		_exit_callback();
		// The per-process flag is cleared whether or not the runtime was started here, so
		// NeedsInitialization afterwards sees per-process setup as pending again.
		DefaultDomainInitializedPerProcess = false;
		if (NativeCrtStarted)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			NativeCrtStarted = false;
		}
		// Also cleared in both cases; this is the second flag that NeedsInitialization tests.
		DefaultDomainInitializedNative = false;
		return 0;
	}

	/// <summary>
	/// Runs once per domain. The exchange on Uninitialized prevents a second run, and the domain
	/// whose decrement of DomainCount reaches zero also runs UninitializeDefaultDomain after the per-domain exit callbacks.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, gs.EventArgs arguments)
	{
		if (Initialized != 0 && gs.Threading.Interlocked.Exchange(ref Uninitialized, 1) == 0)
		{
			// The count is decremented before the domain callbacks run, but UninitializeDefaultDomain runs only
			// afterwards, so per-domain teardown always comes first.
			bool lastDomain = gs.Threading.Interlocked.Decrement(ref DomainCount) == 0;
			_app_exit_callback();
			if ((byte)((lastDomain ? 1 : 0)) != 0)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	/// <summary>
	/// Undoes a partial Initialize: decrements DomainCount, runs the domain exit callbacks and, when this
	/// was the last domain, UninitializeDefaultDomain. An exception here is wrapped together with the original error.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Cleanup(CrtImplementationDetails.LanguageSupport* e, gs.Exception innerException)
	{
		try
		{
			bool lastDomain = gs.Threading.Interlocked.Decrement(ref DomainCount) == 0;
			CleanupAppDomain();
			if (lastDomain)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (gs.Exception ex)
		{
			// Both exceptions are passed on, so the original failure is kept along with the one
			// raised during cleanup.
			ThrowNestedModuleLoadException(innerException, ex);
		}
		catch
		{
			// The bare catch covers throws that do not derive from Exception. There is then no
			// second exception to pass, only the original.
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Module initialisation. The message handle holds the text for whichever step is running, so a
	/// failure is reported with the right stage.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Initialize(CrtImplementationDetails.LanguageSupport* e)
	{
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetMessage((MessageRoot*)e, "The C++ module failed to load.\n");
			// The increment of DomainCount sits in a finally of a constrained region, so it cannot be cut
			// off by a thread abort. Flag counted records that it happened, and Cleanup only undoes it
			// in that case, which keeps the count balanced.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				gs.Threading.Interlocked.Increment(ref DomainCount);
				counted = true;
			}
			// Language support runs only after the count is taken, so any failure from it reaches
			// the catches below with counted already true.
			InitializeLanguageSupport(e);
		}
		catch (gs.Exception ex)
		{
			if (counted)
			{
				Cleanup(e, ex);
			}
			// Every failure is rethrown as a module load exception that carries the last stage
			// message and the original exception.
			ThrowModuleLoadException(GetMessage((MessageRoot*)e), ex);
		}
		catch
		{
			if (counted)
			{
				Cleanup(e, null);
			}
			// Same path for non-Exception throws: the count is undone if it was taken, then the
			// stage message is reported without an inner exception.
			ThrowModuleLoadException(GetMessage((MessageRoot*)e), null);
		}
	}

	/// <summary>
	/// The language support object holds one GCHandle used for the stage message; it is allocated
	/// here and freed in DestroyLanguageSupport.
	/// </summary>
	internal unsafe static CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* e)
	{
		InitMessageHandle((MessageRoot*)e);
		return e;
	}

	internal unsafe static void DestroyLanguageSupport(CrtImplementationDetails.LanguageSupport* e)
	{
		// Ends the life of the stage-message handle that ConstructLanguageSupport allocated, and
		// zeroes the slot.
		FreeMessageHandle((MessageRoot*)e);
	}

	[DebuggerStepThrough]
	internal unsafe static MessageRoot* InitMessageHandle(MessageRoot* e)
	{
		// Allocated with a null target, so GetMessage returns null until SetMessage stores a stage
		// text.
		gs.IntPtr handle = (nint)gs.Runtime.InteropServices.GCHandle.Alloc(null);
		*(int*)e = (int)handle.ToPointer();
		return e;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeMessageHandle(MessageRoot* e)
	{
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Free();
		*(int*)e = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static MessageRoot* SetMessage(MessageRoot* e, string target)
	{
		// Retargets the existing handle, so each new stage text replaces the previous one and only
		// the latest is left for the error report.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		handle.Target = target;
		return e;
	}

	internal unsafe static string GetMessage(MessageRoot* e)
	{
		// The string cast works because the target is either the null it was allocated with or a
		// string from SetMessage.
		gs.Runtime.InteropServices.GCHandle handle = (gs.Runtime.InteropServices.GCHandle)new IntPtr(*(int*)e);
		return (string)handle.Target;
	}

	internal unsafe static void RegisterAppDomainExit()
	{
		_atexit_m_appdomain((delegate*<void>)(&FreeDomainHandle));
	}

	/// <summary>
	/// Runs CreateExitListLock only if HasExitListLock is false at first, and then reports HasExitListLock again, so the result reflects
	/// the state after that attempt.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAtExitReady()
	{
		bool result;
		if (!HasExitListLock())
		{
			CreateExitListLock();
		}
		result = HasExitListLock();
		return result;
	}

	/// <summary>
	/// Allocates 128 bytes, that is 32 four-byte function-pointer slots, for the exit list. Begin
	/// and end start equal, so the list is empty. The base pointer is stored encoded and must be
	/// decoded before use.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		// When IsAtExitReady stays false nothing is allocated and 0 is returned, leaving the
		// process-wide exit pointers as they were.
		if (IsAtExitReady())
		{
			gs.IntPtr p = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)_encode_pointer(p.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Per-domain counterpart of _initatexit_m with the same 32-slot layout. It reports 1 even when
	/// IsAtExitReady stays false and nothing is allocated.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		int result;
		if (IsAtExitReady())
		{
			gs.IntPtr p = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(p.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
			result = 1;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// The slot is zeroed before AssignObjectRoot runs, so the assignment starts from an empty root
	/// rather than from whatever bytes were there.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitValueHandle(CrtImplementationDetails.ObjectRoot* e, object value)
	{
		*(int*)e = 0;
		AssignObjectRoot(e, value);
	}

	/// <summary>
	/// A zero slot means no value was ever stored, and null is returned.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static gs.ValueType GetValueHandle(CrtImplementationDetails.ObjectRoot* e)
	{
		uint handle = (uint)(*(int*)e);
		object result;
		if (handle != 0u)
		{
			nint handlePointer = new IntPtr(handle);
			// FromIntPtr turns the stored value back into the handle. The result is cast to
			// ValueType, so the stored object must be a boxed value or null.
			result = (gs.ValueType)gs.Runtime.InteropServices.GCHandle.FromIntPtr(handlePointer).Target;
		}
		else
		{
			result = null;
		}
		return (gs.ValueType)result;
	}

	[DebuggerStepThrough]
	internal static gs.ModuleHandle GetThisModuleHandle()
	{
		// The module is found through a type defined in this assembly, so the handle names the
		// module that holds this code.
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// methodToken carries a metadata token, not a real address. It is resolved against this module
	/// to get a callable function pointer.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		gs.ModuleHandle module = GetThisModuleHandle();
		// The token is narrowed to int before resolving, since metadata tokens are 32-bit values.
		gs.RuntimeMethodHandle method = module.ResolveMethodHandle((int)methodToken);
		// GetFunctionPointer gives the resolved method's entry address, which is typed here as a
		// function returning void*.
		gs.IntPtr pointer = method.GetFunctionPointer();
		return (delegate*<void*>)pointer.ToPointer();
	}
}
