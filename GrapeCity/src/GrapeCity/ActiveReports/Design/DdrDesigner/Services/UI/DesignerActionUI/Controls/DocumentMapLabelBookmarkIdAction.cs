using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    ///  Component used to design the document map label,
    /// bookmark id and action of a report item.
    /// </summary>
    internal class DocumentMapLabelBookmarkIdAction: SmartPanelControlGroupingBase
    {
        /// <summary>
        /// Only a ReportItem is accepted here; InitializeComponent still checks the type before it
        /// builds the editors.
        /// </summary>
        public DocumentMapLabelBookmarkIdAction(IServiceProvider serviceProvider, ReportItem component)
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

            if (_component is ReportItem)
            {
                var actionEditor = new ActionEditor(ServiceProvider, new DesignAction((ReportItem)this.Component, ((ReportItem)this.Component).Action));
                var docuLabel = new DocumentMapLabelAndBookmarkId(ServiceProvider, (ReportItem)this.Component);

                this.Controls.Add(docuLabel);
                this.Controls.Add(actionEditor);
            }
        }
    }
}
