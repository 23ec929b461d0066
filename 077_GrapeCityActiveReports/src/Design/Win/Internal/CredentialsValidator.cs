/*
 * Checks credentials by asking the data source service to validate a data source with them. Any
 * nonzero Result counts as a failure: its message is shown in an error message box and false is
 * returned. The connection-string overload first wraps the string and provider in a temporary
 * DataSource named "Report" with the default prompt, so both overloads share the same check.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ICredentialsValidator = GrapeCity.ActiveReports.Design.Win.Internal.ICredentialValidator;
	internal class CredentialsValidator : ICredentialsValidator
	{
		private readonly IMessageBoxService _messageBoxService;

		public CredentialsValidator(IMessageBoxService messageBoxService)
		{
			// A message box service is required because every failed check reports through it.
			_messageBoxService = messageBoxService ?? throw new ArgumentNullException("messageBoxService");
		}

		public bool EnsureCredentialsAreValid(IDataSourceService schemaProvider, DataSource dataSource, Credentials2 credentials, IWin32Window owner)
		{
			if (schemaProvider == null)
			{
				throw new ArgumentNullException("schemaProvider");
			}
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}
			DataSourceValidationOutcome validation = schemaProvider.ValidateDataSource(dataSource, credentials, true);
			// Zero is the only success value. The user has already seen the failure here, so
			// callers only need to decide whether to retry.
			if (validation.Result != 0)
			{
				_messageBoxService.Show(owner, validation.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		public bool EnsureCredentialsAreValid(IDataSourceService schemaProvider, string connectionString, string providerName, Credentials2 credentials, IWin32Window owner)
		{
			if (schemaProvider == null)
			{
				throw new ArgumentNullException("schemaProvider");
			}
			if (connectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}
			if (providerName == null)
			{
				throw new ArgumentNullException("providerName");
			}
			// The temporary source exists only for this validation call and is not stored
			// anywhere.
			DataSource dataSource = new DataSource
			{
				Name = "Report",
				ConnectionProperties = new ConnectionProperties
				{
					Prompt = CommonSmartPanel.DefaultCredentialsPrompt,
					ConnectString = (ExpressionInfo)connectionString,
					DataProvider = providerName
				}
			};
			DataSourceValidationOutcome validation = schemaProvider.ValidateDataSource(dataSource, credentials, true);
			if (validation.Result != 0)
			{
				_messageBoxService.Show(owner, validation.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}
	}
}
