using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources;
using GrapeCity.ActiveReports.Export.Word.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.IO.Mht;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using RE = GrapeCity.ActiveReports.Core.Export.Word;

namespace GrapeCity.ActiveReports.Export.Word.Page
{
    using Resources = GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources.Resources;
    /// <summary>
    /// The Word Export render extension
    /// </summary>
    public sealed class WordRenderingExtension : IRenderingExtension, IConfigurable
    {
        /// <summary>
        /// Creates a new instance of the WordRenderingExtension
        /// </summary>
        public WordRenderingExtension()
        {
        }

        /// <summary>
        /// Renders the report to the given streams
        /// using the default settings.
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <param name="report">Report object it must be the same object that used to call PageAllocationStarted,
        ///     PageAllocationComplete, BandAllocationProgress, ShowCompletionDialog.</param>
        /// <param name="streams">A StreamProvider that provides streams
        ///     to write the output of the render extension.</param>
        public void Render(IReport report,
                           StreamProvider streams)
        {
            Render(
                report,
                streams,
                new NameValueCollection(),
                CancellationToken.None);
        }

        /// <summary>
        /// Renders the report to the given streams
        /// using the specified settings.
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <param name="report">Report object it must be the same object that used to call PageAllocationStarted,
        ///     PageAllocationComplete, BandAllocationProgress, ShowCompletionDialog.</param>
        /// <param name="streams">A StreamProvider that provides streams to
        ///     write the output of the render extension.</param>
        /// <param name="settings">Settings collection to be used during rendering.</param>
        public void Render(IReport report,
                           StreamProvider streams,
                           NameValueCollection settings)
        {
            Render(report, streams, settings, CancellationToken.None);
        }

