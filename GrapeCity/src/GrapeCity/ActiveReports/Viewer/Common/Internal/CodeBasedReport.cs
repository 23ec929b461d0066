/*
 * Runs a compiled section report type inside a separate AppDomain and brings its parameters, page
 * settings and rendered document back into this viewer model. Init must be called first, because
 * every later step builds the isolated instance from the stored type and bin path. Each call to
 * UsingReport creates a fresh domain and instance, runs one action on it, then unloads the domain.
 * Errors raised inside the domain are collected and passed to HandleError instead of escaping to
 * the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class CodeBasedReport : RpxReport
	{
		private Type _reportType;
		private string _binPath;
		private GrapeCity.Viewer.Common.Model.PageSettings _pageSettings;
		private ParameterCollection _reportParameters;

		public CodeBasedReport(SynchronizationContext context, IDocumentConsumer model)
			: base(context, model)
		{
		}

		public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings
		{
			get { return _pageSettings; }
		}

		/// <summary>
		/// Null until first read or set. Once it holds a value, later reads skip creating a domain,
		/// and UsingReport copies the value into each new instance.
		/// </summary>
		private bool? showParamUI;
		protected override bool ShowParametersUI
		{
			get
			{
				if (showParamUI.HasValue)
				{
					return showParamUI.Value;
				}

				try
				{
					// Reading the flag costs a full domain setup and report instantiation, which
					// is why the result is cached.
					showParamUI = this.UsingReport(report => report.ShowParametersUi);
				}
				catch (Exception error)
				{
					HandleError(error);
					// A failed read is not cached, so the next read tries the isolated report
					// again.
					return false;
				}

				return showParamUI.Value;
			}
			set
			{
				showParamUI = value;
			}
		}

		/// <summary>
		/// Needs _binPath and _reportType from Init. The instance is always disposed before the
		/// domain is unloaded, whether the action succeeds or throws.
		/// </summary>
		private T UsingReport<T>(Func<SectionReportWrapper, T> action)
		{
			var appDomain = SectionReportDomainHelper.SetupDomain(_binPath);
			var errorHandler = new ErrorHandler();

			try
			{
				appDomain.UnhandledException += errorHandler.DomainOnUnhandledException;

				// The assembly is loaded from the bin path, not from its original location. For
				// example, bin path "bin" and an assembly file "Rep.dll" give "bin\Rep.dll".
				var reportAssemblyPath = Path.Combine(_binPath, Path.GetFileName(_reportType.Assembly.Location));
				using (var report = SectionReportWrapper.FromObject(appDomain.CreateInstanceFromAndUnwrap(reportAssemblyPath, _reportType.FullName)))
				{
					report.BinPath = _binPath;

					if (showParamUI != null)
					{
						report.ShowParametersUi = showParamUI.Value;
					}

					return action(report);
				}
			}
			finally
			{
				// Exceptions from reporting a collected error or from unloading are swallowed.
				// This keeps them from replacing the action's own result or exception.
				try
				{
					if (errorHandler.Error != null)
					{
						HandleError(errorHandler.Error);
					}
				}
				catch
				{
				}

				try
				{
					AppDomain.Unload(appDomain);
				}
				catch
				{
				}
			}
		}

		public void Init(Type reportType, string binPath, int numberOfPages)
		{
			NumberOfPages = numberOfPages;
			Init(reportType, binPath);
		}

		public void Init(Type reportType, string binPath)
		{
			_reportType = reportType;
			// A null bin path falls back to the directory that holds the report type's assembly.
			_binPath = binPath ?? Path.GetDirectoryName(reportType.Assembly.Location);

			string parametersXml;
			try
			{
				// If this step fails, Init returns early, leaving page settings and parameters
				// null. CreateDocument then runs without setting any parameters.
				parametersXml = this.UsingReport(report => report.SaveParametersAsXml());
			}
			catch (Exception error)
			{
				HandleError(error);
				return;
			}

			var report2 = new SectionReport();
			// A null XmlResolver keeps the reader from resolving external resources referenced by
			// the XML.
			report2.LoadLayout(new XmlTextReader(new StringReader(parametersXml)) { XmlResolver = null });

			string pageSettingsXml;
			try
			{
				pageSettingsXml = this.UsingReport(report => report.SavePageSettingsAsXml());
			}
			catch (Exception error)
			{
				HandleError(error);
				return;
			}

			// Page settings are loaded into the same local report after the parameters, so report2
			// ends up holding both.
			report2.LoadLayout(new XmlTextReader(new StringReader(pageSettingsXml)) { XmlResolver = null });

			_pageSettings = RpxReport.CreatePageSettingsFromReport(report2);

			_reportParameters = report2.Parameters;
			// Parameters are kept so that CreateDocumentImpl can push their values into each new
			// isolated instance.
			SetupParameters(_reportParameters, report2.Culture);
		}

		protected override SectionDocument CreateDocument()
		{
			try
			{
				return this.CreateDocumentImpl();
			}
			catch (Exception error)
			{
				HandleError(error);
				// On failure the viewer still gets a document object, just an empty one.
				return new SectionDocument();
			}
		}

		private SectionDocument CreateDocumentImpl()
		{
			return this.UsingReport(
				report =>
					{
						var document = new SectionDocument();

						if (_reportParameters != null)
						{
							for (int index = 0; index < _reportParameters.Count; index++)
							{
								var parameter = _reportParameters[index];
								report.SetParameter(parameter.Key, parameter.Value);
							}
						}

						var stream = new MemoryStream();
						report.RunAndSaveDocument(stream);
						// The stream must be rewound after writing, or Load would start reading at
						// the end.
						stream.Position = 0;

						document.Load(stream);
						document.PrinterSettings = report.PrinterSettings;

						return document;
					});
		}

		protected override void GracefullyStopReportLoading()
		{
		}

		protected override void LoadDocument(SectionDocument document)
		{
		}

		[Serializable]
		private class ErrorHandler : MarshalByRefObject
		{
			public Exception Error { get; private set; }

			public void DomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
			{
				// Only non-terminating exceptions are kept, and a later one replaces an earlier
				// one.
				if (!e.IsTerminating)
				{
					var error = e.ExceptionObject as Exception;

					if (error != null)
						Error = error;
				}
			}
		}
	}
}
