using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Internal class that runs an Rpx report in a sandbox if necessary.
	/// </summary>
	internal class IsolatedRpxReport : RpxReport
	{
		/// <summary>
		/// Creates a new instance of the IsolatedRpxReport class.
		/// </summary>
		/// <param name="context">Synchronization context. Typically, the user interface thread context is passed.</param>
		public IsolatedRpxReport(SynchronizationContext context, IDocumentConsumer model) : base(context, model) { }
		/// <summary>
		/// Derives from MarshalByRefObject so the isolated domain's UnhandledException event can
		/// call back into this instance across the domain boundary. Only non-terminating exceptions
		/// are kept, and a later one replaces an earlier one.
		/// </summary>
		[Serializable]
		private class ErrorHandler : MarshalByRefObject
		{
			public Exception? Error { get; private set; }

			public void DomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
			{
				if (!e.IsTerminating)
				{
					if (e.ExceptionObject is Exception error)
					{
						Error = error;
					}
				}
			}
		}

		/// <summary>
		/// Raised when the report needs credentials for one of its data source needs authentication.
		/// </summary>
		public new event GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler? LocateCredentials;


		/// <inheritdoc cref="ReportBase.CreateDocument" />
		protected override SectionDocument CreateDocument()
		{
			var type = Report.GetType();
			var targetDocument = base.CreateDocument();
			var bin = Report.BinPath;
			// BinPath takes precedence over the folder of the report's assembly. If neither gives
			// a directory, the report is not run and the document is returned as created.
			var asmDir = bin ?? Path.GetDirectoryName(type.Assembly.Location);

			if (!string.IsNullOrEmpty(asmDir))
			{
				var domain = SectionReportDomainHelper.SetupDomain(asmDir!);
				var errorHandler = new ErrorHandler();
				bool hasDomain = false;

				try
				{
					domain.UnhandledException += errorHandler.DomainOnUnhandledException;
					// The assembly is loaded by its file name from asmDir, so it must exist in
					// that folder.
					var asmPath = Path.Combine(asmDir, Path.GetFileName(type.Assembly.Location));
					var obj = domain.CreateInstanceFromAndUnwrap(asmPath, type.FullName);
					
					if (obj != null)
					{
						var report = SectionReportWrapper.FromObject(obj);
						if (report != null)
						{
							using (report)
							{
								var stream = new MemoryStream();

								// transfer layout
								Report.SaveLayout(new XmlTextWriter(stream, Encoding.Unicode));

								// Rewind so the isolated report reads the layout from the start.
								stream.Position = 0;
								report.LoadLayout(stream);
								report.MaxPages = Report.MaxPages;
								report.BinPath = bin;
								report.ShowParametersUi = Report.ShowParameterUI;

								if (Report.ResourceLocator != null && Report.ResourceLocator.BaseUri != null)
								{
									report.SetResourceLocatorBaseUri(Report.ResourceLocator.BaseUri.AbsoluteUri);
								}

								report.LocateCredentials += (_, args) =>
								{
									LocateCredentials?.Invoke(Report, args);
								};

								if (Parameters != null)
								{
									// transfer parameters
									for (int n = 0; n < Parameters.Count; n++)
									{
										var param = Parameters[n];
										// Values cross as invariant-culture strings, so 1.5 always
										// arrives as "1.5" regardless of the UI culture.
										report.SetParameter(param.Name, Convert.ToString(param.Value, CultureInfo.InvariantCulture));
									}
								}

								// Set only once the run starts. A failure before this point
								// (creating, wrapping or loading the layout) falls back to a local
								// run, while a failure during the run is reported and not retried.
								hasDomain = true;
								RunReport(
									s => report.RunAndSaveDocument(s),
									report.PrinterSettings, 
									targetDocument);

								return targetDocument;
							}
						}
					}

					// Reached when the isolated instance could not be created or wrapped, so the
					// report runs in this domain.
					AppDomain.CurrentDomain.UnhandledException += errorHandler.DomainOnUnhandledException;
					hasDomain = true;
					RunReport(s => Report.RunAndSaveDocument(s), Report.PrinterSettings, targetDocument);
				}
				catch (Exception ex)
				{
					if (hasDomain)
					{
						try
						{
							HandleError(ex);
						}
						catch
						{ }

						return targetDocument;
					}

					// run report in this domain
					try
					{
						AppDomain.CurrentDomain.UnhandledException += errorHandler.DomainOnUnhandledException;
						RunReport(s => Report.RunAndSaveDocument(s), Report.PrinterSettings, targetDocument);
						return targetDocument;
					}
					catch (Exception exx)
					{
						try
						{
							HandleError(exx);
						}
						catch
						{ }
					}
				}
				finally
				{
					// Removing a handler that was never added has no effect, so this is done
					// unconditionally.
					AppDomain.CurrentDomain.UnhandledException -= errorHandler.DomainOnUnhandledException;

					try
					{
						if (errorHandler.Error != null)
						{
							HandleError(errorHandler.Error);
						}
					}
					catch { }

					try
					{
						// Unloaded even after a local run. Failures here are ignored so they
						// cannot hide the returned document.
						AppDomain.Unload(domain);
					}
					catch
					{ }
				}
			}

			return targetDocument;
		}

		/// <summary>
		/// An empty stream leaves the target document unchanged, and printer settings are applied
		/// only when a document was loaded.
		/// </summary>
		private static void RunReport(Action<Stream> runAnSave, byte[]? printerSettings, SectionDocument targetDocument)
		{
			var s = new MemoryStream();

			// store document in memory
			runAnSave(s);

			// load it into our document
			if (s.Length > 0)
			{
				s.Position = 0;
				targetDocument.Load(s);

				if (printerSettings != null)
					targetDocument.PrinterSettings = printerSettings;
			}
		}

		/// <summary>
		/// Does not call Report.Close when the cancel button is pressed because
		/// the delay it may add to the cancelling would not justify it.
		/// </summary>
		/// <remarks>Does not call Report.Close</remarks>
		protected override void GracefullyStopReportLoading()
		{
			// don't call Report.Close()
		}

		/// <summary>
		/// Does nothing. This is necessary in case the report uses subreports: then,
		/// if the case was this report and the subreport had not the same printer settings,
		/// an exception was thrown because of the link between the printer settings, the
		/// report paper size and the document pages.
		/// </summary>
		protected override void LoadDocument(SectionDocument document) { }
	}
}
