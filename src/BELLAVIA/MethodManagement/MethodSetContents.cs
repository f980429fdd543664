/*
 * Keeps a method set's contents in an XML file in the set's folder and turns it into, and out of,
 * an in-memory list of submethod entries. Load reads and checks the file. Change is the only place
 * that writes it: it loads the file or starts empty, checks the read-only flag, applies the
 * caller's edit and writes the whole document anew. Find, Get and Replace work on the loaded list,
 * and Replace also deletes files from the folder, so an edit that must last runs inside a Change
 * callback. Every failure is reported through MethodManagementHelper.ThrowException with an error
 * code and the folder path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BELLAVIA.SUBMETHODS;

namespace BELLAVIA.MethodManagement {
  /// <summary>
  /// The contents file of a method set, in the set's folder beside the submethod files: comment,
  /// read-only and SOP flags, and each submethod's program ID, name, revision and file names.
  /// </summary>
  internal sealed class MethodSetContents {
    internal const string FileName = "contents.xml";
    internal string Comment = string.Empty;
    internal bool ReadOnly;
    internal bool Sop;
    internal readonly List<Entry> Entries = new List<Entry>();

    internal sealed class Entry {
      internal SubmethodType Type;
      internal string Name;
      internal int Revision = 1;
      internal List<string> Files = new List<string>();
    }

    internal static bool Exists(string path) {
      return File.Exists(System.IO.Path.Combine(path, FileName));
    }
    /// <summary>
    /// Any exception while parsing is reported as could-not-read-contents rather than passed on.
    /// This includes a missing comment element, or a readonly, sop or revision value that
    /// XmlConvert cannot parse.
    /// </summary>
    internal static MethodSetContents Load(string path) {
      if (!Exists(path)) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COMPLETELY_MISSING, path);
      }
      MethodSetContents contents = new MethodSetContents();
      try {
        XmlDocument document = new XmlDocument();
        document.Load(System.IO.Path.Combine(path, FileName));
        XmlElement root = document.DocumentElement;
        contents.Comment = root["comment"].InnerText;
        contents.ReadOnly = XmlConvert.ToBoolean(root.GetAttribute("readonly"));
        contents.Sop = XmlConvert.ToBoolean(root.GetAttribute("sop"));
        // GetElementsByTagName finds submethod elements at any depth below the root, in document
        // order, and each file element inside one becomes a file name in that order.
        foreach (XmlElement element in root.GetElementsByTagName("submethod")) {
          Entry entry = new Entry { Type = MethodManagementHelper.GetProgramType(element.GetAttribute("programID")), Name = element.GetAttribute("name"), Revision = XmlConvert.ToInt32(element.GetAttribute("revision")) };
          foreach (XmlElement file in element.GetElementsByTagName("file")) {
            entry.Files.Add(file.InnerText);
          }
          contents.Entries.Add(entry);
        }
      }
      catch (Exception) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COULD_NOT_READ_CONTENTS_FILE, path);
      }
      // Each entry's type is counted against the whole list, so two entries with the same program
      // type make the set corrupt. The check runs after the try block, so the catch above does not
      // turn it into a read error.
      foreach (Entry entry in contents.Entries) {
        if (contents.Entries.FindAll(e => e.Type == entry.Type).Count > 1) {
          MethodManagementHelper.ThrowException(ErrorCode.SMERR_CORRUPT_PROGRAMID_NOT_UNIQUE, path);
        }
      }
      return contents;
    }
    /// <summary>
    /// Loads the set (a new one where none is yet), refuses a read-only set unless the change is
    /// to the read-only flag itself, makes the change and saves.
    /// </summary>
    internal static void Change(string path, Action<MethodSetContents> change, bool evenIfReadOnly = false) {
      // A folder with no contents file starts from an empty, writable set, so the first Change on
      // a new folder creates the file.
      MethodSetContents contents = Exists(path) ? Load(path) : new MethodSetContents();
      // The flag is tested before the edit runs, so with evenIfReadOnly a caller can clear the
      // flag of a read-only set.
      if (contents.ReadOnly && !evenIfReadOnly) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_WRITE_PROTECTED, path);
      }
      try {
        Directory.CreateDirectory(path);
      }
      catch (Exception) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COULD_NOT_CREATE, path);
      }
      // If the edit throws, for instance through Get on a missing type, nothing is saved and the
      // file on disk stays as it was, although the folder may already exist.
      change(contents);
      // The document is built from scratch, so anything in the old file that Load does not read is
      // dropped on save.
      XmlDocument document = new XmlDocument();
      XmlElement root = document.CreateElement("method");
      root.SetAttribute("readonly", XmlConvert.ToString(contents.ReadOnly));
      root.SetAttribute("sop", XmlConvert.ToString(contents.Sop));
      root.AppendChild(document.CreateElement("comment")).InnerText = contents.Comment;
      foreach (Entry entry in contents.Entries) {
        XmlElement element = document.CreateElement("submethod");
        element.SetAttribute("programID", entry.Type.ToString());
        element.SetAttribute("name", entry.Name);
        element.SetAttribute("revision", XmlConvert.ToString(entry.Revision));
        foreach (string file in entry.Files) {
          element.AppendChild(document.CreateElement("file")).InnerText = file;
        }
        root.AppendChild(element);
      }
      document.AppendChild(root);
      try {
        document.Save(System.IO.Path.Combine(path, FileName));
      }
      catch (Exception) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COULD_NOT_SAVE_CONTENTS_FILE, path);
      }
    }
    internal Entry Find(SubmethodType type) {
      return Entries.Find(e => e.Type == type);
    }
    internal Entry Get(SubmethodType type, string path) {
      Entry entry = Find(type);
      if (entry == null) {
        MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_NO_SUCH_SUBMETHOD, path);
      }
      return entry;
    }
    /// <summary>
    /// Puts entry in place of the submethod of that type (removes it when entry is null) and
    /// deletes the old files that no submethod lists any more.
    /// </summary>
    internal void Replace(SubmethodType type, Entry entry, string path) {
      // Example: the old entry lists a.bin and b.bin and the new entry lists b.bin. The old entry
      // goes, the new one is appended at the end, and only a.bin is deleted, because b.bin is
      // still listed. When entry is null, the type is removed along with every file of it that no
      // other entry lists.
      Entry old = Find(type);
      Entries.Remove(old);
      if (entry != null) {
        Entries.Add(entry);
      }
      foreach (string file in old == null ? new List<string>() : old.Files) {
        if (Entries.Exists(e => e.Files.Contains(file))) {
          continue;
        }
        try {
          File.Delete(System.IO.Path.Combine(path, file));
        }
        catch (Exception) {
          MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_COULD_NOT_DELETE_FILE, path);
        }
      }
    }
  }
}
