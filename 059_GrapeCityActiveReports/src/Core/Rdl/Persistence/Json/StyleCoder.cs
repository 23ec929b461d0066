/*
 * Builds one JSON coder for a report Style by composing a coder for each style property. Most
 * properties are expressions paired with an "Inherit" default, while borders and the background
 * image use nested object coders. Each border and the background image also gets a predicate that
 * tests whether the value counts as empty or default. All coders are static and built once, in
 * declaration order, so the helper coders must be declared above Instance.
 */
using System;
using System.Text.Json;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Json;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Json
{
	public static class StyleCoder
	{
		/// <summary>
		/// Shared by nearly every plain style expression, including the nested background image
		/// fields, with "Inherit" as the default value.
		/// </summary>
		private static readonly JsonCoder<ExpressionInfo> _inheritedStyleCoder = JsonCoders.Default(JsonReportCoders.Expression, ExpressionInfo.FromString("Inherit"));
		/// <summary>
		/// Used only by BorderDefaultCoder, so only the whole-element Border defaults its style to
		/// "None".
		/// </summary>
		private static readonly JsonCoder<ExpressionInfo> _borderStyleDefaultCoder = JsonCoders.Default(JsonReportCoders.Expression, ExpressionInfo.FromString("None"));
		private static readonly JsonCoder<ExpressionInfo> _borderWidthDefaultCoder = JsonCoders.Default(JsonReportCoders.Expression, (ExpressionInfo)"1pt");

		/// <summary>
		/// Coder for the whole-element Border, with defaults None, 1pt and Black. Each property's
		/// predicate is true for an empty string or an inherited value.
		/// </summary>
		private static readonly JsonCoder<Border> BorderDefaultCoder = new JsonObjectCoderBuilder<Border>()
			.Prop(x => x.Style, _borderStyleDefaultCoder, x => x.IsEmptyString || x.IsInheritedValue())
			.Prop(x => x.Width, _borderWidthDefaultCoder, x => x.IsEmptyString || x.IsInheritedValue())
			.Prop(x => x.Color, JsonCoders.Default(JsonReportCoders.Expression, (ExpressionInfo)"Black"), x => x.IsEmptyString || x.IsInheritedValue())
			.End();

		/// <summary>
		/// Coder for the four side borders. Unlike BorderDefaultCoder it uses ExpressionDefEmpty
		/// with no non-empty default, and it lists Color before Style and Width.
		/// </summary>
		private static readonly JsonCoder<Border> BorderCoder = new JsonObjectCoderBuilder<Border>()
			.Prop(x => x.Color, JsonReportCoders.ExpressionDefEmpty, x => x.IsEmptyString || x.IsInheritedValue())
			.Prop(x => x.Style, JsonReportCoders.ExpressionDefEmpty, x => x.IsEmptyString || x.IsInheritedValue())
			.Prop(x => x.Width, JsonReportCoders.ExpressionDefEmpty, x => x.IsEmptyString || x.IsInheritedValue())
			.End();



		/// <summary>
		/// True only when width, color and style are each inherited or null/empty. For example,
		/// Width "2pt" with the rest inherited gives false.
		/// </summary>
		private static bool IsBorderNullOrEmpty(Border propValue)
		{
		   return ((propValue.Width.IsInheritedValue() || propValue.Width.IsNullOrEmpty())
			   && (propValue.Color.IsInheritedValue() || propValue.Color.IsNullOrEmpty())
			   && (propValue.Style.IsInheritedValue() || propValue.Style.IsNullOrEmpty()));
		}

		/// <summary>
		/// All four parts must be inherited, including Source being ImageSource.Inherited. Unlike
		/// the border checks, an empty value does not count as default here.
		/// </summary>
		private static bool IsBackgroundImageDefault(BackgroundImage propValue)
		{
			 return (propValue.MIMEType.IsInheritedValue()
				 && propValue.Value.IsInheritedValue()
				 && propValue.Source == ImageSource.Inherited
				 && propValue.BackgroundRepeat.IsInheritedValue());
		}

		/// <summary>
		/// Matches a border equal to its own defaults: Width exactly "1pt" and Style exactly
		/// "None", while Color may be inherited, empty or "Black". For example, Width "1pt" with
		/// Style "Solid" gives false, and so does an inherited Width.
		/// </summary>
		private static bool IsDefaultBorderDefault(Border propValue)
		{
			return (propValue.Width == (ExpressionInfo)"1pt"
				&& (propValue.Color.IsInheritedValue() || propValue.Color.IsNullOrEmpty() || propValue.Color == (ExpressionInfo)"Black")
				&& (propValue.Style == (ExpressionInfo)"None"));
		}

		/// <summary>
		/// Border accepts either the all-empty test or the 1pt/None/Black default test, while each
		/// side border accepts only the empty test. BackgroundImage is coded as a nested object,
		/// and its Source uses an enum coder defaulting to ImageSource.Inherited.
		/// </summary>
		public static readonly JsonCoder<Style> Instance = new JsonObjectCoderBuilder<Style>()
					.Prop(x => x.BackgroundColor, _inheritedStyleCoder)
					.Prop(x => x.BackgroundGradientEndColor, _inheritedStyleCoder)
					.Prop(x => x.BackgroundGradientType, _inheritedStyleCoder)
					.Prop(x => x.BackgroundHatchType, _inheritedStyleCoder)
					.Sub(x => x.BackgroundImage, s => s
						.Prop(x => x.BackgroundRepeat, _inheritedStyleCoder)
						.Prop(x => x.MIMEType, _inheritedStyleCoder)
						.Prop(x => x.Source, JsonCoders.Default(JsonCoders.Enum<ImageSource>(), ImageSource.Inherited))
						.Prop(x => x.Value, _inheritedStyleCoder), IsBackgroundImageDefault)
					.Prop(x => x.Border, JsonCoders.Optional(BorderDefaultCoder), prop => IsBorderNullOrEmpty(prop) || IsDefaultBorderDefault(prop))
					.Prop(x => x.BottomBorder, JsonCoders.Optional(BorderCoder), IsBorderNullOrEmpty)
					.Prop(x => x.LeftBorder, JsonCoders.Optional(BorderCoder), IsBorderNullOrEmpty)
					.Prop(x => x.RightBorder, JsonCoders.Optional(BorderCoder), IsBorderNullOrEmpty)
					.Prop(x => x.TopBorder, JsonCoders.Optional(BorderCoder), IsBorderNullOrEmpty)
					.Prop(x => x.PaddingBottom, _inheritedStyleCoder)
					.Prop(x => x.PaddingLeft, _inheritedStyleCoder)
					.Prop(x => x.PaddingRight, _inheritedStyleCoder)
					.Prop(x => x.PaddingTop, _inheritedStyleCoder)
					.Prop(x => x.TextAlign, _inheritedStyleCoder)
					.Prop(x => x.TextDecoration, _inheritedStyleCoder)
					.Prop(x => x.TextIndent, _inheritedStyleCoder)
					.Prop(x => x.TextJustify, _inheritedStyleCoder)
					.Prop(x => x.VerticalAlign, _inheritedStyleCoder)
					.Prop(x => x.Angle, _inheritedStyleCoder)
					.Prop(x => x.Calendar, _inheritedStyleCoder)
					.Prop(x => x.CharacterSpacing, _inheritedStyleCoder)
					.Prop(x => x.Color, _inheritedStyleCoder)
					.Prop(x => x.Direction, _inheritedStyleCoder)
					.Prop(x => x.FontFamily, _inheritedStyleCoder)
					.Prop(x => x.FontSize, _inheritedStyleCoder)
					.Prop(x => x.FontStyle, _inheritedStyleCoder)
					.Prop(x => x.FontWeight, _inheritedStyleCoder)
					.Prop(x => x.Format, _inheritedStyleCoder)
					.Prop(x => x.HeadingLevel, _inheritedStyleCoder)
					.Prop(x => x.LabelExpression, _inheritedStyleCoder)
					.Prop(x => x.Language, _inheritedStyleCoder)
					.Prop(x => x.LeadingChar, _inheritedStyleCoder)
					.Prop(x => x.LineHeight, _inheritedStyleCoder)
					.Prop(x => x.LineSpacing, _inheritedStyleCoder)
					.Prop(x => x.MaxLevel, _inheritedStyleCoder)
					.Prop(x => x.MinCondenseRate, _inheritedStyleCoder)
					.Prop(x => x.NumeralLanguage, _inheritedStyleCoder)
					.Prop(x => x.NumberingStyle, _inheritedStyleCoder)
					.Prop(x => x.NumeralVariant, _inheritedStyleCoder)
					.Prop(x => x.ShadowOffset, _inheritedStyleCoder)
					.Prop(x => x.ShrinkToFit, _inheritedStyleCoder)
					.Prop(x => x.UnicodeBiDi, _inheritedStyleCoder)
					.Prop(x => x.UprightInVerticalText, _inheritedStyleCoder)
					.Prop(x => x.WrapMode, _inheritedStyleCoder)
					.Prop(x => x.WritingMode, _inheritedStyleCoder)
					.End();
	}
}
