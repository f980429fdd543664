/*
 * Keeps three sets of metadata entries, each keyed by a string and holding a name paired with an
 * int, a string or a double value, and writes or reads them as one binary record. Serialize writes
 * a magic number, then the double, int and string dictionaries in that order, each with its own
 * marker and entry count. CreateFromStream reads them back in the same order and passes them to a
 * new instance through the Set overloads. Both sides must stay in step, because changing the order
 * or a value type on only one side makes the reads fail or return wrong values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BellaVia.Storage.Properties;

namespace BellaVia.Storage
{
	/// <summary>
	/// This class holds project metadata.
	/// It supports different metadata types.
	/// </summary>
    public class ProjectMetadata : IProjectMetadata
    {
		/// <summary>
		/// This magic number is the first thing serialized.
		/// </summary>
        private const Int32 c_MagicNumberProjectMetadata = 0x4BC91A00;

		/// <summary>
		/// This magic number is used to identify dictionaries in the input stream.
		/// </summary>
        private const Int32 c_MagicNumberDictionary = 0x74CDAB91;

        /// <summary>
        /// Every Set overload checks this flag through CheckReadOnly before replacing a dictionary.
        /// </summary>
        private bool m_IsReadOnly = false;
		/// <summary>
		/// Keys are unique within each dictionary, so a duplicate key in an input stream makes
		/// Dictionary.Add throw during reading.
		/// </summary>
		private IDictionary<string, KeyValuePair<string, int>> m_EntriesInt = new Dictionary<string, KeyValuePair<string, int>>();
		private IDictionary<string, KeyValuePair<string, string>> m_EntriesString = new Dictionary<string, KeyValuePair<string, string>>();
		private IDictionary<string, KeyValuePair<string, double>> m_EntriesDouble = new Dictionary<string, KeyValuePair<string, double>>();


		/// <summary>
		/// Create the ProjectMetadata object from an input stream.
		/// </summary>
		/// <param name="input">The input stream</param>
		/// <returns>An ProjectMetadata object filled with data from the given stream.</returns>
		public static IProjectMetadata CreateFromStream(Stream input)
        {
            // The reader is not disposed, so the caller's stream stays open. Its default UTF-8
            // encoding matches the BinaryWriter used in Serialize.
            BinaryReader br = new BinaryReader(input);
            Int32 magicNumber = br.ReadInt32();

            // A stream that does not start with this magic number is rejected before any
            // dictionary is read. The message shows both the value found and the value expected.
            if (c_MagicNumberProjectMetadata != magicNumber)
                throw new InvalidDataException(string.Format(Resources.ResPrjMeta_CookieMismatch, magicNumber, c_MagicNumberProjectMetadata));

            IDictionary<string, KeyValuePair<string, int>> dictInt = new Dictionary<string, KeyValuePair<string, int>>();
            IDictionary<string, KeyValuePair<string, string>> dictString = new Dictionary<string, KeyValuePair<string, string>>();
            IDictionary<string, KeyValuePair<string, double>> dictDouble = new Dictionary<string, KeyValuePair<string, double>>();

            // The read order must match the write order in Serialize: double, then int, then
            // string.
            DeserializeDictionary(dictDouble, br);
            DeserializeDictionary(dictInt, br);
            DeserializeDictionary(dictString, br);

            // The filled dictionaries are handed to Set as they are, so the new instance uses
            // these objects without copying them.
            IProjectMetadata ret = new ProjectMetadata();

            ret.Set(dictDouble);
            ret.Set(dictInt);
            ret.Set(dictString);

            return ret;
        }
    
        /// <summary>
        /// Serialize the data into the destination.
        /// </summary>
        /// <param name="destination"></param>
        public void Serialize(Stream destination)
        {
            // The writer is not disposed, so the destination stays open for the caller.
            // ProjectCookie.CreateCookie, for example, writes the project GUID to the same stream
            // before calling this.
            BinaryWriter bw = new BinaryWriter(destination);
            bw.Write(c_MagicNumberProjectMetadata);
            SerializeDictionary(m_EntriesDouble, bw);
            SerializeDictionary(m_EntriesInt, bw);
            SerializeDictionary(m_EntriesString, bw);
        }

        /// <summary>
        /// Stores the caller's dictionary object itself, so later changes the caller makes to it
        /// also appear through IntEntries.
        /// </summary>
        public void Set(IDictionary<string, KeyValuePair<string, int>> entries)
        {
            CheckReadOnly();
            m_EntriesInt = entries;
        }
        public void Set(IDictionary<string, KeyValuePair<string, string>> entries)
        {
            CheckReadOnly();
            m_EntriesString = entries;
        }
        public void Set(IDictionary<string, KeyValuePair<string, double>> entries)
        {
            CheckReadOnly();
            m_EntriesDouble = entries;
        }

        /// <summary>
        /// Returns the live dictionary, so callers can add or remove entries here without going
        /// through Set or its read-only check.
        /// </summary>
        public IDictionary<string, KeyValuePair<string, int>> IntEntries
        {
            get
            {
                return m_EntriesInt;
            }
        }

        public IDictionary<string, KeyValuePair<string, string>> StringEntries
        {
            get
            {
                return m_EntriesString;
            }
        }

        public IDictionary<string, KeyValuePair<string, double>> DoubleEntries
        {
            get
            {
                return m_EntriesDouble;
            }
        }

        private void CheckReadOnly()
        {
            if(m_IsReadOnly)
                throw new NotSupportedException(Resources.ResPrjMeta_MetadataReadOnly);
        }   

        /// <summary>
        /// Each dictionary is written as the marker, an Int32 count, and then the key, name and
        /// value of every entry. Strings are length-prefixed and the int takes 4 bytes, so an empty
        /// dictionary writes 8 bytes in total.
        /// </summary>
        private void SerializeDictionary(IDictionary<string, KeyValuePair<string, int>> dict, BinaryWriter bw)
        {
            bw.Write(c_MagicNumberDictionary);
            bw.Write(dict.Count);
            foreach (KeyValuePair<string, KeyValuePair<string, int>> kvp in dict)
            {
                bw.Write(kvp.Key);
                bw.Write(kvp.Value.Key);
                bw.Write(kvp.Value.Value);
            }
        }

        /// <summary>
        /// This overload uses the same layout, but each value is written as an 8-byte double.
        /// </summary>
        private void SerializeDictionary(IDictionary<string, KeyValuePair<string, double>> dict, BinaryWriter bw)
        {
            bw.Write(c_MagicNumberDictionary);
            bw.Write(dict.Count);
            foreach (KeyValuePair<string, KeyValuePair<string, double>> kvp in dict)
            {
                bw.Write(kvp.Key);
                bw.Write(kvp.Value.Key);
                bw.Write(kvp.Value.Value);
            }
        }

        private void SerializeDictionary(IDictionary<string, KeyValuePair<string, string>> dict, BinaryWriter bw)
        {
            bw.Write(c_MagicNumberDictionary);
            bw.Write(dict.Count);
            foreach (KeyValuePair<string, KeyValuePair<string, string>> kvp in dict)
            {
                bw.Write(kvp.Key);
                bw.Write(kvp.Value.Key);
                bw.Write(kvp.Value.Value);
            }
        }


        /// <summary>
        /// Reads one dictionary in the layout written by the matching SerializeDictionary and adds
        /// its entries to dict, so the caller passes in an empty dictionary.
        /// </summary>
        private static void DeserializeDictionary(IDictionary<string, KeyValuePair<string, int>> dict, BinaryReader reader)
        {
            Int32 dictMarker = reader.ReadInt32();

            // A wrong marker means the reader is out of step with the writer, and the method
            // throws InvalidDataException.
            if (c_MagicNumberDictionary != dictMarker)
                throw new InvalidDataException(string.Format(Resources.ResPrjMeta_CookieMismatch, dictMarker, c_MagicNumberDictionary));


            Int32 count = reader.ReadInt32();
            // A count of zero or a negative count reads no entries. A stream that ends partway
            // through an entry makes the reader throw.
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                string name = reader.ReadString();
                Int32 value = reader.ReadInt32();
                dict.Add(key, new KeyValuePair<string, int>(name, value));
            }
        }

        private static void DeserializeDictionary(IDictionary<string, KeyValuePair<string, string>> dict, BinaryReader reader)
        {
            Int32 dictMarker = reader.ReadInt32();

            if (c_MagicNumberDictionary != dictMarker)
                throw new InvalidDataException(string.Format(Resources.ResPrjMeta_CookieMismatch, dictMarker, c_MagicNumberDictionary));



            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                string name = reader.ReadString();
                string value = reader.ReadString();
                dict.Add(key, new KeyValuePair<string, string>(name, value));
            }
        }

        private static void DeserializeDictionary(IDictionary<string, KeyValuePair<string, double>> dict, BinaryReader reader)
        {
            Int32 dictMarker = reader.ReadInt32();

            if (c_MagicNumberDictionary != dictMarker)
                throw new InvalidDataException(string.Format(Resources.ResPrjMeta_CookieMismatch, dictMarker, c_MagicNumberDictionary));


            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                string name = reader.ReadString();
                // The value is read with ReadDouble to match the 8-byte double written by the
                // double overload of SerializeDictionary.
                double value = reader.ReadDouble();
                dict.Add(key, new KeyValuePair<string, double>(name, value));
            }
        }
    }
}
