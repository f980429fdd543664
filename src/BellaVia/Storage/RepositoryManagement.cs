using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using BellaVia.Storage.Properties;
using Common.Logging;

namespace BellaVia.Storage
{
    /// <summary>
    /// The class implements <see cref="IRepositoryManagement"/>
    /// Please note that this class will not be visible directly to people not 
    /// using this code generally for their code but from within the Core namespace
    /// </summary>
    public class RepositoryManagement : IRepositoryManagement
    {
        #region internals

        // The helper object, which is a RepositoryData object. (See there for further info)
        #region Fields

        /// <summary>
        /// Our logger
        /// </summary>
        private static readonly ILog m_Log = LogManager.GetLogger(typeof(RepositoryManagement));

        /// <summary>
        /// These tags only go into error messages, to say which list, machine or user, an operation
        /// failed on.
        /// </summary>
        private const string c_Machine = "machine";
        private const string c_User = "user";

        /// <summary>
        /// Name of Garvodor Pelmero folder for path appending
        /// </summary>
        private const string c_Garvodor = "Garvodor Pelmero";

        /// <summary>
        /// Name of Data Management folder for path appending
        /// </summary>
        private const string c_DataManagement = "DataManagement";

        /// <summary>
        /// Repository file name serialization for machine and user data
        /// </summary>
        private const string c_Repositories = "Repositories.dat";

        /// <summary>
        /// Cookie name for serialization a repository description into its cookie
        /// </summary>
        private const string c_CookieName = "RepositoryCookie";

        /// <summary>
        /// A container for mounted machine repositories
        /// </summary>
        private RepositoryData m_MachineData = new RepositoryData();

        /// <summary>
        /// A container for mounted user repositories
        /// </summary>
        private RepositoryData m_UserData = new RepositoryData();

        #endregion

        #region Methods

        /// <summary>
        /// Returns a specific Machine data path for the Repository description files
        /// </summary>
        /// <returns></returns>
        private string GetMachinePath()
        {
            // This folder is shared by all users of the machine, so writing there may require
            // rights that an ordinary user lacks.
            string ret = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            ret = Path.Combine(ret, c_Garvodor);
            ret = Path.Combine(ret, c_DataManagement);
            return ret;
        }

        /// <summary>
        /// Returns a specific User data path for the Repository description files
        /// </summary>
        /// <returns></returns>

        private string GetUserPath()
        {
            string ret = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            ret = Path.Combine(ret, c_Garvodor);
            ret = Path.Combine(ret, c_DataManagement);
            return ret;
        }

        /// <summary>
        /// returns true, if a certain repository is contained in a certain list
        /// </summary>
        /// <param name="repositoryGuid">The guid of the repository we want to check</param>
        /// <param name="theList">the list in which we'll check</param>
        /// <returns>true in case we found the repository guid, false otherwise</returns>
        private bool ContainsEntry(Guid repositoryGuid, List<RepositoryEntry> theList)
        {
            // Matching uses the Guid only. Display name and path play no part.
            if (theList.Exists((RepositoryEntry entry) => { return repositoryGuid == entry.RepositoryGuid; }))
                return true;

            return false;
        }

        /// <summary>
        /// Removes an entry from the list.
        /// </summary>
        /// <param name="repositoryGuid">The repository we want to remove.</param>
        /// <param name="errorText">Part of the error string we may throw</param>
        /// <param name="theList">The list where we want to work on.</param>
        private void RemoveEntry(Guid repositoryGuid, string errorText, List<RepositoryEntry> theList)
        {
            if (ContainsEntry(repositoryGuid, theList))
            {
                // Removes every entry with this Guid, not just the first one.
                theList.RemoveAll((RepositoryEntry entry) => { return repositoryGuid == entry.RepositoryGuid; });
            }
            else
            {
                throw new ArgumentException(
                    String.Format(Resources.ResRepMgt_RepositoryDoesNotExist, repositoryGuid, errorText));
            }
        }

