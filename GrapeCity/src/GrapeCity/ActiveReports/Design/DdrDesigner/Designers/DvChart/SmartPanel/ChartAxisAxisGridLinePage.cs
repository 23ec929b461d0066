/*
 * Builds a side panel page that edits either the major or minor gridlines and tick marks of the
 * chart axis that is currently selected. The constructor records which set is wanted and a
 * matching property-name prefix. InitializeComponent then binds each editor to an axis property or
 * to the axis's grid or tick line style, and stacks all of them in one scrolling column.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAxisAxisGridLinePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;

        private TypedValueEditor _gridInterval;

        private ControlGroupHeadingLabel _gridAppearanceGroupLabel;
        private TypedValueEditor _gridlinesVisible;
        private TypedValueEditor _gridColor;
        private TypedValueEditor _gridLineWeight;
        private TypedValueEditor _gridLineStyle;

        private ControlGroupHeadingLabel _tickMarkAppearanceGroupLabel;
        private TypedValueEditor _tickMarkPosition;
        private TypedValueEditor _tickMarkSize;
        private TypedValueEditor _tickColor;
        private TypedValueEditor _tickLineWeight;
        private TypedValueEditor _tickLineStyle;

        /// <summary>
        /// Set once in the constructor; it picks the heading text and which grid and tick style
        /// objects are edited.
        /// </summary>
        private bool _isMajor;
        private string namePrefix;

        /// <summary>
        /// isMajor picks which axis properties the page binds: the "Major" or "Minor" prefixed ones
        /// and matching grid and tick styles.
        /// </summary>
        public ChartAxisAxisGridLinePage(DvChartDesigner chartDesigner, bool isMajor) : base(chartDesigner, false, "AxisGridLine_Panel")
        {
            _isMajor = isMajor;
            // Prepended to axis property names: "Major" + "Grid" binds MajorGrid, and "Minor" +
            // "TickSize" binds MinorTickSize.
            namePrefix = isMajor ? "Major" : "Minor";
            // Must run after both assignments above, because the heading, the bound property names
            // and the style choice all read them.
            InitializeComponent();
        }

        /// <summary>
        /// Assumes the designer's selected item is an AxisDesigner; if it is not, axis is null and
        /// the property access below throws.
        /// </summary>
        private void InitializeComponent()
        {
            var axis = ChartDesigner.SelectedItem as AxisDesigner;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = _isMajor ? DvChartSmartPanel.MajorGridPageHeading : DvChartSmartPanel.MinorGridPageHeading };

            var majorGrid = ComponentProperty.Create(axis, namePrefix + "Grid");
            _gridlinesVisible = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.ShowGridCheckLabel, majorGrid);

            var unit = ComponentProperty.Create(axis, namePrefix + "Unit");
            _gridInterval = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.GridIntervalLabel, unit);

            _gridAppearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.GridAppearanceGroupLabel };

            var lineStyle = _isMajor ? axis.MajorGridStyle : axis.MinorGridStyle;

            var color = ComponentProperty.Create(lineStyle, "Color");
            _gridColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ColorLabel, color);

            var style = ComponentProperty.Create(lineStyle, "Width");
            _gridLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, style);

            var style1 = ComponentProperty.Create(lineStyle, "Style");
            _gridLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.StyleLabel, style1);

            _tickMarkAppearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.TickMarkAppearanceGroupLabel };
            var tickMarkSize = ComponentProperty.Create(axis, namePrefix + "TickSize");
            _tickMarkSize = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SizeLabel, tickMarkSize);

            var tickMarkPosition = ComponentProperty.Create(axis, namePrefix + "Ticks");
            _tickMarkPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PositionLabel, tickMarkPosition);

            var tickStyle = _isMajor ? axis.MajorTickStyle : axis.MinorTickStyle;

            var tickColor = ComponentProperty.Create(tickStyle, "Color");
            _tickColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ColorLabel, tickColor);

            var tickWidth = ComponentProperty.Create(tickStyle, "Width");
            _tickLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, tickWidth);

            var tickStyle1 = ComponentProperty.Create(tickStyle, "Style");
            _tickLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.StyleLabel, tickStyle1);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, new Control[]
                {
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

        /// <summary>
        /// The same context is returned whether the page is for major or minor lines.
        /// </summary>
        public override System.Guid UserContext
        {
            get
            {
                if (!_isMajor)
                {
                    return SmartPanelContexts.DvChartAxisMajorGridlineContext;
                }
                return SmartPanelContexts.DvChartAxisMajorGridlineContext;
            }
        }
    }
}
