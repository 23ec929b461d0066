using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Axis for cartesian coordinates systems, such as X-Y plot.
    /// </summary>
    public class Axis
    {
        /// <summary>
        /// When this is null, Title reads and writes only the local field and no localized lookup
        /// takes place.
        /// </summary>
        private ILocalizable _localization;
        private ExpressionInfo _minorUnit;
        private ExpressionInfo _majorUnit;
        private ExpressionInfo _title;
        /// <summary>
        /// Both maximum sizes start at 1, the whole plot. Width and Height start unset (null).
        /// </summary>
        private double? _maxHeight = 1;
        private double? _maxWidth = 1;
        private double? _height;
        private double? _width;

        /// <summary>
        /// This is the stored fallback title and bypasses localization. Title returns the localized
        /// value when one exists.
        /// </summary>
        internal ExpressionInfo DefaultTitle => _title;

        /// <summary>
        /// Construction is internal, so axes come from Chart.CreateAxis, which passes in the
        /// chart's localization service.
        /// </summary>
        internal Axis(ILocalizable localization)
        {
            _localization = localization;
        }

        /// <summary>
        /// Sets default values for the <see cref="Axis"/>.
        /// /// <list type="bullet">
        /// <item>
        /// <description><see cref="Axis.LineStyle"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.LabelStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.MajorGridStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.MajorTickStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.MinorGridStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.MinorTickStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.Style"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.TextStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.TitleStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Axis.TitleStyle"/> default values for <see cref="Style.PaddingBottom"/> <see cref="Style.PaddingLeft"/> <see cref="Style.PaddingRight"/> <see cref="Style.PaddingTop"/> are <c>"2pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="Axis"/> that contains values set to default.</returns>
        public Axis SetDefault()
        {
            // This overwrites only font sizes and title paddings. Other axis settings keep their
            // current values, and each call returns the same instance so calls can be chained.
            LineStyle.FontSize = Chart.DefaultFontSize;
            LabelStyle.FontSize = Chart.DefaultFontSize;
            MajorGridStyle.FontSize = Chart.DefaultFontSize;
            MajorTickStyle.FontSize = Chart.DefaultFontSize;
            MinorGridStyle.FontSize = Chart.DefaultFontSize;
            MinorTickStyle.FontSize = Chart.DefaultFontSize;
            Style.FontSize = Chart.DefaultFontSize;
            TextStyle.FontSize = Chart.DefaultFontSize;
            TitleStyle.FontSize = Chart.DefaultFontSize;
            // This uses the one-argument overload, so all four title paddings become "2pt".
            TitleStyle.SetPaddings(Chart.DefaultPadding);
            return this;
        }

        /// <summary>
        /// Gets or sets the rotation angle of the labels in degrees.
        /// </summary>
        public int LabelAngle { get; set; }

        /// <summary>
        /// Specifies an <see cref="AxisLine"/> is visible
        /// </summary>
        public bool AxisLine { get; set; } = true;

        /// <summary>
        /// Gets or sets  the formatting to be applied to the values of the axis.
        /// </summary>
        [DefaultValue(typeof(ExpressionInfo), "")]
        public ExpressionInfo Format { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Gets or sets a value specifying whether the major grid lines are shown on the axis.
        /// </summary>
        public bool MajorGrid { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Style"/> of the label
        /// </summary>
        public Style LabelStyle { get; set; } = new Style();

        /// <summary>
        /// Gets or sets a value specifying whether the labels are shown on the axis.
        /// </summary>
        public bool Labels { get; set; } = true;

        /// <summary>
        /// Gets or sets the <see cref="Style"/> of the line.
        /// </summary>
        public Style LineStyle { get; set; } = new Style();

        /// <summary>
        /// Gets or sets the logarithmic base value to use with the axis with type of <see cref="ValueScaleType.Log"/>. 
        /// </summary>
        public double LogBase { get; set; } = 10;

        /// <summary>
        /// Gets or sets a style of the major grid lines.
        /// </summary>
        public Style MajorGridStyle { get; set; } = new Style();

        /// <summary>
        /// Gets or sets a size of the ticks. Could be set in percent from parent width.
        /// </summary>
        public ExpressionInfo MajorTickSize { get; set; } = "4pt";

        /// <summary>
        /// Gets or sets the Style of the major interval ticks drawn on the axis.
        /// </summary>
        public Style MajorTickStyle { get; set; } = new Style();

        /// <summary>
        /// Define which side of the axis major tick to show, <see cref="TickMark"/>.
        /// </summary>
        public TickMark MajorTicks { get; set; } = TickMark.Outside;

        ///<summary>
        ///Gets or sets the units between major ticks on an axis, in axis units.
        ///</summary>
        public ExpressionInfo MajorUnit
        {
            get { return _majorUnit; }
            set
            {
                // The range starts at double.Epsilon, so zero and negative units are outside it.
                // The check runs before assignment, so a rejected value leaves the previous unit
                // in place.
                ReportValidator.ValidateDouble(value, double.Epsilon, double.MaxValue);
                _majorUnit = value;
            }
        }

        ///<summary>
        ///Gets or sets the Maximum value of the axis.
        ///</summary>
        public ExpressionInfo Max { get; set; }

        /// <summary>
        /// Gets or sets a Minimum value of the axis
        /// </summary>
        public ExpressionInfo Min { get; set; }

        /// <summary>
        /// Gets or sets a style of the minor grid lines.
        /// </summary>
        public Style MinorGridStyle { get; set; } = new Style();

        ///<summary>
        ///Gets or sets a value specifying whether the minor grid lines
        /// are shown on the axis.
        ///</summary>
        public bool MinorGrid { get; set; }

        ///<summary>
        ///Gets or sets the units between the minor ticks on an axis, in axis units.
        ///</summary>
        public ExpressionInfo MinorUnit
        {
            get { return _minorUnit; }
            set
            {
                // The same lower bound as MajorUnit applies. A unit of zero would give no spacing
                // between minor ticks.
                ReportValidator.ValidateDouble(value, double.Epsilon, double.MaxValue);
                _minorUnit = value;
            }
        }

        ///<summary>
        ///Gets or sets the origin value of the axis.
        ///</summary>
        public ExpressionInfo Origin { get; set; }

        /// <summary>
        /// Gets or sets a size of the ticks. If it is specified in percent, it is calculated from <seealso cref="Axis" /> width.
        /// </summary>
        public ExpressionInfo MinorTickSize { get; set; } = "2pt";

        /// <summary>
        /// Gets or sets the <see cref="Style"/> of the minor interval ticks drawn on the axis.
        /// </summary>
        public Style MinorTickStyle { get; set; } = new Style();

        /// <summary>
        /// Define which side of the axis minor tick to show, <see cref="TickMark"/>.
        /// </summary>
        public TickMark MinorTicks { get; set; } = TickMark.Outside;

        ///<summary>
        ///Gets or sets a value for handling labels that are overlapping.
        ///</summary>
        public AxisOverlappingLabels OverlappingLabels { get; set; }

        /// <summary>
        /// Gets a collection of strings which contains name of the plots which should related to <see cref="Axis"/>.
        /// </summary>
        public Collection<string> Plots { get; set; } = new Collection<string>();

        /// <summary>
        /// Gets or sets a <see cref="AxisPosition"/> of the <see cref="Axis"/>
        /// </summary>
        public AxisPosition Position { get; set; } = AxisPosition.Near;

        ///<summary>
        ///Specifies whether the axis goes to the left or right, or up or down.
        ///</summary>
        public bool Reversed { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="Style"/> of the <see cref="Axis"/>.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Gets or sets a <see cref="ValueScaleType"/> of the <see cref="Axis"/>.
        /// </summary>
        public ValueScaleType Scale { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="Style"/> of the text.
        /// </summary>
        public Style TextStyle { get; set; } = new Style();

        /// <summary>
        /// Gets or sets the Title of the axis.
        /// </summary>
        public ExpressionInfo Title
        {
            get
            {
                // Without a localization service the stored title is returned as is.
                if (_localization == null) return _title;
                // The key comes from the first related plot name, falling back to "Plot1", plus
                // the axis type. For example, plot "Sales" with a Y axis gives
                // "Sales.AxisY.Title". Changing Plots or Type therefore changes which localized
                // entry is read. The stored title is passed as the fallback.
                return _localization.GetLocalizedValue($"{Plots.FirstOrDefault() ?? "Plot1"}.Axis{Type}.Title", _title);
            }
            set
            {
                if (_localization != null)
                {
                    // The key is built the same way as in the getter ("Axis" plus Type). Both must
                    // stay identical or a written value will not be read back.
                    if (_localization.SetLocalizedValue($"{Plots.FirstOrDefault() ?? "Plot1"}.{nameof(Axis)}{Type}.Title", value))
                    {
                        // When the service stores the value, the local field is filled only if it
                        // was empty. The first assigned title then remains the fallback for other
                        // cultures.
                        if (_title.IsNullOrEmpty()) _title = value;
                    }
                    else
                    {
                        // The service declined the value, so it is kept locally instead.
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
        /// Gets or sets the Style of the axis title.
        /// </summary>
        public Style TitleStyle { get; set; } = new Style(); 

        ///<summary>
        ///Gets or sets a value that determines the type of axis.
        ///</summary>
        public AxisType Type { get; set; }

        ///<summary>
        ///Gets or sets a value that determines the units on a date axis.
        ///</summary>
        public AxisDateMode DateMode { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> containing the field name which is used as a label in the chart
        /// plot area.
        /// </summary>
        public ExpressionInfo LabelField { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Gets or sets rows count which used for rendering labels.
        /// </summary>
        public int LabelRowCount { get; set; } = 1;

        /// <summary>
        /// Gets or sets the maximum width of the plot axes as a percentage of the total width of the plot. 
        /// </summary>
        public double? MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                if (value != null)
                {
                    // Only non-null values are range-checked against 0 to 1. Null is accepted and
                    // clears the limit.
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
        /// Gets or sets the initial width for plot axes as a percentage comparing to the total width of the plot.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Value should be between 0 and 1</exception>
        public double? Width
        {
            get { return _width; }
            set
            {
                if (value != null)
                {
                    // This is a fraction of the plot width. For example, 0.25 is a quarter of the
                    // plot. Null means no initial width.
                    ReportValidator.ValidateDouble(value.Value, 0, 1);
                    _width = value;
                }
                else
                {
                    _width = value;
                }

            }
        }

        /// <summary>
        /// Gets or sets the maximum height of the plot axes as a percentage of the total height of the plot.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Value should be between 0 and 1</exception>
        public double? MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                if (value != null)
                {
                    // This is a fraction of the plot height from 0 to 1, checked only when
                    // non-null.
                    ReportValidator.ValidateDouble(value.Value, 0, 1);
                    _maxHeight = value;
                }
                else
                {
                    _maxHeight = value;
                }

            }
        }

        /// <summary>
        /// Gets or sets the initial height for plot axes as a percentage comparing to the total height of the plot.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Value should be between 0 and 1</exception>
        public double? Height
        {
            get { return _height; }
            set
            {
                if (value != null)
                {
                    // The same 0 to 1 fraction rule applies as for Width.
                    ReportValidator.ValidateDouble(value.Value, 0, 1);
                    _height = value;
                }
                else
                {
                    _height = value;
                }

            }
        }

        /// <summary>
        /// Obsolete. Use <seealso cref="LabelRowCount"/>.
        /// </summary>
        [Obsolete("Use LabelRowCount")]
        public int RowsCount { get => LabelRowCount; set => LabelRowCount = value; }
    }
}
