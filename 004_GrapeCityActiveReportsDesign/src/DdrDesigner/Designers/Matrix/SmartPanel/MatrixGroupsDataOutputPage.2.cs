/*
 * Shows a heading and a data output editor for whichever matrix grouping the owner page has
 * selected. The editor starts out bound to a new, empty grouping wrapper. Each
 * SelectedGroupingChanged event from the owner rebinds it to the owner's current wrapper and
 * enables it, or disables it when no grouping is active.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed partial class MatrixGroupsDataOutputPage : MatrixPageBase
    {
        public MatrixGroupsDataOutputPage(Matrix.MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner, "DataOutput_Panel")
        {
            _owner = owner;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper());

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = ChartDataSmartPanel.DataOutput;
                Controls.Add(_headingLabel);
                Controls.Add(_dataOutputEditor);
                _owner.SelectedGroupingChanged += OnSelectedMatrixGroupChanged;
            }
        }

        private void OnSelectedMatrixGroupChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            // When no grouping is active, the editor keeps its last binding and is only disabled.
            var hasActiveGrouping = _owner.HasActiveGrouping();
            if (hasActiveGrouping)
            {
                _groupingWrapper = _owner.GetGroupingWrapper();
                _dataOutputEditor.RebindComponent(_groupingWrapper);
            }
            _dataOutputEditor.Enabled = hasActiveGrouping;
        }

        public override Guid UserContext
        {
            get
            {
                // Any owner that is not a MatrixColumnGroupsListPage gets the row-groups context.
                return _owner is MatrixColumnGroupsListPage ? SmartPanelContexts.MatrixColumnGroupsSPDataOutputContext : SmartPanelContexts.MatrixRowGroupsSPDataOutputContext;
            }
        }

    }
}
