/*
 * Builds the layout page for the selected axis: the overlapping-label mode, a relative size
 * editor, and a position group with reversed, origin and position. Each editor is bound by
 * property name to the axis designer. Controls are added one by one in display order inside a
 * suspended-layout block.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using ParentDesigners = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using DR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;
using DP = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using ANC = GrapeCity.ActiveReports.SectionReportModel.ChartAnchoringType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartAxisLayoutPage : ChartPageBase
	{
		public ChartAxisLayoutPage(DvChartDesigner designer)
			: base(designer, "AxisLayout_Panel")
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			AxisDesigner ad = ChartDesigner.SelectedItem as AxisDesigner;
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			ComponentProperty cp = ComponentProperty.Create(ad, "OverlappingLabels");
			_axisOverlappingLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.OverlappingLabelsModeLabel, cp);
			_positionGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DR.PositionGroupLabel };
			_relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DR.SizeLabel };
			_relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, ad);
			ComponentProperty cp1 = ComponentProperty.Create(ad, "Origin");
			_axisOrigin = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.OriginLabel, cp1);
			ComponentProperty cp2 = ComponentProperty.Create(ad, "Position");
			_axisPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.PositionLabel, cp2);
			ComponentProperty cp3 = ComponentProperty.Create(ad, "Reversed");
			_axisReversed = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DR.ReversedLabel, cp3);
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = DR.LayoutPageHeading;
				Controls.Add(_headingLabel);
				Controls.Add(_axisOverlappingLabels);
				Controls.Add(_relativeSizeEditorLabel);
				Controls.Add(_relativeSizeEditor);
				Controls.Add(_positionGroupLabel);
				Controls.Add(_axisReversed);
				Controls.Add(_axisOrigin);
				Controls.Add(_axisPosition);
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartAxisLayoutContext;
			}
		}
	}
}
