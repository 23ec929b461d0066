using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    public class PlotConfig
    {
        /// <summary>
        /// Specifies how to display the intersection point missing values.
        /// </summary>
        public ShowNulls ShowNulls { get; set; } = ShowNulls.Gaps;

        /// <summary>
        /// Applies the chart default font size to the plot, symbol and text styles; the tooltip
        /// step currently changes nothing. Returns this for chaining.
        /// </summary>
        public PlotConfig SetDefault()
        {
            Style.FontSize = Chart.DefaultFontSize;
            SymbolStyle.FontSize = Chart.DefaultFontSize;
            Tooltip.SetDefault();
            Text.SetDefault();
            return this;
        }


        /// <summary>
        /// Specifies whether to fill area chart.
        /// </summary>
        public bool BarLines { get; set; }

        /// <summary>
        /// BarLineStyle
        /// </summary>
        public Style BarLineStyle { get; set; } = new Style
        {
            Border = new Border() { Style = "Solid" }
        };

        /// <summary>
        /// Specifies the clipping options of the chart.
        /// </summary>
        public ClippingMode ClippingMode { get; set; }

        /// <summary>
        /// Specifies the configuration settings for a Bar.
        /// </summary>
        public BarOption Bar { get; set; } = new BarOption
        {
            TopWidth = null,
            BottomWidth = null,
            NeckHeight = null,
            Overlap = null,
            Width = null
        };

        /// <summary>
        /// Specifies the data action.
        /// </summary>
        public Action Action { get; set; } = new Action();

        /// <summary>
        /// Specifies the offset of the pie slices.
        /// </summary>
        [DefaultValue(0d)]
        public double Offset
        {
            get => _offset;
            set
            {
                // Valid range is 0 to 1 inclusive; values outside it throw and leave the previous
                // offset unchanged.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(string.Format(Resources.ArgumentOutOfRange, 0, 1));
                }
                _offset = value;
            }
        }
        private double _offset = 0;

        /// <summary>
        /// Specifies the chart uses x and y axes, or uses radial axis and circular axis.
        /// </summary>
        public AxisMode AxisMode { get; set; } = AxisMode.Cartesian;

        /// <summary>
        /// Kept only for the obsolete Radial property; AxisMode is not read back here, so setting
        /// AxisMode directly does not update this field.
        /// </summary>
        private bool radial = false;
        /// <summary>
        /// Specifies whether the chart is rendered in a radial or circular coordinate system.
        /// </summary>
        [Obsolete("This property is obsolete. Use AxisMode instead.")]
        public bool Radial
        {
            get => radial;
            set
            {
                radial = value;
                // Setting Radial overwrites AxisMode: true gives Radial, false gives Cartesian.
                AxisMode = value ? AxisMode.Radial : AxisMode.Cartesian;
            }
        }

        /// <summary>
        /// Specifies the start angle in degree.
        /// </summary>
        public int StartAngle { get; set; }

        /// <summary>
        /// Specifies the ratio between the inner handle of the chart and the chart's radius.
        /// </summary>
        public double InnerRadius
        {
            get => _innerRadius;
            set
            {
                // Valid range is 0 to 0.99 inclusive, so an inner radius can never equal the full
                // radius; out-of-range values throw.
                if (value > 0.99 || value < 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format(Resources.ArgumentOutOfRange, 0, 0.99));
                }
                _innerRadius = value;
            }
        }
        private double _innerRadius = 0;


        /// <summary>
        /// Specifies pie or donut chart's sweep angle in degree.
        /// </summary>
        public int Sweep { get; set; } = 360;

        /// <summary>
        /// Specifies how the symbol is rendered.
        /// </summary>
        public SymbolShape SymbolShape { get; set; }

        /// <summary>
        /// Specifies whether to swap the radial axis and the circular axis.
        /// </summary>
        public bool SwapAxes { get; set; }

        /// <summary>
        /// Specifies whether to show symbol on the intersection point.
        /// </summary>
        public bool Symbols { get; set; }

        /// <summary>
        /// Specifies how to display the chart line.
        /// </summary>
        public LineAspect LineAspect { get; set; }

        /// <summary>
        /// Specifies the radius of the symbol.
        /// </summary>
        public int SymbolSize
        {
            get => symbolSize;
            set
            {
                // Zero is accepted; only negative sizes throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(Resources.InvalidNotNegativeValue);
                }
                symbolSize = value;
            }
        }
        private int symbolSize = 10;

        /// <summary>
        /// Specifies the style of axis lines.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Specifies the style of character, such as font family and the font size.
        /// </summary>
        public Style SymbolStyle { get; set; } = new Style();

        /// <summary>
        /// Specifies the text options of the chart.
        /// </summary>
        public TextConfig Text { get; set; } = new TextConfig();

        /// <summary>
        /// Specifies the tooltip options of the chart.
        /// </summary>
        public TooltipConfig Tooltip { get; set; } = new TooltipConfig();

        /// <summary>
        /// Specifies the opacity of the chart.
        /// </summary>
        public double Opacity { get; set; } = 1;

        /// <summary>
        /// Specifies the opacity of the symbol.
        /// </summary>
        public double SymbolOpacity { get; set; } = 1;

        /// <summary>
        /// Specifies the rules that applies to the chart.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Rule> Rules { get; set; } = new System.Collections.ObjectModel.Collection<Rule>();

        /// <summary>
        /// Specifies the overlays displayed on the chart.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Overlay> Overlays { get; set; } = new System.Collections.ObjectModel.Collection<Overlay>();

        /// <summary>
        /// Specifies the pointer -- such as gauge, needle.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Pointer> Pointers { get; set; } = new System.Collections.ObjectModel.Collection<Pointer>();

        /// <summary>
        /// Specifies the Custom Label to be displayed on Gauges.
        /// </summary>
        public System.Collections.ObjectModel.Collection<CustomLabel> CustomLabels { get; set; } = new System.Collections.ObjectModel.Collection<CustomLabel>();

        /// <summary>
        /// Specifies the usage of pivoting numeric series.
        /// </summary>
        public bool UnpivotData { get; set; }
    }
}
