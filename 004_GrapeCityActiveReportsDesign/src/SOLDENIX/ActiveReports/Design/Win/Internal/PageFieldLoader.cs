/*
 * Loads the field list of a report on a worker thread while holding a lock on the report
 * component. When a credentials cache is available and the data source's connection string has no
 * login information, it builds a temporary data source, asks the cache for credentials, and, if
 * none are found and an owner control exists, prompts on the UI thread through Invoke. Fields come
 * from the credentials when there are some, otherwise from a call with no user name or password.
 * Exceptions are stored with SetException, and base.ThreadProc always runs last.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class PageFieldLoader : WorkerBase
	{
		public PageFieldLoader(ReportWrapper report, Control owner) : base(owner)
		{
			_report = report;
			_owner = owner;
		}

		public override void ThreadProc()
		{
			// Without a component there is nothing to lock, so the base completion step is skipped
			// as well.
			if (_report.Component == null) return;

			try
			{
				lock (_report.Component)
				{
					IList<FieldInfo> fields = null;

					var getCredsService = _report.Component.Site?.GetService(typeof(CredentialsCacheService)) as CredentialsCacheService;
					if (getCredsService != null && _report.DataSource is GrapeCity.ActiveReports.Data.IDbConnectionProperties dbProps 
						&& !string.IsNullOrEmpty(dbProps.ConnectionString)
						&& new LoginInfoChecker(dbProps.ConnectionString).HasLoginInformation(dbProps.ProviderName) == GrapeCity.ActiveReports.Design.HasLoginResult.False)
					{
						var ds = new GrapeCity.ActiveReports.PageReportModel.DataSource
						{
							Name = string.IsNullOrEmpty(_report.Name) ? "Report" : _report.Name,
							ConnectionProperties = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
							{
								Prompt = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.DefaultCredentialsPrompt,
								DataProvider = dbProps.ProviderName, 
								ConnectString = dbProps.ConnectionString
							}
						};

						var credentials = getCredsService.GetCredentials(ds);
						if(!credentials.HasValue && !(_owner is null))
						{
							// Invoke blocks this worker until the prompt on the UI thread returns.
							_owner.Invoke(new MethodInvoker(() => {
								credentials = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel.CredentialsResolver.GetCredentials(_report.Component.Site, ds, _owner, false);
							}));
						}

						if (credentials.HasValue)
							fields = _report.GetFields(credentials.Value.UserName, credentials.Value.Password);
					}
					
					// Also used when credentials were found but GetFields returned null.
					this.Fields = fields ?? _report.GetFields(null, null);
				}
			}
			catch (Exception ex)
			{
				SetException(ex);
			}
			finally
			{
				base.ThreadProc();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Drops the loaded field list when disposed.
				this.Fields = null;
			}
		}
	}
}

#pragma warning restore 1591
