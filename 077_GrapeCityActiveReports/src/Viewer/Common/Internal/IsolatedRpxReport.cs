/*
 * Runs an in-memory section report by rebuilding it in a separate application domain. The layout,
 * page limit, bin folder, parameter-UI flag, resource base URI and current parameter values are
 * copied into a new instance of the same type there. That instance renders into a stream, which is
 * loaded into the local report's document. If no instance can be made in that domain, or setup
 * throws before running starts, the report runs in the current domain instead. Errors raised while
 * running go to HandleError, and the partly filled document is still returned.
 */
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;


namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Isolated report.
	/// </summary>
	internal class IsolatedRpxReport : RpxReport
	{
		public IsolatedRpxReport(SynchronizationContext context, IDocumentConsumer model)
			: base(context, model)
		{
		}

		/// <summary>
		/// Event - fired when reporting engine tries to locate the authentication credentials. 
		/// </summary>
		public event LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		/// Reports creating.
		/// </summary>
		/// <returns></returns>
		protected override SectionDocument CreateDocument()
		{
			Type reportType = Report.GetType();
			var targetDocument = base.CreateDocument();
			// Without a bin folder nothing runs, and the document from the base class, the local
			// report's own document, is returned as it is.
			string binPath = Report.BinPath ?? Path.GetDirectoryName(reportType.Assembly.Location);
			if (!string.IsNullOrEmpty(binPath))
			{
				AppDomain reportDomain = SectionReportDomainHelper.SetupDomain(binPath);
				ErrorHandler errorHandler = new ErrorHandler();
				var reportCreated = false;
				try
				{
					reportDomain.UnhandledException += errorHandler.DomainOnUnhandledException;
					var fileName = Path.Combine(binPath, Path.GetFileName(reportType.Assembly.Location));
					var remote = reportDomain.CreateInstanceFromAndUnwrap(fileName, reportType.FullName);
					var report = remote != null ? SectionReportWrapper.FromObject(remote) : null;
					if (report != null)
					{
						using (report)
						{
							MemoryStream ms = new MemoryStream();
							// The layout is written as UTF-16 XML into memory and read back by the
							// remote instance.
							var rw = new XmlTextWriter(ms, System.Text.Encoding.Unicode);
							Report.SaveLayout(rw);
							ms.Position = 0;
							report.LoadLayout(ms);
							report.MaxPages = Report.MaxPages;
							report.BinPath = binPath;
							report.ShowParametersUi = Report.ShowParameterUI;
							if (Report.ResourceLocator != null && Report.ResourceLocator.BaseUri != null)
							{
								report.SetResourceLocatorBaseUri(Report.ResourceLocator.BaseUri.AbsoluteUri);
							}
							// Credential requests from the remote instance are raised again on
							// this object, with the local report as sender.
							report.LocateCredentials += (_, args) =>
							{
								if (LocateCredentials != null)
								{
									LocateCredentials(Report, args);
								}
							};
							if (Parameters != null)
							{
								for (int index = 0; index < Parameters.Count; index++)
								{
									var param = Parameters[index];
									// Values are sent as invariant-culture strings, so a value of
									// 1.5 arrives as "1.5" whatever the current culture is.
									report.SetParameter(param.Name, Convert.ToString(param.Value, CultureInfo.InvariantCulture));
								}
							}
							// Marks that running has begun; from here on a failure is only
							// reported and never retried in the current domain.
							reportCreated = true;
							RunReport(s =>
									  {
										  report.RunAndSaveDocument(s);
									  },
									  report.PrinterSettings, 
									  targetDocument);
						}
					}
					else
					{
						// the report could not be created in the separate domain, so it runs in the current one
						AppDomain.CurrentDomain.UnhandledException += errorHandler.DomainOnUnhandledException;
						reportCreated = true;
						RunReport(s =>
								  {
									  Report.RunAndSaveDocument(s);
								  },
								  Report.PrinterSettings,
								  targetDocument);
					}
				}
				catch (Exception ex)
				{
					// Once running has begun, the error is reported and whatever the document
					// holds is returned. Otherwise the report is run again locally.
					if (reportCreated)
					{
						try
						{
							HandleError(ex);
						}
						catch 
						{
						}
						return targetDocument;
					}

					try
					{
						AppDomain.CurrentDomain.UnhandledException += errorHandler.DomainOnUnhandledException;
						RunReport(s =>
								  {
									  Report.RunAndSaveDocument(s);
								  },
								  Report.PrinterSettings,
								  targetDocument);
						return targetDocument;
					}
					catch (Exception e)
					{
						try
						{
							HandleError(e);
						}
						catch { }
					}
				}
				finally
				{
					// Removes the handler added when running locally; removing a handler that was
					// never added does nothing.
					AppDomain.CurrentDomain.UnhandledException -= errorHandler.DomainOnUnhandledException;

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
						AppDomain.Unload(reportDomain);
					}
					catch { }
				}
			}

			return targetDocument;
		}

		/// <summary>
		/// Runs the report into a memory stream and loads it into targetDocument only when
		/// something was written. Printer settings are copied only when non-null, so an empty run
		/// leaves the document untouched.
		/// </summary>
		private static void RunReport(Action<Stream> runAnSave, byte[] printerSettings, SectionDocument targetDocument)
		{
			MemoryStream stream = new MemoryStream();
			runAnSave(stream);
			if (stream.Length != 0)
			{
				stream.Position = 0L;
				targetDocument.Load(stream);
				if (printerSettings != null)
				{
					targetDocument.PrinterSettings = printerSettings;
				}
			}
		}

		protected override void GracefullyStopReportLoading()
		{
			// for code based report there is nothing to do here
		}

		protected override void LoadDocument(SectionDocument document)
		{
			//just do nothing
		}

		#region Helper classes
		/// <summary>
		/// Keeps the last non-terminating unhandled exception raised in a domain. As a
		/// MarshalByRefObject it is called back across the domain boundary.
		/// </summary>
		[Serializable]
		private class ErrorHandler : MarshalByRefObject
		{
			public Exception Error { get; private set; }

			public void DomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
			{
				if (e.IsTerminating) { return; }

				var ex = e.ExceptionObject as Exception;
				if (ex != null)
				{
					Error = ex;
				}
			}
		}
		#endregion
	}
}
