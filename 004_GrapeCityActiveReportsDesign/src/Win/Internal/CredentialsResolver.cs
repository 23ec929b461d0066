using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides functionality to obtain credentials for a given data source.
	/// </summary>
	internal sealed class CredentialsResolver : CredentialsService
	{
		private readonly CredentialsCacheService _credentialsCacheService;
		private readonly IPreviewService2 _credentialPromptService;
		private readonly IWizardService _validateCredentialsService;

		/// <summary>
		/// Initializes a new instance of the <see cref="CredentialsResolver"/> class with the given services.
		/// </summary>
		/// <param name="credentialsCacheService">The service to use for caching credentials.</param>
		/// <param name="credentialPromptService">The service to use for prompting the user for credentials.</param>
		public CredentialsResolver(CredentialsCacheService credentialsCacheService, IPreviewService2 credentialPromptService,
			IWizardService validateCredentialsService)
		{
			_credentialsCacheService = credentialsCacheService;
			_credentialPromptService = credentialPromptService;
			_validateCredentialsService = validateCredentialsService;
		}

		/// <summary>
		/// Resolves credentials for the supplied data source.
		/// </summary>
		/// <param name="dataSource">The data source to get credentials for.</param>
		/// <param name="owner">The window to use as an owner for the credentials dialog.</param>
		/// <param name="schemaProvider">The service to use to validate credentials.</param>
		/// <returns>Resolved credentials or <c>null</c> if none could be resolved.</returns>
		public DataSourceCredentials? ResolveCredentials(DataSource dataSource, IWin32Window owner, SchemaProvider schemaProvider)
		{
			if (dataSource == null || schemaProvider == null)
				return null;
			return GetCredentials(dataSource, schemaProvider, owner);
		}

		/// <summary>
		/// Resolves credentials for the supplied connection string.
		/// </summary>
		/// <param name="connectionString">The connection string to resolve credentials for.</param>
		/// <param name="providerName">The data provider to which the connection string corresponds or <c>null</c> if unknown.</param>
		/// <param name="credentialsMode">The credentials mode to use while resolving credentials.</param>
		/// <param name="owner">The window to use as an owner for the credentials dialog.</param>
		/// <param name="schemaProvider">The service to use to validate credentials.</param>
		/// <returns>Resolved credentials or <c>null</c> if none could be resolved.</returns>
		public DataSourceCredentials? ResolveCredentials(string connectionString, string providerName,
			CredentialsMode credentialsMode, IWin32Window owner, SchemaProvider schemaProvider)
		{
			if (connectionString == null)
				return null;
			// Cached credentials win over the credentials mode, so a later prompt never runs for
			// an already known connection string.
			var result = _credentialsCacheService.GetCredentials(connectionString);
			if (result != null)
				return result;

			if (result == null && credentialsMode == CredentialsMode.AskAlways)
			{
				// The dialog helper either returns a value or throws, so Value is safe here.
				var credentials = GetCredentialsDialog(connectionString, providerName, schemaProvider, owner);
				result = credentials.Value;
			}
			else if (result == null && credentialsMode == CredentialsMode.UseProviderDefault)
			{
				result = GetCredentials(connectionString, providerName, schemaProvider, owner);
			}

			return result;
		}

		/// <summary>
		/// An empty prompt means no credentials are needed; empty ones are returned and not cached.
		/// </summary>
		private DataSourceCredentials? GetCredentialsDialog(DataSource dataSource, SchemaProvider schemaProvider, IWin32Window owner)
		{
			DataSourceCredentials? result = null;
			var prompt = dataSource.ConnectionProperties.Prompt;
			if (string.IsNullOrEmpty(prompt))
				return new DataSourceCredentials(string.Empty, string.Empty);

			// Asks again until the credentials are valid. A cancelled dialog ends the loop with a
			// null result.
			do
			{
				result = _credentialPromptService.ShowCredentialPrompt(dataSource, prompt, owner);
			} while (result != null && (result == null || !_validateCredentialsService.EnsureCredentialsAreValid(schemaProvider, dataSource, result.Value, owner)));

			if (result == null)
			{
				// Cancelling is reported as an exception rather than a null result.
				throw new CredentialsException(string.Format(Design.Resources.SmartPanels.Common.MissingCredentials, dataSource.Name));
			}

			// Only credentials that passed validation are stored.
			_credentialsCacheService.SetCredentials(dataSource, result.Value);

			return result;
		}

		private DataSourceCredentials? GetCredentialsDialog(string connectionString, string providerName, SchemaProvider schemaProvider, IWin32Window owner)
		{
			DataSourceCredentials? result = null;
			// Same loop as the data source overload, with the default prompt text.
			do
			{
				result = _credentialPromptService.ShowCredentialPrompt(providerName, Design.Resources.SmartPanels.Common.DefaultCredentialsPrompt, owner);

			} while (result != null && (result == null || !_validateCredentialsService.EnsureCredentialsAreValid(schemaProvider, connectionString, providerName, result.Value, owner)));

			if (result == null)
			{
				throw new CredentialsException(string.Format(Design.Resources.SmartPanels.Common.MissingCredentials, providerName + " DataSource"));
			}

			_credentialsCacheService.SetCredentials(connectionString, result.Value);

			return result;
		}

		public DataSourceCredentials? GetCredentials(string connectionString, string providerName, SchemaProvider schemaProvider, IWin32Window owner)
		{
			var csBuilder = new ConnectionStringBuilder(connectionString);
			var loginResult = csBuilder.HasLoginInformation(providerName);

			// When it cannot be told whether the string carries a login, no credentials are
			// resolved and no prompt is shown.
			if (loginResult == HasLoginResult.Unknown)
				return null;

			var result = loginResult switch
			{
				HasLoginResult.True => new DataSourceCredentials(csBuilder.UserName, csBuilder.Password),
				HasLoginResult.False => _credentialsCacheService.GetCredentials(connectionString),
				_ => default
			};

			// Credentials inside the string that are both empty still lead to a prompt.
			if (result == null || result.Value.AreEmpty)
				result = GetCredentialsDialog(connectionString, providerName, schemaProvider, owner);

			return result;
		}

		public DataSourceCredentials? GetCredentials(DataSource dataSource, SchemaProvider schemaProvider, IWin32Window owner)
		{
			// Login detection depends on the data provider named in the connection properties.
			var csBuilder = new ConnectionStringBuilder((string)dataSource.ConnectionProperties.ConnectString);
			var loginResult = csBuilder.HasLoginInformation(dataSource.ConnectionProperties.DataProvider);

			if (loginResult == HasLoginResult.Unknown)
				return null;

			var result = loginResult switch
			{
				HasLoginResult.True => new DataSourceCredentials(csBuilder.UserName, csBuilder.Password),
				HasLoginResult.False => _credentialsCacheService.GetCredentials(dataSource),
				_ => default
			};

			if (result == null || result.Value.AreEmpty)
				result = GetCredentialsDialog(dataSource, schemaProvider, owner);

			return result;
		}
	}
}
