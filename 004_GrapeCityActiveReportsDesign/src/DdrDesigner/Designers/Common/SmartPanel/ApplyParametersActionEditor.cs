/*
 * Smart-panel editor for an apply-parameters action. A grid edits the action's parameters in Name,
 * Type and Value columns, and a value editor for TargetBookmark sits below it. OnLayout stacks the
 * two controls. One rule is kept for every row: when a parameter's Type is Reset, its Value cell
 * is disabled and the value is cleared in both the model and the cell. This rule runs for all rows
 * after data binding, and for the current row as soon as its Type cell changes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal partial class ApplyParametersActionEditor : ServiceDesignerPanel
    {
        private readonly DataGridCollectionEditor<PageReportModel.ApplyParameter, DesignApplyParameter> _grid;
        private readonly Services.UI.DesignerActionUI.Controls.TypedValueEditor _bookmarkEditor;

        public ApplyParametersActionEditor(IServiceProvider serviceProvider, DesignApplyParametersAction action)
            : base(serviceProvider)
        {
            // UpdateRowState reads each row's DataBoundItem back as a DesignApplyParameter.
            _grid = new DataGridCollectionEditor<PageReportModel.ApplyParameter,DesignApplyParameter>(serviceProvider, action.Parameters,
                CommonResources.ApplyParametersActionEditor_ParametersTitle);
            // OnGridCurrentCellDirtyStateChanged and GetColumnIndex compare DataPropertyName
            // against these property names.
            _grid.AddColumn(nameof(PageReportModel.ApplyParameter.Name), CommonResources.ApplyParametersActionEditor_ParameterName);
            _grid.AddColumn(nameof(PageReportModel.ApplyParameter.Type), CommonResources.ApplyParametersActionEditor_ParameterType);
            _grid.AddColumn(nameof(PageReportModel.ApplyParameter.Value), CommonResources.ApplyParametersActionEditor_ParameterValue);
            _grid.DataBindingComplete += OnGridDataBindingComplete;
            _grid.CurrentCellDirtyStateChanged += OnGridCurrentCellDirtyStateChanged;
            Controls.Add(_grid);

            // Binds to the action's TargetBookmark property by name. A colon is appended to the
            // label text.
            _bookmarkEditor = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider,
                Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.ApplyParametersActionEditor_TargetBookmark + ":", action, nameof(DesignApplyParametersAction.TargetBookmark));
            Controls.Add(_bookmarkEditor);
        }

        /// <summary>
        /// Refreshes only the bookmark editor from the action; the grid is not refreshed here.
        /// </summary>
        public void UpdateValues()
        {
            _bookmarkEditor.UpdateValue();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Adding controls in the constructor can raise layout before both fields are set, so
            // layout waits until both exist.
            if (_grid == null || _bookmarkEditor == null)
                return;

            int width = ClientRectangle.Width;
            int height = ClientRectangle.Height;

            // Heights are clamped from below. For example, if the grid wants 120, it gets 155 and
            // the editor starts at y=155 with a height of at least 55.
            int minimalBookmarkEditorHeight = 55;
            int minimalGridHeight = 155;

            // Both controls are measured at the full client width with no height constraint.
            int desiredBookmarkEditorHeight = _bookmarkEditor.GetDesiredSize(new System.Drawing.Size(width, 0)).Height;
            int desiredGridHeight = _grid.GetDesiredSize(new System.Drawing.Size(width, 0)).Height;

            if (desiredBookmarkEditorHeight < minimalBookmarkEditorHeight)
                desiredBookmarkEditorHeight = minimalBookmarkEditorHeight;

            if (desiredGridHeight < minimalGridHeight)
                desiredGridHeight = minimalGridHeight;

            // The grid fills the top and the bookmark editor sits directly below it.
            _grid.SetBounds(0, 0, width, desiredGridHeight);
            _bookmarkEditor.SetBounds(0, desiredGridHeight, width, desiredBookmarkEditorHeight);
        }

        private void OnGridDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (!(sender is DataGridView grid))
                return;

            // Reapplies the Reset rule to every row after each rebinding, so rows loaded with Type
            // Reset appear disabled.
            foreach (DataGridViewRow row in grid.Rows)
            {
                UpdateRowState(grid, row.Index);
            }
        }

        private void OnGridCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (!(sender is DataGridView grid))
                return;

            // A changed cell normally commits only when the user leaves it. The Type cell is
            // committed at once so that the Value cell disables immediately.
            if (grid.IsCurrentCellDirty)
            {
                if (grid.CurrentCell != null)
                {
                    if (grid.Columns[grid.CurrentCell.ColumnIndex].DataPropertyName == nameof(PageReportModel.ApplyParameter.Type))
                    {
                        grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        UpdateRowState(grid, grid.CurrentCell.RowIndex);
                    }
                }
            }
        }

        private void UpdateRowState(DataGridView grid, int rowIndex)
        {
            // Ignores indexes outside the grid.
            if (rowIndex < 0 || rowIndex >= grid.Rows.Count)
                return;

            DataGridViewRow row = grid.Rows[rowIndex];
            // Rows without a DesignApplyParameter are skipped.
            var item = (row.DataBoundItem as DesignApplyParameter)?.Component;
            if (item == null)
                return;

            // Value is disabled only when Type is Reset.
            bool isValueDisabled = item.Type == PageReportModel.ApplyParameterType.Reset;
            
            int valueIndex = GetColumnIndex(grid, nameof(PageReportModel.ApplyParameter.Value));
            if (valueIndex != -1)
            {
                DataGridViewCell cell = row.Cells[valueIndex];
                // This is also called with false, so moving Type away from Reset re-enables the
                // cell; the cleared value is not restored.
                cell.SetDisabledState(isValueDisabled);

                if (isValueDisabled)
                {
                    // The model is always cleared. The cell is cleared and repainted only if it
                    // still holds a value.
                    item.Value = null;
                    if (cell.Value != null)
                    {
                        cell.Value = null;
                        grid.InvalidateCell(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the columns linearly by bound property name and returns -1 if no column
        /// matches.
        /// </summary>
        private int GetColumnIndex(DataGridView grid, string propertyName)
        {
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (column.DataPropertyName == propertyName)
                    return column.Index;
            }

            return -1;
        }
    }
}
