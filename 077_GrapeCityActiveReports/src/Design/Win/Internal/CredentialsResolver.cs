/*
 * Finds the credentials needed to open a data source, trying in turn the login given in the
 * connection string, the credentials cache and finally a user prompt. The HasLoginResult from
 * ConnectionStringParser decides the first step. The prompt repeats until the validator accepts
 * the entry or the user cancels, and accepted entries are written to the cache. Cancelling throws
 * MissingCredentialsException instead of returning null.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ICredentialsValidator = GrapeCity.ActiveReports.Design.Win.Internal.ICredentialValidator;
	internal class CredentialsResolver : CredentialsService
	{
		private readonly CredentialsCache2 _credentialsCacheService;

		private readonly ICredentialPromptService _credentialPromptService;

		private readonly ICredentialsValidator _validateCredentialsService;

		public CredentialsResolver(CredentialsCache2 credentialsCacheService, ICredentialPromptService credentialPromptService, ICredentialsValidator validateCredentialsService)
		{
			_credentialsCacheService = credentialsCacheService;
			_credentialPromptService = credentialPromptService;
			_validateCredentialsService = validateCredentialsService;
		}

		public Credentials2? ResolveCredentials(DataSource dataSource, IWin32Window owner, IDataSourceService schemaProvider)
		{
			// If either argument is missing, nothing is resolved.
			if (dataSource == null || schemaProvider == null)
			{
				return null;
			}
			return GetCredentials(dataSource, schemaProvider, owner);
		}

		public Credentials2? ResolveCredentials(string connectionString, string providerName, CredentialsMode credentialsMode, IWin32Window owner, IDataSourceService schemaProvider)
		{
			if (connectionString == null)
			{
				return null;
			}
			// The cache is consulted first, and only a miss leads to Auto or ReadFromFile
			// handling. Any other mode returns the cached value or null.
			Credentials2? credentials = _credentialsCacheService.GetCredentials(connectionString);
			if (!credentials.HasValue && credentialsMode == CredentialsMode.Auto)
			{
				// Auto mode prompts directly, without reading login details from the connection
				// string.
				Credentials2? credentialsDialog = GetCredentialsDialog(connectionString, providerName, schemaProvider, owner);
				credentials = credentialsDialog;
			}
			else if (!credentials.HasValue && credentialsMode == CredentialsMode.ReadFromFile)
			{
				credentials = GetCredentials(connectionString, providerName, schemaProvider, owner);
			}
			return credentials;
		}

		private Credentials2? GetCredentialsDialog(DataSource dataSource, IDataSourceService schemaProvider, IWin32Window owner, bool reserved = false)
		{
			Credentials2? credentials = null;
			string prompt = dataSource.ConnectionProperties.Prompt;
			// Without a prompt text the source gets empty credentials, with no dialog and nothing
			// cached.
			if (string.IsNullOrEmpty(prompt))
			{
				return new Credentials2(string.Empty, string.Empty);
			}
			// Repeats while the user confirms the dialog but validation fails. The validator has
			// already shown the error, so the loop ends only on accepted input or a cancel, which
			// gives null.
			do
			{
				credentials = _credentialPromptService.ShowCredentialPrompt(dataSource, prompt, owner);
			}
			while (credentials.HasValue && (!credentials.HasValue || !_validateCredentialsService.EnsureCredentialsAreValid(schemaProvider, dataSource, credentials.Value, owner)));
			// A null here can only come from a cancelled dialog.
			if (!credentials.HasValue)
			{
				throw new MissingCredentialsException(string.Format(CommonSmartPanel.MissingCredentials, (object)dataSource.Name));
			}
			// Only validated credentials reach the cache, so later lookups skip the prompt.
			_credentialsCacheService.SetCredentials(dataSource, credentials.Value);
			return credentials;
		}

		private Credentials2? GetCredentialsDialog(string connectionString, string providerName, IDataSourceService schemaProvider, IWin32Window owner)
		{
			Credentials2? credentials = null;
			// Works like the DataSource loop, but uses the default prompt text and validates
			// against the raw connection string and provider.
			do
			{
				credentials = _credentialPromptService.ShowCredentialPrompt(providerName, CommonSmartPanel.DefaultCredentialsPrompt, owner);
			}
			while (credentials.HasValue && (!credentials.HasValue || !_validateCredentialsService.EnsureCredentialsAreValid(schemaProvider, connectionString, providerName, credentials.Value, owner)));
			if (!credentials.HasValue)
			{
				throw new MissingCredentialsException(string.Format(CommonSmartPanel.MissingCredentials, (object)(providerName + " DataSource")));
			}
			_credentialsCacheService.SetCredentials(connectionString, credentials.Value);
			return credentials;
		}

		public Credentials2? GetCredentials(string connectionString, string providerName, IDataSourceService schemaProvider, IWin32Window owner)
		{
			ConnectionStringParser parser = new ConnectionStringParser(connectionString);
			HasLoginResult hasLoginResult = parser.HasLoginInformation(providerName);
			// The enum's default value returns null at once, with no cache lookup and no prompt.
			if (hasLoginResult == default(HasLoginResult))
			{
				return null;
			}
			Credentials2? credentials;
			switch (hasLoginResult)
			{
			// True means the connection string itself carries the login. False means the cache is
			// used instead.
			case HasLoginResult.True:
				credentials = new Credentials2(parser.UserName, parser.Password);
				break;
			case HasLoginResult.False:
				credentials = _credentialsCacheService.GetCredentials(connectionString);
				break;
			default:
				credentials = null;
				break;
			}
			// A missing or all-empty result, e.g. a parsed user name and password that are both
			// blank, leads to the prompt.
			return (!credentials.HasValue || credentials.Value.AreEmpty) ? GetCredentialsDialog(connectionString, providerName, schemaProvider, owner) : credentials;
		}

		/// <summary>
		/// Follows the same steps as the connection-string overload, but uses the source's connect
		/// string, data provider and cache key. Its prompt is skipped when the source defines no
		/// prompt text.
		/// </summary>
		public Credentials2? GetCredentials(DataSource dataSource, IDataSourceService schemaProvider, IWin32Window owner)
		{
			ConnectionStringParser parser = new ConnectionStringParser((string)dataSource.ConnectionProperties.ConnectString);
			HasLoginResult hasLoginResult = parser.HasLoginInformation(dataSource.ConnectionProperties.DataProvider);
			if (hasLoginResult == default(HasLoginResult))
			{
				return null;
			}
			Credentials2? credentials;
			switch (hasLoginResult)
			{
			case HasLoginResult.True:
				credentials = new Credentials2(parser.UserName, parser.Password);
				break;
			case HasLoginResult.False:
				credentials = _credentialsCacheService.GetCredentials(dataSource);
				break;
			default:
				credentials = null;
				break;
			}
			return (!credentials.HasValue || credentials.Value.AreEmpty) ? GetCredentialsDialog(dataSource, schemaProvider, owner) : credentials;
		}
	}
}
