using System;

namespace BellaVia.Storage
{
    /// <summary>
    /// Defines an entry in the container-context, that can be serialized
    /// It declares a method to serialize itself with a writer and
    /// a way to get its size.
    /// </summary>
    public interface IContainerEntry
    {
        /// <summary>
        /// Writes this instance with a generic binary writer.
        /// </summary>
        void Serialize(HashableBinaryWriter writer);

        /// <summary>
        /// Retrieves the size of this entry.
        /// It can either be the same as the number of bytes written to a stream
        /// or can be larger.
        /// </summary>
        Int32 BinarySize
        {
            get;
        }
    }
}
