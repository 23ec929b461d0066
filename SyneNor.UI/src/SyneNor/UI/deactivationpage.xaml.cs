/*
 * A page that deactivates the license held by its LicenseViewModel DataContext. A click builds a
 * LicenseStore from the account folder and LicenseKey2, then takes one of two paths based on the
 * connection mode. In offline mode it gets a code from LicenseClient.LoadAsync and passes it to
 * MainWindow.OfflineDeactivateCommand. In online mode DeactivateOnline shows a spinner, disables
 * the page, awaits the client, shows network errors, and reloads the product catalog. A result
 * with level None shows success and hides the online button.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Net.Http;
using System.Windows.Input;

namespace SyneNor.UI
{
	public partial class DeactivationPage : UserControl
	{

		/// <summary>
		/// This is a typed view of DataContext. It is null when DataContext is not a
		/// LicenseViewModel.
		/// </summary>
		internal LicenseViewModel ViewModel
		{
			get { return this.DataContext as LicenseViewModel; }
			set { this.DataContext = value; }
		}

		public DeactivationPage()
		{
			this.InitializeComponent();
		}

		private async void DeactivateOnlineBtn_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (ViewModel == null || !ViewModel.CanDeactivate) return;
			var license = ViewModel.License;
			var machine = new LicenseStore(license.Account.FolderPath, license.LicenseKey2);

			if (ClientSettingsHelper.Current.UIConnectionMode == "offline")
			{
				var deactivationCode = await LicenseClient.Instance.LoadAsync(license.Account, machine);
				// ViewModel is checked again after the await, because DataContext may have changed
				// while the call was running.
				if (ViewModel != null)
				{
					ProductCatalog.LoadProducts();
					ViewModel.Product.RefreshLicenses();
				}
				MainWindow.OfflineDeactivateCommand.Execute(deactivationCode, this);
				return;
			}

			// The summary text is cleared before the request, so old output is not left showing
			// while the page reconnects.
			this.summaryText.Text = string.Empty;
			var message = await DeactivateOnline(license.Account, machine);
			// A null result means DeactivateOnline caught an exception and already showed it, so
			// nothing more is shown here.
			if (message != null)
			{
				if (message.Level == StatusCode.None)
				{
					// Show sucessfull message and remove Deactivate button.
					this.messagePanel.ShowMessage(StringResources.GetString("Output_DeactivateSuccess"), string.Empty, false, MessageIcon.Success);
					this.onlineBtn.Visibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					var text = StringResources.GetString("Output_DeactivateFail");
					var detail = StringResources.GetStatusMessage(message.Level);
					this.messagePanel.ShowMessage(text, detail, false, MessageIcon.Error);
				}
			}
		}

		/// <summary>
		/// Returns the client's result, or null after any exception once the error is shown in
		/// messagePanel. The finally block runs on success and on failure alike.
		/// </summary>
		async Task<ProductState> DeactivateOnline(InstalledProduct machine, LicenseStore summary)
		{
			this.messagePanel.ShowMessage(StringResources.GetString("Text_Connecting"), string.Empty, true);
			// OverrideCursor applies to the whole application, so the finally block must reset it.
			System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
			this.IsEnabled = false;
			try
			{
				return await LicenseClient.Instance.ActivateAsync(machine, summary);
			}
			catch (HttpRequestException ex)
			{
				var description = ex.Message;
				// An empty exception message falls back to the HTTP status name, for example
				// NotFound. If there is no status code, the description stays empty.
				if (description.Length == 0)
				{
					if (ex.StatusCode.HasValue)
					{
						description = ex.StatusCode.Value.ToString();
					}
				}
				var text = StringResources.GetString("Text_NetworkError", description);
				this.messagePanel.ShowMessage(text, StringResources.GetString("Text_NetworkErrorDetail"), false, MessageIcon.Error);
			}
			catch
			{
				this.messagePanel.ShowMessage(StringResources.GetString("Text_NetworkErrorUnknown"), StringResources.GetString("Text_NetworkErrorDetail"), false, MessageIcon.Error);
			}
			finally
			{
				this.IsEnabled = true;
				System.Windows.Input.Mouse.OverrideCursor = null;
				if (ViewModel != null)
				{
					ProductCatalog.LoadProducts();
					ViewModel.Product.RefreshLicenses();
				}
			}
			return null;
		}
	}
}
