/*
 * For a ReportItem, shows the document map label and bookmark group followed by an action editor
 * for the item's Action.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal class DocumentMapLabelBookmarkIdAction : SmartPanelControlGroupingBase
    {
        public DocumentMapLabelBookmarkIdAction(IServiceProvider serviceProvider, ReportItem component)
            : base(serviceProvider, component)
        {
        }

        /// <summary>
        /// If the component is not a ReportItem, the group stays empty.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();

            if (this._component is ReportItem)
            {
                var actionEditor = new ActionEditor(ServiceProvider, new DesignAction((ReportItem)Component, ((ReportItem)Component).Action));
                var docMapIDsAndLabel = new DocumentMapLabelAndBookmarkId(ServiceProvider, (ReportItem)Component);

                Controls.Add(docMapIDsAndLabel);
                Controls.Add(actionEditor);
            }
        }
    }
}
