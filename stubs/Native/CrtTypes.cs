// Stand-in for the MSVC C++/CLI start-up types (<CrtImplementationDetails>, the native
// start-up state, exception records, type_info) and the Windows _GUID, as Module1 names them.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
	/// <summary>LanguageSupport: the stage message handle (MessageRoot) at +0.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct LanguageSupport
	{
	}

	/// <summary>gcroot&lt;System::Object^&gt; of the domain handle.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct ObjectRoot
	{
	}

	/// <summary>Marks this module; its Module resolves method tokens.</summary>
	internal class ThisModule
	{
	}

	namespace Progress
	{
		internal enum State
		{
			Uninitialized,
			Started,
			Initialized
		}
	}
}

/// <summary>_GUID.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _GUID
{
}

/// <summary>const _GUID.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _GUID_const
{
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

/// <summary>_s__ThrowInfo: attributes, unwind, forward compat, catchable type array.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
}

/// <summary>_EXCEPTION_POINTERS: exception record and context record pointers.</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
}

/// <summary>type_info: vtable, decorated-name cache, name.</summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct type_info
{
}
