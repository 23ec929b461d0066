using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Defines a reference line on a chart axis.
    /// </summary>
    [Serializable]
    public sealed class ReferenceLine : IValidateable
    {
        public ReferenceLine()
        {
            // Same look as the axis border but dotted, so reference lines stand apart from axis
            // lines.
            _style = new Style();
            _style.BorderColor.Default = ExpressionInfo.Parse("DarkGray");
            _style.BorderStyle.Default = ExpressionInfo.Parse("Dotted");
            _style.BorderWidth.Default = ExpressionInfo.Parse("0.25pt");
        }

        /// <summary>
        /// Set or set a value indicating the position where the reference line
        /// will be placed.
        /// </summary>
        public ExpressionInfo Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets or sets the Style in which gridlines are drawn.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Gets or sets the label to display for this reference line in the chart legend.
        /// </summary>
        public string LegendLabel
        {
            get { return _legendLabel; }
            set { _legendLabel = value; }
        }

        /// <summary>
        /// Performs validation of this object model.
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Value and LegendLabel are not checked; only Style can produce entries.
            var list = new List<ValidationEntry>();

            if (Style != null)
                list.AddRange(Style.Validate(context));

            return list.ToArray();
        }

        /// <summary>
        /// Gets or sets an expression whose value determines the position on an axis where a reference line will be placed.
        /// </summary>
        private ExpressionInfo _value = ExpressionInfo.EmptyString;

        /// <summary>
        /// Gets or sets the Style in which reference lines are drawn.
        /// </summary>
        private Style _style;

        /// <summary>
        /// Gets or sets the label to display for this reference line in the chart legend.
        /// </summary>
        private string _legendLabel = string.Empty;
    }
}
