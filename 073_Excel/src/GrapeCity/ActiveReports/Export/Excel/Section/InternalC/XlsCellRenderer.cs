using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Cells;
using GrapeCity.SpreadBuilder.Imaging;
using GrapeCity.SpreadBuilder.Style;
using SbBorderLineStyle = GrapeCity.SpreadBuilder.Style.BorderLineStyle;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>
	/// Writes one cell of the sheet from the page items that start in it: the style the row holds for the column,
	/// then each item (a text as the cell's value with its font, colours, alignment, link and border; a picture
	/// placed from the cell over the cells it spans; a border on the cell), and the merged area its spans cover.
	/// </summary>
	internal sealed class XlsCellRenderer
	{
		private const float PixelsPerInch = 96f;

		public PageItemStyle Style { get; set; } = PageItemStyle.Empty;

		public PageItemCollection Children { get; } = new PageItemCollection();

		/// <summary>The rows below the cell that its items span.</summary>
		public int RowSpanCount { get; set; }

		/// <summary>The columns right of the cell that its items span.</summary>
		public int ColSpanCount { get; set; }

		public void Reset()
		{
			Style = PageItemStyle.Empty;
			Children.Clear();
			RowSpanCount = 0;
			ColSpanCount = 0;
		}

		/// <summary>Writes the cell; returns the last row it covers.</summary>
		public int Render(DDSheet sheet, int row, int column, bool usingCellMerging)
		{
			var cell = sheet.Cell(row, column);
			ApplyStyle(cell, Style, true);
			foreach (var item in Children)
			{
				switch (item)
				{
					case PageItemText text:
						ApplyStyle(cell, text.Style, false);
						if (text.HasHardBackColor)
							cell.FillColor = text.HardBackColor;
						cell.SetValue(text.Text);
						if (text.IsTextMultiline || text.Text.IndexOf('\n') >= 0)
							cell.WrapText = true;
						if (!string.IsNullOrEmpty(text.Hyperlink))
							cell.Hyperlink = text.Hyperlink;
						break;
					case PageItemImage image:
						AddImage(sheet, image, row, column);
						break;
				}
				ApplyBorder(cell, item.Border);
			}

			if (usingCellMerging && (RowSpanCount > 0 || ColSpanCount > 0) && Children.Count > 0 && !sheet.IsMerged(row, column))
				cell.Merge((ushort)RowSpanCount, (ushort)ColSpanCount);
			return row + RowSpanCount;
		}

		private void AddImage(DDSheet sheet, PageItemImage image, int row, int column)
		{
			var format = image.Format;
			var info = new ImageInfo
			{
				DisplayWidth = (int)(image.Bounds.Width * PixelsPerInch),
				DisplayHeight = (int)(image.Bounds.Height * PixelsPerInch),
				FillPattern = format.HasBackColor
			};
			if (format.LineWidth > 0 && format.LineColor != Color.Empty)
				info.LineStyle = ImageLineStyle.Solid;
			sheet.AddImage(image.ImageData.ToArray(), info, format.LineColor, format.BackColor,
				column, 0, row, 0, column + ColSpanCount, 0, row + RowSpanCount, 0, format.Hyperlink);
		}

		/// <summary>
		/// Gives the cell the style's font, colours and alignment; the fill comes only from the cell's own style (what
		/// coloured areas give the row's column), a text's fill from the area it stood on (its hard back colour).
		/// </summary>
		private static void ApplyStyle(DDCell cell, PageItemStyle style, bool fill)
		{
			if (style == null || !style.HasStyle)
				return;
			if (fill && !style.BackStyleTransparent && style.BackColor.A != 0)
				cell.FillColor = style.BackColor;
			if (style.ForeColor != Color.Empty)
				cell.ForeColor = style.ForeColor;
			cell.Alignment = style.TextAlignment == TextAlignment.Center ? HorzAlignments.Center
				: style.TextAlignment == TextAlignment.Right ? HorzAlignments.Right
				: style.TextAlignment == TextAlignment.Justify ? HorzAlignments.Justify : HorzAlignments.Left;
			cell.VertAlignment = style.VerticalTextAlignment == VerticalTextAlignment.Middle ? VertAlignments.Middle
				: style.VerticalTextAlignment == VerticalTextAlignment.Bottom ? VertAlignments.Bottom : VertAlignments.Top;
			var font = style.Font;
			if (font == null)
				return;
			cell.FontName = font.Name;
			cell.FontSize = font.Size;
			cell.FontBold = font.Bold;
			cell.FontItalic = font.Italic;
			cell.FontStrikeOut = font.Strikeout;
			if (font.Underline)
				cell.FontUnderlineStyle = FontUnderlineStyles.Single;
		}

		private static void ApplyBorder(DDCell cell, Border border)
		{
			if (XlsExportTools.IsBorderEmpty(border))
				return;
			if (border.TopStyle != BorderLineStyle.None)
			{
				cell.BorderTopStyle = ToSheetLineStyle(border.TopStyle);
				cell.BorderTopColor = border.TopColor;
			}
			if (border.BottomStyle != BorderLineStyle.None)
			{
				cell.BorderBottomStyle = ToSheetLineStyle(border.BottomStyle);
				cell.BorderBottomColor = border.BottomColor;
			}
			if (border.LeftStyle != BorderLineStyle.None)
			{
				cell.BorderLeftStyle = ToSheetLineStyle(border.LeftStyle);
				cell.BorderLeftColor = border.LeftColor;
			}
			if (border.RightStyle != BorderLineStyle.None)
			{
				cell.BorderRightStyle = ToSheetLineStyle(border.RightStyle);
				cell.BorderRightColor = border.RightColor;
			}
		}

		private static SbBorderLineStyle ToSheetLineStyle(BorderLineStyle style)
		{
			switch (style)
			{
				case BorderLineStyle.Dash: return SbBorderLineStyle.Dashed;
				case BorderLineStyle.Dot: return SbBorderLineStyle.Dotted;
				case BorderLineStyle.DashDot: return SbBorderLineStyle.DashDot;
				case BorderLineStyle.DashDotDot: return SbBorderLineStyle.DashDotDot;
				case BorderLineStyle.Double:
				case BorderLineStyle.ThickDouble: return SbBorderLineStyle.Double;
				case BorderLineStyle.ThickSolid: return SbBorderLineStyle.Medium;
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.ThickDot: return SbBorderLineStyle.MediumDashed;
				case BorderLineStyle.ThickDashDot: return SbBorderLineStyle.MediumDashDot;
				case BorderLineStyle.ThickDashDotDot: return SbBorderLineStyle.MediumDashDotDot;
				case BorderLineStyle.ExtraThickSolid:
				case BorderLineStyle.Thick: return SbBorderLineStyle.Thick;
				case BorderLineStyle.Hairline: return SbBorderLineStyle.Hair;
				default: return SbBorderLineStyle.Thin;
			}
		}
	}
}
