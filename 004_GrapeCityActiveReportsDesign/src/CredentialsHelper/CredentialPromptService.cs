/*
 * Shows the modal credentials dialog on the synchronization context that was current when the
 * service was created, blocking the caller until the dialog closes. It returns the entered user
 * name and password, or null when the dialog is not closed with OK. The two overloads differ only
 * in the caption: the data source name, or the provider name followed by " DataSource".
 */
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.CredentialsHelper
{
    internal class CredentialPromptService : ICredentialPromptService
    {
        /// <summary>
        /// Captured once when the service is created. Send cannot run on a null context, so the
        /// service must be created on a thread that has one, such as the UI thread.
        /// </summary>
        private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public Credentials? ShowCredentialPrompt(DataSource dataSource, string prompt, IWin32Window owner)
        {
            Credentials? credentials = default(Credentials?);

            // Send runs the delegate synchronously on the captured context, so the local is
            // assigned before it is returned.
            _synchronizationContext.Send(_ =>
            {
                var dialog = new CredentialsDialog(dataSource.Name, prompt);

                if (dialog.ShowDialog(owner) == DialogResult.OK)
                    credentials = new Credentials(dialog.UserName, dialog.Password);
            }, null);

            return credentials;
        }

        public Credentials? ShowCredentialPrompt(string providerName, string prompt, IWin32Window owner)
        {
            Credentials? credentials = default(Credentials?);

            _synchronizationContext.Send(_ =>
            {
                var dialog = new CredentialsDialog($"{providerName} DataSource", prompt);

                if (dialog.ShowDialog(owner) == DialogResult.OK)
                    credentials = new Credentials(dialog.UserName, dialog.Password);
            }, null);

            return credentials;
        }
    }
}
