/*
 * Builds the legend layout page in one scrollable column: editors for the selected legend's
 * Hidden, Position and Orientation properties, followed by the size and padding groups.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartLegendLayoutPage : ChartPageBase
    {
        public ChartLegendLayoutPage(DvChartDesigner chartDesigner)
            : base(chartDesigner, false, "Layout_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls stack in list order, so the size group sits above the padding group.
        /// </summary>
        private void InitializeComponent()
        {
            var selectedItem = ChartDesigner.SelectedItem;

            _ = ((LegendSeriesDesigner)selectedItem).Component.Style;
            var padding = ((LegendSeriesDesigner)selectedItem).Padding;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                Text = DvChartSmartPanel.LayoutPageHeading
            };

            var visibility = ComponentProperty.Create(selectedItem, "Hidden");
            _typedValueVisibility = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.HideLegendCheckLabel, visibility);

            var position = ComponentProperty.Create(selectedItem, "Position");
            _typedValuePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PositionLabel, position);

            var orientation = ComponentProperty.Create(selectedItem, "Orientation");
            _typedValueOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OrientationLabel, orientation);

            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = DvChartSmartPanel.PaddingGroupLabel
            };
            _paddingEditor = new Designers.PaddingEditControl(ServiceProvider, padding);

            var list = new List<Control> { _headingLabel, _typedValueVisibility, _typedValuePosition, _typedValueOrientation };

            _relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = DvChartSmartPanel.SizeLabel
            };

            _relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, selectedItem);

            list.AddRange(new Control[] { _relativeSizeEditorLabel, _relativeSizeEditor });

            list.AddRange(new Control[] { _paddingEditorLabel, _paddingEditor });

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, list.ToArray()));
                AutoScroll = true;
            }
        }
        public override System.Guid UserContext => Win.Internal.SmartPanelContexts.DvChartLegendLayoutContext;
    }
}
