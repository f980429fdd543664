using System;
using System.IO;
using BellaVia.Storage.Properties;


namespace BellaVia.Storage
{
    /// <summary>
    /// This class implements interface <see cref="IRepositoryEntry"/>.
    /// This implementation is serializable
    /// </summary>
    [Serializable()] 
    public class RepositoryEntry : IRepositoryEntry, IEquatable<IRepositoryEntry>
    {
        /// <summary>
        /// DisplayName for this repository entry. (Mostly the name of the last directory the repository resides in)
        /// </summary>
        private string m_DisplayName;

        /// <summary>
        /// Internal serialization name of <see cref="DataPath"/>
        /// </summary>
        private static string s_DataPath = "Data";

        /// <summary>
        /// Internal serialization name of <see cref="UserPath"/>
        /// </summary>
        private static string s_UserPath = "User";

        /// <summary>
        /// Guid of repository.
        /// </summary>
        private Guid m_RepositoryGuid;

        /// <summary>
        /// REpository path this describes (means a path with two subdirectory, DataPath and UserPath and a cookie)
        /// </summary>
        private string m_RepositoryPath;

        /// <summary>
        /// Description of the repository.
        /// </summary>
        private string m_Description;

        #region Properties

        /// <summary>
        /// Name of user data path inside a repository (relative)
        /// </summary>
        public static string UserPath
        {
            get
            {
                return s_UserPath;
            }
            set
            {
                // This is static and writable, so a change affects every entry and every later
                // Data or User folder path, including for repositories that were created under the
                // old name.
                s_UserPath = value;
            }
        }

        /// <summary>
        /// Name of data path inside a repository (relative)
        /// </summary>
        public static string DataPath
        {
            get
            {
                return s_DataPath;
            }
            set
            {
                s_DataPath = value;
            }
        }

        #endregion

        #region Constructors


        /// <summary>
        /// Simple constructor for the non-default constructible type. DisplayName and RepositoryPath will go
        /// into another constructor by accessing to their properties within this constructor
        /// </summary>
        /// <param name="repositoryGuid">First constructor argument to set</param>
        /// <param name="displayName">Second constructor argument to set (Name to display within a UI)</param>
        /// <param name="repositoryPath">Third constructor argument to set (the full path to the repository)</param>
        /// <param name="description">Fourth constructor argument to set (developer/user description)</param>
        public RepositoryEntry(string displayName, Guid repositoryGuid, string repositoryPath, string description)
        {
            // Setting the fields directly here skips the write-once checks in the setters.
            m_DisplayName = displayName;
            m_RepositoryGuid = repositoryGuid;
            m_RepositoryPath = repositoryPath;
            m_Description = description;
        }

        /// <summary>
        /// Default constructors, needed for XMLSerialization
        /// </summary>
        public RepositoryEntry()
        {
        }

        #endregion

        #region IRepositoryEntry

        #region Properties

        /// <summary>
        /// DisplayName for this repository entry. (Mostly the name of the last directory the repository resides in)
        /// </summary>
        public string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
            set
            {
                // The write-once setters let XmlSerializer fill in a default-constructed entry
                // once; a second assignment throws. Assigning null leaves the field unset, so it
                // can still be set later.
                if (null == m_DisplayName)
                    m_DisplayName = value;
                else
                    throw new InvalidOperationException(String.Format(Resources.ResRepEnt_CannotSetTwice, "DisplayName"));
            }
        }

        /// <summary>
        /// Guid of repository.
        /// </summary>
        public Guid RepositoryGuid
        {
            get
            {
                return m_RepositoryGuid;
            }
            set
            {
                // Guid.Empty counts as "not set", so an entry whose Guid is Empty can still be
                // given a Guid.
                if (Guid.Empty == m_RepositoryGuid)
                    m_RepositoryGuid = value;
                else
                    throw new InvalidOperationException(String.Format(Resources.ResRepEnt_CannotSetTwice, "RepositoryGuid"));
            }
        }

        /// <summary>
        /// Repository path this describes (means a path with two subdirectory, DataPath and UserPath and a cookie)
        /// </summary>
        public string RepositoryPath
        {
            get
            {
                return m_RepositoryPath;
            }
            set
            {
                if(null == m_RepositoryPath)
                    m_RepositoryPath = value;
                else
                    throw new InvalidOperationException(String.Format(Resources.ResRepEnt_CannotSetTwice, "RepositoryPath"));
            }
        }

        /// <summary>
        /// Path of data subdirectory within a repository (full)
        /// </summary>
        public string RepositoryDataPath
        {
            get
            {
                // Path.Combine throws ArgumentNullException while RepositoryPath is still null.
                return Path.Combine(m_RepositoryPath, s_DataPath);
            }
        }

        /// <summary>
        /// Path of user data subdirectory within a repository (full)
        /// </summary>
        public string RepositoryUserPath
        {
            get
            {
                return Path.Combine(m_RepositoryPath, s_UserPath);
            }
        }

        /// <summary>
        /// Description of the repository.
        /// </summary>
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (null == m_Description)
                    m_Description = value;
                else
                    throw new InvalidOperationException(String.Format(Resources.ResRepEnt_CannotSetTwice, "Description"));
            }
        }

        #endregion

        #region Overrides from Object

        /// <summary>
        /// Overrides ToString()
        /// </summary>
        /// <returns>Returns the DisplayName</returns>
        public override string ToString()
        {
            return m_DisplayName;
        }

        /// <summary>
        /// Determines wether a RepositoryEntry has the same content as an IRepositoryEntry
        /// </summary>
        /// <param name="obj">Object we want to compare with this</param>
        /// <returns>True if the content is identical.</returns>
        public override bool Equals(object obj)
        {
            // The exact type must match, so a subclass or another IRepositoryEntry implementation
            // never compares equal through this overload.
            if (null == obj || (GetType() != obj.GetType()))
                return false;

            // Description is left out of the comparison, so two entries that differ only in their
            // description are equal.
            return Equals((IRepositoryEntry)obj);
        }

        #endregion

        #region IEquatable<IRepositoryEntry> Members

        /// <summary>
        /// This makes sure that Contains works properly
        /// </summary>
        /// <param name="other">the IRepositoryEntry we want to compare with this</param>
        /// <returns>True if the content is identical.</returns>
        public bool Equals(IRepositoryEntry other)
        {
            // note that do compare only a set of properties
            if (other.DisplayName == DisplayName &&
                other.RepositoryGuid == RepositoryGuid &&
                other.RepositoryPath == RepositoryPath)
                return true;

            // Throws NullReferenceException when other is null.
            return false;
        }

        #endregion

        /// <summary>
        /// Returns the hash code by using the repository Guid
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal entries share a Guid and therefore a hash code. An entry whose Guid is Empty
            // cannot be used as a dictionary or hash set key, because this throws.
            if( Guid.Empty != m_RepositoryGuid)
                return m_RepositoryGuid.GetHashCode();

            throw new InvalidOperationException(Resources.ResRepEnt_HashNotInitialized);
        }

        #endregion
    }
}
