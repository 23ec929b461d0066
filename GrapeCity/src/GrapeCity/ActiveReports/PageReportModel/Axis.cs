using System;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// This class provides information about a chart axis and its appearance.
    /// </summary>
    [Serializable]
    public sealed class Axis : IValidateable
    {
        public enum AxisLocation
        {
            Left,
            Right
        }

        /// <summary>Specifies whether the axis is to be displayed</summary>
        private bool _visible;

        /// <summary>Defines the axis style.</summary>
        private Style _style;

        /// <summary>Gets or sets the localized title of the axis.</summary>
        private ChartAxisTitle _title = new ChartAxisTitle();

        /// <summary>
        /// Provide additional space for the chart labels
        /// </summary>
        private bool _margin;

        /// <summary>
        /// Specifies whether ticks are shown.
        /// </summary>
        private TickMark _majorTickMarks;

        /// <summary>
        /// Specifies whether ticks are shown.
        /// </summary>
        private TickMark _minorTickMarks;

        /// <summary>
        /// Defines the major grid-lines style.
        /// </summary>
        private GridLines _majorGridLines = new GridLines();

        /// <summary>
        /// Defines the minor grid-lines style.
        /// </summary>
        private GridLines _minorGridLines = new GridLines();

        /// <summary>Represents the space between major tick marks. 
        /// The expression must resolve to a positive number.</summary>
        private ExpressionInfo _majorInterval;

        /// <summary>Represents the space between minor tick marks. 
        /// The expression must resolve to a positive number.</summary>
        private ExpressionInfo _minorInterval;

        /// <summary>Specifies /whether the axis is reversed.</summary>
        private bool _reverse;

        /// <summary>Specifies the location on the perpendicular axis to cross this axis.</summary>
        private ExpressionInfo _crossAt;

        /// <summary>Specifies whether to create alternate-color stripes between the axis labels.</summary>
        private bool _interlaced;

        /// <summary>Specifies if the category values are to be treated as scalar values.</summary>
        private bool _scalar;

        /// <summary>Defines the minimum value to be displayed on this axis.</summary>
        private ExpressionInfo _min;

        /// <summary>Defines the maximum value to be displayed on this axis.</summary>
        private ExpressionInfo _max;

        /// <summary>
        /// Specifies whether to use a logarithmic scale.
        /// </summary>
        private bool _logScale;

        /// <summary>
        /// Specifies whether to use a logarithmic scale.
        /// </summary>
        public bool LogScale
        {
            get { return _logScale; }
            set { _logScale = value; }
        }

        /// <summary>
        /// Specifies the chart axis location relative to the chart content.
        /// </summary>
        public AxisLocation Location { get; set; }

        /// <summary>
        /// Specifies the text orientation for chart labels along the axis.
        /// </summary>
        public AxisLabelOrientation LabelsTextOrientation { get; set; }

        private ExpressionInfo _endCap;
        /// <summary>
        /// Specifies whether to create line end cap on the axis.
        /// </summary>
        public ExpressionInfo EndCap
        {
            get { return _endCap; }
            set { _endCap = value; }
        }

        /// <summary>
        /// Starts with empty interval, cross and range expressions, an 8pt font, a thin dark-gray
        /// solid border, an end cap of "None" and a zero offset. Min and others start as
        /// empty-string expressions rather than null, so Validate can pass them straight to the
        /// expression check.
        /// </summary>
        public Axis()
        {
            _majorInterval = ExpressionInfo.EmptyString;
            _minorInterval = ExpressionInfo.EmptyString;
            _crossAt = ExpressionInfo.EmptyString;
            _min = ExpressionInfo.EmptyString;
            _max = ExpressionInfo.EmptyString;
            _style = new Style();
            // These defaults are set on the Style created just above; assigning a new Style later
            // drops them.
            _style.FontSize = ExpressionInfo.Parse("8pt");
            _style.BorderColor.Default = ExpressionInfo.Parse("DarkGray");
            _style.BorderStyle.Default = ExpressionInfo.Parse("Solid");
            _style.BorderWidth.Default = ExpressionInfo.Parse("0.25pt");
            _endCap = ExpressionInfo.FromString("None");
            // Goes through the Offset setter, so the default also has to pass its 0 to 160in range
            // check.
            Offset = DefaultOffset;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the axis is visible.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// Gets or sets a string defining the name of this axis.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the appearance style of the axis.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Gets or sets the report item title.
        /// </summary>
        public ChartAxisTitle Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to provide some extra space between 
        /// the chart labels and alows the labels to be trimmed.
        /// </summary>
        public bool Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ticks are shown for the major intervals.
        /// </summary>
        public TickMark MajorTickMarks
        {
            get { return _majorTickMarks; }
            set
            {
                // An enum value outside the TickMark members is rejected here, before the field
                // changes.
                ReportValidator.ValidateEnum(value, typeof(TickMark));
                _majorTickMarks = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ticks are shown for thtminor intervals.
        /// </summary>
        public TickMark MinorTickMarks
        {
            get { return _minorTickMarks; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(TickMark));
                _minorTickMarks = value;
            }
        }

        /// <summary>
        /// Gets or sets the major gridlines properties at this axis.
        /// </summary>
        public GridLines MajorGridLines
        {
            get { return _majorGridLines; }
            set { _majorGridLines = value; }
        }

        /// <summary>
        /// Gets or sets the minor gridlines properties at this axis.
        /// </summary>
        public GridLines MinorGridLines
        {
            get { return _minorGridLines; }
            set { _minorGridLines = value; }
        }

        /// <summary>
        /// Gets or sets an expression to define the space between major tick 
        /// marks. If the axis label is in number format, the expression must 
        /// evaluate to a positive number; if the axis label is in date format,
        /// it must evaluate to a string that resolves to "Years", "Months", "Days", "Hours",
        /// "Minutes", or "Seconds".
        /// </summary>
        public ExpressionInfo MajorInterval
        {
            get { return _majorInterval; }
            set
            {
                // The bounds span the whole double range, so this call rejects only values it
                // cannot read as a number; it does not enforce that the interval is positive.
                ReportValidator.ValidateDouble(value, double.MinValue, double.MaxValue);
                _majorInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets an expression to define the space between minor tick marks.
        /// If the axis label is in number format, the expression must evaluate 
        /// to a positive number; if the axis label is in date format, it must 
        /// evaluate to a string that resolves to "Years", "Months", "Days", "Hours",
        /// "Minutes" or "Seconds".
        /// </summary>
        public ExpressionInfo MinorInterval
        {
            get { return _minorInterval; }
            set
            {
                ReportValidator.ValidateDouble(value, double.MinValue, double.MaxValue);
                _minorInterval = value;
            }
        }

        /// <summary>
        /// Define the distance between this axis and the opposite axis.
        /// </summary>
        public Length Offset
        {
            get { return _offset; }
            set
            {
                // Accepted range is 0 to 160 inches inclusive; a negative offset is rejected
                // before the field is updated.
                ReportValidator.ValidateLength(value, Length.Zero, new Length("160in"));
                _offset = value;
            }
        }

        /// <summary>
        /// Recomputed on each read, so it always returns zero.
        /// </summary>
        public Length DefaultOffset
        {
            get
            {
                return Length.Zero;
            }
        }
        private Length _offset;

        /// <summary>
        ///  Gets or sets a value indicating whether the axis 
        /// is reversed.
        /// </summary>
        public bool Reverse
        {
            get { return _reverse; }
            set { _reverse = value; }
        }

        /// <summary>
        /// Gets or sets an expression whose value indicates the 
        /// position of the perpendicular axis that the axis is 
        /// to cross.
        /// </summary>
        public ExpressionInfo CrossAt
        {
            get { return _crossAt; }
            set
            {
                ReportValidator.ValidateDouble(value, double.MinValue, double.MaxValue);
                _crossAt = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use alterante 
        /// color stripes between ticks on the axis.
        /// </summary>
        public bool Interlaced
        {
            get { return _interlaced; }
            set { _interlaced = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether categories on
        /// the axis are treated as scalar values.
        /// </summary>
        public bool Scalar
        {
            get { return _scalar; }
            set { _scalar = value; }
        }

        /// <summary>
        /// Gets or sets an expression whose value contains the minimum 
        /// value to be displayed on this axis.
        /// </summary>
        public ExpressionInfo Min
        {
            get { return _min; }
            set
            {
                ReportValidator.ValidateDouble(value, double.MinValue, double.MaxValue);
                _min = value;
            }
        }

        /// <summary>
        /// Gets or sets an expression whose value contains the maximum 
        /// value to be displayed on this axis.
        /// </summary>
        public ExpressionInfo Max
        {
            get { return _max; }
            set
            {
                ReportValidator.ValidateDouble(value, double.MinValue, double.MaxValue);
                _max = value;
            }
        }
        
        /// <summary>
        /// Performs validation of this object model.
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            // A null context fails at once rather than producing a partial list.
            if (context == null)
                throw new ArgumentNullException("context");

            System.Collections.ArrayList list = new System.Collections.ArrayList();

            // Child objects are checked only when set, so a property set to null adds no entries
            // instead of throwing.
            if (Style != null)
                list.AddRange(Style.Validate(context));
            if (MinorGridLines != null)
                list.AddRange(MinorGridLines.Validate(context));
            if (MajorGridLines != null)
                list.AddRange(MajorGridLines.Validate(context));
            if (Title != null)
                list.AddRange(Title.Validate(context));

            // Each expression is checked against the same message key; the object array gives the
            // owner type, property name and value used in that message.
            ReportComponentValidation.AddExpressionWarning(_majorInterval, list, context, "InvalidUnnamedElementExpression", new object[] { "Axis", "MajorInterval", _majorInterval }, this);
            ReportComponentValidation.AddExpressionWarning(_minorInterval, list, context, "InvalidUnnamedElementExpression", new object[] { "Axis", "MinorInterval", _minorInterval }, this);
            ReportComponentValidation.AddExpressionWarning(_crossAt, list, context, "InvalidUnnamedElementExpression", new object[] { "Axis", "CrossAt", _crossAt }, this);
            ReportComponentValidation.AddExpressionWarning(_min, list, context, "InvalidUnnamedElementExpression", new object[] { "Axis", "Min", _min }, this);
            ReportComponentValidation.AddExpressionWarning(_max, list, context, "InvalidUnnamedElementExpression", new object[] { "Axis", "Max", _max }, this);
            ReportComponentValidation.AddExpressionWarning(_endCap, list, context, "InvalidUnnamedElementExpression", new object[] { "Axis", "EndCap", _endCap }, this);

            // The typed ToArray copies the untyped list into a ValidationEntry array; an entry of
            // any other type would make this copy fail.
            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }

        /// <summary>
        /// ReferenceLine is not part of Validate above, so its style is not checked along with the
        /// axis.
        /// </summary>
        public ReferenceLine ReferenceLine
        {
            get { return _referenceLine; }
            set { _referenceLine = value; }
        }

        private ReferenceLine _referenceLine = new ReferenceLine();
    }
}
