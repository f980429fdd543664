// Stand-in for the native framework's BELLAVIA::BFL::GENERIC types that the bridge lays out:
// its 16-byte Guid, the binary stream bases (vtable +0, state +4) and the heap binary, whose
// byte vector sits at +8. Only sizes are declared; the code reads the fields by offset.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BELLAVIA.BFL.GENERIC
{
	/// <summary>Guid: the 16 bytes of a GUID (Data1, Data2, Data3, Data4[8]).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct Guid
	{
	}

	/// <summary>BinaryBase: vtable +0, state +4.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct BinaryBase
	{
		/// <summary>State of a binary stream; Bad marks a failed read or write.</summary>
		internal enum StateType
		{
			Good = 0,
			Bad = 1
		}
	}

	/// <summary>OBinaryBase: the output binary stream base, a BinaryBase.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct OBinaryBase
	{
	}

	/// <summary>IBinaryBase: the input binary stream base, a BinaryBase.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IBinaryBase
	{
	}

	/// <summary>OHeapBinary: an OBinaryBase with its std::vector&lt;unsigned char&gt; at +8.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	public struct OHeapBinary
	{
	}
}
