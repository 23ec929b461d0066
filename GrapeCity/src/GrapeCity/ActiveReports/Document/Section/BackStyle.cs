/*
 * Records the transparent or opaque background mode as a canvas item carried entirely by its type
 * code; with no payload, Read only wraps the given type.
 */
using System.IO;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class BackStyle : CanvasItem
	{
		internal BackStyle(CanvasType ctType) : base(ctType) { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override CanvasItem Clone()
		{
			return new BackStyle(this.Type);
		}

		public override string ToString()
		{
			switch (this.Type)
			{
				case CanvasType.BackStyleTransparent:
					return string.Format("BackStyle: BackStyleTransparent");
				case CanvasType.BackStyleOpaque :
					return string.Format("BackStyle : BackStyleOpaque");
				// Any other type code gives the bare label.
				default :
					return string.Format("BackStyle");
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static BackStyle Read(BinaryReader reader, CanvasType type, short fileVersion)
		{
			return new BackStyle(type);
		}
	}
}