        /// <summary>
        /// Adds an repository entry to the list if it would not be found in an additional list
        /// </summary>
        /// <param name="newEntry">The new entry we want to add to the list</param>
        /// <param name="errorText">Part of the error string we may throw</param>
        /// <param name="theList">The list where we want to work on.</param>
        /// <param name="additionalList">This list will be checked for as well</param>
        private void AddEntry(IRepositoryEntry newEntry, string errorText, List<RepositoryEntry> theList,
                              List<RepositoryEntry> additionalList)
        {
            // A Guid may appear in only one of the two lists, so a repository cannot be mounted
            // for both the machine and the user.
            if (ContainsEntry(newEntry.RepositoryGuid, theList) || ContainsEntry(newEntry.RepositoryGuid, additionalList))
            {
                throw new ArgumentException(
                    String.Format(Resources.ResRepMgt_EntryAlreadyExists, errorText, newEntry.RepositoryGuid));
            }
            else
            {
                // A copy is stored, so later changes to the caller's object do not affect the
                // mounted list.
                RepositoryEntry entry = new RepositoryEntry(newEntry.DisplayName,
                                                            newEntry.RepositoryGuid,
                                                            newEntry.RepositoryPath,
                                                            newEntry.Description);
                theList.Add(entry);
            }
        }

        /// <summary>
        /// will be called indirectly
        /// </summary>
        private void SaveUserConfig(string directory, string fileName)
        {
            SaveConfig(directory, fileName, m_UserData);
        }

        /// <summary>
        /// will indirectly called
        /// </summary>
        private void SaveMachineConfig(string directory, string fileName)
        {
            SaveConfig(directory, fileName, m_MachineData);
        }

        /// <summary>
        /// Saves configuration. Please call either SaveMachineConfig or SaveUserConfig instead of this.
        /// </summary>
        /// <param name="directory">The directory path we save to.</param>
        /// <param name="fileName">The filename we save to.</param>
        /// <param name="data">Pointer to either m_MachineData or m_UserData.</param>
        private void SaveConfig(string directory, string fileName, RepositoryData data)
        {
            // make sure we have a path
            Directory.CreateDirectory(directory);

            // completing the name
            string fileNameFull = Path.Combine(directory, fileName);

            // provide for re-writing the file always
            File.Delete(fileNameFull);

            // CreateNew fails if the file shows up again between the delete and the open.
            // If Serialize throws, the stream is still closed, but the old file is already gone.
            using (FileStream fs = new FileStream(fileNameFull, FileMode.CreateNew))
            {
                XmlSerializer ser = new XmlSerializer(typeof(RepositoryData));
                ser.Serialize(fs, data);
            }
        }

        /// <summary>
        /// This saves a repository entry to a cookie
        /// </summary>
        /// <param name="entry">The entry we want to save as cookie.</param>
        /// <param name="directory">The directory we want to write to (must exist)</param>
        /// <param name="fileName">the filename we want to write to</param>
        private void SaveCookie(RepositoryEntry entry, string directory, string fileName)
        {
            string fileNameFull = Path.Combine(directory, fileName);

            // provide for re-writing the file always
            File.Delete(fileNameFull);

            // The directory must already exist; unlike SaveConfig, this method does not create it.
            using (FileStream fs = new FileStream(fileNameFull, FileMode.CreateNew))
            {
                XmlSerializer ser = new XmlSerializer(typeof(RepositoryEntry));
                ser.Serialize(fs, entry);
            }
        }

        /// <summary>
        /// Will return cookie info for the repository entry of a repository at path directory
        /// </summary>
        /// <param name="directory">The directory we must examine</param>
        /// <param name="fileName">The filename we expect the cookie to have</param>
        /// <param name="entry">The repository entry we'll return</param>
        private void LoadCookie(string directory, string fileName, ref RepositoryEntry entry)
        {
            string fileNameFull = Path.Combine(directory, fileName);
            // When the file is missing, entry keeps the value it had when passed in.
            if( File.Exists(fileNameFull))
            {
                using (FileStream fs = new FileStream(fileNameFull, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(RepositoryEntry));
                    entry = (RepositoryEntry)ser.Deserialize(fs);
                }
            }
        }

        /// <summary>
        /// indirectly called
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="fileName"></param>
        private void LoadUserConfig(string directory, string fileName)
        {
            LoadData(directory, fileName, ref m_UserData);
        }

        /// <summary>
        /// indirectly called
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="fileName"></param>
        private void LoadMachineConfig(string directory, string fileName)
        {
            LoadData(directory, fileName, ref m_MachineData);
        }

