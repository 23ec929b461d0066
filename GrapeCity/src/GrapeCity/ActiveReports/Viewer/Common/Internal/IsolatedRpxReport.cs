/*
 * Renders an already loaded section report inside a separate AppDomain. It serializes the report's
 * layout and loads it into a new instance of the same type created from the bin path. Settings,
 * resource base URI, credential lookups and parameter values are forwarded to that instance before
 * it runs. The produced document is loaded into the document from the base class, which is
 * returned whether or not isolation succeeds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Document;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class IsolatedRpxReport : RpxReport
	{
		public IsolatedRpxReport(SynchronizationContext context, IDocumentConsumer model)
			: base(context, model)
		{
		}

		public event LocateCredentialsEventHandler LocateCredentials;

		protected override SectionDocument CreateDocument()
		{
			var reportType = Report.GetType();
			// Created before isolation, so it serves as the fallback result when the bin path is
			// empty or any step fails.
			var baseDocument = base.CreateDocument();
			var binPath = Report.BinPath ?? Path.GetDirectoryName(reportType.Assembly.Location);

			if (!string.IsNullOrEmpty(binPath))
			{
				var appDomain = SectionReportDomainHelper.SetupDomain(binPath);
				var errorHandler = new ErrorHandler();

				try
				{
					appDomain.UnhandledException += errorHandler.DomainOnUnhandledException;

					var reportAssemblyPath = Path.Combine(binPath, Path.GetFileName(reportType.Assembly.Location));
					var report = SectionReportWrapper.FromObject(appDomain.CreateInstanceFromAndUnwrap(reportAssemblyPath, reportType.FullName));

					// When FromObject returns null, nothing is rendered and the base document is
					// returned unchanged.
					if (report != null)
					{
						using (report)
						{
							var stream = new MemoryStream();
							// The live report's layout is written as UTF-16 XML and read back by
							// the isolated copy. This is what lets the copy reflect any layout
							// changes made in memory.
							Report.SaveLayout(new XmlTextWriter(stream, Encoding.Unicode));
							stream.Position = 0;

							report.LoadLayout(stream);
							report.MaxPages = Report.MaxPages;
							report.BinPath = binPath;
							report.ShowParametersUi = Report.ShowParameterUI;

							if (Report.ResourceLocator != null && Report.ResourceLocator.BaseUri != null)
							{
								report.SetResourceLocatorBaseUri(Report.ResourceLocator.BaseUri.AbsoluteUri);
							}

							// Requests from the isolated report are raised again here with Report
							// as the sender, so subscribers see the local report rather than the
							// wrapper.
							report.LocateCredentials += (_, args) =>
							{
								if (LocateCredentials != null)
									LocateCredentials(Report, args);
							};

							if (Parameters != null)
							{
								for (int index = 0; index < Parameters.Count; index++)
								{
									var parameter = Parameters[index];
									// Invariant culture keeps value text independent of the
									// current culture; a value of 1.5 is always sent as "1.5".
									report.SetParameter(parameter.Name, Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
								}
							}

							var memoryStream = new MemoryStream();
							report.RunAndSaveDocument(memoryStream);
							var printerSettings = report.PrinterSettings;

							// An empty output leaves the base document as it was.
							if (memoryStream.Length > 0)
							{
								memoryStream.Position = 0;
								baseDocument.Load(memoryStream);

								if (printerSettings != null)
								{
									baseDocument.PrinterSettings = printerSettings;
								}
							}
						}
					}
				}
				catch (Exception error)
				{
					HandleError(error);
				}
				finally
				{
					// Collected domain errors are reported, but failures while reporting or
					// unloading are ignored.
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

			return baseDocument;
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
