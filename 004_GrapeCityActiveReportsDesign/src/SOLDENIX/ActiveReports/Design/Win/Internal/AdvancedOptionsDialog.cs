/*
 * Modal dialog over an AdvancedOptionsViewModel that checks every key when OK is clicked. Each
 * failing entry contributes its name, or its value if the name is empty, to a comma-separated
 * list. A non-empty list is shown in an error MessageDialog, and the dialog stays open.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class AdvancedOptionsDialog : Form
    {
        public AdvancedOptionsDialog(AdvancedOptionsViewModel viewModel, BindingContext ui)
        {
            _viewModel = viewModel;
            _ui = ui;
            InitializeComponent();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            string invalidKeys = string.Empty;
            foreach (var item in _viewModel.Keys)
            {
                // Because && binds tighter than ||, an entry passes either when it is a fully
                // blank row or when the view model accepts the name/value pair and IsValidName is
                // true.
                if (string.IsNullOrEmpty(item.Name)
                    && string.IsNullOrEmpty(item.Value)
                    || _viewModel.Validate(item.Name, item.Value)
                    && item.IsValidName)
                {
                    continue;
                }
                // Falls back to the value when the name is null or empty.
                var keyOrValue = string.IsNullOrEmpty(item.Name) ? item.Value : item.Name;
                // For example, failing entries named "a" and then "b" produce "a, b".
                invalidKeys = string.IsNullOrEmpty(invalidKeys) ? keyOrValue : invalidKeys + ", " + keyOrValue;
            }
            if (!string.IsNullOrEmpty(invalidKeys))
            {
                var errorMessage = new MessageDialog(
                    _ui, GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.AdvancedPropertyTitleCaption,
                    GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.Error_AdvancedOption, invalidKeys)
                { StartPosition = FormStartPosition.CenterParent };
                errorMessage.ShowDialog(this);
                // On a modal form, setting DialogResult to None cancels the close this click would
                // cause, so the user can fix the listed keys.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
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
