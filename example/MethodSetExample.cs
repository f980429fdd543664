using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BELLAVIA.MethodManagement;

namespace BellaVia.Example {
  /// <summary>
  /// Method sets as a caller uses them: a set with a submethod from files, a file read back as
  /// text, and, with a display, the open method dialog over a Form (closed again by a timer).
  /// </summary>
  internal static class MethodSetExample {
    internal static void Run(string workDir) {
      IMethodSet set = MethodSet.OpenOrCreateMethodSet(Path.Combine(workDir, "Example.m"));
      set.Comment = "example method";
      string file = Path.Combine(workDir, "acquisition.par");
      File.WriteAllText(file, "laser=40%");
      ISubmethod submethod = set.AddSubmethod(SubmethodType.FlexControlMs, "Linear positive", new List<string> { file });
      Console.WriteLine("method set {0}: submethod '{1}' revision {2}, {3} = {4}", set.Name, submethod.Name, submethod.Revision, submethod.Files[0], submethod["acquisition.par"].StringContents);
      if (Environment.GetEnvironmentVariable("DISPLAY") == null) {
        return;
      }
      using (Form owner = new Form()) {
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += delegate {
          foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) {
            timer.Dispose();
            dialog.DialogResult = DialogResult.OK;
          }
        };
        timer.Start();
        IMethodSet chosen = new MethodDialogs().OpenMethodDialog(owner, workDir, "Example.m", "Open method", true, SubmethodType.FlexControlMs);
        Console.WriteLine("method dialog chose {0}", chosen == null ? "nothing" : chosen.Name);
      }
    }
  }
}
