/*
 * Turns a report input control into an interactive PDF form field placed on a page that has
 * already been rendered. AddInputToPage picks the page and FormFieldFactory builds a text, check
 * box or plain field. FillFieldWithData then copies the flags, gives the field a name not yet used
 * in the form and attaches one widget annotation. The widget's rectangle, border width and font
 * size are all mapped through the page graphics transform, so the result depends on the transform
 * that page holds at call time. The finished field is appended to the document's form field list,
 * which EnsureUniqeName also scans.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.AcroForms;
using GrapeCity.Documents.Pdf.Annotations;
using Field = GrapeCity.Documents.Pdf.AcroForms.Field;
using Border = GrapeCity.Documents.Pdf.Annotations.Border;
using BorderStyle = GrapeCity.Documents.Pdf.Annotations.BorderStyle;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	using Border = GrapeCity.Documents.Pdf.Annotations.Border;
	using BorderStyle = GrapeCity.Documents.Pdf.Annotations.BorderStyle;
	internal class FormFieldBuilder
	{
		/// <summary>
		/// Passed to Canvas.Converter.ToRect when the source area is converted; 72 is the number of
		/// points in an inch.
		/// </summary>
		private const int PointsPerInch = 72;

		private readonly GcPdfDocument _document;
		private readonly GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fonts;

		private static string GetSignatureFormText(CheckStyle checkStyle)
		{
			switch (checkStyle)
			{
				case CheckStyle.Circle:
					return "l";
				case CheckStyle.Cross:
					return "8";
				case CheckStyle.Diamond:
					return "u";
				case CheckStyle.Check:
					return "n";
				case CheckStyle.Square:
					return "H";
			}
			return null;
		}

		public FormFieldBuilder(GcPdfDocument document, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
		{
			_document = document;
			_fonts = fonts;
		}

		/// <summary>
		/// sourcePage is one-based, so page 1 reads Pages[0]. The field joins the form only after
		/// it is filled, so the name check compares it with earlier fields and not with itself.
		/// </summary>
		public Field AddInputToPage(int sourcePage, RectangleF sourceArea, IInputField inputField)
		{
			var page = _document.Pages[sourcePage - 1];

			var input = FormFieldFactory(inputField);
			FillFieldWithData(input, inputField, page, sourceArea);
			_document.AcroForm.Fields.Add(input);

			return input;
		}

		/// <summary>
		/// Text inputs get a TextField with value, password, multiline, spell check and maximum
		/// length; check boxes get a CheckBoxField with their checked state; any other input gets a
		/// base Field with no value.
		/// </summary>
		private Field FormFieldFactory(IInputField input)
		{
			switch (input)
			{
				case IInputTextField textInput:
				return new TextField
				{
					Value = textInput.ContentValue,
					Password = textInput.Password,
					Multiline = textInput.Multiline,
					SpellCheck = textInput.SpellCheck,
					MaxLen = textInput.MaxLength,
				};
				case IInputCheckBoxField checkInput:
					return new CheckBoxField { Value = checkInput.Checked };
			}
			return new Field();
		}

		private void FillFieldWithData(Field field, IInputField input, GrapeCity.Documents.Pdf.Page page, RectangleF sourceArea)
		{
			// A null or empty field name leaves the field unnamed and skips the uniqueness step.
			if (!string.IsNullOrEmpty(input.FieldName))
			{
				field.Name = EnsureUniqeName(input.FieldName);
			}

			field.Required = input.Required;
			field.ReadOnly = input.ReadOnly;

			var matrix = page.Graphics.Transform;
			var style = (IStyleExtended)input.Style;

			var border = BorderFactory(style);
			if (border != null)
			{
				// Border width scales by the horizontal factor M11: a 1 point border under an M11
				// of 2 becomes 2 points wide.
				border.Width = border.Width * matrix.M11;
			}

			var sourceRect = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter.ToRect(sourceArea, PointsPerInch);
			var transRect = TransformRectangle(sourceRect, matrix);

			// Inflating by half the width on each side adds one full width per dimension: a 100 by
			// 20 rectangle with a 2 point border becomes 102 by 22.
			if (border != null)
				transRect.Inflate(border.Width / 2f, border.Width / 2f);

			// Font size scales by the vertical factor M22: 10 points under an M22 of 1.5 gives 15.
			var sourceFontSize = style.FontSize.ToPoints() * matrix.M22;

			// Clearing first leaves the field with exactly one widget, the one built here.
			field.Widgets.Clear();
			field.Widgets.Add(CreateWidgetAnnotation(input, page, transRect, border, sourceFontSize));

			// A tooltip wins when present; otherwise the control's Name becomes the alternate
			// name.
			field.AlternateName = string.IsNullOrEmpty(input.ToolTip) ? input.Name : input.ToolTip;
		}

		/// <summary>
		/// Appends _2, _3 and so on until no form field has the name: with Total and Total_2
		/// present, Total returns Total_3. Each pass scans every field.
		/// </summary>
		private string EnsureUniqeName(string name)
		{
			var newName = name;
			var i = 2;
			while (_document.AcroForm.Fields.Any(f => f.Name == newName))
			{
				newName = name + "_" + (i++).ToString();
			}
			return newName;
		}

		private WidgetAnnotation CreateWidgetAnnotation(IInputField input, GrapeCity.Documents.Pdf.Page page, RectangleF location, Border border,
			float fontSize)
		{
			var style = (IStyleExtended)input.Style;

			var result = new WidgetAnnotation
			{
				Page = page,
				Rect = location,
				BackColor = style.BackgroundColor.ToColor(),
				Border = border
			};

			// This is the transformed size from the caller; FontInfo below takes the untransformed
			// style size, used only to look up the font.
			result.DefaultAppearance.FontSize = fontSize;
			result.DefaultAppearance.ForeColor = style.Color.ToColor();
			var finfo = new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle,
				style.FontWeight, style.TextDecoration);
			// If the factory returns no font, the default appearance keeps its existing font.
			var pdfFont = _fonts.GetFonts(finfo).FirstOrDefault();
			if (pdfFont != null)
				result.DefaultAppearance.Font = pdfFont;

			if (input is IInputTextField textInput)
			{
				result.Justification = GetJustification(style, textInput.Value);
			}
			else if (input is IInputCheckBoxField ckInput)
			{
				var caption = GetSignatureFormText(ckInput.CheckStyle);
				if (caption != null)
					result.ButtonAppearance.Caption = caption;
			}
			return result;
		}

		/// <summary>
		/// General right-aligns numbers, DateTime and TimeSpan values and left-aligns the rest: int
		/// 42 gives Right, a string gives Left. Unrecognized TextAlign values fall back to Left.
		/// </summary>
		private VariableTextJustification GetJustification(IStyle style, object val)
		{
			switch (style.TextAlign)
			{
				case "General":
					if (IsNumber(val) || IsDateTime(val))
					{
						return VariableTextJustification.Right;
					}
					return VariableTextJustification.Left;
				case "Left":
					return VariableTextJustification.Left;
				case "Center":
					return VariableTextJustification.Centered;
				case "Right":
					return VariableTextJustification.Right;
				default:
					return VariableTextJustification.Left;
			}
		}

		/// <summary>
		/// Returns null when the style maps to no border; callers check for null before scaling or
		/// inflating.
		/// </summary>
		private Border BorderFactory(IStyleExtended style)
		{
			var bStyle = BorderStyleConverter(style.DefaultBorderStyleValue);
			if (bStyle == BorderStyle.None)
				return null;

			return new Border
			{
				Color = style.DefaultBorderColor.ToColor(),
				Width = style.DefaultBorderWidth.ToPoints(),
				Style = bStyle
			};
		}

		/// <summary>
		/// Default and None both mean no border, and any value not listed also ends up as None.
		/// </summary>
		private BorderStyle BorderStyleConverter(BorderDrawingStyle borderStyle)
		{
			switch (borderStyle)
			{
				case BorderDrawingStyle.Default:
				case BorderDrawingStyle.None:
					return BorderStyle.None;
				case BorderDrawingStyle.Solid:
					return BorderStyle.Solid;
				case BorderDrawingStyle.Dashed:
					return BorderStyle.Dashed;
				case BorderDrawingStyle.Dotted:
					return BorderStyle.Dotted;
			}
			return BorderStyle.None;
		}

		private static bool IsNumber(object val)
		{
			if (val == null)
				return false;

			return (val is short || val is int || val is long || val is decimal || val is ushort || val is uint ||
					val is ulong || val is float || val is double);
		}

		private static bool IsDateTime(object val)
		{
			if (val == null)
				return false;

			return val is DateTime || val is TimeSpan;
		}

		/// <summary>
		/// Only the top-left and bottom-right corners are mapped, and the rectangle is rebuilt from
		/// them. With a scale of 2 and an offset of 10, a rectangle at 5,5 sized 20 by 10 maps to
		/// 20,20 sized 40 by 20.
		/// </summary>
		private static RectangleF TransformRectangle(RectangleF rect, Matrix3x2 matrix)
		{
			var pts = new[]
			{
				rect.Location,
				new PointF(rect.X + rect.Width, rect.Y + rect.Height)
			};
			matrix.TransformPoints(pts);
			var pt1 = pts[0];
			var pt2 = pts[1];
			return new RectangleF(pt1, new SizeF(pt2.X - pt1.X, pt2.Y - pt1.Y));
		}
	}
}
