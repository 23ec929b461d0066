/*
 * Builds the general label settings page for the selected axis. Visibility, format, angle and
 * writing mode are always shown; row count and label layout appear only when AxisUtils reports
 * them visible. The page rebuilds on the axis's TypeChanged event, so those optional editors come
 * and go with the axis type.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using ParentDesigners = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;
using DR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartAxisLabelsGeneralPage : ChartPageBase
	{
		/// <summary>
		/// The axis the handler is attached to, so rebuilds and Dispose detach from that axis even
		/// after the chart selection has moved elsewhere.
		/// </summary>
		private AxisDesigner _subscribedAxis;

		public ChartAxisLabelsGeneralPage(DvChartDesigner designer)
			: base(designer, "AxisLabelsGeneral_Panel")
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			AxisDesigner ad = ChartDesigner.SelectedItem as AxisDesigner;
			if (_subscribedAxis != null)
				_subscribedAxis.TypeChanged -= new EventHandler<EventArgs>(Axis_TypeChanged);
			_subscribedAxis = ad;
			ad.TypeChanged += new EventHandler<EventArgs>(Axis_TypeChanged);
			ComponentProperty cp = ComponentProperty.Create(ad, "Labels");
			_showLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DR.ShowLabelsCheckLabel, cp);
			ComponentProperty ftcp = ComponentProperty.Create(ad, "Format");
			_labelsFormat = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.FormatLabel, ftcp);
			ComponentProperty lacp = ComponentProperty.Create(ad, "LabelAngle");
			_labelsAngle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.AngleLabel, lacp);
			ComponentProperty lstp = ComponentProperty.Create(ad.LabelStyle, "WritingMode");
			_labelsWritingMode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.WritingMode, lstp);
			if (AxisUtils.IsRowCountVisible(ad))
			{
				ComponentProperty rccp = ComponentProperty.Create(ad, "LabelRowCount");
				_labelsRowCount = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.RowCountLabel, rccp);
			}
			else
			{
				_labelsRowCount = null;
			}
			if (AxisUtils.IsLabelLayoutVisible(ad))
			{
				ComponentProperty lpcp = ComponentProperty.Create(ad, "LabelLayout");
				_labelsLayout = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.LabelLayout, lpcp);
			}
			else
			{
				_labelsLayout = null;
			}
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_showLabels);
				Controls.Add(_labelsFormat);
				Controls.Add(_labelsAngle);
				Controls.Add(_labelsWritingMode);
				if (_labelsLayout != null) Controls.Add(_labelsLayout);
				if (_labelsRowCount != null) Controls.Add(_labelsRowCount);
			}
		}

		private void Axis_TypeChanged(object sender, EventArgs args)
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			AxisDesigner ad = _subscribedAxis;
			if (ad != null)
			{
				ad.TypeChanged -= new EventHandler<EventArgs>(Axis_TypeChanged);
			}
			base.Dispose(disposing);
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotLabelsGeneralContext;
			}
		}
	}
}
