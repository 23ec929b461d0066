/*
 * Turns section reports into viewer output. RenderDocument prepares a SectionReport (resource
 * locator, font resolver, parameters, credentials, data providers) and runs it into a
 * SectionDocument. RenderView, RenderHtmlViewPage and Export then write that document through
 * caller-supplied streams. For the HTML view, PageHtmlOutput names the page and image streams and
 * captures TOC links, which RenderView maps onto the extracted bookmark tree before writing
 * ".toc.json". The PDF, XLS, XLSX, RTF and TIFF exports write into a buffer from UseMemoryBuffer
 * that copies into the target stream when disposed. KeepAliveTracker separately keeps a per-item
 * timer that either re-arms or kills the item when its period runs out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export.Excel.Section;
using GrapeCity.ActiveReports.Export.Html;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Word.Section;
using GrapeCity.ActiveReports.Export.Xml.Section;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.IO.Mht;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using Document = GrapeCity.ActiveReports.Document;
using Page = GrapeCity.ActiveReports.Document.Section.Page;
using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;
using RenderSettings = GrapeCity.ActiveReports.Aspnetcore.Viewer.Services.RenderSettings;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using PdfPermissions = GrapeCity.ActiveReports.Export.Pdf.Section.PdfPermissions;

  using RenderFormat = GrapeCity.ActiveReports.Web.Viewer.Services.RenderFormat;
  using ReportType = GrapeCity.ActiveReports.Web.Viewer.Services.ReportType;
  using ExportSettings = GrapeCity.ActiveReports.Web.Viewer.Services.ExportSettings;
  /// <summary>
  /// Stateless apart from its context and font resolver, so one instance can render many reports;
  /// every entry point expects a SectionReport or SectionDocument prepared by the caller.
  /// </summary>
  internal class ReportRenderer
  {
    /// <summary>
    /// Supplies the hyperlink callback, fonts factory, line-breaking choice, parameter callback,
    /// credentials resolver and data providers used by the methods below.
    /// </summary>
    private readonly RenderContext _context;

    /// <summary>
    /// An implementation of IFontResolver interface for measurement standard fonts
    /// </summary>
    private IFontResolver _fontResolver;

    public ReportRenderer(RenderContext config)
    {
      _context = config;
      // Built once per renderer from the context's fonts factory; RenderDocument hands it to any
      // report that has no font resolver of its own.
      FontResolver = new FontResolverAdapter2(_context.FontsFactory);
    }

    /// <summary>
    /// An implementation of <see cref="IFontResolver"/> interface for measurement standard fonts
    /// </summary>
    public IFontResolver FontResolver
    {
      get => _fontResolver;
      private set => _fontResolver = value;
    }

    /// <summary>
    /// Export section document into html view
    /// </summary>
    /// <param name="document">section document</param>
    /// <param name="getOutStreamFn">method which provides streams to store report output</param>
    /// <param name="exportSettings">export settings</param>
    /// <param name="onPageRendered">pages rendering routine</param>
    public void RenderView(SectionDocument document,
      Func<HtmlStreamInfo, HtmlStream> getOutStreamFn, ExportSettings exportSettings, Action onPageRendered)
    {
      // Only the presence of "RawHtml" matters, so a value such as "false" still selects raw
      // output.
      var isRawHtml = exportSettings.Settings.Get("RawHtml") != null;
      // Non-raw html or svg requests go to the section HTML exporter; every other case falls
      // through to the page-based HtmlExport paths below.
      if (!isRawHtml && (exportSettings.RenderFormat == RenderFormat.html || exportSettings.RenderFormat == RenderFormat.svg))
      {
        RenderSectionHtml(document, getOutStreamFn, exportSettings, onPageRendered);
        return;
      }

      // A page-range request is rendered without TOC extraction, so no ".toc.json" stream is
      // produced for it.
      if (exportSettings.Settings.Get("PageRange") != null)
      {
        RenderHtmlViewPage(document, getOutStreamFn, exportSettings);
        return;
      }

      var htmlOutput = new PageHtmlOutput(getOutStreamFn);

      // Raw HTML or galley mode turns MultiPage off, giving one continuous output instead of
      // separate pages.
      var export = new HtmlExport
      {
        MultiPage = isRawHtml ? false : !exportSettings.GalleyMode,
        IncludePageMargins = true,
        OnHyperlink = _context.OnHyperlink,
        WebView = true
      };
      // Raw output reports no per-page progress, so the callback is dropped.
      htmlOutput.OnPageRendered = isRawHtml ? null : onPageRendered;
      export.Export(document, htmlOutput, "");

      if (!isRawHtml)
      {
        // extract toc tree
        var tocRoot = document.ExtractBookmarks();
        // update bookmarks links
        foreach (var pair in htmlOutput.IdsToBookmarks)
        {
          // Each captured TOC text is treated as a backslash-separated path; for example
          // "Sales\East" walks from the root to the kid named "Sales", then to its kid named
          // "East".
          var hier = pair.Key.Split('\\');
          var node = tocRoot;
          var notFound = false;
          foreach (var part in hier)
          {
            // When several siblings share a name, only the first one can receive the link.
            var kid = node.Kids.Where(e => e.Name == part).FirstOrDefault();
            if (kid == null)
            {
              notFound = true;
              break;
            }
            node = kid;
          }
          // Paths that do not fully match the bookmark tree are skipped and those nodes keep their
          // existing Id.
          if (!notFound)
          {
            var link = pair.Value;
            // Turns an anchor such as "#b12" into the bare id "b12" before storing it on the node.
            if (!string.IsNullOrEmpty(link) && link.StartsWith("#"))
            {
              link = link.Substring(1);
            }
            node.Id = link;
          }
        }

        // The TOC stream is requested only when there is at least one top-level bookmark.
        if (tocRoot.Kids.Count > 0)
        {
          using (var stream = getOutStreamFn(new HtmlStreamInfo(".toc.json", "application/json")).Stream)
          using (var writer = new Utf8JsonWriter(stream))
          {
            JsonSerializer.Serialize(writer, tocRoot);
          }
        }
      }
    }

    private void RenderSectionHtml(
      SectionDocument document,
      Func<HtmlStreamInfo, HtmlStream> getOutStreamFn,
      ExportSettings exportSettings,
      Action onPageRendered
      )
    {
      // A missing or unparsable "EmbedFonts" value leaves embedFonts false.
      bool.TryParse(exportSettings.Settings.Get("EmbedFonts"), out var embedFonts);
      var s = new ExportOptions
      {
        PageRange = exportSettings.Settings.Get("PageRange"),
        EmbedFonts = embedFonts
      };
      var export = new HtmlExporter(_context.OnHyperlink);

      // Adapts the caller's parameterless callback to the exporter's per-item callback and ignores
      // the TOC item it passes.
      if (onPageRendered != null)
        export.Export(document, s, getOutStreamFn, (tocItem) =>
        {
          onPageRendered();
        });
      else
        export.Export(document, s, getOutStreamFn, null);
    }

    /// <summary>
    /// Export section document into html view
    /// </summary>
    /// <param name="document">section document</param>
    /// <param name="getOutStreamFn">method which provides streams to store report output</param>
    /// <param name="exportSettings">export settings</param>
    public void RenderHtmlViewPage(
      SectionDocument document,
      Func<HtmlStreamInfo, HtmlStream> getOutStreamFn,
      ExportSettings exportSettings)
    {
      // The raw "PageRange" string is passed straight to HtmlExport; "RawHtml" is again tested
      // only for presence.
      var pageRange = exportSettings.Settings.Get("PageRange");
      var rawHtml = exportSettings.Settings.Get("RawHtml");
      var htmlOutput = new PageHtmlOutput(getOutStreamFn);

      var export = new HtmlExport
      {
        MultiPage = rawHtml == null ? (!exportSettings.GalleyMode) : false,
        IncludePageMargins = true,
        OnHyperlink = _context.OnHyperlink,
        WebView = true,
        BookmarkStyle = BookmarkStyle.Top
      };
      export.Export(document, htmlOutput, pageRange);
    }

    /// <summary>
    /// Export section document
    /// </summary>
    /// <param name="exportType">export type</param>
    /// <param name="document">section document</param>
    /// <param name="originalStream">stream to store exported data</param>
    /// <param name="exportSettings">export settings</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public ExportFormatInfo Export(
      string exportType,
      SectionDocument document,
      Stream originalStream,
      ExportSettings exportSettings)
    {
      // Matching is case-insensitive, so "pdf" and "Pdf" both take the PDF branch.
      switch (exportType.ToUpperInvariant())
      {
        case "PDF":
          // The exporter writes into an in-memory buffer; disposing it at the end of the using
          // block copies the bytes into originalStream and disposes that stream.
          using (var s = originalStream.UseMemoryBuffer())
          {
            // NOTE: Permissions are set by default only if
            //       a different setting is not explicitly specified.
            if (string.IsNullOrEmpty(exportSettings.Settings["Permissions"]))
              exportSettings.Settings["Permissions"] =
                (PdfPermissions.AllowPrint | PdfPermissions.AllowModifyContents | PdfPermissions.AllowCopy |
                 PdfPermissions.AllowModifyAnnotations | PdfPermissions.AllowFillIn |
                 PdfPermissions.AllowAccessibleReaders | PdfPermissions.AllowAssembly)
                .ToString();

            var export = exportSettings.Settings.ApplyTo(new PdfExport(), true, false);
            // Watermark settings are applied only to documents in CrossPlatform compatibility
            // mode.
            if (document.CompatibilityMode == CompatibilityModes.CrossPlatform)
              export.Watermark.ApplySettings(exportSettings.Settings);
            export.Export(document, s);
          }

          return new ExportFormatInfo("application/pdf", ".pdf");
        case "XLS":
          using (var s = originalStream.UseMemoryBuffer())
          {
            var export = exportSettings.Settings.ApplyTo(new XlsExport(), true, false);
            export.Export(document, s);
          }

          return new ExportFormatInfo("application/vnd.ms-excel", ".xls");
        case "XLSX":
          using (var s = originalStream.UseMemoryBuffer())
          {
            var export = exportSettings.Settings.ApplyTo(new XlsExport(), true, false);
            export.Export(document, s);
          }

          return new ExportFormatInfo("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx");
        case "RTF":
          using (var s = originalStream.UseMemoryBuffer())
          {
            var export = exportSettings.Settings.ApplyTo(new RtfExport(), false, false);
            export.Export(document, s);
          }

          return new ExportFormatInfo("application/msword", ".rtf");
        case "TIFF":
          using (var s = originalStream.UseMemoryBuffer())
          {
            var export = exportSettings.Settings.ApplyTo(new TiffExport(), false, false);
            export.Export(document, s);
          }

          return new ExportFormatInfo("image/tiff", ".tiff");
        case "TXT":
          // Unlike the buffered formats, TXT and MHT write directly into originalStream, which is
          // disposed when the using block ends.
          using (var stream = originalStream)
          {
            var export = exportSettings.Settings.ApplyTo(new TextExport(), false, false);
            export.Export(document, stream);
          }

          // The MIME type follows an exact, case-sensitive match: ".csv" gives "text/csv", while
          // ".CSV" or the default ".txt" gives "text/plain".
          var extension = exportSettings.Settings.Get("Extension") ?? ".txt";
          return new ExportFormatInfo(extension.Equals(".csv") ? "text/csv" : "text/plain", extension);
        case "MHT":
          using (var stream = originalStream)
          {
            // MhtOutput throws ArgumentNullException if the document has no name.
            var htmlOut = new MhtOutput(stream, document.Name);
            var export = exportSettings.Settings.ApplyTo(new HtmlExport(), false, false);
            export.Export(document, htmlOut, "");
          }

          return new ExportFormatInfo("message/rfc822", ".mht");
        default:
          throw new InvalidOperationException("Unsupported export type: " + exportType);
      }
    }

    /// <summary>
    /// Returns the request's values for the parameter's key when present; otherwise returns a
    /// one-element array holding the report's current value, for example { "2020" } when the
    /// request has no entry.
    /// </summary>
    private object[] GetParameterValues(Parameter parameter, Dictionary<string, object[]> values)
    {
      if (values != null)
      {
        if (values.Count > 0)
        {
          if (values.TryGetValue(parameter.Key, out var newValues))
          {
            return newValues;
          }
        }
      }

      return new[] {parameter.Value};
    }

    public SectionDocument RenderDocument(
      string reportId,
      SectionReport sectionReport,
      RenderSettings renderSettings,
      ResourceLocator resourceLocator)
    {
      //Set resource locator for report
      if (resourceLocator is not null && !(resourceLocator is DefaultResourceLocator))
      {
        // A non-default locator already set on the report is kept; the supplied locator replaces
        // only a missing or default one.
        if (sectionReport.ResourceLocator is null || sectionReport.ResourceLocator is DefaultResourceLocator)
        {
          sectionReport.ResourceLocator = resourceLocator;
        }
      }

      // A font resolver the report already has takes precedence over the renderer's.
      if (sectionReport.FontResolver == null)
      {
        sectionReport.FontResolver = FontResolver;
      }

      if (_context.LineBreaking.HasValue)
      {
        // The context's line-breaking value is cast directly to the document's line-breaking enum.
        sectionReport.Document.SetLineBreaking((GrapeCity.ActiveReports.Core.Document.Drawing.Gc.LineBreakingAlgorithm)_context.LineBreaking.Value);
      }

      DocumentNameExtensions.SetNameIfDefault(sectionReport.Document, reportId);
      // The parameter prompt is turned off because values come only from the request or the
      // callback below.
      sectionReport.ShowParameterUI = false;
      ViewerUtilities.UpdateReportCompatibilityMode(sectionReport);
      ViewerUtilities.UpdateReportPrinter(sectionReport);

      // When the context callback exists, it receives each report parameter with its effective
      // values; its result, keyed by name, replaces the request's parameters entirely, and a null
      // result falls back to the request's values.
      IDictionary<string, object[]> modifierParameters = null;
      if (_context.ReportParameterValuesNeeded != null)
      {
        var parameters = sectionReport.Parameters
          .Cast<Parameter>()
          .Select(e => new ParameterValue(e.Key, GetParameterValues(e, renderSettings.Parameters)))
          .ToArray();
        // Duplicate names in the callback's result make ToDictionary throw.
        modifierParameters = _context.ReportParameterValuesNeeded(new ReportParametersArgs(reportId, parameters))
          ?.ToDictionary(e => e.Name, e => e.Values);
      }

      var actualParameters = modifierParameters ?? renderSettings.Parameters;
      if (actualParameters != null)
      {
        foreach (var parameter in actualParameters)
        {
          // Only the first value of each entry is used, as a string; values { 5, 6 } set "5", and
          // an empty array would throw.
          sectionReport.Parameters[parameter.Key].Value = parameter.Value[0].ToString();
        }
      }

      sectionReport.SetCredentialsResolver(_context.ResolveCredentials);

      // NOTE: skip this block if a custom dataProvider was already set by the user
      if (sectionReport.DataProviders == null)
      {
        // A user-supplied data provider already on the report is left in place.
        sectionReport.DataProviders = _context.DataProviders;
      }

      // The returned document is the one produced by this Run, using the parameters and providers
      // set above.
      sectionReport.Restart();
      sectionReport.Run();

      return sectionReport.Document;
    }

    /// <summary>
    /// Export names advertised for every section report or document; both GetReportInfo overloads
    /// return this same array.
    /// </summary>
    private static readonly string[] _rdfAvailableExports =
      {"Pdf", "Xlsx", "Xls", "Tiff", "Mht", "Txt", "Rtf"};

    public ReportInfoModel GetReportInfo(SectionReport report)
    {
      report.Parameters.SetParameterQueryAsCustom();
      var parameters = ParameterConverter2.ConvertParameters(report).ToArray<object>();

      return new ReportInfoModel
      {
        Name = report.Name,
        GalleyModeAllowed = false,
        Exports = _rdfAvailableExports,
        Parameters = parameters,
        Type = ReportType.Section
      };
    }
    /// <summary>
    /// A finished document carries no parameter definitions here, so Parameters is left unset.
    /// </summary>
    public ReportInfoModel GetReportInfo(Document.SectionDocument sectionDocument)
    {
      return new ReportInfoModel
      {
        Name = sectionDocument.Name,
        GalleyModeAllowed = false,
        Exports = _rdfAvailableExports,
        Type = ReportType.Section
      };
    }

    /// <summary>
    /// Builds a map from each requested name to { values, validValues }, where validValues is
    /// always empty; duplicate names in the request make ToDictionary throw.
    /// </summary>
    public object ParameterValues(SectionReport report, string[] parameters,
      Dictionary<string, object[]> parametersValues)
    {
      return parameters.ToDictionary(e => e, e =>
      {
        var parameter = report.Parameters[e];

        var reportHasParamsInValues = parametersValues.ContainsKey(parameter.Key);

        // NOTE: Set JavaScript parameters only if they present in the report
        var parameterExists = report.Parameters[parameter.Key] != null;

        object[] values = null;

        // Precedence: values sent in the request first, then the report's current value, then the
        // converter's default.
        if (reportHasParamsInValues)
        {
          values = parametersValues[parameter.Key];
        }
        else if (parameterExists)
        {
          var stringValue = report.Parameters[parameter.Key].Value;
          // An empty Boolean value becomes false instead of an empty string.
          if (parameter.Type == Parameter.DataType.Boolean && string.IsNullOrEmpty(stringValue))
            values = new object[] {false};
          else
            values = new object[] {stringValue};
        }
        else
        {
          // NOTE: None of the cases above - get default
          values = ParameterConverter2.GetDefaultValue(parameter);
        }

        return (object)new { values, validValues = new object[0] };
      });
    }

    /// <summary>
    /// Receives each chunk HtmlExport produces and writes pages and images to separate streams from
    /// the caller's factory.
    /// </summary>
    private class PageHtmlOutput : IOutputHtml
    {
      private readonly Func<HtmlStreamInfo, HtmlStream> _getStream;

      public Action OnPageRendered;

      // NOTE: collect links-ids mapping
      public readonly Dictionary<string, string> IdsToBookmarks = new();
      /// <summary>
      /// Page numbering is pre-incremented, so the first page is "_page1.html"; image numbering is
      /// post-incremented, so the first image is "0.png".
      /// </summary>
      private int _pageIndex;
      private int _imageIndex;

      public PageHtmlOutput(Func<HtmlStreamInfo, HtmlStream> getStream)
      {
        _getStream = getStream;
      }

      /// <summary>
      /// Image chunks return their stream name; page and TOC chunks return an empty string.
      /// </summary>
      public string OutputHtmlData(HtmlOutputInfoArgs info)
      {
        switch (info.OutputKind)
        {
          case HtmlOutputKind.Html:
          {
            string contents;
            // Disposing the reader also disposes the exporter's output stream.
            using (var reader = new StreamReader(info.OutputStream))
            {
              contents = reader.ReadToEnd();
            }

            var bytes = System.Text.Encoding.UTF8.GetBytes(contents);
            // Each page gets its own stream, which is disposed as soon as its bytes are written.
            using (var stream = _getStream(new HtmlStreamInfo($"_page{++_pageIndex}.html", "text/html")).Stream)
              stream.Write(bytes, 0, bytes.Length);

            OnPageRendered?.Invoke();
            break;
          }
          case HtmlOutputKind.BitmapImage:
          case HtmlOutputKind.JpegImage:
          {
            // For example, the third image, if it is a JPEG, is stored as "2.jpeg" with type
            // image/jpeg.
            var name = (_imageIndex++) + (info.OutputKind == HtmlOutputKind.JpegImage ? ".jpeg" : ".png");
            var type = info.OutputKind == HtmlOutputKind.JpegImage ? "image/jpeg" : "image/png";

            // save content as image
            var streamInfo = new HtmlStreamInfo(name, type);
            using (var stream = _getStream(streamInfo).Stream)
              info.OutputStream.CopyTo(stream);

            return name;
          }
          case HtmlOutputKind.TableOfContent:
          {
            // parse TOC links
            string tocHtmlContents;
            using (var reader = new StreamReader(info.OutputStream))
            {
              tocHtmlContents = reader.ReadToEnd();
            }

            // Group 1 captures the href and group 2 the link text; <li><a
            // href="#b3">Intro</a></li> maps "Intro" to "#b3", and a repeated text keeps the last
            // href.
            var tocItems = Regex.Matches(tocHtmlContents, @"<li>\s*<a href=""(.*?)"">(.*?)</a>\s*</li>");
            // Only the most recent TOC chunk's links are kept for RenderView.
            IdsToBookmarks.Clear();
            foreach (Match tocItem in tocItems)
            {
              IdsToBookmarks[tocItem.Groups[2].ToString()] = tocItem.Groups[1].ToString();
            }

            break;
          }
        }

        // return unusable path
        return "";
      }

      /// <summary>
      /// Nothing to flush, because every chunk's stream is closed when it is written.
      /// </summary>
      public void Finish()
      {
      }
    }

    /// <summary>
    /// Collects every exported part in an MHT stream provider and writes nothing to the target
    /// until Finish.
    /// </summary>
    private class MhtOutput : IOutputHtml
    {
      private readonly Stream _targetStream;
      private readonly MhtStreamProvider _streamProvider;

      public MhtOutput(Stream targetStream, string multiPartDocumentSubject)
      {
        if (targetStream == null)
          throw new ArgumentNullException(nameof(targetStream));

        if (multiPartDocumentSubject == null)
          throw new ArgumentNullException(nameof(multiPartDocumentSubject));

        _targetStream = targetStream;
        _streamProvider = new MhtStreamProvider(multiPartDocumentSubject);
      }

      public string OutputHtmlData(HtmlOutputInfoArgs info)
      {
        bool isMarkup = false;
        string contentType;
        string extension;
        switch (info.OutputKind)
        {
          case HtmlOutputKind.BitmapImage:
          {
            contentType = @"image/png";
            extension = ".png";
            break;
          }
          case HtmlOutputKind.JpegImage:
          {
            contentType = @"image/jpeg";
            extension = ".jpeg";
            break;
          }
          case HtmlOutputKind.Html:
          case HtmlOutputKind.Frame:
          {
            isMarkup = true;
            contentType = "text/html";
            extension = ".html";
            break;
          }
          default:
          {
            contentType = "text/html";
            extension = ".html";
            break;
          }
        }


        // The first Html or Frame chunk becomes the primary part; later markup, images and any
        // other kind become secondary parts.
        var stream = (isMarkup && _streamProvider.GetPrimaryStream() == null)
          ? _streamProvider.CreatePrimaryStream(contentType, extension)
          : _streamProvider.CreateSecondaryStream(null, contentType, extension);

        using (var output = stream.OpenStream())
        {
          // Uses the source's Length as the copy buffer size, so the source must report its
          // length.
          info.OutputStream.CopyTo(output, (int) info.OutputStream.Length);
        }

        // Returns the part's URI string.
        return stream.Uri.OriginalString;
      }

      public void Finish()
      {
        // Writes all collected parts to the target stream in one pass.
        var writer = _streamProvider.WriteTo(_targetStream);
        writer.Flush();
        writer.Close();
      }
    }
  }

  /// <summary>
  /// Provides a write-on-dispose memory buffer used by the buffered exports.
  /// </summary>
  internal static class MemoryBufferExtensions
  {
    /// <summary>
    /// Proxy class overriding Dispose behavior to allow save-on-dispose in detached memory buffer.
    /// </summary>
    private class MemoryBufferStream : MemoryStream
    {
      private readonly Action<MemoryStream> _onDispose;

      public MemoryBufferStream(Action<MemoryStream> onDispose)
      {
        _onDispose = onDispose;
      }

      /// <summary>
      /// The base disposal runs first; MemoryStream.ToArray still works on a disposed stream, so
      /// the callback can read the buffered bytes.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        base.Dispose(disposing);
        _onDispose(this);
      }
    }

    /// <summary>
    /// Writes memory-buffer stream into given one. 
    /// New MemoryStream object is returned with affected Dispose to save buffer.
    /// </summary>
    /// <param name="stream">Stream which will receive memory buffer when disposed</param>
    /// <returns>Memory-buffer stream</returns>
    public static Stream UseMemoryBuffer(this Stream stream)
    {
      // After copying, the target stream is disposed as well, so its lifetime ends with the
      // buffer's.
      return new MemoryBufferStream(e =>
      {
        // NOTE: Write buffer only if given stream is opened. Should not throw if data was already saved.
        if (stream.CanWrite)
        {
          var data = e.ToArray();
          stream.Write(data, 0, data.Length);
          stream.Dispose();
        }
      });
    }
  }

  /// <summary>
  /// Provides mechanism of connection keep alive
  /// </summary>
  /// <typeparam name="T0">connection type</typeparam>
  internal class KeepAliveTracker<T0> : IDisposable
  {
    private readonly Action<T0> _kill;
    private readonly Func<T0, bool> _isRunning;
    private readonly int _keepAlivePeriodSeconds;

    /// <summary>
    /// Holds one CancellationTokenSource per item; cancelling it stops that item's pending check.
    /// </summary>
    private readonly ConcurrentDictionary<T0, CancellationTokenSource> _tokens =
      new();


    public KeepAliveTracker(Func<T0, bool> isRunning, Action<T0> kill, int keepAlivePeriodSeconds = 60)
    {
      _kill = kill;
      _isRunning = isRunning;
      _keepAlivePeriodSeconds = keepAlivePeriodSeconds;
    }

    /// <summary>
    /// Each call cancels any pending delay and starts a fresh one; with the default 60 seconds, the
    /// check runs 60000 ms after the latest call.
    /// </summary>
    public void KeepAlive(T0 item)
    {
      _tokens.AddOrUpdate(item,
        key =>
        {
          var cts = new CancellationTokenSource();
          // The continuation shares the token, so cancelling the source stops both the delay and
          // the check.
          Task.Delay(_keepAlivePeriodSeconds * 1000, cts.Token).ContinueWith(task =>
            {
              // Re-arming from the check goes through the update path, which replaces the finished
              // source with a new one.
              if (_isRunning(item))
                KeepAlive(item);
              else
                Remove(item);
            },
            cts.Token);
          return cts;
        },
        (key, cts) =>
        {
          // The old source is cancelled before the new one is stored, so an earlier timer can no
          // longer fire its check.
          cts.Cancel();
          cts = new CancellationTokenSource();
          Task.Delay(_keepAlivePeriodSeconds * 1000, cts.Token).ContinueWith(task =>
            {
              if (_isRunning(item))
                KeepAlive(item);
              else
                Remove(item);
            },
            cts.Token);
          return cts;
        });
    }

    private void Remove(T0 item)
    {
      // The kill runs only when this call actually removes the entry, so an item is killed at most
      // once per tracking.
      if (_tokens.TryRemove(item, out _))
        _kill(item);
    }

    /// <summary>
    /// Cancels all pending checks without invoking the kill callback for any item.
    /// </summary>
    public void Dispose()
    {
      foreach (var cts in _tokens.ToArray().Select(e => e.Value))
      {
        cts.Cancel();
      }
    }
  }
}
