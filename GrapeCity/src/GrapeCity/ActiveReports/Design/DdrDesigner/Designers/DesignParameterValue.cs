/*
 * Editable wrapper for one parameter value's label and value expressions, shown in a property grid
 * with expression converters and an expression editor, and turned back into a ParameterValue by an
 * explicit cast. The parameterless constructor leaves both expressions null.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignParameterValue
	{
		private ExpressionInfo _label;
		private ExpressionInfo _value;

		public DesignParameterValue()
		{
		}

		public DesignParameterValue(ParameterValue parameterValue)
		{
			_label = parameterValue.Label;
			_value = parameterValue.Value;
		}

		/// <summary>
		/// Label uses a string expression converter while Value uses a variant one.
		/// </summary>
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Label
		{
			get => _label;
			set => _label = value;
		}

		[TypeConverter(typeof(VariantExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value
		{
			get => _value;
			set => _value = value;
		}

		/// <summary>
		/// Builds a new ParameterValue that receives the same two expression references.
		/// </summary>
		public static explicit operator ParameterValue(DesignParameterValue designParameterValue)
		{
			var parameterValue = new ParameterValue();
			parameterValue.Label = designParameterValue.Label;
			parameterValue.Value = designParameterValue.Value;
			return parameterValue;
		}
	}
}
