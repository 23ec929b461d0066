/*
 * Builds a smart-panel page for either the major or the minor gridlines and tick marks of the axis
 * selected in the chart designer. The constructor fixes that choice, and InitializeComponent uses
 * it in two ways: it picks the prefix for the axis property names, and it picks which grid and
 * tick style objects back the color, width and style editors.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Res = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisAxisGridLinePage : ChartPageBase
	{
		ChildPanelHeadingLabel _headingLabel;
		TypedValueEditor _gridInterval;
		ControlGroupHeadingLabel _gridAppearanceGroupLabel;
		TypedValueEditor _gridlinesVisible;
		TypedValueEditor _gridColor;
		TypedValueEditor _gridLineWeight;
		TypedValueEditor _gridLineStyle;
		ControlGroupHeadingLabel _tickMarkAppearanceGroupLabel;
		TypedValueEditor _tickMarkPosition;
		TypedValueEditor _tickMarkSize;
		TypedValueEditor _tickColor;
		TypedValueEditor _tickLineWeight;
		TypedValueEditor _tickLineStyle;
		bool _isMajor = false;
		string namePrefix;
		public ChartAxisAxisGridLinePage(DvChartDesigner chartDesigner, bool isMajor)
			: base(chartDesigner, false, "AxisGridLine_Panel")
		{
			_isMajor = isMajor;
			// Both fields must be set before InitializeComponent reads them. With the prefix, a
			// major page binds MajorGrid, MajorUnit, MajorTickSize and MajorTicks, and a minor
			// page binds the Minor names.
			namePrefix = isMajor ? "Major" : "Minor";
			InitializeComponent();
		}

		void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = _isMajor ? Res.MajorGridPageHeading : Res.MinorGridPageHeading
			};

			var gridlinesVisibleProperty = ComponentProperty.Create(axis, $"{namePrefix}Grid");
			_gridlinesVisible = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Res.ShowGridCheckLabel, gridlinesVisibleProperty);

			var gridIntervalProperty = ComponentProperty.Create(axis, $"{namePrefix}Unit");
			_gridInterval = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.GridIntervalLabel, gridIntervalProperty);

			_gridAppearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Res.GridAppearanceGroupLabel };

			var grid = _isMajor ? axis.MajorGridStyle : axis.MinorGridStyle;
			var colorProperty = ComponentProperty.Create(grid, nameof(grid.Color));
			_gridColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.ColorLabel, colorProperty);

			var lineWeightProperty = ComponentProperty.Create(grid, nameof(grid.Width));
			_gridLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.WidthLabel, lineWeightProperty);

			var lineStyleProperty = ComponentProperty.Create(grid, nameof(grid.Style));
			_gridLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.StyleLabel, lineStyleProperty);

			_tickMarkAppearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Res.TickMarkAppearanceGroupLabel };

			var tickMarkSizeProperty = ComponentProperty.Create(axis, $"{namePrefix}TickSize");
			_tickMarkSize = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.SizeLabel, tickMarkSizeProperty);

			var tickMarkPositionProperty = ComponentProperty.Create(axis, $"{namePrefix}Ticks");
			_tickMarkPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.PositionLabel, tickMarkPositionProperty);

			var tick = _isMajor ? axis.MajorTickStyle : axis.MinorTickStyle;
			var tickColorProperty = ComponentProperty.Create(tick, nameof(tick.Color));
			_tickColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.ColorLabel, tickColorProperty);

			var tickLineWeightProperty = ComponentProperty.Create(tick, nameof(tick.Width));
			_tickLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.WidthLabel, tickLineWeightProperty);

			var tickLineStyleProperty = ComponentProperty.Create(tick, nameof(tick.Style));
			_tickLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.StyleLabel, tickLineStyleProperty);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(Stack(true, new Control[]{
					_headingLabel,
					_gridInterval,
					_gridAppearanceGroupLabel,
					_gridlinesVisible,
					_gridColor,
					_gridLineWeight,
					_gridLineStyle,
					_tickMarkAppearanceGroupLabel,
					_tickMarkPosition,
					_tickMarkSize,
					_tickColor,
					_tickLineWeight,
					_tickLineStyle
				}));
				AutoScroll = true;
			}
		}

		public override Guid UserContext
		{
			get
			{
				return _isMajor ? Win.Internal.SmartPanelContexts.DvChartAxisMajorGridlineContext : Win.Internal.SmartPanelContexts.DvChartAxisMajorGridlineContext;
			}
		}
	}
}
