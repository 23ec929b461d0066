/*
 * Runs a modal form that edits a parameter collection view model and lets the user keep or discard
 * the edits. The constructor takes a snapshot of the view model before the controls are built. On
 * close, a result other than OK restores that snapshot, and an OK result closes only if validation
 * passes. Disposal releases the binding handles and the buttons panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ParameterDialog : Form
    {
        public ParameterDialog(ParameterCollection2 viewModel, BindingContext ui)
        {
            bindings = new List<IDisposable>();
            _viewModel = viewModel;
            _ui = ui;
            // The snapshot gives CancelChanges in OnFormClosing a state to roll back to.
            _viewModel.SaveState();
            InitializeComponent();
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Any result other than OK discards the edits, including closing through the title
            // bar.
            if (DialogResult != DialogResult.OK)
            {
                _viewModel.CancelChanges();
            }
            else
            {
                if (!_viewModel.Validate())
                {
                    // Cancelling the close keeps the dialog open with the invalid edits in place
                    // so the user can correct them.
                    e.Cancel = true;
                }
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ClearBindings()
        {
            // Null entries are skipped, and clearing afterwards makes a second call dispose
            // nothing.
            bindings.ForEach(b =>
            {
                if (b != null)
                {
                    b.Dispose();
                }
            });
            bindings.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearBindings();
                _buttonsPanel?.Dispose();
                bindings = null;
                _viewModel = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
