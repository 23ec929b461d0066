/*
 * Shows layout check boxes for the matrix grouping selected on the owner page. The box group
 * starts out with a new, empty grouping wrapper. UpdateUi runs once from the constructor and again
 * on each SelectedGroupingChanged event. It resets the group to the owner's current wrapper when a
 * grouping is active, and otherwise only disables it, leaving the last wrapper in place.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal partial class MatrixGroupsLayoutPage : MatrixPageBase
    {
        public MatrixGroupsLayoutPage(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner, "Layout_Panel")
        {
            _owner = owner;
            InitializeComponent();
            UpdateUi();
        }

        private void InitializeComponent()
        {
            _layoutCheckBoxGroup = new LayoutCheckBoxGroup(ServiceProvider, new GroupingWrapper(), true, true);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_layoutCheckBoxGroup);
                _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUi();
        }

        private void UpdateUi()
        {
            var hasActiveGrouping = _owner.HasActiveGrouping();
            if (hasActiveGrouping)
            {
                _groupingWrapper = _owner.GetGroupingWrapper();
                _layoutCheckBoxGroup.ResetGrouping(_groupingWrapper);
            }
            _layoutCheckBoxGroup.Enabled = hasActiveGrouping;
        }
    }
}
