/*
 * Converts section-report (rpx) controls, styles, fonts, lines, rich text and expressions into
 * page-report (rdlx) model values, usually wrapped as ExpressionInfo strings. Geometry helpers
 * take control coordinates in inches, clamp or clip them to non-negative values, and turn them
 * into Length values. ApplyControlToReportItem is the main entry for a control: it sets bounds or
 * line geometry first, then applies borders and visibility. Expression helpers rewrite rpx field,
 * xpath and parameter references into rdlx syntax and always return text starting with "=". When a
 * value has no mapping, a warning is traced with the given context and a default is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.PageReportModel;
using System.Diagnostics;
using Color = System.Drawing.Color;
using ColorTranslator = System.Drawing.ColorTranslator;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify;
using LineStyle = GrapeCity.ActiveReports.SectionReportModel.LineStyle;
using ShapeType = GrapeCity.ActiveReports.SectionReportModel.ShapeType;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using StringAlignment = GrapeCity.ActiveReports.SectionReportModel.StringAlignment;


namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
	/// <summary>
	/// Stateless static helpers; every member reads only its arguments and the constants below.
	/// </summary>
	internal static class StyleExpressionHelper
	{
		/// <summary>
		/// Literal used as the rdlx style value whenever no explicit border style or width is set.
		/// </summary>
		const string Inherit = "Inherit";
		const int TwipsPerInch = 1440;
		const int PointsPerInch = 72;
		const float CmsPerInch = 2.54f;
		/// <summary>
		/// Factor applied by ToPointsFromUnits; no other member reads it.
		/// </summary>
		const float PointsPerUnit = 0.864f;

		// helper function, converting wrap mode value to ExpressionInfo
		internal static ExpressionInfo FromWrapMode(GrapeCity.ActiveReports.Document.Section.WrapMode value)
		{
			return ExpressionInfo.FromString(value.ToString());
		}

		// helper function, converting alignment value to ExpressionInfo
		internal static ExpressionInfo FromTextAlignment(GrapeCity.ActiveReports.Document.Section.TextAlignment value)
		{
			return ExpressionInfo.FromString(value.ToString());
		}

		// helper function, converting vertical text alignment value to ExpressionInfo
		internal static ExpressionInfo FromVerticalTextAlignment(GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment value)
		{
			return ExpressionInfo.FromString(value.ToString());
		}

		/// <summary>
		/// Rewrites a summary expression as an rdlx RunningValue or page global. Only expressions
		/// that mention "Fields!" are rewritten; the rest come back unchanged. Example:
		/// "=Fields!Amount.Value" with a Sum function, GrandTotal and no running becomes
		/// "=RunningValue(Fields!Amount.Value,Sum, Nothing)". The function is placed through its
		/// ToString() name.
		/// </summary>
		internal static ExpressionInfo RunningSummaryExpression(ExpressionInfo value, SummaryFunc function, string dataset, SummaryRunning running, SummaryType type, string context)
		{
			if (value.Expression.IndexOf("Fields!") == -1)
				return value;

			// Drops the first character of the text, the leading "=", so the body can be nested
			// inside RunningValue(...).
			var expression = value.ToString().Substring(1);
			if (type == SummaryType.None)
				return value;
			// Page counts ignore the source expression and map straight to a page global that
			// depends on the running mode.
			if (type == SummaryType.PageCount)
			{
				switch (running)
				{
					case SummaryRunning.None:
						return ExpressionInfo.FromString("=Globals!TotalPages");
					case SummaryRunning.Group:
						return ExpressionInfo.FromString("=Globals!PageNumberInSection");
					case SummaryRunning.All:
						return ExpressionInfo.FromString("=Globals!PageNumber");
					default:
						Trace.TraceWarning(Strings.SummaryNotSupported, context);
						return ExpressionInfo.FromString("=Globals!PageNumber");
				}
			}
			// Page totals use the page number as the RunningValue scope whether running is None,
			// Group or All; any other mode traces a warning and keeps the original expression.
			if (type == SummaryType.PageTotal)
			{
				if (running == SummaryRunning.None)
					return ExpressionInfo.FromString("=RunningValue(" + expression + "," + function + ", Globals!PageNumber)");
				if (running == SummaryRunning.Group || running == SummaryRunning.All)
				{
					return ExpressionInfo.FromString("=RunningValue(" + expression + "," + function + ", Globals!PageNumber)");
				}
				else
				{
					Trace.TraceWarning(Strings.SummaryNotSupported, context);
					return value;
				}
			}
			// Grand totals use Nothing as the scope. Group and All running still produce that
			// expression but also trace a warning.
			if (type == SummaryType.GrandTotal)
			{
				if (running == SummaryRunning.None)
					return ExpressionInfo.FromString("=RunningValue(" + expression + "," + function + ", Nothing)");
				if (running == SummaryRunning.Group || running == SummaryRunning.All)
				{
					Trace.TraceWarning(Strings.SummaryNotSupported, context);
					return ExpressionInfo.FromString("=RunningValue(" + expression + "," + function + ", Nothing)");
				}
				else
				{
					Trace.TraceWarning(Strings.SummaryNotSupported, context);
					return value;
				}
			}
			// Subtotals are scoped to the dataset name, or to "DataSet1" when none is given.
			if (type == SummaryType.SubTotal)
			{
				var dataSource = string.IsNullOrEmpty(dataset) ? "DataSet1" : dataset;
				return ExpressionInfo.FromString("=RunningValue(" + expression + "," + function + ", " + dataSource + ")");
			}

			return value;
		}

		//Setting the style properties of FillBorders values 
		internal static void ApplyBorderStyles(Border controlBorder, Style itemStyle, string context)
		{
			// For each side, style and width are always written, but color only when the side has
			// a line. None maps to Inherit for both style and width.
			itemStyle.BorderStyle.Top = BorderLineStyleExpression(controlBorder.TopStyle, context);
			if (controlBorder.TopStyle != BorderLineStyle.None)
				itemStyle.BorderColor.Top = ColorToExpression(controlBorder.TopColor);
			itemStyle.BorderWidth.Top = BorderWidthExpression(controlBorder.TopStyle);

			itemStyle.BorderStyle.Bottom = BorderLineStyleExpression(controlBorder.BottomStyle, context);
			if (controlBorder.BottomStyle != BorderLineStyle.None)
				itemStyle.BorderColor.Bottom = ColorToExpression(controlBorder.BottomColor);
			itemStyle.BorderWidth.Bottom = BorderWidthExpression(controlBorder.BottomStyle);

			itemStyle.BorderStyle.Left = BorderLineStyleExpression(controlBorder.LeftStyle, context);
			if (controlBorder.LeftStyle != BorderLineStyle.None)
				itemStyle.BorderColor.Left = ColorToExpression(controlBorder.LeftColor);
			itemStyle.BorderWidth.Left = BorderWidthExpression(controlBorder.LeftStyle);

			itemStyle.BorderStyle.Right = BorderLineStyleExpression(controlBorder.RightStyle, context);
			if (controlBorder.RightStyle != BorderLineStyle.None)
				itemStyle.BorderColor.Right = ColorToExpression(controlBorder.RightColor);
			itemStyle.BorderWidth.Right = BorderWidthExpression(controlBorder.RightStyle);
		}

		// converts Color value to formatted ExpressionInfo
		// rpx file might contain colors in rgb format
		// pcl generator only accepts colors starting with #
		internal static ExpressionInfo ColorToExpression(Color value)
		{
			// ToHtml may return a name, a "#" hex value or "rgb(r,g,b)". Only the rgb form is
			// reformatted; other forms pass through unchanged.
			var colorAsString = ColorTranslator.ToHtml(value).ToString();
			if (colorAsString.StartsWith("rgb"))
			{
				// Example: "rgb(10,20,255)" loses "rgb(" and ")" to give "10,20,255", then formats
				// as "#0a14ff" and is upper-cased to "#0A14FF".
				colorAsString = colorAsString.Remove(0, 4);
				colorAsString = colorAsString.Remove(colorAsString.Length - 1, 1);
				var parts = colorAsString.Split(new[] { ',' }, 3);
				colorAsString = string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture), int.Parse(parts[2], CultureInfo.InvariantCulture));
				colorAsString = colorAsString.ToUpper(CultureInfo.InvariantCulture);
			}

			return ExpressionInfo.FromString(colorAsString);
		}

		// converts BorderLineStyle to corresponding ExpressionInfo, used in rpx->rdlx import
		internal static ExpressionInfo BorderLineStyleExpression(BorderLineStyle value, string context)
		{
			string ret;
			switch (value)
			{
				case BorderLineStyle.None:
					ret = Inherit;
					break;
				case BorderLineStyle.Solid:
				case BorderLineStyle.ThickSolid:
				case BorderLineStyle.ExtraThickSolid:
					ret = "Solid";
					break;
				case BorderLineStyle.Double:
				case BorderLineStyle.ThickDouble:
					ret = "Double";
					break;
				case BorderLineStyle.DashDot:
				case BorderLineStyle.ThickDashDot:
					ret = "DashDot";
					break;
				case BorderLineStyle.Dash:
				case BorderLineStyle.ThickDash:
					ret = "Dashed";
					break;
				case BorderLineStyle.DashDotDot:
				case BorderLineStyle.ThickDashDotDot:
					ret = "DashDotDot";
					break;
				case BorderLineStyle.Dot:
				case BorderLineStyle.ThickDot:
					ret = "Dotted";
					break;
				default:
					ret = Inherit;
					Trace.TraceWarning(Strings.BorderStyleNotRecognized, context);
					break;
			}

			return ExpressionInfo.FromString(ret);
		}
		
		//Border width is set depending on borderline style 
		internal static ExpressionInfo BorderWidthExpression(BorderLineStyle value)
		{
			string ret = Inherit;

			switch (value)
			{
				case BorderLineStyle.ThickSolid:
				case BorderLineStyle.ThickDouble:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.ThickDashDot:
				case BorderLineStyle.ThickDot:
				case BorderLineStyle.ThickDashDotDot:
					ret = "2pt";
					break;
				case BorderLineStyle.ExtraThickSolid:
					ret = "4pt";
					break;
			}

			return ExpressionInfo.FromString(ret);
		}

		/// <summary>
		/// Writes a line control's weight, color and dash style as the default border of the style.
		/// The weight is halved and clamped to the range .25pt to 20pt. For example, a weight of 1
		/// gives 0.5pt, 0.2 gives 0.1pt and is raised to .25pt, and 50 gives 25pt and is capped at
		/// 20pt.
		/// </summary>
		internal static void ApplyLineStyle(Style value, Color color, LineStyle lineType, float weight, string context)
		{
			var length = ToHalfPointLength(weight);
			if (length < new Length(".25pt"))
				length = new Length(".25pt"); // border below 1px disappear
			if (length > new Length("20pt"))
				length = new Length("20pt");
			value.BorderWidth.Default = ExpressionInfo.FromString(length.ToString(CultureInfo.InvariantCulture));

			value.BorderColor.Default = ColorToExpression(color);

			string border;
			switch (lineType)
			{
				case LineStyle.Transparent:
					border = "Transparent";
					break;
				case LineStyle.Solid:
					border = "Solid";
					break;
				case LineStyle.DashDot:
					border = "DashDot";
					break;
				case LineStyle.Dash:
					border = "Dashed";
					break;
				case LineStyle.DashDotDot:
					border = "DashDotDot";
					break;
				case LineStyle.Dot:
					border = "Dotted";
					break;
				case LineStyle.Double:
					border = "Double";
					break;
				default:
					border = Inherit;
					// Unlike the other warnings in this class, this one passes the line type
					// rather than a context name as its format argument.
					Trace.TraceWarning(Strings.BorderStyleNotRecognized, lineType);
					break;
			}

			value.BorderStyle.Default = ExpressionInfo.FromString(border);
		}

		internal static ExpressionInfo FromRightToLeft(bool value)
		{
			if (value)
				return ExpressionInfo.FromString("RTL");

			return ExpressionInfo.FromString("LTR");
		}

		internal static ExpressionInfo FromInt(int value)
		{
			return ExpressionInfo.FromString(value.ToString());
		}

		//Set control properties to page report item
		internal static void ApplyControlToReportItem(ARControl control, ReportItem item, Length spacing, bool checkPosision)
		{
			item.Name = control.Name;

			// Line controls get endpoint-based geometry; every other control copies its rectangle.
			if (control is GrapeCity.ActiveReports.SectionReportModel.Line)
				ApplyLineToReportItem((GrapeCity.ActiveReports.SectionReportModel.Line)control, (GrapeCity.ActiveReports.PageReportModel.Line)item);
			else ApplyBoundsToReportItem(control, item);

			// Keeps the item inside the spacing width. Left is pulled back to spacing if it lies
			// beyond it, and then the width is cut so the right edge ends at spacing. Example:
			// spacing 6in, left 5in and width 2in give a width of 1in. A left of 7in becomes 6in
			// with a width of 0.
			if (checkPosision)
			{
				if (item.Left > spacing)
					item.Left = spacing;

				if ((item.Left + item.Width) > spacing)
				{
					item.Width = spacing - item.Left;
				}
			}
			ApplyBorderStyles(control.Border, item.Style, control.Name);

			// Hidden is the negated Visible flag written as "True" or "False".
			item.Visibility.Hidden = ExpressionInfo.FromString((!control.Visible).ToString());
		}

		/// <summary>
		/// Clips the source line to non-negative coordinates, which changes the source object in
		/// place. Top and Left come from the endpoint with the smaller Y, and Width is measured
		/// from that endpoint's X, so it can be negative for lines that rise to the left.
		/// Horizontal lines fall back to the control's bounding rectangle.
		/// </summary>
		internal static void ApplyLineToReportItem(GrapeCity.ActiveReports.SectionReportModel.Line line, GrapeCity.ActiveReports.PageReportModel.Line newLine)
		{
			Normalize(line);
			if  (line.Y1 < line.Y2)
			{
				newLine.Top = ToLength(line.Y1);
				newLine.Left = ToLength(line.X1);
				newLine.Width = ToLength(line.X2 - line.X1);
				newLine.Height = ToLength(Math.Abs(line.Y2 - line.Y1));
			}
			else if (line.Y2 < line.Y1)
			{
				newLine.Top = ToLength(line.Y2);
				newLine.Left = ToLength(line.X2);
				newLine.Width = ToLength(line.X1 - line.X2);
				newLine.Height = ToLength(Math.Abs(line.Y1 - line.Y2));
			}
			else ApplyBoundsToReportItem(line, newLine);
		}

		/// <summary>
		/// Moves any endpoint with a negative X or Y along the line onto the axis it crosses. The
		/// slopes come from the original endpoints, so the moved point stays on the same line.
		/// Example: from (-1,0) to (1,2), kcotan is 1 and sign1 is -1, so X1 becomes 0 and Y1
		/// becomes 0 + (-1)(-1) = 1, giving (0,1). The X fix runs before the Y fix for each
		/// endpoint, so the Y check sees the already-adjusted values.
		/// </summary>
		private static void Normalize(GrapeCity.ActiveReports.SectionReportModel.Line line)
		{
			var width = Math.Abs(line.X2 - line.X1);
			var height = Math.Abs(line.Y2 - line.Y1);
			var kcotan = width == 0 ? 0 : height / width;
			var ktan = height == 0 ? 0 : width / height;
			var sign1 = Math.Sign(line.Y1 - line.Y2);
			var sign2 = Math.Sign(line.Y2 - line.Y1);
			(line.X1, line.Y1) = CheckIfNeg(line.X1, line.Y1, kcotan * sign1);
			(line.Y1, line.X1) = CheckIfNeg(line.Y1, line.X1, ktan * sign2);
			(line.X2, line.Y2) = CheckIfNeg(line.X2, line.Y2, kcotan * sign2);
			(line.Y2, line.X2) = CheckIfNeg(line.Y2, line.X2, ktan * sign1);
		}

		/// <summary>
		/// Returns the pair unchanged when the first coordinate is non-negative. Otherwise it sets
		/// that coordinate to 0 and shifts the other by k times the overshoot.
		/// </summary>
		private static (float, float) CheckIfNeg(float xCoord, float yCoord, float k)
		{
			if (xCoord >= 0)
				return (xCoord, yCoord);
			else return (0, yCoord + k * xCoord);
		}

		/// <summary>
		/// Converts a control's rectangle from inches to lengths. Top and left are clamped at zero,
		/// but height and width are copied as given.
		/// </summary>
		internal static void ApplyBoundsToReportItem(ARControl item, ReportItem newItem)
		{
			Length top = ToLength(item.Top);
			Length left = ToLength(item.Left);

			if (top < Length.Zero)
				top = Length.Zero;
			if (left < Length.Zero)
				left = Length.Zero;

			newItem.Top = top;
			newItem.Left = left;
			newItem.Height = ToLength(item.Height);
			newItem.Width = ToLength(item.Width);
		}

		//Sort z-order
		internal static void AssignZIndexes(IEnumerable<Section> sections, Dictionary<ARControl, ReportItem> reportItems)
		{
			// The z-index counter restarts at 0 in each section. It advances only for controls
			// that have a report item, so indexes stay consecutive and follow the order of
			// section.Controls.
			foreach (Section section in sections)
			{
				int zorderCounter = 0;
				foreach (ARControl item in section.Controls)
				{
					if (reportItems.ContainsKey(item))
					{
						reportItems[item].ZIndex = zorderCounter;
						zorderCounter++;
					}
				}
			}
		}

		/// <summary>
		/// Strikeout is applied after underline, so it wins. When both are set, the decoration
		/// becomes LineThrough and a warning is traced, because only one decoration is written.
		/// </summary>
		internal static void ApplyFontToStyle(Font documentFont, Style itemStyle, string context)
		{
			itemStyle.FontFamily = ExpressionInfo.FromString(documentFont.Name);
			itemStyle.FontSize = FontSizeExpression(documentFont.SizeInPoints);

			if (documentFont.Italic)
				itemStyle.FontStyle = ExpressionInfo.FromString("Italic");

			if (documentFont.Underline)
				itemStyle.TextDecoration = ExpressionInfo.FromString("Underline");

			if (documentFont.Strikeout)
				itemStyle.TextDecoration = ExpressionInfo.FromString("LineThrough");

			if (documentFont.Underline && documentFont.Strikeout)
			{
				itemStyle.TextDecoration = ExpressionInfo.FromString("LineThrough");
				Trace.TraceWarning(Strings.UnderlineAndStrikeout, context, "LineThrough");
			}

			if (documentFont.Bold)
				itemStyle.FontWeight = ExpressionInfo.FromString("Bold");
		}

		/// <summary>
		/// Same mapping as ApplyFontToStyle, but for the chart font type.
		/// </summary>
		internal static void ApplyChartFontToStyle(GrapeCity.ActiveReports.Chart.Drawing.Font documentFont, Style itemStyle, string context)
		{
			itemStyle.FontFamily = ExpressionInfo.FromString(documentFont.Name);
			itemStyle.FontSize = FontSizeExpression(documentFont.SizeInPoints); 

			if (documentFont.Italic)
				itemStyle.FontStyle = ExpressionInfo.FromString("Italic");

			if (documentFont.Underline)
				itemStyle.TextDecoration = ExpressionInfo.FromString("Underline");

			if (documentFont.Strikeout)
				itemStyle.TextDecoration = ExpressionInfo.FromString("LineThrough");

			if (documentFont.Underline && documentFont.Strikeout)
			{
				itemStyle.TextDecoration = ExpressionInfo.FromString("LineThrough");
				Trace.TraceWarning(Strings.UnderlineAndStrikeout, context, "LineThrough");
			}

			if (documentFont.Bold)
				itemStyle.FontWeight = ExpressionInfo.FromString("Bold");
		}

		/// <summary>
		/// Only Auto, Distribute and DistributeAllLines are mapped; any other value traces a
		/// warning and falls back to Auto.
		/// </summary>
		internal static ExpressionInfo TextJustifyExpression(TextJustify value)
		{
			switch (value)
			{
				case TextJustify.Auto:
					return ExpressionInfo.FromString("Auto");
				case TextJustify.Distribute:
					return ExpressionInfo.FromString("Distribute");
				case TextJustify.DistributeAllLines:
					return ExpressionInfo.FromString("DistributeAllLines");
			}

			Trace.TraceWarning(Strings.UnknownTextJustifyValue, value, GrapeCity.ActiveReports.PageReportModel.TextJustify.Auto);
			return ExpressionInfo.FromString("Auto");
		}

		//Different shape type of RectangleShape will be mapped to rdlx where it will be edited accordingly. 
		// returns default if there's no option for shape
		internal static ExpressionInfo ShapeTypeExpression(ShapeType value, string context)
		{
			switch (value)
			{
				case ShapeType.Rectangle:
					return ExpressionInfo.FromString("Rectangle");
				case ShapeType.Ellipse:
					return ExpressionInfo.FromString("Ellipse");
				case ShapeType.RoundRect:
					return ExpressionInfo.FromString("RoundRect");
				default:
					Trace.TraceWarning(Strings.UnknownShapeType, value, "RoundRect", context);
					return ExpressionInfo.FromString("RoundRect");
			}
		}

		//Convert corner value from rpx to rdlx
		// (corner / 100 * size in points) / 2
		internal static RoundingRadius ConvertCornersRadius(Controls.CornersRadius value, float size)
		{
			// Example: a size of 1 inch gives 72pt, halved to 36. A corner value of 50 then
			// becomes 50 / 100 * 36 = 18pt. Corners without a value are left unset on the result.
			var returnValue = new RoundingRadius();

			var smallerSide = PointsFromInches(size) / 2;

			if (value.Default.HasValue)
				returnValue.Default = ConvertCornerValue(value.Default.Value, smallerSide);

			if (value.TopLeft.HasValue)
				returnValue.TopLeft = ConvertCornerValue(value.TopLeft.Value, smallerSide);

			if (value.TopRight.HasValue)
				returnValue.TopRight = ConvertCornerValue(value.TopRight.Value, smallerSide);

			if (value.BottomLeft.HasValue)
				returnValue.BottomLeft = ConvertCornerValue(value.BottomLeft.Value, smallerSide);

			if (value.BottomRight.HasValue)
				returnValue.BottomRight = ConvertCornerValue(value.BottomRight.Value, smallerSide);

			return returnValue;
		}

		private static ExpressionInfo ConvertCornerValue(float input, float size)
		{
			// Formats with the invariant culture so the decimal separator is always a dot before
			// "pt" is appended.
			return ExpressionInfo.FromString(Convert.ToString(input / 100 * size, CultureInfo.InvariantCulture) + "pt");
		}

		//Different layout options of p.Picture non free-form PictureBox should will be mapped from rpx to rdlx
		// and the valid values. returns default if there's no option for sizing
		internal static ImageSizing ToImageSizing(SizeModes value, string context)
		{
			// Stretch maps to Fit and Zoom to FitProportional. Any other mode falls back to
			// AutoSize with a warning.
			switch (value)
			{
				case SizeModes.Clip:
					return ImageSizing.Clip;
				case SizeModes.Stretch:
					return ImageSizing.Fit;
				case SizeModes.Zoom:
					return ImageSizing.FitProportional;
				default:
					Trace.TraceWarning(Strings.UnknownSizingMode, value, "AutoSize", context);
					return ImageSizing.AutoSize;
			}
		}

		//Set alignment of p.Picture object in a rdlx Image
		internal static void ApplyPictureAlignment(PictureAlignment imgalign, Image value, string context)
		{
			switch (imgalign)
			{
				// Each corner or center value sets both axes together. An unmapped value is
				// centered in the same way as Center, but also traces a warning.
				case PictureAlignment.TopLeft:
					value.HorizontalAlignment = ExpressionInfo.FromString("Left");
					value.VerticalAlignment = ExpressionInfo.FromString("Top"); ;
					break;
				case PictureAlignment.BottomLeft:
					value.HorizontalAlignment = ExpressionInfo.FromString("Left");
					value.VerticalAlignment = ExpressionInfo.FromString("Bottom");
					break;
				case PictureAlignment.Center:
					value.HorizontalAlignment = ExpressionInfo.FromString("Center");
					value.VerticalAlignment = ExpressionInfo.FromString("Middle");
					break;
				case PictureAlignment.TopRight:
					value.HorizontalAlignment = ExpressionInfo.FromString("Right");
					value.VerticalAlignment = ExpressionInfo.FromString("Top");
					break;
				case PictureAlignment.BottomRight:
					value.HorizontalAlignment = ExpressionInfo.FromString("Right");
					value.VerticalAlignment = ExpressionInfo.FromString("Bottom");
					break;
				default:
					value.HorizontalAlignment = ExpressionInfo.FromString("Center");
					value.VerticalAlignment = ExpressionInfo.FromString("Middle");
					Trace.TraceWarning(Strings.UnknownPictureAlignment, imgalign, "Center", context);
					break;
			}
		}

		/// <summary>
		/// Adds a color to the RTF color table and points highlight0 at it. The regex has no
		/// Singleline option, so the table match stops at the line's last "}". Example: a table
		/// with two \red entries gets a third; since index 0 is the empty entry before the first
		/// ';', highlight0 becomes highlight3. Text without a "{\colortbl ;" group is returned
		/// unchanged.
		/// </summary>
		internal static string AddColorToRtf(string str, Color newRTFBackground)
		{
			var colortbl = Regex.Match(str, @"{\\colortbl ;.*}").ToString();
			if (!string.IsNullOrEmpty(colortbl))
			{
				var colorPlaceholdersCount = Regex.Matches(colortbl, @"\\red").Count;
				var colorString = String.Format(@"\red{0}\green{1}\blue{2}", newRTFBackground.R, newRTFBackground.G, newRTFBackground.B);
				var newColortbl = colortbl.Replace(";}", ";" + colorString + ";}");
				str = str.Replace(colortbl, newColortbl);

				// The preceding non-backslash character is captured and kept, so an escaped
				// "\\highlight0" sequence is not rewritten.
				str = Regex.Replace(str, @"([^\\])(\\highlight0)", @"$1\highlight" + (colorPlaceholdersCount + 1));
			}

			return str;
		}

		//Change RTB string values to HTML string
		internal static string ConvertRtfToHtml(string str, string uniqueName, EmbeddedImageCollection emImgs)
		{
			// The converter returns HTML plus a map of resource paths to image bytes. Each
			// resource becomes an embedded image whose name is its path with "/" replaced by "_"
			// and the extension removed, so "doc/img1.png" is named "doc_img1". Names that already
			// exist in the collection are skipped, so the first image with a given name is kept.
			var result = GrapeCity.ActiveReports.Design.Win.Internal.RtfConverter.RtfToHtml(str, uniqueName, true);
			foreach (var r in result.Content)
			{
				var key = System.IO.Path.GetFileNameWithoutExtension(r.Key.Replace("/", "_"));
				var embeddedImg = new EmbeddedImage
				{
					Name = key
				};
				if (!emImgs.Any(i => i.Name == embeddedImg.Name))
				{
					embeddedImg.MIMEType = MimeType(System.IO.Path.GetExtension(r.Key));
					embeddedImg.ImageData = Convert.ToBase64String(r.Value);
					emImgs.Add(embeddedImg);
				}
			}
			// Rewrites the HTML's resource references to the same "_" form, so they match the
			// embedded image names.
			return result.Html.Replace(uniqueName + "/", uniqueName + "_");
		}

		/// <summary>
		/// Pcl generator will check extension of file in resource. 
		/// If extension is not know exception will be thrown
		/// Therfore we need to check if extension is known by generator. 
		/// If not exception should be avoided, instead .png will be assigned as extension. 
		/// </summary>
		private static string MimeType(string ext)
		{
			// Extensions are compared case-insensitively; a missing or unrecognized extension is
			// reported as PNG.
			if (string.IsNullOrEmpty(ext))
				return "image/png";

			//pcl generator supports only these extensions
			switch (ext.ToLowerInvariant())
			{
				case ".bmp":
					return "image/bmp";
				case ".jpg":
				case ".jpeg":
					return "image/jpeg";
				case ".emf":
					return "image/x-emf";
			}
			return "image/png";
		}


		/// <summary>
		/// Rtf2Html always return string not starting from &lt;html&gt;
		/// tag &lt;html&gt; always was used to determine different type of encoding.
		/// As we are sure of encoding, tag will not be used, therefore need to be set manualy. 
		/// </summary>
		internal static string WrapHtmlDocType(string html)
		{
			// Only an exact "<html>" tag gets the XHTML namespace; the doctype is prepended in
			// every case.
			var str = html.Replace("<html>", "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\" lang=\"en\">");
			return "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/xhtml1-transitional.dtd\">" + str;
		}

		internal static string StringAlignmentText(StringAlignment value, string context)
		{
			// Maps Near to Left, Center to Center and Far to Right. Other values trace a warning
			// and return Center.
			switch (value)
			{
				case StringAlignment.Near:
					return "Left";
				case StringAlignment.Center:
					return "Center";
				case StringAlignment.Far:
					return "Right";
			}

			Trace.TraceWarning(Strings.UnknownBarcodeAlignment, value, context, "Center");
			return "Center";
		}

		//ReportInfo format string ("Page {PageNumber} of {PageCount}", "{RunDateTime:yyyy/MM/dd}") to an expression
		internal static ExpressionInfo FormatStringToExpression(string format, string context)
		{
			// The regex matches a known token, a run of text without "{", or a lone "{". Text is
			// quoted with doubled inner quotes and the parts are joined with "&". Example: "Page
			// {PageNumber} of {PageCount}" becomes ="Page " & Globals!PageNumber & " of " &
			// Globals!TotalPages. An unknown token such as "{Foo}" stays literal as "{" and
			// "Foo}".
			if (string.IsNullOrEmpty(format))
				return ExpressionInfo.EmptyString;
			var parts = new List<string>();
			foreach (Match m in Regex.Matches(format, @"\{(PageNumber|PageCount|RunDateTime)\s*(?::([^}]*))?\}|[^{]+|\{"))
			{
				if (!m.Groups[1].Success)
					parts.Add("\"" + m.Value.Replace("\"", "\"\"") + "\"");
				else if (m.Groups[1].Value == "PageNumber")
					parts.Add("Globals!PageNumber");
				else if (m.Groups[1].Value == "PageCount")
					parts.Add("Globals!TotalPages");
				else if (m.Groups[2].Value.Trim().Length > 0)
					parts.Add("Format(Globals!ExecutionTime, \"" + m.Groups[2].Value.Trim().Replace("\"", "\"\"") + "\")");
				else
					parts.Add("Globals!ExecutionTime");
			}
			return ExpressionInfo.FromString("=" + string.Join(" & ", parts));
		}

		internal static string ToFormatString(string type)
		{
			// Named builder formats map to .NET standard or custom format strings, compared
			// case-insensitively. Any other text, including an already explicit format, is
			// returned as given.
			if (string.IsNullOrEmpty(type))
				return string.Empty;

			// all numeric builder strings 
			// https://docs.microsoft.com/en-us/dotnet/standard/base-types/standard-numeric-format-strings
			switch (type.ToLower())
			{
				case "currency":
					return "C";
				case "standard":
					return "N2";
				case "fixed":
					return "0.00";

				case "scientific":
					return "E";
				case "percent":
					return "0.00%";

				// all date time builder strings
				// https://docs.microsoft.com/en-us/dotnet/standard/base-types/standard-date-and-time-format-strings
				case "short time":
					return "t";
				case "medium time":
				case "long time":
					return "T";
				case "short date":
					return "d";
				case "medium date":
				case "long date":
					return "D";
				case "general date":
				case "general number":
					return "G";

			}

			return type;
		}

		//Get names of fields in the expressions
		internal static string[] ExtractFieldReferences(string expression)
		{
			//removes all strings in quotes
			expression = Regex.Replace(expression, @"\"".*?\""", string.Empty);

			//removes extra whitespace because we need to stop at first whitespace
			expression = expression.Replace(" ", string.Empty);

			//mark the chars between "xpath:" and "/" as exception
			expression = Regex.Replace(expression, @"(xpath:\w*?)/(\w*)", "$1|$2");

			// Only tokens that start with a letter or "@" are kept, so numbers are dropped.
			// Parentheses, commas and ":" are not separators, so "Sum(Price)" or "param:P" stay
			// whole tokens. Example: "Price*Qty+2" gives Price and Qty.
			var fields = expression.Split(new[] { '+', '-', '*', '/', '&', '!', '>', '<', '=' }, StringSplitOptions.RemoveEmptyEntries).
							Where(k => char.IsLetter(k[0]) || k[0] == '@').ToArray();

			//replace the exceptions with /
			for (int j = 0; j < fields.Length; j++)
				if (fields[j].StartsWith("xpath:"))
					fields[j] = fields[j].Replace('|', '/');

			//extract only field name
			for (int j = 0; j < fields.Length; j++)
				if (fields[j].Contains('.'))
					fields[j] = fields[j].Substring(0, fields[j].IndexOf('.'));

			return fields;
		}

		//Will convert value section report model to page report model length type
		// more about unit converting: https://msdn.microsoft.com/en-us/library/system.windows.forms.control.width(v=vs.110).aspx 
		internal static Length ToLength(float value)
		{
			return Length.FromTwips(value * 1440, Length.Unit.Points);
		}

		internal static float PointsFromInches(float value)
		{
			return PointsPerInch * value;
		}

		internal static float ToCentimeters(float value)
		{
			return CmsPerInch * value;
		}

		internal static float ToPointsFromUnits(float value)
		{
			return PointsPerUnit * value;
		}

		internal static ExpressionInfo FontSizeExpression(float value)
		{
			// Rounded to two decimals and written with the invariant culture, so 10.456 becomes
			// "10.46pt".
			return ExpressionInfo.FromString(Convert.ToString((float)Math.Round(value, 2), CultureInfo.InvariantCulture) + "pt");
		}

		/// <summary>
		/// Halves the value and reads it back as points; for example, 3 becomes "1.5pt".
		/// ApplyLineStyle uses this for line weights.
		/// </summary>
		internal static Length ToHalfPointLength(float value)
		{
			return new Length((value / 2).ToString(CultureInfo.InvariantCulture) + "pt");
		}
		
		//Convert expression to ExpressionInfo type format
		internal static ExpressionInfo ToDataExpression(string expression, string uniqueName, bool controlDataField = false)
		{
			if (string.IsNullOrEmpty(expression))
				return ExpressionInfo.FromString(expression);

			var fields = ExtractFieldReferences(expression);
			// For a control's data field, only the last reference is used.
			if (controlDataField && fields.Length > 0)
				fields = new string[] { fields.Last() };
			foreach (var field in fields.Distinct())
			{
				// "@x" becomes Fields.Item("@x").Value. "xpath:a/b" becomes Fields!b.Value, or
				// "xpath:a" becomes Fields!a.Value. "param:P" becomes Parameters!P.Value.
				if (field.Contains("@"))
					expression = expression.Replace(field, "Fields.Item(\"" + field + "\").Value");
				else if (IsXPathReference(field))
					expression = expression.Replace(field, "Fields!" + field.Substring(field.Contains('/') ? field.IndexOf('/') + 1 : ("xpath:".Length)) + ".Value");
				else if (IsParameterReference(field))
					expression = expression.Replace(field, "Parameters!" + field.Substring("param:".Length) + ".Value");
				else if (controlDataField)
					expression = "Fields!" + field + ".Value";
				else
					expression = expression.Replace(field, "Fields!" + field + ".Value");
			}
			if (!expression.StartsWith("="))
				expression = "=" + expression;

			return ExpressionInfo.FromString(expression);
		}
		
		internal static ExpressionInfo FromDouble(double value)
		{
			// NaN becomes an empty expression; other values use invariant formatting such as
			// "1.5".
			if (double.IsNaN(value))
				return ExpressionInfo.EmptyString;
			return ExpressionInfo.FromString(value.ToString(CultureInfo.InvariantCulture));
		}

		internal static string StripParamPrefix(string value)
		{
			// The check is case-sensitive; values without the exact "param:" prefix are returned
			// unchanged.
			if (value.StartsWith("param:"))
				return value.Substring("param:".Length);
			return value;
		}
		
		internal static bool IsXPathReference(string expression)
		{
			return !string.IsNullOrEmpty(expression) && expression.StartsWith("xpath:");
		}

		internal static bool IsParameterReference(string expression)
		{
			return !string.IsNullOrEmpty(expression) && expression.StartsWith("param:");
		}

		// rpx and rdlx are differs in expression rules,
		// that's why we prefix all expressions with "="
		internal static bool IsNotExpression(string expression)
		{
			return !expression.StartsWith("=");
		}

		internal static bool IsExpression(string expression)
		{
			return expression.StartsWith("=");
		}

		//Strip words with special characters from Edit Box Name
		internal static string ToSafeIdentifier(string value)
		{
			// IgnorePatternWhitespace drops the newline and tabs in the pattern. The match skips
			// everything before the first letter and keeps the rest. Then every character outside
			// the identifier categories becomes "_". Example: "1 my-box" gives "my_box". A value
			// with no letter gives an empty string.
			var letterOrNumberRegex = new Regex(@"
			[\p{Lu}\p{Ll}\p{Lt}\p{Lo}].*", RegexOptions.IgnorePatternWhitespace);
			var stripped = letterOrNumberRegex.Match(value).ToString();

			var underscoreRegex = new Regex(@"
			[^\p{Lu}\p{Ll}\p{Lt}\p{Lm}\p{Lo}\p{Nl}\p{Nd}\p{Mn}\p{Mc}\p{Pc}]", RegexOptions.IgnorePatternWhitespace);
			return underscoreRegex.Replace(stripped, "_");
		}

		/// <summary>
		/// Negative values trace a validation warning naming the control and border, and are
		/// returned as 0; zero and positive values pass through.
		/// </summary>
		internal static float ClampNonNegative(float value, string controlName, string borderName)
		{
			if (value >= 0)
				return value;
			Trace.TraceWarning(Strings.ValueValidationOccured, controlName, borderName, value);
			return 0;
		}
	}
}