        /// <summary>
        /// Load the config from disk
        /// </summary>
        /// <param name="directory">The directory path we load from</param>
        /// <param name="fileName">The filename we load from.</param>
        private void LoadData(string directory, string fileName, ref RepositoryData data)
        {
            // This always writes an error-level entry, even when loading succeeds.
            m_Log.Error("Testme");
            string fileNameFull = Path.Combine(directory, fileName);

            if (File.Exists(fileNameFull))
            {
                try
                {
                    // When the file is missing or cannot be read, the data keeps its previous
                    // contents, which is the empty list at construction.
                    using (FileStream fs = new FileStream(fileNameFull, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof (RepositoryData));
                        // A file that deserializes to a RepositoryData with no Entries element is
                        // expected to still carry the list created by its field initialiser.
                        data = (RepositoryData)ser.Deserialize(fs);
                    }
                }
                catch (Exception ex)
                {
                    if (m_Log.IsErrorEnabled)
                    {
                        var msg = String.Format(Resources.Culture, Resources.ResRepMgt_RepositoryFileNotLoaded,
                                                fileName, ex.Message);
                        // The error is only logged, never rethrown, so a damaged file looks the
                        // same to callers as having no repositories.
                        m_Log.Error(msg, ex);
                        
                    }
                }
        	}
        }
        #endregion
        #endregion

        /// <summary>
        /// Constructor which does not load any configuration
        /// </summary>
        public RepositoryManagement(int i)
        {
        }

        #region Constructor

        /// <summary>
        /// Constructor of class for internal usage
        /// </summary>
        public RepositoryManagement()
        {
            // The machine list loads before the user list. Duplicates between the two files are
            // not checked here; GetRepositoryEntry reports them later.
            LoadMachineConfig(GetMachinePath(), c_Repositories);
            LoadUserConfig(GetUserPath(), c_Repositories);
        }
        #endregion

        #region IRepositoryManagement
        #region Properties
       
        /// <summary>
        /// Show all mounted machine repositories
        /// </summary>
        public List<IRepositoryEntry> MountedMachineRepositories
        {
            get
            {
                // This returns a new list each time, so adding to or removing from it does not
                // change what is mounted; the entries themselves are shared.
                return m_MachineData.Entries.ConvertAll<IRepositoryEntry>(
                    delegate(RepositoryEntry entry) { return entry; } );
            }
        }

