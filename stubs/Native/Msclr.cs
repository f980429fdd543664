// Stand-in for the msclr (C++/CLI support library) types Module1 uses: the 4-byte
// auto_gcroot holders, whose one word is a GCHandle kept as a 32-bit int, and the safe-bool
// markers of their conversion operators.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace msclr
{
	/// <summary>auto_gcroot&lt;Common::Logging::ILog^&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct AutoLogRoot
	{
	}

	/// <summary>auto_gcroot&lt;BellaVia::Storage::ISandbox^&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct AutoSandboxRoot
	{
	}

	/// <summary>auto_gcroot&lt;BellaVia::Storage::ISProject^&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct AutoProjectRoot
	{
	}

	/// <summary>auto_gcroot&lt;BellaVia::Data::IMetadataFactory^&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct AutoMetadataFactoryRoot
	{
	}

	/// <summary>auto_gcroot&lt;BellaVia::Storage::IDataSourceFactory^&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct AutoDataSourceFactoryRoot
	{
	}

	/// <summary>
	/// The safe-bool values: a holder with a target converts to _safe_true (non-null), an empty
	/// one to _safe_false (null).
	/// </summary>
	internal class _detail_class
	{
		internal static readonly string _safe_true = "_safe_true";

		internal static readonly string _safe_false = null;
	}
}
