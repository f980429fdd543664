// Stand-in for the native callback object through which the user-management service reports a
// lock, an unlock and a new log-in; it keeps the wrapper's callbacks in GC handles.
using System;
using System.Runtime.InteropServices;

namespace BELLAVIA.MethodManagement {
  internal unsafe struct CUserMgCallbackImpl {
    private IntPtr m_Lock;
    private IntPtr m_Unlock;
    private IntPtr m_NewUser;

    internal static CUserMgCallbackImpl* Create(Action onLock, Action onUnlock, Action<string> onNewUser) {
      CUserMgCallbackImpl* p = (CUserMgCallbackImpl*) Module1.@new((uint) sizeof(CUserMgCallbackImpl));
      p->m_Lock = GCHandle.ToIntPtr(GCHandle.Alloc(onLock));
      p->m_Unlock = GCHandle.ToIntPtr(GCHandle.Alloc(onUnlock));
      p->m_NewUser = GCHandle.ToIntPtr(GCHandle.Alloc(onNewUser));
      return p;
    }
    internal static void Destroy(CUserMgCallbackImpl* p) {
      GCHandle.FromIntPtr(p->m_Lock).Free();
      GCHandle.FromIntPtr(p->m_Unlock).Free();
      GCHandle.FromIntPtr(p->m_NewUser).Free();
    }
    internal void LockApplication() {
      ((Action) GCHandle.FromIntPtr(m_Lock).Target)();
    }
    internal void UnlockApplication() {
      ((Action) GCHandle.FromIntPtr(m_Unlock).Target)();
    }
    internal void NewUserLoggedIn(string user) {
      ((Action<string>) GCHandle.FromIntPtr(m_NewUser).Target)(user);
    }
  }
}
