using System.Security.Cryptography;

namespace BellaVia.Storage
{
    /// <summary>
    /// Defines the supported container-version :)
    /// New versions will get new numbers.
    /// NOTE: The version must not have a value of 0.
    /// Keep in mind that the version MUST BE DIFFERENT from the format. The version tells
    /// you how to interpret the data, while the format GUARANTEES that the header and this information is
    /// interpreted correctly.
    /// </summary>
    public enum ContainerVersion : uint
    {
        /// <summary>
        /// Zero is reserved as None so that an unwritten, all-zero header field never passes as a
        /// valid version.
        /// </summary>
        None = 0,
        /// <summary>
        /// The version says how to interpret the data and must stay distinct from the format value.
        /// </summary>
        CONTAINER_VERSION_1 = 0xBCF00001,
        /// <summary>
        /// uint.MaxValue marks a version that could not be recognised.
        /// </summary>
        CONTAINER_VERSION_UNKNOWN = uint.MaxValue,
    }

    /// <summary>
    /// Defines the supported container-format :)
    /// New formats will get new numbers.
    /// NOTE: The format must not have a value of 0.
    /// </summary>
    public enum ContainerFormat : uint
    {
        None = 0,
        /// <summary>
        /// The format value guarantees the header itself is interpreted correctly; a new layout
        /// gets a new number, never 0.
        /// </summary>
        CONTAINER_FORMAT = 0xBFACF001,
        CONTAINER_FORMAT_UNKOWN = uint.MaxValue,
    }

    public enum SessionFooterFormat : uint
    {
        None = 0,
        SESSION_FOOTER_FORMAT_1 = 0xBCFF0001,
        SESSION_FOOTER_FORMAT_UNKNOWN = uint.MaxValue,
    }

    /// <summary>
    /// Defines the header format of an entry in a session,
    /// </summary>
    public enum EntryHeaderFormat : ushort
    {
        /// <summary>
        /// Entry markers are 16 bits wide, unlike the 32-bit container and session markers.
        /// </summary>
        None = 0,
        ENTRY_HEADER_FORMAT_1 = 0xCFA1,
        ENTRY_HEADER_FORMAT_UNKNOWN = ushort.MaxValue,
    }

    /// <summary>
    /// Defines the footer format of an entry in a session,
    /// </summary>
    public enum EntryFooterFormat : ushort
    {
        None = 0,
        ENTRY_FOOTER_FORMAT_1 = 0xCFF1,
        ENTRY_FOOTER_FORMAT_UNKNOWN = ushort.MaxValue,
    }
}
