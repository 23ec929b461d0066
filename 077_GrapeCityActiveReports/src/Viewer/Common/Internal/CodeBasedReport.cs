/*
 * Produces report documents from a compiled report type by creating a fresh instance of it in a
 * separate application domain for every operation and unloading that domain afterwards. Init
 * records the type and bin folder. It then pulls the parameter layout and the page settings out of
 * a remote instance as XML and loads each into a local SectionReport to get typed objects.
 * SetupParameters then splits the parameters into prompted and hidden sets and clears the
 * parameter-UI flag, so later calls push false into each remote instance. CreateDocument copies
 * the stored parameter values into a new instance, runs it and loads the saved output.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Policy;
using System.Security.Permissions;
using System.Threading;

using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// CodeBasedReport.
	/// </summary>
	internal class CodeBasedReport : RpxReport
	{
		// serves as a storage
		private Type _reportType;
		/// <summary>
		/// Folder the report's assembly is loaded from, which also becomes the base of each
		/// separate domain. Init sets it to the given path or, when that is null, to the folder of
		/// the type's assembly.
		/// </summary>
		private string _binPath;
		private GrapeCity.Viewer.Common.Model.PageSettings _pageSettings;
		/// <summary>
		/// Parameters read in Init; their values are copied into each new instance before it runs.
		/// Stays null if reading them fails.
		/// </summary>
		private ParameterCollection _reportParameters;
		/// <summary>
		/// Null until it is first read from a report instance or assigned; once set, UsingReport
		/// copies it into every instance it creates.
		/// </summary>
		private bool? _showParamUI;


		#region Init

		public CodeBasedReport(SynchronizationContext context, IDocumentConsumer model) : base(context, model)
		{
		}

		public override GrapeCity.Viewer.Common.Model.PageSettings PageSettings
		{
			get { return _pageSettings; }
		}

		protected override bool ShowParametersUI
		{
			get
			{
				// The value is cached after the first read, which costs a whole domain round trip.
				// On failure the error is reported, false is returned and nothing is cached, so
				// the next read tries again.
				if (_showParamUI.HasValue) { return _showParamUI.Value; }
				try
				{
					_showParamUI = UsingReport(report => report.ShowParametersUi);
				}
				catch (Exception e)
				{
					HandleError(e);
					return false;
				}

				return _showParamUI.Value;
			}
			set { _showParamUI = value; }
		}

		/// <summary>
		/// Creates a domain rooted at _binPath and instantiates _reportType there from the file of
		/// the same name inside _binPath. It hands the proxy to action and disposes it, and the
		/// domain is unloaded whatever happens. An unhandled exception seen in that domain is
		/// passed to HandleError after the action ends.
		/// </summary>
		private T UsingReport<T>(Func<SectionReportWrapper, T> action)
		{
			AppDomain reportDomain = SectionReportDomainHelper.SetupDomain(_binPath);
			ErrorHandler errorHandler = new ErrorHandler();
			try
			{
				reportDomain.UnhandledException += errorHandler.DomainOnUnhandledException;
				var fileName = Path.Combine(_binPath, Path.GetFileName(_reportType.Assembly.Location));
				using (var report = SectionReportWrapper.FromObject(reportDomain.CreateInstanceFromAndUnwrap(fileName, _reportType.FullName)))
				{
					report.BinPath = _binPath;
					if (_showParamUI != null)
					{
						report.ShowParametersUi = _showParamUI.Value;
					}
					return action(report);
				}
			}
			finally
			{
				// Errors from reporting or unloading are swallowed, so the action's own result or
				// exception is what reaches the caller.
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

		public void Init(Type reportType, string binPath, int numberOfPages)
		{
			NumberOfPages = numberOfPages;
			Init(reportType, binPath);
		}

		public void Init(Type reportType, string binPath)
		{
			_reportType = reportType;
			_binPath = binPath ?? Path.GetDirectoryName(reportType.Assembly.Location);
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};

			string parametersXml;
			try
			{
				// Each read uses its own instance and domain. If one fails, the error is reported
				// and Init returns with the parameters or page settings left unset.
				parametersXml = UsingReport(report => report.SaveParametersAsXml());
			}
			catch (Exception e)
			{
				HandleError(e);
				return;
			}

			SectionReport sr = new SectionReport();
			sr.LoadLayout(XmlReader.Create(new StringReader(parametersXml), settings));
			_reportParameters = sr.Parameters;

			string pageSettingsXml;
			try
			{
				pageSettingsXml = UsingReport(report => report.SavePageSettingsAsXml());
			}
			catch (Exception e)
			{
				HandleError(e);
				return;
			}
			sr = new SectionReport();
			sr.LoadLayout(XmlReader.Create(new StringReader(pageSettingsXml), settings));
			_pageSettings = CreatePageSettingsFromReport(sr);

			SetupParameters(_reportParameters);
		}

		#endregion //Init

		#region Running
		protected override SectionDocument CreateDocument()
		{
			try
			{
				return CreateDocumentImpl();
			}
			catch (Exception e)
			{
				HandleError(e);
			}

			// A failure gives an empty document rather than an exception.
			return new SectionDocument();
		}

		private SectionDocument CreateDocumentImpl()
		{
			return UsingReport(report =>
							   {
								   SectionDocument doc = new SectionDocument();

								   if (_reportParameters != null)
								   {
									   for (int index = 0; index < _reportParameters.Count; index++)
									   {
										   Parameter item = _reportParameters[index];
										   report.SetParameter(item.Key, item.Value);
									   }
								   }
								   MemoryStream stream = new MemoryStream();
								   report.RunAndSaveDocument(stream);
								   stream.Position = 0L;
								   doc.Load(stream);
								   doc.PrinterSettings = report.PrinterSettings;
								   return doc;
							   });
		}

		/// <summary>
		/// The base versions stop or rerun the in-process Report; here the document is produced
		/// whole inside CreateDocument.
		/// </summary>
		protected override void GracefullyStopReportLoading()
		{
			// for code based report there is nothing to do here
		}

		protected override void LoadDocument(SectionDocument document)
		{
			// for code based report there is nothing to do here
		}
		#endregion

		#region ErrorHandler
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
