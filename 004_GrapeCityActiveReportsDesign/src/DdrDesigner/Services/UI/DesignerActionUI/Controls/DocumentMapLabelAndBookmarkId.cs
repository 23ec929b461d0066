/*
 * Panel group with a heading and two editors. The editors bind to the component's "Label" and
 * "Bookmark" properties, both laid out with their label above.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal class DocumentMapLabelAndBookmarkId : SmartPanelControlGroupingBase
    {

        private TypedValueEditor _documentMapLabelEditor;
        private TypedValueEditor _bookmarkIdEditor;

        public DocumentMapLabelAndBookmarkId(IServiceProvider serviceProvider, object component)
            : base(serviceProvider, component)
        {
        }

        protected override void InitializeComponent()
        {
            base.InitializeComponent();

            var headingLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = Common.DocumentMapLabelAndBookmarkId_Title
            };


            AccessibleName = "LabelAndBookmarkPanel";

            // _documentMapLabelEditor
            _documentMapLabelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.DocumentMapLabel, _component, "Label");
            _documentMapLabelEditor.AccessibleName = "LabelPanel";

            // _bookmarkIdEditor
            _bookmarkIdEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.BookmarkId, _component, "Bookmark");
            _bookmarkIdEditor.AccessibleName = "BookmarkPanel";

            //Explicitly add controls in the decided order
            Controls.Add(headingLabel);
            Controls.Add(_documentMapLabelEditor);
            Controls.Add(_bookmarkIdEditor);
        }
    }
}
