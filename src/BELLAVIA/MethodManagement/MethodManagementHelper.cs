using System;
using System.Collections.Generic;

namespace BELLAVIA.MethodManagement {
  internal static partial class MethodManagementHelper {
    /// <summary>
    /// A submethod's program ID, as the contents file records it, is the name of its type.
    /// </summary>
    private static void CreateProgramIDDictionary() {
      m_ProgramIDTypeDictionary = new Dictionary<String, SubmethodType>();
      foreach (SubmethodType type in Enum.GetValues(typeof(SubmethodType))) {
        m_ProgramIDTypeDictionary.Add(type.ToString(), type);
      }
    }
    internal static unsafe IMethodSet OpenMethodDialog(String path, String defaultName, String title, CWnd* parent, Boolean mustExist, SubmethodType submethodfilter, SubmethodType openingProgramID, IDictionary<SubmethodType, String> alternateNames, String filterName) {
      String chosen = NativeMethodDialog.Show(parent, title, path, defaultName, FilterText(submethodfilter, alternateNames, filterName), mustExist, p => Holds(p, submethodfilter));
      return ToMethodSet(chosen, mustExist);
    }
    internal static unsafe IMethodSet SaveMethodDialog(String path, String defaultName, String title, String submethodDefaultname, CWnd* parent, SubmethodType submethodfilter, SubmethodType openingProgramID, Boolean savemode, Boolean hideMethodPartName, IDictionary<SubmethodType, String> alternateNames, String filterName) {
      String chosen = NativeMethodDialog.Show(parent, title, path, defaultName, FilterText(submethodfilter, alternateNames, filterName), false, p => Holds(p, submethodfilter));
      return ToMethodSet(chosen, false);
    }
    /// <summary>
    /// The chosen path as a method set: null on cancel, an existing set where it must exist, else
    /// a set that is created when missing.
    /// </summary>
    internal static IMethodSet ToMethodSet(String chosen, Boolean mustExist) {
      if ((chosen == null)) {
        return null;
      }
      return mustExist ? MethodSet.OpenExistingMethodSet(chosen) : MethodSet.OpenOrCreateMethodSet(chosen);
    }
    private static String FilterText(SubmethodType submethodfilter, IDictionary<SubmethodType, String> alternateNames, String filterName) {
      String name;
      if ((filterName != null)) {
        return filterName;
      }
      return (alternateNames != null && alternateNames.TryGetValue(submethodfilter, out name)) ? name : submethodfilter.ToString();
    }
    /// <summary>
    /// True for a set that holds a submethod of each type (unknown asks for none); a set that
    /// cannot be read holds none.
    /// </summary>
    internal static Boolean Holds(String path, params SubmethodType[] types) {
      try {
        IDictionary<SubmethodType, ISubmethod> submethods = new MethodSet(path).GetSubMethods();
        return Array.TrueForAll(types, type => type == SubmethodType.unknown || submethods.ContainsKey(type));
      }
      catch (MethodManagementException) {
        return false;
      }
    }
  }
  internal static partial class MaldiMethodManagement {
    /// <summary>
    /// The submethods a set must hold to pass each filter flag.
    /// </summary>
    private static readonly Dictionary<MALDIMethodFilterType, SubmethodType[]> m_FilterTypes = new Dictionary<MALDIMethodFilterType, SubmethodType[]> {
      { MALDIMethodFilterType.FlexControlMs, new[] { SubmethodType.FlexControlMs } },
      { MALDIMethodFilterType.FlexControlMsMs, new[] { SubmethodType.FlexControlMsMs } },
      { MALDIMethodFilterType.FlexAnalysisMs, new[] { SubmethodType.FlexAnalysisMs } },
      { MALDIMethodFilterType.FlexAnalysisMsCal, new[] { SubmethodType.FlexAnalysisMsCalibration } },
      { MALDIMethodFilterType.FlexAnalysisMsMs, new[] { SubmethodType.FlexAnalysisMsMs } },
      { MALDIMethodFilterType.FlexAnalysisFastP, new[] { SubmethodType.FlexAnalysisFastPaste } },
      { MALDIMethodFilterType.AutoXecuteMs, new[] { SubmethodType.AutoXecuteMs } },
      { MALDIMethodFilterType.AutoXecuteMsCal, new[] { SubmethodType.AutoXecuteMsCalibration } },
      { MALDIMethodFilterType.AutoXecuteMsMs, new[] { SubmethodType.AutoXecuteMsMs } },
      { MALDIMethodFilterType.FCAX_MS, new[] { SubmethodType.FlexControlMs, SubmethodType.AutoXecuteMs } },
      { MALDIMethodFilterType.FCAX_MS_MSMS, new[] { SubmethodType.FlexControlMs, SubmethodType.FlexControlMsMs, SubmethodType.AutoXecuteMs, SubmethodType.AutoXecuteMsMs } }
    };
    /// <summary>
    /// Lists the sets that pass any flag of type (all sets for None).
    /// </summary>
    public static unsafe IMethodSet OpenMethod(String path, String defaultName, String title, Boolean mustExist, MALDIMethodFilterType type, CWnd* parent) {
      String chosen = NativeMethodDialog.Show(parent, title, path, defaultName, type.ToString(), mustExist, p => {
        foreach (KeyValuePair<MALDIMethodFilterType, SubmethodType[]> filter in m_FilterTypes) {
          if ((type & filter.Key) == filter.Key && MethodManagementHelper.Holds(p, filter.Value)) {
            return true;
          }
        }
        return type == MALDIMethodFilterType.None;
      });
      return MethodManagementHelper.ToMethodSet(chosen, mustExist);
    }
  }
}
