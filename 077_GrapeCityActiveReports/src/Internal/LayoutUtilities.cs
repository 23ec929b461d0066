using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using System.Xml;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Contains general-purpose functions that are used throughout the Native object model.
	/// </summary>
	internal static class LayoutUtilities
	{
		/// <summary>
		/// Returns scale of text across the break point.
		/// </summary>
		/// <param name="textLayoutService">The text layout service.</param>
		/// <param name="text">The text to measure.</param>
		/// <param name="font">The current font.</param>
		/// <param name="width">The width of the control in which the text is supposed to fit without horizontal scrolling, measured in 1/1440 of an inch.</param>
		/// <param name="textLayoutParams">The complex text layout parameters.</param>
		/// <param name="shrinkToFit">The minimum scale of text.</param>
		/// <returns>Returns scale of text across the break point.</returns>
		public static float CalcScaleX(ITextLayoutService textLayoutService, string text, Font font, float width, TextLayoutParams textLayoutParams, int shrinkToFit)
		{
			// A shrinkToFit of 100 means no shrinking, so the text is not measured at all.
			if (shrinkToFit == 100 || string.IsNullOrEmpty(text))
			{
				return 1;
			}

			// Trailing line breaks are removed so they do not count toward the width.
			text = text.TrimEnd('\n', '\r');
			float lum = shrinkToFit / 100f;
			// Laid out with unlimited width so the text is not wrapped and its full one-line width
			// is measured.
			float size = textLayoutService.Layout(text, font, float.MaxValue, textLayoutParams).Size.Width;
			if (size > width)
			{
				var scaleX = width / size;
				// Truncates to two decimals, never rounding up; for example width 1000 and size
				// 1530 gives 0.6535, which becomes 0.65.
				scaleX = (int)(scaleX * 100) / 100.0f;
				// The result is never below shrinkToFit/100; with shrinkToFit 70 the 0.65 above
				// becomes 0.7.
				return scaleX < lum ? lum : scaleX;
			}
			return 1;
		}

		/// <summary>
		/// Order Left, Top, Right, Bottom must match ReadPadding(BinaryReader).
		/// </summary>
		public static void WritePaddingBinary(BinaryWriter writer, PaddingEx padding)
		{
			writer.Write(padding.Left);
			writer.Write(padding.Top);
			writer.Write(padding.Right);
			writer.Write(padding.Bottom);
		}

		public static void WritePaddingXml(XmlElement xmlElement, PaddingEx padding)
		{
			// Zero sides are not written; ReadPadding(XmlNode) reads an absent attribute as 0, so
			// values survive a round trip.
			if (padding != PaddingEx.Empty)
			{
				if (padding.Left != 0)
				{
					ReportHelpers.WriteI4Attr(xmlElement, "PaddingLeft", padding.Left);
				}
				if (padding.Top != 0)
				{
					ReportHelpers.WriteI4Attr(xmlElement, "PaddingTop", padding.Top);
				}
				if (padding.Right != 0)
				{
					ReportHelpers.WriteI4Attr(xmlElement, "PaddingRight", padding.Right);
				}
				if (padding.Bottom != 0)
				{
					ReportHelpers.WriteI4Attr(xmlElement, "PaddingBottom", padding.Bottom);
				}
			}
		}

		public static PaddingEx ReadPadding(BinaryReader reader)
		{
			var left = reader.ReadInt32();
			var top = reader.ReadInt32();
			var right = reader.ReadInt32();
			var bottom = reader.ReadInt32();
			return new PaddingEx(left, top, right, bottom);
		}

		public static PaddingEx ReadPadding(XmlNode node)
		{
			// Attributes missing from the node leave their side at 0.
			const int defaultValue = 0;
			var left = defaultValue;
			var top = defaultValue;
			var right = defaultValue;
			var bottom = defaultValue;
			XmlAttributeReader.ReadInt32(node, "PaddingLeft", ref left);
			XmlAttributeReader.ReadInt32(node, "PaddingTop", ref top);
			XmlAttributeReader.ReadInt32(node, "PaddingRight", ref right);
			XmlAttributeReader.ReadInt32(node, "PaddingBottom", ref bottom);
			return new PaddingEx(left, top, right, bottom);
		}
	}
}
