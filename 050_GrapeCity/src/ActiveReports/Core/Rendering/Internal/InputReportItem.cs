/*
 * Serves as the base for page-report input fields built on custom report items. Each setting is
 * looked up on the item's custom properties by a key from PropertyNames, either as a typed value
 * or as an expression run through the item's evaluator. The typed getters read customReportItem,
 * which only the explicit IReportItem.Initialize fills in, so that call must come first.
 * EvaluateCustomProperty instead casts ReportItemDefinition on every call.
 */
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
	internal abstract class InputReportItem : GrapeCity.ActiveReports.Rendering.Components.ReportItem,
		ICustomReportItem,
		IInputFieldWithTabIndex
	{
		protected CustomReportItem customReportItem;
		private readonly string _dataElementValue;

		public InputReportItem(
			IReportItemProgram<PageReportItem> program,
			IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
		}

		void IReportItem.Initialize(
			IDataScope dataScope,
			IPropertyBag dataProps)
		{
			Initialize(dataScope, dataProps);
			// Cached after base initialization runs; if the definition is not a CustomReportItem,
			// the cast leaves this field null.
			customReportItem = ReportItemDefinition as CustomReportItem;
		}

		public CustomData CustomData
		{
			get { return null; }
		}

		public virtual string DataElementValue
		{
			get { return _dataElementValue; }
		}

		public string FieldName
		{
			// Evaluated as an expression, with the empty-string expression as the default, and the
			// result is then turned into text.
			get { return EvaluateCustomProperty(PropertyNames.FieldName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString).ToString(); }
		}

		public bool ReadOnly
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsBoolean(customReportItem, PropertyNames.Readonly, false); }
		}

		public bool Required
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsBoolean(customReportItem, PropertyNames.Required, false); }
		}

		public InputType Type
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsEnum(customReportItem, PropertyNames.InputType, InputType.Text); }
		}

		public int TabIndex
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsInteger(customReportItem, PropertyNames.TabIndex, 0); }
		}

		/// <summary>
		/// Shared by subclasses for settings that may hold expressions; it evaluates anew on each
		/// call and returns the result untyped.
		/// </summary>
		protected object EvaluateCustomProperty(string name, ExpressionInfo defaultValue)
		{
			ExpressionInfo expression = CustomReportItemExtension.GetCustomPropertyAsExpression(ReportItemDefinition as CustomReportItem, name, defaultValue);
			return ExpressionEvaluator.Evaluate(expression);
		}
	}
}
