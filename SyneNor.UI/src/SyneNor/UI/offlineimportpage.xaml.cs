/*
 * A page that imports license text by pasting or from a file and validates it. The Open command
 * reads the whole chosen file into licenseText. Each text change enables the activate button only
 * when there is text, and puts the import tip back in place of any earlier error. Activation sends
 * the text to ValidateAsync. A None status refreshes the ViewModel and sends
 * ShowOperationResultCommand; any other status is shown as an error.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SyneNor.UI
{
	/// <summary>
	/// OfflineImportPage.xaml 的交互逻辑
	/// </summary>
	public partial class OfflineImportPage : UserControl
	{

		internal ProductCatalog2 ViewModel
		{
			get { return this.DataContext as ProductCatalog2; }
			set { this.DataContext = value; }
		}

		public OfflineImportPage()
		{
			this.InitializeComponent();
			// CanExecute is always true, so the Open command is available from anywhere in the
			// page.
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, ExecuteOpen, (s, e) => { e.CanExecute = true; }));
			ShowTip();
		}

		void Open()
		{
			var dialog = new Microsoft.Win32.OpenFileDialog();
			if (dialog.ShowDialog() == true)
			{
				var license = System.IO.File.ReadAllText(dialog.FileName);
				this.licenseText.Text = license;
			}
		}

		void ExecuteOpen(object sender, ExecutedRoutedEventArgs e)
		{
			Open();
		}

		private void LicenseText_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(licenseText.Text))
			{
				activateBtn.IsEnabled = false;
			}
			else
			{
				activateBtn.IsEnabled = true;
			}
			// Any edit resets the panel to the tip and clears a previous failure message.
			ShowTip();
		}

		private async void ActivateOnlineBtn_Click(object sender, RoutedEventArgs e)
		{
			// The first argument is null. Item1 of the returned tuple is the status code.
			var result = await LicenseClient.Instance.ValidateAsync(null, licenseText.Text);
			var code = result.Item1;
			if (code == StatusCode.None)
			{
				ViewModel?.Refresh(null);
				MainWindow.ShowOperationResultCommand.Execute(new ProductState(code), this);
			}
			else
			{
				var text = StringResources.GetString("Output_ActivateFail");
				var detail = StringResources.GetStatusMessage(code);
				this.messagePanel.ShowMessage(text, detail, false, MessageIcon.Error);
			}
		}

		void ShowTip()
		{
			this.messagePanel.ShowMessage(StringResources.GetString("Text_ImportTip"), string.Empty, false, MessageIcon.Information);
		}
	}
}
