/*
 * Builds the smart-panel page for an axis's major or minor gridlines and tick marks. The
 * constructor picks a "Major" or "Minor" prefix. InitializeComponent uses that prefix to bind
 * editors to the selected axis designer's prefixed properties, and to its matching grid and tick
 * line style designers. It then stacks the editors in one scrolling column.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartAxisAxisGridLinePage : ChartPageBase
	{
		public ChartAxisAxisGridLinePage(DvChartDesigner designer, bool isMajor)
			: base(designer, false, "AxisGridLine_Panel")
		{
			_isMajor = isMajor;
			// The prefix is joined to property names in InitializeComponent, so "Major" plus
			// "Grid" binds the visibility check box to MajorGrid.
			namePrefix = isMajor ? "Major" : "Minor";
			InitializeComponent();
		}

		void InitializeComponent()
		{
			AxisDesigner ad = ChartDesigner.SelectedItem as AxisDesigner;
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = _isMajor ? DR.MajorGridPageHeading : DR.MinorGridPageHeading };
			ComponentProperty cp = ComponentProperty.Create(ad, namePrefix + "Grid");
			_gridlinesVisible = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DR.ShowGridCheckLabel, cp);
			ComponentProperty tsCP = ComponentProperty.Create(ad, namePrefix + "Unit");
			_gridInterval = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.GridIntervalLabel, tsCP);
			_gridAppearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DR.GridAppearanceGroupLabel };
			LineStyleDesigner lsd = _isMajor ? ad.MajorGridStyle : ad.MinorGridStyle;
			ComponentProperty lsdcp = ComponentProperty.Create(lsd, "Color");
			_gridColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.ColorLabel, lsdcp);
			ComponentProperty lsdcp1 = ComponentProperty.Create(lsd, "Width");
			_gridLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.WidthLabel, lsdcp1);
			ComponentProperty lsdcp2 = ComponentProperty.Create(lsd, "Style");
			_gridLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.StyleLabel, lsdcp2);
			_tickMarkAppearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DR.TickMarkAppearanceGroupLabel };
			ComponentProperty tmscp = ComponentProperty.Create(ad, namePrefix + "TickSize");
			_tickMarkSize = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.SizeLabel, tmscp);
			ComponentProperty tmpcp = ComponentProperty.Create(ad, namePrefix + "Ticks");
			_tickMarkPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.PositionLabel, tmpcp);
			LineStyleDesigner tlsd = _isMajor ? ad.MajorTickStyle : ad.MinorTickStyle;
			ComponentProperty tlscp = ComponentProperty.Create(tlsd, "Color");
			_tickColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.ColorLabel, tlscp);
			ComponentProperty tlscp1 = ComponentProperty.Create(tlsd, "Width");
			_tickLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.WidthLabel, tlscp1);
			ComponentProperty tlscp2 = ComponentProperty.Create(tlsd, "Style");
			_tickLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DR.StyleLabel, tlscp2);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(Stack(true,
					_headingLabel,
					_gridInterval,
					_gridAppearanceGroupLabel, _gridlinesVisible, _gridColor, _gridLineWeight, _gridLineStyle,
					_tickMarkAppearanceGroupLabel, _tickMarkPosition, _tickMarkSize, _tickColor, _tickLineWeight, _tickLineStyle));
				this.AutoScroll = true;
			}
		}

		ControlBase _gridLineStyle;
		ControlBase _gridLineWeight;
		ControlBase _gridColor;
		TypedValueEditor _gridInterval;
		ControlBase _gridlinesVisible;
		ControlGroupHeadingLabel _gridAppearanceGroupLabel;
		ControlBase _tickLineStyle;
		ControlBase _tickLineWeight;
		ControlBase _tickColor;
		TypedValueEditor _tickMarkPosition;
		ControlBase _tickMarkSize;
		ChildPanelHeadingLabel _headingLabel;
		ControlGroupHeadingLabel _tickMarkAppearanceGroupLabel;

		public override Guid UserContext
		{
			get
			{
				return _isMajor ? SmartPanelContexts.DvChartAxisMajorGridlineContext : SmartPanelContexts.DvChartAxisMajorGridlineContext;
			}
		}
	}
}
