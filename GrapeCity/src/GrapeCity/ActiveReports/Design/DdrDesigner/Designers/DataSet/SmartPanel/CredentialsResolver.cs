/*
 * Resolves the user name and password for a report data source. Login data in the connection
 * string is used first; otherwise the pair cached in CredentialsCacheService is used. When the
 * data source has prompt text and no usable pair was found, or a prompt is forced, a modal dialog
 * asks the user. Each answer is checked through SchemaProvider before it is accepted. The result
 * is written back to the cache, and cancelling the dialog clears the cache entry and throws.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using global::System;
    using global::System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.DataEngine;
    using global::GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Design.Resources;
    using global::System.Linq;

    internal static class CredentialsResolver
    {
        public static Credentials GetCredentials(IServiceProvider serviceProvider, DataSource dataSource, Control owner, bool forcePrompt = false)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            // Stays null when the provider reports NotSupported for connection string logins,
            // which pushes an OLEDB source into the dialog later.
            var credentials = default(Credentials?);
            var store = serviceProvider.GetService(typeof(CredentialsCacheService)) as CredentialsCacheService;
            var connectionParametersParser = new ConnectionStringBuilder2((string)dataSource.ConnectionProperties.ConnectString);
            var existCredentialIsInConnectionString = connectionParametersParser.HasLoginInformation(dataSource.ConnectionProperties.DataProvider);
            if (existCredentialIsInConnectionString == HasLoginResult.True)
            {
                credentials = new Credentials(connectionParametersParser.UserName, connectionParametersParser.Password);
            }
            else if (existCredentialIsInConnectionString == HasLoginResult.False)
            {
                // Without a cache service this leaves credentials null, which counts as missing at
                // the prompt check below.
                credentials = store?.GetCredentials(dataSource);
            }

            string prompt = dataSource.ConnectionProperties.Prompt;
            // With no prompt text the method returns whatever was found so far and never shows
            // the dialog, falling back to an empty user name and password.
            if (string.IsNullOrEmpty(prompt))
            {
                return credentials ?? new Credentials(string.Empty, string.Empty);
            }

            // A NotSupported provider other than OLEDB gets an empty pair and no dialog, while an
            // OLEDB one falls through with null credentials and is prompted.
            if ((existCredentialIsInConnectionString == HasLoginResult.NotSupported) && (dataSource?.ConnectionProperties?.DataProvider != "OLEDB"))
            {
                return new Credentials(string.Empty, string.Empty);
            }

            // forcePrompt asks again even for a known pair, and a pair whose AreEmpty is true is
            // treated like no pair at all.
            if (forcePrompt || !credentials.HasValue || credentials.Value.AreEmpty)
            {
                var schemaProvider = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
                // An open modal form, if any, owns the dialog so it opens above it; if owner is
                // hidden and no modal form exists, no dialog appears and null credentials end in
                // the exception below.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(cs => cs.Modal);
                if (owner.Visible && form == null)
                {
                    credentials = RequestCredentials(schemaProvider, dataSource, prompt, owner);
                }
                else if (form != null)
                {
                    credentials = RequestCredentials(schemaProvider, dataSource, prompt, form);
                }
                if (!credentials.HasValue)
                {
                    // On cancel the cached entry is overwritten with a default Credentials value
                    // before the exception is thrown.
                    store?.SetCredentials(dataSource, default(Credentials));
                    throw new DataEngineException(string.Format(CommonSmartPanel.MissingCredentials, dataSource.Name));
                }
                store?.SetCredentials(dataSource, credentials.Value);
            }

            return credentials.Value;
        }

        /// <summary>
        /// Invoke runs the dialog synchronously on the owner's UI thread, and the captured local
        /// carries the result back to the calling thread.
        /// </summary>
        private static Credentials? RequestCredentials(SchemaProvider schemaProvider, DataSource dataSource, string prompt, Control owner)
        {
            var credentials = default(Credentials?);
            if (owner.InvokeRequired)
            {
                owner.Invoke(new MethodInvoker(() => { credentials = RequestCredentialsImpl(schemaProvider, dataSource, prompt, owner); }));
            }
            else
            {
                credentials = RequestCredentialsImpl(schemaProvider, dataSource, prompt, owner);
            }
            return credentials;
        }

        /// <summary>
        /// Reopens the dialog until validation succeeds and returns null as soon as the user
        /// cancels; with no SchemaProvider the first OK is accepted without a test connection.
        /// </summary>
        private static Credentials? RequestCredentialsImpl(SchemaProvider schemaProvider, DataSource dataSource, string prompt, IWin32Window owner)
        {
            Credentials credentials;
            var dlg = new CredentialsDialog(dataSource.Name, prompt);
            do
            {
                if (dlg.ShowDialog(owner) != DialogResult.OK)
                {
                    return null;
                }

                credentials = new Credentials(dlg.UserName, dlg.Password);
            }
            while (schemaProvider != null && !EnsureCredentialsAreValid(schemaProvider, dataSource, credentials, owner));

            return credentials;
        }

        private static bool EnsureCredentialsAreValid(SchemaProvider schemaProvider, DataSource dataSource, Credentials credentials, IWin32Window owner)
		{
			var testConnectionResult = schemaProvider.ValidateDataSource(dataSource, credentials);
			// Any nonzero Result counts as a failed connection, so its message is shown and the
			// dialog reopens.
			if (testConnectionResult.Result != 0)
			{
				MessageBox.Show(owner, testConnectionResult.Message, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}
    }
}
