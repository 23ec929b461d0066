/*
 * Exports a structured report as a Word package written to the caller's stream. RenderImpl checks
 * the settings and font inputs and creates a WordprocessingDocument. It then runs the layout
 * writers in a fixed order, ending with the font embedder when every font is to be embedded. A
 * FontsTracker, passed to the content and body writers, links those steps. Cancellation is
 * swallowed, and ZipPatcher then works on the closed package.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Word
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using IWordprocessingDocumentType = DocumentFormat.OpenXml.WordprocessingDocumentType;
    using WordPageSection = GrapeCity.ActiveReports.Core.Export.Word.Page.Layout;
    using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Tools;

    /// <summary>
    /// Docx file renderer 
    /// </summary>
    public static class DocxRenderer
    {
        /// <summary>
        /// Render the structured report into the docx file stream
        /// </summary>
        /// <param name="report">Structured report</param>
        /// <param name="stream">Exported data stream</param>
        /// <param name="wordSettings">Export params</param>
        /// <param name="renderersFactory">Ract factory</param>
        public static void Render(IReport report, Stream stream, WordExportSettings wordSettings, IRenderersFactory renderersFactory) 
            => Render(report, stream, wordSettings, renderersFactory, CancellationToken.None, null);

        /// <summary>
        /// Render the structured report into the docx file stream
        /// </summary>
        /// <param name="report">Structured report</param>
        /// <param name="stream">Exported data stream</param>
        /// <param name="wordSettings">Export params</param>
        /// <param name="renderersFactory">Ract factory</param>
        public static void Render(IReport report, Stream stream, WordExportSettings wordSettings,
            IRenderersFactory renderersFactory, CancellationToken cancel, ActiveReports.Drawing.IFontNameResolver fontNameResolver) 
            => RenderImpl(report, stream, wordSettings, renderersFactory, cancel, fontNameResolver, null);

        /// <summary>
        /// Render the structured report into the docx file stream
        /// </summary>
        /// <param name="report">Structured report</param>
        /// <param name="stream">Exported data stream</param>
        /// <param name="wordSettings">Export params</param>
        /// <param name="renderersFactory">Ract factory</param>
        public static void Render(IReport report, Stream stream, WordExportSettings wordSettings,
            IRenderersFactory renderersFactory, CancellationToken cancel, ActiveReports.Drawing.IFontNameResolver fontNameResolver,
            Func<FontInfo, IFontData> fontsDataProvider) 
            => RenderImpl(report, stream, wordSettings, renderersFactory, cancel, fontNameResolver, fontsDataProvider);

        /// <summary>
        /// Shared body of the public Render overloads. The shorter overloads pass
        /// CancellationToken.None and null for the font name resolver or the font data function.
        /// </summary>
        private static void RenderImpl(IReport report, Stream stream, WordExportSettings wordSettings,
            IRenderersFactory renderersFactory, CancellationToken cancel, IFontNameResolver fontNameResolver,
            Func<FontInfo, IFontData> fontsDataResolver)
        {
            new Validator().ValidateAndTrow(wordSettings);
            // The 'as' cast yields null when the service is missing or of another type, and that
            // value goes on unchanged to the setup and content writers.
            var internalReport = ((IServiceProvider)report).GetService(typeof(PageReportModel.Report)) as PageReportModel.Report;
            var isTocPresent = wordSettings.TOCAutoUpdate;

            // Embedding all fonts needs a way to load font data, so this combination is rejected
            // before anything is written to the stream.
            if (wordSettings.EmbedFonts == FontsEmbeddingMode.All && fontsDataResolver == null)
                throw new ArgumentOutOfRangeException(nameof(fontsDataResolver),
                    "Fonts data resolving function must be specified to embed fonts in to the document.");
            // A tracker exists only in FontsEmbeddingMode.All. In other modes the writers receive
            // null in its place.
            FontsTracker fontsTracker = wordSettings.EmbedFonts == FontsEmbeddingMode.All
                ? new FontsTracker()
                : null;
            try
            {
                // The document is created with autoSave true, so leaving this using block saves
                // the package to the stream before ZipPatcher runs below.
                using (var document = CreateDocument(stream, isTocPresent))
                {
                    // Order matters here: setup runs first on the empty main part, and the writers
                    // that receive the tracker run before FontEmbedder reads it.
                    WordPageSection.DocumentSetup.Prepare(document, report, internalReport);
                    WordPageSection.ContentWriter.Write(document, report, internalReport, fontNameResolver, fontsTracker);
                    // The cast requires the IReport passed in to be a ReportBase.
                    WordPageSection.DocumentWriter.Write(document, (ReportBase)report, wordSettings, renderersFactory, cancel, fontNameResolver, fontsTracker);
                    WordPageSection.SettingsWriter.Write(document, wordSettings);
                    WordPageSection.StylesWriter.Write(document, wordSettings);
                    WordPageSection.PackagePropertiesWriter.Write(document, wordSettings);
                    WordPageSection.SettingsWriter2.Write(document, wordSettings);
                    if (fontsTracker != null && fontsDataResolver != null)
                    {
                        WordPageSection.FontEmbedder.Write(document, fontsTracker.GetFontInfos(), fontsDataResolver);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //no-op
            }

            // This also runs after cancellation, because the catch drops only
            // OperationCanceledException. Any other exception skips the patch.
            WordPageSection.ZipPatcher.Patch(stream);
        }
        private static WordprocessingDocument CreateDocument(Stream stream, bool macroEnabled)
        {
            // Example: TOCAutoUpdate true gives MacroEnabledDocument, and false gives Document.
            IWordprocessingDocumentType type = macroEnabled ? IWordprocessingDocumentType.MacroEnabledDocument : IWordprocessingDocumentType.Document;
            var document = WordprocessingDocument.Create(stream, type, true);
            // The main part starts with an empty Document root that the writers fill later.
            document.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document();

            return document;
        }


        private class FontsTracker : WordPageSection.IFontTracker
        {
            public void TrackFont(FontInfo fontInfo)
            {
                // Size is pinned to 10 and decoration is cleared, so uses that differ only in size
                // or decoration build FontInfo values from the same arguments. The HashSet then
                // keeps one entry per family, style and weight.
                var entry = new FontInfo(fontInfo.Family, 10, fontInfo.Style, fontInfo.Weight, FontDecoration.None);
                _fontInfos.Add(entry);
            }

            public FontInfo[] GetFontInfos()
            {
                return _fontInfos.ToArray();
            }

            private readonly HashSet<FontInfo> _fontInfos = new HashSet<FontInfo>();
        }

        private class Validator : ValidatorBase<WordExportSettings>
        {
            public Validator()
            {
                // DPI must be positive on both axes. Zero or negative values fail with these
                // messages.
                this.RuleFor(settings => settings.DpiX).GreaterThan(0, "'DpiX' must be greater than 0");
                this.RuleFor(settings => settings.DpiY).GreaterThan(0, "'DpiY' must be greater than 0");
            }
        }
    }
}
