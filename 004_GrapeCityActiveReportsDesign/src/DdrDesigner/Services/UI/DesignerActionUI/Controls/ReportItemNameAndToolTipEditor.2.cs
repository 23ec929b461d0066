/*
 * Builds a panel with a name editor, created only when the component is a ReportItem, and a
 * tooltip editor bound to the component's ToolTip property.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class ReportItemNameAndToolTipEditor : SmartPanelControlGroupingBase
	{
		public ReportItemNameAndToolTipEditor(IServiceProvider serviceProvider, ReportItem reportItem) : base(serviceProvider, reportItem)
		{
		}

		protected override void InitializeComponent()
		{

			base.InitializeComponent();
			this.AccessibleName = "NameAndToolTipPanel";

			if (this._component is ReportItem)
			{
				this._nameEditor = new ReportItemNameEditor(this.ServiceProvider, (ReportItem)this._component);
				_nameEditor.AccessibleName = "NamePanel";
			}
			this._toolTipEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ToolTip, this._component, "ToolTip");
			_toolTipEditor.AccessibleName = "ToolTipPanel";
			base.Controls.Add(this._nameEditor);
			base.Controls.Add(this._toolTipEditor);
		}
	}
}
