/*
 * Provides a two-column smart-panel section that edits an ARControl's LineStyle, LineWeight and
 * LineColor, each through a labelled TypedValueEditor.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    class LineSettingEditor : SmartPanelControlWithColumn
    {
        private TypedValueEditor _lineColorEditor;
        private TypedValueEditor _lineWeightEditor;
        private TypedValueEditor _lineStyleEditor;
        public LineSettingEditor(IServiceProvider serviceProvider, ARControl component)
            : base(serviceProvider, component, 2)
        {
        }

        /// <summary>
        /// Base setup runs first, and the editors are then added in style, weight, color order.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            _lineStyleEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, CommonSmartPanel.LineStyle, Component, "LineStyle");
            Controls.Add(_lineStyleEditor);
            _lineWeightEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, CommonSmartPanel.LineWeight, Component, "LineWeight");
            Controls.Add(_lineWeightEditor);
            _lineColorEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, CommonSmartPanel.LineColor, Component, "LineColor");
            Controls.Add(_lineColorEditor);
        }
    }
}
