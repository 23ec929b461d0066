/*
 * Represents pushing or popping a clip rectangle as a canvas item defined only by its type; it
 * holds no fields.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class ClipRect : CanvasItem
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ClipRect(CanvasType ctType) : base(ctType) {}

		public override CanvasItem Clone()
		{
			return new ClipRect(this.Type);
		}

		public override string ToString()
		{
			// Any type other than PushClipRect prints as PopClipRect.
			return string.Format(CanvasType.PushClipRect == this.Type ? "PushClipRect" : "PopClipRect");
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ClipRect Read(BinaryReader reader, CanvasType type, short fileVersion)
		{
			return new ClipRect(type);
		}
	}
}
