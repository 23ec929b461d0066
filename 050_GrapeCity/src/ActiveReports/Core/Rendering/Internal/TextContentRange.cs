/*
 * A text range over part of a text item's content, from StartPosition to EndPosition, with a size,
 * a horizontal offset, a single-line flag and a scale. Text is cut out on each read by GetText,
 * which treats a missing end as "to the end". The constructor that takes another range copies its
 * owner and size, but takes the positions and the offset from its arguments.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class TextContentRange : ContentRange, ITextContentRange, IContentRange
	{
		private ITextItem item;

		private int startPositionValue;

		private int endPositionValue;

		private bool isSingleLineValue;

		private float scaleXValue;

		private int horizontalOffsetValue;

		private int widthValue;

		private int heightValue;

		public override IReportItem Owner
		{
			get
			{
				return Item;
			}
		}

		public ITextItem Item
		{
			get
			{
				return item;
			}
			private set
			{
				item = value;
			}
		}

		public int StartPosition
		{
			get
			{
				return startPositionValue;
			}
			private set
			{
				startPositionValue = value;
			}
		}

		public int EndPosition
		{
			get
			{
				return endPositionValue;
			}
			private set
			{
				endPositionValue = value;
			}
		}

		public bool IsSingleLine
		{
			get
			{
				return isSingleLineValue;
			}
			private set
			{
				isSingleLineValue = value;
			}
		}

		public float ScaleX
		{
			get
			{
				return scaleXValue;
			}
			private set
			{
				scaleXValue = value;
			}
		}

		public string Text
		{
			get
			{
				return GetText(this);
			}
		}

		public int HorizontalOffset
		{
			get
			{
				return horizontalOffsetValue;
			}
			private set
			{
				horizontalOffsetValue = value;
			}
		}

		public int Width
		{
			get
			{
				return widthValue;
			}
			private set
			{
				widthValue = value;
			}
		}

		public int Height
		{
			get
			{
				return heightValue;
			}
			private set
			{
				heightValue = value;
			}
		}

		public TextContentRange(ITextItem textItem, int width, int height, int offset, int startPosition, int endPosition = -1, bool isSingleLine = false, float scaleX = 1f)
		{
			if (textItem == null)
			{
				throw new ArgumentNullException("textItem");
			}
			Item = textItem;
			Width = width;
			Height = height;
			HorizontalOffset = offset;
			StartPosition = startPosition;
			EndPosition = endPosition;
			IsSingleLine = isSingleLine;
			// Stored as given, without the 0.1 to 1 clamp that ItemContentRange applies.
			ScaleX = scaleX;
		}

		/// <summary>
		/// Throws InvalidCastException if the other range's owner is not an ITextItem, and
		/// ArgumentNullException if the owner is null.
		/// </summary>
		public TextContentRange(ITextContentRange other, int offset, int startPosition, int endPosition = -1, bool isSingleLine = false, float scaleX = 1f)
			: this((ITextItem)other.Owner, other.Width, other.Height, offset, startPosition, endPosition, isSingleLine, scaleX)
		{
		}

		public static string GetText(ITextContentRange range)
		{
			// A range whose owner is not a text item has no text.
			ITextItem textItem = range.Owner as ITextItem;
			if (textItem == null)
			{
				return string.Empty;
			}
			return GetText(textItem, range.StartPosition, range.EndPosition);
		}

		public static string GetText(ITextItem text, int start, int end)
		{
			string content = text.ContentValue ?? string.Empty;
			// Equal start and end mark an empty range, so start 0 and end 0 give an empty string.
			if (start != end)
			{
				// When start and end are both 0 or below, for example 0 and -1, the whole content
				// is returned.
				if (start > 0 || end > 0)
				{
					if (start >= content.Length)
					{
						return string.Empty;
					}
					if (end > 0 && end <= content.Length)
					{
						// Turns the end position into a length: for "Hello", start 1 and end 3
						// give a length of 2, which is "el".
						end -= start;
					}
					else
					{
						// An end of 0 or less, or one past the content, reads to the end: "Hello"
						// with start 2 and end -1 gives "llo".
						end = content.Length - start;
					}
					return content.Substring(start, end);
				}
				return content;
			}
			return string.Empty;
		}

		public override string ToString()
		{
			int horizontalOffset = HorizontalOffset;
			string offsetText = "";
			// The left part appears only for a nonzero offset, as in {text:"el", start:1, end:3
			// left:4}.
			if (horizontalOffset != 0)
			{
				offsetText = string.Format(CultureInfo.InvariantCulture, " left:{0}", horizontalOffset);
			}
			return string.Format("{{text:\"{0}\", start:{1}, end:{2}{3}}}", Text, StartPosition, EndPosition, offsetText);
		}
	}
}
