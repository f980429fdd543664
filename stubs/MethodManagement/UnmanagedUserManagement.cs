// Stand-in for the native user-management (sign-in) service and its object in the application:
// LogIn, Lock and Unlock play the service's part and reach every live object's callback.
using System;
using System.Collections.Generic;

namespace BELLAVIA.MethodManagement {
  internal unsafe struct UnmanagedUserManagement {
    private boost.NativeObjectBase m_Base;
    private CUserMgCallbackImpl* m_pCallback;
    private static readonly List<IntPtr> s_Objects = new List<IntPtr>();
    internal static string ApplicationName;

    internal static UnmanagedUserManagement* Create(string applicationName, CUserMgCallbackImpl* callback) {
      UnmanagedUserManagement* p = (UnmanagedUserManagement*) Module1.@new((uint) sizeof(UnmanagedUserManagement));
      p->m_Base.Destructor = (delegate*<boost.NativeObjectBase*, void>) &DestroyBase;
      p->m_pCallback = callback;
      ApplicationName = applicationName;
      lock (s_Objects) {
        s_Objects.Add((IntPtr) p);
      }
      return p;
    }
    internal static void Destroy(UnmanagedUserManagement* p) {
      lock (s_Objects) {
        s_Objects.Remove((IntPtr) p);
      }
    }
    private static void DestroyBase(boost.NativeObjectBase* p) {
      Destroy((UnmanagedUserManagement*) p);
    }
    private static IntPtr[] Objects() {
      lock (s_Objects) {
        return s_Objects.ToArray();
      }
    }
    internal static void LogIn(string user) {
      foreach (IntPtr p in Objects()) ((UnmanagedUserManagement*) p)->m_pCallback->NewUserLoggedIn(user);
    }
    internal static void Lock() {
      foreach (IntPtr p in Objects()) ((UnmanagedUserManagement*) p)->m_pCallback->LockApplication();
    }
    internal static void Unlock() {
      foreach (IntPtr p in Objects()) ((UnmanagedUserManagement*) p)->m_pCallback->UnlockApplication();
    }
  }
}
