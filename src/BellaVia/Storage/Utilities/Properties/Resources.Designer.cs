namespace BellaVia.Storage.Utilities.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BellaVia.Storage.Utilities.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The hash calculation has not been started..
        /// </summary>
        internal static string ResHasStream_HashNotStarted {
            get {
                return ResourceManager.GetString("ResHasStream_HashNotStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The length of the stream cannot be changed during a hash calculation..
        /// </summary>
        internal static string ResHashStream_ChangeLengthDuringHash {
            get {
                return ResourceManager.GetString("ResHashStream_ChangeLengthDuringHash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The position of the stream cannot be changed during a hash calculation..
        /// </summary>
        internal static string ResHashStream_ChangePositionDuringHash {
            get {
                return ResourceManager.GetString("ResHashStream_ChangePositionDuringHash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The hash calculation has already been started..
        /// </summary>
        internal static string ResHashStream_HashAlreadyStarted {
            get {
                return ResourceManager.GetString("ResHashStream_HashAlreadyStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Seeking is not allowed during a hash calculation..
        /// </summary>
        internal static string ResHashStream_SeekDuringHash {
            get {
                return ResourceManager.GetString("ResHashStream_SeekDuringHash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The length of the stream cannot be changed while a read range is set..
        /// </summary>
        internal static string ResRangeStream_ChangeLengthWhenReadRange {
            get {
                return ResourceManager.GetString("ResRangeStream_ChangeLengthWhenReadRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The length of the stream cannot be changed while a write offset is set..
        /// </summary>
        internal static string ResRangeStream_ChangeLengthWhenWriteRange {
            get {
                return ResourceManager.GetString("ResRangeStream_ChangeLengthWhenWriteRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The position lies before the beginning of the write offset..
        /// </summary>
        internal static string ResRangeStream_PositionBeforeWriteBegin {
            get {
                return ResourceManager.GetString("ResRangeStream_PositionBeforeWriteBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The position lies outside the read range..
        /// </summary>
        internal static string ResRangeStream_PositionOutsideRange {
            get {
                return ResourceManager.GetString("ResRangeStream_PositionOutsideRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A read range is already set..
        /// </summary>
        internal static string ResRangeStream_ReadRangeExists {
            get {
                return ResourceManager.GetString("ResRangeStream_ReadRangeExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The read range exceeds the length of the stream..
        /// </summary>
        internal static string ResRangeStream_ReadRangeTooLarge {
            get {
                return ResourceManager.GetString("ResRangeStream_ReadRangeTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A read range cannot be set while a write offset is set..
        /// </summary>
        internal static string ResRangeStream_ReadRangeWhileWriteOffset {
            get {
                return ResourceManager.GetString("ResRangeStream_ReadRangeWhileWriteOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The seek offset lies before the beginning of the write offset..
        /// </summary>
        internal static string ResRangeStream_SeekOffsetBeforeWriteBegin {
            get {
                return ResourceManager.GetString("ResRangeStream_SeekOffsetBeforeWriteBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The seek offset lies outside the read range..
        /// </summary>
        internal static string ResRangeStream_SeekOffsetOutsideReadRange {
            get {
                return ResourceManager.GetString("ResRangeStream_SeekOffsetOutsideReadRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Seeking is only allowed from the beginning of the stream..
        /// </summary>
        internal static string ResRangeStream_SeekingOnlyFromStreamBegin {
            get {
                return ResourceManager.GetString("ResRangeStream_SeekingOnlyFromStreamBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A write offset is already set..
        /// </summary>
        internal static string ResRangeStream_WriteOffsetExists {
            get {
                return ResourceManager.GetString("ResRangeStream_WriteOffsetExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A write offset cannot be set while a read range is set..
        /// </summary>
        internal static string ResRangeStream_WriteOffsetWhileReadRange {
            get {
                return ResourceManager.GetString("ResRangeStream_WriteOffsetWhileReadRange", resourceCulture);
            }
        }
    }
}
