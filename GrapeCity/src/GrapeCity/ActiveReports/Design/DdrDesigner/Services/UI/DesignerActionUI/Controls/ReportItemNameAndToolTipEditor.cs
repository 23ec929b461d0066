using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	///		Represents a control group containing instances of <see cref="ReportItemNameEditor"/> and
	///		<see cref="TypedValueEditor"/>.
	/// </summary>
	/// <seealso cref="GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.SmartPanelControlGroupingBase" />
	internal class ReportItemNameAndToolTipEditor : SmartPanelControlGroupingBase
	{
		/// <summary>
		/// Stays null when the component is not a ReportItem.
		/// </summary>
		private ReportItemNameEditor _nameEditor;
		/// <summary>
		/// Bound to the component's ToolTip property whatever the component's type.
		/// </summary>
		private TypedValueEditor _toolTipEditor;

		/// <summary>
		///		Initializes a new instance of the <see cref="ReportItemNameAndToolTipEditor"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="reportItem">The report item.</param>
		public ReportItemNameAndToolTipEditor(IServiceProvider serviceProvider, ReportItem reportItem)
			: base(serviceProvider, reportItem)
		{
		}

		/// <summary>
		///		Initialize subcomponents.
		/// </summary>
		protected override void InitializeComponent()
		{
			base.InitializeComponent();

			AccessibleName = "NameAndToolTipPanel";

			if (_component is ReportItem)
			{
				_nameEditor = new ReportItemNameEditor(ServiceProvider, (ReportItem)_component);
				_nameEditor.AccessibleName = "NamePanel";
			}

			_toolTipEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ToolTip, _component, "ToolTip");
			_toolTipEditor.AccessibleName = "ToolTipPanel";
			Controls.Add(_nameEditor);
			Controls.Add(_toolTipEditor);
		}
	}
}