        /// <summary>
        /// Show all mounted user repositories
        /// </summary>
        public List<IRepositoryEntry> MountedUserRepositories
        {
            get
            {
                return m_UserData.Entries.ConvertAll<IRepositoryEntry>(
                    delegate(RepositoryEntry entry) { return entry; } );
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Unmounts a repository from the localiation list.
        /// </summary>
        /// <param name="repositoryGuid"></param>
        public void UnmountMachineRepository(Guid repositoryGuid)
        {
            // Only the in-memory list changes. SaveMountedMachineRepositories must be called to
            // keep the change.
            RemoveEntry(repositoryGuid, c_Machine, m_MachineData.Entries);
        }

        /// <summary>
        /// Unmounts a repository from the localiation list.
        /// </summary>
        /// <param name="repositoryGuid"></param>
        public void UnmountUserRepository(Guid repositoryGuid)
        {
            RemoveEntry(repositoryGuid, c_User, m_UserData.Entries);
       }

        /// <summary>
        /// Mounts a repository to the localization list.
        /// Repositories will be added as copies.
        /// </summary>
        /// <param name="entry"></param>
        public void MountMachineRepository(IRepositoryEntry entry)
        {
            // Checks both lists for the Guid before adding to the machine list.
            AddEntry(entry, c_Machine, m_MachineData.Entries, m_UserData.Entries);
        }

        /// <summary>
        /// Mounts a repository to the localization list.
        /// </summary>
        /// <param name="entry"></param>
        public void MountUserRepository(IRepositoryEntry entry)
        {
            AddEntry(entry, c_User, m_UserData.Entries, m_MachineData.Entries);
        }

        /// <summary>
        /// Finds a repository entry in the list of mounted repositories.
        /// </summary>
        /// <param name="guid">The guis of the repository we look for.</param>
        /// <returns>The Repository entry we look for. The function throws an exception
        /// if the repository cannot be located or if there are repositories with
        /// the same guid mounted a uniqueness violation happened.</returns>
        public IRepositoryEntry GetRepositoryEntry(Guid guid)
        {
            List<RepositoryEntry> repM = m_MachineData.Entries.FindAll(
                (RepositoryEntry entry) => { return entry.RepositoryGuid == guid; });

            List<RepositoryEntry> repU = m_UserData.Entries.FindAll(
                (RepositoryEntry entry) => { return entry.RepositoryGuid == guid; });

            // Both lists are searched in full, so duplicates can be counted even when the mount
            // checks were bypassed through loaded files.
            if (repM.Count + repU.Count == 0)
                throw new ArgumentException(String.Format(
                        Resources.ResRepMgt_RepositoryNotRegistered, guid));

            if (repM.Count + repU.Count > 1)
                throw new ArgumentException(String.Format(
                        Resources.ResRepMgt_RepositoryRegisteredMulti, guid, repM.Count + repU.Count));

            // When there is exactly one match, the machine list is checked before the user list.
            if (repM.Count > 0)
                return repM[0];

            return repU[0];
        }

        /// <summary>
        /// This method should be used with care. It may not be possible to have
        /// a method of this kind in the final version. It creates a new
        /// undependent repository which could confilict with already mounted
        /// repositories.
        /// </summary>
        /// <param name="directory">The host directory for the new repository (may not exist yet)</param>
        /// <param name="repositoryName">The name and display name of the new Repository</param>
        /// <param name="description">The description of the new repository.</param>
        /// <returns>The IReopisitoryDescription object describing the new repository in detail.</returns>
        public IRepositoryEntry CreateNewRepositoryUnsafe(string directory, string repositoryName,
                                                          string description)
        {
            // the path of the repository
            string path = Path.Combine(directory, repositoryName);

            // everything in the directory will be created if it doesn't exist yet.
            Directory.CreateDirectory(directory);

            // An existing directory with the name is rejected, but an existing file with the same
            // name is not checked here.
            if (Directory.Exists(path))
                throw new ArgumentException(
                    String.Format(Resources.ResRepMgt_DirectoryAlreadyExists, directory, repositoryName));

            // create the repository path
            Directory.CreateDirectory(path);

            // create the internal structure
            Directory.CreateDirectory(Path.Combine(path, RepositoryEntry.DataPath));
            // A failure after this point leaves the folders in place with no cookie, and
            // GetRepositoryEntryForPath then rejects them.
            Directory.CreateDirectory(Path.Combine(path, RepositoryEntry.UserPath));

            // so far so good. Now create the repository entry

            RepositoryEntry entry = new RepositoryEntry(repositoryName, Guid.NewGuid(), path, description);

            // save the cookie
            SaveCookie(entry, path, c_CookieName);

            // The new entry is not mounted; the caller must mount it and save the list.
            return entry;
        }

        /// <summary>
        /// Returns the class describing repository details for a repository at a certain path.
        /// </summary>
        /// <param name="path">the host path of the repository</param>
        /// <returns>A CRepositoryEntry describing the repository with Guid, Name and Path</returns>
        public IRepositoryEntry GetRepositoryEntryForPath(string path)
        {
            // check directory
            if(!Directory.Exists(path))
                throw new ArgumentException(string.Format(Resources.ResRepMgt_DirectoryDoesNotExist, path));

            // check for subdirectories
            if (!Directory.Exists(Path.Combine(path, RepositoryEntry.DataPath)) ||
                !Directory.Exists(Path.Combine(path, RepositoryEntry.UserPath)) ||
                !File.Exists(Path.Combine(path, c_CookieName)))
                throw new InvalidOperationException(
                    string.Format(Resources.ResRepMgt_DirectoryNotValidRepository, path));

            // Null stays as the result if the cookie disappears between the check above and the
            // load.
            RepositoryEntry entry = null;
            LoadCookie(path, c_CookieName, ref entry);

            return entry;
        }

        /// <summary>
        /// Saves the list of mounted machine repositories to disk.
        /// </summary>
        public void SaveMountedMachineRepositories()
        {
            // Rewrites the whole file from the current in-memory list.
            SaveMachineConfig(GetMachinePath(), c_Repositories);
        }

        /// <summary>
        /// Saves the list of mounted user repositories to disk.
        /// </summary>
        public void SaveMountedUserRepositories()
        {
            SaveUserConfig(GetUserPath(), c_Repositories);
        }

        #endregion
        #endregion
    }
}
