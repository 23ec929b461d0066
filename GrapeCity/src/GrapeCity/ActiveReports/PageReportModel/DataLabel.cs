using System;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The DataLabel report item defines the appearance of a data label on a chart's
    /// series.
    /// </summary>
    [Serializable]
    public sealed class DataLabel : IValidateable
    {
        /// <summary>
        /// Specifies whether data labels for the data point is described by an expression.
        /// </summary>
        private bool _visible;

        /// <summary>
        /// Defines the appearance of the data point position on the chart series
        /// </summary>
        private Position _position;

        /// <summary>
        /// Defines the appearance of the data point position on the chart series.
        /// </summary>
        private Style _style = new Style();

        /// <summary>
        /// Defines the appearance of the data point value on the chart series.
        /// </summary>
        private ExpressionInfo _value = ExpressionInfo.EmptyString;

        /// <summary>
        /// Defines the appearance of the data point rotation on the chart series.
        /// </summary>
        private int? _rotation;

        public DataLabel()
        {
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// Describes the style of the chart data label.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Gets or sets an expression whose value supplies text for this data label.
        /// </summary>
        public ExpressionInfo Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Get or set a value indicating the position of the data label relative to the data point
        /// that it annotates.
        /// </summary>
        public Position Position
        {
            get { return _position; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(Position));
                _position = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of degrees that a data label is rotated.
        /// </summary>
        public int? Rotation
        {
            get { return _rotation; }
            set
            {
                // Rotation must be within -90 to 90 degrees inclusive.
                ReportValidator.ValidateInteger(value, -90, 90);
                _rotation = value;
            }
        }

        #region IValidationControl Members
        /// <summary>
        /// Performs validation of <see cref="DataLabel"/> object model. 
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            ArrayList list = new ArrayList();
            // Uses Value.Expression in the message, so a null Value throws here, unlike the
            // null-guarded Style below.
            ReportComponentValidation.AddExpressionWarning(Value, list, context, "InvalidUnnamedElementExpression", new object[] { "DataLabel", "Value", Value.Expression }, this);
            if (Style != null)
                list.AddRange(Style.Validate(context));
            return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
        }
        #endregion IValidationControl Members
    }
}
