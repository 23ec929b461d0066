using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // The designer half of VisibilityEditor2: its fields and the layout of the toggle controls.
    internal sealed partial class VisibilityEditor2
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ReportItem _reportItem;
        private readonly VisibilityWrapper _visibilityWrapper;
        private bool _isInitialized;
        private VisibilityOptionsPanel visibilityOptionsPanel;
        private CheckBoxEx toggleVisibilityBox;
        private PropertyEditor toggleItemEditor;

        private void InitializeComponent()
        {
            _isInitialized = false;

            using (new LayoutSuspender(this))
            {
                visibilityOptionsPanel = new VisibilityOptionsPanel(_serviceProvider, _visibilityWrapper);
                Controls.Add(visibilityOptionsPanel);

                toggleVisibilityBox = new CheckBoxEx(_serviceProvider);
                toggleVisibilityBox.Dock = DockStyle.Top;
                toggleVisibilityBox.Text = DashboardResources.ToggleVisibilityCaption;
                toggleVisibilityBox.CheckedChanged += toggleVisibilityBox_CheckedChanged;
                Controls.Add(toggleVisibilityBox);

                toggleItemEditor = new PropertyEditor(_serviceProvider, DashboardResources.ToggleItemEditorCaption, _visibilityWrapper, "ToggleItem");
                toggleItemEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, toggleItemEditor.ControlInfo, 1);
                Controls.Add(toggleItemEditor);
            }

            _isInitialized = true;
        }

        private sealed partial class VisibilityWrapper
        {
            private readonly Visibility _realVisibility;
            private readonly ReportItem _reportItem;
            private IComponentChangeService _componentChangeService;
        }

        private sealed partial class VisibilityOptionsPanel
        {
            private readonly IServiceProvider _serviceProvider;
            private readonly VisibilityWrapper _visibilityWrapper;
            private bool _isInitialized;
            private LabelEx visibilityLabel;
            private RadioButtonEx btnVisible;
            private RadioButtonEx btnHidden;
            private RadioButtonEx btnExpression;
            private PropertyEditor visibilityExpressionEditor;
        }
    }
}
