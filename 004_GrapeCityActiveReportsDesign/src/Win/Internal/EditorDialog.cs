/*
 * A modal form that edits a parameter view model. It snapshots the model when built, then on
 * closing either rolls back the edits or validates them, and it stays open while validation fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class EditorDialog : Form
  {
		public EditorDialog(ParameterCollection2 viewModel, ControlFactory ui)
		{
			bindings = new List<IDisposable>();
			_viewModel = viewModel;
			_ui = ui;
			// The snapshot is taken before the controls are built, so CancelChanges has a state to
			// return to.
			_viewModel.SaveState();
			InitializeComponent();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
			{
				_viewModel.CancelChanges();
			}
			else
			{
				if (!_viewModel.Validate())
				{
					// Cancelling the close keeps the dialog open so the user can correct the
					// input.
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
			// Null entries are skipped.
			bindings.ForEach(x => x?.Dispose());
			bindings.Clear();
		}

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ClearBindings();
        _buttonsPanel?.Dispose();
        // ClearBindings must run before this, because it uses the list.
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
