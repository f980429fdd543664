/*
 * Opens and saves method sets through dialogs by handing each request to MethodManagementHelper,
 * together with this object's m_AlternateName and filterName. Each dialog has one overload for a
 * native window handle and one for a Form; the two differ only in the type of parent. The save
 * calls also pass SaveMode, which is true only when this object is a SubMethodDialogs whose
 * ShowReplaceEntireMethod is set.
 */
using System;
using System.Windows.Forms;

namespace BELLAVIA.MethodManagement {
  public partial class MethodDialogs {
    public IMethodSet OpenMethodDialog(IntPtr parent, String path, String defaultName, String title, Boolean mustExist, SubmethodType submethodfilter) {
      // Both open overloads pass the same arguments in the same order, with SubmethodType.unknown
      // placed after the caller's filter.
      return MethodManagementHelper.OpenMethodDialog(path, defaultName, title, parent, mustExist, submethodfilter, SubmethodType.unknown, m_AlternateName, filterName);
    }
    public IMethodSet OpenMethodDialog(Form parent, String path, String defaultName, String title, Boolean mustExist, SubmethodType submethodfilter) {
      return MethodManagementHelper.OpenMethodDialog(path, defaultName, title, parent, mustExist, submethodfilter, SubmethodType.unknown, m_AlternateName, filterName);
    }
    public IMethodSet SaveMethodDialog(IntPtr parent, String path, String defaultName, String title, SubmethodType submethodfilter) {
      return MethodManagementHelper.SaveMethodDialog(path, defaultName, title, String.Empty, parent, submethodfilter, SubmethodType.unknown, this.SaveMode, false, m_AlternateName, filterName);
    }
    public IMethodSet SaveMethodDialog(Form parent, String path, String defaultName, String title, SubmethodType submethodfilter) {
      return MethodManagementHelper.SaveMethodDialog(path, defaultName, title, String.Empty, parent, submethodfilter, SubmethodType.unknown, this.SaveMode, false, m_AlternateName, filterName);
    }
    /// <summary>
    /// SubMethodDialogs hands its ShowReplaceEntireMethod on as the save mode.
    /// </summary>
    private Boolean SaveMode {
      get {
        SubMethodDialogs subMethodDialogs = this as SubMethodDialogs;
        return subMethodDialogs != null && subMethodDialogs.ShowReplaceEntireMethod;
      }
    }
  }
}
