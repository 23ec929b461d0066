/*
 * Shows the credentials dialog on the synchronization context captured when the instance was
 * created, so a prompt can be requested from another thread. Send blocks the caller until the
 * dialog closes. OK yields the entered user name and password, and any other result yields null.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CredentialPromptDialog : ICredentialPromptService
	{
		/// <summary>
		/// Captured at construction, so the dialogs run on whichever thread created this object.
		/// </summary>
		private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

		public Credentials2? ShowCredentialPrompt(PageReportModel.DataSource dataSource, string prompt, IWin32Window owner)
		{
			Credentials2? result = null;
			_synchronizationContext.Send(delegate
			{
				CredentialsDialog credentialsDialog = new CredentialsDialog(dataSource.Name, prompt);
				if (credentialsDialog.ShowDialog(owner) == DialogResult.OK)
				{
					result = new Credentials2(credentialsDialog.UserName, credentialsDialog.Password);
				}
			}, null);
			return result;
		}

		public Credentials2? ShowCredentialPrompt(string providerName, string prompt, IWin32Window owner)
		{
			Credentials2? result = null;
			_synchronizationContext.Send(delegate
			{
				CredentialsDialog credentialsDialog = new CredentialsDialog(providerName + " DataSource", prompt);
				if (credentialsDialog.ShowDialog(owner) == DialogResult.OK)
				{
					result = new Credentials2(credentialsDialog.UserName, credentialsDialog.Password);
				}
			}, null);
			return result;
		}
	}
}
