/*
 * A text range that covers the whole content of one text item, with a fixed width and height, an
 * optional single-line flag and a horizontal scale. Its start 0 and end -1 select the full text,
 * the same way TextContentRange.GetText treats those two positions.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ItemContentRange : ContentRange, ITextContentRange, IContentRange
	{
		private ITextItem itemValue;

		private int widthValue;

		private int heightValue;

		private bool isSingleLineValue;

		private float scaleXValue;

		public ITextItem Item
		{
			get
			{
				return itemValue;
			}
			private set
			{
				itemValue = value;
			}
		}

		public override IReportItem Owner
		{
			get
			{
				return Item;
			}
		}

		public int StartPosition => 0;

		public int EndPosition => -1;

		/// <summary>
		/// Reads ContentValue directly, so it can be null, while GetText returns an empty string
		/// for null content.
		/// </summary>
		public string Text => Item.ContentValue;

		public int HorizontalOffset => 0;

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

		public ItemContentRange(ITextItem item, int width, int height, bool isSingleLine = false, float scaleX = 1f)
		{
			Item = item;
			Width = width;
			Height = height;
			IsSingleLine = isSingleLine;
			// Clamps the scale to the range 0.1 to 1, so 2.5 becomes 1 and 0.05 becomes 0.1.
			ScaleX = (float)Math.Max(Math.Min(scaleX, 1.0), 0.10000000149011612);
		}
	}
}
