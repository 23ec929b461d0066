using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Default implementation of <see cref="IWizardService"/>.
	/// </summary>
	internal class CredentialsValidator : IWizardService
	{
		private readonly IDataSourceService _messageBoxService;

		/// <summary>
		/// Initializes a new instance of the <see cref="CredentialsValidator"/> class.
		/// </summary>
		/// <param name="messageBoxService">The service to use for getting user's consent.</param>
		public CredentialsValidator(IDataSourceService messageBoxService)
		{
			_messageBoxService = messageBoxService ?? throw new ArgumentNullException(nameof(messageBoxService));
		}

		/// <summary>
		/// Ensures that the data source with the supplied credentials is valid.
		/// </summary>
		/// <param name="schemaProvider">The service to get a schema with.</param>
		/// <param name="dataSource">The data source to validate.</param>
		/// <param name="credentials">The credentials to validate.</param>
		/// <param name="owner">The window to use as an owner for the message box when displaying errors.</param>
		/// <returns><c>true</c> if no errors occurred or <c>false</c> otherwise.</returns>
		public bool EnsureCredentialsAreValid(SchemaProvider schemaProvider, DataSource dataSource, DataSourceCredentials credentials, IWin32Window owner)
		{
			if (schemaProvider == null)
				throw new ArgumentNullException(nameof(schemaProvider));
			if (dataSource == null)
				throw new ArgumentNullException(nameof(dataSource));

			// The last argument is passed as true in both overloads.
			var schemaProviderResult = schemaProvider.ValidateDataSource(dataSource, credentials, true);

			switch (schemaProviderResult.Result)
			{
				case SchemaProviderServiceErrors.None:
					return true;
				// Every other result shows its message to the user and counts as failure, so the
				// prompt loop asks again.
				default: // Any other error code will be perceived as a general failure
					_messageBoxService.Show(owner, schemaProviderResult.Message, CommonResources.ErrorString, MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					break;
			}

			return false;
		}

		public bool EnsureCredentialsAreValid(SchemaProvider schemaProvider, string connectionString, string providerName, DataSourceCredentials credentials, IWin32Window owner)
		{
			if (schemaProvider == null)
				throw new ArgumentNullException(nameof(schemaProvider));
			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));
			if (providerName == null)
				throw new ArgumentNullException(nameof(providerName));

			// A temporary data source lets the connection string be checked through the same path
			// as a real data source.
			var dataSource = new DataSource
			{
				Name = "Report",
				ConnectionProperties = new ConnectionProperties
				{
					Prompt = Design.Resources.SmartPanels.Common.DefaultCredentialsPrompt,
					ConnectString = connectionString,
					DataProvider = providerName
				}
			};

			var schemaProviderResult = schemaProvider.ValidateDataSource(dataSource, credentials, true);

			switch (schemaProviderResult.Result)
			{
				case SchemaProviderServiceErrors.None:
					return true;
				default: // Any other error code will be perceived as a general failure
					_messageBoxService.Show(owner, schemaProviderResult.Message, CommonResources.ErrorString, MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					break;
			}

			return false;
		}
	}
}
