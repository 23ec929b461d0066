/*
 * Compiles the value expression shared by text items, preferring a localized value when one
 * exists, and derives flags describing how that value must be evaluated. Characteristics marks
 * cumulative values, delayed content (page-level, delayed-content or document-map expressions) and
 * document map paths. AlwaysEvaluate is set for page-level, theme constant and document-map
 * expressions.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Program to build/retrieve/update/render <see cref="T:GrapeCity.ActiveReports.PageReportModel.ReportItem" /> of various types.
	/// </summary>
	/// <typeparam name="TItem"> Text item type. </typeparam>
	internal class TextItemProgram<TItem> : ReportItemProgram<TItem> where TItem : TextItem
	{
		/// <summary>
		/// Gets the value expression
		/// </summary>
		public readonly ExpressionInfo ValueExpression;

		public readonly EvalFunc<object> Value;

		public readonly Characteristics Characteristics;

		public readonly bool AlwaysEvaluate;

		/// <summary>
		/// Gets the custom CSS classes
		/// </summary>
		public readonly EvalFunc<string> CustomCSSClasses;

		/// <summary>
		/// Initializes a new instance of the program class
		/// </summary>
		/// <param name="services">The program services</param>
		/// <param name="item">The program item</param>
		/// <param name="dataContent">The program content</param>
		/// <param name="style">The style program</param>
		/// <param name="options">The rendering options</param>
		public TextItemProgram(IProgramLocalizationServices services, TItem item, Content dataContent, StyleProgram style = null, RenderingOptions options = null)
			: base(services, item, dataContent, style)
		{
			// A localized string replaces the item's own Value expression; a null result keeps
			// item.Value.
			string propertyValue = services.LocalizationService.GetPropertyValue(item, "Value");
			ValueExpression = ((propertyValue == null) ? item.Value : ExpressionInfo.FromString(propertyValue));
			string parentDataSetName = item.FindParentDataSetName();
			ExpressionInfo innerExpression = ValueExpression;
			// Errors become the generic message text only in GenericMessage mode; with null
			// options or any other mode the plain object converter is used, and the parent data
			// set name scopes the expression.
			Value = CompileExpression(innerExpression, (options != null && options.ErrorsRenderingMode == ErrorsRenderingMode.GenericMessage) ? ChangeValueTypeWithErrors(options.ErrorGenericMessage) : new Func<object, object>(ValueConverter.ConvertToObject), parentDataSetName);
			CustomCSSClasses = CompileExpression(item.CustomCSSClasses, string.Empty);
			bool flag = innerExpression.IsPageLevelExpression();
			// Page-level expressions count as delayed content, so they always set
			// HasDelayedContent.
			bool value = flag || innerExpression.IsDelayedContentExpression() || innerExpression.HasDocumentMapReferences();
			bool value2 = innerExpression.HasCumulativeExpressions();
			Characteristics = Characteristics.None;
			if (value2)
			{
				Characteristics |= Characteristics.IsCumulative;
			}
			if (value)
			{
				Characteristics |= Characteristics.HasDelayedContent;
			}
			AlwaysEvaluate = (flag || innerExpression.IsThemeConstantsExpression() || innerExpression.HasDocumentMapReferences());
			// HasDocumentMapPath needs AlwaysEvaluate too, so a document map path in an expression
			// with no page-level, theme or document-map reference leaves the flag unset.
			if (AlwaysEvaluate && ValueExpression.HasDocumentMapPath())
			{
				Characteristics |= Characteristics.HasDocumentMapPath;
			}
		}

		/// <summary>
		/// Null and DBNull map to null, a VariantError becomes errorMessage, and any other value
		/// passes through unchanged, so an error shows as text rather than as a placeholder image.
		/// </summary>
		public static Func<object, object> ChangeValueTypeWithErrors(string errorMessage)
		{
			return value =>
			{
				if (value == null || Equals(value, DBNull.Value))
				{
					return null;
				}
				if (value is VariantError)
				{
					value = errorMessage;
				}
				return value;
			};
		}
	}
}
