using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BellaVia.Storage.Utilities.Properties;

namespace BellaVia.Storage.Utilities
{
    /// <summary>
    /// Implementation of BellaVia.Storage.IMagicNumber.
    /// </summary>
    public class MagicNumber : IMagicNumber
    {
        #region Constructors

        /// <summary>
        /// Construktor.
        /// </summary>
        public MagicNumber()
        {
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Connect the given string with the given number.
        /// </summary>
        /// <param name="magicName">Name to associate with the number.</param>
        /// <param name="magicNumber">Number to connect with name.</param>
        /// <returns>True if success, otheriwse false (e.g when name is already associated with another number).</returns>
        public bool ConnectMagicStringAndNumber(string magicName, uint magicNumber)
        {
            // Returns false when the name already maps to a different number, or when the number
            // is already taken by another name; re-adding the same pair returns true.
            return AddToDictionary(magicName, magicNumber); 
        }

        /// <summary>
        /// Deserialize a number from a stream and compare with the number
        /// associated with the given name.
        /// </summary>
        /// <param name="stream">Source data.</param>
        /// <param name="magicName">Name identifing the number, </param>
        /// <exception cref="MagicNumberException">When the numbers are different.</exception>
        public void Deserialize(Stream stream, string magicName)
        {
            BinaryReader reader = new BinaryReader(stream);
            // The lookup runs before the read, so an unknown name is hashed and registered even if
            // the read then fails.
            uint expectedNumber = GetMagicNumberForName(magicName);
            // Reads four bytes with BinaryReader's little-endian layout, matching what Serialize
            // writes.
            uint foundNumber = reader.ReadUInt32();
            if (expectedNumber != foundNumber)
            {
                // Both numbers are turned back into names only to make the exception message
                // readable; unknown numbers show as "<not defined>".
                string expectedName = GetMagicString(expectedNumber);
                string foundName = GetMagicString(foundNumber);
                throw new MagicNumberException(expectedNumber, expectedName, foundNumber, foundName);
            }
        }

        /// <summary>
        /// Return the string associated with the given number.
        /// </summary>
        /// <param name="magicNumber">The number to lookup.</param>
        /// <returns>The string describing the number.</returns>
        public string GetMagicString(uint magicNumber)
        {
            string magicString = "<not defined>";
            // The registry is read under the lock that the writers use.
            lock (s_MapNameValue)
            {
                if (s_MapNameValue.ContainsValue(magicNumber))
                {
                    // Names and numbers are kept one-to-one by AddToDictionary, so the first match is
                    // the only match.
                    foreach (KeyValuePair<string, uint> keyValuePair in s_MapNameValue)
                    {
                        if (magicNumber == keyValuePair.Value)
                        {
                            magicString = keyValuePair.Key;
                            break;
                        }
                    }
                }
            }
            return magicString;
        }

        /// <summary>
        /// Serialize the associated to the given name to the given stream.
        /// </summary>
        /// <param name="stream">Destination stream.</param>
        /// <param name="magicName">Name to lookup.</param>
        public void Serialize(Stream stream, string magicName)
        {
            uint magicNumber = GetMagicNumberForName(magicName);
            // The writer is not flushed or disposed, so the wrapped stream stays open for the
            // caller.
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(magicNumber);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Names never registered get a number derived from their MD5 hash and are registered with
        /// it, so the same name yields the same number in every process.
        /// </summary>
        private static uint GetMagicNumberForName(string magicString)
        {
            uint magicNumber;
            lock (s_MapNameValue)
            {
                if (s_MapNameValue.ContainsKey(magicString))
                {
                    magicNumber = s_MapNameValue[magicString];
                }
                else
                {
                    // If another name already owns this hash value, AddToDictionary refuses it and
                    // the hash is still returned but not stored.
                    magicNumber = GetHashForString(magicString);
                    AddToDictionary(magicString, magicNumber);
                }
            }
            return magicNumber;
        }

        private static uint GetHashForString(string theString)
        {
            byte[] hashed;
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.Default is the machine's ANSI code page, so names with non-ASCII
                // characters may hash differently on machines with other settings.
                hashed = md5.ComputeHash(Encoding.Default.GetBytes(theString));
            }
            // Only the first four of the sixteen hash bytes are used, read little-endian on common
            // hardware.
            return BitConverter.ToUInt32(hashed, 0);
        }

        private static bool AddToDictionary(string magicName, uint magicValue)
        {
            bool canBeAdded = false;
            lock (s_MapNameValue)
            {
                // Adds only when both the name and the number are new, which keeps the mapping
                // usable in both directions.
                if (!s_MapNameValue.ContainsKey(magicName) && !s_MapNameValue.ContainsValue(magicValue))
                {
                    s_MapNameValue.Add(magicName, magicValue);
                    canBeAdded = true;
                }
                else if (s_MapNameValue.ContainsKey(magicName) && magicValue == s_MapNameValue[magicName])
                {
                    canBeAdded = true;
                }
            }
            return canBeAdded;
        }

        #endregion Private methods
        #region Private data

        /// <summary>
        /// Static, so every MagicNumber instance in the process shares one name-to-number registry.
        /// </summary>
        private static Dictionary<string, uint> s_MapNameValue = new Dictionary<string,uint>();
        #endregion Private data
    }
}
