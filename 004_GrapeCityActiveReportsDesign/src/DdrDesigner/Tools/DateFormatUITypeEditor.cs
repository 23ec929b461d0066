using System;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// DateFormatUITypeEditor class allows the user to set the format of format source values.
	/// The only source of values that supports <seealso cref="FormatUITypeEditor"/> is Date.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DateFormatUITypeEditor : FormatUITypeEditor
	{
		/// <summary>
		/// Constructor : sets internal dateonly to true.
		/// </summary>
		public DateFormatUITypeEditor() : base(true)
		{

		}

		/// <summary>
		/// Edits a given item in the Format drop-down.
		/// </summary>
		/// <param name="context"><see cref="ITypeDescriptorContext"/></param>
		/// <param name="provider">IServiceProvider</param>
		/// <param name="value">Format item.</param>
		/// <returns>The edited format.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Null and non-expression values are wrapped as constant expressions, so the base
			// editor receives an ExpressionInfo.
			object item = value == null ? new ConstantExpressionInfo(string.Empty) : value is ExpressionInfo ? value : new ConstantExpressionInfo(value.ToString());
			object edited = base.EditValue(context, provider, item);

			if (edited != null && !(edited is string))
			{
				// A constant result is evaluated back to its plain value; any other result is
				// turned into its string.
				return edited is ExpressionInfo && ((ExpressionInfo)edited).IsConstant ? ((ExpressionInfo)edited).EvalConst() : edited.ToString();
			}

			// A null result becomes an empty string, so this editor never returns null.
			return edited == null ? string.Empty : edited;
		}
	}
}
