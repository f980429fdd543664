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
	internal struct aj
	{
	}

	/// <summary>std::vector&lt;boost::shared_ptr&lt;IMetaDataEntry&gt;&gt;: proxy at +0, first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct ax
	{
	}

	/// <summary>std::vector&lt;unsigned char&gt;: proxy at +0, first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct bq
	{
	}

	/// <summary>std::vector of 8-byte shared pointers (boost.fg): first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct fa
	{
	}

	/// <summary>std::vector&lt;BELLAVIA::BFL::GENERIC::Guid&gt;: first +4, last +8, end +12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct fb
	{
	}

	/// <summary>Checked iterator of std.ax: owning container +0, element pointer +4.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct ac
	{
	}

	/// <summary>Checked iterator of std.bq.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct ae
	{
	}

	/// <summary>Checked const iterator of std.ax.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct cm
	{
	}

	/// <summary>Checked iterator of std.fa.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct fe
	{
	}

	/// <summary>Checked iterator of std.fb.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct ff
	{
	}

	/// <summary>Checked const iterator of std.fa.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct fn
	{
	}

	/// <summary>Checked const iterator of std.fb.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct fo
	{
	}

	/// <summary>std::allocator&lt;boost::shared_ptr&lt;IMetaDataEntry&gt;&gt; (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct bw
	{
	}

	/// <summary>std::allocator&lt;unsigned char&gt; (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct cc
	{
	}

	/// <summary>Allocator of std.fa's elements (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct fp
	{
	}

	/// <summary>std::allocator&lt;Guid&gt; (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct fr
	{
	}

	/// <summary>Rebound allocator of std.bw (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct cg
	{
	}

	/// <summary>Rebound allocator of std.cc (empty).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	[NativeCppClass]
	internal struct cl
	{
	}

	/// <summary>std::_Container_proxy of std.ax: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct cn
	{
	}

	/// <summary>std::_Container_base of std.bq: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct co
	{
	}

	/// <summary>std::_Container_proxy of std.fa: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct ft
	{
	}

	/// <summary>std::_Container_proxy of std.fb: one pointer.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct fu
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
	internal struct bu
	{
	}

	/// <summary>std::basic_stringbuf&lt;char&gt; (not read here).</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct ci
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
