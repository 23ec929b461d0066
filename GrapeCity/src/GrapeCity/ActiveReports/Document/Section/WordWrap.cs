/*
 * Represents word wrapping on or off as a canvas item defined only by its type; Read just wraps
 * the type the caller has already read.
 */
using System.IO;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class WordWrap : CanvasItem
	{
		internal WordWrap(CanvasType ctType) : base(ctType) { }

		public override CanvasItem Clone()
		{
			return new WordWrap(this.Type);
		}

		public override string ToString()
		{
			// Any type other than WordWrapOn prints as WordWrapOff.
			return (this.Type == CanvasType.WordWrapOn) ? "WordWrapOn" : "WordWrapOff";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static WordWrap Read(BinaryReader reader, CanvasType type, short fileVersion)
		{
			return new WordWrap(type);
		}
	}
}
