/*
 * Helpers for text layout and padding: one computes a horizontal condense factor so text fits a
 * width, and the others move PaddingEx values to and from binary and XML. Binary write and read
 * must keep the Left, Top, Right, Bottom order.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class LayoutUtils
	{
		/// <summary>
		/// A rate of 100 disables condensing, and the result is never below minCondenseRate/100.
		/// For example, with width 80, laid-out width 120 and rate 50: 80/120 = 0.666 truncates to
		/// 0.66, which is above 0.5, so 0.66 is returned.
		/// </summary>
		public static float CalcScaleX(ITextLayoutService textLayout, string text, Font font, float width, TextLayoutParams descriptor, int minCondenseRate)
		{
			if (minCondenseRate == 100)
				return 1.0f;

			if (string.IsNullOrEmpty(text))
				return 1.0f;

			// Trailing line breaks are dropped so they do not add to the measured width.
			text = text.TrimEnd('\n', '\r');

			float lowerBound = minCondenseRate / 100.0f;

			// Measures with unlimited width to get the unwrapped line length.
			float w = textLayout.Layout(text, font, float.MaxValue, descriptor).Size.Width;
			if (w > width)
			{
				float calcScale = width / w;
				// scale precision is 2 digits.
				calcScale = (((int)(calcScale * 100))) / 100.0f;
				return calcScale < lowerBound ? lowerBound : calcScale;
			}
			else
			{
				return 1.0f;
			}
		}

		#region ReadPadding
		public static void WritePaddingBinary(BinaryWriter binWriter, PaddingEx padding)
		{
			binWriter.Write(padding.Left);
			binWriter.Write(padding.Top);
			binWriter.Write(padding.Right);
			binWriter.Write(padding.Bottom);
		}

		public static void WritePaddingXml(XmlElement controlNode, PaddingEx padding)
		{
			// Zero sides are omitted, so reading relies on each side starting at 0.
			if (padding != PaddingEx.Empty)
			{
				if (padding.Left != 0)
					controlNode.WriteI4Attr("PaddingLeft", padding.Left);
				if (padding.Top != 0)
					controlNode.WriteI4Attr("PaddingTop", padding.Top);
				if (padding.Right != 0)
					controlNode.WriteI4Attr("PaddingRight", padding.Right);
				if (padding.Bottom != 0)
					controlNode.WriteI4Attr("PaddingBottom", padding.Bottom);
			}
		}

		public static PaddingEx ReadPadding(BinaryReader binReader)
		{
			var left = binReader.ReadInt32();
			var top = binReader.ReadInt32();
			var right = binReader.ReadInt32();
			var bottom = binReader.ReadInt32();
			return new PaddingEx(left, top, right, bottom);
		}

		public static PaddingEx ReadPadding(XmlNode controlNode)
		{
			int left = 0, top = 0, right = 0, bottom = 0;
			controlNode.ReadInt32("PaddingLeft", ref left);
			controlNode.ReadInt32("PaddingTop", ref top);
			controlNode.ReadInt32("PaddingRight", ref right);
			controlNode.ReadInt32("PaddingBottom", ref bottom);
			return new PaddingEx(left, top, right, bottom);
		}
		#endregion
	}
}
