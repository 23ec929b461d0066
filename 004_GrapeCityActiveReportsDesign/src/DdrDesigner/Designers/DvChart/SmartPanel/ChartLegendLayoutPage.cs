/*
 * Builds the layout page for the legend selected in the chart designer, with editors for its
 * hidden flag, position, orientation, relative size and padding. Each editor is bound to the
 * selected item or its padding designer, and the controls are stacked in one scrolling panel, size
 * before padding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartLegendLayoutPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private TypedValueEditor _typedValueVisibility;
		private TypedValueEditor _typedValuePosition;
		private TypedValueEditor _typedValueOrientation;
		private ControlGroupHeadingLabel _paddingEditorLabel;
		private PaddingEditControl _paddingEditor;
		private ControlGroupHeadingLabel _relativeSizeEditorLabel;
		private RelativeSizeEditor _relativeSizeEditor;
		public ChartLegendLayoutPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, false, "Layout_Panel")
		{
			InitializeComponent();
		}
		/// <summary>
		/// The selected item is cast to LegendSeriesDesigner without a check, so this page can only
		/// be built while a legend is selected.
		/// </summary>
		private void InitializeComponent()
		{
			IComponent selectedItem = ChartDesigner.SelectedItem;
			_ = ((LegendSeriesDesigner)selectedItem).Component.Style;
			PaddingDesigner padding = ((LegendSeriesDesigner)selectedItem).Padding;
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = SmartPanels.DvChart.LayoutPageHeading
			};
			ComponentProperty property = ComponentProperty.Create(selectedItem, "Hidden");
			_typedValueVisibility = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, SmartPanels.DvChart.HideLegendCheckLabel, property);
			ComponentProperty property2 = ComponentProperty.Create(selectedItem, "Position");
			_typedValuePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.PositionLabel, property2);
			ComponentProperty property3 = ComponentProperty.Create(selectedItem, "Orientation");
			_typedValueOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.OrientationLabel, property3);
			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = SmartPanels.DvChart.PaddingGroupLabel
			};
			_paddingEditor = new PaddingEditControl(ServiceProvider, padding);
			List<Control> list = new List<Control>
			{
				_headingLabel,
				_typedValueVisibility,
				_typedValuePosition,
				_typedValueOrientation
			};
			_relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = SmartPanels.DvChart.SizeLabel
			};
			_relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, selectedItem);
			list.AddRange(new Control[2] { _relativeSizeEditorLabel, _relativeSizeEditor });
			list.AddRange(new Control[2] { _paddingEditorLabel, _paddingEditor });
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(Stack(stretch: true, list.ToArray()));
				AutoScroll = true;
			}
		}
		public override Guid UserContext => SmartPanelContexts.DvChartLegendLayoutContext;
	}
}
