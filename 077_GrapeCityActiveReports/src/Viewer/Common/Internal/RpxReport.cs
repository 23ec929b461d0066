/*
 * Wraps a SectionReport for the viewer. The report comes from a layout file, a layout stream or an
 * existing instance, and its parameters are split into the ones prompted for and the hidden rest.
 * Page settings are rebuilt from the report on every read, with a size fallback when the printer
 * cannot apply them. CreateDocument hands out the report's own document after cancelling any run,
 * and LoadDocument restarts and runs the report to fill it. Reports loaded from a file or stream
 * are owned and disposed here; an instance passed in is not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Rdf;
using GrapeCity.ActiveReports.Viewer.Common.Model;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Win.Services;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Internal interface. Not intended to be used directly neither from source code nor in XAML.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RpxReport : RdfDocumentReportBase, IParameterizedReport, ILoadableFromFileAndStream
	{
		#region Init
		/// <summary>
		/// Parameters shown to the user; empty until SetupParameters runs.
		/// </summary>
		private IList<IReportParameter> _parametersReadonly;
		private SectionReport _report;
		/// <summary>
		/// True only for reports created here from a file or stream, which Dispose then releases.
		/// </summary>
		private bool _doReportDisposing;
		/// <summary>
		/// Default values captured in the same order as _parametersReadonly, which Refresh depends
		/// on.
		/// </summary>
		private IList<object> _parametersDefaultValues;

		public RpxReport(SynchronizationContext context, IDocumentConsumer model)
			: base(context, model)
		{
			_parametersReadonly = new IReportParameter[0];
			HiddenParameters = new IReportParameter[0];
		}

		public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings
		{
			// Recomputed from the report on every access, including a printer lookup.
			get { return CreatePageSettingsFromReport(Report); }
		}

		internal static GrapeCity.Viewer.Common.Model.PageSettings CreatePageSettingsFromReport(SectionReport report)
		{
			if (report == null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			if (report.PageSettings == null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			var printerService = new PrinterService();

			// Uses a new printer when GetWinPrinter gives null.
			var printer = report.Document.Printer.GetWinPrinter() ?? new GrapeCity.ActiveReports.Win.Printing.Printer();

			printerService.Init(printer);

			PrinterPageSettings s;

			try
			{
				s = printerService.ApplyPrinterSettings(report.PageSettings);
			}
			catch
			{
				var size = report.PageSettings.PaperKind == PaperKind.Custom
					? SizeF.Empty
					: report.PageSettings.PaperKind.CalcKnownPaperSize();

				if (size.Width == 0 || size.Height == 0)
				{
					size = new SizeF(report.PageSettings.PaperWidth, report.PageSettings.PaperHeight);
				}

				var isLandscape = report.PageSettings.Orientation == PageOrientation.Landscape;
				s = new PrinterPageSettings(isLandscape, size.Width, size.Height);
			}

			GrapeCity.Viewer.Common.Size paperSize = new GrapeCity.Viewer.Common.Size(s.PaperWidth, s.PaperHeight);

			// The dimension the print width runs along is widened to fit it. In portrait, paper
			// 8.5 wide with a print width of 9 becomes 9 wide; in landscape the height is widened
			// instead.
			var printWidth = s.IsLandscape
					? new GrapeCity.Viewer.Common.Size(s.PaperWidth, Math.Max(s.PaperHeight, report.PrintWidth))
					: new GrapeCity.Viewer.Common.Size(Math.Max(s.PaperWidth, report.PrintWidth), s.PaperHeight);

			var paper = report.PageSettings.PaperName;

			// paper is not a default one
			var isCustom = paper == PaperKind.Custom.ToString() || !Enum.GetNames(typeof(PaperKind)).Contains(paper);

			// A page widened past the paper size always becomes Custom. An empty or null name is
			// not an enum name either, so it is also reported as Custom.
			if (paperSize.Width < printWidth.Width || paperSize.Height < printWidth.Height)
			{
				isCustom = true;
				paper = PaperKind.Custom.ToString();
			}

			if (isCustom && string.IsNullOrEmpty(paper))
			{
				paper = PaperKind.Custom.ToString();
			}
			return new GrapeCity.Viewer.Common.Model.PageSettings(report.PageSettings.Orientation == PageOrientation.Landscape
					? GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape
					: GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Portrait,
				new GrapeCity.Viewer.Common.Model.PageSetup.PaperSize(paper, isCustom, PaperSizeUnit.US, printWidth),
				report.PageSettings.DefaultPaperSize);
		}

		/// <summary>
		/// The ShowParameterUI flag
		/// </summary>
		protected virtual bool ShowParametersUI
		{
			get => Report.ShowParameterUI;
			set => Report.ShowParameterUI = value;
		}

		protected void SetupParameters(ParameterCollection reportParameters)
		{
			if (reportParameters == null)
			{
				throw new ArgumentNullException(nameof(reportParameters));
			}

			reportParameters.SetParameterQueryAsCustom();

			// A parameter is shown only when it prompts the user and the parameter-UI flag is on.
			// The flag is read while ToList runs, before it is cleared below.
			var parameterDefinitions = reportParameters.Cast<ActiveReports.SectionReportModel.Parameter>().Where(p => p.PromptUser && ShowParametersUI).ToList();

			_parametersReadonly = parameterDefinitions.Select(p => new ParameterAdapter(p)).Cast<IReportParameter>().ToList().AsReadOnly();

			_parametersDefaultValues = new List<object>();
			parameterDefinitions.ForEach(p => { _parametersDefaultValues.Add(p.DefaultValue); });

			// Because the flag is cleared, a later call on this object puts every parameter into
			// HiddenParameters unless the flag is set again.
			ShowParametersUI = false;

			// Everything not shown, so each parameter lands in exactly one of the two lists.
			HiddenParameters = reportParameters.Cast<ActiveReports.SectionReportModel.Parameter>().Where(p => parameterDefinitions.Contains(p) == false).Select(p => new ParameterAdapter(p)).Cast<IReportParameter>().ToList().AsReadOnly();
		}
		#endregion //Init

		public override void Load(IDocumentLoader loader)
		{
			if (loader == null)
			{
				throw new ArgumentNullException(nameof(loader));
			}

			loader.Load(this);
		}

		public override bool AutoRun
		{
			// The report runs on its own only when HasParameters is false.
			get { return !HasParameters; }
		}

		protected override void GracefullyStopReportLoading()
		{
			Report.Stop();
		}

		/// <summary>
		/// Reports creation.
		/// </summary>
		/// <returns></returns>
		protected override SectionDocument CreateDocument()
		{
			// Clears the current document and cancels any run before returning the report's
			// document, which LoadDocument then fills.
			SetDocument(DocumentModel.NullInstance);
			Report.Cancel();
			Document = Report.Document;
			return Document;
		}

		protected override void LoadDocument(SectionDocument document)
		{
			// A disposed report is left alone, and the document stays as it is.
			if (Report.IsDisposed) { return; }

			Report.Restart(false);
			Report.Run(false);
		}

		/// <summary>
		/// SetupReport hooks this to the report's OnCancel, so a cancel raised by the report also
		/// cancels the asynchronous work.
		/// </summary>
		private void StopWork()
		{
			CallCancelAsync();
		}

		/// <summary>
		/// The report hidden params.
		/// </summary>
		public IList<IReportParameter> HiddenParameters { get; private set; }

		/// <summary>
		/// The report params.
		/// </summary>
		public IList<IReportParameter> Parameters
		{
			get { return _parametersReadonly; }
		}

		/// <summary>
		/// Refreshes the report params.
		/// </summary>
		public void Refresh()
		{
			int index = 0;
			// Pairs each shown parameter with the default at the same position, replacing values
			// the user entered.
			_parametersReadonly.ForEach(p => p.Value = _parametersDefaultValues[index++]);
		}

		/// <summary>
		/// <see cref="IDisposable"/>
		/// </summary>
		public override void Dispose()
		{
			// Only owned reports are disposed, document first. The flag is cleared so a second
			// Dispose does not repeat this.
			if (_doReportDisposing)
			{
				_report.Document.Dispose();
				_report.Dispose();
				_doReportDisposing = false;
			}
			if (_report != null)
			{
				// Removing the handler does nothing when it was never added, as with file and
				// stream loads.
				_report.OnCancel -= StopWork;
			}
			base.Dispose();
		}

		void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
		{
			_report = new SectionReport();
			// Marks the new report as owned, so Dispose releases it.
			_doReportDisposing = true;
			_report.LoadLayout(f.FullName);

			SetupParameters(_report.Parameters);
			OnParametersUpdate();
		}

		void ILoadableFromFileAndStream.LoadFromStream(Stream s)
		{
			((ILoadableFromFileAndStream)this).LoadFromStream(s, null);
		}

		void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
		{
			_report = new SectionReport();

			if (baseUri != null)
			{
				_report.ResourceLocator.BaseUri = baseUri;
			}

			_doReportDisposing = true;
			using (XmlTextReader xrdr = new XmlTextReader(s))
			{
				// External resources are not resolved while the layout is read, and the reader is
				// disposed after loading.
				xrdr.XmlResolver = null;
				_report.LoadLayout(xrdr);
			}

			SetupParameters(_report.Parameters);
			OnParametersUpdate();
		}

		/// <summary>
		/// Loads the report from an instance of the rpx model
		/// </summary>
		/// <param name="report">An instance of the report</param>
		/// <param name="maxPages">Specifies a maximum page count to create</param>
		/// <param name="interactiveOff">Specifies if the hyperlink support needs to be turned off</param>
		public void LoadFromReport(SectionReport report, int maxPages, bool interactiveOff)
		{
			// Any earlier load, whether from a file, a stream or an instance, makes this throw.
			if (_report != null)
			{
				throw new InvalidOperationException("Report was already loaded");
			}

			// The page limit and interactivity are set before the parameters are read; the shorter
			// overload leaves both as they are.
			NumberOfPages = maxPages;
			InteractiveOff = interactiveOff;
			SetupReport(report);
		}

		public void LoadFromReport(SectionReport report)
		{
			if (_report != null)
			{
				throw new InvalidOperationException("Report was already loaded");
			}
			SetupReport(report);
		}

		private void SetupReport(SectionReport report)
		{
			_report = report; //NOTE: do not call Dispose for this scenario!
			_doReportDisposing = false;

			SetupParameters(_report.Parameters);
			OnParametersUpdate();

			_report.OnCancel += StopWork;
		}

		public SectionReport Report
		{
			get { return _report; }
		}

	}
}
