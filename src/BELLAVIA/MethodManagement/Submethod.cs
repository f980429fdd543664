/*
 * Reads and changes one submethod's entry in its set's contents file, and reads or writes one of
 * its files. Every call loads the contents file afresh, so nothing cached stands in for what is on
 * disk. Changes to the entry go through MethodSetContents.Change and so honour the read-only flag.
 */
using System;
using System.IO;
using BELLAVIA.SUBMETHODS;

namespace BELLAVIA.MethodManagement {
  internal sealed partial class Submethod {
    /// <summary>
    /// Reads name, revision and file names afresh from the set's contents file.
    /// </summary>
    private void UpdateMetaData() {
      MethodSetContents.Entry entry = MethodSetContents.Load(m_Path).Get(m_Type, m_Path);
      m_Name = entry.Name;
      m_Revision = entry.Revision;
      m_Files = entry.Files;
    }
    private void Rename(String name) {
      if ((name == null)) {
        throw new ArgumentNullException("value");
      }
      // The cached name is set only after Change has saved, so a refused or failed rename leaves
      // m_Name unchanged.
      MethodSetContents.Change(m_Path, c => c.Get(m_Type, m_Path).Name = name);
      m_Name = name;
    }
    public void IncrementRevision() {
      // Only the contents file changes here; m_Revision takes the new value on the next
      // UpdateMetaData.
      MethodSetContents.Change(m_Path, c => c.Get(m_Type, m_Path).Revision++);
    }
  }
  internal sealed partial class SubmethodContent {
    /// <summary>
    /// The contents of the submethod file m_Name in the set's folder; the name must be one of the
    /// submethod's files.
    /// </summary>
    public Byte[] BinaryContents {
      get {
        String file = this.FilePath(MethodSetContents.Load(m_Path));
        if (!File.Exists(file)) {
          MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_NO_SUCH_CONTENT, m_Path);
        }
        try {
          return File.ReadAllBytes(file);
        }
        catch (Exception) {
          MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COULD_NOT_READ_FILE, m_Path);
        }
        return null;
      }
      set {
        if ((value == null)) {
          throw new ArgumentNullException("value");
        }
        // Unlike the getter, the setter does not require the file to exist: File.WriteAllBytes
        // creates a listed file that is missing and replaces one that is there. Read-only is
        // checked here directly because this write does not go through Change.
        MethodSetContents contents = MethodSetContents.Load(m_Path);
        if (contents.ReadOnly) {
          MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_WRITE_PROTECTED, m_Path);
        }
        String file = this.FilePath(contents);
        try {
          File.WriteAllBytes(file, value);
        }
        catch (Exception) {
          MethodManagementHelper.ThrowException(ErrorCode.SMERR_COULD_NOT_WRITE_FILE, m_Path);
        }
      }
    }
    private String FilePath(MethodSetContents contents) {
      if (!contents.Get(m_SubmethodType, m_Path).Files.Contains(m_Name)) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_REQUESTED_CONTENT_MISSING, m_Path);
      }
      return Path.Combine(m_Path, m_Name);
    }
  }
}
