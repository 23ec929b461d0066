/*
 * Shows a heading and a data-output editor for the grouping selected on the owner page, and keeps
 * the editor bound to that grouping. The owner raises SelectedGroupingChanged and the handler
 * calls UpdateUI. UpdateUI asks the owner whether a grouping is active, rebinds the editor to the
 * owner's wrapper when one is, and enables the editor only in that case. The smart-panel context
 * this page returns depends on whether the owner is the column-groups list page.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed partial class MatrixGroupsDataOutputPage : MatrixPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private GroupingDataOutputEditor _dataOutputEditor;
        private MatrixGroupsPageBase _owner;
        #region Private Fields

        private GroupingWrapper _groupingWrapper;
        #endregion Private Fields

        #region Constructor

        public MatrixGroupsDataOutputPage(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner, "DataOutput_Panel")
        {
            _owner = owner;
            InitializeComponent();
        }

        #endregion Constructor

        #region Private Finctions
        
        /// <summary>
        /// The editor starts with a new GroupingWrapper, and UpdateUI later swaps in the owner's
        /// wrapper through RebindComponent. The subscription at the end means every selection
        /// change on the owner refreshes this page.
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper());

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = ChartData.DataOutput;
                Controls.Add(_headingLabel);

                Controls.Add(_dataOutputEditor);

                _owner.SelectedGroupingChanged += OnSelectedMatrixGroupChanged;

            }
        }

        private void OnSelectedMatrixGroupChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        
        /// <summary>
        /// With no active grouping, the editor keeps whatever it was last bound to but is disabled.
        /// </summary>
        private void UpdateUI()
        {
            var hasActiveGrouping = _owner.HasActiveGrouping();
            if (hasActiveGrouping)
            {
                _groupingWrapper = _owner.GetGroupingWrapper();
                _dataOutputEditor.RebindComponent(_groupingWrapper);
            }
            _dataOutputEditor.Enabled = hasActiveGrouping;
        }

        #endregion Private Finctions

        #region Overrides

        public override Guid UserContext
        {
            get
            {
                // Any owner other than the column-groups list page gets the row-groups context.
                if (_owner is MatrixColumnGroupsListPage)
                {
                    return Win.Internal.SmartPanelContexts.MatrixColumnGroupsSPDataOutputContext;
                }
                return Win.Internal.SmartPanelContexts.MatrixRowGroupsSPDataOutputContext;
            }
        }

        #endregion Overrides
    }
}
