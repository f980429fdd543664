using System;

namespace BELLAVIA.MethodManagement {
  public partial class UserManagement {
    /// <summary>
    /// Signs on to the native user management under the application name, with callbacks that
    /// raise LockApplication, UnLockApplication and NewUserLoggedIn.
    /// </summary>
    private unsafe UserManagement() {
      m_pUserMgCallbackImpl = new msclr.UserCallbackPointer(CUserMgCallbackImpl.Create(this.OnLockApplication, this.OnUnlockApplication, this.OnNewUserLoggedIn));
      m_spUserManagement = new msclr.UserManagementPointer();
      m_spUserManagement.Reset(UnmanagedUserManagement.Create(m_ApplicationName, m_pUserMgCallbackImpl.Get()));
    }
  }
}
namespace msclr {
  internal partial class UserCallbackPointer {
    public unsafe UserCallbackPointer(BELLAVIA.MethodManagement.CUserMgCallbackImpl* ptr) {
      m_ptr = ptr;
    }
    protected virtual unsafe void Dispose(Boolean disposing) {
      if ((m_ptr != null)) {
        BELLAVIA.MethodManagement.CUserMgCallbackImpl.Destroy(m_ptr);
        Module1.delete(m_ptr);
      }
      m_ptr = null;
    }
  }
}
