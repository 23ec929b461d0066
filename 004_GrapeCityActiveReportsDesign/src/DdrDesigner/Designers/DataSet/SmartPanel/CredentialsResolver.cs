/*
 * Resolves the user name and password for a report data source from the connection string, then
 * from a registered credentials provider, and finally from a login dialog. GetCredentials decides
 * which of these sources applies. GetCredentialsDialog picks the window that owns the dialog and
 * hands the request to RequestCredentials, which runs it on that control's UI thread. The outcome
 * is written back to the provider when one is registered, and a cancelled dialog raises
 * CredentialsResolverException.
 */
#region Using
using System;
using System.Data;
using GrapeCity.ActiveReports.Design.Resources;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Services;
using GrapeCity.ActiveReports.PageReportModel;
#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    #region CredentialsResolverException
    /// <summary>
    /// Thrown when the login dialog yields no credentials; the message is the formatted
    /// missing-credentials text naming the data source.
    /// </summary>
    internal class CredentialsResolverException : DataException
    {
        internal CredentialsResolverException(string message)
            : base(message)
        {
        }
    }
    #endregion

    #region CredentialsResolver

    internal static class CredentialsResolver
    {
        #region Methods

        /// <summary>
        /// Credentials parsed from the connect string take precedence over the provider's stored
        /// ones; a HasLoginResult other than True or False leaves both unused. With no prompt text
        /// or on a repeated request the method never shows a dialog, returning what it found or an
        /// empty pair.
        /// </summary>
        public static Credentials GetCredentials(IServiceProvider serviceProvider, DataSource dataSource, Control owner, bool isRepeatedRequest = false)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            IDataSetCredentialsProvider credentialsProvider = serviceProvider.GetService(typeof(IDataSetCredentialsProvider)) as IDataSetCredentialsProvider;
            Credentials? credentials = null;
            CredentialsParser credentialsParser = new CredentialsParser(dataSource.ConnectionProperties.ConnectString);
            HasLoginResult loginInformation = credentialsParser.HasLoginInformation(dataSource.ConnectionProperties.DataProvider);
            if (loginInformation == HasLoginResult.True)
            {
                credentials = new Credentials(credentialsParser.UserName, credentialsParser.Password);
            }
            else if (loginInformation == HasLoginResult.False)
            {
                credentials = credentialsProvider?.GetCredentials(dataSource);
            }

            if (string.IsNullOrEmpty(dataSource.ConnectionProperties.Prompt) || isRepeatedRequest)
            {
                return credentials ?? new Credentials(string.Empty, string.Empty);
            }

            // When the connect string carries a login, any provider other than exactly "OLEDB"
            // gets an empty pair here instead of the parsed values.
            if (loginInformation == HasLoginResult.True)
            {
                if (dataSource?.ConnectionProperties?.DataProvider != "OLEDB")
                {
                    return new Credentials(string.Empty, string.Empty);
                }
            }

            // The dialog appears only when neither source gave a non-empty pair.
            if (!credentials.HasValue || credentials.Value.AreEmpty)
            {
                credentials = GetCredentialsDialog(serviceProvider, dataSource, owner, isRepeatedRequest);
            }

            // Holds a value because GetCredentialsDialog either returns one or throws.
            return credentials.Value;
        }

        internal static Credentials? GetCredentialsDialog(IServiceProvider serviceProvider, DataSource dataSource, Control owner, bool isRepeatedRequest = false)
        {
            Credentials? credentials = null;
            string prompt = dataSource.ConnectionProperties.Prompt;
            // Repeats the guard in GetCredentials because this method is also reachable directly.
            bool shouldReturnEmptyCreadentials = string.IsNullOrEmpty(prompt) || isRepeatedRequest;

            if (shouldReturnEmptyCreadentials)
            {
                return new Credentials(string.Empty, string.Empty);
            }

            IDataSourceSchemaProvider schemaProvider = serviceProvider.GetService(typeof(IDataSourceSchemaProvider)) as IDataSourceSchemaProvider;
            IDataSetCredentialsProvider credentialsProvider = serviceProvider.GetService(typeof(IDataSetCredentialsProvider)) as IDataSetCredentialsProvider;

            // An open modal form takes precedence as the dialog owner; if the owner control is
            // hidden and no modal form exists, no dialog is shown and the exception below follows.
            var modalForm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);

            if (owner.Visible && modalForm == null)
            {
                credentials = RequestCredentials(schemaProvider, dataSource, prompt, owner);
            }
            else if (modalForm != null)
            {
                credentials = RequestCredentials(schemaProvider, dataSource, prompt, modalForm);
            }

            if (!credentials.HasValue)
            {
                // Clears the stored credentials with a default value before failing, so the
                // provider does not keep an older pair.
                credentialsProvider?.SetCredentials(dataSource, default(Credentials));
                throw new CredentialsResolverException(string.Format(CommonSmartPanel.MissingCredentials, dataSource.Name));
            }

            if (credentialsProvider != null)
            {
                credentialsProvider.SetCredentials(dataSource, credentials.Value);
            }

            return credentials;
        }

        private static Credentials? RequestCredentials(IDataSourceSchemaProvider schemaProvider, DataSource dataSource, string prompt, Control owner)
        {
            Credentials? credentials = null;
            // Invoke blocks until the dialog closes on the control's thread; the lambda assigns
            // the captured local, which is then returned.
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

        private static Credentials? RequestCredentialsImpl(IDataSourceSchemaProvider schemaProvider, DataSource dataSource, string prompt, IWin32Window owner)
        {
            Credentials credentials;
            var credentialsDialog = new CredentialsDialog(dataSource.Name, prompt);
            // The same dialog instance is reshown after each rejected attempt, and any result
            // other than OK ends the loop with null.
            while (credentialsDialog.ShowDialog(owner) == DialogResult.OK)
            {
                credentials = new Credentials(credentialsDialog.UserName, credentialsDialog.Password);
                if (schemaProvider == null || !EnsureCredentialsAreValid(schemaProvider, dataSource, credentials, owner))
                {
                    continue;
                }

                return credentials;
            }

            return null;
        }

        private static bool EnsureCredentialsAreValid(IDataSourceSchemaProvider schemaProvider, DataSource dataSource, Credentials credentials, IWin32Window owner)
        {
            // Only ValidationFail counts as rejection, after an error box owned by the same
            // window; every other result value is accepted.
            SchemaValidationResult validationResult = schemaProvider.ValidateDataSource(dataSource, credentials);

            if (validationResult.Result == SchemaValidationResultValue.ValidationFail)
            {
                MessageBox.Show(owner,
                    validationResult.Message, CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
        #endregion
    }
    #endregion
}
