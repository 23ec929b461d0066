/*
 * Represents reading direction as a canvas item defined only by its type: true maps to
 * RightToLeft, false maps to LeftToRight, and nothing else is stored.
 */
using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	public class RTL : CanvasItem
	{
		internal RTL(CanvasType ctType) : base(ctType) { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public RTL(bool rightToLeft) : this((rightToLeft ? CanvasType.RightToLeft : CanvasType.LeftToRight)) { }

		public override CanvasItem Clone()
		{
			return new RTL(this.Type);
		}

		public override string ToString()
		{
			switch (Type)
			{
				case CanvasType.LeftToRight:
					return string.Format("RTL: LeftToRight");
				case CanvasType.RightToLeft:
					return string.Format("RTL: RightToLeft");
				default:
					return string.Format("RTL");
			}
		}

		/// <summary>
		/// No bytes are read, because the type code fully gives the direction.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static RTL Read(BinaryReader reader, CanvasType type, short fileVersion)
		{
			return new RTL(type);
		}
	}
}
