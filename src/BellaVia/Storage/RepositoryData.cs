using System;
using System.Collections.Generic;

namespace BellaVia.Storage
{
    /// <summary>
    /// This class contains a list of entries of type <see cref="RepositoryEntry"/>
    /// It is mounted as *Data, but keept hiding for people not using classes in use
    /// directly
    /// </summary>
    [Serializable()] 
    public class RepositoryData
    {
        /// <summary>
        /// internal list of repository entries
        /// </summary>
        private List<RepositoryEntry> m_Entries = new List<RepositoryEntry>();

        /// <summary>
        /// Get or set the internal list of entries
        /// </summary>
        public List<RepositoryEntry> Entries
        {
            // XmlSerializer uses this list, so the class must stay public with a public
            // parameterless constructor.
            get
            {
                return m_Entries;
            }
            set
            {
                // The setter can replace the list with null, which would make every user of
                // Entries throw.
                m_Entries = value;
            }
        }
    }
}
