// Stand-in for the native framework's BELLAVIA::BFL::GENERIC types that the bridge lays out:
// its 16-byte Guid, the binary stream bases (vtable +0, state +4) with their constructors and
// destructors, and the heap binary, whose byte vector sits at +8. Only sizes are declared; the
// code reads the fields by offset.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>OBinaryBase(state, int): the state at +4; the derived class sets the vtable.</summary>
	public unsafe static BELLAVIA.BFL.GENERIC.OBinaryBase* ConstructOBinaryBase(BELLAVIA.BFL.GENERIC.OBinaryBase* p0, BELLAVIA.BFL.GENERIC.BinaryBase.StateType p1, int p2)
	{
		*(int*)((nint)p0 + 4) = (int)p1;
		return p0;
	}

	/// <summary>OBinaryBase(int): the state Good.</summary>
	public unsafe static BELLAVIA.BFL.GENERIC.OBinaryBase* ConstructOBinaryBase(BELLAVIA.BFL.GENERIC.OBinaryBase* p0, int p1)
	{
		return ConstructOBinaryBase(p0, BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, p1);
	}

	/// <summary>~OBinaryBase: the base holds nothing to free.</summary>
	public unsafe static void DestroyOBinaryBase(BELLAVIA.BFL.GENERIC.OBinaryBase* p0)
	{
	}

	/// <summary>IBinaryBase(state, int): the state at +4; the derived class sets the vtable.</summary>
	public unsafe static BELLAVIA.BFL.GENERIC.IBinaryBase* ConstructIBinaryBase(BELLAVIA.BFL.GENERIC.IBinaryBase* p0, BELLAVIA.BFL.GENERIC.BinaryBase.StateType p1, int p2)
	{
		*(int*)((nint)p0 + 4) = (int)p1;
		return p0;
	}

	/// <summary>IBinaryBase(int): the state Good.</summary>
	public unsafe static BELLAVIA.BFL.GENERIC.IBinaryBase* ConstructIBinaryBase(BELLAVIA.BFL.GENERIC.IBinaryBase* p0, int p1)
	{
		return ConstructIBinaryBase(p0, BELLAVIA.BFL.GENERIC.BinaryBase.StateType.Good, p1);
	}

	/// <summary>~IBinaryBase: the base holds nothing to free.</summary>
	public unsafe static void DestroyIBinaryBase(BELLAVIA.BFL.GENERIC.IBinaryBase* p0)
	{
	}
}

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

	/// <summary>
	/// OBinaryBase: the output binary stream base, a BinaryBase. Its vtable holds 4-byte thiscall
	/// slots: +0 destructor, +4 bool CanSeek(), +8 __int64 Length(), +12 __int64 Position(),
	/// +16 void SetLength(const __int64&amp;), +20 void Flush(),
	/// +24 void Seek(const __int64&amp;, SeekOrigin), +28 void Write(const unsigned char*, unsigned int).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct OBinaryBase
	{
	}

	/// <summary>
	/// IBinaryBase: the input binary stream base, a BinaryBase. Its vtable holds 4-byte thiscall
	/// slots: +0 destructor, +4 bool CanSeek(), +8 __int64 Length(), +12 __int64 Position(),
	/// +16 void Seek(const __int64&amp;, SeekOrigin), +20 unsigned int Read(unsigned char*, unsigned int),
	/// +24 void Skip(unsigned int), +28 bool AtEnd().
	/// </summary>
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
