/*
 * Adapts a SectionReport into a viewer document. The report comes either from a layout file or
 * stream, which this class creates and owns, or from a caller's instance passed to LoadFromReport.
 * Each load path runs SetupParameters, which splits the report's parameters into prompted and
 * hidden lists, then raises OnParametersUpdate. The base class drives generation through
 * CreateDocument, which adopts the report's document, and LoadDocument, which runs the report into
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Xml;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Win.Services;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.DocumentFormat;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

using IReportParameter = GrapeCity.Viewer.Common.Model.IReportParameter;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	public class RpxReport : RdfDocumentReportBase, IParameterizedReport, ILoadableFromFileAndStream
	{
		private IList<IReportParameter> _parametersReadonly = new IReportParameter[0];
		private SectionReport _report;
		private bool _doReportDisposing;
		private IList<object> _parametersDefaultValues;

		public RpxReport(SynchronizationContext context, IDocumentConsumer model) : base(context, model)
		{
			HiddenParameters = new IReportParameter[0];
		}

		public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings
		{
			get { return CreatePageSettingsFromReport(_report); }
		}

		/// <summary>
		/// Derives viewer page settings from the report's page setup applied to its printer,
		/// falling back to a new Printer when the document has no Windows printer.
		/// </summary>
		internal static GrapeCity.Viewer.Common.Model.PageSettings CreatePageSettingsFromReport(SectionReport report)
		{
			if (report == null) { throw new ArgumentNullException(nameof(report)); }
			if (report.PageSettings == null) { throw new ArgumentNullException(nameof(report)); }

			var printerService = new PrinterService();
			printerService.Init(report.Document.Printer.GetWinPrinter() ?? new GrapeCity.ActiveReports.Win.Printing.Printer());
			var printerSettings = printerService.ApplyPrinterSettings(report.PageSettings);
			GrapeCity.Viewer.Common.Size sourceReportPaperSizeSrc = new GrapeCity.Viewer.Common.Size(printerSettings.PaperWidth, printerSettings.PaperHeight);
			// The side the report prints across is widened to at least PrintWidth: portrait 8.5 by
			// 11 paper with PrintWidth 10 measures 10 by 11, while landscape compares PrintWidth
			// with the height.
			GrapeCity.Viewer.Common.Size measuredPaperSize = printerSettings.IsLandscape
				? new GrapeCity.Viewer.Common.Size(printerSettings.PaperWidth, Math.Max(printerSettings.PaperHeight, report.PrintWidth))
				: new GrapeCity.Viewer.Common.Size(Math.Max(printerSettings.PaperWidth, report.PrintWidth), printerSettings.PaperHeight);
			var reportPaperName = report.PageSettings.PaperName;
			// A name is custom when it is Custom or is not one of the PaperKind names, which also
			// covers null or empty.
			bool isCustomsize = reportPaperName== GrapeCity.ActiveReports.Printing.PaperKind.Custom.ToString() || !Enum.GetNames(typeof(GrapeCity.ActiveReports.Printing.PaperKind)).Contains(reportPaperName);
			// When the report does not fit the printer's paper, the size is forced to a custom one
			// named Custom.
			if (sourceReportPaperSizeSrc.Width < measuredPaperSize.Width || sourceReportPaperSizeSrc.Height < measuredPaperSize.Height)
			{
				isCustomsize = true;
				reportPaperName = GrapeCity.ActiveReports.Printing.PaperKind.Custom.ToString();
			}
			// An empty name is never a PaperKind name, so it always reaches here and is renamed
			// Custom.
			if (isCustomsize && string.IsNullOrEmpty(reportPaperName))
			{
				reportPaperName = GrapeCity.ActiveReports.Printing.PaperKind.Custom.ToString();
			}
			return new GrapeCity.Viewer.Common.Model.PageSettings(
				report.PageSettings.Orientation == PageOrientation.Landscape ? GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape : GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Portrait,
				new GrapeCity.Viewer.Common.Model.PageSetup.PaperSize(reportPaperName, isCustomsize, PaperSizeUnit.US, measuredPaperSize),
				report.PageSettings.DefaultPaperSize);
		}

		protected virtual bool ShowParametersUI
		{
			get { return _report.ShowParameterUI; }
			set { _report.ShowParameterUI = value; }
		}

		protected void SetupParameters(ParameterCollection reportParameters)
		{
			if (reportParameters == null)
			{
				throw new ArgumentNullException(nameof(reportParameters));
			}
			reportParameters.SetParameterQueryAsCustom();
			// A parameter is shown to the user only when it prompts and the report's parameter UI
			// is enabled; every other parameter becomes hidden.
			List<Parameter> parameterDefinitions = reportParameters.Cast<Parameter>().Where(p => p.PromptUser && ShowParametersUI).ToList();
			_parametersReadonly = parameterDefinitions.Select(p => new ReportParameterModel(p)).Cast<IReportParameter>().ToList().AsReadOnly();

			// Defaults are stored in the same order as _parametersReadonly so Refresh can pair
			// them by index.
			_parametersDefaultValues = new List<object>();
			parameterDefinitions.ForEach(p => _parametersDefaultValues.Add(p.DefaultValue));

			ShowParametersUI = false;
			HiddenParameters = reportParameters.Cast<Parameter>().Where(p => !parameterDefinitions.Contains(p)).Select(p => new ReportParameterModel(p)).Cast<IReportParameter>().ToList().AsReadOnly();
		}

		public override void Load(IDocumentLoader loader)
		{
			if (loader == null)
			{
				throw new ArgumentNullException(nameof(loader));
			}
			loader.Load(this);
		}

		public override bool AutoRun => !HasParameters;

		protected override void GracefullyStopReportLoading()
		{
			_report.Stop();
		}

		protected override SectionDocument CreateDocument()
		{
			// Clears the current document model and cancels any run in progress, then hands out
			// the report's own document, the instance the report renders into.
			SetDocument(DocumentModel.NullInstance);
			_report.Cancel();
			Document = _report.Document;
			return Document;
		}

		protected override void LoadDocument(SectionDocument document)
		{
			if (_report.IsDisposed)
			{
				return;
			}
			_report.Restart(false);
			_report.Run(false);
		}

		/// <summary>
		/// Handler for the report's OnCancel event, subscribed in SetupReport, that forwards a
		/// cancellation to the base class's asynchronous cancel.
		/// </summary>
		private void StopWork()
		{
			CallCancelAsync();
		}

		#region IParameterizedReport
		public IList<IReportParameter> HiddenParameters { get; private set; }

		public IList<IReportParameter> Parameters => _parametersReadonly;

		/// <summary>
		/// Resets each visible parameter's value to the default captured when the report was
		/// loaded.
		/// </summary>
		public void Refresh()
		{
			int index = 0;
			_parametersReadonly.ForEach(p => { p.Value = _parametersDefaultValues[index]; index++; });
		}
		#endregion

		public override void Dispose()
		{
			// Only a report this class created from a file or stream is disposed, together with
			// its document; clearing the flag keeps a repeated Dispose from disposing them again.
			if (_doReportDisposing)
			{
				_report.Document.Dispose();
				_report.Dispose();
				_doReportDisposing = false;
			}
			if (_report != null)
			{
				_report.OnCancel -= StopWork;
			}
			base.Dispose();
		}

		void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
		{
			_report = new SectionReport();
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
				// The base URI is set before the layout is read; with a null base URI the locator
				// is left unchanged.
				_report.ResourceLocator.BaseUri = baseUri;
			}
			_doReportDisposing = true;
			using (var textReader = new XmlTextReader(s))
			{
				_report.LoadLayout(textReader);
			}
			SetupParameters(_report.Parameters);
			OnParametersUpdate();
		}

		/// <summary>
		/// Either overload throws if a report is already held from any load path; this one also
		/// sets the page limit and interactivity before setup.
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

		private void SetupReport(SectionReport report)
		{
			_report = report;
			_doReportDisposing = false;
			SetupParameters(_report.Parameters);
			OnParametersUpdate();
			_report.OnCancel += StopWork;
		}

		public SectionReport Report => _report;
	}
}
