using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Defines a global setting for all legends from the chart. Holds shared settings for all <see cref="LegendOption"/> objects.
    /// </summary>
    public class GlobalLegendOption
    {
        /// <summary>
        /// Sets default values for the <see cref="GlobalLegendOption"/>. 
        /// <list type="bullet">
        /// <item>
        /// <description><see cref="GlobalLegendOption.Style"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="GlobalLegendOption.TextStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="GlobalLegendOption.TitleStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="GlobalLegendOption.Style"/> default values for <see cref="Style.PaddingBottom"/>, <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingTop"/> are <c>"2pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="GlobalLegendOption"/> that contains values set to default.</returns>
        public GlobalLegendOption SetDefault()
        {
            // These global legend settings are independent of the per-legend LegendOption
            // defaults. Both must be set to keep sizes consistent.
            Style.FontSize = Chart.DefaultFontSize;
            TextStyle.FontSize = Chart.DefaultFontSize;
            TitleStyle.FontSize = Chart.DefaultFontSize;
            // All four paddings are set to "2pt".
            Style.SetPaddings(Chart.DefaultPadding);
            return this;
        }

        /// <summary>
        /// Gets or sets a value whether to hide the legend.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets a value of the orientation of the legend items.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Vertical;

        /// <summary>
        /// Gets or sets a value of the position that the legend should take in the chart.
        /// </summary>
        public Position Position { get; set; } = Position.Right;

        /// <summary>
        /// Gets or sets a <see cref="Style"/> of the legend items.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Gets or sets the <see cref="Style"/> of the text.
        /// </summary>
        public Style TextStyle { get; set; } = new Style();

        /// <summary>
        /// Gets or sets the <see cref="Style"/> of the title.
        /// </summary>
        public Style TitleStyle { get; set; } = new Style();

        /// <summary>
        /// Determines whether labels should be wrapped if they don't fit into one row.
        /// </summary>
        /// <value>
        ///   <c>true</c> if should do wrapping; otherwise, <c>false</c>.
        /// </value>
        public bool Wrapping { get; set; } = true;
    }

    /// <summary>
    /// Contains description of the legend.
    /// </summary>
    public class LegendOption
    {
        /// <summary>
        /// The name and service are fixed at construction, so a legend cannot be moved to another
        /// localization key prefix.
        /// </summary>
        private readonly ILocalizable _localization;
        private readonly string _name;
        private ExpressionInfo _title;
        /// <summary>
        /// Both maximum sizes default to the full canvas (1).
        /// </summary>
        private double? _maxheight = 1;
        private double? _maxWidth = 1;

        internal ExpressionInfo DefaultTitle => _title;

        /// <summary>
        /// Construction is internal. Legends are made through Chart.CreateLegend.
        /// </summary>
        internal LegendOption(string name, ILocalizable localization)
        {
            _name = name;
            _localization = localization;
        }

        /// <summary>
        /// Gets the value of the orientation.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Vertical;

        /// <summary>
        /// Gets the value of the position.
        /// </summary>
        public Position Position { get; set; } = Position.Right;

        /// <summary>
        /// Gets the legend style.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Gets the text style.
        /// </summary>
        public Style TextStyle { get; set; } = new Style();

        /// <summary>
        /// Gets the title style.
        /// </summary>
        public Style TitleStyle { get; set; } = new Style();

        /// <summary>
        /// Gets the <see cref="LegendType"/> of the legend.
        /// </summary>
        public LegendType Type { get; set; } = LegendType.Color;

        /// <summary>
        /// Sets default values for the <see cref="LegendOption"/>. 
        /// <list type="bullet">
        /// <item>
        /// <description><see cref="LegendOption.Style"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="LegendOption.TextStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="LegendOption.TitleStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="LegendOption.Style"/> default values for <see cref="Style.PaddingBottom"/>, <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingTop"/> are <c>"2pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="LegendOption"/> that contains values set to default.</returns>
        public LegendOption SetDefault()
        {
            // Only font sizes and paddings are set. Position, orientation, type and ranges are
            // unchanged.
            Style.FontSize = Chart.DefaultFontSize;
            TextStyle.FontSize = Chart.DefaultFontSize;
            TitleStyle.FontSize = Chart.DefaultFontSize;
            Style.SetPaddings(Chart.DefaultPadding);
            return this;
        }

        /// <summary>
        /// Gets a value whether to hide the legend.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets a text or expression for the legend title.
        /// </summary>
        public ExpressionInfo Title
        {
            get
            {
                if (_localization == null) return _title;
                // The key combines the legend name and its type, for example
                // "Legend1_Color.Title". Changing Type after setting a title points to a different
                // localized entry.
                return _localization.GetLocalizedValue($"{_name}_{Type}.Title", _title);
            }
            set
            {
                if (_localization != null)
                {
                    // This uses the same name_type key as the getter.
                    if (_localization.SetLocalizedValue($"{_name}_{Type}.Title", value))
                    {
                        // The first accepted title is also kept locally as the fallback, and later
                        // accepted titles leave the field unchanged.
                        if (_title.IsNullOrEmpty()) _title = value;
                    }
                    else
                    {
                        // When the service declines the value, it is stored directly.
                        _title = value;
                    }
                }
                else
                {
                    _title = value;
                }
            }
        }

        /// <summary>
        ///Gets or sets a value that sets the maximum with of the legends as a percentage
        ///of the total canvas width.
        /// </summary>
        public double? MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                if (value != null)
                {
                    // This is a fraction of canvas width from 0 to 1. Null passes without a check.
                    ReportValidator.ValidateDouble(value.Value, 0, 1);
                    _maxWidth = value;
                }
                else
                {
                    _maxWidth = value;
                }

            }
        }
        /// <summary>
        /// Gets or sets the maximum height of the legend as a percentage of the total canvas height.
        /// </summary>
        public double? MaxHeight
        {
            get { return _maxheight; }
            set
            {
                if (value != null)
                {
                    // This is a fraction of canvas height from 0 to 1. Null passes without a
                    // check.
                    ReportValidator.ValidateDouble(value.Value, 0, 1);
                    _maxheight = value;
                }
                else
                {
                    _maxheight = value;
                }

            }
        }

        /// <summary>
        /// Gets or sets the legend icon color
        /// </summary>
        public ExpressionInfo IconColor { get; set; } = ExpressionInfo.Parse("Black");

        /// <summary>
        /// A list of ranges of <see cref="LegendType.Color"/> type legend.
        /// </summary>
        public Collection<LegendRangeOption> RangeOptions { get; set; } = new Collection<LegendRangeOption>();
    }
}
