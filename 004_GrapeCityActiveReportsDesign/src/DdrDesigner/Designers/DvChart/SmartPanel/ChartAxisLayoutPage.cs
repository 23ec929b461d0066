/*
 * Builds the layout page for the selected axis. It has a heading, the overlapping-labels mode, a
 * relative size editor, and a position group with reversed, origin and position editors, each
 * bound to an AxisDesigner property.
 */
using GDI = System.Drawing;
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using ChartAxis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
using Res = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisLayoutPage : ChartPageBase
	{
		ChildPanelHeadingLabel _headingLabel;
		ControlGroupHeadingLabel _relativeSizeEditorLabel;
		RelativeSizeEditor _relativeSizeEditor;
		ControlGroupHeadingLabel _positionGroupLabel;
		TypedValueEditor _axisOrigin;
		TypedValueEditor _axisPosition;
		TypedValueEditor _axisReversed;
		TypedValueEditor _axisOverlappingLabels;

		public ChartAxisLayoutPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, "AxisLayout_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Controls are added one at a time in display order, with no Stack wrapper and no
		/// AutoScroll.
		/// </summary>
		void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			var overlapLabelsProp = ComponentProperty.Create(axis, nameof(axis.OverlappingLabels));
			_axisOverlappingLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.OverlappingLabelsModeLabel, overlapLabelsProp);

			_positionGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Res.DvChart.PositionGroupLabel };
			_relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Res.DvChart.SizeLabel };
			_relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, axis);
			var originProp = ComponentProperty.Create(axis, nameof(axis.Origin));
			_axisOrigin = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.OriginLabel, originProp);
			var positionProp = ComponentProperty.Create(axis, nameof(axis.Position));
			_axisPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.PositionLabel, positionProp);
			var reversedProp = ComponentProperty.Create(axis, nameof(axis.Reversed));
			_axisReversed = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Res.DvChart.ReversedLabel, reversedProp);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.Text = Res.DvChart.LayoutPageHeading;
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
				return Win.Internal.SmartPanelContexts.DvChartAxisLayoutContext;
			}
		}
	}
}
