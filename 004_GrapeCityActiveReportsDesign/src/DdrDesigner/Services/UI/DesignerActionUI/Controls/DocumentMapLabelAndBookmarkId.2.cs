/*
 * Builds a smart-panel group with a title heading and two label-above value editors, given the
 * component's Label and Bookmark property names.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class DocumentMapLabelAndBookmarkId : SmartPanelControlGroupingBase
    {
        public DocumentMapLabelAndBookmarkId(IServiceProvider provider, object component)
            : base(provider, component)
        { }

        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            var headingLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = CommonSmartPanel.DocumentMapLabelAndBookmarkId_Title };
            AccessibleName = "LabelAndBookmarkPanel";
            _documentMapLabelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.DocumentMapLabel, _component, "Label");
            _documentMapLabelEditor.AccessibleName = "LabelPanel";
            _bookmarkIdEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.BookmarkId, _component, "Bookmark");
            _bookmarkIdEditor.AccessibleName = "BookmarkPanel";
            Controls.Add(headingLabel);
            Controls.Add(_documentMapLabelEditor);
            Controls.Add(_bookmarkIdEditor);
        }
    }
}
