/*
 * Builds the layout page for the legend selected in the chart designer. Editors are bound directly
 * to the selected item's Hidden, Position and Orientation properties. Padding is read through a
 * cast to the page-level or chart-level legend designer and edited under its own group label. All
 * editors are stacked into one container, and the page scrolls when they do not fit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Smart panel page that edits the layout of a chart legend.
    /// </summary>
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

        public ChartLegendLayoutPage(DvChartDesigner chartDesigner, bool isPageLevel)
            : base(chartDesigner, false, "Layout_Panel")
        {
            // isPageLevel decides the cast of the selected item and whether the relative size
            // editor is shown; page-level legends get no size editor.
            InitializeComponent(isPageLevel);
        }

        /// <summary>
        /// Controls are stacked in a fixed order: heading, hide check box, position, orientation,
        /// then the size label and relative size editor for chart-level legends, and finally the
        /// padding label and editor. A page-level legend therefore shows six controls and a
        /// chart-level one shows eight.
        /// </summary>
        private void InitializeComponent(bool isPageLevel)
        {
            IComponent selectedItem = ChartDesigner.SelectedItem;

            var styleDesigner = isPageLevel ? ((GlobalLegendDesigner)selectedItem).Component.Style : ((LegendDesigner)selectedItem).Component.Style;
            PaddingDesigner padding = isPageLevel ? ((GlobalLegendDesigner)selectedItem).Padding : ((LegendDesigner)selectedItem).Padding;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.LayoutPageHeading };

            var hideLegendProperty = ComponentProperty.Create(selectedItem, "Hidden");
            _typedValueVisibility = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.HideLegendCheckLabel, hideLegendProperty);
            var positionProperty = ComponentProperty.Create(selectedItem, "Position");
            _typedValuePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PositionLabel, positionProperty);
            var orientationProperty = ComponentProperty.Create(selectedItem, "Orientation");
            _typedValueOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OrientationLabel, orientationProperty);
            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };
            _paddingEditor = new PaddingEditControl(ServiceProvider, padding);

            var controlsList = new List<Control> { _headingLabel, _typedValueVisibility, _typedValuePosition, _typedValueOrientation };
            
            if (!isPageLevel)
            {
                _relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.SizeLabel };
                _relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, selectedItem);
                controlsList.AddRange(new Control[] { _relativeSizeEditorLabel, _relativeSizeEditor });
            }
            controlsList.AddRange(new Control[] { _paddingEditorLabel, _paddingEditor });

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, controlsList.ToArray()));
                AutoScroll = true;
            }
        }

        public override Guid UserContext
        {
            get
            {
                // The same context is returned whether or not the page is page-level.
                return SmartPanelContexts.DvChartLegendLayoutContext;
            }
        }
    }
}
