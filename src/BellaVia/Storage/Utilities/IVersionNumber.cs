using System.IO;

namespace BellaVia.Storage.Utilities
{
    ///<summary>
    /// Wrapper for serializing and deserializing a version number
    ///</summary>
    public interface IVersionNumber
    {
        ///<summary>
        /// Serializes the given version number into the given stream.
        ///</summary>
        ///<param name="version">The version number</param>
        ///<param name="stream">The output stream</param>
        ///<exception cref="InvalidDataException">Thrown for sanity checks.</exception>
        void Serialize(Stream stream, ushort version);

        /// <summary>
        /// Deserializes the version number from the given stream
        /// </summary>
        /// <param name="expectedVersion">The version to check against</param>
        /// <param name="stream">The stream to read the version number from</param>
        /// <exception cref="InvalidDataException">Thrown when the version numbers don't match</exception>
        void Deserialize(Stream stream, ushort expectedVersion);

        ///<summary>
        /// Reads a version number from the given stream and return it as a ushort
        ///</summary>
        ///<param name="stream">The stream to read from</param>
        ///<returns>The version number as a ushort</returns>
        ushort ReadVersionNumber(Stream stream);

    }
}
