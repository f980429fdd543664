using System;

namespace BellaVia.Storage
{
	/// <summary>
	/// This class contains some special GUIDs used in the storage.
	/// </summary>
	public sealed class SpecialGuids
	{
        private SpecialGuids()
        {
        }

        /// <summary>
        /// The session GUID containing metadata about a session.
        /// If an operation applies to the entire session, this GUID can be used.
        /// For example, this GUID is used to start a journal.
        /// </summary>
        public static Guid HeaderFooterSessionGuid
        {
            get
            {
                return s_HeaderFooterSessionGuid;
            }
        }
        /// <summary>
        /// Fixed value, so every session-wide operation uses the same Guid.
        /// </summary>
        private static Guid s_HeaderFooterSessionGuid = new Guid("00000001-0000-0000-0100-000000000000");
    }
}
