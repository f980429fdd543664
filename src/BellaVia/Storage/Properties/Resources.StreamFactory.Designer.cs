namespace BellaVia.Storage.Properties {
    internal partial class Resources {
        
        internal static string ResIntF_ContainerDirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("ResIntF_ContainerDirectoryDoesNotExist", resourceCulture);
            }
        }
        
        internal static string ResIntF_CreateCommitJournal {
            get {
                return ResourceManager.GetString("ResIntF_CreateCommitJournal", resourceCulture);
            }
        }
        
        internal static string ResIntF_CreateJournalStream {
            get {
                return ResourceManager.GetString("ResIntF_CreateJournalStream", resourceCulture);
            }
        }
        
        internal static string ResIntF_CreateStreamFactory {
            get {
                return ResourceManager.GetString("ResIntF_CreateStreamFactory", resourceCulture);
            }
        }
        
        internal static string ResIntF_CreateStreamRW {
            get {
                return ResourceManager.GetString("ResIntF_CreateStreamRW", resourceCulture);
            }
        }
        
        internal static string ResIntF_DiskSpaceShrink {
            get {
                return ResourceManager.GetString("ResIntF_DiskSpaceShrink", resourceCulture);
            }
        }
        
        internal static string ResIntF_ErrorCreateRWStream {
            get {
                return ResourceManager.GetString("ResIntF_ErrorCreateRWStream", resourceCulture);
            }
        }
        
        internal static string ResIntF_InvalidReadWriteStream {
            get {
                return ResourceManager.GetString("ResIntF_InvalidReadWriteStream", resourceCulture);
            }
        }
        
        internal static string ResIntF_JournalCommitFailed {
            get {
                return ResourceManager.GetString("ResIntF_JournalCommitFailed", resourceCulture);
            }
        }
        
        internal static string ResIntF_JournalExist {
            get {
                return ResourceManager.GetString("ResIntF_JournalExist", resourceCulture);
            }
        }
        
        internal static string ResIntF_OpenStreamRead {
            get {
                return ResourceManager.GetString("ResIntF_OpenStreamRead", resourceCulture);
            }
        }
        
        internal static string ResIntF_OpenStreamRW {
            get {
                return ResourceManager.GetString("ResIntF_OpenStreamRW", resourceCulture);
            }
        }
        
        internal static string ResIntF_StreamDoesNotExist {
            get {
                return ResourceManager.GetString("ResIntF_StreamDoesNotExist", resourceCulture);
            }
        }
        
        internal static string ResIntF_UnexpectedExistingFile {
            get {
                return ResourceManager.GetString("ResIntF_UnexpectedExistingFile", resourceCulture);
            }
        }
    }
}
