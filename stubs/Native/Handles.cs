// Stand-in for the gcroot<T^> members of the native classes, under their short native names:
// each is one word, a GCHandle kept as a 32-bit int.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>gcroot&lt;BellaVia::Storage::ObjectResourceType^&gt;.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct bt
{
}

/// <summary>gcroot&lt;Common::Logging::ILog^&gt;, inside msclr.br.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ce
{
}

/// <summary>gcroot&lt;BellaVia::Storage::ISandbox^&gt;, inside msclr.bs.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct cf
{
}

/// <summary>gcroot&lt;BellaVia::Storage::ISProject^&gt;, inside msclr.fh.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct fk
{
}

/// <summary>gcroot&lt;BellaVia::Data::IMetadataFactory^&gt;, inside msclr.fi.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct fl
{
}

/// <summary>gcroot&lt;BellaVia::Storage::IDataSourceFactory^&gt;, inside msclr.fj.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct fm
{
}

/// <summary>gcroot&lt;System::IO::BufferedStream^&gt; of the stream adapters.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ha
{
}

/// <summary>gcroot&lt;System::String^&gt; holding the start-up stage message.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct hn
{
}
