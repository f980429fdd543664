// Stand-in for the native (MFC) open and save method dialogs: a plain Windows Forms dialog, owned
// by the caller's window, that lists the method sets in a folder which pass the filter and returns
// the chosen method path, or null on cancel.
using System;
using System.IO;
using System.Windows.Forms;

namespace BELLAVIA.MethodManagement {
  internal static class NativeMethodDialog {
    internal static unsafe string Show(CWnd* parent, string title, string folder, string defaultName, string filterText, bool mustExist, Predicate<string> filter) {
      folder = folder ?? string.Empty;
      using (Form form = new Form()) {
        ListBox methods = new ListBox { Dock = DockStyle.Fill };
        TextBox name = new TextBox { Dock = DockStyle.Bottom, Text = defaultName };
        Button ok = new Button { Dock = DockStyle.Bottom, Text = "OK", DialogResult = DialogResult.OK };
        Button cancel = new Button { Dock = DockStyle.Bottom, Text = "Cancel", DialogResult = DialogResult.Cancel };
        form.Controls.AddRange(new Control[] { methods, new Label { Dock = DockStyle.Top, Text = filterText }, name, ok, cancel });
        form.Text = title;
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        if (Directory.Exists(folder)) {
          foreach (string path in Directory.GetDirectories(folder)) {
            if (MethodSet.MethodSetExists(path) && filter(path)) methods.Items.Add(Path.GetFileName(path));
          }
        }
        methods.SelectedIndexChanged += delegate { name.Text = (string) methods.SelectedItem; };
        // OK keeps the dialog open while no name is given, or the method must exist and does not.
        form.FormClosing += delegate (object sender, FormClosingEventArgs e) {
          e.Cancel = form.DialogResult == DialogResult.OK && (string.IsNullOrEmpty(name.Text) || mustExist && !MethodSet.MethodSetExists(Path.Combine(folder, name.Text)));
        };
        IWin32Window owner = parent == null ? null : Control.FromHandle(parent->m_hWnd);
        return form.ShowDialog(owner) == DialogResult.OK ? Path.Combine(folder, name.Text) : null;
      }
    }
  }
}
