using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System.ComponentModel.Design;
using System.Resources;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class AdvancedOptionsDialog : Form
	{
		public AdvancedOptionsDialog(AdvancedOptionsModel viewModel, ControlFactory ui)
		{
			_viewModel = viewModel;
			_ui = ui;
			InitializeComponent();
		}

		private void _okButton_Click(object sender, System.EventArgs e)
		{
			var wrongParams = string.Empty;
			foreach (var p in _viewModel.Keys)
			{
				if (String.IsNullOrEmpty(p.Name) && String.IsNullOrEmpty(p.Value) || _viewModel.Validate(p.Name, p.Value) && p.IsValidName) continue;
				var paramName = String.IsNullOrEmpty(p.Name) ? p.Value : p.Name;
				wrongParams = String.IsNullOrEmpty(wrongParams) ? paramName : $"{wrongParams}, {paramName}";
			}
			if (!String.IsNullOrEmpty(wrongParams))
			{
				var errorDialog = new ErrorDialog(DataBindingWizardResources.AdvancedPropertyTitleCaption, DataBindingWizardResources.Error_AdvancedOption, wrongParams);
				errorDialog.StartPosition = FormStartPosition.CenterParent;
				errorDialog.ShowDialog(this);

				// do not close form in this case
				this.DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
