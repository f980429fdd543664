// Stand-in for the 32-bit boost types that Module1 lays out natively: shared_ptr (object
// pointer +0, count block +4), its count blocks, bad_weak_ptr and the numeric_cast types.
// Only sizes are declared; Module1 reads the fields by offset.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace boost
{
	/// <summary>boost::shared_ptr&lt;BellaVia::BlobResult::CProjectAdapter&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct ProjectAdapterSharedPtr
	{
	}

	/// <summary>boost::shared_ptr&lt;BELLAVIA::BLOBRESULT::IBlobResult&gt;.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct BlobResultSharedPtr
	{
	}

	/// <summary>boost::shared_ptr&lt;BELLAVIA::BLOBRESULT::IMetaDataEntry&gt;, the element of std.MetaDataEntryVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct MetaDataEntrySharedPtr
	{
	}

	/// <summary>boost::shared_ptr element of std.CloneVector.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct CloneSharedPtr
	{
	}

	/// <summary>boost::bad_weak_ptr, a std::exception.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct bad_weak_ptr
	{
	}

	namespace detail
	{
		/// <summary>boost::detail::shared_count: the count block pointer.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[NativeCppClass]
		internal struct shared_count
		{
		}

		/// <summary>
		/// boost::detail::sp_counted_base: vtable +0 (destructor, dispose, destroy, get_deleter),
		/// use count +4, weak count +8.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 12)]
		[NativeCppClass]
		internal struct sp_counted_base
		{
		}

		/// <summary>sp_counted_impl_p: the count block, then the held pointer at +12.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 16)]
		[NativeCppClass]
		internal struct cw
		{
		}

		/// <summary>sp_counted_impl_p&lt;CProjectAdapter&gt;: the adapter pointer at +12.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 16)]
		[NativeCppClass]
		internal struct ProjectAdapterCountedImpl
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 16)]
		[NativeCppClass]
		internal struct cy
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 16)]
		[NativeCppClass]
		internal struct fv
		{
		}
	}

	namespace numeric
	{
		internal enum range_check_result
		{
			cInRange,
			cNegOverflow,
			cPosOverflow
		}

		/// <summary>boost::numeric::bad_numeric_cast, a std::bad_cast.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 12)]
		[NativeCppClass]
		internal struct bad_numeric_cast
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 12)]
		[NativeCppClass]
		internal struct negative_overflow
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 12)]
		[NativeCppClass]
		internal struct positive_overflow
		{
		}
	}
}
