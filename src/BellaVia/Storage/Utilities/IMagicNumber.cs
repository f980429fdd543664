using System.IO;

namespace BellaVia.Storage.Utilities
{
    ///<summary>
    /// Wrapper for serializing and deserializing a fixed magic number
    ///</summary>
    public interface IMagicNumber
    {
        ///<summary>
        /// Connects a magic number with it's string and return true, if the given magic number or the string is new.
        /// 
        /// WARNING: References returned by Serialize and Deserialize may change after adding new magic numbers!
        ///</summary>
        ///<param name="magicName">The magic name</param>
        ///<param name="magicNumber">The magic number</param>
        ///<returns>True, if either the given magic string is new, or the magic number is new.</returns>
        bool ConnectMagicStringAndNumber(string magicName, uint magicNumber);

        ///<summary>
        /// Serializes the given magic number into the given stream. The number of bytes written corresponds to the sum of Types.
        ///</summary>
        ///<param name="stream">The stream to write to</param>
        ///<param name="magicName">The magic string to write</param>
        void Serialize(Stream stream, string magicName);

        ///<summary>
        /// Tries to de-serialize the magic number stored in stream and stores checks it against the given constant
        ///</summary>
        ///<param name="stream">The stream to read from</param>
        ///<param name="magicName">The expected magic string the stream should contain</param>
        ///<exception cref="FormatException">if the stream has the wrong compression</exception>
        void Deserialize(Stream stream, string magicName);

        ///<summary>
        /// Returns the magic string for the given magic number
        ///</summary>
        ///<param name="magicNumber">The magic number to lookup</param>
        string GetMagicString(uint magicNumber);
    }
}
