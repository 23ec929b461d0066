using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    /// <summary>
    /// Represents the layout page.
    /// </summary>
    internal class MatrixGroupsLayoutPage : MatrixPageBase
    {
        /// <summary>
        /// The list page that raises SelectedGroupingChanged and supplies the picked grouping.
        /// </summary>
        private readonly MatrixGroupsPageBase _owner;
        private LayoutCheckBoxGroup _layoutCheckBoxGroup;
        private GroupingWrapper _groupingWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="MatrixGroupsLayoutPage" /> class.
        /// </summary>
        /// <param name="matrixDesigner">The selected matrix designer.</param>
        /// <param name="owner">The page that lists the matrix groups.</param>
        public MatrixGroupsLayoutPage(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner, "Layout_Panel")
        {
            _owner = owner;
            InitializeComponent();
            UpdateUi();
        }

        /// <summary>
        /// Creates and adds the page's controls.
        /// </summary>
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

        /// <summary>
        /// Handles a change of the selected grouping.
        /// </summary>
        /// <param name="sender">The owner page.</param>
        /// <param name="e">The event data.</param>
        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUi();
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        private void UpdateUi()
        {
            var hasActiveGrouping = _owner.HasActiveGrouping();
            if (hasActiveGrouping)
            {
                // The wrapper is fetched again on each change, so the check boxes always reflect
                // the grouping picked now.
                _groupingWrapper = _owner.GetGroupingWrapper();
                _layoutCheckBoxGroup.ResetGrouping(_groupingWrapper);
            }

            // With no grouping picked, the group keeps its last binding and is only disabled.
            _layoutCheckBoxGroup.Enabled = hasActiveGrouping;
        }
    }
}
