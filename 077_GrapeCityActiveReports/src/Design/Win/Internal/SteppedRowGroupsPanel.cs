/*
 * Builds a single-checkbox table that switches stepped row groups on a shared
 * SteppedGroupingsModel. CreateComponent must run first, because it creates the checkbox that
 * BindToModel and UpdateCheckBoxes use. The checkbox is bound two-way to SteppedRowGroups, and its
 * CheckedChanged also calls SetExpandCollapse.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SteppedRowGroupsPanel : ITableLayoutFactory
	{
		private ControlFactory F;
		private SteppedGroupingsModel _viewModel;
		private CheckBoxEx _arrangeRows;

		public SteppedRowGroupsPanel(ControlFactory factory, SteppedGroupingsModel viewModel)
		{
			F = factory;
			_viewModel = viewModel;
		}

		private TableLayoutPanel CreateControlsLayout()
		{
			_arrangeRows = F.CheckBox(DataBindingWizardResources.SteppedRowGroupsCaption);
			// Zeroes top and bottom padding and margin but keeps left and right, so the checkbox
			// sits flush in its row.
			_arrangeRows.Padding = new Padding(_arrangeRows.Padding.Left, 0, _arrangeRows.Padding.Right, 0);
			_arrangeRows.Margin = new Padding(_arrangeRows.Margin.Left, 0, _arrangeRows.Margin.Right, 0);

			var ret = ControlFactory.DefaultTableLayout(1, ControlFactory.RowAuto, columns => columns.Add(ControlFactory.ColumnPercent(100)), (_arrangeRows, 0, 0));
			ret.AutoSize = true;
			return ret;
		}

		public TableLayoutPanel CreateComponent()
		{
			TableLayoutPanel table = CreateControlsLayout();
			table.Name = "DefaultFocus";
			BindToModel();
			return table;
		}

		private void UpdateCheckBoxes()
		{
			// CountGroups of 1 unchecks and then disables the checkbox; going back to 2 re-enables
			// it but leaves it unchecked. The early return skips both steps when the state is
			// unchanged.
			bool bEnabled = _viewModel.CountGroups >= 2;
			if (_arrangeRows.Enabled == bEnabled)
				return;

			if (!bEnabled)
				_arrangeRows.Checked = false;

			_arrangeRows.Enabled = bEnabled;
		}
		
		private void CheckedChanged(object sender, EventArgs e)
		{
			_viewModel.SetExpandCollapse(_arrangeRows.Checked);
		}

		private void BindToModel()
		{
			// Runs before CheckedChanged is attached, so an uncheck here does not reach
			// SetExpandCollapse.
			UpdateCheckBoxes();

			_arrangeRows.Checked = _viewModel.SteppedRowGroups;
			_arrangeRows.CheckedChanged += CheckedChanged;

			// Re-evaluates the enabled state whenever the model reports a change, such as a new
			// group count.
			_viewModel.Listen(p => UpdateCheckBoxes());
			_viewModel.TwoWayBind(_arrangeRows, m => m.SteppedRowGroups, (a, b) => a.SteppedRowGroups = b, new CheckBoxAdapter(_arrangeRows));
		}
	}
}
