/*
 * Wraps a section report as a viewer document: it loads a layout from a file or stream, or takes
 * an existing SectionReport, splits the report's parameters into prompted and hidden ones, and
 * runs the report to fill its document. Reports created by the load methods are owned and disposed
 * here, while reports passed to LoadFromReport stay with the caller. Page settings come from the
 * printer's view of the report's settings, with a fallback to the paper kind or stored paper size
 * when that fails. A load method has to run first, since _report is null until then and
 * PageSettings, CreateDocument and the parameter members all read it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Win.Services;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using ParameterCollection = GrapeCity.ActiveReports.SectionReportModel.ParameterCollection;
using Printer = GrapeCity.ActiveReports.Win.Printing.Printer;
using PaperSize = GrapeCity.Viewer.Common.Model.PageSetup.PaperSize;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RpxReport : RdfDocumentReportBase, IParameterizedReport, ILoadableFromFileAndStream
    {
        public RpxReport(SynchronizationContext context, IDocumentConsumer model)
            : base(context, model)
        {
            // Empty arrays keep Parameters and HiddenParameters non-null before any report is
            // loaded.
            _parametersReadonly = new IReportParameter[0];
            HiddenParameters = new IReportParameter[0];
        }

        public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings => CreatePageSettingsFromReport(_report);

        internal static GrapeCity.Viewer.Common.Model.PageSettings CreatePageSettingsFromReport(SectionReport report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            if (report.PageSettings == null)
                throw new ArgumentNullException(nameof(report));

            PrinterPageSettings pageSettings;
            var printer = new PrinterService();
            // Uses the document's printer as a Windows printer, or a new default Printer when
            // there is none.
            printer.Init(report.Document.Printer.GetWinPrinter() ?? new Printer());
            try
            {
                pageSettings = printer.ApplyPrinterSettings(report.PageSettings);
            }
            catch
            {
                // Fallback when applying printer settings throws: a standard paper kind gives its
                // known size, and a custom kind, or a known size with a zero side, falls back to
                // the report's own PaperWidth and PaperHeight.
                var knownPaperSize = report.PageSettings.PaperKind != PaperKind.Custom ?
                    GrapeCity.ActiveReports.PageSettings.CalcKnownPaperSize(report.PageSettings.PaperKind) : System.Drawing.SizeF.Empty;
                if (knownPaperSize.Width == 0 || knownPaperSize.Height == 0)
                    knownPaperSize = new System.Drawing.SizeF(report.PageSettings.PaperWidth, report.PageSettings.PaperHeight);
                var printerLandscape = report.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
                pageSettings = new PrinterPageSettings(printerLandscape, knownPaperSize.Width, knownPaperSize.Height);
            }
            Size sizeAssignString = new Size(pageSettings.PaperWidth, pageSettings.PaperHeight);
            // The page is widened to at least the report's PrintWidth along the paper's width
            // axis, which is the height in landscape; for example, portrait paper 12240 wide with
            // PrintWidth 13000 gives a width of 13000 and the same height.
            Size printSize = pageSettings.IsLandscape ?
                new Size(pageSettings.PaperWidth, System.Math.Max(pageSettings.PaperHeight, report.PrintWidth)) :
                new Size(System.Math.Max(pageSettings.PaperWidth, report.PrintWidth), pageSettings.PaperHeight);

            var paperName = report.PageSettings.PaperName;
            // The name is passed as a literal string when it is "Custom" or is not the name of any
            // PaperKind value.
            var assignPaperString = paperName == PaperKind.Custom.ToString()
                            || !Enum.GetNames(typeof(PaperKind)).Contains(paperName);

            // When the printable width outgrows the paper, the size no longer matches a named
            // paper, so it is reported as custom.
            if (sizeAssignString.Width < printSize.Width || sizeAssignString.Height < printSize.Height)
            {
                assignPaperString = true;
                paperName = PaperKind.Custom.ToString();
            }

            if (assignPaperString && string.IsNullOrEmpty(paperName))
                paperName = PaperKind.Custom.ToString();

            // Orientation is taken from the report's own settings, not from the printer's
            // IsLandscape.
            return new GrapeCity.Viewer.Common.Model.PageSettings(
                report.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape ?
                    Orientation.Landscape : Orientation.Portrait,
                new PaperSize(paperName, assignPaperString, PaperSizeUnit.US, printSize),
                report.PageSettings.DefaultPaperSize);

        }

        protected virtual bool ShowParametersUI
        {
            get { return _report.ShowParameterUI; }
            set { _report.ShowParameterUI = value; }
        }

        /// <summary>
        /// Prompted parameters are those with PromptUser set, and only while ShowParametersUI is
        /// true. That flag is then set to false, so on any later call every parameter ends up in
        /// HiddenParameters.
        /// </summary>
        protected void SetupParameters(ParameterCollection reportParameters, CultureInfo culture)
        {
            if (reportParameters == null)
                throw new ArgumentNullException(nameof(reportParameters));
            reportParameters.SetParameterQueryAsCustom();
            var parameterDefinitions = reportParameters.Cast<Parameter>().Where(p => p.PromptUser && ShowParametersUI).ToList();
            _parametersReadonly = parameterDefinitions.Select(p => new ReportParameter(p, culture)).Cast<IReportParameter>().ToList().AsReadOnly();
            // Defaults are stored in the same order as _parametersReadonly, which lets Refresh
            // restore them by position.
            _parametersDefaultValues = new List<object>();
            parameterDefinitions.ForEach(p => _parametersDefaultValues.Add(p.DefaultValue));
            ShowParametersUI = false;
            // Hidden parameters are every remaining parameter, kept in collection order.
            HiddenParameters = reportParameters.Cast<Parameter>().Where(p => !parameterDefinitions.Contains(p)).Select(p => new ReportParameter(p, culture)).Cast<IReportParameter>().ToList().AsReadOnly();
        }

        public override void Load(IDocumentLoader loader)
        {
            if (loader == null)
                throw new ArgumentNullException(nameof(loader));
            loader.Load(this);
        }

        /// <summary>
        /// The report runs without user input only when HasParameters is false.
        /// </summary>
        public override bool AutoRun => !HasParameters;

        protected override void GracefullyStopReportLoading()
        {
            _report.Stop();
        }

        protected override SectionDocument CreateDocument()
        {
            // The viewer is switched to the empty document before any running report is cancelled
            // and the report's document is taken over.
            SetDocument(DocumentModel.NullInstance);

            // report cancellation, if previous process was still running
            _report.Cancel();

            Document = _report.Document;

            return Document;
        }

        protected override void LoadDocument(SectionDocument document)
        {
            // A disposed report is skipped. Otherwise Restart is called before Run, so the
            // report's document is filled again from the start.
            if (_report.IsDisposed) return;
            _report.Restart(false);
            _report.Run(false);
        }

        private SectionReport _report;
        private bool _doReportDisposing;
        private IList<IReportParameter> _parametersReadonly;
        private IList<object> _parametersDefaultValues;

        private void StopWork()
        {
            CallCancelAsync();
        }

        public IList<IReportParameter> HiddenParameters { get; private set; }

        public IList<IReportParameter> Parameters => _parametersReadonly;

        /// <summary>
        /// Puts each prompted parameter back to the default captured in SetupParameters, matching
        /// them by index.
        /// </summary>
        public void Refresh()
        {
            var index = 0;
            _parametersReadonly.ForEach(p => p.Value = _parametersDefaultValues[index++]);
        }

        public override void Dispose()
        {
            // Only a report created by a load method is disposed together with its document. The
            // flag is cleared so that a second Dispose does not dispose them again.
            if (_doReportDisposing)
            {
                _report.Document.Dispose();
                _report.Dispose();
                _doReportDisposing = false;
            }
            if (_report != null)
            {
                // Removes the handler that SetupReport attached; a report loaded from a file or
                // stream never had it attached.
                _report.OnCancel -= StopWork;
            }
            base.Dispose();
        }

        void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
        {
            _report = new SectionReport();
            _doReportDisposing = true;
            // Because DTDs are prohibited and there is no resolver, the layout XML cannot pull in
            // external entities or resources.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
#pragma warning disable 618
                // Codesecure issue: Implicit use of protected member not allowed.
                XmlResolver = null
#pragma warning restore 618
            };
            using (var reader = XmlReader.Create(f.FullName, settings))
            {
                _report.LoadLayout(reader);
            }
            // Parameters are built only after the layout is loaded, and OnParametersUpdate then
            // tells listeners that Parameters has changed.
            SetupParameters(_report.Parameters, _report.Culture);
            OnParametersUpdate();
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s)
        {
            ((ILoadableFromFileAndStream)this).LoadFromStream(s, null);
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
        {
            _report = new SectionReport();
            // When a base URI is given, the report resolves relative resource references against
            // it.
            if (baseUri != null)
            {
                _report.ResourceLocator.BaseUri = baseUri;
            }
            _doReportDisposing = true;
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
#pragma warning disable 618
                // Codesecure issue: Implicit use of protected member not allowed.
                XmlResolver = null,
#pragma warning restore 618
                CloseInput = false
            };
            using (var reader = XmlReader.Create(s, settings))
            {
                _report.LoadLayout(reader);
            }
            SetupParameters(_report.Parameters, _report.Culture);
            OnParametersUpdate();
        }

        /// <summary>
        /// Each instance accepts one report. The page limit and the interactive flag are stored
        /// before setup begins.
        /// </summary>
        public void LoadFromReport(SectionReport report, int maxPages, bool interactiveOff)
        {
            if (_report != null)
                throw new InvalidOperationException("Report was already loaded");
            NumberOfPages = maxPages;
            InteractiveOff = interactiveOff;
            SetupReport(report);
        }

        public void LoadFromReport(SectionReport report)
        {
            if (_report != null)
                throw new InvalidOperationException("Report was already loaded");
            SetupReport(report);
        }

        /// <summary>
        /// The report stays owned by the caller, so it is not disposed here, and its OnCancel event
        /// is wired to StopWork, which starts CallCancelAsync.
        /// </summary>
        private void SetupReport(SectionReport report)
        {
            _report = report;
            _doReportDisposing = false;
            SetupParameters(_report.Parameters, _report.Culture);
            OnParametersUpdate();
            _report.OnCancel += StopWork;
        }

        public SectionReport Report => _report;
    }
}
