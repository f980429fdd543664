// Stand-in for the gcroot<T^> members of the native classes named by what they hold:
// each is one word, a GCHandle kept as a 32-bit int.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>gcroot&lt;BellaVia::Storage::ObjectResourceType^&gt;.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ResourceTypeRoot
{
}

/// <summary>gcroot&lt;Common::Logging::ILog^&gt;, inside msclr.AutoLogRoot.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct LogRoot
{
}

/// <summary>gcroot&lt;BellaVia::Storage::ISandbox^&gt;, inside msclr.AutoSandboxRoot.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct SandboxRoot
{
}

/// <summary>gcroot&lt;BellaVia::Storage::ISProject^&gt;, inside msclr.AutoProjectRoot.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ProjectRoot
{
}

/// <summary>gcroot&lt;BellaVia::Data::IMetadataFactory^&gt;, inside msclr.AutoMetadataFactoryRoot.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct MetadataFactoryRoot
{
}

/// <summary>gcroot&lt;BellaVia::Storage::IDataSourceFactory^&gt;, inside msclr.AutoDataSourceFactoryRoot.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct DataSourceFactoryRoot
{
}

/// <summary>gcroot&lt;System::IO::BufferedStream^&gt; of the stream adapters.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct StreamRoot
{
}

/// <summary>gcroot&lt;System::String^&gt; holding the start-up stage message.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct MessageRoot
{
}
