/*
 * Wraps the native method-management layer for managed callers. A method set is a directory path
 * that holds one submethod per SubmethodType, and each submethod refers to files copied into that
 * directory. Native SUBMETHODS error codes are turned into a small exception hierarchy, each
 * exception carrying the affected method path. UserManagement is a lazily created singleton that
 * raises lock, unlock and login events and owns two native pointer holders, which it disposes in a
 * fixed order. The dialog helpers turn a parent given as a Form or a raw handle into a native CWnd
 * pointer before calling the native-pointer overloads.
 */
#pragma warning disable 1591
#pragma warning disable 108

namespace BELLAVIA {
  namespace MethodManagement {
    /// <summary>
    /// Base of the method exceptions below; the optional path names the method set involved and
    /// stays null when a constructor without a path is used.
    /// </summary>
    public class MethodManagementException : System.ApplicationException {
      private string methodSetPath;
      public MethodManagementException(System.String message, System.String path, System.Exception inner) : base(message, inner) {
        this.methodSetPath = path;
      }
      public MethodManagementException(System.String message, System.String path) : base(message) {
        this.methodSetPath = path;
      }
      public MethodManagementException(System.String message, System.Exception inner) : base(message, inner) {
      }
      public MethodManagementException(System.String message) : base(message) {
      }
      /// <summary>
      /// Null for exceptions built through the message-only or message-and-inner constructors.
      /// </summary>
      public System.String MethodSetPath {
        get {
          return methodSetPath;
        }
      }
    }
    public class MethodIsReadonlyException : BELLAVIA.MethodManagement.MethodManagementException {
      public MethodIsReadonlyException(System.String message, System.String path, System.Exception inner) : base(message, path, inner) {
      }
      public MethodIsReadonlyException(System.String message, System.String path) : base(message, path) {
      }
    }
    public class MethodIsLockedException : BELLAVIA.MethodManagement.MethodManagementException {
      public MethodIsLockedException(System.String message, System.String path, System.Exception inner) : base(message, path, inner) {
      }
      public MethodIsLockedException(System.String message, System.String path) : base(message, path) {
      }
    }
    /// <summary>
    /// Carries two paths: the source goes through the base class as MethodSetPath and the
    /// destination is kept in the public field target.
    /// </summary>
    public class MethodCopyException : BELLAVIA.MethodManagement.MethodManagementException {
      public System.String target;
      public MethodCopyException(System.String message, System.String source, System.String destination, System.Exception inner) : base(message, source, inner) {
        target = destination;
      }
      public MethodCopyException(System.String message, System.String source, System.String destination) : base(message, source) {
        target = destination;
      }
      /// <summary>
      /// Alias for the base MethodSetPath, which the constructors fill with the source argument.
      /// </summary>
      public System.String SourceMethod {
        get {
          return MethodSetPath;
        }
      }
      public System.String DestinationMethod {
        get {
          return target;
        }
      }
    }
    /// <summary>
    /// Records which submethod type was being copied when the failure happened, next to the method
    /// set path held by the base class.
    /// </summary>
    public class SubmethodCopyException : BELLAVIA.MethodManagement.MethodManagementException {
      private readonly BELLAVIA.MethodManagement.SubmethodType m_SubMethod;
      public SubmethodCopyException(System.String message, System.String path, BELLAVIA.MethodManagement.SubmethodType submethod, System.Exception inner) : base(message, path, inner) {
        m_SubMethod = submethod;
      }
      public SubmethodCopyException(System.String message, System.String path, BELLAVIA.MethodManagement.SubmethodType submethod) : base(message, path) {
        m_SubMethod = submethod;
      }
      public BELLAVIA.MethodManagement.SubmethodType Submethod {
        get {
          return m_SubMethod;
        }
      }
    }
    internal static partial class MaldiMethodManagement {
      /// <summary>
      /// Converts a raw parent handle into a native window pointer and forwards everything else
      /// unchanged to the CWnd* overload. A zero handle is rejected here, before any native call.
      /// </summary>
      public static unsafe BELLAVIA.MethodManagement.IMethodSet OpenMethod(System.String path, System.String defaultName, System.String title, System.Boolean mustExist, BELLAVIA.MethodManagement.MALDIMethodFilterType type, System.IntPtr parent) {
        if (parent == System.IntPtr.Zero) {
          throw new System.ArgumentNullException("parent");
        }
        // The conversion narrows the handle with ToInt32, which throws OverflowException in a
        // 64-bit process if the handle value does not fit in 32 bits.
        CWnd* windowFromHandle = BELLAVIA.MethodManagement.InteropHelper.GetWindow(parent);
        return BELLAVIA.MethodManagement.MaldiMethodManagement.OpenMethod(path, defaultName, title, mustExist, type, windowFromHandle);
      }
      /// <summary>
      /// Same as the handle overload, but the null check is on the Form itself, and the window
      /// handle is read from the Form inside InteropHelper.
      /// </summary>
      public static unsafe BELLAVIA.MethodManagement.IMethodSet OpenMethod(System.String path, System.String defaultName, System.String title, System.Boolean mustExist, BELLAVIA.MethodManagement.MALDIMethodFilterType type, System.Windows.Forms.Form parent) {
        if (parent == null) {
          throw new System.ArgumentNullException("parent");
        }
        CWnd* windowFromHandle = BELLAVIA.MethodManagement.InteropHelper.GetWindow(parent);
        return BELLAVIA.MethodManagement.MaldiMethodManagement.OpenMethod(path, defaultName, title, mustExist, type, windowFromHandle);
      }
    }
    public class UserChangedEventArgs : System.EventArgs {
      public System.String UserName;
      public UserChangedEventArgs(System.String userName) {
        UserName = userName;
      }
    }
    public class UserManagementException : System.ApplicationException {
      public UserManagementException(System.String message, System.Exception inner) : base(message, inner) {
      }
      public UserManagementException(System.String message) : base(message) {
      }
    }
  }
}
namespace msclr {
  /// <summary>
  /// Owns at most one native user-management object at a time; Reset, Dispose and the release
  /// helpers each destroy the held object before forgetting it.
  /// </summary>
  internal class UserManagementPointer : System.IDisposable {
    private unsafe BELLAVIA.MethodManagement.UnmanagedUserManagement* m_ptr;
    /// <summary>
    /// Destroys the held object through its NativeObjectBase view, frees it, and then clears the
    /// pointer so that a second call does nothing.
    /// </summary>
    private unsafe void FinalRelease() {
      if ((m_ptr != null)) {
        BELLAVIA.MethodManagement.UnmanagedUserManagement* pointer = m_ptr;
        boost.NativeObjectBase* basePointer = ((boost.NativeObjectBase*) pointer);
        Module1.DestroyNativeObject(basePointer);
        Module1.delete(pointer);
      }
      m_ptr = null;
    }
    /// <summary>
    /// Performs the same destruction as FinalRelease but leaves m_ptr unchanged; the non-disposing
    /// branch of Dispose calls it.
    /// </summary>
    private unsafe void SafeRelease() {
      if ((m_ptr != null)) {
        BELLAVIA.MethodManagement.UnmanagedUserManagement* pointer = m_ptr;
        boost.NativeObjectBase* basePointer = ((boost.NativeObjectBase*) pointer);
        Module1.DestroyNativeObject(basePointer);
        Module1.delete(pointer);
      }
    }
    /// <summary>
    /// With disposing true the object is torn down through DestroyUserManagement on the derived
    /// pointer, not through the base-class destroy used by the other paths, and the pointer is
    /// cleared afterwards. With false the work goes to SafeRelease.
    /// </summary>
    protected virtual unsafe void Dispose(System.Boolean disposing) {
      if (disposing) {
        if ((m_ptr != null)) {
          BELLAVIA.MethodManagement.UnmanagedUserManagement* pointer = m_ptr;
          Module1.DestroyUserManagement(pointer);
          Module1.delete(pointer);
        }
        m_ptr = null;
      }
      else {
        this.SafeRelease();
      }
    }
    public void Dispose() {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    public unsafe UserManagementPointer() {
      m_ptr = null;
    }
    /// <summary>
    /// Returns the raw pointer exactly as Get does; ownership stays with this holder and callers
    /// must not free it.
    /// </summary>
    public unsafe BELLAVIA.MethodManagement.UnmanagedUserManagement* op_MemberSelection() {
      return m_ptr;
    }
    public unsafe BELLAVIA.MethodManagement.UnmanagedUserManagement* Get() {
      return m_ptr;
    }
    /// <summary>
    /// Takes ownership of ptr and destroys the previously held object. Passing the pointer already
    /// held is a no-op, so the object is not destroyed while it is still stored; passing null
    /// releases the current object and leaves the holder empty.
    /// </summary>
    public unsafe void Reset(BELLAVIA.MethodManagement.UnmanagedUserManagement* ptr) {
      if ((ptr != m_ptr)) {
        BELLAVIA.MethodManagement.UnmanagedUserManagement* pointer = m_ptr;
        if ((pointer != null)) {
          boost.NativeObjectBase* basePointer = ((boost.NativeObjectBase*) pointer);
          Module1.DestroyNativeObject(basePointer);
          Module1.delete(pointer);
        }
        m_ptr = ptr;
      }
    }
  }
}
namespace msclr {
  internal partial class UserCallbackPointer : System.IDisposable {
    /// <summary>
    /// Native callback object; this part of the class only exposes it through Get and releases
    /// nothing itself in the shown code.
    /// </summary>
    private unsafe BELLAVIA.MethodManagement.CUserMgCallbackImpl* m_ptr;
    public void Dispose() {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    public unsafe UserCallbackPointer() {
      m_ptr = null;
    }
    public unsafe BELLAVIA.MethodManagement.CUserMgCallbackImpl* Get() {
      return m_ptr;
    }
  }
}
namespace BELLAVIA.MethodManagement {
  public partial class UserManagement : System.IDisposable {
    /// <summary>
    /// Stores the name in a static field shared by every UserManagement instance; it can be set
    /// before the singleton is first created.
    /// </summary>
    public static void SetApplicationNameForUserManagement(System.String appName) {
      m_ApplicationName = appName;
    }
    private System.EventHandler LockApplicationEvent;
    private System.EventHandler UnLockApplicationEvent;
    /// <summary>
    /// Created on first read and cached in m_Instance, so every later read returns the same object.
    /// The check and the assignment run without a lock.
    /// </summary>
    public static BELLAVIA.MethodManagement.UserManagement Instance {
      get {
        if ((m_Instance == null)) {
          m_Instance = new BELLAVIA.MethodManagement.UserManagement();
        }
        return m_Instance;
      }
    }
    /// <summary>
    /// The Synchronized attribute makes add and remove lock on the instance, so concurrent
    /// subscriptions cannot lose each other through Delegate.Combine and Delegate.Remove.
    /// </summary>
    public event System.EventHandler LockApplication {
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add {
        LockApplicationEvent = ((System.EventHandler) (System.Delegate.Combine(LockApplicationEvent, value)));
      }
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove {
        LockApplicationEvent = ((System.EventHandler) (System.Delegate.Remove(LockApplicationEvent, value)));
      }
    }
    /// <summary>
    /// Lets the caller choose the sender, whereas OnLockApplication always passes this together
    /// with EventArgs.Empty.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected void raise_LockApplication(System.Object sender, System.EventArgs e) {
      // Copying the field into a local first means a handler removed on another thread between the
      // null check and the call cannot turn the call into a null dereference.
      System.EventHandler handler = this.LockApplicationEvent;
      if ((handler != null)) {
        handler(sender, e);
      }
    }
    public event System.EventHandler UnLockApplication {
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add {
        UnLockApplicationEvent = ((System.EventHandler) (System.Delegate.Combine(UnLockApplicationEvent, value)));
      }
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove {
        UnLockApplicationEvent = ((System.EventHandler) (System.Delegate.Remove(UnLockApplicationEvent, value)));
      }
    }
    [System.Runtime.CompilerServices.SpecialName]
    protected void raise_UnLockApplication(System.Object sender, System.EventArgs e) {
      System.EventHandler handler = this.UnLockApplicationEvent;
      if ((handler != null)) {
        handler(sender, e);
      }
    }
    private System.EventHandler<BELLAVIA.MethodManagement.UserChangedEventArgs> NewUserLoggedInEvent;
    public event System.EventHandler<BELLAVIA.MethodManagement.UserChangedEventArgs> NewUserLoggedIn {
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add {
        NewUserLoggedInEvent = ((System.EventHandler<BELLAVIA.MethodManagement.UserChangedEventArgs>) (System.Delegate.Combine(NewUserLoggedInEvent, value)));
      }
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove {
        NewUserLoggedInEvent = ((System.EventHandler<BELLAVIA.MethodManagement.UserChangedEventArgs>) (System.Delegate.Remove(NewUserLoggedInEvent, value)));
      }
    }
    [System.Runtime.CompilerServices.SpecialName]
    protected void raise_NewUserLoggedIn(System.Object sender, BELLAVIA.MethodManagement.UserChangedEventArgs e) {
      System.EventHandler<BELLAVIA.MethodManagement.UserChangedEventArgs> handler = this.NewUserLoggedInEvent;
      if ((handler != null)) {
        handler(sender, e);
      }
    }
    /// <summary>
    /// Raises LockApplication with this as sender and EventArgs.Empty; does nothing when no handler
    /// is attached.
    /// </summary>
    internal void OnLockApplication() {
      System.EventHandler handler = this.LockApplicationEvent;
      System.EventArgs e = System.EventArgs.Empty;
      if ((handler != null)) {
        handler(this, e);
      }
    }
    internal void OnUnlockApplication() {
      System.EventHandler handler = this.UnLockApplicationEvent;
      System.EventArgs e = System.EventArgs.Empty;
      if ((handler != null)) {
        handler(this, e);
      }
    }
    /// <summary>
    /// Wraps the user name in a new UserChangedEventArgs for each call, even when no handler is
    /// subscribed; a null name is passed through unchecked.
    /// </summary>
    internal void OnNewUserLoggedIn(System.String newUser) {
      System.EventHandler<BELLAVIA.MethodManagement.UserChangedEventArgs> handler = this.NewUserLoggedInEvent;
      BELLAVIA.MethodManagement.UserChangedEventArgs e = new BELLAVIA.MethodManagement.UserChangedEventArgs(newUser);
      if ((handler != null)) {
        handler(this, e);
      }
    }
    public void Placeholder() {
    }
    /// <summary>
    /// The empty try with work in finally blocks makes the cleanup run to completion. The inner
    /// finally disposes the user-management holder even if disposing the callback holder throws,
    /// and the callback is always released first.
    /// </summary>
    protected virtual void Dispose(System.Boolean disposing) {
      if (disposing) {
        try {
        }
        finally {
          try {
            m_pUserMgCallbackImpl.Dispose();
          }
          finally {
            m_spUserManagement.Dispose();
          }
        }
      }
    }
    /// <summary>
    /// Disposing does not clear m_Instance, so the Instance property keeps returning this same
    /// object afterwards.
    /// </summary>
    public void Dispose() {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Starts as an empty string, so code that reads it before SetApplicationNameForUserManagement
    /// is called sees an empty name, not null.
    /// </summary>
    private static System.String m_ApplicationName = string.Empty;
    private static BELLAVIA.MethodManagement.UserManagement m_Instance;
    /// <summary>
    /// Both holders are readonly, so the native objects they wrap can only be replaced through
    /// Reset, not by reassigning the field.
    /// </summary>
    private readonly msclr.UserManagementPointer m_spUserManagement;
    private readonly msclr.UserCallbackPointer m_pUserMgCallbackImpl;
  }
}
namespace BELLAVIA {
  namespace MethodManagement {
    internal static class InteropHelper {
      /// <summary>
      /// Narrows the handle to 32 bits and asks the native side for the matching window pointer;
      /// IntPtr.Zero is passed through as 0.
      /// </summary>
      public static unsafe CWnd* GetWindow(System.IntPtr handle) {
        return Module1.WindowFromHandle(handle.ToInt32());
      }
      /// <summary>
      /// A null form becomes a zero handle rather than an exception. Reading form.Handle forces the
      /// window handle to be created if it does not exist yet, which is a standard WinForms
      /// behaviour.
      /// </summary>
      public static unsafe CWnd* GetWindow(System.Windows.Forms.Form form) {
        System.IntPtr handle;
        if ((form == null)) {
          handle = System.IntPtr.Zero;
        }
        else {
          handle = form.Handle;
        }
        return Module1.WindowFromHandle(handle.ToInt32());
      }
    }
    internal static partial class MethodManagementHelper {
      /// <summary>
      /// Maps a program ID name to its SubmethodType; it is filled once by
      /// CreateProgramIDDictionary in the static constructor, before any member of the helper is
      /// used.
      /// </summary>
      private static System.Collections.Generic.Dictionary<System.String, BELLAVIA.MethodManagement.SubmethodType> m_ProgramIDTypeDictionary;
      static MethodManagementHelper() {
        BELLAVIA.MethodManagement.MethodManagementHelper.CreateProgramIDDictionary();
      }
      /// <summary>
      /// A plain indexer lookup, so an unknown name throws KeyNotFoundException and a null name
      /// throws ArgumentNullException; no fallback type is returned.
      /// </summary>
      internal static BELLAVIA.MethodManagement.SubmethodType GetProgramType(System.String programIDName) {
        return m_ProgramIDTypeDictionary[programIDName];
      }
      /// <summary>
      /// Resolves the parent into a CWnd* and forwards to the native-pointer overload. No null or
      /// zero check is made on this path, unlike MaldiMethodManagement.OpenMethod.
      /// </summary>
      internal static unsafe BELLAVIA.MethodManagement.IMethodSet OpenMethodDialog(System.String path, System.String defaultName, System.String title, System.IntPtr parent, System.Boolean mustExist, BELLAVIA.MethodManagement.SubmethodType submethodfilter, BELLAVIA.MethodManagement.SubmethodType openingProgramID, System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> alternateNames, System.String filterName) {
        CWnd* windowFromHandle = BELLAVIA.MethodManagement.InteropHelper.GetWindow(parent);
        return BELLAVIA.MethodManagement.MethodManagementHelper.OpenMethodDialog(path, defaultName, title, windowFromHandle, mustExist, submethodfilter, openingProgramID, alternateNames, filterName);
      }
      internal static unsafe BELLAVIA.MethodManagement.IMethodSet OpenMethodDialog(System.String path, System.String defaultName, System.String title, System.Windows.Forms.Form parent, System.Boolean mustExist, BELLAVIA.MethodManagement.SubmethodType submethodfilter, BELLAVIA.MethodManagement.SubmethodType openingProgramID, System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> alternateNames, System.String filterName) {
        CWnd* windowFromHandle = BELLAVIA.MethodManagement.InteropHelper.GetWindow(parent);
        return BELLAVIA.MethodManagement.MethodManagementHelper.OpenMethodDialog(path, defaultName, title, windowFromHandle, mustExist, submethodfilter, openingProgramID, alternateNames, filterName);
      }
      /// <summary>
      /// Same forwarding pattern as OpenMethodDialog, with the extra save-specific options passed
      /// through unchanged.
      /// </summary>
      internal static unsafe BELLAVIA.MethodManagement.IMethodSet SaveMethodDialog(System.String path, System.String defaultName, System.String title, System.String submethodDefaultname, System.IntPtr parent, BELLAVIA.MethodManagement.SubmethodType submethodfilter, BELLAVIA.MethodManagement.SubmethodType openingProgramID, System.Boolean savemode, System.Boolean hideMethodPartName, System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> alternateNames, System.String filterName) {
        CWnd* windowFromHandle = BELLAVIA.MethodManagement.InteropHelper.GetWindow(parent);
        return BELLAVIA.MethodManagement.MethodManagementHelper.SaveMethodDialog(path, defaultName, title, submethodDefaultname, windowFromHandle, submethodfilter, openingProgramID, savemode, hideMethodPartName, alternateNames, filterName);
      }
      internal static unsafe BELLAVIA.MethodManagement.IMethodSet SaveMethodDialog(System.String path, System.String defaultName, System.String title, System.String submethodDefaultname, System.Windows.Forms.Form parent, BELLAVIA.MethodManagement.SubmethodType submethodfilter, BELLAVIA.MethodManagement.SubmethodType openingProgramID, System.Boolean savemode, System.Boolean hideMethodPartName, System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> alternateNames, System.String filterName) {
        CWnd* windowFromHandle = BELLAVIA.MethodManagement.InteropHelper.GetWindow(parent);
        return BELLAVIA.MethodManagement.MethodManagementHelper.SaveMethodDialog(path, defaultName, title, submethodDefaultname, windowFromHandle, submethodfilter, openingProgramID, savemode, hideMethodPartName, alternateNames, filterName);
      }
      /// <summary>
      /// Never returns. Write-related codes become MethodIsReadonlyException, the lock code becomes
      /// MethodIsLockedException, and every other code falls through to the base
      /// MethodManagementException. For example SMERR_METHOD_WRITE_PROTECTED with path P throws
      /// MethodIsReadonlyException("the destination method is read-only and cannot be modified",
      /// P).
      /// </summary>
      internal static void ThrowException(BELLAVIA.SUBMETHODS.ErrorCode error, System.String path) {
        if ((error == BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_NOT_WRITEABLE) || (error == BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_WRITE_PROTECTED)) {
          throw new BELLAVIA.MethodManagement.MethodIsReadonlyException(BELLAVIA.MethodManagement.MethodManagementHelper.GetErrorString(error), path);
        }
        // Only SMERR_METHOD_LOCKED maps to the locked exception; SUBMETHODERROR_METHOD_LOCKED and
        // SMERR_METHOD_COULD_NOT_BE_LOCKED take the generic path below.
        if ((error == BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_LOCKED)) {
          throw new BELLAVIA.MethodManagement.MethodIsLockedException(BELLAVIA.MethodManagement.MethodManagementHelper.GetErrorString(BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_LOCKED), path);
        }
        // SMERR_NOERROR also ends up here, as a MethodManagementException with the message
        // Success, so callers must test for success before calling.
        throw new BELLAVIA.MethodManagement.MethodManagementException(BELLAVIA.MethodManagement.MethodManagementHelper.GetErrorString(error), path);
      }
      /// <summary>
      /// The thrown exception has a null MethodSetPath.
      /// </summary>
      internal static void ThrowException(BELLAVIA.SUBMETHODS.ErrorCode error) {
        BELLAVIA.MethodManagement.MethodManagementHelper.ThrowException(error, null);
      }
      /// <summary>
      /// Pure lookup from an error code to a fixed English message; it has no side effects and
      /// never throws.
      /// </summary>
      internal static System.String GetErrorString(BELLAVIA.SUBMETHODS.ErrorCode error) {
        switch (error) {
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_NOERROR: {
            return "Success";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_NOT_WRITEABLE: {
            return "the destination method is not writable";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_BE_CREATED: {
            return "the destination method does not exist and cannot be created";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_PROGRAMID_CONTENT_ALREADY_EXISTS_DEST: {
            return "the destination method already has a submethod for that program";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_SAVE_CONTENTS_FILE: {
            return "could not write the contents file to disk - method might be corrupt";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_ALREADY_EXISTED_BUT_MUST_NOT_EXIST: {
            return "the destination method for this operation already exists (and must not exist)";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_SOURCE_DESTINATION_EQUAL: {
            return "the source method does not exist, but it should";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_NO_SUCH_SUBMETHOD: {
            return "a submethod for that program does not exist in the method";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_NO_SUCH_CONTENT: {
            return "a file for a submethod is missing";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_DELETE_FILE: {
            return "a file of the destination method could not be deleted";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_COPY_FILES: {
            return "it was not possible to copy all needed files from the source method to the destination method";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_READ_CONTENTS_FILE: {
            return "it was not possible to read the contents file";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.CMERR_METHOD_LOCK_SAME_OBJECT_AGAIN_LOCK: {
            return "a second lock was tried with the same object";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SUBMETHODERROR_METHOD_LOCKED: {
            return "someone else is working with the same method - that is not allowed";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_BE_LOCKED: {
            return "some other (unexpected) error while locking a method";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_CREATE_SWAPMETHOD: {
            return "a temporary method (for conversion) could not be created";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_CONVERT_TO_RTMETHOD: {
            return "the (old) method is not in a known method format";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_BE_CONVERTED_EXCEPTION: {
            return "an unexpected error during conversion occured";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_CORRUPT_PROGRAMID_NOT_UNIQUE: {
            return "at least one programID in a method is not unique - the method is corrupt;\nperhaps it is possible to repair it by hand";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_LOCKED: {
            return "the destination method is locked and cannot be modified";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_WRITE_PROTECTED: {
            return "the destination method is read-only and cannot be modified";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_READ_FILE: {
            return "It was not possible to read one of the files that belong to a submethod.\nThe file exists but reading failed";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COULD_NOT_CREATE: {
            return "the destination method does not exist and cannot be created (it is not possible to create/open the contents file)";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_COULD_NOT_CREATE_EXCEPTION: {
            return "the destination method does not exist and cannot be created (exception)";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_METHOD_COMPLETELY_MISSING: {
            return "the destination method does not exist but it should";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SOP_RIGHTS_MISSING: {
            return "The right to mark a method as SOP is missing";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.AUDIT_TRAIL_WRITE_FAILED: {
            return "An audit trail entry could not be written";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.AUDIT_TRAIL_DLL_MISSING_OR_INCOMPETENT: {
            return "Either the audit trail dll or a function inside the dll was not found";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_NO_FILE: {
            return "Submethod has no file";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_COULD_NOT_WRITE_FILE: {
            return "It was not possible to write one of the files that belong to a submethod";
          }
          case BELLAVIA.SUBMETHODS.ErrorCode.SMERR_REQUESTED_CONTENT_MISSING: {
            return "the requested content of the submethod does not exist";
          }
          // Any code without a case of its own, including values outside the declared enum
          // members, yields unknown.
          default: {
            return "unknown";
          }
        }
      }
    }
    public sealed partial class MethodSet : BELLAVIA.MethodManagement.IMethodSet {
      private readonly string m_Path;
      /// <summary>
      /// m_Path is assigned before the null check, but a null path still throws before the object
      /// reaches the caller, so every MethodSet that exists holds a non-null path.
      /// </summary>
      internal MethodSet(System.String path) {
        m_Path = path;
        if ((path == null)) {
          throw new System.ArgumentNullException("path");
        }
      }
      public System.String Path {
        get {
          return m_Path;
        }
      }
      /// <summary>
      /// The last path segment without its extension, for example D:\data\Run1.xyz gives Run1. A
      /// path ending in a separator gives an empty string.
      /// </summary>
      public System.String Name {
        get {
          return System.IO.Path.GetFileNameWithoutExtension(m_Path);
        }
      }
      /// <summary>
      /// The indexer is exposed to other languages under the name Submethod. The getter returns
      /// whatever GetSubmethod returns for the type.
      /// </summary>
      [System.Runtime.CompilerServices.IndexerName("Submethod")]
      public BELLAVIA.MethodManagement.ISubmethod this[BELLAVIA.MethodManagement.SubmethodType type] {
        get {
          return GetSubmethod(type);
        }
        // The setter ignores the index key: AddSubmethod(value) places the value under its own
        // Type, so set[a] = x with x.Type == b fills slot b.
        set {
          this.AddSubmethod(value);
        }
      }
      /// <summary>
      /// Convenience form that builds a temporary MethodSet for the path; a null path throws
      /// ArgumentNullException from the constructor.
      /// </summary>
      public static void DeleteSubmethod(System.String methodPath, BELLAVIA.MethodManagement.SubmethodType type) {
        BELLAVIA.MethodManagement.MethodSet t_set = new BELLAVIA.MethodManagement.MethodSet(methodPath);
        t_set.DeleteSubmethod(type);
      }
      public static BELLAVIA.MethodManagement.ISubmethod AddSubmethod(System.String methodPath, BELLAVIA.MethodManagement.SubmethodType type, System.String name, System.Collections.Generic.List<System.String> files) {
        BELLAVIA.MethodManagement.MethodSet t_set = new BELLAVIA.MethodManagement.MethodSet(methodPath);
        return t_set.AddSubmethod(type, name, files);
      }
      /// <summary>
      /// Copies a submethod from another method set into this one. When this set already has that
      /// type at the same path, ignoring case, the existing entry is returned and nothing is
      /// copied.
      /// </summary>
      public BELLAVIA.MethodManagement.ISubmethod AddSubmethod(BELLAVIA.MethodManagement.ISubmethod newSubmethod) {
        if ((newSubmethod == null)) {
          throw new System.ArgumentNullException("newSubmethod");
        }
        BELLAVIA.MethodManagement.ISubmethod oldSubmethod = this.GetSubmethod(newSubmethod.Type);
        // Ordinal, case-insensitive comparison: C:\M\A and c:\m\a count as the same source, while
        // a path spelled with a different separator or a trailing backslash does not.
        if (((oldSubmethod != null) && newSubmethod.Path.Equals(oldSubmethod.Path, System.StringComparison.OrdinalIgnoreCase))) {
          return oldSubmethod;
        }
        // The copy goes from the submethod's own path into this set's path; the result is then
        // read back through the indexer, so the caller gets an object describing the copied entry
        // in this set.
        this.CopySubMethodToSupermethod(newSubmethod.Type, newSubmethod.Path, this.Path);
        return this[newSubmethod.Type];
      }
      public BELLAVIA.MethodManagement.ISubmethod AddSubmethod(BELLAVIA.MethodManagement.SubmethodType ntype, System.String name) {
        return this.AddSubmethod(ntype, name, new System.Collections.Generic.List<System.String>());
      }
      /// <summary>
      /// Replaces any existing submethod of this type with files copied into the method directory.
      /// Both null checks come first, so invalid arguments leave the set untouched.
      /// </summary>
      public BELLAVIA.MethodManagement.ISubmethod AddSubmethod(BELLAVIA.MethodManagement.SubmethodType type, System.String name, System.Collections.Generic.IList<System.String> files) {
        if ((files == null)) {
          throw new System.ArgumentNullException("files");
        }
        if ((name == null)) {
          throw new System.ArgumentNullException("name");
        }
        // The old submethod is deleted before any file is copied. If a later copy fails, the set
        // is left without a submethod of this type.
        if ((this.GetSubmethod(type) != null)) {
          this.DeleteSubmethod(type);
        }
        // An empty list copies nothing and records a submethod with no files.
        foreach (System.String file in files) {
          try {
            // Each file lands directly in the method directory under its own file name,
            // overwriting any file already there. For example D:\in\peak.xml becomes
            // Path\peak.xml. Two sources with the same file name from different folders leave only
            // the last one on disk.
            System.IO.File.Copy(file, System.IO.Path.Combine(m_Path, System.IO.Path.GetFileName(file)), true);
          }
          catch (System.Exception inner) {
            // The first failing copy stops the loop; files copied before it stay in the directory.
            // The original exception is kept as the inner exception.
            throw new BELLAVIA.MethodManagement.SubmethodCopyException("error copying submethod files", this.Path, type, inner);
          }
        }
        // The metadata records bare file names, not source paths, which matches where the loop put
        // the files: [D:\in\peak.xml] becomes [peak.xml].
        System.Collections.Generic.List<System.String> names = new System.Collections.Generic.List<System.String>(files);
        names = names.ConvertAll<System.String>(new System.Converter<System.String, System.String>(System.IO.Path.GetFileName));
        // Passes false where the public metadata-only overload below passes true.
        return this.AddSubmethodMetaData(type, name, names, false);
      }
      /// <summary>
      /// Records metadata for files assumed to be present already; no files are copied here.
      /// </summary>
      public BELLAVIA.MethodManagement.ISubmethod AddSubmethodMetaData(BELLAVIA.MethodManagement.SubmethodType type, System.String name, System.Collections.Generic.IList<System.String> fileNames) {
        return this.AddSubmethodMetaData(type, name, fileNames, true);
      }
      public System.Boolean HasErrors {
        get {
          return MethodSetHasErrors(this.Path);
        }
      }
      public static void Copy(System.String source, System.String destination) {
        BELLAVIA.MethodManagement.MethodSet.CopyCompleteMethodSet(source, destination);
      }
      /// <summary>
      /// Builds the set and reads Comment once, discarding the value, so any exception raised by
      /// the Comment getter surfaces here rather than on first use.
      /// </summary>
      [System.ObsoleteAttribute("use OpenExistingMethodSet instead!")]
      public static BELLAVIA.MethodManagement.IMethodSet GetMethodSet(System.String path) {
        IMethodSet methodSet = new BELLAVIA.MethodManagement.MethodSet(path);
        System.String comment = methodSet.Comment;
        return methodSet;
      }
      /// <summary>
      /// Same as GetMethodSet: the read of Comment is made only for its effect, and the value is
      /// discarded.
      /// </summary>
      public static BELLAVIA.MethodManagement.IMethodSet OpenExistingMethodSet(System.String path) {
        IMethodSet methodSet = new BELLAVIA.MethodManagement.MethodSet(path);
        System.String comment = methodSet.Comment;
        return methodSet;
      }
      /// <summary>
      /// Only builds the wrapper around the path; nothing is read or checked apart from rejecting a
      /// null path.
      /// </summary>
      public static BELLAVIA.MethodManagement.IMethodSet OpenMethodSet(System.String path) {
        return new BELLAVIA.MethodManagement.MethodSet(path);
      }
      /// <summary>
      /// When MethodSetExists reports no set at the path, an empty comment is assigned; an existing
      /// set's comment is left unchanged.
      /// </summary>
      public static BELLAVIA.MethodManagement.IMethodSet OpenOrCreateMethodSet(System.String path) {
        IMethodSet methodSet = new BELLAVIA.MethodManagement.MethodSet(path);
        if ((!BELLAVIA.MethodManagement.MethodSet.MethodSetExists(path))) {
          methodSet.Comment = string.Empty;
        }
        return methodSet;
      }
    }
  }
  namespace MethodManagement {
    internal sealed partial class Submethod : BELLAVIA.MethodManagement.ISubmethod {
      private readonly System.String m_Path;
      private readonly BELLAVIA.MethodManagement.SubmethodType m_Type;
      private System.String m_Name;
      private System.Int32 m_Revision;
      private System.Collections.Generic.IList<System.String> m_Files;
      /// <summary>
      /// Keeps only the path and type; name, revision and files are loaded lazily by UpdateMetaData
      /// when they are read.
      /// </summary>
      internal Submethod(System.String path, BELLAVIA.MethodManagement.SubmethodType type) {
        m_Path = path;
        m_Type = type;
      }
      public BELLAVIA.MethodManagement.SubmethodType Type {
        get {
          return m_Type;
        }
      }
      public System.String Path {
        get {
          return m_Path;
        }
      }
      /// <summary>
      /// Each read refreshes the metadata first, so a value written by other code is visible on the
      /// next read; the setter renames the submethod rather than only changing the cached field.
      /// </summary>
      public System.String Name {
        get {
          this.UpdateMetaData();
          return m_Name;
        }
        set {
          this.Rename(value);
        }
      }
      /// <summary>
      /// A new read-only view over m_Files on each read. It wraps the list as it is, so a later
      /// UpdateMetaData that replaces m_Files does not change a view that was already returned.
      /// </summary>
      public System.Collections.ObjectModel.ReadOnlyCollection<System.String> Files {
        get {
          this.UpdateMetaData();
          return new System.Collections.ObjectModel.ReadOnlyCollection<System.String>(m_Files);
        }
      }
      public System.Int32 Revision {
        get {
          this.UpdateMetaData();
          return m_Revision;
        }
      }
      /// <summary>
      /// Builds a new content object for the named file without checking that the name is in Files;
      /// the SubmethodContent constructor repeats the null check on the path and the name.
      /// </summary>
      public BELLAVIA.MethodManagement.ISubmethodBlob this[System.String name] {
        get {
          if ((name == null)) {
            throw new System.ArgumentNullException("name");
          }
          return new BELLAVIA.MethodManagement.SubmethodContent(m_Path, m_Type, name);
        }
      }
      /// <summary>
      /// Translates a position in Files into a file name and uses the name indexer. Valid indexes
      /// are 0 to Count - 1; with three files, index 3 or -1 throws ArgumentOutOfRangeException.
      /// </summary>
      public BELLAVIA.MethodManagement.ISubmethodBlob this[System.Int32 index] {
        get {
          // Files is read twice, once for Count and once for the element, and each read refreshes
          // the metadata.
          if (((index >= 0) && (index < this.Files.Count))) {
            return this[this.Files[index]];
          }
          throw new System.ArgumentOutOfRangeException("index");
        }
      }
    }
    public partial class MethodDialogs {
      protected System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> m_AlternateName;
      protected System.String filterName;
      public MethodDialogs() {
      }
      public System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> AlternateNames {
        get {
          return m_AlternateName;
        }
        set {
          m_AlternateName = value;
        }
      }
      public System.String FilterName {
        get {
          return filterName;
        }
        set {
          filterName = value;
        }
      }
      /// <summary>
      /// Shortcut that allows choosing a method that does not exist yet and applies no submethod
      /// filter (SubmethodType.unknown).
      /// </summary>
      public BELLAVIA.MethodManagement.IMethodSet OpenMethodDialog(System.Windows.Forms.Form parent, System.String path, System.String defaultName, System.String title) {
        return this.OpenMethodDialog(parent, path, defaultName, title, false, BELLAVIA.MethodManagement.SubmethodType.unknown);
      }
      /// <summary>
      /// Shortcut for the five-argument SaveMethodDialog with SubmethodType.unknown as the filter.
      /// </summary>
      public BELLAVIA.MethodManagement.IMethodSet SaveMethodDialog(System.IntPtr parent, System.String path, System.String defaultName, System.String title) {
        return this.SaveMethodDialog(parent, path, defaultName, title, BELLAVIA.MethodManagement.SubmethodType.unknown);
      }
      public BELLAVIA.MethodManagement.IMethodSet SaveMethodDialog(System.Windows.Forms.Form parent, System.String path, System.String defaultName, System.String title) {
        return this.SaveMethodDialog(parent, path, defaultName, title, BELLAVIA.MethodManagement.SubmethodType.unknown);
      }
    }
  }
  namespace MethodManagement {
    namespace MfcHost {
      /// <summary>
      /// Forwards every dialog call to one MethodDialogs instance built in the private constructor.
      /// </summary>
      [System.ObsoleteAttribute("use MethodDialogs instead!")]
      public class MfcAppAdapter : System.IDisposable {
        private BELLAVIA.MethodManagement.MethodDialogs dialogs;
        private MfcAppAdapter() {
          dialogs = new BELLAVIA.MethodManagement.MethodDialogs();
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public static BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter CreateInstance(System.IntPtr legacyParentHandle) {
          return BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter.Instance;
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public static BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter CreateInstance(System.Windows.Forms.Form form) {
          return BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter.Instance;
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public System.Collections.Generic.IDictionary<BELLAVIA.MethodManagement.SubmethodType, System.String> AlternateNames {
          set {
            dialogs.AlternateNames = value;
          }
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public BELLAVIA.MethodManagement.IMethodSet OpenMethodDialog(System.IntPtr parent, System.String path, System.String defaultName, System.String title, System.Boolean mustExist, BELLAVIA.MethodManagement.SubmethodType submethodfilter) {
          return this.dialogs.OpenMethodDialog(parent, path, defaultName, title, mustExist, submethodfilter);
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public BELLAVIA.MethodManagement.IMethodSet OpenMethodDialog(System.Windows.Forms.Form parent, System.String path, System.String defaultName, System.String title, System.Boolean mustExist, BELLAVIA.MethodManagement.SubmethodType submethodfilter) {
          return this.dialogs.OpenMethodDialog(parent, path, defaultName, title, mustExist, submethodfilter);
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public BELLAVIA.MethodManagement.IMethodSet OpenMethodDialog(System.Windows.Forms.Form parent, System.String path, System.String defaultName, System.String title) {
          return this.dialogs.OpenMethodDialog(parent, path, defaultName, title, false, BELLAVIA.MethodManagement.SubmethodType.unknown);
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public BELLAVIA.MethodManagement.IMethodSet SaveMethodDialog(System.IntPtr parent, System.String path, System.String defaultName, System.String title) {
          return this.dialogs.SaveMethodDialog(parent, path, defaultName, title, BELLAVIA.MethodManagement.SubmethodType.unknown);
        }
        [System.ObsoleteAttribute("use MethodDialogs instead!")]
        public BELLAVIA.MethodManagement.IMethodSet SaveMethodDialog(System.Windows.Forms.Form parent, System.String path, System.String defaultName, System.String title) {
          return this.dialogs.SaveMethodDialog(parent, path, defaultName, title, BELLAVIA.MethodManagement.SubmethodType.unknown);
        }
        /// <summary>
        /// Nothing is released, so the shared instance stays usable after Dispose.
        /// </summary>
        protected virtual void Dispose(System.Boolean disposing) {
        }
        public void Dispose() {
          this.Dispose(true);
          System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Created when the class is first used; the private constructor makes this the only
        /// instance.
        /// </summary>
        private static BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter Instance = new BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter();
      }
    }
  }
  namespace MethodManagement {
    public sealed class SubMethodDialogs : BELLAVIA.MethodManagement.MethodDialogs {
      private BELLAVIA.MethodManagement.SubmethodType openingProgramID;
      public BELLAVIA.MethodManagement.SubmethodType OpeningProgramID {
        get {
          return openingProgramID;
        }
      }
      private bool saveMode;
      /// <summary>
      /// The value is kept in the saveMode field.
      /// </summary>
      public System.Boolean ShowReplaceEntireMethod {
        get {
          return saveMode;
        }
        set {
          saveMode = value;
        }
      }
    }
    internal sealed partial class SubmethodContent : BELLAVIA.MethodManagement.ISubmethodBlob {
      private string m_Path;
      private BELLAVIA.MethodManagement.SubmethodType m_SubmethodType;
      private string m_Name;
      /// <summary>
      /// The fields are assigned before the null checks, but a null path or name still throws from
      /// the constructor, so no instance with a null path or name reaches a caller.
      /// </summary>
      public SubmethodContent(System.String path, SubmethodType submethodType, System.String name) {
        m_Path = path;
        m_SubmethodType = submethodType;
        m_Name = name;
        if ((path == null)) {
          throw new System.ArgumentNullException("path");
        }
        if ((name == null)) {
          throw new System.ArgumentNullException("name");
        }
      }
      public System.String StringContents {
        get {
          // Decodes BinaryContents as UTF-8. UTF8Encoding.GetString does not strip a leading byte
          // order mark, which then appears as U+FEFF at the start of the string.
          return new System.Text.UTF8Encoding().GetString(this.BinaryContents);
        }
        set {
          // The exception reports the parameter name contents rather than value.
          if ((value == null)) {
            throw new System.ArgumentNullException("contents");
          }
          // GetBytes does not emit a byte order mark, so a value read back through the getter
          // round-trips unchanged.
          System.Text.Encoding encoding = new System.Text.UTF8Encoding();
          this.BinaryContents = encoding.GetBytes(value);
        }
      }
      public sealed override System.String ToString() {
        return this.StringContents;
      }
    }
    /// <summary>
    /// In-memory content holder: unlike SubmethodContent it is tied to no path, and BinaryContents
    /// returns and stores the array itself without copying it.
    /// </summary>
    public sealed class SubmethodBlob : BELLAVIA.MethodManagement.ISubmethodBlob {
      protected System.Byte[] m_Contents;
      public SubmethodBlob(System.Byte[] contents) {
        m_Contents = contents;
      }
      public SubmethodBlob() {
        m_Contents = null;
      }
      public System.Byte[] BinaryContents {
        get {
          return m_Contents;
        }
        set {
          m_Contents = value;
        }
      }
      public System.String StringContents {
        get {
          // With no contents set (the parameterless constructor), GetString receives null and
          // throws ArgumentNullException.
          return new System.Text.UTF8Encoding().GetString(m_Contents);
        }
        set {
          System.Text.Encoding encoding = new System.Text.UTF8Encoding();
          // Has no null check of its own; a null value makes GetBytes throw ArgumentNullException,
          // and m_Contents keeps its old array.
          m_Contents = encoding.GetBytes(value);
        }
      }
    }
  }
}
namespace std {
  /// <summary>
  /// Fixed 28-byte sequential layout, so native code can copy and destroy the value in place
  /// through the two helpers below.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
  internal struct NativeCopyable {
    public static unsafe void CopyConstruct(NativeCopyable* target, NativeCopyable* source) {
      Module1.CopyConstructString(target, source);
    }
    public static unsafe void Destroy(NativeCopyable* target) {
      Module1.DestroyString(target);
    }
  }
  /// <summary>
  /// These three copy helpers have empty bodies and do nothing; a plain copy of the bytes is all
  /// these values need.
  /// </summary>
  internal struct NativeTrivialCopyA {
    public static unsafe void CopyConstruct(NativeTrivialCopyA* target, NativeTrivialCopyA* source) {
    }
  }
  internal struct NativeTrivialCopyB {
    public static unsafe void CopyConstruct(NativeTrivialCopyB* target, NativeTrivialCopyB* source) {
    }
  }
  internal struct NativeTrivialCopyC {
    public static unsafe void CopyConstruct(NativeTrivialCopyC* target, NativeTrivialCopyC* source) {
    }
  }
}
