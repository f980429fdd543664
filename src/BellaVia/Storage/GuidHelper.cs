using System;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
	/// <summary>
	/// This class converts GUIDs to and from two 64 bit integers.
	/// </summary>
	public class GuidHelper : IGuidHelper
	{
        /// <summary>
        ///  Converts the GUID into a 128 bits integer value
        /// </summary>
        /// <param name="guidA"></param>
        /// <param name="guidB"></param>
        /// <param name="guid"></param>
        public void GuidToInt(out Int64 guidA, out Int64 guidB, Guid guid)
        {
            // BitConverter uses the machine's byte order, so the two halves are only portable
            // between machines with the same endianness.
            byte[] ba =  guid.ToByteArray();
            // The first half is bytes 0 to 7 in Guid.ToByteArray order, which is not the order of
            // the text form.
            guidA = BitConverter.ToInt64(ba, 0);
            guidB = BitConverter.ToInt64(ba, 8);
        }

        /// <summary>
        /// Converts the GUID from two 64 bit integers back to a GUID
        /// </summary>
        /// <param name="guidA">The first Guid part.</param>
        /// <param name="guidB">The second Guid part.</param>
        /// <returns></returns>
        public Guid IntToGuid(Int64 guidA, Int64 guidB)
        {
            byte[] ba = new byte[16];
            byte[] baA = BitConverter.GetBytes(guidA);
            // This reverses GuidToInt when both run with the same endianness, so IntToGuid(a, b)
            // gives back the original Guid.
            byte[] baB = BitConverter.GetBytes(guidB);
            baA.CopyTo(ba, 0);
            baB.CopyTo(ba, 8);
            return new Guid(ba);
        }
    }
}
