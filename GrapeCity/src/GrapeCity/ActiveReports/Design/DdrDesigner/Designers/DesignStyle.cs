/*
 * Exposes a report Style to rendering code as IStyle by evaluating each style expression when its
 * property is read. The constructor combines the item's style with the style-sheet entry named by
 * its StyleName, when a style-sheet service is given, and later reads go through
 * IExpressionEvaluatorService. Each evaluated property passes a fallback string used as its
 * default, for example "Arial" for FontFamily or "10pt" for FontSize. Auto-properties such as
 * Format, LineHeight and the background image members are not read from the Style; they keep
 * whatever a caller assigns.
 */
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using Convert = System.Convert;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class DesignStyle : IStyle, IUprightTextStyle
	{
		protected readonly Style Style;

		protected readonly IExpressionEvaluatorService Evaluator;

		/// <summary>
		/// Only the Default border members supply real fallbacks ("1pt", "None", "Black"); the
		/// per-side members below pass null as their default.
		/// </summary>
		public Length DefaultBorderWidth => Evaluator.Evaluate(Style.BorderWidth.Default, "1pt");

		public Length LeftBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Left, (string)null);

		public Length TopBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Top, (string)null);

		public Length RightBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Right, (string)null);

		public Length BottomBorderWidth => Evaluator.Evaluate<Length>(Style.BorderWidth.Bottom, (string)null);

		public string DefaultBorderStyle => Evaluator.Evaluate(Style.BorderStyle.Default, "None");

		public string LeftBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Left, null);

		public string TopBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Top, null);

		public string RightBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Right, null);

		public string BottomBorderStyle => Evaluator.Evaluate<string>(Style.BorderStyle.Bottom, null);

		/// <summary>
		/// BackgroundColor and BackgroundGradientEndColor fall back to an empty string, not to a
		/// named color.
		/// </summary>
		public string BackgroundColor => Evaluator.Evaluate(Style.BackgroundColor, "");

		/// <summary>
		/// Virtual so a derived style can give a different default border color.
		/// </summary>
		public virtual string DefaultBorderColor => Evaluator.Evaluate(Style.BorderColor.Default, "Black");

		public string LeftBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Left, null);

		public string TopBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Top, null);

		public string RightBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Right, null);

		public string BottomBorderColor => Evaluator.Evaluate<string>(Style.BorderColor.Bottom, null);

		public object BackgroundImageValue { get; set; }

		public ImageSource BackgroundImageSource { get; set; }

		public string BackgroundImageMimeType { get; set; }

		public string BackgroundRepeat { get; set; }

		public Length PaddingLeft
		{
			get
			{
				// The fallback is Length.Zero turned into its string form, because EvaluateLength
				// takes its default as a string.
				return Evaluator.EvaluateLength(Style.PaddingLeft, Length.Zero.ToString());
			}
			set
			{
			}
		}

		public Length PaddingTop
		{
			get
			{
				return Evaluator.EvaluateLength(Style.PaddingTop, Length.Zero.ToString());
			}
			set
			{
			}
		}

		public Length PaddingRight
		{
			get
			{
				return Evaluator.EvaluateLength(Style.PaddingRight, Length.Zero.ToString());
			}
			set
			{
			}
		}

		public Length PaddingBottom
		{
			get
			{
				return Evaluator.EvaluateLength(Style.PaddingBottom, Length.Zero.ToString());
			}
			set
			{
			}
		}

		public string WritingMode => Evaluator.Evaluate(Style.WritingMode, "lr-tb");

		public string UprightInVerticalText => Evaluator.Evaluate(Style.UprightInVerticalText, "None");

		public Stream BackgroundImage { get; set; }

		public string FontFamily => Evaluator.Evaluate(Style.FontFamily, "Arial");

		public Length FontSize => Evaluator.EvaluateLength(Style.FontSize, "10pt");

		public string FontStyle => Evaluator.Evaluate(Style.FontStyle, "Normal");

		public string TextDecoration => Evaluator.Evaluate(Style.TextDecoration, "None");

		public string FontWeight => Evaluator.Evaluate(Style.FontWeight, "Normal");

		public string Direction => Evaluator.Evaluate(Style.Direction, "LTR");

		public string WrapMode => Evaluator.Evaluate(Style.WrapMode, "WordWrap");

		public string Color => Evaluator.Evaluate(Style.Color, "Black");

		public string TextAlign => Evaluator.Evaluate(Style.TextAlign, "General");

		public string TextJustify => Evaluator.Evaluate(Style.TextJustify, "Auto");

		public string VerticalAlign => Evaluator.Evaluate(Style.VerticalAlign, "Top");

		/// <summary>
		/// Format, LineHeight, Calendar, NumeralLanguage, NumeralVariant and LineSpacing are plain
		/// stored values, not evaluated from Style.
		/// </summary>
		public string Format { get; set; }

		public Length LineHeight { get; set; }

		public string Language => Evaluator.Evaluate(Style.Language, string.Empty);

		public string BackgroundGradientType => Evaluator.Evaluate(Style.BackgroundGradientType, "None");

		public string BackgroundGradientEndColor => Evaluator.Evaluate(Style.BackgroundGradientEndColor, "");

		public string Calendar { get; set; }

		public string NumeralLanguage { get; set; }

		public int NumeralVariant { get; set; }

		public Length LineSpacing { get; set; }

		public Length CharacterSpacing => Evaluator.Evaluate(Style.CharacterSpacing, "0in");

		public Length ShadowOffset => Evaluator.Evaluate(Style.ShadowOffset, "0pt");

		/// <summary>
		/// The evaluated value goes through System.Convert, so a value it cannot convert makes
		/// Convert throw when the property is read. With nothing set, the fallbacks give false,
		/// 100, 0 and 0.
		/// </summary>
		public bool ShrinkToFit => Convert.ToBoolean(Evaluator.Evaluate(Style.ShrinkToFit, "False"));

		public int MinCondenseRate => Convert.ToInt32(Evaluator.Evaluate(Style.MinCondenseRate, "100"));

		public float Angle => Convert.ToSingle(Evaluator.Evaluate(Style.Angle, "0"));

		public int HeadingLevel => Convert.ToInt32(Evaluator.Evaluate(Style.HeadingLevel, "0"));

		public int MaxLevel => Convert.ToInt32(Evaluator.Evaluate(Style.MaxLevel, "0"));

		public string LeadingChar => Evaluator.Evaluate(Style.LeadingChar, "");

		/// <summary>
		/// The default label joins the document-map label and page number with Chr(9), a tab.
		/// </summary>
		public string LabelExpression => Evaluator.Evaluate(Style.LabelExpression, "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber");

		/// <summary>
		/// Inspects the raw LabelExpression through HasDocumentMapPageNumber instead of evaluating
		/// it.
		/// </summary>
		public bool DisplayPageNumber => Style.LabelExpression.HasDocumentMapPageNumber();

		/// <summary>
		/// When no indent is set, TextIndent falls back to "0.5in".
		/// </summary>
		public Length TextIndent => Evaluator.Evaluate(Style.TextIndent, "0.5in");

		public DesignStyle(Style style, IExpressionEvaluatorService evaluator)
			: this(style, null, evaluator)
		{
		}

		public DesignStyle(Style style, IStyleSheetService styleSheetService, IExpressionEvaluatorService evaluator)
		{
			// With no style-sheet service, null is passed to Style.Merge as the second style.
			Style style2 = ((styleSheetService != null) ? styleSheetService.GetStyle(style.StyleName) : null);
			Style = Style.Merge(style, style2);
			Evaluator = evaluator;
		}
	}
}
