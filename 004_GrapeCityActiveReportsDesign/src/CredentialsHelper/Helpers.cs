/*
 * Resolves the user name and password used to connect a report data source. They come from login
 * data in the connection string, from an in-memory cache, or from a dialog that repeats until the
 * data source accepts them or the user cancels. CredentialsService drives this: it reads and
 * writes CredentialsCacheService, prompts through the prompt service, and checks each entry with
 * ValidateCredentials, which asks the data source manager to validate and shows an error box on
 * failure. Cancelling the dialog raises CredentialsResolverException, and accepted credentials are
 * cached for later lookups.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.CredentialsHelper
{
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    /// <summary>
    /// Immutable user name and password pair. The chained parameterless constructor lets the
    /// auto-property setters run inside the struct constructor.
    /// </summary>
    internal struct Credentials
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public Credentials(string name, string password) : this()
        {
            UserName = name;
            Password = password;
        }

        /// <summary>
        /// True only when both parts are null or empty, so a user name with no password still
        /// counts as supplied.
        /// </summary>
        public bool AreEmpty
        {
            get
            {
                return string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password);
            }
        }
    }

    /// <summary>
    /// Keeps credentials per connection in memory, with every access under a single lock. Keys are
    /// lower-cased, so lookups ignore case. For example, a DataSource named Sales with connect
    /// string Server=A is stored as "Sales/server=a". The string and DbDataSource overloads use
    /// only the lower-cased connection string, so an entry stored for a DataSource is not found
    /// through them.
    /// </summary>
    internal class CredentialsCacheService : ICredentialsCacheService
    {
        private readonly Dictionary<string, Credentials> _credentials = new Dictionary<string, Credentials>();
        private readonly object SyncRoot = new Object();

        /// <summary>
        /// Returns null for a null data source or a missing key. Unlike the setters, it does not
        /// throw.
        /// </summary>
        public Credentials? GetCredentials(DataSource dataSource)
        {
            if (dataSource == null)
                return null;

            lock (SyncRoot)
            {
                Credentials credentials;
                var key = GetKey(dataSource);
                if (_credentials.TryGetValue(key, out credentials))
                {
                    return credentials;
                }
            }

            return null;
        }

        private string GetKey(DataSource dataSource)
        {
            // The name prefix keeps apart data sources that share a connection string.
            return dataSource.Name + @"/" + dataSource.ConnectionProperties.ConnectString.ToString().ToLower();
        }

        private string GetKey(DbDataSource dataSource)
        {
            // Produces the same key as the string overload of SetCredentials, so
            // ClearCredentials(DbDataSource) removes entries stored through that overload.
            return dataSource.ConnectionString.ToString().ToLower();
        }

        public virtual void SetCredentials(DataSource dataSource, Credentials credentials)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            lock (SyncRoot)
            {
                var key = GetKey(dataSource);

                // Indexer assignment replaces an existing entry for the same key instead of
                // throwing on a duplicate.
                _credentials[key] = credentials;
            }
        }

        public void ClearCredentials(DataSource dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            lock (SyncRoot)
            {
                var key = GetKey(dataSource);

                _credentials.Remove(key);
            }
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                _credentials.Clear();
            }
        }

        /// <summary>
        /// Finds entries stored by the string overload of SetCredentials. A null string returns
        /// null rather than throwing.
        /// </summary>
        public Credentials? GetCredentials(string connectionString)
        {
            if (connectionString == null)
                return null;

            lock (SyncRoot)
            {
                Credentials credentials;
                var key = connectionString.ToLower();
                if (_credentials.TryGetValue(key, out credentials))
                {
                    return credentials;
                }
            }

            return null;
        }

        public virtual void SetCredentials(string connectionString, Credentials credentials)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            lock (SyncRoot)
            {
                var key = connectionString.ToLower();

                _credentials[key] = credentials;
            }
        }

        public void ClearCredentials(DbDataSource dataSource)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            lock (SyncRoot)
            {
                var key = GetKey(dataSource);

                _credentials.Remove(key);
            }
        }
    }

    /// <summary>
    /// Derives from DataException, so a cancelled prompt can be caught along with other data
    /// errors.
    /// </summary>
    internal class CredentialsResolverException : DataException
    {
        internal CredentialsResolverException(String message) : base(message)
        {
        }
    }

    internal class CredentialsService : ICredentialsService
    {
        private readonly ICredentialsCacheService _credentialsCacheService;
        private readonly ICredentialPromptService _credentialPromptService;
        private readonly IValidateCredentialsService _validateCredentialsService;

        public CredentialsService(ICredentialsCacheService credentialsCacheService, ICredentialPromptService credentialPromptService, IValidateCredentialsService validateCredentialsService)
        {
            _credentialsCacheService = credentialsCacheService;
            _credentialPromptService = credentialPromptService;
            _validateCredentialsService = validateCredentialsService;
        }

        /// <summary>
        /// Returns null without prompting when either argument is null. Otherwise it defers to
        /// GetCredentials, which may show the dialog and throw if the user cancels.
        /// </summary>
        public Credentials? ResolveCredentials(DataSource dataSource, IWin32Window owner, IDataSourceManager schemaProvider)
        {
            if (dataSource == null || schemaProvider == null)
                return default(Credentials?);

            return GetCredentials(dataSource, schemaProvider, owner);
        }

        /// <summary>
        /// Checks the cache first. On a miss, Auto mode goes straight to the dialog, ReadFromFile
        /// first looks for login data in the connection string, and any other mode returns null.
        /// </summary>
        public Credentials? ResolveCredentials(string connectionString, string providerName, CredentialsMode credentialsMode, IWin32Window owner, IDataSourceManager schemaProvider)
        {
            if (connectionString == null)
                return null;

            Credentials? credentials = _credentialsCacheService.GetCredentials(connectionString);
            if (credentials.HasValue)
                return credentials;

            if (!credentials.HasValue && credentialsMode == CredentialsMode.Auto)
            {
                credentials = GetCredentialsDialog(connectionString, providerName, schemaProvider, owner) ?? new Credentials(string.Empty, string.Empty);
            }
            else if (!credentials.HasValue && credentialsMode == CredentialsMode.ReadFromFile)
            {
                credentials = GetCredentials(connectionString, providerName, schemaProvider, owner);
            }

            return credentials;
        }

        /// <summary>
        /// Returns empty credentials, without prompting or caching, when the data source defines no
        /// prompt text. Otherwise it shows the prompt repeatedly. The loop ends when the user
        /// cancels (null) or when validation succeeds, and each failed validation has already shown
        /// its error box.
        /// </summary>
        private Credentials? GetCredentialsDialog(DataSource dataSource, IDataSourceManager schemaProvider, IWin32Window owner)
        {
            Credentials? credentials = default(Credentials?);
            var prompt = dataSource.ConnectionProperties.Prompt;

            if (string.IsNullOrEmpty(prompt))
                return new Credentials(string.Empty, string.Empty);

            do
            {
                credentials = _credentialPromptService.ShowCredentialPrompt(dataSource, prompt, owner);
            }
            while (credentials.HasValue && (!credentials.HasValue || !_validateCredentialsService.EnsureCredentialsAreValid(schemaProvider, dataSource, credentials.Value, owner)));

            // A cancelled prompt is reported as an exception that carries the data source name, so
            // this method never returns null.
            if (!credentials.HasValue)
            {
                throw new CredentialsResolverException(string.Format(Resources.SmartPanels.Common.MissingCredentials, dataSource.Name));
            }

            // Only credentials that passed validation are cached here, under the name-prefixed
            // key.
            _credentialsCacheService.SetCredentials(dataSource, credentials.Value);
            return credentials;
        }

        /// <summary>
        /// Runs the same loop as the DataSource overload, but always uses the default prompt text.
        /// It validates through a temporary data source built from the connection string and
        /// provider, and caches under the plain connection-string key.
        /// </summary>
        private Credentials? GetCredentialsDialog(string connectionString, string providerName,IDataSourceManager schemaProvider, IWin32Window owner)
        {
            Credentials? credentials = default(Credentials?);

            do
            {
                credentials = _credentialPromptService.ShowCredentialPrompt(providerName, Resources.SmartPanels.Common.DefaultCredentialsPrompt, owner);
            }
            while (credentials.HasValue && (!credentials.HasValue || !_validateCredentialsService.EnsureCredentialsAreValid(schemaProvider, connectionString, providerName, credentials.Value, owner)));

            if (!credentials.HasValue)
            {
                throw new CredentialsResolverException(string.Format(Resources.SmartPanels.Common.MissingCredentials, $"{providerName} DataSource"));
            }

            _credentialsCacheService.SetCredentials(connectionString, credentials.Value);
            return credentials;
        }

        /// <summary>
        /// HasLoginInformation decides where credentials come from. False means the string carries
        /// no login, so the cache is consulted. True takes the user name and password from the
        /// string. Any other result yields nothing. Missing or empty credentials fall through to
        /// the dialog, which throws on cancel.
        /// </summary>
        public Credentials? GetCredentials(string connectionString, string providerName, IDataSourceManager schemaProvider, IWin32Window owner)
        {
            var connectionStringInfo = new Win.Internal.ConnectionStringBuilder(connectionString);
            var login = connectionStringInfo.HasLoginInformation(providerName);
            Credentials? credentials = login == HasLoginResult.False
                    ? _credentialsCacheService.GetCredentials(connectionString) 
                    : login == HasLoginResult.True ? new Credentials?(new Credentials(connectionStringInfo.UserName, connectionStringInfo.Password)) : null;

            if (!credentials.HasValue || credentials.Value.AreEmpty)
            {
                credentials = GetCredentialsDialog(connectionString, providerName, schemaProvider, owner);
            }

            return credentials;
        }

        /// <summary>
        /// Makes the same decision as the connection-string overload. It reads the connect string
        /// and provider from the data source's connection properties and uses the name-prefixed
        /// cache key.
        /// </summary>
        public Credentials? GetCredentials(DataSource dataSource, IDataSourceManager schemaProvider, IWin32Window owner)
        {
            var connectionStringInfo = new Win.Internal.ConnectionStringBuilder(dataSource.ConnectionProperties.ConnectString);
            var login = connectionStringInfo.HasLoginInformation(dataSource.ConnectionProperties.DataProvider);
            Credentials? credentials = login == HasLoginResult.False
                    ? _credentialsCacheService.GetCredentials(dataSource)
                    : login == HasLoginResult.True ? new Credentials?(new Credentials(connectionStringInfo.UserName, connectionStringInfo.Password)) : null;

            if (!credentials.HasValue || credentials.Value.AreEmpty)
            {
                credentials = GetCredentialsDialog(dataSource, schemaProvider, owner);
            }

            return credentials;
        }
    }

    /// <summary>
    /// Checks credentials by asking the data source manager to validate the data source with them.
    /// On failure it shows the returned message in an error box and returns false, so the prompt
    /// loop asks again.
    /// </summary>
    internal class ValidateCredentials : IValidateCredentialsService
    {
        private readonly IMessageBoxService _messageBoxService;

        public ValidateCredentials(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService ?? throw new ArgumentNullException(nameof(messageBoxService));
        }

        public bool EnsureCredentialsAreValid(IDataSourceManager schemaProvider, DataSource dataSource, Credentials credentials, IWin32Window owner)
        {
            if (schemaProvider == null)
                throw new ArgumentNullException(nameof(schemaProvider));
            if (dataSource == null)
                throw new ArgumentNullException(nameof(dataSource));

            DataSourceValidation result = schemaProvider.ValidateDataSource(dataSource, credentials, true);

            if (result.Result != DataSourceValidationResult.Valid)
            {
                _messageBoxService.Show(owner, result.Message, Resources.CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        public bool EnsureCredentialsAreValid(IDataSourceManager schemaProvider, string connectionString, string providerName, Credentials credentials, IWin32Window owner)
        {
            if (schemaProvider == null)
                throw new ArgumentNullException(nameof(schemaProvider));
            if (connectionString == null)
                throw new ArgumentNullException(nameof(connectionString));
            if (providerName == null)
                throw new ArgumentNullException(nameof(providerName));

            // Builds a throwaway data source named "Report", so the connection-string path can
            // reuse the DataSource-based validation.
            var dataSource = new DataSource
            {
                Name = "Report",
                ConnectionProperties = new ConnectionProperties()
                {
                    Prompt = Resources.SmartPanels.Common.DefaultCredentialsPrompt,
                    ConnectString = connectionString,
                    DataProvider = providerName,
                }
            };
            DataSourceValidation result = schemaProvider.ValidateDataSource(dataSource, credentials, true);

            if (result.Result != DataSourceValidationResult.Valid)
            {
                _messageBoxService.Show(owner, result.Message, Resources.CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
    }
}
