/*
 * Implements a text input item whose Value is an expression evaluated from its custom properties
 * and offered in two forms. DataElementValue gives the raw result's ToString, while ContentValue
 * passes it through ValueAsString, which applies the item's style formatting. The remaining
 * settings are plain typed custom properties that fall back to false or 0.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Attributes;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Processing.DataRegions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using PageReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class TextInputField : InputReportItem,
											  IInputTextField
	{
		public TextInputField(
			IReportItemProgram<PageReportItem> program,
			IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
		}

		public object Value
		{
			get { return EvaluateCustomProperty(PropertyNames.Value, ExpressionInfo.EmptyString); }
		}

		public string ContentValue
		{
			// Reading Value evaluates the expression again, so each access costs a fresh
			// evaluation.
			get { return ValueAsString(Value); }
		}

		public bool Multiline
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsBoolean(customReportItem, PropertyNames.Multiline, false); }
		}

		public bool Password
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsBoolean(customReportItem, PropertyNames.Password, false); }
		}

		public bool SpellCheck
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsBoolean(customReportItem, PropertyNames.SpellCheck, false); }
		}

		public int MaxLength
		{
			get { return CustomReportItemExtension.GetCustomPropertyAsInteger(customReportItem, PropertyNames.MaxLength, 0); }
		}

		public override string DataElementValue
		{
			get { return Value?.ToString(); }
		}

		/// <summary>
		/// The checks run in order. Null or DBNull becomes an empty string. An evaluation error
		/// becomes localized message text, or an empty string if the service or the text is
		/// missing. Strings pass through unformatted. Other values go to the extended style, which
		/// formats them when it needs formatting and otherwise uses ToString; with a plain style,
		/// the formatting service formats them.
		/// </summary>
		private string ValueAsString(object value)
		{
			if (value == null || value is DBNull)
				return string.Empty;
			if (value is VariantError)
				return ((ILocalizedTextService)GetService(typeof(ILocalizedTextService)))?.GetLocalizedText("ExpressionEvaluationErrorMessage") ?? "";
			if (value is string str)
				return str;
			var style = Style;
			if (style is IStyleExtended styleX)
			{
				if (!styleX.NeedsFormatting)
					return value.ToString();
				return FormatHelper.ApplyFormat(value, styleX.Format, styleX.Culture);
			}
			return FormattingService.Format(value, style);
		}

		private IFormattingService FormattingService => (IFormattingService)GetService(typeof(IFormattingService));
	}
}
