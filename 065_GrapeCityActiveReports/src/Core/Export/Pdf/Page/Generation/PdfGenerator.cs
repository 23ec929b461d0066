/*
 * Builds a PDF from rendered report pages and writes it to the stream given to the constructor.
 * Init must run first: it reads the report's license level, creates the image manager, the
 * never-embed font set, the text metrics provider and the GcPdfDocument, then applies the
 * version-dependent conformance, metadata, viewer preferences, encryption and attachments. Each
 * NewPage call adds a page, stamps any watermark annotations on it and returns a drawing canvas
 * whose input fields feed the shared form field builder and tag tree. Dispose finishes the output:
 * it either ends a streamed document, or applies font exclusions, merges the extra PDF files and
 * then signs or saves, before releasing the shared state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Actions;
using GrapeCity.Documents.Pdf.Annotations;
using GrapeCity.Documents.Pdf.Graphics;
using GrapeCity.Documents.Pdf.Security;
using GrapeCity.Documents.Pdf.Spec;
using GrapeCity.Documents.Pdf.Structure;
using GrapeCity.Documents.Text;
using FontEmbedding = GrapeCity.ActiveReports.Export.Pdf.Settings.FontEmbedding;
using PdfPermissions = GrapeCity.ActiveReports.Export.Pdf.Settings.PdfPermissions;
using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion;

/// <summary>
/// PDF generator which takes rendered document pages and produces a PDF.
/// </summary>
namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation
{
  /// <summary>
  /// Settings are captured by the constructor; the document, fonts, images and form state are
  /// created in Init, used by NewPage and finished in Dispose.
  /// </summary>
  internal sealed class PdfGenerator : IGenerator, IDisposable, IWatermarkSupported
  {
   
    private const string DefaultUaTitle = "ActiveReports Pdf Export";
    internal const string LicenseKey = "YOUR-LICENSE-KEY";
    /// <summary>
    /// Passed to the size converter in NewPage as the scale for page sizes.
    /// </summary>
    private const int PointsPerInch = 72;

    private readonly Stream _outputStream;
    private readonly GrapeCity.ActiveReports.Extensibility.Rendering.IRenderersFactory _factory;
    /// <summary>
    /// Starts from the settings value, but Init overwrites it from the report's license level;
    /// NewPage uses it to enable form fields and to choose font style emulation.
    /// </summary>
    private bool _professionalEdition;
    private readonly RenderingInfo _renderingInfo;
    private readonly GrapeCity.ActiveReports.Export.Pdf.Settings.DocumentInfo _documentInfo;
    private readonly SecurityInfo _securityInfo;
    private readonly GrapeCity.ActiveReports.Export.Pdf.Settings.ViewerPreferences _viewerPreferences;
    private readonly SigningInfo _signingInfo;
    /// <summary>
    /// A certificate means Dispose signs the document instead of saving it, and it also turns off
    /// the streamed StartDoc/EndDoc path.
    /// </summary>
    private bool Signed => _signingInfo.Certificate != null;
    private ImageManager _imageManager;
    private WatermarkSettings _watermark;
    private WatermarkSettings _contentWatermark;
    private IFontsFactory _fonts;
    private GrapeCity.ActiveReports.Drawing.ITextMetricsProvider _metricsProvider;
    private readonly IImageConverterService _converterService;
    private readonly LineBreakingAlgorithm _lineBreaking;
    /// <summary>
    /// Font family names, compared case-insensitively; filled in Init and applied to the font
    /// handlers in Dispose.
    /// </summary>
    private HashSet<string> _neverEmbedFonts;
    private FormFieldBuilder _formFields;
    /// <summary>
    /// Null until Init and reset to null at the end of Dispose, so a second Dispose skips
    /// finalization.
    /// </summary>
    private GcPdfDocument _doc;
    /// <summary>
    /// Created only when NeedsFormFields is true; otherwise it stays null and is passed as null to
    /// the canvases and the interactivity writer.
    /// </summary>
    private TagTreeBuilder _acroForm;
    private InteractivityWriter _interactivityWriter;
    public readonly List<GrapeCity.ActiveReports.Core.Export.Pdf.Settings.AdditionalMetadataInfo> _additionalMetadata;
    public readonly List<GrapeCity.ActiveReports.Core.Export.Pdf.Settings.AttachmentInfo> _attachments;

    /// <summary>
    /// Creates an instance of <see cref="PdfGenerator"/>.
    /// </summary>
    /// <param name="outputStream">A stream where pdf output will be written.</param>
    /// <param name="renderersFactory"><see cref="IRenderersFactory"/> used for rendering pdf components.
    /// <see cref="GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance"/> is used if assigned <see langword="null"/>.</param>
    /// <param name="settings">Settings of PDF generation process.</param>
    /// <param name="fonts">An instance of <see cref="IFontsFactory"/> (<see cref="FontsFactory.Instance"/> by default).</param>
    /// <param name="watermark">Information about watermark or <see langword="null"/> if no watermark is needed.</param>
    /// <param name="contentWatermark">Information about content watermark or <see langword="null"/> if no content watermark is needed.</param>
    /// <param name="converterService"><see cref="IImageConverterService"/> to use when converting for pdf export.</param>
    /// <param name="lineBreaking">Line breaking algorithm settings.</param>
    public PdfGenerator(Stream outputStream, IRenderersFactory renderersFactory,
      PdfSettings settings, IFontsFactory fonts, WatermarkSettings watermark, WatermarkSettings contentWatermark,
      IImageConverterService converterService, LineBreakingAlgorithm lineBreaking)
    {
      _outputStream = outputStream;
      // A null factory falls back to the shared renderers factory instance.
      _factory = renderersFactory ?? RenderersFactory.Instance;
      _renderingInfo = settings.RenderingInfo;
      _documentInfo = settings.DocumentInfo;
      _securityInfo = settings.SecurityInfo;
      _viewerPreferences = settings.ViewerPreferences;
      _signingInfo = settings.SigningInfo;
      _fonts = fonts ?? FontsFactory.Instance;
      _converterService = converterService;
      _lineBreaking = lineBreaking;
      _watermark = watermark;
      _contentWatermark = contentWatermark;
      // Only an initial value; Init replaces it before any page is made.
      _professionalEdition = settings.ProfessionalEdition;
      _additionalMetadata = settings.AdditionalMetadata;
      _attachments = settings.Attachments;
    }

    /// <summary>
    /// Closes the resources that are in use.
    /// </summary>
    void IDisposable.Dispose()
    {
      // Nothing is finished when Init never ran or Dispose already completed.
      if (_doc != null)
      {
        _interactivityWriter?.Dispose();

        // Same condition under which Init called StartDoc; pages have already been streamed, so
        // EndDoc completes the output and the font exclusion, merging and signing steps below are
        // not applied.
        if (_renderingInfo.OptimizeLargeDocument && !Signed)
        {
          _doc.EndDoc();
        }
        else
        {
          // Runs after all pages are drawn, when the document's font handlers are known; listed
          // families are marked not embedded even if the document-wide mode embeds fonts.
          if (_neverEmbedFonts.Count > 0)
          {
            foreach (var fontHandler in _doc.FontHandlers)
              if (_neverEmbedFonts.Contains(fontHandler.Font.FontFamilyName))
                fontHandler.EmbedMode = FontEmbedMode.NotEmbed;
          }

          // The prepended file is read fully into memory, loaded into a fresh licensed document
          // and merged at index 0. Init throws for PDF/A and PDF/UA when this path is set, so
          // merging happens only for plain PDF versions.
          if (!string.IsNullOrEmpty(_documentInfo.DocumentToAddBeforeReport))
          {
            var stream = new MemoryStream(File.ReadAllBytes(_documentInfo.DocumentToAddBeforeReport));
            var doc = NewDoc();
            doc.Load(stream);
            var options = new MergeDocumentOptions
            {
              Index = 0,
              CopyDocumentLevelEmbeddedFiles = true,
              CopyFields = true,
              OutlineMergeMode = OutlineMergeMode.Merge,
              DestinationOutlines = _doc.Outlines,
              DestinationStructTreeItems = new StructTreeItemCollection(),
              MergeStructTree = true
            };
            // The current structure tree's top-level items are gathered into the destination
            // collection, so MergeStructTree combines the incoming tags with the existing ones.
            foreach (var item in _doc.StructTreeRoot.Children)
              options.DestinationStructTreeItems.Add(item);
            _doc.MergeWithDocument(doc, options);
          }

          // Same steps as the prepend block, but with Index -1 for the document added after the
          // report.
          if (!string.IsNullOrEmpty(_documentInfo.DocumentToAddAfterReport))
          {
            var stream = new MemoryStream(File.ReadAllBytes(_documentInfo.DocumentToAddAfterReport));
            var doc = NewDoc();
            doc.Load(stream);
            var options = new MergeDocumentOptions
            {
              Index = -1,
              CopyDocumentLevelEmbeddedFiles = true,
              CopyFields = true,
              OutlineMergeMode = OutlineMergeMode.Merge,
              DestinationOutlines = _doc.Outlines,
              DestinationStructTreeItems = new StructTreeItemCollection(),
              MergeStructTree = true
            };
            foreach (var item in _doc.StructTreeRoot.Children)
              options.DestinationStructTreeItems.Add(item);
            _doc.MergeWithDocument(doc, options);
          }

          // PdfSigner receives the whole document and the output stream; unsigned output is saved
          // with the configured linearization flag.
          if (Signed)
            PdfSigner.Sign(_doc, _signingInfo, _outputStream, _fonts);
          else
            _doc.Save(_outputStream, _renderingInfo.Linearization);
        }

        _doc = null;
      }

      // References are dropped and the image manager is disposed whether or not a document was
      // ever created.
      _neverEmbedFonts = null;
      _watermark = null;
      _fonts = null;
      _metricsProvider = null;
      if (_imageManager != null)
      {
        _imageManager.Dispose();
        _imageManager = null;
      }
    }

    GrapeCity.ActiveReports.Drawing.ITextMetricsProvider IGenerator.MetricsProvider => _metricsProvider;
    IRenderersFactory IGenerator.RenderersFactory => _factory;

    /// <summary>
    /// Both the report document and every loaded merge document are created with the same license
    /// key.
    /// </summary>
    private GcPdfDocument NewDoc() => new GcPdfDocument(LicenseKey);

    /// <summary>
    /// Chosen by Init only for PDF/A-1a and PDF/A-1b. It runs each image through the converter
    /// service, then decodes it into a GcBitmap that is flattened to be opaque.
    /// </summary>
    private sealed class ConvertingImageManager : ImageManager
    {
      private readonly IImageConverterService _converterService;

      public ConvertingImageManager(IImageConverterService converterService = null) : base(null)
      {
        _converterService = converterService;
      }
      protected override GrapeCity.Documents.Drawing.IImage LoadGcImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo info, string imageId)
      {
        // When there is no service, or the service returns null, the original image info is used
        // unchanged.
        info = _converterService?.Convert(info) ?? info;
        var bitmap = new GcBitmap();
        bitmap.ApplyLicenseKey(PdfGenerator.LicenseKey);
        bitmap.Load(info.Stream);
        // Transparent pixels are composited onto white, so the returned bitmap has no alpha.
        bitmap.ConvertToOpaque(System.Drawing.Color.White);
        return bitmap;
      }
    }

    void IGenerator.Init(IReport report)
    {
      // True for the Professional and ProfessionalTrial license levels; the same value is stored
      // in _professionalEdition.
      bool evaluation = _professionalEdition = report.LicenseLevel == LicenseLevel.ProfessionalTrial || report.LicenseLevel == LicenseLevel.Professional;
      // PDF/A-1a and PDF/A-1b get the converting manager; every other version gets the plain
      // ImageManager.
      _imageManager = _renderingInfo.Version != PdfVersion.PdfA1a && _renderingInfo.Version != PdfVersion.PdfA1b
        ? new ImageManager(_converterService)
        : new ConvertingImageManager(_converterService);
      // The NeverEmbedFonts list is parsed only when evaluation is true, the version is neither
      // PDF/A nor PDF/UA and EmbedFonts is None; otherwise the set is empty and Dispose skips its
      // font loop.
      _neverEmbedFonts = evaluation && !IsPdfA && !IsPdfUa && _renderingInfo.EmbedFonts == FontEmbedding.None
        ? new HashSet<string>(NeverEmbedFontParser.ParseNeverEmbedFonts(_renderingInfo.NeverEmbedFonts, _fonts), StringComparer.InvariantCultureIgnoreCase)
        : new HashSet<string>();
      // Font style emulation is None when evaluation is true and SynthesisOnly otherwise, matching
      // the choice NewPage passes to each canvas.
      _metricsProvider = new TextMetricsProvider(_fonts, new TextMetricsProvider.TextSettings
      {
        LineBreaking = _lineBreaking,
        FontStyleEmulation = evaluation ? EmulateFontStyle.None : EmulateFontStyle.SynthesisOnly

      });
      // The tag tree builder below takes this document, so the document must exist first.
      _doc = NewDoc();
      if (NeedsFormFields)
        _acroForm = new TagTreeBuilder(_doc, _renderingInfo.Version);
      _doc.CompressionLevel = _renderingInfo.Compression;
      _doc.ImageOptions.JpegQuality = 100;
      _doc.PdfFontFormat = PdfFontFormat.Cff;
      // For PDF/A or PDF/UA with EmbedFonts None, embedding is forced to EmbedAll; every other
      // case is mapped by ConvertFontEmbedding. Example: PdfUA1 with None gives EmbedAll, while
      // Pdf17 with None gives NotEmbed.
      _doc.FontEmbedMode = (IsPdfA || IsPdfUa) && _renderingInfo.EmbedFonts == FontEmbedding.None
        ? FontEmbedMode.EmbedAll
        : ConvertFontEmbedding(_renderingInfo.EmbedFonts);
      _doc.PdfVersion = GetVersionString(_renderingInfo.Version);
      _doc.ConformanceLevel = GetConformanceLevel(_renderingInfo.Version);

      // Adding external documents before or after the report is rejected for PDF/A and PDF/UA
      // output.
      if (IsPdfA || IsPdfUa)
      {
        if (!string.IsNullOrEmpty(_documentInfo.DocumentToAddBeforeReport))
          throw new InvalidOperationException("Resources.DocumentToAddBeforeReportException");
        if (!string.IsNullOrEmpty(_documentInfo.DocumentToAddAfterReport))
          throw new InvalidOperationException("Resources.DocumentToAddAfterReportException");
      }

      // PDF/UA output is marked as tagged and records part 1 or 2. UA-2 always gets a revision,
      // using a fixed fallback when RevisionDate is empty; UA-1 gets one only when RevisionDate is
      // supplied.
      if (IsPdfUa)
      {
        _doc.MarkInfo.Marked = true;
        _doc.Metadata.PdfUa = (IsPdfUa2 ? 2 : 1);

        if (IsPdfUa2)
          _doc.Metadata.PdfUaRev = string.IsNullOrEmpty(_documentInfo.RevisionDate) ? "2024" : _documentInfo.RevisionDate;
        else if (!string.IsNullOrEmpty(_documentInfo.RevisionDate))
          _doc.Metadata.PdfUaRev = _documentInfo.RevisionDate;

        // The title falls back to the application name and then to DefaultUaTitle. It is written
        // back into _documentInfo so the DocumentInfo.Title set below gets the same value.
        // DisplayTitle is forced on in the viewer preferences that are copied later.
        if (string.IsNullOrEmpty(_documentInfo.Title))
          _documentInfo.Title = !string.IsNullOrEmpty(_documentInfo.Application) ? _documentInfo.Application : DefaultUaTitle;
        _doc.Metadata.Title = _documentInfo.Title;
        _viewerPreferences.DisplayTitle = true;
        // The language comes from the report culture, then the current thread culture, then
        // "en-US"; an invariant culture has an empty name and so falls through.
        _doc.Lang = !string.IsNullOrEmpty(report.Culture.Name) ? report.Culture.Name : Thread.CurrentThread.CurrentCulture?.Name ?? "en-US";
      }

      // PDF/A-4 gets the same tagging and title fallback as PDF/UA, and a PdfRev that uses a fixed
      // fallback when RevisionDate is empty.
      if (IsPdfA4)
      {
        _doc.MarkInfo.Marked = true;
        _doc.Metadata.PdfRev = string.IsNullOrEmpty(_documentInfo.RevisionDate) ? "2020" : _documentInfo.RevisionDate;
        if (string.IsNullOrEmpty(_documentInfo.Title))
          _documentInfo.Title = !string.IsNullOrEmpty(_documentInfo.Application) ? _documentInfo.Application : DefaultUaTitle;
        _doc.Metadata.Title = _documentInfo.Title;
        _viewerPreferences.DisplayTitle = true;
      }

      // Print-on-open is not applied to PDF/A or PDF/UA output.
      if (_renderingInfo.PrintOnOpen && !IsPdfA && !IsPdfUa)
        _doc.OpenAction = new ActionNamed("Print");

      _doc.Metadata.Creators.Add(_documentInfo.Author);
      _doc.Metadata.Keywords.AddRange(_documentInfo.Keywords.ParseKeywords());
      _doc.Metadata.CreatorTool = _doc.Metadata.Producer = _documentInfo.Application;


      // PDF/A-4 removes the Info dictionary entirely, so only the Metadata values set above
      // describe the document.
      if (IsPdfA4)
        _doc.DocumentInfo = null;
      else
      {
        _doc.DocumentInfo.Author = _documentInfo.Author;
        _doc.DocumentInfo.Creator = _documentInfo.Application;
        _doc.DocumentInfo.Producer = _documentInfo.Application;
        // Uses the local time at which Init runs.
        _doc.DocumentInfo.CreationDate = DateTime.Now;
        _doc.DocumentInfo.Keywords = _documentInfo.Keywords;
        _doc.DocumentInfo.Subject = _documentInfo.Subject;
        _doc.DocumentInfo.Title = _documentInfo.Title;
      }
      _doc.ViewerPreferences.CenterWindow = _viewerPreferences.CenterWindow;
      _doc.ViewerPreferences.DisplayDocTitle = _viewerPreferences.DisplayTitle;
      _doc.ViewerPreferences.FitWindow = _viewerPreferences.FitWindow;
      _doc.ViewerPreferences.HideMenubar = _viewerPreferences.HideMenubar;
      _doc.ViewerPreferences.HideToolbar = _viewerPreferences.HideToolbar;
      _doc.ViewerPreferences.HideWindowUI = _viewerPreferences.HideWindowUI;
      _doc.ViewerPreferences.PageMode = _viewerPreferences.DisplayMode;
      // PDF 1.6 gets only print scaling. PDF 1.7, PDF 2.0, PDF/A-2 to 4 and PDF/UA get duplex,
      // copies, scaling, tray selection and print range. Other versions, such as 1.2 to 1.5 and
      // PDF/A-1, get none of these.
      if (_renderingInfo.Version == PdfVersion.Pdf16)
      {
        _doc.ViewerPreferences.PrintScaling = _viewerPreferences.PageScaling == PageScaling.None
          ? GrapeCity.Documents.Pdf.PrintScaling.None
          : GrapeCity.Documents.Pdf.PrintScaling.AppDefault;
      }
      else if (_renderingInfo.Version == PdfVersion.Pdf17 || _renderingInfo.Version == PdfVersion.Pdf20 || IsPdfA2 || IsPdfA3 || IsPdfA4 || IsPdfUa)
      {
        // Simplex and DuplexFlipLongEdge map directly; any other duplex value becomes
        // DuplexFlipShortEdge.
        _doc.ViewerPreferences.Duplex = _viewerPreferences.DuplexMode == DuplexMode.Simplex
          ? Duplex.Simplex : _viewerPreferences.DuplexMode == DuplexMode.DuplexFlipLongEdge 
            ? Duplex.DuplexFlipLongEdge : Duplex.DuplexFlipShortEdge;
        _doc.ViewerPreferences.NumCopies = _viewerPreferences.NumberOfCopies;
        _doc.ViewerPreferences.PrintScaling = _viewerPreferences.PageScaling == PageScaling.None
          ? GrapeCity.Documents.Pdf.PrintScaling.None : GrapeCity.Documents.Pdf.PrintScaling.AppDefault;
        _doc.ViewerPreferences.PickTrayByPDFSize = _viewerPreferences.PaperSourceByPageSize;
        // A blank or whitespace range is skipped; otherwise the text is parsed by OutputRange.
        if (!string.IsNullOrWhiteSpace(_viewerPreferences.PrintPageRange))
        {
          _doc.ViewerPreferences.PrintPageRange = new GrapeCity.Documents.Common.OutputRange(_viewerPreferences.PrintPageRange);
        }
      }

      // Encryption uses an AES-256 revision 6 handler. Its three Encrypt flags are always true
      // inside this branch. Example: Permissions = AllowPrint | AllowCopy gives
      // FaithfulDigitalReproductions printing, CopyContent true and no editing permissions.
      if (_securityInfo != null && _securityInfo.Encrypt)
      {
        var handler = new StandardSecurityHandlerRev6
        {
          EncryptMetadata = _securityInfo.Encrypt,
          EncryptStreams = _securityInfo.Encrypt,
          EncryptStrings = _securityInfo.Encrypt,
          EncryptionAlgorithm = EncryptionAlgorithm.AES256,
          OwnerPassword = _securityInfo.OwnerPassword,
          UserPassword = _securityInfo.UserPassword,
          PrintingPermissions = GetPrintingPermissions(_securityInfo.Permissions),
          EditingPermissions = GetEditingPermissions(_securityInfo.Permissions),
          CopyContent = (_securityInfo.Permissions & PdfPermissions.AllowCopy) != 0,
          CopyContentAccessibility = (_securityInfo.Permissions & PdfPermissions.AllowAccessibleReaders) != 0,
        };
        _doc.Security.EncryptHandler = handler;
      }

      if (_additionalMetadata != null)
      {
        AdditionalMetadataExtensions.SetAdditionalMetadata(_doc, _additionalMetadata);
      }

      if (_attachments != null)
      {
        AttachmentExtensions.SetAttachments(_doc, _attachments, IsPdfA4F);
      }

      // When PDF/A-4f output has no embedded files after attachments are added, an empty
      // EmbeddedFiles name tree is written to the catalog instead.
      if (IsPdfA4F && _doc.EmbeddedFiles.Count == 0)
        AddEmbeddedFilesTree(_doc);

      // Same condition as in Dispose, which calls EndDoc in this mode. Signed output skips
      // streaming, because Dispose hands the complete _doc to PdfSigner.
      if (_renderingInfo.OptimizeLargeDocument && !Signed)
        _doc.StartDoc(_outputStream);

      // Both share _doc; the interactivity writer receives _acroForm, which may be null.
      _formFields = new FormFieldBuilder(_doc, _fonts);
      _interactivityWriter = new InteractivityWriter(_doc, _acroForm);
    }

    /// <summary>
    /// Null until Init has run.
    /// </summary>
    public IInteractivityRenderer InteractivityRenderer => _interactivityWriter;

    /// <summary>
    /// pageNumber is captured by the input-field callback, so the form fields are tied to this
    /// page.
    /// </summary>
    GrapeCity.ActiveReports.Drawing.IDrawingCanvas IGenerator.NewPage(int pageNumber, SizeF size)
    {
      var page = _doc.NewPage();

      // Same test as IsModernPdf. PDF 2.0 pages use structure tab order; PDF/UA pages that pass
      // this test use structure-then-rows order.
      bool tabsOrder = _renderingInfo.Version > PdfVersion.Pdf14 && !IsPdfA1;
      if (_renderingInfo.Version == PdfVersion.Pdf20)
        page.AnnotationsTabsOrder = AnnotationsTabsOrder.Structure;
      else if (IsPdfUa && tabsOrder)
        page.AnnotationsTabsOrder = AnnotationsTabsOrder.StructureThenRows;

      page.Size = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToSize(size, PointsPerInch);

      // Called through the interface because AddWatermark is implemented explicitly. The content
      // watermark is added before the main one, so its annotation comes first; a null watermark or
      // one with an empty title adds nothing.
      IWatermarkSupported supportedWatermarkProvider = this;
      supportedWatermarkProvider?.AddWatermark<WatermarkAnnotation>(_contentWatermark, page.Size, a => page.Annotations.Add(a));
      supportedWatermarkProvider?.AddWatermark<WatermarkAnnotation>(_watermark, page.Size, a => page.Annotations.Add(a));

      // Inputs drawn on the canvas call back here. Only in professional edition is the input added
      // to the form field builder, and each resulting widget is registered in the tag tree when
      // one exists.
      var canvas = PageCanvasFactory.CreateCanvas(
        page,
        _imageManager,
        _fonts,
        _lineBreaking,
        _acroForm,
        NeedsFormFields,
        IsPdfA1,
        _professionalEdition,
        _professionalEdition
          ? EmulateFontStyle.None
          : EmulateFontStyle.SynthesisOnly,
        (r, input) =>
        {
          if (_professionalEdition)
          {
            foreach (WidgetAnnotation widgetAnnotation in _formFields.AddInputToPage(pageNumber, r, input).Widgets)
            {
              _acroForm?.AddInputField(page, widgetAnnotation, input.Name, widgetAnnotation.Rect);
            }
          }
        });
      // Drawing is clipped to the page rectangle, in the same units as size.
      canvas.IntersectClip(new RectangleF(PointF.Empty, size));
      return canvas;
    }

    /// <summary>
    /// True for the a and u levels of PDF/A-1 to 3, for all PDF/A-4 variants and for PDF/UA; the b
    /// levels, PdfA2b and PdfA3b, and the PdfA1b version are excluded.
    /// </summary>
    internal bool NeedsFormFields => _renderingInfo.Version == PdfVersion.PdfA1a
      || _renderingInfo.Version == PdfVersion.PdfA2a
      || _renderingInfo.Version == PdfVersion.PdfA2u
      || _renderingInfo.Version == PdfVersion.PdfA3a
      || _renderingInfo.Version == PdfVersion.PdfA3u
      || IsPdfA4
      || IsPdfUa;

    internal bool IsPdfA => IsPdfA1 || IsPdfA2 || IsPdfA3 || IsPdfA4;

    internal bool IsPdfA1 => IsPdfA1Version(_renderingInfo.Version);

    internal bool IsPdfA2 => _renderingInfo.Version == PdfVersion.PdfA2a || _renderingInfo.Version == PdfVersion.PdfA2u || _renderingInfo.Version == PdfVersion.PdfA2b;

    internal bool IsPdfA3 => _renderingInfo.Version == PdfVersion.PdfA3a || _renderingInfo.Version == PdfVersion.PdfA3u || _renderingInfo.Version == PdfVersion.PdfA3b;

    internal bool IsPdfA4 => _renderingInfo.Version == PdfVersion.PdfA4 || _renderingInfo.Version == PdfVersion.PdfA4e || _renderingInfo.Version == PdfVersion.PdfA4f;

    internal bool IsPdfA4F => _renderingInfo.Version == PdfVersion.PdfA4f;

    internal bool IsPdfUa => IsPdfUa1 || IsPdfUa2;
    internal bool IsPdfUa1 => _renderingInfo.Version == PdfVersion.PdfUA1;
    internal bool IsPdfUa2 => _renderingInfo.Version == PdfVersion.PdfUA2;

    /// <summary>
    /// True for versions ordered above Pdf14 in the enum, except PDF/A-1a and PDF/A-1b.
    /// </summary>
    internal static bool IsModernPdf(PdfVersion version)
    {
      return version > PdfVersion.Pdf14 && !IsPdfA1Version(version);
    }

    internal static bool IsPdf20(PdfVersion version)
    {
      return version == PdfVersion.Pdf20;
    }

    internal static bool IsPdfA1Version(PdfVersion version)
    {
      return version == PdfVersion.PdfA1a || version == PdfVersion.PdfA1b;
    }

    /// <summary>
    /// Sets the catalog's Names entry to a dictionary holding an EmbeddedFiles name tree with an
    /// empty Names array, replacing any Names entry already there.
    /// </summary>
    internal static void AddEmbeddedFilesTree(GcPdfDocument doc)
    {
      PdfDict names = new PdfDict
      {
        [new PdfName("Names")] = new PdfArray()
      };
      PdfDict namesDict = new PdfDict
      {
        [new PdfName("EmbeddedFiles")] = names
      };
      doc.CatalogDictionary.Dict[new PdfName("Names")] = namesDict;
    }

    /// <summary>
    /// Each PDF/A value maps to its own conformance level; every other version, including PDF/UA,
    /// gives None.
    /// </summary>
    private static PdfAConformanceLevel GetConformanceLevel(PdfVersion version)
    {
      switch (version)
      {
        case PdfVersion.PdfA1a:
          return PdfAConformanceLevel.A_1;
        case PdfVersion.PdfA1b:
          return PdfAConformanceLevel.B_1;
        case PdfVersion.PdfA2a:
          return PdfAConformanceLevel.A_2;
        case PdfVersion.PdfA2b:
          return PdfAConformanceLevel.B_2;
        case PdfVersion.PdfA2u:
          return PdfAConformanceLevel.U_2;
        case PdfVersion.PdfA3a:
          return PdfAConformanceLevel.A_3;
        case PdfVersion.PdfA3b:
          return PdfAConformanceLevel.B_3;
        case PdfVersion.PdfA3u:
          return PdfAConformanceLevel.U_3;
        case PdfVersion.PdfA4:
          return PdfAConformanceLevel.A_4;
        case PdfVersion.PdfA4e:
          return PdfAConformanceLevel.B_4;
        case PdfVersion.PdfA4f:
          return PdfAConformanceLevel.U_4;
        default:
          return PdfAConformanceLevel.None;
      }
    }

    /// <summary>
    /// PDF/A and PDF/UA values share the base version of their family; any unlisted value falls
    /// back to "1.4".
    /// </summary>
    private static string GetVersionString(PdfVersion version)
    {
      switch (version)
      {
        case PdfVersion.Pdf12:
          return "1.2";
        case PdfVersion.Pdf13:
          return "1.3";
        case PdfVersion.Pdf14:
        case PdfVersion.PdfA1b:
        case PdfVersion.PdfA1a:
          return "1.4";
        case PdfVersion.Pdf15:
          return "1.5";
        case PdfVersion.Pdf16:
          return "1.6";
        case PdfVersion.Pdf17:
        case PdfVersion.PdfA2b:
        case PdfVersion.PdfA2u:
        case PdfVersion.PdfA2a:
        case PdfVersion.PdfA3b:
        case PdfVersion.PdfA3u:
        case PdfVersion.PdfA3a:
        case PdfVersion.PdfUA1:
          return "1.7";
        case PdfVersion.Pdf20:
        case PdfVersion.PdfA4:
        case PdfVersion.PdfA4e:
        case PdfVersion.PdfA4f:
        case PdfVersion.PdfUA2:
          return "2.0";
        default:
          return "1.4";
      }
    }

    /// <summary>
    /// All maps to EmbedFullFont and None maps to NotEmbed; any other value maps to EmbedAll.
    /// </summary>
    private static FontEmbedMode ConvertFontEmbedding(FontEmbedding fontEmbedding)
    {
      switch (fontEmbedding)
      {
        case FontEmbedding.All:
          return FontEmbedMode.EmbedFullFont;
        case FontEmbedding.None:
          return FontEmbedMode.NotEmbed;
        default:
          return FontEmbedMode.EmbedAll;
      }
    }

    /// <summary>
    /// Each allowed flag adds one editing permission. Example: AllowFillIn | AllowModifyContents
    /// gives FillIn | ModifyContents, and no matching flags gives 0.
    /// </summary>
    private static EditingPermissions GetEditingPermissions(PdfPermissions permissions)
    {
      EditingPermissions result = 0;
      if ((permissions & PdfPermissions.AllowAssembly) != 0)
        result |= EditingPermissions.AssemblyDocument;
      if ((permissions & PdfPermissions.AllowFillIn) != 0)
        result |= EditingPermissions.FillIn;
      if ((permissions & PdfPermissions.AllowModifyAnnotations) != 0)
        result |= EditingPermissions.ModifyAnnotations;
      if ((permissions & PdfPermissions.AllowModifyContents) != 0)
        result |= EditingPermissions.ModifyContents;
      return result;
    }

    /// <summary>
    /// AllowPrint grants FaithfulDigitalReproductions; without it, printing is None.
    /// </summary>
    private static PrintingPermissions GetPrintingPermissions(PdfPermissions permissions)
    {
      return (permissions & PdfPermissions.AllowPrint) != 0
        ? PrintingPermissions.FaithfulDigitalReproductions
        : PrintingPermissions.None;
    }

    void IWatermarkSupported.AddWatermark<T>(WatermarkSettings watermark, SizeF size, Action<T> action)
    {
      // A null watermark or one with an empty title adds nothing and never calls action.
      if (string.IsNullOrEmpty(watermark?.Title))
        return;

      RectangleF rect = new RectangleF(PointF.Empty, size);

      TextFormat format = new TextFormat
      {
        ForeColor = watermark.Color,
        FontSize = watermark.Font.Size,
        FontBold = watermark.Font.Weight.HasFlag(GrapeCity.ActiveReports.Drawing.FontWeight.Bold),
        Underline = watermark.Font.Decoration.HasFlag(GrapeCity.ActiveReports.Drawing.FontDecoration.Underline),
        DoubleUnderline = watermark.Font.Decoration.HasFlag(GrapeCity.ActiveReports.Drawing.FontDecoration.DoubleUnderline),
        Strikethrough = watermark.Font.Decoration.HasFlag(GrapeCity.ActiveReports.Drawing.FontDecoration.Linethrough),
        FontItalic = watermark.Font.Style.HasFlag(GrapeCity.ActiveReports.Drawing.FontStyle.Italic),
        TreatHyphenMinusAsHyphen = _lineBreaking == LineBreakingAlgorithm.Unicode
        };

      // The first matching font is used. When no font matches, only the family name is set, and
      // font fallback for the layout is turned off below.
      FontCollection pdfFonts = _fonts.GetFonts(watermark.Font);
      if (pdfFonts.Count > 0)
        format.Font = pdfFonts[0];
      else
        format.FontName = watermark.Font.Family;

      WatermarkAnnotation watermarkAnnotation = new WatermarkAnnotation
      {
        Name = "Watermark",
        Text = watermark.Title,
        Contents = watermark.Title,
        Rect = rect,
        TextFormat = format,
        LockedContents = true,
        Locked = true
      };
      // Print-only watermarks are hidden on screen but still printed.
      if (watermark.PrintOnly)
        watermarkAnnotation.Flags = AnnotationFlags.NoView | AnnotationFlags.Print;

      // The annotation is handed over before its appearance is built; if T is not compatible, the
      // as cast passes null instead.
      action.Invoke(watermarkAnnotation as T);

      // The rotation is 2π minus the angle in radians, around the page center. Example: Angle 45
      // gives 7π/4, the same as rotating by minus 45 degrees.
      Matrix3x2 transform = Matrix3x2.CreateRotation(
        (float)(2.0 * Math.PI - watermark.Angle * Math.PI / 180), new System.Numerics.Vector2(size.Width / 2f, size.Height / 2f));
      FormXObject app = watermarkAnnotation.CreateAppearanceContentStream();
      GcPdfGraphics gr = app.Graphics;
      // The text is laid out centered, both horizontally and vertically, within the full page
      // rectangle. Any line-breaking value other than Legacy or Unicode throws.
      TextLayout layout = new GrapeCity.Documents.Text.TextLayout(gr.Resolution)
      {
        FontCollection = pdfFonts,
        ParagraphAlignment = ParagraphAlignment.Center,
        TextAlignment = TextAlignment.Center,
        MaxWidth = rect.Width,
        MaxHeight = rect.Height,
        LineBreakingRules = _lineBreaking == LineBreakingAlgorithm.Legacy
          ? LineBreakingRules.Legacy
          : (_lineBreaking == LineBreakingAlgorithm.Unicode
            ? LineBreakingRules.Unicode
            : throw new ArgumentOutOfRangeException(nameof(_lineBreaking), _lineBreaking, null)),
        FontFallbackScope = pdfFonts.Count > 0 ? FontFallbackScope.TextLayout : FontFallbackScope.Off
      };

      layout.Append(watermarkAnnotation.Text, watermarkAnnotation.TextFormat);
      layout.PerformLayout(false);

      // The rotation is applied only when drawing, so the text is laid out unrotated and then
      // turned about the page center.
      gr.Transform = transform;
      gr.DrawTextLayout(layout, PointF.Empty);

      // The drawn form becomes the annotation's default normal appearance.
      watermarkAnnotation.AppearanceStreams.Normal.Default = app;
    }
  }
}
