using System;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	///		Provides the contsructor to create a control grouping which includes the editors of
	///		<see cref="ReportItemNameEditor"/> and <see cref="TypedValueEditor"/>, one of them for the data set name.
	/// </summary>
	/// <seealso cref="GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ReportItemNameAndToolTipEditor" />
	internal sealed class ReportItemNameTooltipDataSetNameEditor : ReportItemNameAndToolTipEditor
	{
		/// <summary>
		/// Bound to DataSetName and added after the name and tooltip editors, so it follows them in
		/// the control order.
		/// </summary>
		private TypedValueEditor _dataSetName;

		/// <summary>
		///		Initializes a new instance of the <see cref="ReportItemNameTooltipDataSetNameEditor"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="reportItem">The report item.</param>
		public ReportItemNameTooltipDataSetNameEditor(IServiceProvider serviceProvider, ReportItem reportItem)
			: base(serviceProvider, reportItem)
		{
		}

		/// <summary>
		///		Initialize subcomponents.
		/// </summary>
		protected override void InitializeComponent()
		{
			base.InitializeComponent();
			_dataSetName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DataSetSmartPanel.DataSetNameLabelText, _component, "DataSetName");
			this.Controls.Add(_dataSetName);
		}
	}
}
