using System;
using System.Collections.Generic;
using System.IO;
using BELLAVIA.SUBMETHODS;

namespace BELLAVIA.MethodManagement {
  public sealed partial class MethodSet {
    public String Comment {
      get {
        return MethodSetContents.Load(m_Path).Comment;
      }
      set {
        if ((value == null)) {
          throw new ArgumentNullException("value");
        }
        MethodSetContents.Change(m_Path, c => c.Comment = value);
      }
    }
    public Boolean IsReadOnly {
      get {
        return MethodSetContents.Load(m_Path).ReadOnly;
      }
      set {
        MethodSetContents.Change(m_Path, c => c.ReadOnly = value, true);
      }
    }
    public Boolean IsSOP {
      get {
        return MethodSetContents.Load(m_Path).Sop;
      }
      set {
        MethodSetContents.Change(m_Path, c => c.Sop = value);
      }
    }
    public IDictionary<SubmethodType, ISubmethod> GetSubMethods() {
      Dictionary<SubmethodType, ISubmethod> submethods = new Dictionary<SubmethodType, ISubmethod>();
      foreach (MethodSetContents.Entry entry in MethodSetContents.Load(m_Path).Entries) {
        submethods.Add(entry.Type, new Submethod(m_Path, entry.Type));
      }
      return submethods;
    }
    /// <summary>
    /// The submethod of that type, or null when the set holds none.
    /// </summary>
    private ISubmethod GetSubmethod(SubmethodType type) {
      return MethodSetContents.Load(m_Path).Find(type) == null ? null : new Submethod(m_Path, type);
    }
    public void DeleteSubmethod(SubmethodType type) {
      MethodSetContents.Change(m_Path, c => {
        c.Get(type, m_Path);
        c.Replace(type, null, m_Path);
      });
    }
    public ISubmethod AddSubmethod(SubmethodType ntype, String name, IDictionary<String, ISubmethodBlob> contents) {
      if ((contents == null)) {
        throw new ArgumentNullException("contents");
      }
      ISubmethod submethod = this.AddSubmethodMetaData(ntype, name, new List<String>(contents.Keys), true);
      foreach (KeyValuePair<String, ISubmethodBlob> content in contents) {
        submethod[content.Key].BinaryContents = content.Value.BinaryContents;
      }
      return submethod;
    }
    /// <summary>
    /// Records the submethod in place of any of that type. With createFiles, listed files that
    /// are not yet in the folder are created empty, so the new submethod is whole.
    /// </summary>
    private ISubmethod AddSubmethodMetaData(SubmethodType type, String name, IList<String> fileNames, Boolean createFiles) {
      if ((fileNames == null)) {
        throw new ArgumentNullException("fileNames");
      }
      if ((name == null)) {
        throw new ArgumentNullException("name");
      }
      MethodSetContents.Change(m_Path, c => {
        if (createFiles) {
          foreach (String file in fileNames) {
            try {
              if (!File.Exists(System.IO.Path.Combine(m_Path, file))) {
                File.WriteAllBytes(System.IO.Path.Combine(m_Path, file), new Byte[0]);
              }
            }
            catch (Exception) {
              MethodManagementHelper.ThrowException(ErrorCode.SMERR_COULD_NOT_WRITE_FILE, m_Path);
            }
          }
        }
        c.Replace(type, new MethodSetContents.Entry { Type = type, Name = name, Files = new List<String>(fileNames) }, m_Path);
      });
      return new Submethod(m_Path, type);
    }
    /// <summary>
    /// Copies the submethod of that type, with its files, from the source set into the
    /// destination set, in place of any of that type there.
    /// </summary>
    private void CopySubMethodToSupermethod(SubmethodType type, String source, String destination) {
      MethodSetContents.Entry entry = MethodSetContents.Load(source).Get(type, source);
      MethodSetContents.Change(destination, c => {
        foreach (String file in entry.Files) {
          try {
            File.Copy(System.IO.Path.Combine(source, file), System.IO.Path.Combine(destination, file), true);
          }
          catch (Exception) {
            MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COULD_NOT_COPY_FILES, destination);
          }
        }
        c.Replace(type, entry, destination);
      });
    }
    /// <summary>
    /// True when the contents file cannot be read or a listed file is missing, and for a set that
    /// does not exist.
    /// </summary>
    internal static Boolean MethodSetHasErrors(String path) {
      try {
        foreach (MethodSetContents.Entry entry in MethodSetContents.Load(path).Entries) {
          if (!entry.Files.TrueForAll(file => File.Exists(System.IO.Path.Combine(path, file)))) {
            return true;
          }
        }
        return false;
      }
      catch (MethodManagementException) {
        return true;
      }
    }
    /// <summary>
    /// Copies the folder of the source set, contents file and submethod files, to a destination
    /// where no set is yet.
    /// </summary>
    internal static void CopyCompleteMethodSet(String source, String destination) {
      if (!MethodSetExists(source)) {
        throw new MethodCopyException(MethodManagementHelper.GetErrorString(ErrorCode.SMERR_METHOD_SOURCE_DESTINATION_EQUAL), source, destination);
      }
      if (MethodSetExists(destination)) {
        throw new MethodCopyException(MethodManagementHelper.GetErrorString(ErrorCode.SMERR_METHOD_ALREADY_EXISTED_BUT_MUST_NOT_EXIST), source, destination);
      }
      try {
        Directory.CreateDirectory(destination);
        foreach (String file in Directory.GetFiles(source)) {
          File.Copy(file, System.IO.Path.Combine(destination, System.IO.Path.GetFileName(file)), true);
        }
      }
      catch (Exception inner) {
        throw new MethodCopyException(MethodManagementHelper.GetErrorString(ErrorCode.SMERR_METHOD_COULD_NOT_COPY_FILES), source, destination, inner);
      }
    }
    public static Boolean MethodSetExists(String path) {
      return MethodSetContents.Exists(path);
    }
  }
}
