/*
 * Computes a horizontal text scale factor and reads and writes padding in binary and XML forms.
 * CalcScaleX measures the text with no width limit and shrinks it to fit the target width, but
 * never below a minimum percentage. The binary reader reads four 32-bit integers in the same left,
 * top, right, bottom order that the binary writer writes, so the two must change together. The XML
 * writer writes no attribute for a zero side and nothing at all for empty padding, while the XML
 * reader starts each side at zero.
 */
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Document;
using DI = GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class LayoutHelper2
	{
		/// <summary>
		/// Returns 1 when scaling is off (100 percent) or the text is empty, and trailing line
		/// breaks are trimmed before measuring. For example, width 80 with text 120 wide gives
		/// 0.666, truncated to 0.66; with minScalePercent 70 the result is 0.7.
		/// </summary>
		public static float CalcScaleX(ITextLayoutService textLayoutService, string text, DI.Drawing.Font font, float width, TextLayoutParams layoutParams, int minScalePercent)
		{
			if (minScalePercent == 100 || string.IsNullOrEmpty(text))
			{
				return 1f;
			}

			text = text.TrimEnd('\n', '\r');
			var minScale = minScalePercent / 100f;
			var textWidth = textLayoutService.Layout(text, font, float.MaxValue, layoutParams).Size.Width;

			if (textWidth > width)
			{
				var scale = width / textWidth;
				// This truncates to two decimals rather than rounding.
				scale = (int)(scale * 100f) / 100f;
				return scale < minScale ? minScale : scale;
			}

			return 1f;
		}

		public static void WritePaddingBinary(BinaryWriter writer, PaddingEx padding)
		{
			writer.Write(padding.Left);
			writer.Write(padding.Top);
			writer.Write(padding.Right);
			writer.Write(padding.Bottom);
		}

		/// <summary>
		/// Each non-zero side gets its own attribute.
		/// </summary>
		public static void WritePaddingXml(XmlElement element, PaddingEx padding)
		{
			if (padding == PaddingEx.Empty)
			{
				return;
			}

			if (padding.Left != 0)
				ReportUtilities.WriteI4Attr(element, "PaddingLeft", padding.Left);
			if (padding.Top != 0)
				ReportUtilities.WriteI4Attr(element, "PaddingTop", padding.Top);
			if (padding.Right != 0)
				ReportUtilities.WriteI4Attr(element, "PaddingRight", padding.Right);
			if (padding.Bottom != 0)
				ReportUtilities.WriteI4Attr(element, "PaddingBottom", padding.Bottom);
		}

		public static PaddingEx ReadPadding(BinaryReader reader)
		{
			var left = reader.ReadInt32();
			var top = reader.ReadInt32();
			var right = reader.ReadInt32();
			var bottom = reader.ReadInt32();
			return new PaddingEx(left, top, right, bottom);
		}

		/// <summary>
		/// Each side starts at 0 and is passed by ref to PropertyNames2.ReadInt32.
		/// </summary>
		public static PaddingEx ReadPadding(XmlNode node)
		{
			var left = 0;
			var top = 0;
			var right = 0;
			var bottom = 0;
			PropertyNames2.ReadInt32(node, "PaddingLeft", ref left);
			PropertyNames2.ReadInt32(node, "PaddingTop", ref top);
			PropertyNames2.ReadInt32(node, "PaddingRight", ref right);
			PropertyNames2.ReadInt32(node, "PaddingBottom", ref bottom);
			return new PaddingEx(left, top, right, bottom);
		}
	}
}
