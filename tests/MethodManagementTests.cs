/*
 * xUnit tests that drive method-set management end to end on real files. Each test gets a fresh
 * temporary directory from the constructor, builds sets and source files in it through NewSet and
 * NewFile, and Dispose removes it all afterwards. The tests cover opening, creating and copying
 * sets; comments and flags that persist; submethods built from files, blobs or metadata; contents
 * read as bytes and text; error codes turned into exceptions; modal dialogs closed by a timer;
 * user-management events; and refusals for read-only, missing, copied-over or corrupt sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BELLAVIA.MethodManagement;
using BELLAVIA.SUBMETHODS;
using Xunit;

namespace BellaVia.Tests {
  public class MethodManagementTests : IDisposable {
    /// <summary>
    /// The "N" format gives 32 hex digits with no dashes. xUnit creates a new class instance for
    /// each test, so no two tests share a directory.
    /// </summary>
    private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "mm" + Guid.NewGuid().ToString("N"));

    public MethodManagementTests() {
      Directory.CreateDirectory(m_Dir);
    }
    public void Dispose() {
      // Recursive delete is needed because the directory still holds the sets and files the test
      // wrote; a non-recursive delete would throw on a non-empty directory.
      Directory.Delete(m_Dir, true);
    }
    private IMethodSet NewSet(string name) {
      return MethodSet.OpenOrCreateMethodSet(Path.Combine(m_Dir, name));
    }
    private string NewFile(string name, string text) {
      string file = Path.Combine(m_Dir, name);
      File.WriteAllText(file, text);
      return file;
    }

    [Fact]
    public void Job16_OpenCreateTestAndCopySets() {
      string path = Path.Combine(m_Dir, "A.m");
      Assert.False(MethodSet.MethodSetExists(path));
      // OpenExistingMethodSet refuses a path that is not there, while OpenOrCreateMethodSet on the
      // next line creates it.
      Assert.Throws<MethodManagementException>(() => MethodSet.OpenExistingMethodSet(path));
      MethodSet.OpenOrCreateMethodSet(path).Comment = "kept";
      // A second open reads the comment back, so the setter must have stored it in the set rather
      // than only on the object.
      Assert.Equal("kept", MethodSet.OpenOrCreateMethodSet(path).Comment);
      MethodSet.Copy(path, Path.Combine(m_Dir, "B.m"));
      Assert.Equal("kept", MethodSet.OpenExistingMethodSet(Path.Combine(m_Dir, "B.m")).Comment);
      Assert.Equal("kept", MethodSet.OpenMethodSet(path).Comment);
    }

    [Fact]
    public void Job17_CommentFlagsNamePathAndErrors() {
      IMethodSet set = NewSet("Run1.m");
      // The embedded newline checks that a multi-line comment comes back unchanged.
      set.Comment = "line1\nline2";
      set.IsSOP = true;
      set.IsReadOnly = true;
      IMethodSet again = MethodSet.OpenExistingMethodSet(set.Path);
      Assert.Equal("line1\nline2", again.Comment);
      Assert.True(again.IsSOP && again.IsReadOnly);
      // Name drops the extension: "Run1.m" gives "Run1", while Path keeps the full combined path.
      Assert.Equal("Run1", again.Name);
      Assert.Equal(Path.Combine(m_Dir, "Run1.m"), again.Path);
      Assert.False(again.HasErrors);
    }

    [Fact]
    public void Job18_Submethods() {
      IMethodSet set = NewSet("S.m");
      // The source is a full temp path, but Files lists only "a.par", the name inside the set.
      ISubmethod fromFiles = set.AddSubmethod(SubmethodType.FlexControlMs, "ms", new List<string> { NewFile("a.par", "A") });
      set.AddSubmethod(SubmethodType.HyStar, "blob", new Dictionary<string, ISubmethodBlob> { { "h.txt", new SubmethodBlob(new byte[] { 7 }) } });
      set.AddSubmethodMetaData(SubmethodType.QA, "meta", new List<string> { "q.txt" });
      Assert.Equal(new[] { "a.par" }, fromFiles.Files);
      Assert.Equal(new byte[] { 7 }, set[SubmethodType.HyStar]["h.txt"].BinaryContents);
      // The metadata submethod names q.txt but nothing has been written to it, so its contents
      // read back as an empty array.
      Assert.Empty(set[SubmethodType.QA][0].BinaryContents);
      IMethodSet other = NewSet("T.m");
      // Assigning a submethod from another set copies its files, so "A" is read from T.m's own
      // copy.
      other[SubmethodType.FlexControlMs] = fromFiles;
      Assert.Equal("A", other[SubmethodType.FlexControlMs]["a.par"].StringContents);
      fromFiles.Name = "renamed";
      fromFiles.IncrementRevision();
      Assert.Equal("renamed", set[SubmethodType.FlexControlMs].Name);
      // The test expects revision 2 after a single IncrementRevision on a freshly added submethod.
      Assert.Equal(2, set[SubmethodType.FlexControlMs].Revision);
      set.DeleteSubmethod(SubmethodType.FlexControlMs);
      Assert.False(File.Exists(Path.Combine(set.Path, "a.par")));
      // Sorting the keys makes the joined string independent of the dictionary's order.
      Assert.Equal("HyStar QA", string.Join(" ", set.GetSubMethods().Keys.OrderBy(t => t)));
      Assert.False(set.HasErrors);
    }

    [Fact]
    public void Job19_ContentsAsBytesAndText() {
      IMethodSet set = NewSet("C.m");
      ISubmethod submethod = set.AddSubmethodMetaData(SubmethodType.Esquire, "e", new List<string> { "e.txt" });
      // StringContents is written as UTF-8: ü becomes C3 BC and ß becomes C3 9F, so five
      // characters become seven bytes.
      submethod["e.txt"].StringContents = "Grüße";
      Assert.Equal(new byte[] { 0x47, 0x72, 0xC3, 0xBC, 0xC3, 0x9F, 0x65 }, File.ReadAllBytes(Path.Combine(set.Path, "e.txt")));
      submethod["e.txt"].BinaryContents = new byte[] { 0x6F, 0x6B };
      // ToString decodes the stored bytes as text, so 6F 6B reads back as "ok".
      Assert.Equal("ok", set[SubmethodType.Esquire][0].ToString());
      // Reading a file name the submethod does not list throws instead of returning empty
      // contents.
      Assert.Throws<MethodManagementException>(() => submethod["other.txt"].BinaryContents);
    }

    [Fact]
    public void Job20_ErrorCodesBecomeExceptions() {
      // The error code picks the exception subclass, and the path argument ends up in
      // MethodSetPath.
      MethodIsReadonlyException readOnly = Assert.Throws<MethodIsReadonlyException>(() => MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_NOT_WRITEABLE, "p"));
      Assert.Equal("the destination method is not writable", readOnly.Message);
      Assert.Equal("p", readOnly.MethodSetPath);
      Assert.Throws<MethodIsLockedException>(() => MethodManagementHelper.ThrowException(ErrorCode.SMERR_METHOD_LOCKED));
      // A code with no dedicated subclass yields the base exception, carrying that code's error
      // text as its message.
      MethodManagementException general = Assert.Throws<MethodManagementException>(() => MethodManagementHelper.ThrowException(ErrorCode.SMERR_NO_FILE));
      Assert.Equal("Submethod has no file", general.Message);
    }

    [Fact]
    public void Job21_MethodDialogs() {
      NewSet("Open.m").AddSubmethod(SubmethodType.FlexControlMs, "fc");
      using (Form owner = new Form()) {
        // The closer is armed before each modal call because the call blocks; the timer's ticks
        // run while the dialog pumps messages.
        CloseDialog(DialogResult.OK, null);
        Assert.Equal("Open", new MethodDialogs().OpenMethodDialog(owner, m_Dir, "Open.m", "Open", true, SubmethodType.FlexControlMs).Name);
        // "New.m" is not in the list, so it is typed into the text box and saving creates that
        // set.
        CloseDialog(DialogResult.OK, "New.m");
        Assert.True(MethodSet.MethodSetExists(new SubMethodDialogs { ShowReplaceEntireMethod = true }.SaveMethodDialog(owner.Handle, m_Dir, "", "Save").Path));
        CloseDialog(DialogResult.OK, "Open.m");
        Assert.Equal("Open", MaldiMethodManagement.OpenMethod(m_Dir, "", "Maldi", true, MALDIMethodFilterType.FlexControlAny, owner).Name);
        // A cancelled dialog makes the adapter return null.
        CloseDialog(DialogResult.Cancel, null);
#pragma warning disable 618
        Assert.Null(BELLAVIA.MethodManagement.MfcHost.MfcAppAdapter.CreateInstance(owner).OpenMethodDialog(owner.Handle, m_Dir, "Open.m", "Open", true, SubmethodType.unknown));
#pragma warning restore 618
      }
    }

    /// <summary>
    /// Once the next modal dialog is open, picks the method (from the list where it is listed) and
    /// closes the dialog; a dialog that stays open is cancelled.
    /// </summary>
    private static void CloseDialog(DialogResult result, string pick) {
      // A Windows Forms timer ticks on the UI thread, the only thread that may touch the dialog's
      // controls.
      Timer timer = new Timer { Interval = 50 };
      Form dialog = null;
      timer.Tick += delegate {
        // Second phase: a dialog that is still visible after its result was set gets cancelled;
        // once it is hidden the timer disposes itself and stops ticking.
        if (dialog != null) {
          if (dialog.Visible) dialog.DialogResult = DialogResult.Cancel;
          else timer.Dispose();
          return;
        }
        // The first modal form that is open is taken as the dialog under test; until one appears,
        // each tick does nothing.
        dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
        if (dialog == null) return;
        // Single fails the test if the dialog has no list box or more than one.
        ListBox methods = dialog.Controls.OfType<ListBox>().Single();
        // A name already listed is selected; any other name is typed as a new name.
        if (pick != null && methods.Items.Contains(pick)) methods.SelectedItem = pick;
        else if (pick != null) dialog.Controls.OfType<TextBox>().Single().Text = pick;
        dialog.DialogResult = result;
      };
      timer.Start();
    }

    [Fact]
    public void Job22_UserManagementEvents() {
      UserManagement.SetApplicationNameForUserManagement("Tests");
      UserManagement users = UserManagement.Instance;
      Assert.Same(users, UserManagement.Instance);
      Assert.Equal("Tests", UnmanagedUserManagement.ApplicationName);
      List<string> seen = new List<string>();
      EventHandler onLock = (s, e) => seen.Add("lock");
      EventHandler onUnlock = (s, e) => seen.Add("unlock");
      EventHandler<UserChangedEventArgs> onUser = (s, e) => seen.Add(e.UserName);
      users.LockApplication += onLock;
      users.UnLockApplication += onUnlock;
      users.NewUserLoggedIn += onUser;
      // The calls made through UnmanagedUserManagement must reach the managed events in the same
      // order: lock, login, unlock.
      UnmanagedUserManagement.Lock();
      UnmanagedUserManagement.LogIn("anna");
      UnmanagedUserManagement.Unlock();
      // Handlers are removed because UserManagement.Instance is shared and would keep them for
      // later tests.
      users.LockApplication -= onLock;
      users.UnLockApplication -= onUnlock;
      users.NewUserLoggedIn -= onUser;
      Assert.Equal(new[] { "lock", "anna", "unlock" }, seen);
    }

    [Fact]
    public void ReadOnlySetRefusesChanges() {
      IMethodSet set = NewSet("R.m");
      ISubmethod submethod = set.AddSubmethodMetaData(SubmethodType.QA, "q", new List<string> { "q.txt" });
      set.IsReadOnly = true;
      // The read-only flag blocks changes to the set and also to its submethods and their
      // contents.
      Assert.Throws<MethodIsReadonlyException>(() => set.Comment = "x");
      Assert.Throws<MethodIsReadonlyException>(() => set.DeleteSubmethod(SubmethodType.QA));
      Assert.Throws<MethodIsReadonlyException>(() => submethod.IncrementRevision());
      Assert.Throws<MethodIsReadonlyException>(() => submethod["q.txt"].StringContents = "x");
      // Clearing the flag makes the same set writable again.
      set.IsReadOnly = false;
      set.Comment = "x";
    }

    [Fact]
    public void MissingSubmethod() {
      IMethodSet set = NewSet("M.m");
      // The indexer returns null for an absent type, but deleting that type throws.
      Assert.Null(set[SubmethodType.Apex]);
      Assert.Throws<MethodManagementException>(() => set.DeleteSubmethod(SubmethodType.Apex));
      ISubmethod submethod = set.AddSubmethod(SubmethodType.Apex, "a");
      set.DeleteSubmethod(SubmethodType.Apex);
      // A submethod reference kept after its deletion throws with the no-such-submethod message.
      Assert.Equal(MethodManagementHelper.GetErrorString(ErrorCode.SMERR_METHOD_NO_SUCH_SUBMETHOD), Assert.Throws<MethodManagementException>(() => submethod.Name).Message);
    }

    [Fact]
    public void CopyOntoExistingSetIsRefused() {
      NewSet("From.m");
      NewSet("To.m").Comment = "mine";
      // The copy is refused and the error names the destination, which keeps its own comment.
      MethodCopyException error = Assert.Throws<MethodCopyException>(() => MethodSet.Copy(Path.Combine(m_Dir, "From.m"), Path.Combine(m_Dir, "To.m")));
      Assert.Equal(Path.Combine(m_Dir, "To.m"), error.DestinationMethod);
      Assert.Equal("mine", MethodSet.OpenExistingMethodSet(Path.Combine(m_Dir, "To.m")).Comment);
    }

    [Fact]
    public void CorruptContentsFileHasErrors() {
      IMethodSet set = NewSet("X.m");
      set.AddSubmethodMetaData(SubmethodType.QA, "q", new List<string> { "q.txt" });
      // Removing a listed file is enough to set HasErrors; a truncated contents file also sets it,
      // and then listing submethods throws.
      File.Delete(Path.Combine(set.Path, "q.txt"));
      Assert.True(set.HasErrors);
      File.WriteAllText(Path.Combine(set.Path, MethodSetContents.FileName), "<method");
      Assert.True(set.HasErrors);
      Assert.Throws<MethodManagementException>(() => set.GetSubMethods());
    }
  }
}
