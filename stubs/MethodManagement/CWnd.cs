// Stand-in for MFC's CWnd, the native window object: it holds a window handle (m_hWnd). FromHandle
// keeps one object per handle, as MFC's handle map does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe struct CWnd {
  public IntPtr m_hWnd;
  private static readonly Dictionary<IntPtr, IntPtr> s_Windows = new Dictionary<IntPtr, IntPtr>();

  public static CWnd* FromHandle(IntPtr hWnd) {
    if (hWnd == IntPtr.Zero) {
      return null;
    }
    lock (s_Windows) {
      IntPtr window;
      if (!s_Windows.TryGetValue(hWnd, out window)) {
        window = Marshal.AllocHGlobal(sizeof(CWnd));
        ((CWnd*) window)->m_hWnd = hWnd;
        s_Windows.Add(hWnd, window);
      }
      return (CWnd*) window;
    }
  }
}
