// Stand-in for the 32-bit MSVC (VC10) standard library types that Module1 lays out natively:
// std::string, the vectors and their checked iterators, allocators, iterator tags and the
// exception classes. Only sizes are declared; Module1 reads the fields by offset.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>std::basic_string&lt;char&gt;: 28 bytes.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	[NativeCppClass]
	internal struct basic_string
	{
	}

	/// <summary>std::vector&lt;boost::shared_ptr&lt;IMetaDataEntry&gt;&gt;: proxy at +0, first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct MetaDataEntryVector
	{
	}

	/// <summary>std::vector&lt;unsigned char&gt;: proxy at +0, first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct ByteVector
	{
	}

	/// <summary>std::vector of 8-byte shared pointers (boost.CloneSharedPtr): first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct CloneVector
	{
	}

	/// <summary>std::vector&lt;BELLAVIA::BFL::GENERIC::Guid&gt;: first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct GuidVector
	{
	}

	/// <summary>Checked iterator of std.MetaDataEntryVector: owning container +0, element pointer +4.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct MetaDataEntryVectorIterator
	{
	}

	/// <summary>Checked iterator of std.ByteVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct ByteVectorIterator
	{
	}

	/// <summary>Checked const iterator of std.MetaDataEntryVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct MetaDataEntryVectorConstIterator
	{
	}

	/// <summary>Checked iterator of std.CloneVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct CloneVectorIterator
	{
	}

	/// <summary>Checked iterator of std.GuidVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct GuidVectorIterator
	{
	}

	/// <summary>Checked const iterator of std.CloneVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct CloneVectorConstIterator
	{
	}

	/// <summary>Checked const iterator of std.GuidVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct GuidVectorConstIterator
	{
	}

	/// <summary>std::allocator&lt;boost::shared_ptr&lt;IMetaDataEntry&gt;&gt; (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct MetaDataEntryAllocator
	{
	}

	/// <summary>std::allocator&lt;unsigned char&gt; (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct ByteAllocator
	{
	}

	/// <summary>Allocator of std.CloneVector's elements (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct CloneAllocator
	{
	}

	/// <summary>std::allocator&lt;Guid&gt; (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct GuidAllocator
	{
	}

	/// <summary>Rebound allocator of std.MetaDataEntryAllocator (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct MetaDataEntryReboundAllocator
	{
	}

	/// <summary>Rebound allocator of std.ByteAllocator (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct ByteReboundAllocator
	{
	}

	/// <summary>std::_Container_proxy of std.MetaDataEntryVector: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct MetaDataEntryVectorProxy
	{
	}

	/// <summary>std::_Container_base of std.ByteVector: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct ByteVectorContainerBase
	{
	}

	/// <summary>std::_Container_proxy of std.CloneVector: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct CloneVectorProxy
	{
	}

	/// <summary>std::_Container_proxy of std.GuidVector: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct GuidVectorProxy
	{
	}

	/// <summary>std::_Iterator_base: the owning container pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct _Iterator_base
	{
	}

	/// <summary>std::_Container_base: the first word of every vector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct _Container_base
	{
	}

	/// <summary>std::basic_ios&lt;char&gt; (not read here).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct basic_ios
	{
	}

	/// <summary>std::basic_stringbuf&lt;char&gt; (not read here).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct basic_stringbuf
	{
	}

	/// <summary>std::exception: vtable +0, what +4, free flag +8.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct exception
	{
	}

	/// <summary>std::bad_cast, a std::exception.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct bad_cast
	{
	}

	/// <summary>std::logic_error: std::exception, then its message string at +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	[NativeCppClass]
	internal struct logic_error
	{
	}

	/// <summary>std::runtime_error: std::exception, then its message string at +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	[NativeCppClass]
	internal struct runtime_error
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct random_access_iterator_tag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct _Scalar_ptr_iterator_tag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct _Nonscalar_ptr_iterator_tag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct _Range_checked_iterator_tag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct _Unchanged_checked_iterator_base_type_tag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct _Different_checked_iterator_base_type_tag
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct _Undefined_move_tag
	{
	}
}
