// Stand-in for the MSVC runtime code that Module1 calls and does not hold: the std::vector and
// boost::shared_ptr template helpers of its native layouts (allocate, length errors, fill,
// shared_ptr destructors) and the C++/CLI start-up and exit-list helpers with their state.
// Each does the small thing its callers need, in the same 32-bit layout.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static bool DefaultDomainInitializedPerProcess;

	internal static bool NativeInitialized;

	internal static bool DefaultDomainInitializedNative;

	internal static int DomainCount;

	internal static bool NativeCrtStarted;

	internal static uint __exit_list_size;

	internal unsafe static delegate*<void>* __onexitbegin_m;

	internal unsafe static delegate*<void>* __onexitend_m;

	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static uint __native_vcclrit_reason = uint.MaxValue;

	internal static __enative_startup_state __native_startup_state;

	internal static int __lock_handle;

	/// <summary>std::vector&lt;shared_ptr&gt;::_Xlen.</summary>
	internal static void MetaDataEntryVectorTooLong()
	{
		throw new InvalidOperationException("vector<T> too long");
	}

	/// <summary>std::vector&lt;unsigned char&gt;::_Xlen.</summary>
	internal static void ByteVectorTooLong()
	{
		throw new InvalidOperationException("vector<T> too long");
	}

	/// <summary>std::allocator&lt;shared_ptr&gt;::allocate: 8 bytes an element, from operator new.</summary>
	internal unsafe static boost.MetaDataEntrySharedPtr* AllocateMetaDataEntries(std.MetaDataEntryAllocator* e, uint _Count)
	{
		return (boost.MetaDataEntrySharedPtr*)@new(_Count * 8u);
	}

	/// <summary>std::allocator&lt;unsigned char&gt;::allocate.</summary>
	internal unsafe static byte* AllocateBytes(std.ByteAllocator* e, uint _Count)
	{
		return (byte*)@new(_Count);
	}

	/// <summary>std::fill over shared_ptr elements: each takes a reference on _Val's count block.</summary>
	internal unsafe static void FillMetaDataEntries(boost.MetaDataEntrySharedPtr* _First, boost.MetaDataEntrySharedPtr* _Last, boost.MetaDataEntrySharedPtr* _Val)
	{
		for (; _First != _Last; _First = (boost.MetaDataEntrySharedPtr*)((nint)_First + 8))
		{
			SharedPtrAssign((int*)_First, (int*)_Val);
		}
	}

	internal unsafe static void FillClones(boost.CloneSharedPtr* _First, boost.CloneSharedPtr* _Last, boost.CloneSharedPtr* _Val)
	{
		for (; _First != _Last; _First = (boost.CloneSharedPtr*)((nint)_First + 8))
		{
			SharedPtrAssign((int*)_First, (int*)_Val);
		}
	}

	/// <summary>~shared_ptr: releases the count block at +4.</summary>
	internal unsafe static void DestroyMetaDataEntrySharedPtr(boost.MetaDataEntrySharedPtr* e)
	{
		SharedCountRelease((boost.detail.sp_counted_base*)*(int*)((nint)e + 4));
	}

	internal unsafe static void DestroyCloneSharedPtr(boost.CloneSharedPtr* e)
	{
		SharedCountRelease((boost.detail.sp_counted_base*)*(int*)((nint)e + 4));
	}

	internal unsafe static void SharedPtrAssign(int* e, int* r)
	{
		boost.detail.sp_counted_base* p = (boost.detail.sp_counted_base*)r[1];
		if (p != null)
		{
			System.Threading.Interlocked.Increment(ref *(int*)((nint)p + 4));
		}
		boost.detail.sp_counted_base* old = (boost.detail.sp_counted_base*)e[1];
		e[0] = r[0];
		e[1] = (int)p;
		SharedCountRelease(old);
	}

	/// <summary>
	/// sp_counted_base::release: the last use runs dispose (vtable +4), the last weak reference
	/// then runs destroy (vtable +8).
	/// </summary>
	internal unsafe static void SharedCountRelease(boost.detail.sp_counted_base* e)
	{
		if (e != null && System.Threading.Interlocked.Decrement(ref *(int*)((nint)e + 4)) == 0)
		{
			((delegate* unmanaged[Thiscall]<boost.detail.sp_counted_base*, void>)(*(int*)(*(int*)e + 4)))(e);
			if (System.Threading.Interlocked.Decrement(ref *(int*)((nint)e + 8)) == 0)
			{
				((delegate* unmanaged[Thiscall]<boost.detail.sp_counted_base*, void>)(*(int*)(*(int*)e + 8)))(e);
			}
		}
	}

	/// <summary>DefaultDomain::HasPerProcess: this module has no per-process initializers.</summary>
	internal static bool HasPerProcess()
	{
		return false;
	}

	/// <summary>DefaultDomain::HasNative: this module has no native initializers.</summary>
	internal static bool HasNative()
	{
		return false;
	}

	/// <summary>DefaultDomain::Initialize: runs the default-domain callback here.</summary>
	internal unsafe static void InitializeDefaultDomain()
	{
		DefaultDomainCallback(null);
	}

	/// <summary>LanguageSupport::_Initialize: the start-up stages in order.</summary>
	internal unsafe static void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* e)
	{
		IsDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
		InitializedVtables = CrtImplementationDetails.Progress.State.Initialized;
		if (IsDefaultDomain && NeedsInitialization())
		{
			InitializeDefaultAppDomain(e);
		}
		InitializedNative = CrtImplementationDetails.Progress.State.Initialized;
		InitializedPerProcess = CrtImplementationDetails.Progress.State.Initialized;
		InitializedPerAppDomain = CrtImplementationDetails.Progress.State.Initialized;
		InitializeUninitializer(e);
		Initialized = 1;
	}

	/// <summary>DefaultDomain::Uninitialize: the process exit callback of the default domain.</summary>
	internal unsafe static void UninitializeDefaultDomain()
	{
		ProcessExitCallback(null);
	}

	/// <summary>Creates the lock of the exit lists.</summary>
	internal static void CreateExitListLock()
	{
		if (__lock_handle == 0)
		{
			__lock_handle = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasExitListLock()
	{
		return __lock_handle != 0;
	}

	/// <summary>gcroot&lt;Object^&gt; assignment: a handle is allocated on the first non-null value.</summary>
	internal unsafe static void AssignObjectRoot(CrtImplementationDetails.ObjectRoot* e, object value)
	{
		if (*(int*)e != 0)
		{
			GCHandle r = GCHandle.FromIntPtr(new IntPtr(*(int*)e));
			r.Target = value;
		}
		else if (value != null)
		{
			*(int*)e = (int)GCHandle.ToIntPtr(GCHandle.Alloc(value));
		}
	}

	/// <summary>Domain exit: frees the domain handle.</summary>
	internal unsafe static void FreeDomainHandle()
	{
		fixed (CrtImplementationDetails.ObjectRoot* e = &DomainHandle)
		{
			if (*(int*)e != 0)
			{
				GCHandle.FromIntPtr(new IntPtr(*(int*)e)).Free();
				*(int*)e = 0;
			}
		}
	}

	/// <summary>Runs the app-domain exit list, last registered first, and frees it.</summary>
	internal unsafe static void _app_exit_callback()
	{
		if (__onexitbegin_app_domain != null)
		{
			RunExitList((delegate*<void>*)_decode_pointer(__onexitbegin_app_domain), (delegate*<void>*)_decode_pointer(__onexitend_app_domain));
			__onexitbegin_app_domain = null;
			__onexitend_app_domain = null;
		}
	}

	/// <summary>Runs the process exit list, last registered first, and frees it.</summary>
	internal unsafe static void _exit_callback()
	{
		if (__onexitbegin_m != null)
		{
			RunExitList((delegate*<void>*)_decode_pointer(__onexitbegin_m), (delegate*<void>*)_decode_pointer(__onexitend_m));
			__onexitbegin_m = null;
			__onexitend_m = null;
		}
	}

	internal unsafe static void RunExitList(delegate*<void>* begin, delegate*<void>* end)
	{
		while (end > begin)
		{
			end--;
			delegate*<void> f = (delegate*<void>)_decode_pointer(*end);
			if (f != null)
			{
				f();
			}
		}
		Marshal.FreeHGlobal((IntPtr)begin);
	}

	/// <summary>Appends an encoded function to the app-domain exit list; 0 when it is full.</summary>
	internal unsafe static int _atexit_m_appdomain(delegate*<void> func)
	{
		if (__onexitbegin_app_domain == null)
		{
			_initatexit_app_domain();
		}
		int result = 0;
		if (__onexitbegin_app_domain != null)
		{
			delegate*<void>* begin = (delegate*<void>*)_decode_pointer(__onexitbegin_app_domain);
			delegate*<void>* end = (delegate*<void>*)_decode_pointer(__onexitend_app_domain);
			if ((uint)(end - begin) < __exit_list_size_app_domain)
			{
				*end = (delegate*<void>)_encode_pointer(func);
				__onexitend_app_domain = (delegate*<void>*)_encode_pointer(end + 1);
				result = 1;
			}
		}
		return result;
	}
}
