/*
 * A smart-panel group with a name editor and a ToolTip typed editor, both bound to the given
 * report item. Derived panels extend it by overriding InitializeComponent, calling this version
 * first and adding their own controls after it.
 */
using System;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class ReportItemNameAndToolTipEditor : SmartPanelControlGroupingBase
	{
		#region Interface

		public ReportItemNameAndToolTipEditor(IServiceProvider serviceProvider, ReportItem component) : base(serviceProvider, component)
		{}

		#endregion

		#region implementation

		protected override void InitializeComponent()
		{
			base.InitializeComponent();
			AccessibleName = "NameAndToolTipPanel";
			if (_component is ReportItem)
			{
				_nameEditor = new ReportItemNameEditor(ServiceProvider, (ReportItem) _component);
				_nameEditor.AccessibleName = "NamePanel";
			}
			_toolTipEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.ToolTip, _component, "ToolTip");
			_toolTipEditor.AccessibleName = "ToolTipPanel";

			Controls.Add(_nameEditor);
			Controls.Add(_toolTipEditor);
		}

		private ReportItemNameEditor _nameEditor;
		private TypedValueEditor _toolTipEditor;

		#endregion
	}
}
