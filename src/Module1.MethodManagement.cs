using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// The virtual destructor of boost's NativeObjectBase: it runs the destructor of the object
	/// that derives from it.
	/// </summary>
	internal unsafe static void DestroyNativeObject(boost.NativeObjectBase* e)
	{
		((delegate*<boost.NativeObjectBase*, void>)e->Destructor)(e);
	}

	/// <summary>
	/// The destructor of the native user-management object.
	/// </summary>
	internal unsafe static void DestroyUserManagement(BELLAVIA.MethodManagement.UnmanagedUserManagement* e)
	{
		BELLAVIA.MethodManagement.UnmanagedUserManagement.Destroy(e);
	}

	/// <summary>
	/// CWnd::FromHandle: the window object for a window handle, null for a zero handle.
	/// </summary>
	internal unsafe static CWnd* WindowFromHandle(int hWnd)
	{
		return CWnd.FromHandle(new IntPtr(hWnd));
	}

	[DllImport("msvcp100.dll", EntryPoint = "??0?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern std.NativeCopyable* CopyConstructString(std.NativeCopyable* p0, std.NativeCopyable* p1);

	[DllImport("msvcp100.dll", EntryPoint = "??1?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void DestroyString(std.NativeCopyable* p0);
}
