/*
 * Represents a text alignment setting as a canvas item whose whole meaning is its CanvasType; it
 * has no payload of its own. The public constructors turn a horizontal alignment, a vertical
 * alignment or a justify mode into one type code through the From overloads. Read rebuilds an item
 * from a type the caller has already read. Write emits that code, and for old file versions it
 * lowers the justify variants to left alignment.
 */
using System.IO;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class Align : CanvasItem
	{
		internal Align(CanvasType ctType) : base(ctType) {}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Align(TextAlignment theTextAlignment) : this(From(theTextAlignment)) {}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Align(VerticalTextAlignment theVerticalTextAlignment) : this(From(theVerticalTextAlignment)) {}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Align(TextJustify textJustify) : this(From(textJustify)) { }

		/// <summary>
		/// Horizontal values that are not listed fall to AlignTop, not to a horizontal code.
		/// </summary>
		static CanvasType From(TextAlignment theTextAlignment)
		{
			switch (theTextAlignment)
			{
				case TextAlignment.Left: return CanvasType.AlignLeft;
				case TextAlignment.Center: return CanvasType.AlignCenter;
				case TextAlignment.Right: return CanvasType.AlignRight;
				case TextAlignment.Justify: return CanvasType.AlignJustify;
				default: return CanvasType.AlignTop;
			}
		}

		static CanvasType From(VerticalTextAlignment theVerticalTextAlignment)
		{
			switch (theVerticalTextAlignment)
			{
				// Vertical values that are not listed share the Top branch, so the result is
				// AlignTop.
				default:
				case VerticalTextAlignment.Top: return CanvasType.AlignTop;
				case VerticalTextAlignment.Middle: return CanvasType.AlignMiddle;
				case VerticalTextAlignment.Bottom: return CanvasType.AlignBottom;
			}
		}

		static CanvasType From(TextJustify justify)
		{
			switch (justify)
			{
				case TextJustify.Distribute :
					return CanvasType.JustifyDistribute;
				case TextJustify.DistributeAllLines :
					return CanvasType.JustifyDistributeAllLines;
				// Plain justify and any unlisted mode both map to AlignJustify.
				default :
					return CanvasType.AlignJustify;
			}
		}

		public override CanvasItem Clone()
		{
			return new Align(this.Type);
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			var currType = this.Type;
			// Versions below 3 have no justify codes, so AlignJustify, JustifyDistribute and
			// JustifyDistributeAllLines are written as AlignLeft, and reading such a file back
			// gives a left-aligned item.
			if (fileVersion < 3)
			{
				if (currType == CanvasType.AlignJustify ||
				    currType == CanvasType.JustifyDistribute ||
				    currType == CanvasType.JustifyDistributeAllLines)
				{
					currType = CanvasType.AlignLeft;
				}
			}

			// Only the type code is written, as a short; the item's own Type stays unchanged even
			// when a lowered code is written.
			writer.Write((short)currType);
		}

		public override string ToString()
		{
			switch (this.Type)
			{
				case CanvasType.AlignLeft:
				case CanvasType.AlignCenter:
				case CanvasType.AlignRight:
				case CanvasType.AlignJustify:
				case CanvasType.AlignTop:
				case CanvasType.AlignMiddle:
				case CanvasType.AlignBottom:
					return string.Format("Align: {0}", this.Type);
				case CanvasType.JustifyDistribute:
				case CanvasType.JustifyDistributeAllLines:
					return string.Format("TextJustify: {0}", this.Type);
				default:
					return string.Format("Align");
			}
		}

		/// <summary>
		/// The reader is not touched because the item carries no data beyond the type code the
		/// caller has already consumed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Align Read(BinaryReader reader, CanvasType type, short fileVersion)
		{
			return new Align(type);
		}

	}
}
