namespace BellaVia.Storage.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to The project "{0}" cannot be created, because the read-only directory "{1}" already exists..
        /// </summary>
        internal static string ResCore_DirectoryReadonlyProjectExists {
            get {
                return ResourceManager.GetString("ResCore_DirectoryReadonlyProjectExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file "{0}" does not exist..
        /// </summary>
        internal static string ResCore_FileNotExists {
            get {
                return ResourceManager.GetString("ResCore_FileNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project "{0}" cannot be created, because "{1}" already exists..
        /// </summary>
        internal static string ResCore_ProjectAlreadyExists {
            get {
                return ResourceManager.GetString("ResCore_ProjectAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project metadata is damaged. Found marker {0}, expected {1}..
        /// </summary>
        internal static string ResPrjMeta_CookieMismatch {
            get {
                return ResourceManager.GetString("ResPrjMeta_CookieMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project metadata is read-only..
        /// </summary>
        internal static string ResPrjMeta_MetadataReadOnly {
            get {
                return ResourceManager.GetString("ResPrjMeta_MetadataReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The property {0} cannot be set twice..
        /// </summary>
        internal static string ResRepEnt_CannotSetTwice {
            get {
                return ResourceManager.GetString("ResRepEnt_CannotSetTwice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The hash code is used before the repository GUID is set..
        /// </summary>
        internal static string ResRepEnt_HashNotInitialized {
            get {
                return ResourceManager.GetString("ResRepEnt_HashNotInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory "{0}" for the repository "{1}" already exists..
        /// </summary>
        internal static string ResRepMgt_DirectoryAlreadyExists {
            get {
                return ResourceManager.GetString("ResRepMgt_DirectoryAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory "{0}" does not exist..
        /// </summary>
        internal static string ResRepMgt_DirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("ResRepMgt_DirectoryDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory "{0}" is not a valid repository..
        /// </summary>
        internal static string ResRepMgt_DirectoryNotValidRepository {
            get {
                return ResourceManager.GetString("ResRepMgt_DirectoryNotValidRepository", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The repository entry already exists in the {0} list: {1}..
        /// </summary>
        internal static string ResRepMgt_EntryAlreadyExists {
            get {
                return ResourceManager.GetString("ResRepMgt_EntryAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The repository {0} does not exist in the {1} list..
        /// </summary>
        internal static string ResRepMgt_RepositoryDoesNotExist {
            get {
                return ResourceManager.GetString("ResRepMgt_RepositoryDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The repository file "{0}" could not be loaded: {1}.
        /// </summary>
        internal static string ResRepMgt_RepositoryFileNotLoaded {
            get {
                return ResourceManager.GetString("ResRepMgt_RepositoryFileNotLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The repository {0} is not registered..
        /// </summary>
        internal static string ResRepMgt_RepositoryNotRegistered {
            get {
                return ResourceManager.GetString("ResRepMgt_RepositoryNotRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The repository {0} is registered {1} times..
        /// </summary>
        internal static string ResRepMgt_RepositoryRegisteredMulti {
            get {
                return ResourceManager.GetString("ResRepMgt_RepositoryRegisteredMulti", resourceCulture);
            }
        }
    }
}
