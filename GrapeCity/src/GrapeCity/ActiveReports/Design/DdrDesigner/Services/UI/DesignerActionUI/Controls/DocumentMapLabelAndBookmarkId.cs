using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Component used to design the document map label and
    /// bookmark id of a component.
    /// </summary>
    internal class DocumentMapLabelAndBookmarkId : SmartPanelControlGroupingBase
    {
        /// <summary>
        /// These are created in InitializeComponent and not in the constructor, because the base
        /// class drives initialization.
        /// </summary>
        private TypedValueEditor _documentMapLabelEditor;
        private TypedValueEditor _bookmarkIdEditor;

        /// <summary>
        /// The component's "Label" and "Bookmark" properties are edited by name through
        /// TypedValueEditor.
        /// </summary>
        public DocumentMapLabelAndBookmarkId(IServiceProvider serviceProvider, object component)
            : base(serviceProvider, component)
        {
        }

        /// <summary>
        /// Performs full initialization of this panel, including the initialization of the base class.
        /// </summary>
        /// <remarks>
        /// <para>This call creates control instances, sets up controls, and assigns a designated component.</para>
        /// <para>Any derived class must invoke the base class implementation after it has created and
        /// configured the control instances it needs, but before performing any additional customized initialization.</para>
        /// </remarks>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();

            var groupLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = (CommonSmartPanel.DocumentMapLabelAndBookmarkId_Title)
            };

            AccessibleName = "LabelAndBookmarkPanel";

            this._documentMapLabelEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, CommonSmartPanel.DocumentMapLabel, _component, "Label");

            this._documentMapLabelEditor.AccessibleName = "LabelPanel";

            this._bookmarkIdEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, CommonSmartPanel.BookmarkId, _component, "Bookmark");

            this._bookmarkIdEditor.AccessibleName = "BookmarkPanel";

            //Add to collection to order in us Interface design.
            Controls.Add(groupLabel);
            Controls.Add(this._documentMapLabelEditor);
            Controls.Add(this._bookmarkIdEditor);
        }
    }
}
