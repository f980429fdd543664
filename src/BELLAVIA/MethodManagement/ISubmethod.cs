/*
 * Defines the identifiers and contracts for submethods: a bit-flag enum for filtering MALDI
 * methods and a numeric code for each submethod type. A submethod exposes its type, name, path,
 * file list and revision counter, plus blobs looked up by identifier or position. A blob gives its
 * contents as bytes or as text.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;


namespace BELLAVIA.MethodManagement
{
    /// <summary>
    /// Composite members are ORs of single bits: FlexControlAny is 0x0100 | 0x0400 = 0x0500,
    /// AutoXecuteAny is 0x1 | 0x2 | 0x4 = 0x7, and FlexAnalysisAny, 0xF0, covers bits 0x10 to 0x80.
    /// </summary>
    public enum MALDIMethodFilterType
    {
        MALDIAny = 0xFFFF,
        FlexControlAny = FlexControlMs | FlexControlMsMs,
        FlexControlMsMs = 0x0400,
        FlexControlMs = 0x0100,
        FlexAnalysisAny = 0xF0,
        FlexAnalysisFastP = 0x0080,
        FlexAnalysisMsMs = 0x0040,
        FlexAnalysisMsCal = 0x0020,
        FlexAnalysisMs = 0x0010,
        AutoXecuteAny = AutoXecuteMs | AutoXecuteMsCal | AutoXecuteMsMs,
        AutoXecuteMsMs = 0x0004,
        AutoXecuteMsCal = 0x0002,
        AutoXecuteMs = 0x0001,
        /// <summary>
        /// These two lie above 0xFFFF, so MALDIAny does not include them.
        /// </summary>
        FCAX_MS = 0x00010000,
        FCAX_MS_MSMS = 0x00040000,
        None = 0
    }
    /// <summary>
    /// Codes run from unknown at 0 up to WarpLC at 0x1C with no gaps.
    /// </summary>
    public enum SubmethodType
    { 
        WarpLC = 0x0000001C,
        RetentionTimeMassList = 0x0000001B,
        FlexControlMsMs = 0x0000001A,
        FlexControlMs = 0x00000019,
        FlexAnalysisFastPaste = 0x00000018,
        FlexAnalysisMsMs = 0x00000017,
        FlexAnalysisMsCalibration = 0x00000016,
        FlexAnalysisMs = 0x00000015,
        AutoXecuteMsCalibration = 0x00000014,
        MicroTofQMaxControl = 0x00000013,
        AutoXecuteMsMs = 0x00000012,
        AutoXecuteMs = 0x00000011,
        Chemstation = 0x00000010,
        CompassApex = 0x0000000F,
        MetaboDetect = 0x0000000E,
        BiotoolsMSMS = 0x0000000D,
        Biotools = 0x0000000C,
        BioTof = 0x0000000B,
        Apex = 0x0000000A,
        microTOFQ = 0x00000009,
        microTOF = 0x00000008,
        Autosampler = 0x00000007,
        Switchos = 0x00000006,
        Fraction = 0x00000005,
        QA = 0x00000004,
        DataAnalysis = 0x00000003,
        Esquire = 0x00000002,
        HyStar = 0x00000001,
        unknown = 0x00000000
    };

    public interface ISubmethod
    {
        SubmethodType Type { get; }

        string Name { get; set; }

        string Path { get; }

        ReadOnlyCollection<string> Files { get; }

        ISubmethodBlob this[string identifier] { get; }

        ISubmethodBlob this[int index] { get; }

        void IncrementRevision();

        int Revision { get; }



    }

    public interface ISubmethodBlob
    {
        byte[] BinaryContents { get; set; }
        string StringContents{ get; set; }
    }

}
