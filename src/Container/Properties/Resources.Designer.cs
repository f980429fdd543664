#pragma warning disable 1591

namespace Container.Properties {
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Container.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ResBlobRW_SizeMismatch {
            get {
                return ResourceManager.GetString("ResBlobRW_SizeMismatch", resourceCulture);
            }
        }
        
        internal static string ResContainer_DbgContainerCreated {
            get {
                return ResourceManager.GetString("ResContainer_DbgContainerCreated", resourceCulture);
            }
        }
        
        internal static string ResContainer_DisposeFailed {
            get {
                return ResourceManager.GetString("ResContainer_DisposeFailed", resourceCulture);
            }
        }
        
        internal static string ResContainer_ExceptionWhileCreate {
            get {
                return ResourceManager.GetString("ResContainer_ExceptionWhileCreate", resourceCulture);
            }
        }
        
        internal static string ResContainer_InvalidForWritableContainer {
            get {
                return ResourceManager.GetString("ResContainer_InvalidForWritableContainer", resourceCulture);
            }
        }
        
        internal static string ResContainer_InvalidStreamState {
            get {
                return ResourceManager.GetString("ResContainer_InvalidStreamState", resourceCulture);
            }
        }
        
        internal static string ResContainer_NotInReadWriteMode {
            get {
                return ResourceManager.GetString("ResContainer_NotInReadWriteMode", resourceCulture);
            }
        }
        
        internal static string ResContainer_ObjectNotFound {
            get {
                return ResourceManager.GetString("ResContainer_ObjectNotFound", resourceCulture);
            }
        }
        
        internal static string ResContainer_Shrink {
            get {
                return ResourceManager.GetString("ResContainer_Shrink", resourceCulture);
            }
        }
        
        internal static string ResContainer_ShrinkFailed {
            get {
                return ResourceManager.GetString("ResContainer_ShrinkFailed", resourceCulture);
            }
        }
        
        internal static string ResContainer_TransactionOnShrink {
            get {
                return ResourceManager.GetString("ResContainer_TransactionOnShrink", resourceCulture);
            }
        }
        
        internal static string ResCStream_AddBlobHeader {
            get {
                return ResourceManager.GetString("ResCStream_AddBlobHeader", resourceCulture);
            }
        }
        
        internal static string ResCStream_BinaryEntrySizeMismatch {
            get {
                return ResourceManager.GetString("ResCStream_BinaryEntrySizeMismatch", resourceCulture);
            }
        }
        
        internal static string ResCStream_BytesMissing {
            get {
                return ResourceManager.GetString("ResCStream_BytesMissing", resourceCulture);
            }
        }
        
        internal static string ResCStream_CannotCreateGuidStream {
            get {
                return ResourceManager.GetString("ResCStream_CannotCreateGuidStream", resourceCulture);
            }
        }
        
        internal static string ResCStream_CannotOpenRead {
            get {
                return ResourceManager.GetString("ResCStream_CannotOpenRead", resourceCulture);
            }
        }
        
        internal static string ResCStream_CannotOpenReadWrite {
            get {
                return ResourceManager.GetString("ResCStream_CannotOpenReadWrite", resourceCulture);
            }
        }
        
        internal static string ResCStream_CannotWriteInvalidMode {
            get {
                return ResourceManager.GetString("ResCStream_CannotWriteInvalidMode", resourceCulture);
            }
        }
        
        internal static string ResCStream_CorruptHeader {
            get {
                return ResourceManager.GetString("ResCStream_CorruptHeader", resourceCulture);
            }
        }
        
        internal static string ResCStream_DisposeFailed {
            get {
                return ResourceManager.GetString("ResCStream_DisposeFailed", resourceCulture);
            }
        }
        
        internal static string ResCStream_EntryFooterChecksumMismatch {
            get {
                return ResourceManager.GetString("ResCStream_EntryFooterChecksumMismatch", resourceCulture);
            }
        }
        
        internal static string ResCStream_FooterChecksumMismatch {
            get {
                return ResourceManager.GetString("ResCStream_FooterChecksumMismatch", resourceCulture);
            }
        }
        
        internal static string ResCStream_FormatMismatch {
            get {
                return ResourceManager.GetString("ResCStream_FormatMismatch", resourceCulture);
            }
        }
        
        internal static string ResCStream_GetBlobHeader {
            get {
                return ResourceManager.GetString("ResCStream_GetBlobHeader", resourceCulture);
            }
        }
        
        internal static string ResCStream_InvalidSessionFooter {
            get {
                return ResourceManager.GetString("ResCStream_InvalidSessionFooter", resourceCulture);
            }
        }
        
        internal static string ResCStream_JournalInvalid {
            get {
                return ResourceManager.GetString("ResCStream_JournalInvalid", resourceCulture);
            }
        }
        
        internal static string ResCStream_LengthCalculationStopWithoutStart {
            get {
                return ResourceManager.GetString("ResCStream_LengthCalculationStopWithoutStart", resourceCulture);
            }
        }
        
        internal static string ResCStream_MismatchHeaderBlobRes {
            get {
                return ResourceManager.GetString("ResCStream_MismatchHeaderBlobRes", resourceCulture);
            }
        }
        
        internal static string ResCStream_MismatchHeaderBlobSize {
            get {
                return ResourceManager.GetString("ResCStream_MismatchHeaderBlobSize", resourceCulture);
            }
        }
        
        internal static string ResCStream_MismatchHeaderGuid {
            get {
                return ResourceManager.GetString("ResCStream_MismatchHeaderGuid", resourceCulture);
            }
        }
        
        internal static string ResCStream_NoHeader {
            get {
                return ResourceManager.GetString("ResCStream_NoHeader", resourceCulture);
            }
        }
        
        internal static string ResCStream_NoSessionFooter {
            get {
                return ResourceManager.GetString("ResCStream_NoSessionFooter", resourceCulture);
            }
        }
        
        internal static string ResCStream_NumberSessionFooter {
            get {
                return ResourceManager.GetString("ResCStream_NumberSessionFooter", resourceCulture);
            }
        }
        
        internal static string ResCStream_ShrinkNotSupported {
            get {
                return ResourceManager.GetString("ResCStream_ShrinkNotSupported", resourceCulture);
            }
        }
        
        internal static string ResCStream_TooManyHeaders {
            get {
                return ResourceManager.GetString("ResCStream_TooManyHeaders", resourceCulture);
            }
        }
        
        internal static string ResCStream_TransferBlob {
            get {
                return ResourceManager.GetString("ResCStream_TransferBlob", resourceCulture);
            }
        }
        
        internal static string ResCStream_TransferBlobHeader {
            get {
                return ResourceManager.GetString("ResCStream_TransferBlobHeader", resourceCulture);
            }
        }
        
        internal static string ResCStream_TransferBlobLocations {
            get {
                return ResourceManager.GetString("ResCStream_TransferBlobLocations", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
