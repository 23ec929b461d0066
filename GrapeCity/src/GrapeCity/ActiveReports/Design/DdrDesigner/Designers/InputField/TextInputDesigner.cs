/*
 * Acts as the design-time designer for a text input field report item and exposes its settings as
 * properties. Multiline, Password, MaxLength, SpellCheck and Value are all kept as string custom
 * properties on ReportItem and parsed back with defaults when read. Initialize attaches a
 * TextGlyph to the behavior service's default adorner. GetValue and SetValue give the shared base
 * class a text view of Value and a way to write it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	[ToolboxItem(false), ControlName("InputField"), Guid("21E487A7-0F8E-4E84-B4B5-CB7E590A40CF")]
	internal class TextInputDesigner : BaseTextInputFieldDesigner
	{
		/// <summary>
		/// StyleProperties returns this same array instance for every designer, so it has to be
		/// treated as read-only.
		/// </summary>
		private static readonly Styles[] StylesArray = { Styles.BackgroundColor, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Font, Styles.Format, Styles.TextAlign, Styles.Color };

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			_controlGlyph = new TextGlyph(BehaviorService, this);
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			// Repaints after the glyph is added so the new adorner shows at once.
			BehaviorService.Invalidate();
		}

		[ShadowProperty("PropertyInputMultiline", "PropertyInputMultilineDescription"), DefaultValue(false), LocalizedCategory("ExportedPdf")]
		public bool Multiline
		{
			get { return ReportItem.GetCustomPropertyAsBoolean("Multiline", false); }
			// Stored as the bool's text ("True" or "False"). When the property is absent, reading
			// falls back to false.
			set { ReportItem.SetCustomProperty("Multiline", value.ToString()); }
		}

		[ShadowProperty("PropertyInputPassword", "PropertyInputPasswordDescription"), DefaultValue(false), LocalizedCategory("ExportedPdf")]
		public bool Password
		{
			get { return ReportItem.GetCustomPropertyAsBoolean("Password", false); }
			set { ReportItem.SetCustomProperty("Password", value.ToString()); }
		}

		[ShadowProperty("PropertyInputValue", "PropertyInputValueDescription"),
		 Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
		 TypeConverter(typeof(VariantExpressionInfoConverter)), Category("Data")]
		public ExpressionInfo Value
		{
			// The stored string becomes an ExpressionInfo through that type's explicit cast.
			get { return (ExpressionInfo)ReportItem.GetCustomPropertyAsString("Value"); }
			set { ReportItem.SetCustomProperty("Value", value); }
		}

		[ShadowProperty("PropertyInputMaxLength", "PropertyInputMaxLengthDescription"), TypeConverter(typeof(MaxLengthConverter))]
		[DefaultValue(0), LocalizedCategory("ExportedPdf")]
		public int MaxLength
		{
			get { return ReportItem.GetCustomPropertyAsInteger("MaxLength", 0); }
			// Stored as decimal text, for example 50 becomes "50". A missing value reads as 0.
			set { ReportItem.SetCustomProperty("MaxLength", value.ToString()); }
		}

		[ShadowProperty("PropertyInputSpellCheck", "PropertyInputSpellCheckDescription"), DefaultValue(false), LocalizedCategory("ExportedPdf")]
		public bool SpellCheck
		{
			get { return ReportItem.GetCustomPropertyAsBoolean("SpellCheck", false); }
			set { ReportItem.SetCustomProperty("SpellCheck", value.ToString()); }
		}

		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		public override string GetValue()
		{
			// An empty expression gives an empty string rather than the expression's own text.
			return ReportDesignHelpers.IsEmptyExpression(Value) ? string.Empty : Value.ToString();
		}

		public override void SetValue(ExpressionInfo value)
		{
			// Routes the write through SetShadowProperty by name instead of setting the custom
			// property directly.
			SetShadowProperty("Value", value);
		}
	}
}
