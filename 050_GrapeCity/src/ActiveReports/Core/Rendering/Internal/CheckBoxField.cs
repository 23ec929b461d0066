/*
 * Exposes a check-box input item of a page report. Its checked state is evaluated as an expression
 * from the item's custom properties, and its style is read as a plain custom property through the
 * definition cached by InputReportItem. It contributes no data element value.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Attributes;
using GrapeCity.ActiveReports.Rendering.Processing.DataRegions;
using GrapeCity.Enterprise.Data.Expressions;
using CustomReportItem = GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
using PageReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class CheckBoxField : InputReportItem,
											  IInputCheckBoxField,
											  IInputField
	{
		public CheckBoxField(
			IReportItemProgram<PageReportItem> program,
			IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
		}

		public bool Checked
		{
			// Evaluated again on each read, with the expression "false" passed as the default
			// expression.
			get { return EvaluateBooleanProperty(PropertyNames.Checked, (ExpressionInfo)"false"); }
		}

		public CheckStyle CheckStyle
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsEnum(customReportItem, PropertyNames.CheckStyle, CheckStyle.Check); }
		}

		public override string DataElementValue
		{
			get { return null; }
		}

		private bool EvaluateBooleanProperty(string name, ExpressionInfo defaultValue)
		{
			ExpressionInfo expression = CustomReportItemExtension.GetCustomPropertyAsExpression(ReportItemDefinition as CustomReportItem, name, defaultValue);
			return EvalServiceExtension.Evaluate(ExpressionEvaluator, expression, false);
		}
	}
}
