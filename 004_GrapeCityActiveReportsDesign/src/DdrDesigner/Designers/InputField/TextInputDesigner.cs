/*
 * Draws and edits single text input fields on the report design surface. TextGlyph paints a field
 * in layers: a background fill, the field's Value text laid out with the style's padding,
 * alignment and font, then the selection frame, the borders and the field-selector button.
 * TextInputDesigner creates that glyph during Initialize and adds it to the behavior service's
 * default adorner. The designer keeps the field's settings as custom properties on the report
 * item. The glyph reads the text it draws back through the designer's "Value" shadow property,
 * which SetValue writes.
 */
using System.Drawing.Design;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using Font = GrapeCity.ActiveReports.Drawing.Font;
using ComponentAlignment = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.ComponentAlignment;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Drawing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// Glyph that paints a text input field and routes interaction to a TextBehavior bound to the
	/// same designer.
	/// </summary>
	internal class TextGlyph : FieldSelectorGlyph
	{
		public TextGlyph(BehaviorService behaviorService, BaseInputFieldDesigner reportComponentDesigner) : base(behaviorService, reportComponentDesigner)
		{
			Behavior = new TextBehavior(reportComponentDesigner);
			// The drawing factory is built once per glyph from the configuration read here, so
			// line-breaking and hinting settings changed later do not reach a glyph that already
			// exists.
			var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
			_drawingFactory = new DesignTextRenderer.GcDrawingFactory(reportComponentDesigner.FontsFactory, reportComponentDesigner.MetricsProvider, configurationManager.GetLineBreaking(), configurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.Off);
		}

		private readonly DesignTextRenderer.GcDrawingFactory _drawingFactory;

		private BaseInputFieldDesigner ComponentDesigner => base.ComponentDesigner as BaseInputFieldDesigner;
		public override Guid UIContext
		{
			get
			{
				// A bound control whose parent has a glyph takes the parent's UI context, so its
				// commands follow the container; otherwise the input-field text context is used.
				if (ControlIsBound && ComponentDesigner != null)
				{
					var parent = ComponentDesigner.Parent;
					if (parent?.ControlGlyph != null)
						return parent.ControlGlyph.UIContext;
				}
				return CommandGroupIds.InputFieldTextUIContext;
			}
		}

		/// <summary>
		/// Paints the glyph.
		/// </summary>
		public override void Paint(PaintEventArgs pe)
		{
			// The state is restored right after the content is drawn, so clipping or transforms
			// set while rendering text do not affect the selection and borders; the finally block
			// restores it again if anything throws.
			var graphicsState = pe.Graphics.Save();
			try
			{
				// When only the selection needs repainting, the background and text are not drawn
				// again.
				if (!PaintSelectionOnly(pe))
				{
					RenderGlyph(pe.Graphics, ComponentDesigner.Style);
					pe.Graphics.Restore(graphicsState);
				}

				RenderSelectionAndBorders(pe);

				// Draw the Field Selector button image
				if ((ComponentDesigner as IFieldSelectorDesigner).ShowFieldSelector)
					pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);

				// Only designers that own a text editor go on; a focused editor is invalidated so
				// it is redrawn over the glyph just painted.
				if (ComponentDesigner is not ITextEditorDesigner textEditorDesigner)
					return;

				if (textEditorDesigner.TextEditor.Focused)
					textEditorDesigner.TextEditor.InvalidateEditor();
			}
			finally
			{
				pe.Graphics.Restore(graphicsState);
			}
		}

		/// <summary>
		/// Fills ClipBounds with the designer's back color unless the field is transparent, then
		/// draws the Value text; an empty expression, or text that shortens to nothing, leaves just
		/// the background.
		/// </summary>
		private void RenderGlyph(Graphics graphics, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style)
		{
			if (!ComponentDesigner.IsTransparent)
			{
				var brush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
				graphics.FillRectangle(brush, ClipBounds);
			}
			var text = ComponentDesigner.GetShadowProperty("Value")?.ToString() ?? string.Empty;
			// An expression that counts as empty is shown as blank rather than as its raw text.
			text = DesignerUtilities.IsEmptyExpression((ExpressionInfo)text) ? string.Empty : text;
			var txt = DesignerUtilities.ShortenDisplayText(text);

			if (string.IsNullOrEmpty(txt))
				return;

			// scale the padding and draw the string
			var conversionService = ComponentDesigner.ConversionService;
			// Each padding value is converted from the style's length to twips, then to display
			// units, before it reaches the text layout.
			var paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			var paddingTop = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			var paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			var paddingBottom = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			RenderText(graphics, style, txt, paddingLeft, paddingTop, paddingRight, paddingBottom);
		}

		private void RenderText(
			Graphics graphics,
			GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style,
			string text,
			float paddingLeft,
			float paddingTop,
			float paddingRight,
			float paddingBottom)
		{
			// The layout box is the report item's own width and height in display units, while the
			// text is drawn into the glyph's Bounds; vertical alignment is always Middle and text
			// always word-wraps.
			var textSettings = new TextSettings
			{
				Height = ComponentDesigner.ConversionService.VerticalLengthToFloatDisplayUnits(((GrapeCity.ActiveReports.PageReportModel.ReportItem)ComponentDesigner.ReportItem).Height),
				Width = ComponentDesigner.ConversionService.HorizontalLengthToFloatDisplayUnits(((GrapeCity.ActiveReports.PageReportModel.ReportItem)ComponentDesigner.ReportItem).Width),
				ForeColor = style.Color.ToColor(),
				FontInfo = DesignerUtilities.CreateFontFrodalteVikStyles(ComponentDesigner),
				HorizontalAlignment = (ComponentAlignment)Enum.Parse(typeof(ComponentAlignment),
					style.TextAlign, true),
				VerticalAlignment = ComponentVerticalAlignment.Middle,
				PaddingBottom = paddingBottom,
				PaddingLeft = paddingLeft,
				PaddingRight = paddingRight,
				PaddingTop = paddingTop,
				WrapMode = WrapMode.WordWrap,
				Justify = GetTextJustify(style.TextJustify)
			};
			DesignTextRenderer.RenderText(graphics, Bounds, textSettings, text, _drawingFactory);
		}

		/// <summary>
		/// Maps "Distribute" and "DistributeAllLines" to their values; any other string, including
		/// null, gives Auto.
		/// </summary>
		private static TextJustify GetTextJustify(string justify)
		{
			return justify switch
			{
				"Distribute" => TextJustify.Distribute,
				"DistributeAllLines" => TextJustify.DistributeAllLines,
				_ => TextJustify.Auto
			};
		}
	}

	/// <summary>
	/// Hidden from the toolbox; the fixed Guid identifies this designer type.
	/// </summary>
	[
		ToolboxItem(false),
		LocalizedDisplayNameAttribute2("InputField"),
		System.Runtime.InteropServices.Guid("21E487A7-0F8E-4E84-B4B5-CB7E590A40CF"),
	]
	internal class TextInputDesigner : BaseTextInputFieldDesigner
	{
		/// <summary>
		/// The base class is initialized first because the glyph reads this designer's services and
		/// state; invalidating afterwards makes the new glyph paint at once.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			_controlGlyph = new TextGlyph(BehaviorService, this);
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			BehaviorService.Invalidate();
		}

		[
			ShadowProperty(nameof(Strings.PropertyInputMultiline), nameof(Strings.PropertyInputMultilineDescription)),
			DefaultValue(false),
			LocalizedCategory("ExportedPdf")
		]
		public bool Multiline
		{
			// Stored as text on the report item: the setter writes "True" or "False", and the
			// getter returns false when the property is absent.
			get => ReportItem.GetCustomPropertyAsBoolean(nameof(Multiline), false);
			set => ReportItem.SetCustomProperty(nameof(Multiline), value.ToString());
		}

		[
			ShadowProperty(nameof(Strings.PropertyInputPassword), nameof(Strings.PropertyInputPasswordDescription)),
			DefaultValue(false),
			LocalizedCategory("ExportedPdf")
		]
		public bool Password
		{
			get => ReportItem.GetCustomPropertyAsBoolean(nameof(Password), false);
			set => ReportItem.SetCustomProperty(nameof(Password), value.ToString());
		}

		[
			ShadowProperty(nameof(Strings.PropertyInputValue), nameof(Strings.PropertyInputValueDescription)),
			Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(VariantExpressionInfoConverter)),
			Category("Data"),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public ExpressionInfo Value
		{
			// The raw string is cast to ExpressionInfo, so Value reflects exactly what was stored
			// under "Value".
			get => (ExpressionInfo)ReportItem.GetCustomPropertyAsString(nameof(Value));
			set => ReportItem.SetCustomProperty(nameof(Value), value);
		}

		[
			ShadowProperty(nameof(Strings.PropertyInputMaxLength), nameof(Strings.PropertyInputMaxLengthDescription)),
			TypeConverter(typeof(MaxLengthConverter)),
			DefaultValue(0),
			LocalizedCategory("ExportedPdf")
		]
		public int MaxLength
		{
			// Defaults to 0 when unset; the setter stores the number as a decimal string.
			get => ReportItem.GetCustomPropertyAsInteger(nameof(MaxLength), 0);
			set => ReportItem.SetCustomProperty(nameof(MaxLength), value.ToString());
		}

		[
			ShadowProperty(nameof(Strings.PropertyInputSpellCheck), nameof(Strings.PropertyInputSpellCheckDescription)),
			DefaultValue(false),
			LocalizedCategory("ExportedPdf")
		]
		public bool SpellCheck
		{
			get => ReportItem.GetCustomPropertyAsBoolean(nameof(SpellCheck), false);
			set => ReportItem.SetCustomProperty(nameof(SpellCheck), value.ToString());
		}

		public override string GetValue()
		{
			// Returns an empty string instead of an empty expression's text, which matches what
			// the glyph draws.
			return !DesignerUtilities.IsEmptyExpression(Value) ? Value.ToString() : string.Empty;
		}

		/// <summary>
		/// Style properties this designer exposes; StyleProperties returns this same static array
		/// for every instance.
		/// </summary>
		private static readonly Styles[] StylesArray = {
			Styles.BackgroundColor,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth,
			Styles.Font,
			Styles.Format,
			Styles.TextAlign,
			Styles.Color
		};

		public override Styles[] StyleProperties => StylesArray;

		public override void SetValue(ExpressionInfo value)
		{
			// Writes through the shadow property, which is also where the glyph reads the text it
			// draws.
			SetShadowProperty("Value", value);
		}
	}
}
