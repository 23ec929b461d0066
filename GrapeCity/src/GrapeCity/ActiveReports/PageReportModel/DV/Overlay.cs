using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using DetailLevel = GrapeCity.DataVisualization.Options.DetailLevel;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    /// <summary>
    /// Specifies overlays that will be displayed on the chart.
    /// </summary>
    public class Overlay
    {
        /// <summary>
        /// Specifies the type of the overlay. 
        /// </summary>
        public OverlayType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                // Changing the type resets Order: Fourier trend lines get 1, so they are drawn
                // before every other overlay type, which gets 2. Set Order after Type to keep a
                // custom value.
                Order = value == OverlayType.FourierTrendline ? 1 : 2;
            }
        }
        private OverlayType _type;

        /// <summary>
        /// Specifies the display type of the Overlay.
        /// </summary>
        public DisplayType Display { get; set; }

        /// <summary>
        /// Specifies the name of the Overlay.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Specifies the order in which the Overlays should be displayed. The Overlay with a lower order value will be drawn first. 
        /// The order of reference lines with the same order value is not defined.
        /// </summary>
        public int Order { get; set; } = 2;

        /// <summary>
        /// Specifies the style of the Overlays.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Specifies the name of the field to reference for the  Overlay value.
        /// </summary>
        public string Field { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the detail level of the  Overlay. 
        /// </summary>
        public DetailLevel DetailLevel { get; set; } = DetailLevel.Total;

        /// <summary>
        /// Specifies the axis on which the  Overlay should be rendered. 
        /// </summary>
        public AxisType Axis { get; set; } = AxisType.Y;

        /// <summary>
        /// Specifies the aggregate function that will be used to calculate the Overlay value.
        /// </summary>
        public ReferenceLineAggregateType AggregateType { get; set; } = ReferenceLineAggregateType.Average;

        /// <summary>
        /// Specifies the axis value of the Overlay.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Specifies the legend label of the Overlay.
        /// </summary>
        public string LegendLabel { get; set; }

        /// <summary>
        /// Specifies the axis value of the Overlay.
        /// </summary>
        public double Start { get; set; }

        /// <summary>
        /// Specifies the axis value of the Overlay.
        /// </summary>
        public double End { get; set; }

        /// <summary>
        /// Specifies the period of the Overlay.
        /// </summary>
        public int Period
        {
            get => _period;
            set
            {
                // Zero is allowed; only negative periods throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format(Resources.InvalidNotNegativeValue));
                }
                _period = value;
            }
        }
        private int _period = 2;

        /// <summary>
        /// Gets or sets the ForwardForecastPeriod.
        /// </summary>
        public int ForwardForecastPeriod
        {
            get => _fwdPeriod;
            set
            {
                // Zero means no forward forecast; negative values throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format(Resources.InvalidNotNegativeValue));
                }
                _fwdPeriod = value;
            }
        }
        private int _fwdPeriod;

        /// <summary>
        /// Gets or sets the BackwardForecastPeriod.
        /// </summary>
        public int BackwardForecastPeriod
        {
            get => _bwdPeriod;
            set
            {
                // Zero means no backward forecast; negative values throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(string.Format(Resources.InvalidNotNegativeValue));
                }
                _bwdPeriod = value;
            }
        }
        private int _bwdPeriod;

        /// <summary>
        /// Gets or sets the Intercept
        /// </summary>
        public double? Intercept { get; set; }
    }
}
