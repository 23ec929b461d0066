/*
 * Holds the name tables for moving code from the CalroRenamics ActiveReports namespaces to
 * GrapeCity ones, and rewrites source text. ModifyFile reads a whole file, passes it to the VB or
 * C# rewriter chosen by file extension, and writes the result back in place. ProcessCode and
 * ProcessVbCode do the same on strings without touching disk. MapNamespace looks up a single
 * namespace in NamespacesMap, which the public constants also feed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.VisualStudio.Core.Converter;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
  public class CodeProcessor
  {
    public const string AR6_MAIN_NAMESPACE = "CalroRenamics.ActiveReports";
    public const string AR6_DATA_NAMESPACE = "CalroRenamics.ActiveReports.DataSources";
    public const string DDR_MAIN_NAMESPACE = "CalroRenamics.Reports";

    /// <summary>
    /// The four spellings of the old report class name, short and fully qualified, with and without
    /// the 3 suffix, gathered in ArClassNamesNeedConvert; for example, AR3 is
    /// CalroRenamics.ActiveReports.ActiveReport3.
    /// </summary>
    public const string AR1 = "ActiveReport";
    public const string AR2 = AR6_MAIN_NAMESPACE + ".ActiveReport";
    public const string AR3 = AR6_MAIN_NAMESPACE + ".ActiveReport3";
    public const string AR3_1 = AR1 + "3";

    public const string DOCUMENT = AR6_MAIN_NAMESPACE + ".Document";
    public const string DOCUMENT_1 = "Document";

    public static readonly string[] ArClassNamesNeedConvert = { AR1, AR2, AR3, AR3_1 };

    public const string REPLACE_AR = "GrapeCity.ActiveReports.SectionReport";
    public const string REPLACE_DATA = "GrapeCity.ActiveReports.Data";
    public const string REPLACE_MODEL = "GrapeCity.ActiveReports.SectionReportModel";
    public const string REPLACE_DOCUMENT = "GrapeCity.ActiveReports.Document.SectionDocument";
    /// <summary>
    /// The short and qualified names of the SectionReport class that REPLACE_AR names.
    /// </summary>
    public static readonly string[] Ar7ClassNamesNeedConvert = { "SectionReport", REPLACE_AR };

    public static readonly string[] DocumentClassNamesNeedConvert = { DOCUMENT, DOCUMENT_1 };
    public const string PRINT_NAMESPACE = "GrapeCity.ActiveReports";

    public const string AR6_SAMPLES = "CalroRenamics.ActiveReports.Samples";
    public const string REPLACE_AR6_SAMPLES = "GrapeCity.ActiveReports.Samples";

    /// <summary>
    /// Each key maps to one or more target namespaces, since one old namespace can correspond to
    /// several new ones: CalroRenamics.ActiveReports becomes four, including PRINT_NAMESPACE and
    /// REPLACE_MODEL. Several keys share a target, such as the Excel and Xls export namespaces.
    /// Some keys are already GrapeCity namespaces, such as GrapeCity.ActiveReports.Options, which
    /// maps to GrapeCity.ActiveReports.BarCodes.
    /// </summary>
    internal static readonly IDictionary<string, IList<string>> NamespacesMap = new Dictionary<string, IList<string>>
    {
      { "CalroRenamics.ActiveReports.Chart", new[] { "GrapeCity.ActiveReports.Chart" } },
      { "CalroRenamics.ActiveReports.Design.Toolbox", new[] { "GrapeCity.ActiveReports.Design.Toolbox" } },
      { DOCUMENT, new[] { "GrapeCity.ActiveReports.Document", "GrapeCity.ActiveReports.Document.Section" } },
      { "CalroRenamics.ActiveReports.Document.Annotations", new[] { "GrapeCity.ActiveReports.Document.Section.Annotations" } },
      { "CalroRenamics.ActiveReports.Export", new[] { "GrapeCity.ActiveReports.Export" } },
      { "CalroRenamics.ActiveReports.Export.Html", new[] { "GrapeCity.ActiveReports.Export.Html.Section", "GrapeCity.ActiveReports.Export.Html" } },
      { "CalroRenamics.ActiveReports.Export.Pdf", new[] { "GrapeCity.ActiveReports.Export.Pdf.Section" } },
      { "CalroRenamics.ActiveReports.Export.Pdf.Signing", new[] { "GrapeCity.ActiveReports.Export.Pdf.Section.Signing" } },
      { "CalroRenamics.ActiveReports.Export.Rtf", new[] { "GrapeCity.ActiveReports.Export.Word.Section" } },
      { "CalroRenamics.ActiveReports.Export.Text", new[] { "GrapeCity.ActiveReports.Export.Xml.Section" } },
      { "CalroRenamics.ActiveReports.Export.Tiff", new[] { "GrapeCity.ActiveReports.Export.Image.Tiff.Section" } },
      { "CalroRenamics.ActiveReports.Viewer", new[] { "GrapeCity.ActiveReports.Viewer.Win" } },
      { "CalroRenamics.ActiveReports.Toolbar", new[] { "GrapeCity.ActiveReports.Design.Toolbox" } },
      { "CalroRenamics.ActiveReports.Web", new[] { "GrapeCity.ActiveReports.Web" } },
      { "CalroRenamics.ActiveReports.Web.Controls", new[] { "GrapeCity.ActiveReports.Web.Controls" } },
      { "CalroRenamics.ActiveReports.Web.ExportOptions", new[] { "GrapeCity.ActiveReports.Web.ExportOptions" } },
      { "CalroRenamics.ActiveReports.Web.Handlers", new[] { "GrapeCity.ActiveReports.Web.Handlers" } },
      { "CalroRenamics.ActiveReports.Export.Excel", new[] { "GrapeCity.ActiveReports.Export.Excel.Section" } },
      { "CalroRenamics.ActiveReports.Export.Xls", new[] { "GrapeCity.ActiveReports.Export.Excel.Section" } },
      { AR6_MAIN_NAMESPACE, new[] { PRINT_NAMESPACE, "GrapeCity.ActiveReports.Controls", REPLACE_MODEL, "GrapeCity.ActiveReports.Document.Section"  } },
      { AR6_DATA_NAMESPACE, new[] { REPLACE_DATA } },
      { "CalroRenamics.ActiveReports.Design", new[] { "GrapeCity.ActiveReports.SectionReportModel.Design", "GrapeCity.ActiveReports.Design" } },
      { "CalroRenamics.ActiveReports.GrapeCity.BarCode", new[] { REPLACE_MODEL } },
      { "CalroRenamics.ActiveReports.Options", new[] { "GrapeCity.ActiveReports.BarCodes" } },
      { "CalroRenamics.ActiveReports.Interop", new[] { "GrapeCity.ActiveReports.Interop" } },
      { DDR_MAIN_NAMESPACE, new[] { PRINT_NAMESPACE, "GrapeCity.ActiveReports.PageReportModel" } },
      { "CalroRenamics.Reports.Web", new[] { "GrapeCity.ActiveReports.Web" } },
      { "GrapeCity.ActiveReports.Options", new[] { "GrapeCity.ActiveReports.BarCodes" } },
      { "GrapeCity.ActiveReports.Extensibility.Printing", new[] { "GrapeCity.ActiveReports.Printing" } },
      { "GrapeCity.DataVisualization.TypeScript", new[] { "GrapeCity.DataVisualization" } }
    };

    /// <summary>
    /// Exact, case-sensitive lookup with the dictionary's default comparer. A namespace not in the
    /// map, including a child of a mapped one, returns null, so callers must check for it.
    /// </summary>
    public static IList<string> MapNamespace(string namespaceName)
    {
      NamespacesMap.TryGetValue(namespaceName, out var ret);
      return ret;
    }

    /// <summary>
    /// The same encoding is used to decode and to write back, so the rewrite keeps the file's byte
    /// format only if the caller passes the file's real encoding. The whole file is held in memory
    /// and overwritten in one step.
    /// </summary>
    public void ModifyFile(string filePath, Encoding encoding, ProcessingMode processingMode)
    {
      var codeSrc = File.ReadAllText(filePath, encoding);
      var code = IsVbFile(filePath)
        ? ActiveReportsVbRewriter.Rewrite(codeSrc, processingMode)
        : ActiveReportsRewriter.Rewrite(codeSrc, processingMode);
      File.WriteAllText(filePath, code, encoding);
    }

    /// <summary>
    /// Always uses the C# rewriter, whatever the content; VB text must go through ProcessVbCode.
    /// </summary>
    public string ProcessCode(string code, ProcessingMode processingMode)
    {
      return ActiveReportsRewriter.Rewrite(code, processingMode);
    }

    public string ProcessVbCode(string code, ProcessingMode processingMode)
    {
      return ActiveReportsVbRewriter.Rewrite(code, processingMode);
    }

    /// <summary>
    /// The check ignores case, so .VB also counts; every other extension, including .cs, falls to
    /// the C# rewriter.
    /// </summary>
    private static bool IsVbFile(string filePath)
    {
      return filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase);
    }
  }
}
