/*
 * Groups the document-map label and bookmark editor with an action editor for a report item.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal class DocumentMapLabelBookmarkIdAction : SmartPanelControlGroupingBase
    {
        public DocumentMapLabelBookmarkIdAction(IServiceProvider serviceProvider, ReportItem reportItem) : base(serviceProvider, reportItem)
        { }

        /// <summary>
        /// The type check guards the casts; for any other component neither editor is added.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            if (_component is ReportItem)
            {
                var actionEditor = new ActionEditor(ServiceProvider, new DesignAction((ReportItem)Component, ((ReportItem)Component).Action));
                var documentMapLabelAndBookmarkIdEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, (ReportItem)Component);
                Controls.Add(documentMapLabelAndBookmarkIdEditor);
                Controls.Add(actionEditor);
            }
        }
    }
}
