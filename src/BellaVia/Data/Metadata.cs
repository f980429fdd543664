namespace BellaVia.Data {

using System.Collections.Generic;

/// <summary>
/// Metadata of a sandbox or an object: values keyed by the id of their metadata string.
/// </summary>
public interface IMetadata {
    /// <summary>
    /// Integer values.
    /// </summary>
    IDictionary<long, int> IntEntries { get; }
    /// <summary>
    /// String values.
    /// </summary>
    IDictionary<long, string> StringEntries { get; }
    /// <summary>
    /// Double values.
    /// </summary>
    IDictionary<long, double> DoubleEntries { get; }
    /// <summary>
    /// Byte array values.
    /// </summary>
    IDictionary<long, byte[]> BlobEntries { get; }
}

/// <summary>
/// Factory for metadata.
/// </summary>
public interface IMetadataFactory {
    /// <summary>
    /// Creates metadata from the four maps.
    /// </summary>
    IMetadata Create(IDictionary<long, int> intEntries, IDictionary<long, string> stringEntries,
                     IDictionary<long, double> doubleEntries, IDictionary<long, byte[]> blobEntries);
}

/// <summary>
/// Plain metadata that holds the maps it is given.
/// </summary>
public class Metadata : IMetadata {
    private readonly IDictionary<long, int> m_IntEntries;
    private readonly IDictionary<long, string> m_StringEntries;
    private readonly IDictionary<long, double> m_DoubleEntries;
    private readonly IDictionary<long, byte[]> m_BlobEntries;

    public Metadata(IDictionary<long, int> intEntries, IDictionary<long, string> stringEntries,
                    IDictionary<long, double> doubleEntries, IDictionary<long, byte[]> blobEntries) {
        m_IntEntries = intEntries;
        m_StringEntries = stringEntries;
        m_DoubleEntries = doubleEntries;
        m_BlobEntries = blobEntries;
    }

    public IDictionary<long, int> IntEntries { get { return m_IntEntries; } }
    public IDictionary<long, string> StringEntries { get { return m_StringEntries; } }
    public IDictionary<long, double> DoubleEntries { get { return m_DoubleEntries; } }
    public IDictionary<long, byte[]> BlobEntries { get { return m_BlobEntries; } }
}

/// <summary>
/// Factory for plain metadata.
/// </summary>
public class MetadataFactory : IMetadataFactory {
    public IMetadata Create(IDictionary<long, int> intEntries, IDictionary<long, string> stringEntries,
                            IDictionary<long, double> doubleEntries, IDictionary<long, byte[]> blobEntries) {
        return new Metadata(intEntries, stringEntries, doubleEntries, blobEntries);
    }
}

} // namespace BellaVia.Data
