/*
 * Wraps a report parameter value so that the property grid can edit it. Label is edited as a
 * string expression and Value as a variant expression, each through the expression editor. The
 * explicit conversion builds a new ParameterValue from the current label and value.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class DesignParameterValue
    {
        private ExpressionInfo _label;
        private ExpressionInfo _value;

        /// <summary>
        /// Leaves Label and Value null; the list's AddNewCore uses the other constructor, which
        /// supplies empty expressions.
        /// </summary>
        public DesignParameterValue()
        {
        }

        public DesignParameterValue(ParameterValue parameterValue)
        {
            _label = parameterValue.Label;
            _value = parameterValue.Value;
        }

        [TypeConverter(typeof(StringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Label
        {
            get
            { return _label; }
            set
            { _label = value; }
        }

        [TypeConverter(typeof(VariantExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Value
        {
            get
            { return _value; }
            set
            { _value = value; }
        }

        /// <summary>
        /// Builds a new model object each time, so edits made to it later do not reach this
        /// wrapper.
        /// </summary>
        public static explicit operator ParameterValue(DesignParameterValue designParameterValue)
        {
            return new ParameterValue { Label = designParameterValue.Label, Value = designParameterValue.Value };
        }
    }
}
