/*
 * Shows a modal credentials dialog on the synchronization context captured at construction and
 * blocks the caller until the dialog closes. It returns the entered user name and password on OK,
 * and null otherwise.
 */
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Allows prompting the user for credentials.
	/// </summary>
	internal class CredentialPromptService : IPreviewService2
	{
		/// <summary>
		/// The service must be created on a thread that has a context, such as the UI thread, so
		/// that Send can marshal the dialog there.
		/// </summary>
		private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
			/// <summary>
		/// Shows a dialog that lets the user enter credentials for the supplied data source.
		/// </summary>
		public DataSourceCredentials? ShowCredentialPrompt(DataSource dataSource, string prompt, IWin32Window owner)
		{
			DataSourceCredentials? result = null;
			_synchronizationContext.Send(_ =>
			{
				var credentialsDialog = new CredentialsDialog(dataSource.Name, prompt);
				if (credentialsDialog.ShowDialog(owner) == DialogResult.OK)
				{
					result = new DataSourceCredentials(credentialsDialog.UserName, credentialsDialog.Password);
				}
			}, null);
			return result;
		}

		public DataSourceCredentials? ShowCredentialPrompt(string providerName, string prompt, IWin32Window owner)
		{
			DataSourceCredentials? result = null;
			_synchronizationContext.Send(_ =>
			{
				// The caption is the provider name plus " DataSource", the same name the resolver
				// uses in its missing-credentials message.
				var credentialsDialog = new CredentialsDialog(providerName + " DataSource", prompt);
				if (credentialsDialog.ShowDialog(owner) == DialogResult.OK)
				{
					result = new DataSourceCredentials(credentialsDialog.UserName, credentialsDialog.Password);
				}
			}, null);
			return result;
		}
	}
}