        /// <summary>
        /// Renders the report to the given streams using the specified settings and specified cancellation token.
        /// </summary>
        /// <remarks>
        /// Canceling operation may be useful when you want to stop a report that produce too many pages
        /// from being rendered or in general any situation.
        /// The cancellation operation only depends on the render extension and
        /// not the whole rendering process, so a report that is in the process of execution can't be canceled.
        /// </remarks>
        /// <param name="report">Report object it must be the same object that used to call PageAllocationStarted,
        /// PageAllocationComplete, BandAllocationProgress, ShowCompletionDialog.</param>
        /// <param name="streams">A StreamProvider that provides streams to
        /// write the output of the render extension.</param>
        /// <param name="settings">Settings collection to be used during rendering.</param>
        /// <param name="cancel">A Cancellation token that indicate the rendering must be canceled.</param>
        public void Render(IReport report,
                           StreamProvider streams,
                           NameValueCollection settings, 
                           CancellationToken cancel)
        {
            // Both checks run before the settings are read, so bad arguments fail before any
            // output stream is created.
            if (report == null)
                throw new ArgumentException(Resources.GetString(ResourceKey.ReportNullMessage), "report");
            if (streams == null)
                throw new ArgumentException(Resources.GetString(ResourceKey.StreamsNullMessage), "streams");

            var sets = new Export.Word.Page.Settings();
            if (settings != null)
                sets.DeserializeSettings(settings);

            try
            {
                // A per-report font factory takes precedence; the global fonts are used only when
                // the report supplies none.
                var fonts = report.GetService(typeof(IFontsFactory)) as IFontsFactory ?? GlobalFonts.Fonts;
                var textMetrics = new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings
                {
                    LineBreaking = sets.LineBreaking ?? report.GetLineBreaking(),
                });

                if (sets.IsDocx)
                {
                    // Updating the table of contents automatically requires macros, so the file is
                    // written as docm instead of docx.
                    var docm = sets.TOCAutoUpdate;

                    // create streams for docx or docm output
                    streams.CreatePrimaryStream("application/word", docm ? "docm" : "docx");
                    using (var stream = streams.GetPrimaryStream().OpenStream())
                    {
                        // The OpenXml settings are built from the raw collection, while font
                        // embedding comes from the parsed settings, so the enum is mapped here
                        // explicitly.
                        var openXmlSettings = new RE.Settings.WordExportSettings(settings);
                        openXmlSettings.EmbedFonts = sets.FontEmbeddingMode == FontEmbeddingMode.True ?
                            RE.Settings.FontsEmbeddingMode.All :
                            RE.Settings.FontsEmbeddingMode.None;

                        // The callback returns the first matching font file for embedding, or null
                        // when no installed font matches, leaving that font out.
                        RE.DocxRenderer.Render(report, stream, openXmlSettings, new DocRenderersFactory(fonts), cancel, textMetrics, fontInfo =>
                        {
                            var font = fonts
                                        .GetFonts(fontInfo)
                                        .FirstOrDefault();

                            if (font == null)
                                return null;

                            return new FontData(font);
                        });

                        // Encryption runs after rendering, while the primary stream is still open,
                        // and rewrites its contents in place.
                        Encrypt(stream, sets.SecuritySettings);
                    }
                }
                else
                {
                    if (sets.UseMhtOutput)
                    {
                        // The report name becomes the archive base name; an empty name falls back
                        // to "MhtReport" so the parts still have a file name.
                        var fileName = Path.GetFileNameWithoutExtension(report.Name);
                        if (string.IsNullOrEmpty(fileName))
                            fileName = "MhtReport";

                        var streamProvider = new MhtStreamProvider(fileName);

                        try
                        {
                            using (var renderer = new WordRenderer(report, streamProvider, sets, new DocRenderersFactory(fonts), textMetrics))
                            {
                                renderer.Render(cancel);
                            }
                        }
                        finally
                        {
                            // Finish runs in finally so the archive is assembled even when
                            // rendering throws or is cancelled; the web viewer receives a Word
                            // content type instead of MIME mail.
                            var contentType = sets.WebViewer ? "application/word" : "message/rfc822";
                            streamProvider.Finish(streams, contentType, "doc");
                        }
                    }
                    else
                    {
                        using (var renderer = new WordRenderer(report, streams, sets, new DocRenderersFactory(fonts), textMetrics))
                        {
                            renderer.Render(cancel);
                        }
                    }
                }
            }
            catch
            {
                // Any failure removes the partially written streams before the exception is
                // rethrown to the caller.
                streams.CleanUpOnError();
                throw;
            }
        }

        /// <summary>
        /// Gives the docx renderer access to a font file on disk, opened fresh for each call.
        /// </summary>
        class FontData : RE.IFontData
        {
            Font _font;

            public FontData(Font font)
            {
                _font = font;
            }

            public Stream OpenStream()
            {
                return File.OpenRead(_font.FontPath);
            }

            public string MimeType => "application/x-font-ttf";
        }

        internal static void Encrypt(Stream stream, WordSecurity securitySettings)
        {
            // Without a password the document is left unencrypted and untouched.
            if (string.IsNullOrEmpty(securitySettings.Password))
                return;

            using (var memoryStream = new MemoryStream())
            {
                // The encrypted package is built in memory first because the source stream is also
                // the destination.
                stream.Position = 0;
                GrapeCity.SpreadBuilder.EncryptedOpenXmlTools.Export(stream, memoryStream, securitySettings.Password);
                stream.Position = 0;
                memoryStream.WriteTo(stream);
                // else extra data is left in the stream and the document cannot be opened
                stream.SetLength(memoryStream.Length);
            }
        }

        /// <summary>
        /// Gets the supported settings.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public ISettings GetSupportedSettings()
        {
            // Defaults to flow layout; pass true to get the settings for fixed page layout.
            return GetSupportedSettings(false);
        }

        /// <summary>
        /// Gets the supported settings.
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <param name="fpl">Whether the fixe page layout is used</param>
        public ISettings GetSupportedSettings(bool fpl)
        {
            return new Settings {FixedPageLayout = fpl};
        }
    }
}
