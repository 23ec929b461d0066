using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GrapeCity.ActiveReports.VisualStudio.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary> A collection of code converting utilities. </summary>
	public static class ArReportConverterHelpers
	{
    /// <summary>
    /// ActiveReports converter backup folder name.
    /// </summary>
    public const string BackupFolder = "ARConverterBackup";

    /// <summary>
    /// UTF-8 encoding code page.
    /// </summary>
    private const int UTF8CodePage = 65001;

    /// <summary>
    /// Default converter code page.
    /// </summary>
    public static int DefaultConverterCodepage { get; } = UTF8CodePage;

    /// <summary>
    /// Creates a <see cref="StreamReader"/> for the specified file stream, dealing with encoding problemsin the case where the seekable stream does not contain a
    /// byte order mark (BOM) and the encoding parameter is set to null.
    /// </summary>
    /// <param name="file" />
    /// Stream to read from.
    /// <param name="encodingToRead">
    /// Encoding to apply to file on read. If specified - method ignores encodings defined from specified file and uses this argument.
    /// </param>
    /// <returns>
    /// StreamReader to be used for reading file data.
    /// </returns>
    public static StreamReader CreateStreamReader(Stream file, Encoding encodingToRead = null)
    {
      StreamReader reader;

      // Fix caused by https://github.com/dotnet/runtime/issues/27824
      // StreamReader determine encoding from BOM only
      // https://referencesource.microsoft.com/mscorlib/io/StreamReader.cs.html
      //
      // So creating StreamReader with given encoding in case if 
      // BOM exist we must compare BOM-s
      if (encodingToRead != null)
      {
        // Passing true for detection only when the given encoding has a preamble lets a BOM in the
        // file be honoured; for a BOM-less encoding the caller's choice is applied as is.
        var hasBom = encodingToRead.GetPreamble().Length > 0;
        return new StreamReader(file, encodingToRead, hasBom);
      }

      // The BOM probe restores the stream position, so the reader still starts at the first byte
      // and consumes the BOM itself.
      if (EncodingHelper.IsFileBOMExist(file))
      {
        // With detection on, the reader replaces UTF-8 with whatever BOM it finds, so UTF-16 and
        // UTF-32 files are read correctly too.
        reader = new StreamReader(file, Encoding.UTF8, true);
      }
      else if (EncodingHelper.IsUTF8Encoding(file))
      {
        // No BOM but the bytes pass the UTF-8 check, so a BOM-less UTF-8 encoding is used and
        // detection is off.
        reader = new StreamReader(file, new UTF8Encoding(false), false);
      }
      else
      {
        // Neither a BOM nor valid UTF-8 was found; fall back to the converter default code page.
        reader = new StreamReader(file, Encoding.GetEncoding(ArReportConverterHelpers.DefaultConverterCodepage), false);
      }

      return reader;
    }

    /// <summary>
    /// Gets the encoding of the specified file.
    /// </summary>
    /// <param name="fileName">Path to file.</param>
    /// <param name="forceBOM">Force encoding of file with BOM.
    ///                        True - force utf-8 Encoding with BOM,
    ///                        False - check BOM on the file.</param>
    /// <returns>Encoding of the specified file.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="fileName"/> cannot be null</exception>
    /// <exception cref="ArgumentException"><paramref name="fileName"/> cannot be empty</exception>
    public static Encoding GetEncodingForFile(string fileName, bool forceBOM)
    {
      // A missing file gets the default code page instead of an exception, so callers can ask
      // before the file is created.
      if (!File.Exists(fileName))
      {
        return Encoding.GetEncoding(DefaultConverterCodepage);
      }

      using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        return GetEncodingForFile(stream, forceBOM);
      }
    }

    /// <summary>
    /// Gets the encoding of the specified file.
    /// </summary>
    /// <param name="stream">File stream.</param>
    /// <param name="forceBOM">Force encoding of file with BOM.
    ///                        True - force utf-8 Encoding with BOM,
    ///                        False - check BOM on the file.</param>
    /// <returns>Encoding of the specified file.</returns>
    public static Encoding GetEncodingForFile(Stream stream, bool forceBOM)
    {
      Encoding encoding;

      // A BOM decides the encoding on its own and forceBOM is then ignored.
      if (!IsFileBOMExist(stream, out encoding))
      {
        // forceBOM only affects the UTF-8 case: true yields an encoding that writes a BOM when the
        // text is saved.
        encoding = IsUTF8Encoding(stream) ? new UTF8Encoding(forceBOM) : Encoding.GetEncoding(DefaultConverterCodepage);
      }

      return encoding;
    }

    /// <summary>
    /// Determines whether the specified file has Byte Order Mark.
    /// </summary>
    /// <param name="fileName">Name of checked file.</param>
    /// <returns>True if the specified file has Byte Order Mark, otherwise false.</returns>
    public static bool IsFileBOMExist(string fileName)
    {
      using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        return IsFileBOMExist(stream, out var _);
      }
    }

    /// <summary>
    /// Determines whether the specified file has Byte Order Mark and return encoding of this mask.
    /// </summary>
    /// <param name="fileName">Name of checked file.</param>
    /// <param name="encoding">If file has BOM - recognized encoding else - Encoding.Default.</param>
    /// <returns>True if the specified file has Byte Order Mark, otherwise false.</returns>
    public static bool IsFileBOMExist(string fileName, out Encoding encoding)
    {
      using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        return IsFileBOMExist(stream, out encoding);
      }
    }

    /// <summary>
    /// Determines whether the specified file has Byte Order Mark.
    /// </summary>
    /// <param name="stream">Checked stream.</param>
    /// <returns>True if the stream has Byte Order Mark, otherwise - false.</returns>
    public static bool IsFileBOMExist(Stream stream)
    {
      return IsFileBOMExist(stream, out var _);
    }

    /// <summary>
    /// Determines whether the specified file has Byte Order Mark and return encoding of this mask.
    /// </summary>
    /// <param name="stream">Checked stream.</param>
    /// <param name="encoding">If file has BOM - recognized encoding else - Encoding.Default.</param>
    /// <returns>True if the specified file has Byte Order Mark, otherwise false.</returns>
    public static bool IsFileBOMExist(Stream stream, out Encoding encoding)
    {
      // The position is saved and restored so that callers can go on reading from where they were.
      var position = stream.Position;

      // The reader is left open so that disposing it does not close the caller's stream.
      using (var br = new BinaryReader(stream, Encoding.Default, true))
      {
        // ReadBytes returns fewer than 4 bytes for short streams; the length checks below handle
        // that.
        var preamble = br.ReadBytes(4);
        stream.Position = position;
        return IsArrayBOMExist(preamble, out encoding);
      }
    }

    /// <summary>
    /// Determines whether the specified file has Byte Order Mark and return encoding of this mask.
    /// </summary>
    /// <param name="preamble">Begin of file data length / encoding</param>
    /// <param name="encoding">If file has BOM - recognized encoding else - Encoding.Default.</param>
    /// <returns>True if the specified file has Byte Order Mark, otherwise false.</returns>
    public static bool IsArrayBOMExist(byte[] preamble, out Encoding encoding)
    {
      var ret = false;
      // Encoding.Default is returned when no BOM matches.
      encoding = Encoding.Default;

      var unicodeBOM = Encoding.Unicode.GetPreamble();
      var utf8BOM = Encoding.UTF8.GetPreamble();
      var utf32BOM = Encoding.UTF32.GetPreamble();

      // Both byte orders of the UTF-16 mark are accepted, but the encoding reported is always
      // little-endian Encoding.Unicode.
      if (preamble.Length >= 2)
      {
        if ((preamble[0] == unicodeBOM[0] && preamble[1] == unicodeBOM[1]) ||
            (preamble[0] == unicodeBOM[1] && preamble[1] == unicodeBOM[0]))
        {
          encoding = Encoding.Unicode;
          ret = true;
        }
      }

      // The checks run from short to long so that a longer match overrides a shorter one. The
      // UTF-32 LE mark FF FE 00 00 starts with the UTF-16 LE mark FF FE, and only the later 4-byte
      // check tells them apart.
      if (preamble.Length >= 3)
      {
        if (preamble[0] == utf8BOM[0] && preamble[1] == utf8BOM[1] && preamble[2] == utf8BOM[2])
        {
          encoding = Encoding.UTF8;
          ret = true;
        }
      }

      if (preamble.Length >= 4)
      {
        // The second test is the reversed (big-endian) UTF-32 mark, reported as big-endian UTF-32.
        if ((preamble[0] == utf32BOM[0] && preamble[1] == utf32BOM[1] && preamble[2] == utf32BOM[2] && preamble[3] == utf32BOM[3]) ||
            (preamble[0] == utf32BOM[3] && preamble[1] == utf32BOM[2] && preamble[2] == utf32BOM[1] && preamble[3] == utf32BOM[0]))
        {
          encoding = preamble[0] == utf32BOM[0] ? Encoding.UTF32 : new UTF32Encoding(true, true);
          ret = true;
        }
      }

      return ret;
    }

    /// <summary>
    /// Determines whether specified file is UTF-8 encoded.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns>
    /// True if if seeding and checking can be made without error; otherwise, false.
    /// </returns>
    public static bool IsUTF8Encoding(string fileName)
    {
      using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        return IsUTF8Encoding(stream);
      }
    }

    /// <summary>
    /// Determines whether specified file is UTF-8 encoded.
    /// </summary>
    /// <param name="stream">File stream.</param>
    /// <returns>
    /// True if if seeding and checking can be made without error; otherwise, false.
    /// </returns>
    public static bool IsUTF8Encoding(Stream stream)
    {
      return EncodingHelper.IsUTF8Encoding(stream);
    }

    /// <summary>
    /// Gets the string for reference.licx
    /// </summary>
    /// <param name="className">The class name.</param>
    /// <param name="assemblyName">Name of the assembly.</param>
    /// <param name="version">The assembly version.</param>
    /// <returns>The string for reference.licx.</returns>
    public static string FormatLicxEntry(string className, string assemblyName, string version = null)
    {
      // A null version lets AssemblyNames pick its default version; otherwise the given version is
      // used.
      var assemblyFullName = version == null
        ? global::AssemblyNames.GetAssemblyFullName(assemblyName)
        : global::AssemblyNames.GetAssemblyFullName(assemblyName, version);
      // Produces a .licx line in the form "ClassName, AssemblyFullName".
      return $"{className}, {assemblyFullName}";
    }

    /// <summary>
    /// Translates the reference from ActiveReports 6 to ActiveReports 7 format.
    /// </summary>
    /// <param name="originalString">Original reference string.</param>
    /// <param name="webViewerNameProvider">Specifies the WebViewer's namespace, if different from the default</param>
    /// <param name="webViewerVersionProvider">Specifies WebViewer's assembly version, needs if WebViewer there has no default version number</param>
    /// <returns>Translated reference string.</returns>
    public static string GetUpdatedReferenceString(string originalString, Func<string> webViewerNameProvider = null, Func<string> webViewerVersionProvider = null)
    {
      // Only the class name before the first comma is compared, case-insensitively and trimmed, so
      // any old assembly part is dropped and rebuilt.
      switch (originalString.Split(',')[0].Trim().ToLowerInvariant())
      {
        case "calrorenamics.activereports.activereport3":
        case "calrorenamics.activereports.activereport":
        case "activereport3":
        case "activereport":
          return FormatLicxEntry("GrapeCity.ActiveReports.SectionReport", "SOLDENIX.ActiveReports");
        case "calrorenamics.reports.reportdefinition":
          return FormatLicxEntry("GrapeCity.ActiveReports.PageReport", "SOLDENIX.ActiveReports");
        case "calrorenamics.activereports.design.designer":
        case "designer":
        case "activereport.designer":
        case "calrorenamics.reports.design.user.userdesignercontrol":
          return FormatLicxEntry("GrapeCity.ActiveReports.Design.Designer", "SOLDENIX.ActiveReports.Design.Win");
        case "calrorenamics.activereports.viewer.viewer":
        case "viewer":
        case "viewer3":
        case "calrorenamics.activereports.viewer3":
        case "calrorenamics.activereports.viewer.viewer3":
        case "activereports.viewer":
        case "calrorenamics.reports.windows.forms.coreviewer":
        case "calrorenamics.reports.windows.forms.reportpreview":
          return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
        case "calrorenamics.reports.web.webreportviewer":
        case "calrorenamics.activereports.web.webviewer":
        case "calrorenamics.reports.web.coreviewer":
        case "calrorenamics.activereports.webviewer":
          return FormatLicxEntry("GrapeCity.ActiveReports.Web.WebViewer", "SOLDENIX.ActiveReports.Web");
        case "calrorenamics.activereports.export.pdf.pdfexport":
          return FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
        default:
          // Entries that already use the new class names are rewritten too, so their assembly
          // references point at the current assemblies.
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.SectionReport".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.SectionReport", "SOLDENIX.ActiveReports");
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.PageReport".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.PageReport", "SOLDENIX.ActiveReports");
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Design.Designer".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.Design.Designer", "SOLDENIX.ActiveReports.Design.Win");
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Viewer.Win.Viewer".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Viewer.Wpf.Viewer".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Wpf.Viewer", "SOLDENIX.ActiveReports.Viewer.Wpf");
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Aspnet.WebDesigner".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.Aspnet.WebDesigner", "SOLDENIX.ActiveReports.Aspnet.Designer");
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Aspnet.WebViewer".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.Aspnet.WebViewer", "SOLDENIX.ActiveReports.Aspnet.Viewer");
          // The name provider is invoked only once all other known names have failed to match.
          var webViewerName = webViewerNameProvider?.Invoke();

          // Without a name provider this WebViewer entry is not rewritten and falls through to be
          // returned unchanged.
          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Web.WebViewer".ToLowerInvariant() && webViewerName != null)
            return FormatLicxEntry("GrapeCity.ActiveReports.Web.WebViewer", webViewerName, webViewerVersionProvider?.Invoke());

          if (originalString.Split(',')[0].Trim().ToLowerInvariant() == "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport".ToLowerInvariant())
            return FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
          // Unknown entries are kept verbatim.
          return originalString;
      }
    }

    /// <summary>
    /// Returns clear array of strings without duplicates and empty strings.
    /// </summary>
    /// <param name="oldRefs">Strings array to update.</param>
    /// <param name="webViewerNameProvider">Specifies the WebViewer's namespace, if different from the default</param>
    /// <param name="webViewerVersionProvider">Specifies WebViewer's assembly version, needs if WebViewer there has no default version number</param>
    public static string[] GetUpdatedReferencesStrings(string[] oldRefs, Func<string> webViewerNameProvider = null, Func<string> webViewerVersionProvider = null)
    {
      // A HashSet removes entries that map to the same string, e.g. "viewer" and "viewer3". The
      // output order is not guaranteed.
      var newRefs = new System.Collections.Generic.HashSet<string>();
      foreach (var r in oldRefs)
      {
        // Whitespace-only lines are dropped. A null element would throw here.
        if (r.Trim().Length == 0)
          continue;
        newRefs.Add(GetUpdatedReferenceString(r, webViewerNameProvider, webViewerVersionProvider));
      }
      return newRefs.ToArray();
    }

    /// <summary>
    /// The solution's projects, each followed by the projects nested in it (a solution folder's
    /// items carry them as sub-projects, at any depth).
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Core.Abstractions.Adapters.IProjectAdapter> GetProjectsRecursive(this Core.Abstractions.Adapters.ISolutionAdapter solution)
    {
      return solution.GetProjects().SelectMany(WithNestedProjects);
    }

    private static System.Collections.Generic.IEnumerable<Core.Abstractions.Adapters.IProjectAdapter> WithNestedProjects(Core.Abstractions.Adapters.IProjectAdapter project)
    {
      return new[] { project }.Concat(NestedProjects(project.GetItems()));
    }

    private static System.Collections.Generic.IEnumerable<Core.Abstractions.Adapters.IProjectAdapter> NestedProjects(System.Collections.Generic.IEnumerable<Core.Abstractions.Adapters.IProjectItemAdapter> items)
    {
      return (items ?? Enumerable.Empty<Core.Abstractions.Adapters.IProjectItemAdapter>())
        .SelectMany(item => item.SubProject != null ? WithNestedProjects(item.SubProject) : NestedProjects(item.GetChildren()));
    }
	}
}
